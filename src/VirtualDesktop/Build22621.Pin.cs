/*
 * Wraps the shell's pin service so that a window, or every window of one app, can be pinned or
 * unpinned. The constructor queries the immersive shell's service provider for
 * IVirtualDesktopPinnedApps and IApplicationViewCollection and stores both in static fields. The
 * static methods therefore work only after an instance exists, and Build22621's constructor
 * creates one. Each operation maps the window handle to its view, acts on it and releases the
 * view. IsPinnedWindow, PinApp and IsPinApp catch every exception into an out string, while
 * PinWindow catches only failures of the pin or unpin call.
 */
using System;
using System.Runtime.InteropServices;

using Library;

namespace VirtualDesktop
{
	internal partial class Build22621
	{
		#region VirtualDesktopPinnedApps
		internal class VirtualDesktopPinnedApps : IDisposable
		{
			private static IVirtualDesktopPinnedApps VDPinnedApps;
			private static IApplicationViewCollection AVCollection;

			internal VirtualDesktopPinnedApps()
			{
				IServiceProvider pUnk = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));

				object objServiceProvider;
				var CLSID_VirtualDesktopPinnedApps = CLSID.VirtualDesktopPinnedApps;
				var iidIServiceProvider = pUnk;
				var iidIVirtualDesktopPinnedApps = typeof(IVirtualDesktopPinnedApps).GUID;
				iidIServiceProvider.QueryService(ref CLSID_VirtualDesktopPinnedApps, ref iidIVirtualDesktopPinnedApps, out objServiceProvider);
				VDPinnedApps = (IVirtualDesktopPinnedApps)objServiceProvider;

				Guid guidIApplicationViewCollection = typeof(IApplicationViewCollection).GUID;
				Guid iidIApplicationViewCollection = guidIApplicationViewCollection;
				Guid iidServiceProvider = guidIApplicationViewCollection;
				object objServName;
				// For the view collection, the interface GUID serves as both the service id and
				// the requested interface id.
				iidIServiceProvider.QueryService(ref iidServiceProvider, ref iidIApplicationViewCollection, out objServName);
				if ( objServName==null ) MsgBoxA.MBox("AVCollection null");
				AVCollection = (IApplicationViewCollection)objServName;
			}

			internal static IApplicationView GetViewForHwnd(IntPtr hWnd)
			{
				int hr=AVCollection.GetViewForHwnd(hWnd, out IApplicationView view);
				// Any non-zero HRESULT becomes an exception, including success codes other than
				// S_OK.
				if ( hr != 0 )
				{
					Marshal.ThrowExceptionForHR(hr);
				}
				return view;
			}

			#region PinWindow
			internal static bool PinWindow( bool pin, IntPtr hWnd, out string err)
			{
				IApplicationView view = GetViewForHwnd(hWnd);
				// ok starts true when the view is already in the requested state, and then no call
				// is made. Otherwise it becomes true only if PinView or UnpinView returns without
				// throwing.
				bool ok = ( VDPinnedApps.IsViewPinned(view) == pin );
				err = null;
				if ( !ok )
				{
					try
					{
						if (pin)
						{
							VDPinnedApps.PinView(view);
						}
						else
						{
							VDPinnedApps.UnpinView(view);
						}
						ok = true;
					}
					catch (Exception e)
					{
						err = e.Message;
					}
				}
				Util.ReleaseComObject(view);
				return ok;
			}

			internal static bool IsPinnedWindow(IntPtr hWnd, out string error)
			{
				bool result = false;
				IApplicationView view = null;

				// error names the step in progress, so a failure reads as
				// "VDPinnedApps.IsViewPinned(view): message"; on failure the method returns false.
				error = "GetViewForHwnd(hWnd)";
				try
				{
					view = GetViewForHwnd(hWnd);
					error = "VDPinnedApps.IsViewPinned(view)" ;
					result = VDPinnedApps.IsViewPinned(view);
					error = null;
				}
				catch (Exception e)
				{
					error += ": "+e.Message;
				}

				if ( view!=null ) Util.ReleaseComObject(view);
				return result; 
			}
			#endregion

			#region PinApp
			internal static bool PinApp( bool pin, IntPtr hWnd, out string error)
			{
				string errFunc = null;
				IApplicationView view = null;
				try
				{
					errFunc = "GetViewForHwnd(hWnd)";
					view = GetViewForHwnd(hWnd);
					errFunc = "GetAppUserModelId(out string id)";
					view.GetAppUserModelId(out string id);

					if ( VDPinnedApps.IsAppIdPinned(id) != pin )
					{
						errFunc = pin? "PinAppID(id)" : "UnpinAppID(id)"  ;
						if ( pin ) VDPinnedApps.PinAppID(id);
						else VDPinnedApps.UnpinAppID(id);
					}
					error = null;
				}
				catch (Exception x)
				{
					error = errFunc+": "+x.Message;
				}
				if ( view!=null ) Util.ReleaseComObject(view);

				// True exactly when no exception was caught; an id already in the requested state
				// counts as success.
				return (error==null);
			}

			internal static bool IsPinApp(IntPtr hWnd, out string error)
			{
				string errFunc = null;
				IApplicationView view = null;
				bool isPin = false;

				try
				{
					errFunc = "GetViewForHwnd()";
					view = GetViewForHwnd(hWnd);
					errFunc = "GetAppUserModelId()";
					view.GetAppUserModelId(out string id);
					errFunc = "VDPinnedApps.IsAppIdPinned()";
					isPin = VDPinnedApps.IsAppIdPinned(id);
					error = null;
				}
				catch (Exception x)
				{
					error = errFunc+": "+x.Message;
				}
				if ( view!=null ) Util.ReleaseComObject(view);
				// isPin stays false when any step throws, so error must be checked before a false
				// result is trusted.
				return isPin;
			}
			#endregion

			public void Dispose()
			{
				Util.ReleaseComObject(VDPinnedApps);
				Util.ReleaseComObject(AVCollection);
			}
		}
		#endregion //  VirtualDesktopPinnedApps
	}
}
