/*
 * Connects the rest of the program to the shell's virtual desktop COM services, using the
 * interface layouts declared at the end of this class. The constructor creates a shell object,
 * asks it for the desktop manager service, then builds the pinned-apps and notification wrappers
 * and fills VirtualDtManager's static delegate fields with the methods here. Callers there reach
 * these COM calls without seeing the interfaces: desktops cross the boundary as plain objects and
 * each wrapper casts them back to IVirtualDesktop. Shell callbacks arrive through
 * VirtualDesktopNotification and are forwarded to VirtualDtManager's events. All state is static,
 * so the constructor must run before any wrapper is called.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Library;

namespace VirtualDesktop
{
    /// <summary>
    /// Creating an instance installs this class as the active implementation behind
    /// VirtualDtManager; disposing it releases the pinned-apps services.
    /// </summary>
    internal class Build22621A : IDisposable
    {
        /// <summary>
        /// Set once by the constructor and shared by every static wrapper below; it stays null if
        /// the shell returns no service object.
        /// </summary>
        internal static IVirtualDesktopManagerInternal VDManagerInternal;
        internal static VirtualDesktopPinnedApps VDPinnedApps;

        /// <summary>
        /// Steps run in a fixed order: the manager is stored first, then the pinned-apps wrapper is
        /// created because MoveViewToDesktop and the hwnd overload of CanViewMoveDesktopsO depend
        /// on its view collection, then the delegates are published, and the notification service
        /// is registered last.
        /// </summary>
        internal Build22621A()
        {
            // Creates a COM object from the given class id and uses it as an IServiceProvider;
            // QueryService below asks it for service sid with interface iid.
            var shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("c2f03a33-21f5-47fa-b4bb-156362a2f239")));
            Guid sid = new Guid("c5e0cdca-7b6e-41b2-9fc4-d93975cc467b");
            Guid iid = typeof(IVirtualDesktopManagerInternal).GUID;
            object result;
            int hr = shell.QueryService(ref sid, ref iid, out result);
            // A nonzero HRESULT becomes a .NET exception here, so the constructor fails before any
            // VirtualDtManager field is touched.
            if (hr != 0)
                Marshal.ThrowExceptionForHR(hr);
            // If the query succeeds but yields no object, construction ends here and none of the
            // delegates below are installed.
            if (result == null)
                return;

            VDManagerInternal = (IVirtualDesktopManagerInternal)result;
            VDPinnedApps = new VirtualDesktopPinnedApps();
            VirtualDtManager.VDManagerInternal = VDManagerInternal;
            // MoveViewToDesktop reads this GUID by reference when asking the desktop array for an
            // element, so it has to be set before any desktop is fetched by index.
            VirtualDtManager.IVirtualDesktopGuid = typeof(IVirtualDesktop).GUID;
            VirtualDtManager.GetCount = new VirtualDtManager.dlGetCount(GetCount);
            VirtualDtManager.GetID = new VirtualDtManager.dlGetID(GetID);
            VirtualDtManager.GetWallpaperPath = new VirtualDtManager.dlGetWallpaperPath(GetWallpaperPath);
            VirtualDtManager.GetName = new VirtualDtManager.dlGetName(GetName);
            VirtualDtManager.MoveViewToDesktop = new VirtualDtManager.dlMoveViewToDesktop(MoveViewToDesktop);
            // The compiler picks whichever of the two CanViewMoveDesktopsO overloads matches the
            // dlCanViewMoveDesktopsO signature.
            VirtualDtManager.CanViewMoveDesktopsO = new VirtualDtManager.dlCanViewMoveDesktopsO(CanViewMoveDesktopsO);
            VirtualDtManager.GetCurrentDesktop = new VirtualDtManager.dlGetCurrentDesktop(GetCurrentDesktop);
            VirtualDtManager.GetDesktops = new VirtualDtManager.dlGetDesktops(GetDesktops);
            VirtualDtManager.GetAdjacentDesktop = new VirtualDtManager.dlGetAdjacentDesktop(GetAdjacentDesktop);
            VirtualDtManager.SwitchDesktop = new VirtualDtManager.dlSwitchDesktop(SwitchDesktop);
            VirtualDtManager.CreateDesktopW = new VirtualDtManager.dlCreateDesktopW(CreateDesktop);
            VirtualDtManager.MoveDesktop = new VirtualDtManager.dlMoveDesktop(MoveDesktop);
            VirtualDtManager.RemoveDesktop = new VirtualDtManager.dlRemoveDesktop(RemoveDesktop);
            // These four point straight at static methods of VirtualDesktopPinnedApps, which only
            // work after its constructor has filled its static service fields.
            VirtualDtManager.IsPinApp = new VirtualDtManager.dlIsPinApp(VirtualDesktopPinnedApps.IsPinApp);
            VirtualDtManager.PinApp = new VirtualDtManager.dlPinAppIf(VirtualDesktopPinnedApps.PinApp);
            VirtualDtManager.IsPinnedWindow = new VirtualDtManager.dlIsPinnedWindow(VirtualDesktopPinnedApps.IsPinnedWindow);
            VirtualDtManager.PinWindow = new VirtualDtManager.dlPinWindow(VirtualDesktopPinnedApps.PinWindow);
            VirtualDtManager.SetName = new VirtualDtManager.dlSetName(SetDesktopName);
            VirtualDtManager.SetDesktopWallpaper = new VirtualDtManager.dlSetDesktopWallpaper(SetDesktopWallpaper);
            // Left null, so this class offers no per-monitor desktop setting.
            VirtualDtManager.SetDesktopIsPerMonitor = null;
            // Registering creates the subscription right away; from then on shell callbacks can
            // reach VirtualDtManager's events.
            VirtualDtManager.VDNotification = new VirtualDesktopNotificationService(new VirtualDesktopNotification());
        }

        internal static int GetCount()
        {
            return VDManagerInternal.GetCount();
        }
        /// <summary>
        /// Desktop objects come from GetDesktops, GetCurrentDesktop and similar calls; passing
        /// anything that is not an IVirtualDesktop throws InvalidCastException at the cast.
        /// </summary>
        internal static Guid GetID(object desktop)
        {
            var iDesktop = (IVirtualDesktop)desktop;
            return iDesktop.GetId();
        }
        internal static string GetName(object desktop)
        {
            var iDesktop = (IVirtualDesktop)desktop;
            return iDesktop.GetName();
        }
        internal static string GetWallpaperPath(object desktop)
        {
            var iDesktop = (IVirtualDesktop)desktop;
            return iDesktop.GetWallpaperPath();
        }
        // dtIndex: 0-1-2-3...
        internal static void MoveViewToDesktop(IntPtr hWnd, int dtIndex)
        {
            // Turns the window handle into the shell's application view; this throws if the
            // collection reports failure for the handle.
            var view = VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);
            VDManagerInternal.GetDesktops(out var desktops);
            // Fetches the element at dtIndex as an IVirtualDesktop; for example dtIndex 2 selects
            // the third desktop in the order the manager returns them.
            desktops.GetAt(dtIndex, ref VirtualDtManager.IVirtualDesktopGuid, out object obj);
            var desktop = (IVirtualDesktop)obj;
            VDManagerInternal.MoveViewToDesktop(view, desktop);

            // Both the desktop and the view were obtained through COM in this method, so both are
            // released once the move has been requested.
            Util.ReleaseComObject(obj);
            Util.ReleaseComObject(view);
        }
        internal static object GetCurrentDesktop()
        {
            // Returns the IVirtualDesktop as object so callers never need the interface type.
            return VDManagerInternal.GetCurrentDesktop();
        }
        /// <summary>
        /// Takes an already obtained view; the overload below looks the view up from a window
        /// handle first.
        /// </summary>
        internal static bool CanViewMoveDesktopsO(object pView)
        {
            var view = (IApplicationView)pView;
            return VDManagerInternal.CanViewMoveDesktops(view);
        }
        internal static bool CanViewMoveDesktopsO(IntPtr hWnd)
        {
            var view = VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);
            return VDManagerInternal.CanViewMoveDesktops(view);
        }
        /// <summary>
        /// Unlike most wrappers this returns the COM array itself, whose elements are read with
        /// GetAt and the IVirtualDesktop GUID.
        /// </summary>
        internal static IObjectArray GetDesktops()
        {
            VDManagerInternal.GetDesktops(out IObjectArray desktops);
            return desktops;
        }
        internal static object GetAdjacentDesktop(object from, AdjacentDesktop dir)
        {
            var iFromDesktop = (IVirtualDesktop)from;
            // The enum value is passed on as a plain int direction; the desktop comes back through
            // the out parameter, not the return value, which is the HRESULT kept by PreserveSig.
            VDManagerInternal.GetAdjacentDesktop(iFromDesktop, (int)dir, out IVirtualDesktop desktop);
            return desktop;
        }
        internal static void SwitchDesktop(object desktop)
        {
            var iDesktop = (IVirtualDesktop)desktop;
            VDManagerInternal.SwitchDesktop(iDesktop);
        }
        internal static object CreateDesktop()
        {
            return VDManagerInternal.CreateDesktop();
        }
        internal static void MoveDesktop(object desktop, int index)
        {
            var iDesktop = (IVirtualDesktop)desktop;
            VDManagerInternal.MoveDesktop(iDesktop, index);
        }
        /// <summary>
        /// The fallback desktop is passed along with the one being removed; the notification
        /// callbacks report both as pDestroyed and pFallback.
        /// </summary>
        internal static void RemoveDesktop(object desktop, object fallback)
        {
            var iDesktop = (IVirtualDesktop)desktop;
            var iFallback = (IVirtualDesktop)fallback;
            VDManagerInternal.RemoveDesktop(iDesktop, iFallback);
        }
        /// <summary>
        /// Looks a desktop up by its id, such as a value returned from GetID, and returns it typed
        /// rather than as object.
        /// </summary>
        internal static IVirtualDesktop FindDesktop(ref Guid guid)
        {
            return VDManagerInternal.FindDesktop(ref guid);
        }
        internal static void SetDesktopName(object desktop, string name)
        {
            var iDesktop = (IVirtualDesktop)desktop;
            // The name is marshalled as an HSTRING, matching the interface declaration.
            VDManagerInternal.SetDesktopName(iDesktop, name);
        }
        internal static void SetDesktopWallpaper(object desktop, string path)
        {
            var iDesktop = (IVirtualDesktop)desktop;
            VDManagerInternal.SetDesktopWallpaper(iDesktop, path);
        }

        /// <summary>
        /// The pinned-apps wrapper is checked for null because construction can return early before
        /// it is created.
        /// </summary>
        public void Dispose()
        {
            if (VDPinnedApps != null)
                VDPinnedApps.Dispose();
        }

        #region Notification
        /// <summary>
        /// Each callback forwards to a VirtualDtManager event through a null-conditional invoke, so
        /// with no subscribers the callback does nothing. Most pass null as the first argument; the
        /// rename and wallpaper handlers pass the desktop and the new string instead.
        /// </summary>
        internal class VirtualDesktopNotification : IVirtualDesktopNotification
        {
            public void VirtualDesktopCreated(IVirtualDesktop pDesktop)
                => VirtualDtManager.ViewVirtualDesktopCreated?.Invoke(null, pDesktop);

            public void VirtualDesktopDestroyBegin(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback)
                => VirtualDtManager.ViewVirtualDesktopDestroyBegin?.Invoke(null, pDestroyed, pFallback);

            public void VirtualDesktopDestroyFailed(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback)
                => VirtualDtManager.ViewVirtualDesktopDestroyFailed?.Invoke(null, pDestroyed, pFallback);

            public void VirtualDesktopDestroyed(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback)
                => VirtualDtManager.ViewVirtualDesktopDestroyed?.Invoke(null, pDestroyed, pFallback);

            public void VirtualDesktopMoved(IVirtualDesktop pDesktop, int nIndexFrom, int nIndexTo)
                => VirtualDtManager.ViewVirtualDesktopMoved?.Invoke(null, pDesktop, nIndexFrom, nIndexTo);

            public void VirtualDesktopNameChanged(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chName)
                => VirtualDtManager.ViewVirtualDesktopRenamed?.Invoke(pDesktop, chName);

            /// <summary>
            /// The view arrives as a raw pointer and is forwarded unchanged.
            /// </summary>
            public void ViewVirtualDesktopChanged(IntPtr pView)
                => VirtualDtManager.ViewVirtualDesktopChanged?.Invoke(pView);

            public void CurrentVirtualDesktopChanged(IVirtualDesktop pOld, IVirtualDesktop pNew)
                => VirtualDtManager.CurrentVirtualDesktopChanged?.Invoke(null, pOld, pNew);

            public void VirtualDesktopWallpaperChanged(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chPath)
                => VirtualDtManager.WallpaperChanged?.Invoke(pDesktop, chPath);

            #region Not Used
            /// <summary>
            /// These two members are needed to fill the interface's slots but raise no event.
            /// </summary>
            public void VirtualDesktopSwitched(IVirtualDesktop dt) { }
            public void RemoteVirtualDesktopConnected(IVirtualDesktop dt) { }
            #endregion
        }

        /// <summary>
        /// Holds the pinned-apps service and the application-view collection in static fields, so
        /// every static method here uses whatever the most recent constructor stored.
        /// </summary>
        internal class VirtualDesktopPinnedApps : IDisposable
        {
            static IVirtualDesktopPinnedApps VDPinnedApps;
            static IApplicationViewCollection AVCollection;
            internal VirtualDesktopPinnedApps()
            {
                // Creates a fresh shell object from CLSID.ImmersiveShell for these queries.
                var shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
                Guid sid = CLSID.VirtualDesktopPinnedApps;
                Guid iid = typeof(IVirtualDesktopPinnedApps).GUID;
                // The HRESULT of this query is not checked; a null result only shows up later when
                // a method is called on VDPinnedApps.
                shell.QueryService(ref sid, ref iid, out object obj);
                VDPinnedApps = (IVirtualDesktopPinnedApps)obj;

                Guid iAViewCollection = typeof(IApplicationViewCollection).GUID;
                // Service id and interface id are both the collection's interface GUID, so passing
                // them in either order gives the same query.
                iid = iAViewCollection;
                sid = iAViewCollection;
                shell.QueryService(ref iid, ref sid, out obj);
                // A null collection is shown in a message box and then stored as null, so later
                // view lookups would fail.
                if (obj == null)
                    MsgBoxA.MBox("AVCollection null");

                AVCollection = (IApplicationViewCollection)obj;
            }
            internal static IApplicationView GetViewForHwnd(IntPtr hWnd)
            {
                // Every hwnd-based operation in this class goes through here; a nonzero return
                // becomes an exception that the callers' try blocks turn into error text.
                int hr = AVCollection.GetViewForHwnd(hWnd, out IApplicationView view);
                if (hr != 0)
                    Marshal.ThrowExceptionForHR(hr);
                return view;
            }
            /// <summary>
            /// Returns true when the window ends up in the requested state. Example: pin=true on an
            /// already pinned window gives IsViewPinned true == true, so r is true and nothing is
            /// called; on an unpinned window PinView runs and r becomes true unless it throws, in
            /// which case err holds the message and the result is false.
            /// </summary>
            internal static bool PinWindow(bool pin, IntPtr hWnd, out string err)
            {
                // This lookup is outside the try block, so a failure here reaches the caller as an
                // exception instead of through err.
                var view = GetViewForHwnd(hWnd);
                bool r = VDPinnedApps.IsViewPinned(view) == pin;
                err = null;
                if (!r)
                {
                    try
                    {
                        if (pin)
                            VDPinnedApps.PinView(view);
                        else
                            VDPinnedApps.UnpinView(view);
                        r = true;
                    }
                    catch (Exception e) { err = e.Message; }
                }
                // The view is released on both the success and the failure path.
                Util.ReleaseComObject(view);
                return r;
            }
            /// <summary>
            /// Returns false both when the window is not pinned and when a step failed; only error
            /// tells them apart.
            /// </summary>
            internal static bool IsPinnedWindow(IntPtr hWnd, out string error)
            {
                bool result = false;
                IApplicationView view = null;
                // error is set to the name of each step before it runs, so a failure reports where
                // it happened, such as "VDPinnedApps.IsViewPinned(view): " followed by the
                // exception message.
                error = "GetViewForHwnd(hWnd)";
                try
                {
                    view = GetViewForHwnd(hWnd);
                    error = "VDPinnedApps.IsViewPinned(view)";
                    result = VDPinnedApps.IsViewPinned(view);
                    error = null;
                }
                catch (Exception e) { error += ": " + e.Message; }
                if (view != null) Util.ReleaseComObject(view);
                return result;
            }
            /// <summary>
            /// Pins or unpins every window of the app by its user model id rather than this one
            /// window. Success is judged only by error being null, so an app already in the
            /// requested state also returns true.
            /// </summary>
            internal static bool PinApp(bool pin, IntPtr hWnd, out string error)
            {
                string cm = null;
                IApplicationView view = null;
                try
                {
                    cm = "GetViewForHwnd(hWnd)";
                    view = GetViewForHwnd(hWnd);
                    cm = "GetAppUserModelId(out string id)";
                    view.GetAppUserModelId(out string id);

                    // Calls the service only when the current state differs; pin=false on an
                    // unpinned app makes no call.
                    if (VDPinnedApps.IsAppIdPinned(id) != pin)
                    {
                        cm = pin ? "PinAppID(id)" : "UnpinAppID(id)";
                        if (pin)
                            VDPinnedApps.PinAppID(id);
                        else
                            VDPinnedApps.UnpinAppID(id);
                    }
                    error = null;
                }
                catch (Exception e) { error = cm + ": " + e.Message; }
                if (view != null) Util.ReleaseComObject(view);
                return error == null;
            }
            /// <summary>
            /// Like IsPinnedWindow, false can mean either not pinned or failed; error is null only
            /// when every step succeeded.
            /// </summary>
            internal static bool IsPinApp(IntPtr hWnd, out string error)
            {
                string cm = null;
                IApplicationView view = null;
                bool result = false;
                try
                {
                    cm = "GetViewForHwnd()";
                    view = GetViewForHwnd(hWnd);
                    cm = "GetAppUserModelId()";
                    view.GetAppUserModelId(out string id);
                    cm = "VDPinnedApps.IsAppIdPinned()";
                    result = VDPinnedApps.IsAppIdPinned(id);
                    error = null;
                }
                catch (Exception e) { error = cm +  ": " + e.Message; }
                if (view != null) Util.ReleaseComObject(view);
                return result;
            }
            /// <summary>
            /// Releases the two static COM references this class holds.
            /// </summary>
            public void Dispose()
            {
                Util.ReleaseComObject(VDPinnedApps);
                Util.ReleaseComObject(AVCollection);
            }
        }

        /// <summary>
        /// The service and registration cookie are static, so they belong to the most recently
        /// constructed instance.
        /// </summary>
        internal class VirtualDesktopNotificationService : IDisposable
        {
            static IVirtualDesktopNotificationService VDNotificationService;
            static uint RegisterCookie;
            internal VirtualDesktopNotificationService(IVirtualDesktopNotification notification)
            {
                var shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
                Guid sid = new Guid("a501fdec-4a09-464c-ae4e-1b9c21b84918");
                Guid iid = typeof(IVirtualDesktopNotificationService).GUID;
                object result;
                // Queries a fresh shell object for the notification service and throws on a
                // nonzero HRESULT, so no registration is attempted after a failed query.
                int hr = shell.QueryService(ref sid, ref iid, out result);
                if (hr != 0)
                    Marshal.ThrowExceptionForHR(hr);

                VDNotificationService = (IVirtualDesktopNotificationService)result;
                // The cookie returned here is the only handle to this subscription and is what
                // Dispose passes to Unregister.
                RegisterCookie = VDNotificationService.Register(notification);
            }
            /// <summary>
            /// Unregisters before releasing, since the call needs the service reference that the
            /// release gives up.
            /// </summary>
            public void Dispose()
            {
                VDNotificationService.Unregister(RegisterCookie);
                Util.ReleaseComObject(VDNotificationService);
            }
        }
        #endregion

        #region Interop
        /// <summary>
        /// For these COM interfaces the runtime maps members to native method slots in declaration
        /// order, so members must not be reordered, added or removed in the middle.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("3F07F4BE-B107-441A-AF0F-39D82529072C")]
        internal interface IVirtualDesktop
        {
            bool IsViewVisible(IApplicationView view);
            Guid GetId();
            [return: MarshalAs(UnmanagedType.HString)]
            string GetName();
            [return: MarshalAs(UnmanagedType.HString)]
            string GetWallpaperPath();
            bool IsRemote();
        }

        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("A3175F2D-239C-4BD2-8AA0-EEBA8B0B138E")]
        // Undocumented
        internal interface IVirtualDesktopManagerInternal
        {
            /// <summary>
            /// Members without PreserveSig turn a failing HRESULT into an exception and return the
            /// value of the trailing out parameter.
            /// </summary>
            int GetCount();
            void MoveViewToDesktop(IApplicationView view, IVirtualDesktop desktop);
            bool CanViewMoveDesktops(IApplicationView view);
            IVirtualDesktop GetCurrentDesktop();
            void GetDesktops(out IObjectArray desktops);
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetAdjacentDesktop(IVirtualDesktop from, int direction, out IVirtualDesktop desktop);
            void SwitchDesktop(IVirtualDesktop desktop);
            IVirtualDesktop CreateDesktop();
            void MoveDesktop(IVirtualDesktop desktop, int nIndex);
            void RemoveDesktop(IVirtualDesktop desktop, IVirtualDesktop fallback);
            IVirtualDesktop FindDesktop(ref Guid desktopid);
            void GetDesktopSwitchIncludeExcludeViews(IVirtualDesktop desktop, out IObjectArray unknown1, out IObjectArray unknown2);
            void SetDesktopName(IVirtualDesktop desktop, [MarshalAs(UnmanagedType.HString)] string name);
            void SetDesktopWallpaper(IVirtualDesktop desktop, [MarshalAs(UnmanagedType.HString)] string path);
            void UpdateWallpaperPathForAllDesktops([MarshalAs(UnmanagedType.HString)] string path);
            void CopyDesktopState(IApplicationView pView0, IApplicationView pView1);
            void CreateRemoteDesktop([MarshalAs(UnmanagedType.HString)] string path, out IVirtualDesktop desktop);
            void SwitchRemoteDesktop(IVirtualDesktop desktop);
            void SwitchDesktopWithAnimation(IVirtualDesktop desktop);
            void GetLastActiveDesktop(out IVirtualDesktop desktop);
            void WaitForAnimationToComplete();
        }

        /// <summary>
        /// Declared as IInspectable-based, so the runtime accounts for the IInspectable methods
        /// before SetFocus; the numbered Unknown members only take up slots and are not called
        /// here.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIInspectable)]
        [Guid("372E1D3B-38D3-42E4-A15B-8AB2B178F513")]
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
            /// The id comes back as a null-terminated wide string; PinApp and IsPinApp read it to
            /// address the whole app.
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
            int ApplyOperation(IntPtr operation); // <IApplicationViewOperation>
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
        /// Only GetViewForHwnd is called in this class, by VirtualDesktopPinnedApps.GetViewForHwnd.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("1841C6D7-4F9D-42C0-AF41-8747538F10E5")]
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
        /// <summary>
        /// VirtualDesktopNotification implements this interface, and Register hands an instance of
        /// it to the shell for callbacks.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("B287FA1C-7771-471A-A2DF-9B6B21F0D675")]
        internal interface IVirtualDesktopNotification
        {
            void VirtualDesktopCreated(IVirtualDesktop pDesktop);
            void VirtualDesktopDestroyBegin(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback);
            void VirtualDesktopDestroyFailed(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback);
            void VirtualDesktopDestroyed(IVirtualDesktop pDestroyed, IVirtualDesktop pFallback);
            void VirtualDesktopMoved(IVirtualDesktop pDesktop, int nIndexFrom, int nIndexTo);
            void VirtualDesktopNameChanged(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chName);
            void ViewVirtualDesktopChanged(IntPtr pView);
            void CurrentVirtualDesktopChanged(IVirtualDesktop pOld, IVirtualDesktop pNew);
            void VirtualDesktopWallpaperChanged(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chPath);
            void VirtualDesktopSwitched(IVirtualDesktop pDesktop);
            void RemoteVirtualDesktopConnected(IVirtualDesktop pDesktop);
        }
        /// <summary>
        /// The app-level members take a user model id string; the view-level members work on one
        /// window's view.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("4ce81583-1e4c-4632-a621-07a53543148f")]
        internal interface IVirtualDesktopPinnedApps
        {
            bool IsAppIdPinned(string appId);
            void PinAppID(string appId);
            void UnpinAppID(string appId);
            bool IsViewPinned(IApplicationView applicationView);
            void PinView(IApplicationView applicationView);
            void UnpinView(IApplicationView applicationView);
        }
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0CD45E71-D927-4F15-8B0A-8FEF525337BF")]
        internal interface IVirtualDesktopNotificationService
        {
            /// <summary>
            /// Returns the cookie that Unregister needs later to end the same subscription.
            /// </summary>
            uint Register(IVirtualDesktopNotification pNotification);
            void Unregister(uint dwCookie);
        }
        #endregion
    }
}
