/*
 * Declares the COM interfaces of the shell's virtual desktop service as the rest of Build22621
 * calls them. In a ComImport interface the order of declaration fixes each method's vtable slot,
 * so members may not be reordered, dropped or inserted. The Unknown and Proc7 entries fill slots
 * so that the members after them stay aligned. Methods without PreserveSig turn a failing HRESULT
 * into an exception and hand back the native retval as their C# return value. Strings marked
 * HString cross the boundary as Windows Runtime HSTRINGs.
 */
using System;
using System.Runtime.InteropServices;

namespace VirtualDesktop
{
	internal partial class Build22621
	{
		#region IVirtualDesktopManagerInternal
		/// <summary>
		/// Obtained through the shell service provider in Build22621's constructor. Every hWndOrMon
		/// argument passed by this code is IntPtr.Zero.
		/// </summary>
		[ComImport,
		Guid("B2F925B9-5A0F-4D2E-9F4D-2B1507593C10"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IVirtualDesktopManagerInternal
		{
			int GetCount(IntPtr hWndOrMon);
			void MoveViewToDesktop(IApplicationView view, IVirtualDesktop desktop);
			bool CanViewMoveDesktops(IApplicationView view);
			IVirtualDesktop GetCurrentDesktop(IntPtr hWndOrMon);
			IObjectArray GetAllCurrentDesktops();
			/// <summary>
			/// The desktops come back as an IObjectArray, which Manager's MoveViewToDesktop indexes
			/// with the IVirtualDesktop GUID.
			/// </summary>
			void GetDesktops(IntPtr hWndOrMon, out IObjectArray desktops);
			/// <summary>
			/// PreserveSig makes the int the HRESULT itself, so a failed lookup reports through it
			/// rather than throwing; the desktop arrives through the out parameter.
			/// </summary>
			[PreserveSig] int GetAdjacentDesktop(IVirtualDesktop from, int direction, out IVirtualDesktop desktop);
			void SwitchDesktop(IntPtr hWndOrMon, IVirtualDesktop desktop);
			IVirtualDesktop CreateDesktop(IntPtr hWndOrMon);
			void MoveDesktop(IVirtualDesktop desktop, IntPtr hWndOrMon, int nIndex);
			void RemoveDesktop(IVirtualDesktop desktop, IVirtualDesktop fallback);
			IVirtualDesktop FindDesktop(ref Guid desktopid);
			void GetDesktopSwitchIncludeExcludeViews(IVirtualDesktop desktop, out IObjectArray unknown1, out IObjectArray unknown2);
			void SetDesktopName(IVirtualDesktop desktop, [MarshalAs(UnmanagedType.HString)] string name);
			void SetDesktopWallpaper(IVirtualDesktop desktop, [MarshalAs(UnmanagedType.HString)] string path);
			void UpdateWallpaperPathForAllDesktops([MarshalAs(UnmanagedType.HString)] string path);
			void CopyDesktopState(IApplicationView pView0, IApplicationView pView1);
			int GetDesktopIsPerMonitor();
			void SetDesktopIsPerMonitor(bool state);
		}
		#endregion

		#region IApplicationViewCollection
		/// <summary>
		/// VirtualDesktopPinnedApps obtains this through QueryService to map a window handle to its
		/// IApplicationView, which the move and pin operations need.
		/// </summary>
		[ComImport,
			Guid("1841C6D7-4F9D-42C0-AF41-8747538F10E5"),
			InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IApplicationViewCollection
		{
			int GetViews(out IObjectArray array);
			int GetViewsByZOrder(out IObjectArray array);
			int GetViewsByAppUserModelId(string id, out IObjectArray array);
			/// <summary>
			/// VirtualDesktopPinnedApps.GetViewForHwnd compares this int result with zero and
			/// throws for any other value.
			/// </summary>
			int GetViewForHwnd(IntPtr hwnd, out IApplicationView view);
			int GetViewForApplication(object application, out IApplicationView view);
			int GetViewForAppUserModelId(string id, out IApplicationView view);
			int GetViewInFocus(out IntPtr view);
			int Unknown1(out IntPtr view);
			void RefreshCollection();
			int RegisterForApplicationViewChanges(object listener, out int cookie);
			int UnregisterForApplicationViewChanges(int cookie);
		}
		#endregion

		#region IApplicationView
		/// <summary>
		/// Declared IInspectable-based, so the runtime places the three IInspectable methods ahead
		/// of SetFocus in the vtable; changing this base shifts every slot.
		/// </summary>
		[ComImport,
		Guid("372E1D3B-38D3-42E4-A15B-8AB2B178F513"),
		InterfaceType(ComInterfaceType.InterfaceIsIInspectable)]
		internal interface IApplicationView
		{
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
			/// PinApp and IsPinApp read the app id here and pass it to IVirtualDesktopPinnedApps.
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
		#endregion


		#region IVirtualDesktop
		/// <summary>
		/// A single desktop. Manager's wrappers receive it as object and cast it back to this
		/// interface.
		/// </summary>
		[ComImport,
		Guid("536D3495-B208-4CC9-AE26-DE8111275BF8"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IVirtualDesktop
		{
			bool IsViewVisible(IApplicationView view);
			Guid GetID();
			/// <summary>
			/// Fills the slot between GetID and GetName so the two string getters below stay
			/// aligned.
			/// </summary>
			IntPtr Unknown1();

			[return: MarshalAs(UnmanagedType.HString)]
			string GetName();

			[return: MarshalAs(UnmanagedType.HString)]
			string GetWallpaperPath();
		}
		#endregion

		#region IVirtualDesktopNotification
		/// <summary>
		/// Implemented by Build22621.VirtualDesktopNotification and registered with
		/// IVirtualDesktopNotificationService. The shell calls into these methods, so their order
		/// and signatures must match its slots.
		/// </summary>
		[ComImport,
		Guid("CD403E52-DEED-4C13-B437-B98380F2B1E8"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IVirtualDesktopNotification
		{
			void VirtualDesktopCreated(IObjectArray p0, Build22621.IVirtualDesktop pDesktop);
			void VirtualDesktopDestroyBegin(IObjectArray p0, Build22621.IVirtualDesktop pDestroyed, Build22621.IVirtualDesktop pFallback);
			void VirtualDesktopDestroyFailed(IObjectArray p0, Build22621.IVirtualDesktop pDestroyed, Build22621.IVirtualDesktop pFallback);
			void VirtualDesktopDestroyed(IObjectArray p0, Build22621.IVirtualDesktop pDestroyed, Build22621.IVirtualDesktop pFallback);
			/// <summary>
			/// Fills the slot between VirtualDesktopDestroyed and VirtualDesktopMoved; the
			/// implementation ignores it.
			/// </summary>
			void Proc7(int p0);
			void VirtualDesktopMoved(IObjectArray p0, Build22621.IVirtualDesktop pDesktop, int nIndexFrom, int nIndexTo);
			void VirtualDesktopRenamed(Build22621.IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chName);
			void ViewVirtualDesktopChanged(IntPtr pView);
			void CurrentVirtualDesktopChanged(IObjectArray p0, Build22621.IVirtualDesktop pOld, Build22621.IVirtualDesktop pNew);
			void VirtualDesktopWallpaperChanged(Build22621.IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chPath);
		}
		#endregion

		#region IVirtualDesktopNotificationService
		[ComImport,
		Guid("0CD45E71-D927-4F15-8B0A-8FEF525337BF"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IVirtualDesktopNotificationService
		{
			/// <summary>
			/// The returned cookie is what Unregister takes to detach the same sink.
			/// </summary>
			uint Register(Build22621.IVirtualDesktopNotification pNotification);
			void Unregister(uint dwCookie);
		}
		#endregion

		#region IVirtualDesktopPinnedApps
		/// <summary>
		/// Pinning works either per view, meaning one window, or per app id, meaning every window
		/// of that app; Pin.cs wraps both.
		/// </summary>
		[ComImport,
		Guid("4ce81583-1e4c-4632-a621-07a53543148f"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IVirtualDesktopPinnedApps
		{
			bool IsAppIdPinned(string appId);
			void PinAppID(string appId);
			void UnpinAppID(string appId);
			bool IsViewPinned(Build22621.IApplicationView applicationView);
			void PinView(Build22621.IApplicationView applicationView);
			void UnpinView(Build22621.IApplicationView applicationView);
		}
		#endregion
	}
}
