/*
 * A sequential two-int layout that matches the native SIZE, used by the view size-constraint
 * calls.
 */
using System.Runtime.InteropServices;

namespace VirtualDesktop
{
	/// <summary>
	/// SIZE。IApplicationView のサイズ制約用。
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct Win32Size
	{
		internal int X;
		internal int Y;
	}
}
