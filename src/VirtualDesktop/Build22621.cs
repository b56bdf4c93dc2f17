/*
 * Connects the program to the Windows virtual desktop manager. The constructor asks the immersive
 * shell's service provider for IVirtualDesktopManagerInternal and builds VirtualDesktopPinnedApps.
 * It then publishes this class's static wrappers and the pin methods into VirtualDtManager's
 * delegate fields and registers a notification sink. Shell callbacks arrive at
 * VirtualDesktopNotification, which forwards each one to the matching VirtualDtManager delegate.
 * The services are held in static fields, so constructing a second instance replaces what the
 * first set up.
 */
using System;
using System.Runtime.InteropServices;

using Library;

namespace VirtualDesktop
{
	internal partial class Build22621 : IDisposable
	{
		internal Build22621() : base()
		{
			IServiceProvider serviceProvider = (IServiceProvider)Activator.CreateInstance(
				Type.GetTypeFromCLSID( new Guid("c2f03a33-21f5-47fa-b4bb-156362a2f239" )));

			object vdManInternalObject;
			Guid guidVDManagerInternal = new Guid("c5e0cdca-7b6e-41b2-9fc4-d93975cc467b");
			Guid guidIVirtualDesktopManagerInternal = typeof(IVirtualDesktopManagerInternal).GUID;
			int hr = serviceProvider.QueryService(
				ref guidVDManagerInternal ,
				ref guidIVirtualDesktopManagerInternal ,
				out vdManInternalObject);
			// A failing HRESULT throws before any state is assigned.
			if (hr != 0)
			{
				Marshal.ThrowExceptionForHR(hr);
			}

			// Without a manager object the constructor stops here and assigns none of the
			// VirtualDtManager delegates.
			if ( vdManInternalObject == null ) return;

			VDManagerInternal = (IVirtualDesktopManagerInternal)vdManInternalObject;
			// This must come before the delegate assignments, because the pin methods and
			// Manager's GetViewForHwnd calls rely on the static services it fills in.
			VDPinnedApps = new VirtualDesktopPinnedApps();

			VirtualDtManager.VDManagerInternal = VDManagerInternal;

			// Manager's MoveViewToDesktop passes this GUID by reference to IObjectArray.GetAt.
			VirtualDtManager.IVirtualDesktopGuid = typeof(IVirtualDesktop).GUID;
			VirtualDtManager.GetCount = GetCount;
			VirtualDtManager.GetID = GetID;
			VirtualDtManager.GetWallpaperPath = GetWallpaperPath;
			VirtualDtManager.GetName = GetName;
			VirtualDtManager.MoveViewToDesktop = MoveViewToDesktop;
			VirtualDtManager.CanViewMoveDesktopsO = CanViewMoveDesktopsO;

			VirtualDtManager.GetCurrentDesktop = GetCurrentDesktop;
			VirtualDtManager.GetDesktops = GetDesktops;
			VirtualDtManager.GetAdjacentDesktop = GetAdjacentDesktop;
			VirtualDtManager.SwitchDesktop = SwitchDesktop;
			VirtualDtManager.CreateDesktopW = CreateDesktop;
			VirtualDtManager.MoveDesktop = MoveDesktop;
			VirtualDtManager.RemoveDesktop = RemoveDesktop;

			VirtualDtManager.IsPinApp = VirtualDesktopPinnedApps.IsPinApp;
			VirtualDtManager.PinApp = VirtualDesktopPinnedApps.PinApp;
			VirtualDtManager.IsPinnedWindow = VirtualDesktopPinnedApps.IsPinnedWindow;
			VirtualDtManager.PinWindow = VirtualDesktopPinnedApps.PinWindow;

			VirtualDtManager.SetName = SetDesktopName;
			VirtualDtManager.SetDesktopWallpaper = SetDesktopWallpaper;
			VirtualDtManager.SetDesktopIsPerMonitor = SetDesktopIsPerMonitor;

			// Registration happens last, so callbacks can arrive only after every delegate above
			// is in place.
			VirtualDtManager.VDNotification = new VirtualDesktopNotificationService( new VirtualDesktopNotification());
		}

		static internal IVirtualDesktopManagerInternal VDManagerInternal;
		static internal VirtualDesktopPinnedApps VDPinnedApps;

