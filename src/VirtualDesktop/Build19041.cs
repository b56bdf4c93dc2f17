/*
 * Wraps the Windows shell's internal virtual-desktop COM interfaces for one set of interface IDs
 * and plugs them into the program-wide VirtualDtManager hooks. The Build19041 constructor asks a
 * shell service provider for the desktop manager, builds a VirtualDesktopPinnedApps helper,
 * assigns the static wrapper methods to VirtualDtManager's delegate fields, and registers a
 * notification sink whose callbacks are forwarded to VirtualDtManager's event delegates. Every
 * wrapper is static but reads static fields that only the constructors fill, so an instance must
 * be constructed before any hook is called. Desktops cross the boundary as plain object and are
 * cast back to IVirtualDesktop inside each wrapper.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace VirtualDesktop
{
	internal class Build19041 : IDisposable
	{
		#region COM Interfaces definitions
		/// <summary>
		/// For ComImport interfaces the declaration order defines the vtable slot order, so members
		/// here and in the interfaces below must not be reordered, inserted or removed, including
		/// those named Unknown.
		/// </summary>
		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("31EBDE3F-6EC3-4CBD-B9FB-0EF6D09B41F4")]
		internal interface IVirtualDesktop
		{
			bool IsViewVisible([In] object view);

			Guid GetID();

			/// <summary>
			/// The out HSTRING is converted by the marshaller into a managed string.
			/// </summary>
			void GetName([MarshalAs(UnmanagedType.HString)] out String name);
		}

		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0F3A72B0-4566-487E-9A33-4ED302F6D6CE")]
		internal interface IVirtualDesktopManagerInternal
		{
			int GetCount();

			void MoveViewToDesktop([In] IApplicationView view, [In] IVirtualDesktop desktop);

			bool CanViewMoveDesktops([In] IApplicationView view);

			IVirtualDesktop GetCurrentDesktop();

			void GetDesktops(out IObjectArray desktops);

			/// <summary>
			/// PreserveSig makes this return the raw HRESULT as int instead of throwing on failure.
			/// </summary>
			[PreserveSig]
			int GetAdjacentDesktop([In] IVirtualDesktop from, int direction, out IVirtualDesktop desktop);

			void SwitchDesktop([In] IVirtualDesktop desktop);

			IVirtualDesktop CreateDesktop();

			void RemoveDesktop([In] IVirtualDesktop desktop, [In] IVirtualDesktop fallback);

			IVirtualDesktop FindDesktop(ref Guid desktopid);

			/// <summary>
			/// Declared so that SetName, which follows it, lands in the correct vtable slot.
			/// </summary>
			void Unknown1([In] IVirtualDesktop desktop, out IntPtr unknown1, out IntPtr unknown2);

			void SetName([In] IVirtualDesktop desktop, [MarshalAs(UnmanagedType.HString)] string name);
		}

		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("1841C6D7-4F9D-42C0-AF41-8747538F10E5")]
		internal interface IApplicationViewCollection
		{
			int GetViews(out IObjectArray array);

			int GetViewsByZOrder(out IObjectArray array);

			int GetViewsByAppUserModelId(string id, out IObjectArray array);

			int GetViewForHwnd(IntPtr hwnd, out IApplicationView view);

			int GetViewForApplication(object application, out IApplicationView view);

			int GetViewForAppUserModelId(string id, out IApplicationView view);

			int GetViewInFocus(out IntPtr view);

			int Unknown1(out IntPtr view);

			void RefreshCollection();

			int RegisterForApplicationViewChanges(object listener, out int cookie);

			int UnregisterForApplicationViewChanges(int cookie);
		}

		[ComImport]
		[Guid("4ce81583-1e4c-4632-a621-07a53543148f")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IVirtualDesktopPinnedApps
		{
			bool IsAppIdPinned(string appId);
			void PinAppID(string appId);
			void UnpinAppID(string appId);
			bool IsViewPinned(IApplicationView applicationView);
			void PinView(IApplicationView applicationView);
			void UnpinView(IApplicationView applicationView);
		}

		/// <summary>
		/// Declared as IInspectable-based, so the runtime accounts for the IInspectable slots ahead
		/// of SetFocus; every method returns its HRESULT as int and gives results through out
		/// parameters.
		/// </summary>
		[ComImport]
		[Guid("372E1D3B-38D3-42E4-A15B-8AB2B178F513")]
		[InterfaceType(ComInterfaceType.InterfaceIsIInspectable)]
		internal interface IApplicationView
		{
			// IInspectable
			int SetFocus();
			int SwitchTo();
			int TryInvokeBack(IntPtr callback);
			int GetThumbnailWindow(out IntPtr hwnd);
			int GetMonitor(out IntPtr immersiveMonitor);
			int GetVisibility(out int visibility);
			int SetCloak(APPLICATION_VIEW_CLOAK_TYPE cloakType, int unknown);
			int GetPosition(ref Guid guid, out IntPtr position);
			int SetPosition(ref IntPtr position);
			int InsertAfterWindow(IntPtr hwnd);
			int GetExtendedFramePosition(out Rect rect);
			int GetAppUserModelId([MarshalAs(UnmanagedType.LPWStr)] out string id);
			int SetAppUserModelId(string id);
			int IsEqualByAppUserModelId(string id, out int result);
			int GetViewState(out uint state);
			int SetViewState(uint state);
			int GetNeediness(out int neediness);
			int GetLastActivationTimestamp(out ulong timestamp);
			int SetLastActivationTimestamp(ulong timestamp);
			int GetVirtualDesktopId(out Guid guid);
			int SetVirtualDesktopId(ref Guid guid);
			int GetShowInSwitchers(out int flag);
			int SetShowInSwitchers(int flag);
			int GetScaleFactor(out int factor);
			int CanReceiveInput(out bool canReceiveInput);
			int GetCompatibilityPolicyType(out APPLICATION_VIEW_COMPATIBILITY_POLICY flags);
			int SetCompatibilityPolicyType(APPLICATION_VIEW_COMPATIBILITY_POLICY flags);
			int GetSizeConstraints(IntPtr monitor, out Win32Size size1, out Win32Size size2);
			int GetSizeConstraintsForDpi(uint uint1, out Win32Size size1, out Win32Size size2);
			int SetSizeConstraintsForDpi(ref uint uint1, ref Win32Size size1, ref Win32Size size2);
			int OnMinSizePreferencesUpdated(IntPtr hwnd);
			int ApplyOperation(IntPtr operation);
			int IsTray(out bool isTray);
			int IsInHighZOrderBand(out bool isInHighZOrderBand);
			int IsSplashScreenPresented(out bool isSplashScreenPresented);
			int Flash();
			int GetRootSwitchableOwner(out IApplicationView rootSwitchableOwner);
			int EnumerateOwnershipTree(out IObjectArray ownershipTree);
			int GetEnterpriseId([MarshalAs(UnmanagedType.LPWStr)] out string enterpriseId);
			int IsMirrored(out bool isMirrored);

			int Unknown1(out int unknown);
			int Unknown2(out int unknown);
			int Unknown3(out int unknown);
			int Unknown4(out int unknown);
			int Unknown5(out int unknown);
			int Unknown6(int unknown);
			int Unknown7();
			int Unknown8(out int unknown);
			int Unknown9(int unknown);
			int Unknown10(int unknownX, int unknownY);
			int Unknown11(int unknown);
			int Unknown12(out Win32Size size1);
		}

		/// <summary>
		/// Only this interface is passed to IVirtualDesktopNotificationService.Register; the sink
		/// class also implements IVirtualDesktopNotification2, which adds VirtualDesktopRenamed.
		/// </summary>
		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("c179334c-4295-40d3-bea1-c654d965605a")]
		public interface IVirtualDesktopNotification
		{
			void VirtualDesktopCreated(IVirtualDesktop pDt);
			void VirtualDesktopDestroyBegin(IVirtualDesktop pDtDestroyed, IVirtualDesktop pDtFallback);
			void VirtualDesktopDestroyFailed(IVirtualDesktop pDtDestroyed, IVirtualDesktop pDtFallback);
			void VirtualDesktopDestroyed(IVirtualDesktop pDtDestroyed, IVirtualDesktop pDtFallback);
			void ViewVirtualDesktopChanged(IntPtr pView);
			void CurrentVirtualDesktopChanged(IVirtualDesktop pDtOld, IVirtualDesktop pDtNew);
		}

		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("1ba7cf30-3591-43fa-abfa-4aaf7abeedb7")]
		internal interface IVirtualDesktopNotification2
		{
			void VirtualDesktopCreated(IVirtualDesktop pDesktop);
			void VirtualDesktopDestroyBegin(IVirtualDesktop pDesktopDestroyed, IVirtualDesktop pDesktopFallback);
			void VirtualDesktopDestroyFailed(IVirtualDesktop pDesktopDestroyed, IVirtualDesktop pDesktopFallback);
			void VirtualDesktopDestroyed(IVirtualDesktop pDesktopDestroyed, IVirtualDesktop pDesktopFallback);
			void ViewVirtualDesktopChanged(IntPtr pView);
			void CurrentVirtualDesktopChanged(IVirtualDesktop pDesktopOld, IVirtualDesktop pDesktopNew);
			void VirtualDesktopRenamed(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string name);
		}

		[ComImport]
		[Guid("0CD45E71-D927-4F15-8B0A-8FEF525337BF")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IVirtualDesktopNotificationService
		{
			uint Register(IVirtualDesktopNotification pNotification);
			void Unregister(uint dwCookie);
		}
		#endregion


		/// <summary>
		/// Shared by all the static wrappers; it stays null if the constructor returns early or
		/// throws.
		/// </summary>
		internal static IVirtualDesktopManagerInternal VDManagerInternal;
		internal static VirtualDesktopPinnedApps VDPinnedApps;

		/// <summary>
		/// Resolves the manager through QueryService, throwing for a non-zero HRESULT. If the call
		/// succeeds but yields no object, the constructor returns before any VirtualDtManager hook
		/// is set, leaving them unassigned. The order matters: VDPinnedApps must be built before
		/// the pinning hooks are used, since they read its static fields, and IVirtualDesktopGuid
		/// must be set before MoveViewToDesktop calls GetAt.
		/// </summary>
		internal Build19041()
		{
			var shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("c2f03a33-21f5-47fa-b4bb-156362a2f239")));
			Guid socidVDMI = new Guid("c5e0cdca-7b6e-41b2-9fc4-d93975cc467b"), iidvdmIT = typeof(IVirtualDesktopManagerInternal).GUID;
			int hr = shell.QueryService(ref socidVDMI, ref iidvdmIT, out object pvdmInternal);
			if (hr != 0) Marshal.ThrowExceptionForHR(hr);
			if (pvdmInternal == null) return;

			VDManagerInternal = (IVirtualDesktopManagerInternal)pvdmInternal;
			VDPinnedApps = new VirtualDesktopPinnedApps();

			VirtualDtManager.VDManagerInternal = VDManagerInternal;
			VirtualDtManager.IVirtualDesktopGuid = typeof(IVirtualDesktop).GUID;
			VirtualDtManager.GetCount = GetCount;
			VirtualDtManager.GetID = GetID;
			VirtualDtManager.GetName = GetName;
			VirtualDtManager.MoveViewToDesktop = MoveViewToDesktop;
			// The compiler picks whichever CanViewMoveDesktopsO overload matches the delegate type
			// of this field.
			VirtualDtManager.CanViewMoveDesktopsO = CanViewMoveDesktopsO;
			VirtualDtManager.GetCurrentDesktop = GetCurrentDesktop;
			VirtualDtManager.GetDesktops = GetDesktops;
			VirtualDtManager.GetAdjacentDesktop = GetAdjacentDesktop;
			VirtualDtManager.SwitchDesktop = SwitchDesktop;
			VirtualDtManager.CreateDesktopW = CreateDesktop;
			VirtualDtManager.RemoveDesktop = RemoveDesktop;
			VirtualDtManager.IsPinApp = VirtualDesktopPinnedApps.IsPinApp;
			VirtualDtManager.PinApp = VirtualDesktopPinnedApps.PinApp;
			VirtualDtManager.IsPinnedWindow = VirtualDesktopPinnedApps.IsPinnedWindow;
			VirtualDtManager.PinWindow = VirtualDesktopPinnedApps.PinWindow;
			VirtualDtManager.SetName = SetDesktopName;
			// Creating the service registers a new sink straight away, so desktop events reach
			// VirtualDtManager from here on.
			VirtualDtManager.VDNotification = new VirtualDesktopNotificationService(new VirtualDesktopNotification()); // register VD notifications			 
		}
		internal static int GetCount()
		{
			return Build19041.VDManagerInternal.GetCount();
		}
		/// <summary>
		/// Throws InvalidCastException if desktop is not an IVirtualDesktop of this interface; the
		/// same applies to every wrapper below that casts object.
		/// </summary>
		internal static Guid GetID(object desktop)
		{
			return ((IVirtualDesktop)desktop).GetID();
		}
		internal static string GetName(object desktop)
		{
			((IVirtualDesktop)desktop).GetName(out string name);
			return name;
		}
		/// <summary>
		/// Resolves the window's view, fetches a fresh desktop array, picks the desktop at the
		/// zero-based dtIndex (0 is the first desktop), moves the view there, then releases the
		/// desktop and the view. An index outside the array makes GetAt fail, and the exception
		/// skips both releases.
		/// </summary>
		internal static void MoveViewToDesktop(IntPtr hWnd, int dtIndex)
		{
			Build19041.IApplicationView view = Build19041.VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);
			Build19041.VDManagerInternal.GetDesktops(out IObjectArray pda);
			// Requests the element as IVirtualDesktop using the IID stored by the constructor.
			pda.GetAt(dtIndex, ref VirtualDtManager.IVirtualDesktopGuid, out object target);
			IVirtualDesktop dtTarget = (IVirtualDesktop)target;
			Build19041.VDManagerInternal.MoveViewToDesktop(view, dtTarget);
			Util.ReleaseComObject(target);
			Util.ReleaseComObject(view);
		}
		internal static object GetCurrentDesktop()
		{
			return Build19041.VDManagerInternal.GetCurrentDesktop();
		}
		internal static bool CanViewMoveDesktopsO(object pView)
		{
			return Build19041.VDManagerInternal.CanViewMoveDesktops((Build19041.IApplicationView)pView);
		}
		/// <summary>
		/// Overload taking a window handle: resolves its view first, which throws if the shell has
		/// no view for hWnd.
		/// </summary>
		internal static bool CanViewMoveDesktopsO(IntPtr hWnd)
		{
			Build19041.IApplicationView view = Build19041.VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);
			return Build19041.VDManagerInternal.CanViewMoveDesktops(view);
		}
		/// <summary>
		/// The caller receives the array and is responsible for it.
		/// </summary>
		internal static IObjectArray GetDesktops()
		{
			Build19041.VDManagerInternal.GetDesktops(out IObjectArray pda);
			return pda;
		}
		/// <summary>
		/// dir is passed to the shell as its integer value. The HRESULT from the PreserveSig call
		/// is discarded, so the result is whatever the out parameter holds after the call.
		/// </summary>
		internal static object GetAdjacentDesktop(object from, AdjacentDesktop dir)
		{
			IVirtualDesktop dtFrom = (IVirtualDesktop)from;
			Build19041.VDManagerInternal.GetAdjacentDesktop(dtFrom, (int)dir, out IVirtualDesktop pda);
			return pda;
		}
		internal static void SwitchDesktop(object desktop)
		{
			IVirtualDesktop dt = (IVirtualDesktop)desktop;
			Build19041.VDManagerInternal.SwitchDesktop(dt);
		}
		internal static object CreateDesktop()
		{
			return Build19041.VDManagerInternal.CreateDesktop();
		}
		/// <summary>
		/// Both arguments must be desktops of this interface; fallback is handed to the shell
		/// together with the desktop being removed.
		/// </summary>
		internal static void RemoveDesktop(object desktop, object fallback)
		{
			IVirtualDesktop dt = (IVirtualDesktop)desktop;
			IVirtualDesktop ft = (IVirtualDesktop)fallback;
			Build19041.VDManagerInternal.RemoveDesktop(dt, ft);
		}
		internal static Build19041.IVirtualDesktop FindDesktop(ref Guid guid)
		{
			return Build19041.VDManagerInternal.FindDesktop(ref guid);
		}
		internal static void SetDesktopName(object desktop, string name)
		{
			IVirtualDesktop dt = (IVirtualDesktop)desktop;
			Build19041.VDManagerInternal.SetName(dt, name);
		}
		/// <summary>
		/// Releases only the pinned-apps helper's COM objects; the notification service stays
		/// registered until it is disposed separately.
		/// </summary>
		public void Dispose()
		{
			if (VDPinnedApps != null) VDPinnedApps.Dispose();
		}
		#region classes
		/// <summary>
		/// COM sink whose every callback forwards to the matching VirtualDtManager delegate, using
		/// ?. so an event with no subscriber is ignored. The desktop events pass null as their
		/// first argument; the view-changed event passes only the raw view pointer.
		/// </summary>
		internal class VirtualDesktopNotification : IVirtualDesktopNotification, IVirtualDesktopNotification2
		{
			public void VirtualDesktopCreated(IVirtualDesktop pDesktop)
			{
				VirtualDtManager.ViewVirtualDesktopCreated?.Invoke(null, pDesktop);
			}

			public void VirtualDesktopDestroyBegin(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback)
			{
				VirtualDtManager.ViewVirtualDesktopDestroyBegin?.Invoke(null, pDestroyed, pFallback);
			}

			public void VirtualDesktopDestroyFailed(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback)
			{
				VirtualDtManager.ViewVirtualDesktopDestroyFailed?.Invoke(null, pDestroyed, pFallback);
			}

			public void VirtualDesktopDestroyed(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback)
			{
				VirtualDtManager.ViewVirtualDesktopDestroyed?.Invoke(null, pDestroyed, pFallback);
			}

			public void ViewVirtualDesktopChanged(IntPtr pView)
			{
				VirtualDtManager.ViewVirtualDesktopChanged?.Invoke(pView);
			}

			public void CurrentVirtualDesktopChanged(IVirtualDesktop pDesktopOld, IVirtualDesktop pDesktopNew)
			{
				VirtualDtManager.CurrentVirtualDesktopChanged?.Invoke(null, pDesktopOld, pDesktopNew);
			}

			/// <summary>
			/// The renamed callback forwards the desktop itself and the new name.
			/// </summary>
			public void VirtualDesktopRenamed(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chName)
			{
				VirtualDtManager.ViewVirtualDesktopRenamed?.Invoke(pDesktop, chName);
			}
		}

		/// <summary>
		/// Holds the pinning service and the application-view collection in static fields set by
		/// the constructor, so all of its static methods need an instance to have been constructed
		/// first.
		/// </summary>
		internal class VirtualDesktopPinnedApps : IDisposable
		{
			static IVirtualDesktopPinnedApps VDPinnedApps;
			static IApplicationViewCollection AVCollection;
			internal VirtualDesktopPinnedApps()
			{
				IServiceProvider shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
				Guid iidVPA = CLSID.VirtualDesktopPinnedApps, iidPA = typeof(IVirtualDesktopPinnedApps).GUID;
				// The HRESULT of this QueryService is not checked; a failure shows up only later,
				// when VDPinnedApps is used.
				shell.QueryService(ref iidVPA, ref iidPA, out object vda);
				VDPinnedApps = (IVirtualDesktopPinnedApps)vda;

				Guid IIDIAVC = typeof(IApplicationViewCollection).GUID;
				// The same GUID is passed as both the service ID and the interface ID.
				shell.QueryService(ref IIDIAVC, ref IIDIAVC, out object avco);
				if (avco == null) Library.MsgBoxA.MBox("AVCollection null");
				AVCollection = (IApplicationViewCollection)avco;
			}

			/// <summary>
			/// Converts a failing HRESULT into an exception, so callers either get a view or an
			/// exception; each caller is expected to release the view it gets.
			/// </summary>
			internal static IApplicationView GetViewForHwnd(IntPtr hWnd)
			{
				int hr = AVCollection.GetViewForHwnd(hWnd, out IApplicationView avo);
				if (hr != 0) Marshal.ThrowExceptionForHR(hr);
				return avo;
			}

			/// <summary>
			/// r first records whether the window is already in the requested state. Example: pin =
			/// true on an unpinned window gives IsViewPinned false, so r = false, PinView runs, and
			/// r becomes true. Asking for the state the window is already in returns true without
			/// calling the service. A failing Pin/Unpin leaves r false and puts the exception
			/// message in err.
			/// </summary>
			internal static bool PinWindow(bool pin, IntPtr hWnd, out string err)
			{
				// Not inside the try, so a window without a view throws out of this method instead
				// of filling err.
				Build19041.IApplicationView view = Build19041.VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);
				bool r = VDPinnedApps.IsViewPinned(view) == pin;
				err = null;
				if (!r)
				{
					try
					{
						if (pin) VDPinnedApps.PinView(view);
						else VDPinnedApps.UnpinView(view);
						r = true;
					}
					catch (Exception e)
					{
						err = e.Message;
					}
				}
				Util.ReleaseComObject(view);
				return r;
			}

			/// <summary>
			/// error is set to the name of each step before it runs, so a failure message starts
			/// with the call that threw, for example "VDPinnedApps.IsViewPinned(view): " followed
			/// by the exception text. On failure the method returns false, so callers must check
			/// error to tell an unpinned window from an error.
			/// </summary>
			internal static bool IsPinnedWindow(IntPtr hWnd, out string error)
			{
				bool isPinned = false;
				IApplicationView view = null;
				error = "GetViewForHwnd(hWnd)";
				try
				{
					view = GetViewForHwnd(hWnd);
					error = "VDPinnedApps.IsViewPinned(view)";
					isPinned = VDPinnedApps.IsViewPinned(view);
					error = null;
				}
				catch (Exception e) { error = error + ": " + e.Message; }
				// view stays null when GetViewForHwnd threw, so it is released only when it was
				// obtained.
				if (view != null) Util.ReleaseComObject(view);
				return isPinned;
			}

			/// <summary>
			/// Pins or unpins by the window's AppUserModelId rather than by its view, so the change
			/// reaches every window sharing that ID. The service is called only when the current
			/// state differs from pin, and the return value is true exactly when no step threw.
			/// </summary>
			internal static bool PinApp(bool pin, IntPtr hWnd, out string error)
			{
				string src = null;
				Build19041.IApplicationView view = null;
				try
				{
					src = "GetViewForHwnd(hWnd)";
					view = Build19041.VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);
					src = "GetAppUserModelId(out string id)";
					view.GetAppUserModelId(out string id);
					// If the state already matches pin, nothing changes and the method still
					// succeeds.
					if (Build19041.VirtualDesktopPinnedApps.VDPinnedApps.IsAppIdPinned(id) != pin)
					{
						src = pin ? "PinAppID(id)" : "UnpinAppID(id)";
						if (pin) Build19041.VirtualDesktopPinnedApps.VDPinnedApps.PinAppID(id);
						else Build19041.VirtualDesktopPinnedApps.VDPinnedApps.UnpinAppID(id);
					}
					error = null;
				}
				catch (Exception e) { error = src + ": " + e.Message; }
				if (view != null) Util.ReleaseComObject(view);
				return error == null;
			}

			/// <summary>
			/// Uses the same step-tracking as PinApp, but returns the pinned state, which stays
			/// false when any step throws; a failure can be seen only through error.
			/// </summary>
			internal static bool IsPinApp(IntPtr hWnd, out string error)
			{
				string src = null;
				Build19041.IApplicationView view = null;
				bool isPinned = false;
				try
				{
					src = "GetViewForHwnd()";
					view = Build19041.VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);
					src = "GetAppUserModelId()";
					view.GetAppUserModelId(out string id);
					src = "VDPinnedApps.IsAppIdPinned()";
					isPinned = Build19041.VirtualDesktopPinnedApps.VDPinnedApps.IsAppIdPinned(id);
					error = null;
				}
				catch (Exception e) { error = src + ": " + e.Message; }
				if (view != null) Util.ReleaseComObject(view);
				return isPinned;
			}

			/// <summary>
			/// Releases the static service objects, which are shared by every instance of this
			/// class.
			/// </summary>
			public void Dispose()
			{
				Util.ReleaseComObject(VDPinnedApps);
				Util.ReleaseComObject(AVCollection);
			}
		}

		/// <summary>
		/// Registers one sink with the shell's notification service and keeps the cookie needed to
		/// unregister it.
		/// </summary>
		internal class VirtualDesktopNotificationService : IDisposable
		{
			static IVirtualDesktopNotificationService VDNotificationService;
			/// <summary>
			/// Cookie returned by Register; Dispose needs it to remove the same registration.
			/// </summary>
			static uint RegisterCookie;
			internal VirtualDesktopNotificationService(IVirtualDesktopNotification notification)
			{
				IServiceProvider shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
				Guid socidVDNS = new Guid("a501fdec-4a09-464c-ae4e-1b9c21b84918"), iidIVDNS = typeof(IVirtualDesktopNotificationService).GUID;
				// A non-zero HRESULT is thrown before any registration happens.
				int hr = shell.QueryService(ref socidVDNS, ref iidIVDNS, out object pvdns);
				if (hr != 0) Marshal.ThrowExceptionForHR(hr);
				VDNotificationService = (IVirtualDesktopNotificationService)pvdns;
				RegisterCookie = VDNotificationService.Register(notification);
			}

			/// <summary>
			/// Unregisters before releasing, because Unregister is a call on the service object
			/// that the release gives up.
			/// </summary>
			public void Dispose()
			{
				VDNotificationService.Unregister(RegisterCookie);
				Util.ReleaseComObject(VDNotificationService);
			}
		}
		#endregion
	}
}
