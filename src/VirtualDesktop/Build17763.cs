/*
 * Connects to the shell's internal virtual-desktop services for the interface layout declared at
 * the end of the class and publishes them through VirtualDtManager. The constructor asks the
 * immersive shell for the internal desktop manager and creates the pin and view helper. It then
 * stores each static wrapper in a VirtualDtManager delegate and last registers a notification sink
 * that forwards shell callbacks to VirtualDtManager's event delegates. Every wrapper reads the
 * static VDManagerInternal or the helper's static fields, so the constructor must finish before
 * any delegate is called. Wrappers accept and return desktops as object and cast them back to the
 * nested IVirtualDesktop internally.
 */
using System;
using System.Runtime.InteropServices;

using Library;

namespace VirtualDesktop
{
	/// <summary>
	/// Windows 10 1809 (17763)、1903/1909 (18362/18363) も。2004 前なのでデスクトップ名が無い。
	/// GetName, GetWallpaperPath, MoveDesktop, SetName, SetDesktopWallpaper, SetDesktopIsPerMonitor は null のまま。
	/// </summary>
	internal class Build17763
	{
		/// <summary>
		/// Shared by every static wrapper below and set once by the constructor. It stays null if
		/// the shell query succeeds without returning an object, and in that case no
		/// VirtualDtManager delegate is assigned either.
		/// </summary>
		internal static IVirtualDesktopManagerInternal VDManagerInternal;
		/// <summary>
		/// Holds the helper instance, whose constructor fills the helper's static service fields
		/// that the pin and view methods depend on.
		/// </summary>
		internal static VirtualDesktopPinnedApps VDPinnedApps;

		internal Build17763()
		{
			// A new immersive shell object is created and used as an IServiceProvider. Each
			// service this class needs is obtained from it through QueryService, passing a service
			// id and the interface id of the matching nested ComImport declaration.
			IServiceProvider shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
			Guid sid = new Guid("c5e0cdca-7b6e-41b2-9fc4-d93975cc467b");
			// The interface id comes from the Guid attribute on the nested interface, so the shell
			// hands back an object whose vtable must match the method order declared below.
			Guid iid = typeof(IVirtualDesktopManagerInternal).GUID;
			int hr = shell.QueryService(ref sid, ref iid, out object obj);
			// A failing HRESULT becomes an exception here, so the constructor throws before
			// assigning anything. A successful call that yields a null object is handled on the
			// next line instead.
			if (hr != 0) Marshal.ThrowExceptionForHR(hr);
			// Returning here leaves VDManagerInternal null and assigns no VirtualDtManager
			// delegate in this constructor.
			if (obj == null) return;

			VDManagerInternal = (IVirtualDesktopManagerInternal)obj;
			// Created only after VDManagerInternal is set. It runs its own shell queries for the
			// pinning service and the view collection.
			VDPinnedApps = new VirtualDesktopPinnedApps();

			VirtualDtManager.VDManagerInternal = VDManagerInternal;
			// Stored so that callers such as MoveViewToDesktop can pass it by ref to
			// IObjectArray.GetAt and receive items that cast to this nested IVirtualDesktop.
			VirtualDtManager.IVirtualDesktopGuid = typeof(IVirtualDesktop).GUID;
			// Each assignment stores a static method group as a delegate, and other code reaches
			// these wrappers through those delegates.
			VirtualDtManager.GetCount = GetCount;
			VirtualDtManager.GetID = GetID;
			VirtualDtManager.MoveViewToDesktop = MoveViewToDesktop;
			VirtualDtManager.CanViewMoveDesktopsO = CanViewMoveDesktopsO;
			VirtualDtManager.GetCurrentDesktop = GetCurrentDesktop;
			VirtualDtManager.GetDesktops = GetDesktops;
			VirtualDtManager.GetAdjacentDesktop = GetAdjacentDesktop;
			VirtualDtManager.SwitchDesktop = SwitchDesktop;
			VirtualDtManager.CreateDesktopW = CreateDesktop;
			VirtualDtManager.RemoveDesktop = RemoveDesktop;
			// The pin delegates point at the helper's static methods, which only work once the
			// helper constructor above has filled its static fields.
			VirtualDtManager.IsPinApp = VirtualDesktopPinnedApps.IsPinApp;
			VirtualDtManager.PinApp = VirtualDesktopPinnedApps.PinApp;
			VirtualDtManager.IsPinnedWindow = VirtualDesktopPinnedApps.IsPinnedWindow;
			VirtualDtManager.PinWindow = VirtualDesktopPinnedApps.PinWindow;
			// 通知の登録は最後
			VirtualDtManager.VDNotification = new VirtualDesktopNotificationService(new VirtualDesktopNotification());
		}

