/*
 * A sequential four-int layout that matches the native RECT, used by
 * IApplicationView.GetExtendedFramePosition.
 */
using System.Runtime.InteropServices;

namespace VirtualDesktop
{
	/// <summary>
	/// RECT。IApplicationView.GetExtendedFramePosition 用。
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct Rect
	{
		internal int Left;
		internal int Top;
		internal int Right;
		internal int Bottom;
	}
}
