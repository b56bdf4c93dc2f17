/*
 * Static wrappers over IVirtualDesktopManagerInternal that take desktops as plain object and cast
 * them back to IVirtualDesktop, so code outside Build22621 never names its interfaces. The
 * constructor in Build22621.cs must run first: it sets VDManagerInternal and assigns these methods
 * to VirtualDtManager's delegates. Wherever the interface takes a window or monitor, each call
 * passes IntPtr.Zero.
 */
using System;

using Library;

namespace VirtualDesktop
{
	internal partial class Build22621
	{
		internal static int GetCount()
		{
			return VDManagerInternal.GetCount( IntPtr.Zero );
		}

		internal static Build22621.IVirtualDesktop FindDesktop(ref Guid guid)
		{
			return VDManagerInternal.FindDesktop(ref guid);
		}

		internal static Guid GetID(object desktop)
		{
			IVirtualDesktop pIVD = (IVirtualDesktop)desktop;
			return pIVD.GetID();
		}

		internal static string GetName(object desktop)
		{
			IVirtualDesktop pIVD = (IVirtualDesktop)desktop;
			return pIVD.GetName();
		}

		internal static string GetWallpaperPath(object desktop)
		{
			IVirtualDesktop pIVD = (IVirtualDesktop)desktop;
			return pIVD.GetWallpaperPath();
		}

		/// <summary>
		/// Resolves the window to its view, fetches the desktop list, and takes entry dtIndex with
		/// the IVirtualDesktop GUID. After the move it releases the desktop and view references.
		/// </summary>
		internal static void MoveViewToDesktop(IntPtr hWnd, int dtIndex )
		{
			IApplicationView pView = VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);
			IObjectArray pIA;
			VDManagerInternal.GetDesktops(IntPtr.Zero, out pIA);

			object pDt;
			pIA.GetAt(dtIndex, ref VirtualDtManager.IVirtualDesktopGuid, out pDt );
			IVirtualDesktop ivdDt = (IVirtualDesktop)pDt;
			VDManagerInternal.MoveViewToDesktop(pView, ivdDt);

			Util.ReleaseComObject(pDt);
			Util.ReleaseComObject(pView);
		}

		internal static object GetCurrentDesktop()
		{
			return VDManagerInternal.GetCurrentDesktop( IntPtr.Zero );
		}

		/// <summary>
		/// There are two overloads, one for a view object and one for a window handle. Assigning
		/// the method group to VirtualDtManager.CanViewMoveDesktopsO picks the overload that
		/// matches that delegate's signature.
		/// </summary>
		internal static bool CanViewMoveDesktopsO( object pView)
		{
			var rcView = (IApplicationView)pView;
			return VDManagerInternal.CanViewMoveDesktops( rcView );
		}
		internal static bool CanViewMoveDesktopsO( IntPtr hWnd )
		{
			IApplicationView pView = VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);
			return VDManagerInternal.CanViewMoveDesktops(pView);
		}

		internal static IObjectArray GetDesktops()
		{
			IObjectArray pIA;
			VDManagerInternal.GetDesktops(IntPtr.Zero, out pIA);
			return pIA;
		}

		internal static object GetAdjacentDesktop(object from, AdjacentDesktop dir)
		{
			IVirtualDesktop IFrom = (IVirtualDesktop)from;
			IVirtualDesktop pDesktop;
			// The HRESULT returned here is not examined, so a failed lookup does not throw;
			// whatever the out parameter holds is handed back.
			VDManagerInternal.GetAdjacentDesktop(IFrom, (int)dir, out pDesktop);
			return pDesktop;
		}

		internal static void SwitchDesktop(object desktop)
		{
			IVirtualDesktop IFrom = (IVirtualDesktop)desktop;
			VDManagerInternal.SwitchDesktop(IntPtr.Zero, IFrom);
		}

		internal static object CreateDesktop()
		{
			return VDManagerInternal.CreateDesktop(IntPtr.Zero);
		}

		internal static void MoveDesktop(object desktop, int index)
		{
			IVirtualDesktop IFrom = (IVirtualDesktop)desktop;
			VDManagerInternal.MoveDesktop(IFrom, IntPtr.Zero, index);
		}

		/// <summary>
		/// The cast applies to fallback as well, so it must also be an IVirtualDesktop.
		/// </summary>
		internal static void RemoveDesktop(object desktop, object fallback)
		{
			IVirtualDesktop IFrom = (IVirtualDesktop)desktop;
			IVirtualDesktop IFall = (IVirtualDesktop)fallback;
			VDManagerInternal.RemoveDesktop(IFrom, IFall);
		}

		internal static void SetDesktopName(object desktop, string name)
		{
			IVirtualDesktop IFrom = (IVirtualDesktop)desktop;
			VDManagerInternal.SetDesktopName(IFrom, name);
		}

		internal static void SetDesktopWallpaper(object desktop ,string path)
		{
			IVirtualDesktop IFrom = (IVirtualDesktop)desktop;
			VDManagerInternal.SetDesktopWallpaper(IFrom, path);
		}

		internal static void SetDesktopIsPerMonitor(bool state)
		{
			VDManagerInternal.SetDesktopIsPerMonitor(state);
		}
	}
}