		internal static int GetCount()
		{
			return VDManagerInternal.GetCount();
		}
		/// <summary>
		/// The cast queries the COM object for the nested IVirtualDesktop, so the object must be a
		/// desktop obtained through these interfaces.
		/// </summary>
		internal static Guid GetID(object desktop)
		{
			return ((IVirtualDesktop)desktop).GetID();
		}
		/// <summary>
		/// dtIndex: 0-1-2-3... 現在の並び順
		/// </summary>
		internal static void MoveViewToDesktop(IntPtr hWnd, int dtIndex)
		{
			// Resolves the window to its shell view first. GetViewForHwnd throws on a nonzero
			// result, so an unknown hWnd stops the method before any desktop is fetched.
			IApplicationView view = VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);
			// The list is fetched fresh on every call, so dtIndex follows the order at that
			// moment. For example, dtIndex 2 picks the third desktop currently listed.
			VDManagerInternal.GetDesktops(out IObjectArray desktops);
			desktops.GetAt(dtIndex, ref VirtualDtManager.IVirtualDesktopGuid, out object target);
			VDManagerInternal.MoveViewToDesktop(view, (IVirtualDesktop)target);
			// The target desktop and the view obtained in this method are both released after the
			// move call returns.
			Util.ReleaseComObject(target);
			Util.ReleaseComObject(view);
		}
		internal static bool CanViewMoveDesktopsO(object pView)
		{
			// pView arrives as object and is cast to this nested IApplicationView before the shell
			// is asked.
			return VDManagerInternal.CanViewMoveDesktops((IApplicationView)pView);
		}
		internal static object GetCurrentDesktop()
		{
			return VDManagerInternal.GetCurrentDesktop();
		}
		internal static IObjectArray GetDesktops()
		{
			// The shell fills the array through the out parameter. It is returned as is, and this
			// method does not release it.
			VDManagerInternal.GetDesktops(out IObjectArray desktops);
			return desktops;
		}
		/// <summary>
		/// 隣が無い場合は HRESULT が失敗で null を返す。
		/// </summary>
		internal static object GetAdjacentDesktop(object from, AdjacentDesktop dir)
		{
			// Because the call is declared PreserveSig, a failing HRESULT comes back as the
			// discarded return value rather than as an exception. (int)dir passes the enum's
			// numeric value through as the direction.
			VDManagerInternal.GetAdjacentDesktop((IVirtualDesktop)from, (int)dir, out IVirtualDesktop desktop);
			return desktop;
		}
		internal static void SwitchDesktop(object desktop)
		{
			VDManagerInternal.SwitchDesktop((IVirtualDesktop)desktop);
		}
		internal static object CreateDesktop()
		{
			// The new desktop is returned as object, like the other wrappers, so callers do not
			// depend on the nested interface type.
			return VDManagerInternal.CreateDesktop();
		}
		internal static void RemoveDesktop(object desktop, object fallback)
		{
			// Both arguments are cast to the nested IVirtualDesktop, and the fallback desktop is
			// handed to the shell together with the desktop being removed.
			VDManagerInternal.RemoveDesktop((IVirtualDesktop)desktop, (IVirtualDesktop)fallback);
		}

