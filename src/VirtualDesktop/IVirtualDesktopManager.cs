/*
 * Declares the public COM virtual-desktop manager. Every method is PreserveSig, so callers receive
 * the HRESULT as an int and must check it themselves rather than catch exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace VirtualDesktop
{
	/// <summary>
	/// 公開されている仮想デスクトップマネージャー (shobjidl_core.h)。
	/// CLSID aa509086-5ca9-4c25-8f95-589d3c07b48a から作る。移動できるのは自プロセスのウインドウのみ。
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("A5CD92FF-29BE-454C-8D04-D82879FB3F1B")]
	internal interface IVirtualDesktopManager
	{
		[PreserveSig]
		int IsWindowOnCurrentVirtualDesktop(IntPtr topLevelWindow, out bool onCurrentDesktop);

		[PreserveSig]
		int GetWindowDesktopId(IntPtr topLevelWindow, out Guid desktopId);

		[PreserveSig]
		int MoveWindowToDesktop(IntPtr topLevelWindow, ref Guid desktopId);
	}
}
