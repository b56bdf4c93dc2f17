/*
 * Connects the program's virtual desktop manager to the shell's COM services. The constructor asks
 * a shell service provider for the internal desktop manager, then creates the pinned-apps helper.
 * It stores delegates to the static wrappers below in the static fields of VirtualDtManager, and
 * registers a notification sink that forwards shell callbacks to VirtualDtManager's event
 * delegates. The wrappers cast the untyped desktop objects that VirtualDtManager hands them to
 * IVirtualDesktop before calling the interface, and they share state only through static fields,
 * so the constructor must finish before any delegate is invoked. The nested COM interfaces are
 * declared in vtable order, so their member order must not change.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Library;

namespace VirtualDesktop
{
  /// <summary>
  /// Created once to install this build's implementation; its instance holds nothing beyond the
  /// pinned-apps helper that Dispose releases, and everything else lives in static fields.
  /// </summary>
  internal class Build22000 : IDisposable
  {
    /// <summary>
    /// Set only by the constructor and also copied into VirtualDtManager.VDManagerInternal; every
    /// static wrapper below dereferences it, so calling one before construction throws
    /// NullReferenceException.
    /// </summary>
    internal static IVirtualDesktopManagerInternal VDManagerInternal;
    /// <summary>
    /// Kept so Dispose can release the services it holds; the helper's own methods are static and
    /// are reached through the delegates, not through this field.
    /// </summary>
    internal static VirtualDesktopPinnedApps VDPinnedApps;

    //----------------------------------------------------------------------------------
    //
    #region --- Constructor(s) ---
    //
    //----------------------------------------------------------------------------------
    internal Build22000()
    {
      // hr and obj are declared outside the inner block so the null check and cast after it can
      // use the queried service.
      int hr;
      object obj;

      //------------

      {
        // The shell object is created from its CLSID and used as an IServiceProvider, whose
        // QueryService looks up a service by service ID and returns it through the requested
        // interface ID.
        IServiceProvider shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("c2f03a33-21f5-47fa-b4bb-156362a2f239"))); // from shlobj_core.h
        Guid SID_VirtualDesktopManagerInternal = new Guid("c5e0cdca-7b6e-41b2-9fc4-d93975cc467b");
        Guid IID_IVirtualDesktopManagerInternal = typeof(IVirtualDesktopManagerInternal).GUID;
        // QueryService reports failure as an HRESULT rather than an exception because the call
        // returns an int.
        hr = shell.QueryService(ref SID_VirtualDesktopManagerInternal, ref IID_IVirtualDesktopManagerInternal, out obj);

        // Any non-zero HRESULT becomes an exception here, so a failed lookup aborts construction
        // before any VirtualDtManager field is touched.
        if (hr != 0) Marshal.ThrowExceptionForHR(hr);
      }

      // Exit if obj null
      if (obj is null)
      {
        // Returning early leaves every VirtualDtManager delegate and the VDPinnedApps field
        // unassigned; Dispose tolerates this through its null-conditional call.
        return;
      }

      // The cast is checked against the interface GUID declared below; an object that does not
      // support it throws InvalidCastException.
      VDManagerInternal = (IVirtualDesktopManagerInternal)obj;

      // unmanaged COM service
      VDPinnedApps = new VirtualDesktopPinnedApps();

      // manager
      VirtualDtManager.VDManagerInternal = VDManagerInternal;

      // This GUID is passed to IObjectArray.GetAt in MoveViewToDesktop so that array elements come
      // back as IVirtualDesktop, so it must be set before that wrapper runs.
      VirtualDtManager.IVirtualDesktopGuid = typeof(IVirtualDesktop).GUID;

      // From here on VirtualDtManager calls desktop operations only through these delegates, which
      // keeps callers independent of this build's interface layouts.
      VirtualDtManager.GetCount = new VirtualDtManager.dlGetCount(Build22000.GetCount);
      VirtualDtManager.GetID = new VirtualDtManager.dlGetID(Build22000.GetID);
      VirtualDtManager.GetWallpaperPath = new VirtualDtManager.dlGetWallpaperPath(Build22000.GetWallpaperPath);
      VirtualDtManager.GetName = new VirtualDtManager.dlGetName(Build22000.GetName);
      VirtualDtManager.MoveViewToDesktop = new VirtualDtManager.dlMoveViewToDesktop(Build22000.MoveViewToDesktop);
      VirtualDtManager.CanViewMoveDesktopsO = new VirtualDtManager.dlCanViewMoveDesktopsO(Build22000.CanViewMoveDesktopsO);
      VirtualDtManager.GetCurrentDesktop = new VirtualDtManager.dlGetCurrentDesktop(Build22000.GetCurrentDesktop);
      VirtualDtManager.GetDesktops = new VirtualDtManager.dlGetDesktops(Build22000.GetDesktops);
      VirtualDtManager.GetAdjacentDesktop = new VirtualDtManager.dlGetAdjacentDesktop(Build22000.GetAdjacentDesktop);
      VirtualDtManager.SwitchDesktop = new VirtualDtManager.dlSwitchDesktop(Build22000.SwitchDesktop);
      // The manager's field is named CreateDesktopW but is bound to this class's CreateDesktop.
      VirtualDtManager.CreateDesktopW = new VirtualDtManager.dlCreateDesktopW(Build22000.CreateDesktop);
      VirtualDtManager.MoveDesktop = new VirtualDtManager.dlMoveDesktop(Build22000.MoveDesktop);
      VirtualDtManager.RemoveDesktop = new VirtualDtManager.dlRemoveDesktop(Build22000.RemoveDesktop);
      // These four delegates point at static methods of the nested helper, which read fields
      // filled by the VirtualDesktopPinnedApps constructor above, so that object must be created
      // first.
      VirtualDtManager.IsPinApp = new VirtualDtManager.dlIsPinApp(VirtualDesktopPinnedApps.IsPinApp);
      VirtualDtManager.PinApp = new VirtualDtManager.dlPinAppIf(VirtualDesktopPinnedApps.PinApp);
      VirtualDtManager.IsPinnedWindow = new VirtualDtManager.dlIsPinnedWindow(VirtualDesktopPinnedApps.IsPinnedWindow);
      VirtualDtManager.PinWindow = new VirtualDtManager.dlPinWindow(VirtualDesktopPinnedApps.PinWindow);
      // SetName is bound to SetDesktopName, which renames through the manager rather than through
      // the desktop object.
      VirtualDtManager.SetName = new VirtualDtManager.dlSetName(Build22000.SetDesktopName);
      VirtualDtManager.SetDesktopWallpaper = new VirtualDtManager.dlSetDesktopWallpaper(Build22000.SetDesktopWallpaper);
      VirtualDtManager.SetDesktopIsPerMonitor = new VirtualDtManager.dlSetDesktopIsPerMonitor(Build22000.SetDesktopIsPerMonitor);

      // Construction queries the notification service and registers the sink immediately, so shell
      // callbacks can reach VirtualDtManager's events from this point on; the service object is
      // not stored in this class.
      VirtualDtManager.VDNotification = new VirtualDesktopNotificationService(new VirtualDesktopNotification());

    }
    #endregion

    /// <summary>
    /// IntPtr.Zero is passed for the window-or-monitor argument, as in every wrapper here that
    /// takes one.
    /// </summary>
    internal static int GetCount() => VDManagerInternal.GetCount(IntPtr.Zero);
    /// <summary>
    /// Casting the untyped object throws InvalidCastException if the caller passes anything other
    /// than a desktop COM object obtained from this manager.
    /// </summary>
    internal static Guid GetID(object desktop) => (((IVirtualDesktop)desktop)).GetID();

    internal static string GetName(object desktop) => (((IVirtualDesktop)desktop)).GetName();
    internal static string GetWallpaperPath(object desktop) => (((IVirtualDesktop)desktop)).GetWallpaperPath();

    /// <summary>
    /// Resolves the window to its application view, fetches the current desktop list, takes the
    /// entry at dtIndex and moves the view there. For example, dtIndex 1 selects the second
    /// desktop, since IObjectArray indexes start at 0.
    /// </summary>
    internal static void MoveViewToDesktop(IntPtr hWnd, int dtIndex)
    {
      var view = VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);

      VDManagerInternal.GetDesktops(IntPtr.Zero, out IObjectArray dt);
      // Uses the interface GUID stored by the constructor so the element is returned ready to cast
      // to IVirtualDesktop.
      dt.GetAt(dtIndex, ref VirtualDtManager.IVirtualDesktopGuid, out var obj);
      var target = (IVirtualDesktop)obj;

      VDManagerInternal.MoveViewToDesktop(view, target);

      // The target desktop and the view are released once the move has been made; the desktop
      // array fetched above is not released in this method.
      Util.ReleaseComObject(obj);
      Util.ReleaseComObject(view);
    }

    /// <summary>
    /// Returns the desktop as a plain object so VirtualDtManager can store it without referencing
    /// this build's interface.
    /// </summary>
    internal static object GetCurrentDesktop() => VDManagerInternal.GetCurrentDesktop(IntPtr.Zero);

    /// <summary>
    /// This overload serves callers that already hold an application view; the cast throws if pView
    /// is not one.
    /// </summary>
    internal static bool CanViewMoveDesktopsO(object pView) => VDManagerInternal.CanViewMoveDesktops((IApplicationView)pView);
    internal static bool CanViewMoveDesktopsO(IntPtr hWnd)
    {
      // GetViewForHwnd throws on a failing HRESULT, so an unknown handle surfaces as an exception
      // before CanViewMoveDesktops is reached.
      var view = VirtualDesktopPinnedApps.GetViewForHwnd(hWnd);

      // When return the CanViewMoveDesktops result;
      // ExternalException (0x80004005): Exception has been thrown by the target of an invocation
      // if view is not a window with border frame
      return VDManagerInternal.CanViewMoveDesktops(view);
    }

    /// <summary>
    /// The returned array is handed to the caller, which then owns that reference.
    /// </summary>
    internal static IObjectArray GetDesktops()
    {
      VDManagerInternal.GetDesktops(IntPtr.Zero, out var dt);
      return dt;
    }

    /// <summary>
    /// The AdjacentDesktop value is passed to the shell as its underlying int direction.
    /// </summary>
    internal static object GetAdjacentDesktop(object from, AdjacentDesktop dir)
    {
      var obj = (IVirtualDesktop)from;
      // Because the interface method is marked PreserveSig, its HRESULT is returned rather than
      // thrown; this wrapper discards it and returns only the out desktop.
      VDManagerInternal.GetAdjacentDesktop(obj, (int)dir, out var desktop);
      return desktop;
    }

    /// <summary>
    /// The desktop must be an object obtained from this manager, since the cast to IVirtualDesktop
    /// throws otherwise.
    /// </summary>
    internal static void SwitchDesktop(object desktop)
    {
      var obj = (IVirtualDesktop)desktop;
      VDManagerInternal.SwitchDesktop(IntPtr.Zero, obj);
    }

    internal static object CreateDesktop() => VDManagerInternal.CreateDesktop(IntPtr.Zero);

    /// <summary>
    /// index is the position the desktop should take in the manager's ordering; IntPtr.Zero again
    /// fills the window-or-monitor argument.
    /// </summary>
    internal static void MoveDesktop(object desktop, int index)
    {
      var obj = (IVirtualDesktop)desktop;
      VDManagerInternal.MoveDesktop(obj, IntPtr.Zero, index);
    }

    /// <summary>
    /// Both the desktop to remove and the fallback desktop are cast before the call, so an invalid
    /// fallback fails before anything is removed.
    /// </summary>
    internal static void RemoveDesktop(object desktop, object fallback)
    {
      var obj = (IVirtualDesktop)desktop;
      var obj2 = (IVirtualDesktop)fallback;
      VDManagerInternal.RemoveDesktop(obj, obj2);
    }

    /// <summary>
    /// Looks a desktop up by its GUID; unlike the other wrappers it is not assigned to any
    /// VirtualDtManager delegate in the constructor.
    /// </summary>
    internal static IVirtualDesktop FindDesktop(ref Guid guid) => VDManagerInternal.FindDesktop(ref guid);

    /// <summary>
    /// Renaming goes through the manager, which takes the name as an HSTRING, as declared on the
    /// interface below.
    /// </summary>
    internal static void SetDesktopName(object desktop, string name)
    {
      var obj = (IVirtualDesktop)desktop;
      VDManagerInternal.SetDesktopName(obj, name);
    }

    /// <summary>
    /// The path is marshaled as an HSTRING, matching the interface declaration.
    /// </summary>
    internal static void SetDesktopWallpaper(object desktop, string path)
    {
      var obj = (IVirtualDesktop)desktop;
      VDManagerInternal.SetDesktopWallpaper(obj, path);
    }

    /// <summary>
    /// Passes the per-monitor flag straight through; its getter counterpart on the interface is not
    /// wrapped here.
    /// </summary>
    internal static void SetDesktopIsPerMonitor(bool state) => VDManagerInternal.SetDesktopIsPerMonitor(state);

    //----------------------------------------------------------------------------------
    //
    #region --- Destructor & Dispose() ---
    //
    //----------------------------------------------------------------------------------
    public void Dispose()
    {
      // The null-conditional call covers the early return in the constructor, where the helper is
      // never created.
      VDPinnedApps?.Dispose();
    }
    #endregion

    /// <summary>
    /// COM sink registered with the notification service: each callback forwards its arguments
    /// unchanged to the matching VirtualDtManager delegate, and the null-conditional invoke turns
    /// an unset delegate into a no-op.
    /// </summary>
    internal class VirtualDesktopNotification : IVirtualDesktopNotification
    {
      public void VirtualDesktopCreated(IObjectArray p0, IVirtualDesktop pDesktop) => VirtualDtManager.ViewVirtualDesktopCreated?.Invoke(p0, pDesktop);

      public void VirtualDesktopDestroyBegin(IObjectArray p0, IVirtualDesktop pDestroyed, IVirtualDesktop pFallback) => VirtualDtManager.ViewVirtualDesktopDestroyBegin?.Invoke(p0, pDestroyed, pFallback);

      public void VirtualDesktopDestroyFailed(IObjectArray p0, IVirtualDesktop pDestroyed, IVirtualDesktop pFallback) => VirtualDtManager.ViewVirtualDesktopDestroyFailed?.Invoke(p0, pDestroyed, pFallback);

      public void VirtualDesktopDestroyed(IObjectArray p0, IVirtualDesktop pDestroyed, IVirtualDesktop pFallback) => VirtualDtManager.ViewVirtualDesktopDestroyed?.Invoke(p0, pDestroyed, pFallback);

      /// <summary>
      /// Present only to fill its slot in the callback vtable; it ignores its argument.
      /// </summary>
      public void Proc7(int p0)
      {
      }

      public void VirtualDesktopMoved(IObjectArray p0, IVirtualDesktop pDesktop, int nIndexFrom, int nIndexTo) => VirtualDtManager.ViewVirtualDesktopMoved?.Invoke(p0, pDesktop, nIndexFrom, nIndexTo);

      public void VirtualDesktopRenamed(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chName) => VirtualDtManager.ViewVirtualDesktopRenamed?.Invoke(pDesktop, chName);

      /// <summary>
      /// The view arrives as a raw pointer and is forwarded without being wrapped or released.
      /// </summary>
      public void ViewVirtualDesktopChanged(IntPtr pView) => VirtualDtManager.ViewVirtualDesktopChanged?.Invoke(pView);

      public void CurrentVirtualDesktopChanged(IObjectArray p0, IVirtualDesktop pOld, IVirtualDesktop pNew) => VirtualDtManager.CurrentVirtualDesktopChanged?.Invoke(p0, pOld, pNew);

      /// <summary>
      /// The path arrives as an HSTRING and is forwarded to VirtualDtManager.WallpaperChanged.
      /// </summary>
      public void VirtualDesktopWallpaperChanged(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chPath) => VirtualDtManager.WallpaperChanged?.Invoke(pDesktop, chPath);
    }

    /// <summary>
    /// Holds the pinning service and the application view collection in static fields, so every
    /// instance shares them and each new instance overwrites the previous ones; the static methods
    /// below depend on construction having run.
    /// </summary>
    internal class VirtualDesktopPinnedApps : IDisposable
    {
      /// <summary>
      /// Pinning service used by every pin and unpin query below; released in Dispose.
      /// </summary>
      private static IVirtualDesktopPinnedApps VDPinnedApps;
      /// <summary>
      /// View collection that GetViewForHwnd uses to map window handles to application views;
      /// released in Dispose.
      /// </summary>
      private static IApplicationViewCollection AVCollection;

      //----------------------------------------------------------------------------------
      //
      #region --- Constructor(s) ---
      //
      //----------------------------------------------------------------------------------
      internal VirtualDesktopPinnedApps()
      {
        // Queries the same kind of shell service provider as the outer constructor, but through
        // the CLSID constant rather than a literal GUID.
        var shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
        var SID_VirtualDesktopPinnedApps = CLSID.VirtualDesktopPinnedApps;
        Guid IID_IVirtualDesktopPinnedApps = typeof(IVirtualDesktopPinnedApps).GUID;
        // The HRESULT of this QueryService is not examined; only the returned object is cast.
        shell.QueryService(ref SID_VirtualDesktopPinnedApps, ref IID_IVirtualDesktopPinnedApps, out object obj);
        VDPinnedApps = (IVirtualDesktopPinnedApps)obj;

        // Application view
        Guid tmpReq = typeof(IApplicationViewCollection).GUID;
        // The view collection is requested with its interface GUID used both as the service ID and
        // as the interface ID.
        shell.QueryService(ref tmpReq, ref tmpReq, out obj);

        // A null result only shows a message box; construction continues and AVCollection is left
        // null.
        if (obj is null) MsgBoxA.MBox("AVCollection null");

        AVCollection = (IApplicationViewCollection)obj;
      }
      #endregion

      /// <summary>
      /// Maps a window handle to its application view and converts a non-zero HRESULT into an
      /// exception. Callers own the returned view and release it with Util.ReleaseComObject, as the
      /// pin methods below do.
      /// </summary>
      internal static IApplicationView GetViewForHwnd(IntPtr hWnd)
      {
        // The out view is only used when result is 0; otherwise the method throws before returning
        // it.
        int result = AVCollection.GetViewForHwnd(hWnd, out IApplicationView obj);

        if (result != 0)
        {
          Marshal.ThrowExceptionForHR(result);
        }

        return obj;
      }

      /// <summary>
      /// Returns true when the window already has the requested pin state or the change succeeds.
      /// For example, pin=true on an already pinned window returns true without calling PinView.
      /// </summary>
      internal static bool PinWindow(bool pin, IntPtr hWnd, out string err)
      {
        var view = GetViewForHwnd(hWnd);

        // GetViewForHwnd and IsViewPinned run outside the try, so their exceptions reach the
        // caller instead of being reported through err.
        var isPinned = VDPinnedApps.IsViewPinned(view);
        var res = isPinned == pin;

        // err stays null unless PinView or UnpinView throws; in that case res stays false and err
        // holds the exception message.
        err = null;
        if (!res)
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

            res = true;
          }
          catch (Exception e)
          {
            err = e.Message;
          }
        }

        // The view is released on both the success and the caught-failure paths.
        Util.ReleaseComObject(view);
        return res;
      }

      /// <summary>
      /// Reports whether the window's view is pinned. Failures are caught rather than thrown and
      /// make it return false, with error naming the failing step.
      /// </summary>
      internal static bool IsPinnedWindow(IntPtr hWnd, out string error)
      {
        bool result = false;
        IApplicationView view = null;

        // error is set to the step about to run before each call, so when an exception is caught
        // it reads, for example, "GetViewForHwnd(hWnd): <message>".
        error = "GetViewForHwnd(hWnd)";
        try
        {
          view = GetViewForHwnd(hWnd);

          error = "VDPinnedApps.IsViewPinned(view)";
          result = VDPinnedApps.IsViewPinned(view);

          // Cleared only after both calls succeed, so a non-null error always means the returned
          // false is not a real answer.
          error = null;
        }
        catch (Exception e) { error += ": " + e.Message; }

        // The view is released only if it was obtained, because GetViewForHwnd may have thrown
        // first.
        if (view != null) Util.ReleaseComObject(view);
        return result;
      }

      /// <summary>
      /// Pins or unpins by the window's app user model ID rather than by its view. It returns true
      /// when no exception occurred, including when the ID already had the requested state.
      /// </summary>
      internal static bool PinApp(bool pin, IntPtr hWnd, out string error)
      {
        // what tracks the current step so that the error message names where an exception came
        // from.
        string what = null;
        IApplicationView view = null;

        try
        {
          what = "GetViewForHwnd(hWnd)";
          view = GetViewForHwnd(hWnd);

          what = "GetAppUserModelId(out string id)";
          // The HRESULT returned by GetAppUserModelId is not checked; the call's out string is
          // used directly.
          view.GetAppUserModelId(out string id);

          // The pin or unpin call is made only when the current state differs from the requested
          // one, so repeating a request does nothing.
          if (VDPinnedApps.IsAppIdPinned(id) != pin)
          {
            // Both interpolated strings contain no placeholders, so the step name is the literal
            // text.
            what = pin ? $"PinAppID(id)" : $"UnpinAppID(id)";
            if (pin)
            {
              VDPinnedApps.PinAppID(id);
            }
            else
            {
              VDPinnedApps.UnpinAppID(id);
            }
          }

          error = null;
        }
        catch (Exception e) { error = what + ": " + e.Message; }

        if (view != null) Util.ReleaseComObject(view);
        // Success is derived from error being null, which is only assigned on the path that
        // finished without an exception.
        return error == null;
      }

      /// <summary>
      /// Reports whether the window's app ID is pinned; on any failure it returns false and sets
      /// error to "&lt;step&gt;: &lt;message&gt;".
      /// </summary>
      internal static bool IsPinApp(IntPtr hWnd, out string error)
      {
        string what = null;
        IApplicationView view = null;
        var result = false;

        try
        {
          what = "GetViewForHwnd()";
          view = GetViewForHwnd(hWnd);

          what = "GetAppUserModelId()";
          view.GetAppUserModelId(out string id);

          what = "VDPinnedApps.IsAppIdPinned()";
          result = VDPinnedApps.IsAppIdPinned(id);

          // error is assigned here or in the catch, so it is always set when the method returns.
          error = null;
        }
        catch (Exception e) { error = what + ": " + e.Message; }

        if (view != null) Util.ReleaseComObject(view);
        return result;
      }

      //----------------------------------------------------------------------------------
      //
      #region --- Destructor & Dispose() ---
      //
      //----------------------------------------------------------------------------------
      public void Dispose()
      {
        // Releases the static service references, which every instance of this helper shares.
        Util.ReleaseComObject(VDPinnedApps);
        Util.ReleaseComObject(AVCollection);
      }
      #endregion
    }

    /// <summary>
    /// Keeps the notification service and the registration cookie in static fields; Dispose needs
    /// the cookie to unregister the sink that the constructor registered.
    /// </summary>
    internal class VirtualDesktopNotificationService : IDisposable
    {
      private static IVirtualDesktopNotificationService VDNotificationService;
      private static uint RegisterCookie;

      //----------------------------------------------------------------------------------
      //
      #region --- Constructor(s) ---
      //
      //----------------------------------------------------------------------------------
      internal VirtualDesktopNotificationService(IVirtualDesktopNotification notification)
      {
        IServiceProvider shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
        // The service ID is a literal GUID, while the interface ID comes from the declared
        // notification service interface.
        Guid SID_VirtualDesktopNotification = new Guid("a501fdec-4a09-464c-ae4e-1b9c21b84918");
        Guid IID_IVirtualDesktopNotification = typeof(IVirtualDesktopNotificationService).GUID;

        int hr = shell.QueryService(ref SID_VirtualDesktopNotification, ref IID_IVirtualDesktopNotification, out object obj);

        if (hr != 0)
        {
          // A failed lookup throws before Register, so no sink is left half-registered.
          Marshal.ThrowExceptionForHR(hr);
        }

        VDNotificationService = (IVirtualDesktopNotificationService)obj;
        // The cookie returned by Register is the only handle that Unregister accepts, so it is
        // kept for Dispose.
        RegisterCookie = VDNotificationService.Register(notification);
      }
      #endregion

      //----------------------------------------------------------------------------------
      //
      #region --- Destructor & Dispose() ---
      //
      //----------------------------------------------------------------------------------
      public void Dispose()
      {
        // Unregisters before releasing the service, because the cookie is only meaningful to a
        // live service reference.
        VDNotificationService.Unregister(RegisterCookie);
        Util.ReleaseComObject(VDNotificationService);
      }
      #endregion
    }

    //----------------------------------------------------------------------------------
    //
    #region --- COM Interface ---
    //
    //----------------------------------------------------------------------------------
    [ComImport]
    [Guid("1841C6D7-4F9D-42C0-AF41-8747538F10E5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IApplicationViewCollection
    {
      /// <summary>
      /// These methods return raw HRESULTs as int, so callers must check them, as GetViewForHwnd
      /// does.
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


    /// <summary>
    /// Methods here have no HRESULT return, so standard interop throws an exception when the shell
    /// reports failure; the pin methods rely on that in their try blocks.
    /// </summary>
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
    /// Methods must stay in vtable order; apart from GetAdjacentDesktop, failing HRESULTs surface
    /// as exceptions.
    /// </summary>
    [ComImport]
    [Guid("B2F925B9-5A0F-4D2E-9F4D-2B1507593C10")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVirtualDesktopManagerInternal
    {
      int GetCount(IntPtr hWndOrMon); // This method accepts an HMONITOR or an HWND. If an HWND is passed it must be of a window having WS_EX_TOOLWINDOW.
      void MoveViewToDesktop(IApplicationView view, IVirtualDesktop desktop);
      bool CanViewMoveDesktops(IApplicationView view);
      IVirtualDesktop GetCurrentDesktop(IntPtr hWndOrMon);
      void GetDesktops(IntPtr hWndOrMon, out IObjectArray desktops);

      /// <summary>
      /// PreserveSig exposes this method's HRESULT as the int return value instead of converting
      /// failures into exceptions.
      /// </summary>
      [MethodImpl(MethodImplOptions.PreserveSig)]
      int GetAdjacentDesktop(IVirtualDesktop from, int direction, out IVirtualDesktop desktop);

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


    /// <summary>
    /// Register returns a cookie that must be passed back to Unregister to stop callbacks.
    /// </summary>
    [ComImport]
    [Guid("0CD45E71-D927-4F15-8B0A-8FEF525337BF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVirtualDesktopNotificationService
    {
      uint Register(IVirtualDesktopNotification pNotification);
      void Unregister(uint dwCookie);
    }


    /// <summary>
    /// Implemented by VirtualDesktopNotification; the shell calls these slots in this order, so
    /// adding, removing or reordering members would misroute callbacks.
    /// </summary>
    [ComImport]
    [Guid("CD403E52-DEED-4C13-B437-B98380F2B1E8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVirtualDesktopNotification
    {
      void VirtualDesktopCreated(IObjectArray p0, IVirtualDesktop pDesktop); //03
      void VirtualDesktopDestroyBegin(IObjectArray p0, IVirtualDesktop pDestroyed, IVirtualDesktop pFallback); //04
      void VirtualDesktopDestroyFailed(IObjectArray p0, IVirtualDesktop pDestroyed, IVirtualDesktop pFallback); //05
      void VirtualDesktopDestroyed(IObjectArray p0, IVirtualDesktop pDestroyed, IVirtualDesktop pFallback); //06
      void Proc7(int p0);
      void VirtualDesktopMoved(IObjectArray p0, IVirtualDesktop pDesktop, int nIndexFrom, int nIndexTo); //08
      void VirtualDesktopRenamed(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chName); //09
      void ViewVirtualDesktopChanged(IntPtr pView); //10
      void CurrentVirtualDesktopChanged(IObjectArray p0, IVirtualDesktop pOld, IVirtualDesktop pNew); //11
      void VirtualDesktopWallpaperChanged(IVirtualDesktop pDesktop, [MarshalAs(UnmanagedType.HString)] string chPath); //12 Since Windows11
    }


    /// <summary>
    /// Desktop object passed around as a plain object by VirtualDtManager; GetName and
    /// GetWallpaperPath marshal their HSTRING results to managed strings.
    /// </summary>
    [ComImport]
    [Guid("536D3495-B208-4CC9-AE26-DE8111275BF8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVirtualDesktop
    {
      bool IsViewVisible(IApplicationView view);
      Guid GetID();
      IntPtr Unknown1(); // HSTRING ?
      [return: MarshalAs(UnmanagedType.HString)]
      string GetName();
      [return: MarshalAs(UnmanagedType.HString)]
      string GetWallpaperPath();
    }


    /// <summary>
    /// Declared as IInspectable-based, so interop places the three IInspectable methods ahead of
    /// these members in the vtable.
    /// </summary>
    [ComImport]
    [Guid("372E1D3B-38D3-42E4-A15B-8AB2B178F513")]
    [InterfaceType(ComInterfaceType.InterfaceIsIInspectable)]
    internal interface IApplicationView
    {
      #region Native methods
      /// <summary> Sets keyboard focus to the specified window. </summary>
      int SetFocus();

      /// <summary> Brings the thread that created the specified window into the foreground and activates the window. </summary>
      int SwitchTo();

      /// <summary> Lets calling process execute callback function of ApplicationViewBackButtonState in window’s process space. </summary>
      /// <param name="callback"> The callback. </param>
      int TryInvokeBack(IntPtr callback);

      /// <summary> Returns the top-level window associated with app. </summary>
      /// <param name="hwnd"> The hwnd. </param>
      int GetThumbnailWindow(out IntPtr hwnd);

      /// <summary> Retrieves a handle to the display monitor nearest to the specified view. </summary>
      int GetMonitor(out IntPtr immersiveMonitor); // out IImmersiveMonitor

      /// <summary> Indicate whether the app's windows should be shown as minimized, hidden, or visible. </summary>
      /// <param name="visibility"> The visibility. </param>
      int GetVisibility(out int visibility);

      /// <summary> Sets the way that an app window is cloaked (not shown). </summary>
      /// <param name="cloakType"> Type of the cloak. </param>
      int SetCloak(APPLICATION_VIEW_CLOAK_TYPE cloakType, int unknown);

      /// <summary> Gets the window position. </summary>
      /// <param name="position"> The position. </param>
      int GetPosition(ref Guid guid, out IntPtr position); // ApplicationViewPosition

      /// <summary> Sets the window position. </summary>
      /// <param name="position"> The position. </param>
      int SetPosition(ref IntPtr position);  // ApplicationViewPosition

      /// <summary> Positions the sib window (HWND) in the Z order. </summary>
      /// <param name="hwnd"> The sib window. </param>
      int InsertAfterWindow(IntPtr hwnd);

      int GetExtendedFramePosition(out Rect rect);
      #endregion
      /// <summary>
      /// The ID is marshaled as a wide-character string; PinApp and IsPinApp read it through this
      /// method.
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
      int ApplyOperation(IntPtr operation); // IApplicationViewOperation
      int IsTray(out bool isTray);
      int IsInHighZOrderBand(out bool isInHighZOrderBand);
      int IsSplashScreenPresented(out bool isSplashScreenPresented);
      int Flash();
      int GetRootSwitchableOwner(out IApplicationView rootSwitchableOwner);
      int EnumerateOwnershipTree(out IObjectArray ownershipTree);

      int GetEnterpriseId([MarshalAs(UnmanagedType.LPWStr)] out string enterpriseId);
      int IsMirrored(out bool isMirrored);

      /// <summary>
      /// These trailing slots are declared so the interface layout is complete; no code here calls
      /// them.
      /// </summary>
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
    //----------------------------------------------------------------------------------
  }
}