		#region classes
		/// <summary>
		/// シェルからの通知を VirtualDtManager の delegate へ渡す。Win10 の通知には IObjectArray が無いので null。
		/// </summary>
		internal class VirtualDesktopNotification : IVirtualDesktopNotification
		{
			/// <summary>
			/// Each handler uses ?.Invoke, so a callback whose VirtualDtManager delegate has not
			/// been assigned is dropped. Null is passed as the first argument.
			/// </summary>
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
				// The view arrives as a raw pointer and is forwarded unchanged, without being
				// wrapped as IApplicationView.
				VirtualDtManager.ViewVirtualDesktopChanged?.Invoke(pView);
			}
			public void CurrentVirtualDesktopChanged(IVirtualDesktop pOld, IVirtualDesktop pNew)
			{
				VirtualDtManager.CurrentVirtualDesktopChanged?.Invoke(null, pOld, pNew);
			}
		}

		/// <summary>
		/// 全デスクトップ表示（ピン留め）とウインドウのビュー取得。static なので作成後に使える。
		/// </summary>
		internal class VirtualDesktopPinnedApps
		{
			/// <summary>
			/// These static fields are shared by all the static helper methods and are set only
			/// when an instance is constructed.
			/// </summary>
			static IVirtualDesktopPinnedApps VDPinnedApps;
			static IApplicationViewCollection AVCollection;

			internal VirtualDesktopPinnedApps()
			{
				IServiceProvider shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
				// The pinning service id comes from the shared CLSID class, while the interface id
				// comes from the nested declaration.
				Guid sid = CLSID.VirtualDesktopPinnedApps;
				Guid iid = typeof(IVirtualDesktopPinnedApps).GUID;
				shell.QueryService(ref sid, ref iid, out object obj);
				VDPinnedApps = (IVirtualDesktopPinnedApps)obj;

				// ビューコレクションはサービスIDもインターフェイスIDと同じ
				Guid iidAVC = typeof(IApplicationViewCollection).GUID;
				shell.QueryService(ref iidAVC, ref iidAVC, out obj);
				// A null result is reported in a message box, and the assignment below still runs,
				// leaving AVCollection null.
				if (obj == null) MsgBoxA.MBox("AVCollection null");
				AVCollection = (IApplicationViewCollection)obj;
			}

			internal static IApplicationView GetViewForHwnd(IntPtr hWnd)
			{
				// A nonzero int result is turned into an exception. PinWindow, IsPinnedWindow,
				// PinApp, IsPinApp and MoveViewToDesktop rely on that exception to reach their
				// error handling or to stop.
				int hr = AVCollection.GetViewForHwnd(hWnd, out IApplicationView view);
				if (hr != 0) Marshal.ThrowExceptionForHR(hr);
				return view;
			}

			/// <summary>
			/// 既に指定の状態か、変更できたら true。err は PinView/UnpinView の失敗時のみ。
			/// </summary>
			internal static bool PinWindow(bool pin, IntPtr hWnd, out string err)
			{
				IApplicationView view = GetViewForHwnd(hWnd);
				// r starts true when the view is already in the requested state. For example, pin
				// true on an already pinned view gives r true, and nothing changes. GetViewForHwnd
				// above runs outside the try, so its exception reaches the caller.
				bool r = VDPinnedApps.IsViewPinned(view) == pin;
				err = null;
				if (!r)
				{
					try
					{
						if (pin) VDPinnedApps.PinView(view);
						else VDPinnedApps.UnpinView(view);
						// Set only when PinView or UnpinView returns without throwing. Otherwise
						// err takes the exception message and r stays false.
						r = true;
					}
					catch (Exception e) { err = e.Message; }
				}
				Util.ReleaseComObject(view);
				return r;
			}

			/// <summary>
			/// 失敗時も false。error が null でなければ取得できなかった。
			/// </summary>
			internal static bool IsPinnedWindow(IntPtr hWnd, out string error)
			{
				bool pinned = false;
				IApplicationView view = null;
				// error is preset to the name of the step about to run, so the catch appends the
				// message to whichever step threw. For example, a failure in IsViewPinned yields
				// "VDPinnedApps.IsViewPinned(view): " followed by the exception text.
				error = "GetViewForHwnd(hWnd)";
				try
				{
					view = GetViewForHwnd(hWnd);
					error = "VDPinnedApps.IsViewPinned(view)";
					pinned = VDPinnedApps.IsViewPinned(view);
					error = null;
				}
				catch (Exception e) { error += ": " + e.Message; }
				// view is still null if GetViewForHwnd threw, so the release is skipped in that
				// case.
				if (view != null) Util.ReleaseComObject(view);
				return pinned;
			}

			/// <summary>
			/// AppUserModelId で指定するので、同じアプリの全ウインドウが対象。例外が無ければ true。
			/// </summary>
			internal static bool PinApp(bool pin, IntPtr hWnd, out string error)
			{
				// step names the current stage for the error text. It is set before each call that
				// can throw.
				string step = null;
				IApplicationView view = null;
				try
				{
					step = "GetViewForHwnd(hWnd)";
					view = GetViewForHwnd(hWnd);
					step = "GetAppUserModelId(out string id)";
					// The int result of GetAppUserModelId is not inspected. The id it yields
					// decides which pinned-app entry is checked and changed.
					view.GetAppUserModelId(out string id);
					// Pin or unpin is issued only when the current state differs from the
					// requested one. A request that is already satisfied still sets error to null
					// and returns true.
					if (VDPinnedApps.IsAppIdPinned(id) != pin)
					{
						step = pin ? "PinAppID(id)" : "UnpinAppID(id)";
						if (pin) VDPinnedApps.PinAppID(id);
						else VDPinnedApps.UnpinAppID(id);
					}
					error = null;
				}
				catch (Exception e) { error = step + ": " + e.Message; }
				if (view != null) Util.ReleaseComObject(view);
				return error == null;
			}

			/// <summary>
			/// 失敗時も false。error が null でなければ取得できなかった。
			/// </summary>
			internal static bool IsPinApp(IntPtr hWnd, out string error)
			{
				string step = null;
				IApplicationView view = null;
				bool pinned = false;
				try
				{
					step = "GetViewForHwnd()";
					view = GetViewForHwnd(hWnd);
					step = "GetAppUserModelId()";
					view.GetAppUserModelId(out string id);
					// Each stage name is recorded before its call, so the error text says which of
					// the three calls threw.
					step = "VDPinnedApps.IsAppIdPinned()";
					pinned = VDPinnedApps.IsAppIdPinned(id);
					error = null;
				}
				catch (Exception e) { error = step + ": " + e.Message; }
				if (view != null) Util.ReleaseComObject(view);
				return pinned;
			}
		}

		/// <summary>
		/// 通知の登録。Dispose で登録解除。
		/// </summary>
		internal class VirtualDesktopNotificationService : IDisposable
		{
			/// <summary>
			/// Both fields are static, so Dispose unregisters whichever cookie was stored by the
			/// most recent construction.
			/// </summary>
			static IVirtualDesktopNotificationService VDNotificationService;
			static uint RegisterCookie;

			internal VirtualDesktopNotificationService(IVirtualDesktopNotification notification)
			{
				IServiceProvider shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
				// Service id for the notification service. It is paired with the interface id from
				// the nested declaration.
				Guid sid = new Guid("a501fdec-4a09-464c-ae4e-1b9c21b84918");
				Guid iid = typeof(IVirtualDesktopNotificationService).GUID;
				int hr = shell.QueryService(ref sid, ref iid, out object obj);
				if (hr != 0) Marshal.ThrowExceptionForHR(hr);
				VDNotificationService = (IVirtualDesktopNotificationService)obj;
				// Register returns the cookie that Dispose later hands to Unregister. The sink
				// passed in receives callbacks from this point on.
				RegisterCookie = VDNotificationService.Register(notification);
			}

			public void Dispose()
			{
				// Unregister runs before the release, so the service is still referenced when the
				// cookie is revoked.
				VDNotificationService.Unregister(RegisterCookie);
				Util.ReleaseComObject(VDNotificationService);
			}
		}
		#endregion

		#region COM Interfaces
		/// <summary>
		/// メソッドの順序は vtable の順序。使わないものも位置を保つため消さない。
		/// </summary>
		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("FF72FFDD-BE7E-43FC-9C03-AD81681E88E4")]
		internal interface IVirtualDesktop
		{
			bool IsViewVisible(IApplicationView view);
			/// <summary>
			/// Supplies the Guid that the GetID wrapper returns as the desktop's identity.
			/// </summary>
			Guid GetID();
		}

		/// <summary>
		/// This Guid is the interface id the constructor requests, so the shell's object must
		/// follow the method order listed here.
		/// </summary>
		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("F31574D6-B682-4CDC-BD56-1827860ABEC6")]
		internal interface IVirtualDesktopManagerInternal
		{
			int GetCount();
			void MoveViewToDesktop(IApplicationView view, IVirtualDesktop desktop);
			bool CanViewMoveDesktops(IApplicationView view);
			IVirtualDesktop GetCurrentDesktop();
			void GetDesktops(out IObjectArray desktops);
			/// <summary>
			/// PreserveSig appears only on GetAdjacentDesktop in this interface, so a missing
			/// neighbour does not raise an exception. Every other method converts a failing HRESULT
			/// into one.
			/// </summary>
			[PreserveSig]
			int GetAdjacentDesktop(IVirtualDesktop from, int direction, out IVirtualDesktop desktop);
			void SwitchDesktop(IVirtualDesktop desktop);
			IVirtualDesktop CreateDesktop();
			void RemoveDesktop(IVirtualDesktop desktop, IVirtualDesktop fallback);
			/// <summary>
			/// FindDesktop is declared but not called by the wrappers in this class.
			/// </summary>
			IVirtualDesktop FindDesktop(ref Guid desktopId);
		}

		/// <summary>
		/// IInspectable 派生なので先頭に IInspectable の3つが入る。19041 と同じ。
		/// </summary>
		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIInspectable), Guid("372E1D3B-38D3-42E4-A15B-8AB2B178F513")]
		internal interface IApplicationView
		{
			/// <summary>
			/// GetAppUserModelId, the twelfth method after the IInspectable entries, is the only
			/// one called in this class.
			/// </summary>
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
			/// <summary>
			/// LPWStr makes the marshaller convert the returned wide string into a .NET string.
			/// </summary>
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

		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("1841C6D7-4F9D-42C0-AF41-8747538F10E5")]
		internal interface IApplicationViewCollection
		{
			/// <summary>
			/// Only GetViewForHwnd, the fourth slot, is called in this class.
			/// </summary>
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

		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("C179334C-4295-40D3-BEA1-C654D965605A")]
		internal interface IVirtualDesktopNotification
		{
			/// <summary>
			/// The shell calls these by slot, and the nested sink class implements all six.
			/// </summary>
			void VirtualDesktopCreated(IVirtualDesktop pDesktop);
			void VirtualDesktopDestroyBegin(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback);
			void VirtualDesktopDestroyFailed(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback);
			void VirtualDesktopDestroyed(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback);
			void ViewVirtualDesktopChanged(IntPtr pView);
			void CurrentVirtualDesktopChanged(IVirtualDesktop pOld, IVirtualDesktop pNew);
		}

		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0CD45E71-D927-4F15-8B0A-8FEF525337BF")]
		internal interface IVirtualDesktopNotificationService
		{
			/// <summary>
			/// The returned cookie is what the notification service class stores for Unregister.
			/// </summary>
			uint Register(IVirtualDesktopNotification pNotification);
			void Unregister(uint dwCookie);
		}

		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("4CE81583-1E4C-4632-A621-07A53543148F")]
		internal interface IVirtualDesktopPinnedApps
		{
			/// <summary>
			/// The first three methods take an AppUserModelId string and the last three take an
			/// IApplicationView. PinApp and IsPinApp use the former, and PinWindow and
			/// IsPinnedWindow use the latter.
			/// </summary>
			bool IsAppIdPinned(string appId);
			void PinAppID(string appId);
			void UnpinAppID(string appId);
			bool IsViewPinned(IApplicationView applicationView);
			void PinView(IApplicationView applicationView);
			void UnpinView(IApplicationView applicationView);
		}
		#endregion
	}
}
