/*
 * Holds the P/Invoke declarations, constants and interop structures used for Win32 window,
 * list-view, process-memory, DWM, GDI, IME, shell and power calls. The structures use sequential
 * layout to mirror their native forms, and several carry a cached SizeOf for cbSize fields or size
 * arguments. The process-memory functions are wrapped so callers pass int sizes and get uint
 * counts, while the native calls take pointer-width values. The constants are grouped by the API
 * that uses them.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace Library {
	//----------------------------------------------------------------------
	/// <summary>
	/// Windows API の宣言。
	/// </summary>
	internal static class NativeMethods {
		//------------------------------------------------------------------
		#region 定数
		internal const int S_OK = 0;
		/// <summary>sizeof(int)。DwmGetWindowAttribute(CLOAKED) の cbAttribute。</summary>
		internal const int SizeOfInt = 4;

		//	GetWindowLong / GetClassLong の nIndex
		internal const int GWL_STYLE = -16;
		/// <summary>
		/// GWL_EXSTYLE reads the extended style; the values in the extended-style group below are
		/// bits of it.
		/// </summary>
		internal const int GWL_EXSTYLE = -20;
		/// <summary>
		/// GWLP_USERDATA is the pointer-sized per-window slot where an application may keep a value
		/// of its own.
		/// </summary>
		internal const int GWLP_USERDATA = -21;
		/// <summary>
		/// For a top-level window, GWL_HWNDPARENT gives its owner, not a parent in the child-window
		/// sense.
		/// </summary>
		internal const int GWL_HWNDPARENT = -8;
		/// <summary>
		/// GCL_STYLE is a class index, used with GetClassLongPtr rather than GetWindowLong.
		/// </summary>
		internal const int GCL_STYLE = -26;

		//	GetWindow の uCmd
		internal const uint GW_HWNDPREV = 3;

		//	ウィンドウスタイル
		internal const uint WS_POPUP = 0x80000000;
		/// <summary>
		/// Style bits are tested against the unsigned style value, hence uint constants; WS_POPUP
		/// sets the top bit and would not fit a positive int.
		/// </summary>
		internal const uint WS_VISIBLE = 0x10000000;
		internal const uint WS_MINIMIZE = 0x20000000;
		internal const uint WS_MAXIMIZE = 0x01000000;
		internal const uint WS_CAPTION = 0x00C00000;	//	WS_BORDER | WS_DLGFRAME
		internal const uint WS_BORDER = 0x00800000;
		internal const uint WS_DLGFRAME = 0x00400000;
		internal const uint WS_THICKFRAME = 0x00040000;

		//	拡張ウィンドウスタイル
		internal const uint WS_EX_TOPMOST = 0x00000008;
		/// <summary>
		/// WS_EX_TOOLWINDOW keeps a window off the taskbar and Alt+Tab, while WS_EX_APPWINDOW puts
		/// a top-level window on the taskbar.
		/// </summary>
		internal const uint WS_EX_TOOLWINDOW = 0x00000080;
		internal const uint WS_EX_APPWINDOW = 0x00040000;
		internal const uint WS_EX_CLIENTEDGE = 0x00000200;
		internal const uint WS_EX_STATICEDGE = 0x00020000;

		//	ウィンドウメッセージ
		internal const uint WM_COMMAND = 0x0111;
		/// <summary>
		/// WM_STYLECHANGED carries a STYLESTRUCT in lParam (StructStyle below), and its wParam
		/// tells GWL_STYLE from GWL_EXSTYLE.
		/// </summary>
		internal const uint WM_STYLECHANGED = 0x007D;
		internal const uint WM_VSCROLL = 0x0115;
		/// <summary>
		/// SB_BOTTOM as the WM_VSCROLL wParam scrolls to the end.
		/// </summary>
		internal const int SB_BOTTOM = 7;

		//	リストビュー
		internal const uint LVM_FIRST = 0x1000;
		/// <summary>
		/// Each list-view message is LVM_FIRST plus a fixed offset; for example,
		/// LVM_GETITEMPOSITION is 0x1000 + 16 = 0x1010.
		/// </summary>
		internal const uint LVM_GETITEMCOUNT = LVM_FIRST + 4;
		internal const uint LVM_GETITEMRECT = LVM_FIRST + 14;
		internal const uint LVM_SETITEMPOSITION = LVM_FIRST + 15;
		internal const uint LVM_GETITEMPOSITION = LVM_FIRST + 16;
		/// <summary>
		/// LVM_SETITEMSTATE and LVM_GETITEMSTATE use LVITEM's state and stateMask, with
		/// LVIS_SELECTED for selection.
		/// </summary>
		internal const uint LVM_SETITEMSTATE = LVM_FIRST + 43;
		internal const uint LVM_GETITEMSTATE = LVM_FIRST + 44;
		internal const uint LVM_GETSELECTEDCOUNT = LVM_FIRST + 50;
		/// <summary>
		/// The extended-style messages take a mask in wParam and the style bits, such as
		/// LVS_EX_SNAPTOGRID, in lParam.
		/// </summary>
		internal const uint LVM_SETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 54;
		internal const uint LVM_GETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 55;
		/// <summary>
		/// LVM_GETITEMTEXTW is the Unicode variant, matching the CharSet.Unicode StringBuilder read
		/// through ReadProcessMemory.
		/// </summary>
		internal const uint LVM_GETITEMTEXTW = LVM_FIRST + 115;
		internal const uint LVIS_SELECTED = 0x0002;
		internal const uint LVS_EX_SNAPTOGRID = 0x00080000;

		//	VirtualAllocEx / VirtualFreeEx
		internal const uint MEM_COMMIT = 0x00001000;
		/// <summary>
		/// MEM_COMMIT gives usable pages in the target process; freeing with MEM_RELEASE needs a
		/// size of 0.
		/// </summary>
		internal const uint MEM_RELEASE = 0x00008000;

		//	GetDeviceCaps / MonitorFromPoint
		internal const int LOGPIXELSX = 88;
		/// <summary>MONITOR_DEFAULTTONEAREST。</summary>
		internal const uint MDP_NEAREST = 2;

		//	GetGuiResources の uiFlags
		internal const uint GR_GDIOBJECTS = 0;
		/// <summary>
		/// GetGuiResources counts the GDI or USER objects of a process; the _PEAK values report the
		/// highest count reached.
		/// </summary>
		internal const uint GR_USEROBJECTS = 1;
		internal const uint GR_GDIOBJECTS_PEAK = 2;
		internal const uint GR_USEROBJECTS_PEAK = 4;

		//	SystemParametersInfo の uiAction
		internal const uint SPI_GETFOREGROUNDLOCKTIMEOUT = 0x2000;
		/// <summary>
		/// The foreground lock timeout is read through SystemParametersInfoGet and written through
		/// SystemParametersInfoSet, whose pvParam is the value itself.
		/// </summary>
		internal const uint SPI_SETFOREGROUNDLOCKTIMEOUT = 0x2001;

		/// <summary>
		/// FORMAT_MESSAGE_FROM_SYSTEM makes FormatMessage look up messageId, such as a Win32 error
		/// code, in the system message table.
		/// </summary>
		internal const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
		/// <summary>
		/// KEYEVENTF_KEYUP marks a synthetic keyboard input as a key release.
		/// </summary>
		internal const uint KEYEVENTF_KEYUP = 0x0002;

		//	SHGetFileInfo の uFlags
		internal const uint SHGFI_DISPLAYNAME = 0x000000200;
		/// <summary>
		/// SHGFI_DISPLAYNAME and SHGFI_TYPENAME fill SHFILEINFO.szDisplayName and szTypeName
		/// respectively.
		/// </summary>
		internal const uint SHGFI_TYPENAME = 0x000000400;

		/// <summary>
		/// RegisterHotKey fails with this Win32 error when the key combination is already
		/// registered.
		/// </summary>
		internal const int ERROR_HOTKEY_ALREADY_REGISTERED = 1409;
		#endregion
		//------------------------------------------------------------------
		#region AssocStr	//	AssocQueryStringW の引数
		internal enum AssocStr {
			/// <summary>
			/// Values follow the native ASSOCSTR order starting at 1, each member one more than the
			/// last, so the members must not be reordered.
			/// </summary>
			Command = 1,
			Executable,
			FriendlyDocName,
			FriendlyAppName,
			NoOpen,
			ShellNewValue,
			DDECommand,
			DDEIfExec,
			DDEApplication,
			DDETopic,
			InfoTip,
			QuickTip,
			TileInfo,
			ContentType,
			DefaultIcon,
			ShellExtension,
			DropTarget,
			DelegateExecute,
			SupportedUriProtocols,
			/// <summary>
			/// Max bounds the range and is not a string to query.
			/// </summary>
			Max,
		}
		#endregion
		//------------------------------------------------------------------
		#region AssocF	//	AssocQueryStringW の引数
		[Flags] internal enum AssocF {
			/// <summary>
			/// Values are the native ASSOCF bits and can be OR'ed together.
			/// </summary>
			None					= 0,
			Init_NoRemapCLSID		= 0x1,
			Init_ByExeName			= 0x2,
			/// <summary>
			/// Open_ByExeName shares bit 0x2 with Init_ByExeName, so both names give the same flag.
			/// </summary>
			Open_ByExeName			= 0x2,
			Init_DefaultToStar		= 0x4,
			Init_DefaultToFolder	= 0x8,
			NoUserSettings			= 0x10,
			NoTruncate				= 0x20,
			Verify					= 0x40,
			RemapRunDll				= 0x80,
			NoFixUps				= 0x100,
			IgnoreBaseClass			= 0x200,
			Init_IgnoreUnknown		= 0x400,
			Init_FixedProgId		= 0x800,
			IsProtocol				= 0x1000,
			InitForFile				= 0x2000,
		}
		#endregion
		//------------------------------------------------------------------
		#region 列挙・デリゲート
		/// <summary>GetDpiForMonitor の MONITOR_DPI_TYPE。</summary>
		internal enum MDT_DPI {
			/// <summary>
			/// EFFECTIVE is the DPI after the user's display scaling; RAW is the panel's physical
			/// DPI.
			/// </summary>
			EFFECTIVE = 0,
			ANGULAR = 1,
			RAW = 2,
		}

		/// <summary>DwmGetWindowAttribute の DWMWINDOWATTRIBUTE。</summary>
		internal enum DWMWA {
			/// <summary>
			/// EXTENDED_FRAME_BOUNDS is read into a RECT and CLOAKED into an int, matching the two
			/// DwmGetWindowAttribute overloads.
			/// </summary>
			EXTENDED_FRAME_BOUNDS = 9,
			CLOAKED = 14,
		}

		internal enum TOKEN_ELEVATION_TYPE {
			/// <summary>
			/// Matches the native TOKEN_ELEVATION_TYPE values 1 to 3.
			/// </summary>
			TokenElevationTypeDefault = 1,
			TokenElevationTypeFull,
			TokenElevationTypeLimited,
		}

		/// <summary>EnumWindows のコールバック。false で列挙を終える。</summary>
		internal delegate bool EnumWinCallback(IntPtr hWnd, int lParam);
		#endregion
		//------------------------------------------------------------------
		#region 構造体
		[StructLayout(LayoutKind.Sequential)]
		internal struct RECT {
			/// <summary>
			/// Right and Bottom are exclusive edges, so Width and Height are plain differences;
			/// Left 10 and Right 110 give Width 100.
			/// </summary>
			internal int Left;
			internal int Top;
			internal int Right;
			internal int Bottom;
			internal int Width { get { return Right - Left; } }
			internal int Height { get { return Bottom - Top; } }
			/// <summary>
			/// Computed once from the marshalled layout: 16 bytes for four ints.
			/// </summary>
			internal static readonly int SizeOf = Marshal.SizeOf(typeof(RECT));
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct POINT {
			internal int X;
			internal int Y;
			internal static readonly int SizeOf = Marshal.SizeOf(typeof(POINT));
		}

		/// <summary>LVITEMW。デスクトップのプロセスのメモリに書き込んで使う。</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct LVITEM {
			/// <summary>
			/// Field order and types mirror the native LVITEMW. The IntPtr fields make SizeOf
			/// depend on whether the process is 32- or 64-bit.
			/// </summary>
			internal uint mask;
			internal int iItem;
			internal int iSubItem;
			internal uint state;
			internal uint stateMask;
			/// <summary>
			/// pszText must be an address valid in the process that handles the message, since
			/// LVITEM is read there.
			/// </summary>
			internal IntPtr pszText;
			internal int cchTextMax;
			internal int iImage;
			internal IntPtr lParam;
			internal int iIndent;
			internal int iGroupId;
			internal uint cColumns;
			internal IntPtr puColumns;
			internal IntPtr piColFmt;
			internal int iGroup;
			internal static readonly int SizeOf = Marshal.SizeOf(typeof(LVITEM));
		}

		/// <summary>STYLESTRUCT。WM_STYLECHANGED の lParam。</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct StructStyle {
			internal int styleOld;
			internal int styleNew;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct SHSTOCKICONINFO {
			/// <summary>
			/// cbSize must be set to the structure size before SHGetStockIconInfo is called.
			/// </summary>
			internal uint cbSize;
			/// <summary>
			/// hIcon is filled only when the flags ask for it, and the caller then frees it with
			/// DestroyIcon.
			/// </summary>
			internal IntPtr hIcon;
			internal int iSysImageIndex;
			internal int iIcon;
			/// <summary>
			/// szPath is a fixed 260-character buffer, the native MAX_PATH array inlined into the
			/// struct.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			internal string szPath;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct SHFILEINFO {
			/// <summary>
			/// hIcon is filled only when an icon flag is passed; the display-name and type-name
			/// flags leave it unused.
			/// </summary>
			internal IntPtr hIcon;
			internal int iIcon;
			internal uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			internal string szDisplayName;
			/// <summary>
			/// szTypeName is a fixed 80-character buffer, as in the native SHFILEINFOW.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			internal string szTypeName;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct WINDOWINFO {
			/// <summary>
			/// cbSize must be set to WINDOWINFO.SizeOf before GetWindowInfo is called.
			/// </summary>
			internal uint cbSize;
			internal RECT rcWindow;
			internal RECT rcClient;
			internal uint dwStyle;
			internal uint dwExStyle;
			/// <summary>
			/// dwWindowStatus is nonzero when the window is active.
			/// </summary>
			internal uint dwWindowStatus;
			internal uint cxWindowBorders;
			internal uint cyWindowBorders;
			internal ushort atomWindowType;
			internal ushort wCreatorVersion;
			internal static readonly uint SizeOf = (uint)Marshal.SizeOf(typeof(WINDOWINFO));
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct WINDOWPLACEMENT {
			/// <summary>
			/// Length must be set to SizeOf before GetWindowPlacement is called.
			/// </summary>
			internal int Length;
			internal int flags;
			internal int showCmd;
			internal POINT ptMinPosition;
			internal POINT ptMaxPosition;
			/// <summary>
			/// rcNormal is the restored position, valid even while the window is minimized or
			/// maximized, in workspace coordinates.
			/// </summary>
			internal RECT rcNormal;
			internal static readonly int SizeOf = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
		}

		/// <summary>DwmExtendFrameIntoClientArea の余白。</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct MARGINS {
			/// <summary>
			/// The field order Left, Right, Top, Bottom matches the native MARGINS, unlike RECT. -1
			/// on every side extends the frame over the whole client area.
			/// </summary>
			internal int Left;
			internal int Right;
			internal int Top;
			internal int Bottom;
		}

		/// <summary>SPI_GETANIMATION / SPI_SETANIMATION。</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct ANIMATIONINFO {
			/// <summary>
			/// cbSize must be set before SPI_GETANIMATION; a nonzero iMinAnimate means the minimize
			/// and restore animations are on.
			/// </summary>
			internal uint cbSize;
			internal int iMinAnimate;
		}
		#endregion
		//------------------------------------------------------------------
		#region user32.dll
		[DllImport("user32.dll", SetLastError = true)]
		internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

		/// <summary>
		/// With parent IntPtr.Zero, FindWindowEx searches top-level windows after childAfter, so
		/// repeated calls with the last result walk every match.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "FindWindowExW", CharSet = CharSet.Unicode)]
		internal static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowTitle);

		/// <summary>
		/// A null className or windowName matches any value.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "FindWindowW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr FindWindow(string className, string windowName);

		/// <summary>
		/// The callback must stay referenced until EnumWindows returns; lParam is handed back
		/// unchanged to each call.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern bool EnumWindows(EnumWinCallback callback, int lParam);

		/// <summary>
		/// Returns the number of characters copied; sb needs capacity for nMaxCount characters.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "GetClassNameW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern int GetClassName(IntPtr hWnd, StringBuilder sb, int nMaxCount);

		[DllImport("user32.dll", EntryPoint = "GetWindowTextW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern int GetWindowText(IntPtr hWnd, StringBuilder sb, int nMaxCount);

		[DllImport("user32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
		internal static extern int MessageBox(IntPtr hWnd, string text, string caption, uint type);

		[DllImport("user32.dll")]
		internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll", EntryPoint = "SendMessageW")]
		internal static extern IntPtr SendMessage(IntPtr hWnd, uint msg, int wParam, IntPtr lParam);

		/// <summary>
		/// Shares SendMessageW with the overload above; passing lParam by ref lets it point at a
		/// STYLESTRUCT for WM_STYLECHANGED.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessageW")]
		internal static extern IntPtr SendMessage(IntPtr hWnd, uint msg, int wParam, ref StructStyle lParam);

		/// <summary>
		/// PostMessage returns without waiting for the target to process the message.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "PostMessageW", SetLastError = true)]
		internal static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, IntPtr lParam);

		/// <summary>
		/// DestroyIcon frees icon handles returned by the shell calls below.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		internal static extern bool DestroyIcon(IntPtr hIcon);

		//	GetWindowLongPtrW / SetWindowLongPtrW / GetClassLongPtrW は 64ビット版の user32.dll にある。
		[DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW", SetLastError = true)]
		internal static extern IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
		internal static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr newLong);

		/// <summary>
		/// GetWindowLongW reads 32 bits; the U overloads change only how the same returned bits are
		/// typed.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "GetWindowLongW", SetLastError = true)]
		internal static extern int GetWindowLong32(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll", EntryPoint = "GetWindowLongW", SetLastError = true)]
		internal static extern uint GetWindowLong32U(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW", SetLastError = true)]
		internal static extern ulong GetWindowLong64U(IntPtr hWnd, int nIndex);

		/// <summary>
		/// Returns a pointer-width value, read unsigned for class style bits such as GCL_STYLE.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "GetClassLongPtrW", SetLastError = true)]
		internal static extern UIntPtr GetClassLongPtrU(IntPtr hWnd, int nIndex);

		/// <summary>
		/// Every DC from GetWindowDC or GetDC must be returned through ReleaseDC with the same
		/// window.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		internal static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		/// <summary>
		/// System.Drawing.Point has two int fields, matching the native POINT passed by value.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern IntPtr MonitorFromPoint(Point pt, uint flags);

		[DllImport("user32.dll", SetLastError = true)]
		internal static extern uint GetGuiResources(IntPtr hProcess, uint uiFlags);

		[DllImport("user32.dll")]
		internal static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

		/// <summary>
		/// GetWindowRect includes the invisible resize borders that DwmGetWindowAttribute with
		/// EXTENDED_FRAME_BOUNDS leaves out.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

		[DllImport("user32.dll")]
		internal static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll", SetLastError = true)]
		internal static extern bool BringWindowToTop(IntPtr hWnd);

		/// <summary>
		/// AttachThreadInput joins the input state of two threads; a later call with false detaches
		/// them.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool attach);

		/// <summary>値を受け取る uiAction 用 (SPI_GETFOREGROUNDLOCKTIMEOUT 等)。</summary>
		[DllImport("user32.dll", EntryPoint = "SystemParametersInfoW", SetLastError = true)]
		internal static extern bool SystemParametersInfoGet(uint action, uint param, ref uint vparam, uint init);

		/// <summary>値を pvParam そのもので渡す uiAction 用 (SPI_SETFOREGROUNDLOCKTIMEOUT 等)。</summary>
		[DllImport("user32.dll", EntryPoint = "SystemParametersInfoW", SetLastError = true)]
		internal static extern bool SystemParametersInfoSet(uint action, uint param, uint vparam, uint init);

		/// <summary>
		/// This overload passes text through pvParam, for example a path.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SystemParametersInfoW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool SystemParametersInfo(uint action, uint param, string vparam, int winIni);

		/// <summary>
		/// This overload needs ANIMATIONINFO.cbSize set first.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SystemParametersInfoW", SetLastError = true)]
		internal static extern bool SystemParametersInfo(uint action, uint param, ref ANIMATIONINFO vparam, uint winIni);

		[DllImport("user32.dll")]
		internal static extern IntPtr SetActiveWindow(IntPtr hWnd);

		/// <summary>
		/// The system can refuse SetForegroundWindow when the caller is not in the foreground; the
		/// foreground lock timeout above governs that.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		internal static extern bool IsWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		internal static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("user32.dll", SetLastError = true)]
		internal static extern bool GetWindowInfo(IntPtr hWnd, ref WINDOWINFO info);

		[DllImport("user32.dll", SetLastError = true)]
		internal static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT placement);

		[DllImport("user32.dll")]
		internal static extern IntPtr GetDesktopWindow();

		/// <summary>
		/// elements and rgbValues are parallel arrays of cElements entries, and the colors are
		/// COLORREF values laid out as 0x00BBGGRR.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		internal static extern bool SetSysColors(int cElements, int[] elements, int[] rgbValues);

		[DllImport("user32.dll")]
		internal static extern int GetSysColor(int nIndex);

		/// <summary>
		/// PrintWindow asks the window to draw itself into hdcBlt, which also works for a window
		/// hidden behind others.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		internal static extern bool PrintWindow(IntPtr hWnd, IntPtr hdcBlt, uint flags);

		/// <summary>
		/// cbSize is the size of one INPUT element, not of the whole array.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern uint SendInput(uint nInputs, SendKey.INPUT[] inputs, int cbSize);
		#endregion
		//------------------------------------------------------------------
		#region kernel32.dll
		[DllImport("kernel32.dll")]
		internal static extern IntPtr OpenProcess(uint access, bool inherit, uint processId);

		/// <summary>
		/// Handles from OpenProcess are closed with CloseHandle.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern bool CloseHandle(IntPtr h);

		/// <summary>
		/// VirtualAllocEx allocates memory inside another process, for example to hold an LVITEM
		/// that a list view there can read; VirtualFreeEx releases it.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern IntPtr VirtualAllocEx(IntPtr hProcess, IntPtr address, uint size, uint allocationType, uint protect);

		[DllImport("kernel32.dll")]
		internal static extern bool VirtualFreeEx(IntPtr hProcess, IntPtr address, uint size, uint freeType);

		//	nSize と lpNumberOf～ は SIZE_T なので、ここでポインタ幅で渡して uint に移す。
		[DllImport("kernel32.dll", EntryPoint = "WriteProcessMemory", SetLastError = true)]
		private static extern bool WriteProcessMemoryP(IntPtr hProcess, IntPtr baseAddress, ref LVITEM buffer, IntPtr size, out IntPtr written);

		[DllImport("kernel32.dll", EntryPoint = "WriteProcessMemory", SetLastError = true)]
		private static extern bool WriteProcessMemoryP(IntPtr hProcess, IntPtr baseAddress, ref RECT buffer, IntPtr size, out IntPtr written);

		[DllImport("kernel32.dll", EntryPoint = "ReadProcessMemory", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool ReadProcessMemoryP(IntPtr hProcess, IntPtr baseAddress, StringBuilder buffer, IntPtr size, out IntPtr read);

		[DllImport("kernel32.dll", EntryPoint = "ReadProcessMemory", SetLastError = true)]
		private static extern bool ReadProcessMemoryP(IntPtr hProcess, IntPtr baseAddress, ref POINT buffer, IntPtr size, out IntPtr read);

		[DllImport("kernel32.dll", EntryPoint = "ReadProcessMemory", SetLastError = true)]
		private static extern bool ReadProcessMemoryP(IntPtr hProcess, IntPtr baseAddress, ref RECT buffer, IntPtr size, out IntPtr read);

		/// <summary>
		/// b is the native result, and written is set from the native count whether or not the call
		/// succeeded.
		/// </summary>
		internal static bool WriteProcessMemory(IntPtr hProcess, IntPtr baseAddress, ref LVITEM buffer, int size, ref uint written) {
			bool b = WriteProcessMemoryP(hProcess, baseAddress, ref buffer, new IntPtr(size), out IntPtr n);
			written = (uint)n.ToInt64();
			return b;
		}

		/// <summary>
		/// The same wrapper for RECT; size is normally RECT.SizeOf.
		/// </summary>
		internal static bool WriteProcessMemory(IntPtr hProcess, IntPtr baseAddress, ref RECT buffer, int size, ref uint written) {
			bool b = WriteProcessMemoryP(hProcess, baseAddress, ref buffer, new IntPtr(size), out IntPtr n);
			written = (uint)n.ToInt64();
			return b;
		}

		/// <summary>
		/// size is a byte count, and the buffer is UTF-16, so a StringBuilder of n characters needs
		/// 2n bytes.
		/// </summary>
		internal static bool ReadProcessMemory(IntPtr hProcess, IntPtr baseAddress, StringBuilder buffer, int size, ref uint read) {
			bool b = ReadProcessMemoryP(hProcess, baseAddress, buffer, new IntPtr(size), out IntPtr n);
			read = (uint)n.ToInt64();
			return b;
		}

		/// <summary>
		/// Reads a POINT back from the other process, for example the result of
		/// LVM_GETITEMPOSITION.
		/// </summary>
		internal static bool ReadProcessMemory(IntPtr hProcess, IntPtr baseAddress, ref POINT buffer, int size, ref uint read) {
			bool b = ReadProcessMemoryP(hProcess, baseAddress, ref buffer, new IntPtr(size), out IntPtr n);
			read = (uint)n.ToInt64();
			return b;
		}

		/// <summary>
		/// Reads a RECT back from the other process, for example the result of LVM_GETITEMRECT.
		/// </summary>
		internal static bool ReadProcessMemory(IntPtr hProcess, IntPtr baseAddress, ref RECT buffer, int size, ref uint read) {
			bool b = ReadProcessMemoryP(hProcess, baseAddress, ref buffer, new IntPtr(size), out IntPtr n);
			read = (uint)n.ToInt64();
			return b;
		}

		/// <summary>Marshal.GetLastWin32Error() もこの値になる。</summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern void SetLastError(uint dwErrCode);

		[DllImport("kernel32.dll")]
		internal static extern IntPtr GetCurrentProcess();

		[DllImport("kernel32.dll")]
		internal static extern uint GetCurrentProcessId();

		/// <summary>
		/// GetCurrentThreadId pairs with GetWindowThreadProcessId to get the two thread ids
		/// AttachThreadInput takes.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern uint GetCurrentThreadId();

		/// <summary>
		/// GetTickCount64 counts milliseconds since boot without the 49.7-day wrap of GetTickCount.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern ulong GetTickCount64();

		/// <summary>
		/// Returns the number of characters written, or 0 on failure.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "FormatMessageW", CharSet = CharSet.Unicode)]
		internal static extern uint FormatMessage(uint flags, IntPtr source, uint messageId, uint languageId, StringBuilder buffer, int size, IntPtr arguments);
		#endregion
		//------------------------------------------------------------------
		#region dwmapi.dll
		[DllImport("dwmapi.dll")]
		internal static extern int DwmGetWindowAttribute(IntPtr hWnd, DWMWA attr, out RECT value, int cb);

		/// <summary>
		/// cb must equal the size of the out value: SizeOfInt for CLOAKED, RECT.SizeOf for
		/// EXTENDED_FRAME_BOUNDS. The return is an HRESULT, S_OK on success.
		/// </summary>
		[DllImport("dwmapi.dll")]
		internal static extern int DwmGetWindowAttribute(IntPtr hWnd, DWMWA attr, out int value, int cb);

		/// <summary>
		/// attr is a raw int here, unlike the DWMWA-typed getters.
		/// </summary>
		[DllImport("dwmapi.dll")]
		internal static extern int DwmSetWindowAttribute(IntPtr hWnd, int attr, ref int value, int cb);

		/// <summary>
		/// The answer comes through enabled; the return value is the HRESULT.
		/// </summary>
		[DllImport("dwmapi.dll")]
		internal static extern int DwmIsCompositionEnabled(out bool enabled);

		/// <summary>
		/// Margins are in pixels; the return value is an HRESULT.
		/// </summary>
		[DllImport("dwmapi.dll")]
		internal static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS margins);
		#endregion
		//------------------------------------------------------------------
		#region gdi32.dll
		[DllImport("gdi32.dll")]
		internal static extern int GetDeviceCaps(IntPtr hdc, int index);

		/// <summary>
		/// rop is a raster operation code such as SRCCOPY.
		/// </summary>
		[DllImport("gdi32.dll", SetLastError = true)]
		internal static extern bool BitBlt(IntPtr hdcDest, int x, int y, int w, int h, IntPtr hdcSrc, int xSrc, int ySrc, uint rop);

		/// <summary>
		/// GetPixel returns a COLORREF, or CLR_INVALID when the point is outside the clip region.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern int GetPixel(IntPtr hdc, int x, int y);
		#endregion
		//------------------------------------------------------------------
		#region imm32.dll
		[DllImport("imm32.dll")]
		internal static extern IntPtr ImmGetContext(IntPtr hWnd);

		/// <summary>
		/// ImmGetOpenStatus tells whether the IME is open for the given context.
		/// </summary>
		[DllImport("imm32.dll")]
		internal static extern bool ImmGetOpenStatus(IntPtr hImc);

		/// <summary>
		/// Every context from ImmGetContext must be released with ImmReleaseContext.
		/// </summary>
		[DllImport("imm32.dll")]
		internal static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hImc);
		#endregion
		//------------------------------------------------------------------
		#region shell32.dll / shlwapi.dll / shcore.dll / powrprof.dll
		[DllImport("shell32.dll")]
		internal static extern int SHGetStockIconInfo(int siid, uint flags, ref SHSTOCKICONINFO info);

		/// <summary>
		/// Returns nonzero on success; cbFileInfo is the size of SHFILEINFO.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHGetFileInfoW", CharSet = CharSet.Unicode)]
		internal static extern IntPtr SHGetFileInfo(string path, uint fileAttributes, ref SHFILEINFO info, uint cbFileInfo, uint flags);

		/// <summary>
		/// Returns an HRESULT; outLen is the buffer size in characters on input and the length used
		/// or needed on output.
		/// </summary>
		[DllImport("shlwapi.dll", EntryPoint = "AssocQueryStringW", CharSet = CharSet.Unicode)]
		internal static extern int AssocQueryString(AssocF flags, AssocStr str, string assoc, string extra, StringBuilder outBuf, ref uint outLen);

		/// <summary>
		/// Compares digit runs as numbers, so "file2" sorts before "file10"; the result is
		/// negative, zero or positive.
		/// </summary>
		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		internal static extern int StrCmpLogicalW(string a, string b);

		/// <summary>
		/// Returns an HRESULT; for the effective type, dpiX and dpiY are equal.
		/// </summary>
		[DllImport("shcore.dll")]
		internal static extern int GetDpiForMonitor(IntPtr hMonitor, MDT_DPI dpiType, out int dpiX, out int dpiY);

		/// <summary>
		/// Ends a registration made with PowerRegisterSuspendResumeNotification.
		/// </summary>
		[DllImport("powrprof.dll")]
		internal static extern uint PowerUnregisterSuspendResumeNotification(IntPtr handle);
		#endregion
	}
}