		/// <summary>
		/// Releases only the pin service references. The notification registration stays until
		/// VirtualDesktopNotificationService.Dispose runs on the instance held in
		/// VirtualDtManager.VDNotification.
		/// </summary>
		public void Dispose()
		{
			if ( VDPinnedApps != null ) VDPinnedApps.Dispose();
		}

		/// <summary>
		/// Every callback uses ?.Invoke, so an event with no handler assigned is dropped; Proc7 has
		/// no counterpart and does nothing. Some names differ on the manager side, such as
		/// VirtualDesktopWallpaperChanged forwarding to WallpaperChanged.
		/// </summary>
		internal class VirtualDesktopNotification : IVirtualDesktopNotification
		{
			public void VirtualDesktopCreated(IObjectArray p0, IVirtualDesktop pDesktop)
			{
				VirtualDtManager.ViewVirtualDesktopCreated?.Invoke(p0, pDesktop);
			}

			public void VirtualDesktopDestroyBegin(IObjectArray p0, IVirtualDesktop pDestroyed, IVirtualDesktop pFallback)
			{
				VirtualDtManager.ViewVirtualDesktopDestroyBegin?.Invoke(p0, pDestroyed, pFallback);
			}

			public void VirtualDesktopDestroyFailed(IObjectArray p0, IVirtualDesktop pDestroyed, IVirtualDesktop pFallback)
			{
				VirtualDtManager.ViewVirtualDesktopDestroyFailed?.Invoke(p0, pDestroyed, pFallback);
			}

			public void VirtualDesktopDestroyed(IObjectArray p0, IVirtualDesktop pDestroyed, IVirtualDesktop pFallback)
			{
				VirtualDtManager.ViewVirtualDesktopDestroyed?.Invoke(p0, pDestroyed, pFallback);
			}

			public void Proc7(int p0)
			{
			}

			public void VirtualDesktopMoved(IObjectArray p0, IVirtualDesktop pDesktop, int nIndexFrom, int nIndexTo)
			{
				VirtualDtManager.ViewVirtualDesktopMoved?.Invoke(p0, pDesktop, nIndexFrom, nIndexTo);
			}

			public void VirtualDesktopRenamed(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chName)
			{
				VirtualDtManager.ViewVirtualDesktopRenamed?.Invoke(pDesktop, chName);
			}

			public void ViewVirtualDesktopChanged(IntPtr pView)
			{
				VirtualDtManager.ViewVirtualDesktopChanged?.Invoke(pView);
			}

			public void CurrentVirtualDesktopChanged(IObjectArray p0, IVirtualDesktop pOld, IVirtualDesktop pNew)
			{
				VirtualDtManager.CurrentVirtualDesktopChanged?.Invoke(p0, pOld, pNew);
			}

			public void VirtualDesktopWallpaperChanged(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chPath)
			{
				VirtualDtManager.WallpaperChanged?.Invoke(pDesktop, chPath);
			}
		}

		#region VirtualDesktopNotificationService
		/// <summary>
		/// The service and the cookie are static fields, so a second registration overwrites the
		/// cookie of the first. Dispose hands the stored cookie to Unregister and then releases the
		/// service.
		/// </summary>
		internal class VirtualDesktopNotificationService : IDisposable
		{
			static IVirtualDesktopNotificationService VDNotificationService;
			static uint RegisterCookie;

			internal VirtualDesktopNotificationService(IVirtualDesktopNotification notification)
			{
				IServiceProvider serviceProvider = (IServiceProvider)Activator.CreateInstance(
					Type.GetTypeFromCLSID(CLSID.ImmersiveShell));

				object pVirtualDesktopNotificationService;
				Guid CLSID_VirtualDesktopNotificationService = new Guid("a501fdec-4a09-464c-ae4e-1b9c21b84918");
				Guid guidIVirtualDesktopNotificationService = typeof(IVirtualDesktopNotificationService).GUID;
				int hr = serviceProvider.QueryService(
					ref CLSID_VirtualDesktopNotificationService,
					ref guidIVirtualDesktopNotificationService ,
					out pVirtualDesktopNotificationService);
				if (hr != 0)
				{
					Marshal.ThrowExceptionForHR(hr);
				}
				VDNotificationService = (IVirtualDesktopNotificationService)pVirtualDesktopNotificationService;
				RegisterCookie = VDNotificationService.Register(notification);
			}

			public void Dispose()
			{
				VDNotificationService.Unregister(RegisterCookie);
				Util.ReleaseComObject(VDNotificationService);
			}
		}
		#endregion
	}
}
