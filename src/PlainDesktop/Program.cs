/*
 * Runs a desktop utility's entry point and its command dispatcher. Main loads settings, turns the
 * command-line switches into one command enum plus a parameter object, executes it, then saves
 * settings, releases resources and can relaunch the process. ReadCommand works through the
 * arguments left to right: option switches act at once and it recurses, while command switches
 * read their operands and return. DoCommand keeps a busy flag per command, so a repeated request
 * only brings an open dialog forward. Shared static state links the parts: oSave holds persisted
 * settings, ErMsg carries the last error back to Main, and virtual-desktop caches are refreshed by
 * notification callbacks that all go through VirtualDesktopChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VirtualDesktop;
using Library;
using Util = Library.Util;
using PlainDesktop.Properties;
using static PlainDesktop.DesktopPanel;

namespace PlainDesktop
{
    /// <summary>
    /// Holds only static members, so its fields act as process-wide state. Main fills them in a
    /// fixed order: paths, DPI, settings, icons, then the command.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Alpha mask ORed into colors parsed from hexadecimal text, so "0x00ff00" becomes opaque
        /// green rather than a fully transparent color.
        /// </summary>
        internal const int cnAlpha = unchecked((int)0xFF000000);
        internal const string csDateFormat = "yyyy/MM/dd HH:mm:ss zzz";
        internal const int cnInitialLocation = -32768;
        /// <summary>
        /// When this is the only argument, Main rewrites the settings files through Initialize and
        /// exits before any saved settings are loaded.
        /// </summary>
        internal const string csInitStgsArg = "-InitializeSetting";
        /// <summary>
        /// Data-contract namespace shared by CSave and CColorAdjust; changing it would stop files
        /// written earlier from matching these contracts.
        /// </summary>
        internal const string SaveNameSpace = "http://schemas.datacontract.org/2004/07/PlainDesktop";
        internal const string TipTipDetail = "ツールチップで詳細を表示します。\r\n対象はデスクトップ(設定)切替ボタン、\r\n画像選択ダイアログの画像表示など。";
        internal const float cfStdDpi = 96f;
        /// <summary>
        /// Suffix appended to a switch name when that switch is rejected inside a hotkey
        /// definition.
        /// </summary>
        private const string csErrorHotkey = " は現在ホットキーでは使用できません。";
        /// <summary>
        /// Element index passed to GetSysColor and SetSysColors for the desktop background color.
        /// </summary>
        private const int COLOR_DESKTOP = 1;
        /// <summary>
        /// SystemParametersInfo action and flags: setting the wallpaper path to an empty string
        /// removes the image, UPDATEINIFILE persists the change and SENDWININICHANGE broadcasts it.
        /// </summary>
        private const int SPI_SETDESKWALLPAPER = 20;
        private const int SPIF_UPDATEINIFILE = 1;
        private const int SPIF_SENDWININICHANGE = 2;
        private const int SPI_GETANIMATION = 72;
        private const int SPI_SETANIMATION = 73;
        private const int SPI_GETUIEFFECTS = 4158;
        private const int SPI_SETUIEFFECTS = 4159;
        /// <summary>
        /// Base name of the main settings file; it is also listed in the About dialog's settings
        /// files.
        /// </summary>
        private const string xmlName = "Main";

        /// <summary>
        /// Process exit codes returned by Main: Success 0, Error 1, InvalidArg 2, Exception 3,
        /// which the crash handler passes to Environment.Exit.
        /// </summary>
        internal enum EReturn { Success = 0, Error = 1, InvalidArg, Exception }
        /// <summary>
        /// Last error text, set by argument parsers and commands; Main shows it at exit when
        /// showError holds and the result is not Success.
        /// </summary>
        internal static string ErMsg = null;
        /// <summary>
        /// Cleared by the -error switch, so a failing run ends without a message box.
        /// </summary>
        internal static bool showError = true;
        /// <summary>
        /// Major times ten plus minor: version 6.1 gives 61 and 10.0 gives 100, so checks such as
        /// OsVersion &gt;= 100 or &lt; 61 compare against this encoding.
        /// </summary>
        internal static readonly int OsVersion =
            System.Environment.OSVersion.Version.Major * 10 + System.Environment.OSVersion.Version.Minor;
        internal static uint myProcessId = NativeMethods.GetCurrentProcessId();
        /// <summary>
        /// Build thresholds computed in Main; each later flag implies the earlier ones.
        /// </summary>
        internal static bool Late16299 = false;
        internal static bool Late19043 = false;
        internal static bool Late22000 = false;
        /// <summary>
        /// Twenty-four palette colors as signed ARGB values; indices 0 to 23 map to the letters A
        /// to X in PaletteName and ReadArgColor.
        /// </summary>
        internal static readonly int[] paletteW10 = new int[]
        { -29696, -1568477, -3066824, -3997614, -4259721, -6684535, -7858280, -9155159,
          -15693506, -15696880, -16677516, -13795942, -16751695, -9737770, -7435048, -7904072,
          -16546937, -12031904, -11379116, -8490145, -11777464, -11445141, -11905959, -16777216 };
        /// <summary>
        /// RestartWait makes StartNew wait for the desktop window, RestartArgs replaces the
        /// original arguments, and a non-null Restart makes Main relaunch after releasing
        /// resources.
        /// </summary>
        internal static bool RestartWait = false;
        internal static string RestartArgs = null;
        internal static ERestartOpt? Restart;
        /// <summary>
        /// FontDefault may be replaced from settings, while FontDefaultDefault keeps the system
        /// menu font so the saved style can be compared with it.
        /// </summary>
        internal static Font FontDefault = SystemFonts.MenuFont;
        internal static Font FontDefaultDefault = FontDefault;
        /// <summary>
        /// Disposed in reverse registration order by ReleaseResorce; fonts from GetFont, dialogs
        /// and the desktop manager register here.
        /// </summary>
        internal static List<IDisposable> loDispose = new List<IDisposable>();
        /// <summary>
        /// Guards cmdBusy; DoCommand and the modal color dialogs take it before they read or write
        /// a flag.
        /// </summary>
        internal static object oBusyLock = new object();
        /// <summary>
        /// Outcome of the version-mismatch prompt: Yes means settings were reset, Cancel makes Main
        /// return at once.
        /// </summary>
        internal static DialogResult InitStgsOrCancel = DialogResult.None;
        internal static Library.DesktopIcon DtIcon = null;
        /// <summary>
        /// Every menu registered through loMenuAddAndSet, so SetMenu can restyle them and
        /// IsContextMenuOpen and CloseAllContextMenuStrip can scan them.
        /// </summary>
        internal static List<ContextMenuStrip> loContextMenu = new List<ContextMenuStrip>();
        internal static TooltipA TipA_ = null;
        /// <summary>
        /// Persisted main settings. The field initializers are the defaults used when
        /// InitDataAndSettings creates a new instance. Explicit Name values fix the stored element
        /// names, so a field can be renamed in code only while its Name stays the same.
        /// </summary>
        [DataContract(Name = "Main", Namespace = SaveNameSpace)]
        internal class CSave
        {
            /// <summary>
            /// Compared with the expected version string at load; a mismatch asks whether to reset,
            /// ignore or cancel.
            /// </summary>
            [DataMember] internal string Version = null; 
            /// <summary>
            /// Stored under the element name "DateA"; written at every save and compared with the
            /// boot time at the next load.
            /// </summary>
            [DataMember(Name = "DateA")] internal DateTime Date;
            [DataMember] internal int MenuBackColor = unchecked((int)0xFFF0F0F0);
            [DataMember] internal string DefaultFont = null;
            [DataMember] internal float DefaultFontSize = 0f;
            [DataMember] internal FontStyle DefaultFontStyle;
            [DataMember] internal int ColorSelectSortOrder = -1; 
            [DataMember] internal bool ColorSelectSortAsc = true;
            [DataMember] internal bool Adjust = false;
            [DataMember] internal string MenuFont = null;
            [DataMember] internal float MenuFontSize = 0f; 
            [DataMember] internal FontStyle MenuFontStyle; 
            /// <summary>
            /// Maximum number of cached view-image entries; SaveDataAndStgs drops the least
            /// recently used entries above this count.
            /// </summary>
            [DataMember] internal int ImageCacheMax = 30;
            /// <summary>
            /// Shorter-side pixel size that cached thumbnails are reduced to; stored under the name
            /// "ImageCacheImageSize".
            /// </summary>
            [DataMember(Name = "ImageCacheImageSize")] internal int ImageCacheImgSz = 100; 
            [DataMember] internal bool ShowTipDetail = false;
            [DataMember] internal bool ColorSelectDetail;
            [DataMember] internal bool ColorSelectScale; 
            [DataMember] internal bool ColorSelectDirect; 
            [DataMember] internal List<CViewImage> DtViewImage = null;
            [DataMember] internal EImageSort ImageDialogSort = EImageSort.DateDisplay; 
            [DataMember] internal int ImageDialogViewSize = 100; 
            [DataMember(Name = "ImageDialogWidth")] internal int ImageDialogW; 
            [DataMember(Name = "ImageDialogHeight")] internal int ImageDialogH; 
            [DataMember] internal bool ImageDialogSortAscend; 
            [DataMember] internal bool ImageDialogDirect; 
            [DataMember] internal ImageDialog.EViewBorder ImageDialogViewBorder;
            [DataMember] internal ImageDialog.CViewButton ImageDialogButton = null;
            /// <summary>
            /// Perceived-brightness threshold: an icon color brighter than this gets black number
            /// text, otherwise white.
            /// </summary>
            [DataMember] internal float BrightLevel = 0.5f; 
            /// <summary>
            /// Argb given to a view image before it is read, and kept when its file is missing or
            /// unreadable.
            /// </summary>
            [DataMember] internal int UnknownImageColor = unchecked((int)0xFF000000);
            /// <summary>
            /// Maximum length PathLimitLen leaves in a shortened path.
            /// </summary>
            [DataMember] internal int TipPathLengthMax = 48;
            [DataMember] internal CSaveTooltip Tooltip = null; 
            [DataMember] internal int BtColorEnter = -7876885; 
            [DataMember] internal int BtColorFocused = -16728065;
            /// <summary>
            /// When None, menu texts are stripped of access keys and the tooltip copy item is added
            /// without "(&amp;C)".
            /// </summary>
            [DataMember] internal EAccessKey MenuAccessKey = EAccessKey.ExceptMany;
            [DataMember] internal bool StartPanel = true; 
            /// <summary>
            /// Flags that choose where the desktop number is drawn: notification icon, panel
            /// picture and application window icons.
            /// </summary>
            [DataMember] internal EIconNum IconNum = EIconNum.Notify | EIconNum.Panel | EIconNum.App; 
            /// <summary>
            /// IconColor and IconColorStgs are picked by the IconColor property, depending on
            /// whether the panel is in settings mode.
            /// </summary>
            [DataMember] internal int IconColor = -6370571;
            [DataMember] internal int IconColorStgs = -985719;
            [DataMember] internal string IconFont = null; 
            [DataMember] internal float IconFontSize = 0f; 
            [DataMember] internal FontStyle IconFontStyle;
            [DataMember] internal int AboutInterval = -60000;
            [DataMember] internal bool AboutShowExceptOverHead; 
            [DataMember] internal int AboutNumShowOverHead = 8;
            [DataMember] internal bool SwDtWinAppShift; 
            [DataMember] internal bool SwDtWinAppHelp = true;
            [DataMember] internal bool SwDtWinAppActive; 
            [DataMember] internal bool SwDtWinAppAlpha;
            [DataMember] internal bool SwDtWinAppProc; 
            [DataMember] internal CAutoDtStgs AutoDtStgs = null;
            [DataMember] internal CFmHotKeyMouse FmHotKeyMouse = null; 
            [DataMember] internal Point FmKeyCodeLoc = new Point(); 
            [DataMember] internal CFmMouse FmMouse = null;
            [DataMember] internal bool SaveStgsPrev = false;
        }
        /// <summary>
        /// Set by InitDataAndSettings; most members, including the TipA getter and SaveDataAndStgs,
        /// assume it is non-null.
        /// </summary>
        internal static CSave oSave;
        /// <summary>
        /// Filled by the settings load to report the stored format; AboutSetSettings adds ".xml" to
        /// file names when it is false.
        /// </summary>
        internal static bool SerializeBinary = true;
        internal static bool? PanelSwStgsMode = null;
        /// <summary>
        /// IconApp starts as the resource icon and SetAppIcon replaces it; Icon and IconNum wrap
        /// handles from GetHicon kept in hIcon and hIconNum, which must be destroyed separately.
        /// </summary>
        internal static Icon IconApp = Resources.Icon;
        internal static Icon IconNum;
        internal static Icon Icon;
        internal static nint hIcon = IntPtr.Zero;
        internal static nint hIconNum = IntPtr.Zero; 
        internal static Font IconFont = null;
        internal static Font IconFontPanel = null;
        internal static DateTime dtBuildDate = Library.Util.dtBuildDateTime(null);
        internal static ColorNameDialog nameDialog = null;
        internal static ImageDialog imageDialog;
        static ColorDialogWithTitle colorDialog = null;
        /// <summary>
        /// Late-bound Shell.Application object created by SetShell and released in ReleaseResorce;
        /// typeShell looks the ProgID up again on each access.
        /// </summary>
        static dynamic Shell32Shell = null;
        static Type typeShell => Type.GetTypeFromProgID("Shell.Application");
        internal static dynamic ShellDtFolder = null;
        static RichTextBoxDialog rtbDialogStay = null;
        internal static AutoDesktop AutoDt = null;
        internal static Library.Sound Sound_ = null;
        /// <summary>
        /// Approximate boot time: the current time minus the milliseconds elapsed since boot.
        /// </summary>
        internal static readonly DateTime DateBoot = DateTime.Now.Subtract(TimeSpan.FromMilliseconds(NativeMethods.GetTickCount64()));
        static string[] Args;
        private static string _CmdLine = null;
        internal static string myPath;
        internal static string myNameWe;
        internal static string myName;
        internal static string myDirectory;
        internal static string MyDataDir;
        /// <summary>
        /// Non-null while running in stay mode; several commands then show errors in a message box
        /// instead of returning them through ErMsg.
        /// </summary>
        private static Stay stay;
        /// <summary>
        /// Suspend/resume notification handle registered in Main and unregistered before settings
        /// are saved.
        /// </summary>
        private static nint pwrHandle;
        /// <summary>
        /// The stay mutex stays owned for the life of the stay process, so IsRunning in a second
        /// process sees it; both mutexes are closed in ReleaseResorce.
        /// </summary>
        static System.Threading.Mutex mutexStay = null;
        internal static System.Threading.Mutex mutexDtPanel = null;
        /// <summary>
        /// Indexed by CPlainDtParameter.MethodIndex: 0 runs a shell namespace command, 1 calls the
        /// shell COM methods, 2 sends Win+D keystrokes.
        /// </summary>
        internal static dlMinAll[] minAlls = new dlMinAll[]
        {
            MinimizeAllShellNew, MinimizeAllShell, MinimizeAllSendInput,
        };
        internal static IVirtualDesktopManager VDManager = null;
        internal static VirtualDtManager VDManagerInternal;
        /// <summary>
        /// Cached virtual-desktop state (count, current index and GUID, per-desktop GUIDs and
        /// names), set by GetVirtualDesktopManager and refreshed by VirtualDesktopChanged.
        /// </summary>
        internal static int DesktopCount;
        internal static int CurrentDesktopIndex;
        internal static Guid CurrentDesktopGuid = Guid.Empty;
        internal static Guid[] DesktopGuids = null;
        internal static string[] DesktopNames = null;
        /// <summary>
        /// GUIDs of the two desktops named in the latest notification, passed on to the panel.
        /// </summary>
        internal static Guid guidDtA;
        internal static Guid guidDtB;
        internal static DesktopPanel DtPanel = null;
        /// <summary>
        /// CanVDManager probes only once: _VDManagerTry is cleared on first access and
        /// _CanVDManager caches the outcome.
        /// </summary>
        private static bool _CanVDManager = false;
        private static bool _VDManagerTry = true;
        /// <summary>
        /// While VDNotifDisable is set, notifications are dropped and VDNotifDisableDetect records
        /// that one was missed, so the next processed notification refreshes everything.
        /// </summary>
        internal static bool VDNotifDisable = false;
        internal static bool VDNotifDisableDetect = false;
        internal static object VDNotifDisableLock = new object();
        /// <summary>
        /// A pending expected change: until VDNotifIgnoreTimeout, other notifications are dropped
        /// as missed until one of kind VDNotifIgnore arrives, matching VDNotifIgnoreGuid when that
        /// is set.
        /// </summary>
        private static EVDtChanged? VDNotifIgnore = null;
        private static Guid? VDNotifIgnoreGuid = null;
        private static DateTime VDNotifIgnoreTimeout;
        private static object VDNotifLockIgnore = new object();
        /// <summary>
        /// Set by the first save, or by -noupdate, so SaveDataAndStgs writes at most once per
        /// process.
        /// </summary>
        internal static bool DataAndStgsSaved = false;
        internal static bool ImageFileReadAll = false; 
        internal static string MyGuid_ = null;
        internal static Font MenuFont;
        internal static Color MenuBackColor;
        internal static Color MenuForeColor;
        /// <summary>
        /// Widths for non-autosized menu text boxes and combo boxes, scaled from 100 and 150 at a
        /// 9-point menu font.
        /// </summary>
        internal static int _tstbcb100;
        internal static int _tstbcb150;
        /// <summary>
        /// True when the icon color is bright, so numbers are drawn with brBlack instead of
        /// brWhite.
        /// </summary>
        internal static bool IconBright = false;
        private static SolidBrush brWhite = new SolidBrush(Color.White);
        private static SolidBrush brBlack = new SolidBrush(Color.Black);
        /// <summary>
        /// 48-pixel and 32-pixel base icon images from MakeIconBmp; SetAppIcon draws the desktop
        /// number on copies of them.
        /// </summary>
        private static Bitmap IconBmp = null;
        private static Bitmap IconBmp32 = null;
        /// <summary>
        /// Set by PrepareDpi from the primary screen; DpiScl and DpiUnS return their input
        /// unchanged when DpiScaling is false.
        /// </summary>
        internal static float DpiScale = 1f;
        internal static bool DpiScaling = false;
        internal static int DpiRaw = 0; 
        internal static int DpiRawStart = 0;
        internal static int DpiEffective = 0;
        /// <summary>
        /// Column indices of the desktop shell folder found by SetShellDtFolder; -1 means not found
        /// yet.
        /// </summary>
        private static int GdoName = -1;
        private static int GdoSize = -1;
        private static int GdoType = -1;
        private static int GdoModify = -1;
        private static int GdoCreate = -1;
        private static readonly char[] InvalidFileNameChars = Path.GetInvalidFileNameChars();
        /// <summary>
        /// One buffer reused by every SHGetFileInfo call in GetDtFolderItemsInfo.
        /// </summary>
        private static NativeMethods.SHFILEINFO shfi = new NativeMethods.SHFILEINFO();
        private static readonly uint shfiSize = (uint)Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO));

        /// <summary>
        /// Built on first access from oSave.Tooltip, so it must not be read before
        /// InitDataAndSettings; the tooltip's context menu is registered for menu styling and gets
        /// a copy item.
        /// </summary>
        internal static TooltipA TipA // lazy
        { get { if (TipA_ == null)
            {
                TipA_ = new TooltipA();
                var st = oSave.Tooltip;
                TipA_.oTtParam = st.Param;
                TipA_.oTtParamNi = st.Param;
                TipA_.Font = GetFont(st.Font, st.FontSize, st.FontStyle);
                TipA_.BackColor = Color.FromArgb(st.BackColor);
                TipA_.Icon = IconApp;
                TipA_.bDisableShowNew = !st.Enabled;
                TipA_.MouseLoc = st.MouseLoc;
                TipA_.MenuMouse = st.MenuMouse;
                TipA_.InMouse = st.InMouse;
                // Clears Tag whenever the tooltip hides.
                TipA_.onHide = new TooltipA.onTooltipHide(() => { TipA_.Tag = null; });
                TipA_.ContextMenuStrip = TipA_.ctmTooltip;
                var cms = TipA_.ContextMenuStrip; 
                loMenuAddAndSet(cms);
                tsiCopy = cms.Items.Add(oSave.MenuAccessKey == EAccessKey.None ?
                    "コピー" : "コピー (&C)");
                // Before the menu opens, the panel, when it exists, refreshes its tooltip
                // key-command entries.
                cms.Opening += delegate
                {
                    if (DtPanel != null) DtPanel.SetMenuTtKeyCmd();
                };
                cms.Closed += ctmTooltipClosed;
                cms.ItemClicked += ctmTooltipItemClicked;
            }
                return TipA_;
        } }
        static ToolStripItem tsiCopy;
        /// <summary>
        /// Created on first use; Library.Sound.CheckExistAndRemove runs once at that point and its
        /// output list is discarded.
        /// </summary>
        internal static Library.Sound Sound
        { get {
                if (Sound_ == null)
                { Sound_ = new Library.Sound();
                    Library.Sound.CheckExistAndRemove(true, out var list);
                }
            return Sound_; } }
        /// <summary>
        /// Reads or writes IconColorStgs while the panel is in settings mode and IconColor
        /// otherwise, so callers need not check the mode.
        /// </summary>
        internal static int IconColor { get => DesktopPanel.oSave != null && DesktopPanel.oSave.DtStgsMode ?
            oSave.IconColorStgs : oSave.IconColor; set
            { if (DesktopPanel.oSave != null && DesktopPanel.oSave.DtStgsMode)
                    oSave.IconColorStgs = value; else oSave.IconColor = value; } }

        [STAThread]
        static int Main(string[] args)
        {
            // The crash handler is installed only without a debugger; ThrowException mode sends
            // UI-thread exceptions on to AppDomain.UnhandledException instead of the WinForms
            // dialog.
            if (!Debugger.IsAttached)
            {
                AppDomain.CurrentDomain.UnhandledException += ProgramUnhandledException;
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            NumericUpDownB.AdjustIncrementCom = true;

            var ver = System.Environment.OSVersion.Version;
            var ver_major = ver.Major;
            var ver_minor = ver.Minor;
            var ver_build = ver.Build;
            // Example: 10.0.19045 gives Late22000 false, Late19043 true and Late16299 true; any
            // major version above 10 sets all three.
            Late22000 = ver_major > 10 || (ver_major == 10 &&  (ver_minor > 0 ||
                ver_build >= 22000));
            Late19043 = Late22000 || ver_major > 10 || (ver_major == 10 && (ver_minor > 0 ||
                ver_build >= 19043));
            Late16299 = Late19043 || ver_major > 10 || (ver_major == 10 && (ver_minor > 0 ||
                ver_build >= 16299));
            CMy.Administrator = Principal.IsAdministrator();
            // Elevated needs both membership in the administrators group and a full elevation
            // token.
            CMy.Elevated = CMy.Administrator && Principal.GetTokenElevationType() ==
                NativeMethods.TOKEN_ELEVATION_TYPE.TokenElevationTypeFull;
            OsBuildUbr(out CMy.OsBuild, out CMy.OsUbr);

            EReturn eRet = EReturn.Success;
            // Paths come first because the message box title, the data directory and the settings
            // load all use them.
            GetMyPathName();
            MsgBoxA.MBIconTitle = Resources.Icon;
            MsgBoxA.MBTitleDefault = myName;
            MsgBoxA.MBIconDefault = MsgBoxA.MBIcon.Information;

            // Develop mode is on when a folder named after the product exists under the user's "VS
            // Projects" documents folder; it enables diagnostic message boxes throughout.
            develop = Directory.Exists(Path.Combine(Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                "VS Projects"), Application.ProductName));

            PrepareDpi();

            // The settings-reset switch must be the only argument; Initialize runs before
            // InitDataAndSettings, so nothing saved is loaded.
            if (args.Length == 1 && args[0] == csInitStgsArg) // 設定ファイル再自動作成Arg
                return (int)Initialize();

            // The load may reset settings or cancel through the version prompt; Yes is passed to
            // the stay and panel parts so they know settings were reinitialized.
            InitDataAndSettings();
            if (InitStgsOrCancel == DialogResult.Cancel) return 0; // 初期起動処理のため実行中止
            else if (InitStgsOrCancel == DialogResult.Yes)
            {
                Stay.InitStgsOrCancel = InitStgsOrCancel;
                DesktopPanel.InitStgsOrCancel = InitStgsOrCancel;
            }

            // Text brightness and the base bitmaps are prepared before any command can call
            // SetAppIcon.
            SetIconBright();
            MakeIconBmp();

            AboutC.DevEnv = develop;
            AboutC.SetToolTip = TipA.SetTooltip;
            AboutC.LatestInfoUrl = "https://author-site.example/" + "PlainDesktop".ToLower() + "/#New";
            // Passes "build.ubr" only when both numbers were read, otherwise null.
            AboutC.Prepare(null, 60D, CMy.OsBuild >= 0 && CMy.OsUbr >= 0 ?
                string.Format("{0}.{1}", CMy.OsBuild, CMy.OsUbr) : null);
            AboutC.OnHelp = () => { if (!ShowHelpB("About", null, out var err)) MsgBoxA.MBox(err); };

            // Suspend and resume events go to AboutC through onSuspendResume.
            pwrHandle = SuspendResume.RegisterNotification(onSuspendResume, develop, out var dwErr);
            MenuWheelScroll.Enabled = true;

            // One busy flag per ECmd value, indexed by the enum's integer value, so the values
            // must run from zero without gaps.
            cmdBusy = new bool[Enum.GetValues(typeof(ECmd)).Length];
            Args = args;
            ECmd ecmd = ECmd.None; object op = null;
            // Parsing starts at argument 0 without hotkey restrictions, and the resulting command
            // runs once; for -stay, DoCommand runs the message loop until the stay form closes.
            ecmd = ReadCommand(args, 0, false, out op); 
            if (ecmd == ECmd.Error) { eRet = EReturn.InvalidArg;
                if (ErMsg == null) ErMsg = "引数が不正です。"; }
            else if (!DoCommand(ecmd, op)) eRet = EReturn.Error;
            // The notification handle is released and zeroed before settings are saved and
            // resources freed.
            if (pwrHandle != IntPtr.Zero)
            {
                NativeMethods.PowerUnregisterSuspendResumeNotification(pwrHandle);
                pwrHandle = IntPtr.Zero;
            }
            SaveDataAndStgs();

            // The error is shown only after saving, so settings are kept even when the command
            // failed.
            if (showError && eRet != EReturn.Success)
                MsgBoxA.MBox(ErMsg);
            // Resources, including the mutexes, are released before StartNew, so the relaunched
            // process can acquire what this one held.
            ReleaseResorce();

            if (Restart != null)
                StartNew(Restart.Value, args);

            MsgBoxA.ClearResource();
            return (int)eRet;
        }

        /// <summary>
        /// Reads the build number and, from build 10240 on, the update revision from the
        /// CurrentVersion registry key under HKLM. If only the registry read fails, build stays set
        /// and ubr stays -1.
        /// </summary>
        internal static void OsBuildUbr(out int build, out int ubr)
        {
            build = -1; ubr = -1;
            Microsoft.Win32.RegistryKey key = null;
            try
            {
                build = System.Environment.OSVersion.Version.Build;
                if (build >= 10240)
                {
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
                    ubr = (int)key.GetValue("UBR");
                }
            }
            catch (Exception e) { if (develop) MsgBoxA.MBox("OsBuildUbr(): " + e.Message, "DEVENV"); }
            finally { if (key != null) key.Close(); }
        }

        /// <summary>
        /// Writes empty data for the Main and Panel settings files so that defaults are used next
        /// time. Because it runs before settings load, oSave is null and the previous-copy option
        /// is false. Errors are combined into one result and shown only in develop mode.
        /// </summary>
        private static EReturn Initialize()
        {
            string err = null; bool blnErr = false;
            bool savePrev = oSave != null && oSave.SaveStgsPrev;
            CDataAndSettings.Save<CSave>(MyDataDir, xmlName, null, SerializeBinary, savePrev, out err);
            if (err != null) { blnErr = true;
                if (develop) MsgBoxA.MBox(err); }
            CDataAndSettings.Save<DesktopPanel.CSave>(MyDataDir, "Panel", null, SerializeBinary, 
                savePrev, out err);
            if (err != null) { blnErr = true;
                if (develop) MsgBoxA.MBox(err); }
            return blnErr ? EReturn.Error : EReturn.Success;
        }

        /// <summary>
        /// Defaults for the plain-desktop command: toggle windows and icons with the OS-dependent
        /// method; interval and timeout -1 mean "use built-in defaults".
        /// </summary>
        internal static CPlainDtParameter DefaultPlainDtPara()
        { return new CPlainDtParameter() { MinAll = EMinimizeAll.Toggle, Icon = true,
                MethodIndex = DefaultPlainMethodIndex(), Interval = -1, Timeout = -1 }; }
        /// <summary>
        /// Read once from the assembly GuidAttribute and used to build machine-wide mutex names.
        /// </summary>
        internal static string MyGuid
        {
            get
            {
                if (MyGuid_ == null) MyGuid_ =
                    ((GuidAttribute)typeof(Program).Assembly.
                    GetCustomAttributes(typeof(GuidAttribute), true)[0]).Value;
                return MyGuid_;
            }
        }

        /// <summary>
        /// Returns true when another process already owns the named mutex, or when it cannot be
        /// created (err is then set). On false this process owns the mutex and must keep the
        /// returned object open, because closing it lets another instance start. The Global prefix
        /// makes the name visible across sessions.
        /// </summary>
        internal static bool IsRunning(out System.Threading.Mutex mutex, string id, out string err)
        {
            err = null;
            var muName = "Global\\" + MyGuid + id;
            try { mutex = new System.Threading.Mutex(false, muName); }
            catch (Exception e) { mutex = null;
                err = "Mutex(" + muName + ") を取得できません。\r\nError: " + e.Message; return true; }
            // A zero timeout tests for ownership without blocking.
            if (mutex.WaitOne(0, false)) return false;
            else { mutex.Close(); mutex = null; return true; }
        }

        /// <summary>
        /// Returns the shared default font when nothing is customized. Otherwise it builds a font
        /// from the saved values, using the default name and size for null and zero, and registers
        /// it for disposal at exit. Example: (null, 12, Regular) gives the default family at 12
        /// points, Regular.
        /// </summary>
        internal static Font GetFont(string name, float size, FontStyle style)
        {
            if (name == null && size == 0f && style == FontDefault.Style) return FontDefault;
            var name_ = name != null ? name : FontDefault.FontFamily.Name; // 名前が指定ならその名前
            var size_ = size == 0 ? FontDefault.SizeInPoints : size; // サイズ指定ならそのサイズ
            var style_ = (int)style == 0 && name == null && size == 0 ? FontDefault.Style : style;
                // スタイルが0かつ名前がnullかつサイズ0ならFontDefault.Style スタイル指定ならそのスタイル
            var fn = new Font(name_, size_, style_);
            loDispose.Add(fn);
            return fn;
        }

        internal static int DefaultPlainMethodIndex() { return DefaultPlainMethodIndex(out bool old); }
        /// <summary>
        /// Method 1 (shell COM) is the default below version 6.1, method 0 otherwise; old lets
        /// ReadArgsPlain reject method 0 on those systems.
        /// </summary>
        internal static int DefaultPlainMethodIndex(out bool old)
        {
            old = OsVersion < 61;
            return old ? 1 : 0;
        }

        /// <summary>
        /// Any EMinimizeAll value other than the three handled returns false before anything runs.
        /// With Icon set, the icon change happens first, and a Toggle then becomes an explicit
        /// direction, so windows and icons end up in opposite states.
        /// </summary>
        private static bool MinimizeAllShell(CPlainDtParameter para)
        {
            var ma = para.MinAll;
            if (para.Icon)
            {
                var eio = DesktopIcon.EIcon.Error;
                switch (ma)
                {
                    case EMinimizeAll.Minimize: eio = DesktopIcon.EIcon.Hide; break;
                    case EMinimizeAll.UnMinimize: eio = DesktopIcon.EIcon.Show; break;
                    case EMinimizeAll.Toggle: eio = DesktopIcon.EIcon.Toggle; break;
                    default: return false;
                }
                eio = ShowHideIcon(eio); // その後で該当の方法で最小化操作をする。
                if (ma == EMinimizeAll.Toggle)
                {
                    switch (eio) // 上を実行したことにより、これから実行する結果になる。　最小化すると全表示。
                    {
                        case DesktopIcon.EIcon.Show: ma = EMinimizeAll.Minimize; break;
                        case DesktopIcon.EIcon.Hide: ma = EMinimizeAll.UnMinimize; break;
                        default: return false;
                    }
                }
            }
            // The shell object is created lazily and its method is called by name through late
            // binding, as no interop type is used.
            if (Shell32Shell == null) SetShell();
            string mtd = null;
            switch (ma)
            {
                case EMinimizeAll.Minimize: mtd = "MinimizeAll"; break;
                case EMinimizeAll.UnMinimize: mtd = "UndoMinimizeALL"; break;
                case EMinimizeAll.Toggle: mtd = "ToggleDesktop"; break;
                default: return false;
            }
            typeShell.InvokeMember(mtd, BindingFlags.InvokeMethod,
                null, Shell32Shell, null);
            return true;
        }

        /// <summary>
        /// Sends Win down, D down, D up, Win up in one SendInput batch; each key-up entry is a copy
        /// of its key-down entry with KEYEVENTF_KEYUP added. A short send count is reported but
        /// does not stop the icon step.
        /// </summary>
        private static bool MinimizeAllSendInput(CPlainDtParameter para)
        {
            // The window count is taken before the keystrokes so IconToMinimizeAll can tell
            // whether windows appeared or disappeared.
            int iBefore = para.Icon ? EnumWin.CountWindow(Int32.MaxValue) : -1; // アイコン操作のためにウインドウ数読み取り
            List<SendKey.INPUT> lo = new List<SendKey.INPUT>();
            SendKey.INPUT iWinDn = SendKey.KeyInput(Keys.LWin); lo.Add(iWinDn);
            SendKey.INPUT iDDn = SendKey.KeyInput(Keys.D); lo.Add(iDDn);
            SendKey.INPUT iDUp = iDDn; iDUp.ki.dwFlags = iDUp.ki.dwFlags | NativeMethods.KEYEVENTF_KEYUP; lo.Add(iDUp);
            SendKey.INPUT iWinUp = iWinDn; iWinUp.ki.dwFlags = iWinUp.ki.dwFlags | NativeMethods.KEYEVENTF_KEYUP; lo.Add(iWinUp);
            int cli = lo.Count; uint sta = SendKey.NativeMethods.SendInput((uint)cli, lo.ToArray(), SendKey.INPUT.SizeOf);
            if (sta != cli)
                MsgBoxA.MBox($"minimizeAll(): SendInput() failed. count: {cli}、send: {sta}");
            if (!para.Icon) return true;
            // Interval and timeout arrive as -1 when not given and fall back to 10 ms and 3000 ms.
            return IconToMinimizeAll(iBefore, para.Interval <= 0 ? 10 : para.Interval, 
                para.Timeout <= 0 ? 3000 : para.Timeout);
        }

        /// <summary>
        /// Runs a shell namespace command through ShellExecute; for the icon variant it then
        /// follows the window count the same way as the SendInput method.
        /// </summary>
        private static bool MinimizeAllShellNew(CPlainDtParameter para)
        {
            int iBefore = para.Icon ? EnumWin.CountWindow(Int32.MaxValue) : -1;
            if (!ShellExecute("shell:::{3080F90D-D7AD-11D9-BD98-0000947B0257}")) return false;
            if (!para.Icon) return true;
            return IconToMinimizeAll(iBefore, para.Interval <= 0 ? 10 : para.Interval, 
                para.Timeout <= 0 ? 3000 : para.Timeout); // 引数が未指定なら -1 が渡される。
        }

        /// <summary>
        /// The arguments dialog is built once and kept; DoCommand leaves its busy flag set, so
        /// later requests only activate it.
        /// </summary>
        private static bool ShowArgs()
        {
            if (rtbDialogStay == null)
            {
                rtbDialogStay = new RichTextBoxDialog(); loDispose.Add(rtbDialogStay);
                rtbDialogStay.Icon = IconApp;
                rtbDialogStay.MinimumSize = new Size(300, 80); rtbDialogStay.Size = new Size(450, 103);
                rtbDialogStay.MaximizeBox = false;
                rtbDialogStay.Text = myName + " 引数";
                rtbDialogStay.textBox.Text = CmdLine == null || CmdLine == "" ?
                    "（引数は指定されていません。）" : CmdLine;
            }
            rtbDialogStay.Show(ECmd.ShowArgs, null);
            return true;
        }

        /// <summary>
        /// Needs version 6.1 or later; otherwise false with no message.
        /// </summary>
        internal static bool TaskView()
        {
            if (Program.OsVersion < 61) return false;
            return ShellExecute("shell:::{3080F90E-D7AD-11D9-BD98-0000947B0257}"); 
        }

        /// <summary>
        /// Without stay mode, polls the window count every interval ms until it differs from before
        /// or timeout passes. More windows means windows were restored and icons are shown, fewer
        /// means icons are hidden, unchanged toggles them. Example: before 5, count 8 within the
        /// timeout, icons shown. In stay mode the parameters go into stay's TmIcon tag, the timer
        /// restarts and true returns at once.
        /// </summary>
        private static bool IconToMinimizeAll(int before, int interval, int timeout = 3000)
        {
            bool bRet = false;
            if (stay == null)
            {
                int iWait = before + 1; DateTime dtWaitEnd = DateTime.Now.AddMilliseconds(timeout); int iWindowCount;
                do { System.Threading.Thread.Sleep(interval);
                    iWindowCount = EnumWin.CountWindow(iWait);
                } while (iWindowCount == before && DateTime.Now < dtWaitEnd);
                bRet = ShowHideIcon(iWindowCount > before ? DesktopIcon.EIcon.Show :
                    ( iWindowCount == before ? DesktopIcon.EIcon.Toggle : DesktopIcon.EIcon.Hide)) !=
                    DesktopIcon.EIcon.Error;
                if (!bRet) ErMsg = "-plain でアイコンの表示・非表示切り替えに失敗しました。";
            }
            else
            {
                var tm = stay.TmIcon; tm.Stop();
                tm.Interval = interval;
                tm.Tag = new CTmIconTag() { before = before, interval = interval, timeout = timeout,
                    dtOut = DateTime.Now.AddMilliseconds(timeout) };
                stay.tmIconCount = 0; tm.Start();
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Sets or clears ErMsg as a side effect, so the caller can return ECmd.Error directly.
        /// </summary>
        private static bool IsVer10AndLater(string sCmdAndArg)
        {
            ErMsg = OsVersion >= 100 ? null : sCmdAndArg + " は Windows 10 以降以外では使用できません。";
            return ErMsg == null;
        }

        private delegate void dlVDChanged(EVDtChanged change, Guid guidA, Guid guidB);

        /// <summary>
        /// Joins the raw arguments with spaces, writing "" for empty ones so they stay visible;
        /// built once. Arguments containing spaces are not quoted again.
        /// </summary>
        internal static string CmdLine
        {
            get
            {
                if (Args == null) return null;
                if (_CmdLine == null)
                {
                    string[] args = new string[Args.Length];
                    for (int i = 0; i < args.Length; i++)
                    {
                        string arg = Args[i];
                        args[i] = arg != "" ? arg : "\"\"";
                    }
                    _CmdLine = string.Join(" ", args);
                }
                return _CmdLine;
            }
        }

        /// <summary>
        /// デスクトップの色（COLOR_DESKTOP）。SystemColors.Desktop と同じく、その時の値を読む。
        /// </summary>
        internal static Color DesktopColor => ColorTranslator.FromWin32(NativeMethods.GetSysColor(COLOR_DESKTOP));

        /// <summary>
        /// Must be read right after the failing API call, because GetLastWin32Error reports only
        /// the latest error on this thread.
        /// </summary>
        internal static string Win32ErrorMsg
        { get { return Util.sWin32Error(Marshal.GetLastWin32Error()); } }

        /// <summary>
        /// Setting it also sets the develop flags of VirtualDtManager and CDt, so all three stay in
        /// step.
        /// </summary>
        internal static bool develop { get { return _develop; } set
            { _develop = value;
                VirtualDtManager.develop = value;
                CDt.Devenv = value; } }
        internal static bool _develop;

        internal static bool[] cmdBusy;

        /// <summary>
        /// Reads the switch at args[start]. Option switches (-error, -tooltip, -adjust, -noupdate,
        /// -delay, -develop) take effect at once and parsing recurses on the next argument; command
        /// switches read their operands into para and return. When no argument is left, ErMsg is
        /// cleared and None returned, so options alone run nothing. Matching uses NormalizeString,
        /// and the leading '+' or '-' often selects a variant.
        /// </summary>
        internal static ECmd ReadCommand(string[] args, int start, bool hotkey, out object para)
        {
            para = null;
            int index = start;
            string str = args.Length > index ? args[index++] : null;
            string str0 = NormalizeString(str);
            if (str0 != null)
            {
                switch (str0)
                {
                    case "-panel": case "-pa":
                        if (!ReadArgPanel(args, start, out para)) return ECmd.Error;
                        return ECmd.Panel;
                    case "-input": case "-in":
                        // A missing operand reaches ReadInputViewDialog as null, which selects the
                        // color input dialog.
                        return ReadInputViewDialog(args.Length <= index ? null : args[index]);
                    case "-icon": case "-ic": case "+icon": case "+ic":
                        DesktopIcon.EIcon eiIcon = ReadArgIcon(args.Length <= index ? null : args[index]);
                        if (eiIcon == DesktopIcon.EIcon.Error) return ECmd.Error;
                        // The '+' form also reapplies the current desktop color, which removes the
                        // wallpaper, before icons change.
                        para = new CIconParameter() { SimpleColor = str0[0] == '+', Icon = eiIcon };
                        return ECmd.Icon;
                    case "-moveicon": case "+moveicon": case "-mo": case "+mo":
                        if (!ReadArgsMoveIcon(args, start, out para)) return ECmd.Error;
                        return ECmd.MoveIcon;
                    case "-fiticon": case "+fiticon": case "-fi": case "+fi":
                        if (!ReadArgsFitIcon(args, start, out para)) return ECmd.Error;
                        return ECmd.FitIcon;
                    case "-plain": case "+plain": case "-pl": case "+pl":
                        if (!ReadArgsPlain(args, start, hotkey, out para)) return ECmd.Error;
                        return ECmd.PlainDt;
                    case "-createdesktop": case "-createdt": case "-create": case "-crdt": case "-cr":
                    case "+createdesktop": case "+createdt": case "+create": case "+crdt": case "+cr":
                        // '-' creates and switches to the new desktop, '+' creates without
                        // switching. The shell option is rejected in hotkeys, and the '+' form
                        // also needs the desktop manager and no shell option.
                        bool Switch = str0[0] == '-';
                        if (!IsVer10AndLater(str0)) return ECmd.Error;
                        string str1;
                        bool shell = IsArgShell(args, ref index, out str1);
                        if (shell && hotkey)
                        { ErMsg = str0 + " で " + str1 + csErrorHotkey; return ECmd.Error; }
                        else if (!Switch) if (shell || !CanVDManager)
                            { ErMsg = shell ? str + " では " + str1 + " を指定できません。" : "この環境では " + str +
                                    " は指定できません。-" + str.Substring(1) + " に変更するか " + myName + " の更新が必要です。"; return ECmd.Error; }
                        para = new CCreateDtParameter() { Switch = Switch, Shell = shell };
                        return ECmd.CreateDt;
                    case "-removedesktop": case "-removedt": case "-remove": case "-redt": case "-re":
                    case "+removedesktop": case "+removedt": case "+remove": case "+redt": case "+re":
                        if (!ReadArgRemove(args, start, hotkey, out para)) return ECmd.Error;
                        return ECmd.RemoveDt;
                    case "-switchdesktop": case "-switchdt": case "-switch": case "-swdt": case "-sw":
                    case "+switchdesktop": case "+switchdt": case "+switch": case "+swdt": case "+sw":
                        if (!ReadArgSwitchDesktop(args, start, out para)) return ECmd.Error;
                        return ECmd.SwitchDt;
                    case "-dependmode": case "+dependmode": case "-de": case "+de":
                        if (!ReadArgSwitchDesktop(args, start, out para)) return ECmd.Error;
                        return ECmd.SwitchDepend;
                    // Pinning needs version 10, then a mouse-or-active target and an optional mode
                    // from ReadArgPin.
                    case "-pinapplication": case "-pinapp": case "-pina": case "-wa":
                        if (!IsVer10AndLater(str0)) return ECmd.Error;
                        if (!ReadArgPin(args, start, out para)) return ECmd.Error;
                        return ECmd.PinApplication;
                    case "-pinwindow": case "-pinwin": case "-pinw": case "-ww":
                        if (!IsVer10AndLater(str0)) return ECmd.Error;
                        if (!ReadArgPin(args, start, out para)) return ECmd.Error;
                        return ECmd.PinWindow;
                    case "-taskview": case "-task": case "-ta":
                        if (OsVersion < 61)
                        { ErMsg = str + " は\u3000Windows 7 以降用で他では使用できません。"; return ECmd.Error; }
                        return ECmd.TaskView;
                    case "-keycode": case "-ke": 
                        return ECmd.KeyCode;
                    case "-stay": case "+stay": case "-st": case "+st":
                        if (!ReadArgsStay(args, start)) return ECmd.Error;
                        return ECmd.Stay;
                    case "-exit": case "+exit": case "-ex": case "+ex":
                        // '+exit' sets Stay.ShowNotifyIcon and passes true as the parameter;
                        // '-exit' passes false.
                        bool f4dis = str0[0] == '+';
                        Stay.ShowNotifyIcon = f4dis;
                        para = f4dis;
                        return ECmd.Exit;
                    case "-error": case "+error": case "-er": case "+er": // stay でエラー・メッセージしないようにするための対処
                        showError = str0[0] == '+';
                        break;
                    case "-tooltip": case "+tooltip": case "-to": case "+to": // 主に stay でのメッセージ抑止のための対処
                        // Writes into oSave.Tooltip, so the change is kept when settings are
                        // saved.
                        oSave.Tooltip.Enabled = str0[0] == '+';
                        break;
                    case "-help": case "-he": case "-?": case "/help": case "/h": case "/?":
                        // Optional operand: a positive integer becomes a help page number, any
                        // other text a trimmed bookmark name.
                        if (index < args.Length)
                        { string page = args[index];
                          if (!string.IsNullOrEmpty(page)) { if (Int32.TryParse(NormalizeString(page), out int iPage) && iPage > 0)
                                para = iPage; else para = page.Trim(); } }
                        return ECmd.Help;
                    case "-version": case "-ver": case "-ve":
                        return ECmd.AboutThis;
                    case "-adjust": case "+adjust": case "-ad": case "+ad":
                        // '-adjust' sets Adjust true and '+adjust' false.
                        oSave.Adjust = str0[0] == '-'; break;
                    case "-noupdate": case "-no":
                        // Marks settings as already saved, so SaveDataAndStgs skips writing for
                        // this run.
                        DataAndStgsSaved = true; break;
                    // Blocks this thread for the given milliseconds before the next argument is
                    // read. Thousands separators are allowed, so "1,500" waits 1500 ms; zero or
                    // negative values are rejected.
                    case "-delay":
                        if (args.Length <= index)
                        { ErMsg = "引数 " + str + " に値[ミリ秒]が指定されていません。"; return ECmd.Error; }
                        string sValue = args[index++];
                        if (!int.TryParse(sValue, System.Globalization.NumberStyles.AllowLeadingWhite |
                            System.Globalization.NumberStyles.AllowTrailingWhite |
                            System.Globalization.NumberStyles.AllowLeadingSign |
                            System.Globalization.NumberStyles.AllowThousands, null, out int intMSec) || intMSec <= 0)
                        { ErMsg = "引数 " + str + " の値[ミリ秒]が不正です。値: " + sValue; return ECmd.Error; }
                        System.Threading.Thread.Sleep(intMSec);
                        break;
                    case "-swdtwinapp": case "+swdtwinapp": case "-sd": case "+sd":
                        // '-swdtwinapp' passes true, '+swdtwinapp' false.
                        para = str0[0] == '-';
                        return ECmd.SwDtWinApp;
                    case "-color": case "-co":
                        string sColor = args.Length <= index ? null : args[index];
                        // The color operand is optional; the error text is set here because
                        // ReadArgColor sets none.
                        ECmd eColor = ReadArgColor(NormalizeString(sColor), out para);
                        if (eColor == ECmd.Error) ErMsg = "色の指定が不正です。値: " + sColor;
                        return eColor;
                    case "-develop": case "+develop":
                        // '-develop' turns develop mode on and '+develop' turns it off, also for
                        // the virtual-desktop code.
                        develop = str0[0] == '-';
                        break;
                    default:
                        ErMsg = "引数が未定義、または指定が不正です。値: " + str; return ECmd.Error;
                }
                // Continues after an option switch; index already points past any operand it
                // consumed.
                return ReadCommand(args, index, hotkey, out para);
            }
            ErMsg = null;
            return ECmd.None;
        }

        internal static bool DoCommand(CCommand hm) { return DoCommand(hm.Cmd, hm.Param); }

        /// <summary>
        /// A command whose busy flag is already set is not run again: its dialog is restored and
        /// activated and true is returned. Panel commands always run. Otherwise the flag is set
        /// under the lock, the body runs outside it, and the flag is cleared unless the body asks
        /// to keep it.
        /// </summary>
        internal static bool DoCommand(ECmd cmd, object para = null)
        {
            lock (oBusyLock)
            { 
                if (cmdBusy[(int)cmd] && cmd != ECmd.Panel)
                { switch (cmd)
                    { case ECmd.SelectColor: // 設定背景
                            NormalSize(nameDialog);
                            nameDialog.Activate(); break;
                        case ECmd.InputColor: // 設定背景
                            if (colorDialog != null) { IntPtr hDlg = colorDialog.Handle;
                                if (hDlg != IntPtr.Zero) NativeMethods.SetForegroundWindow(hDlg); }
                            break;
                        case ECmd.SelectImage: // 設定背景
                            imageDialog.Activate(); break;
                        case ECmd.KeyCode: NormalSize(FmKeyCode.This); FmKeyCode.This.Activate(); break;
                        case ECmd.ShowArgs: NormalSize(rtbDialogStay); rtbDialogStay.Activate(); break;
                        case ECmd.AutoStgs: NormalSize(AutoDt); AutoDt.Activate(); break;
                        case ECmd.HotkeyMouse: NormalSize(FmHotKeyMouse.This); FmHotKeyMouse.This.Activate(); break;
                    }
                    return true; }
                else cmdBusy[(int)cmd] = true;
            }
            bool ret = DoCommandBody(cmd, para, out bool keepBusy);
            if (!keepBusy) lock (oBusyLock) { cmdBusy[(int)cmd] = false; }
            return ret;
        }

        /// <summary>
        /// Runs one parsed command; para must be the parameter type ReadCommand built for it. In a
        /// one-shot run, failures set ErMsg and return false. In stay mode they appear in a message
        /// box headed by the command's name and return true, so the stay loop keeps running.
        /// </summary>
        private static bool DoCommandBody(ECmd cmd, object para, out bool keepBusy)
        {
            keepBusy = false;
            string msg = null;
            bool ret;
            Color? cl = null;
            string sOwner = Stay.CmdName[(int)cmd];
            string sTitle; CImage wall; CMoveIconParameter mip; int iIconSize; bool bIconBig;
            CFitIconParameter fip; CColorAdjust clAdjust;
            switch (cmd)
            {
                case ECmd.None: return true;
                case ECmd.Panel: keepBusy = true; return DesktopPanel.DoCommandPanel((CPanelParameter)para);
                case ECmd.InputColor: case ECmd.SelectColor: // 設定背景
                    // Color dialogs start from the current desktop color; a null result after
                    // success means the user cancelled and nothing changes.
                    cl = DesktopColor;
                    sTitle = "デスクトップ背景色";
                    if (cmd == ECmd.InputColor) ret = InputColor(DtPanel, ref cl, sTitle);
                    else ret = SelectColor(DtPanel, ref cl, sTitle, true);
                    if (!ret) return false;
                    if (cl == null) return true;
                    return SetSimpleColor((Color)cl, true, true);
                case ECmd.SelectImage: // 設定背景
                    // A null image means the selection was cancelled, which still counts as
                    // success.
                    wall = DesktopPanel.SelectImage(null, null, "デスクトップ背景画像", true);
                    if (wall == null) return true;
                    return SetWallPaperImage(wall);
                case ECmd.SwColorImage:
                    if (DtPanel != null) DtPanel.SwitchSimpleColorImage();
                    else TipA.Show(null, Stay.CmdName[(int)ECmd.SwColorImage],
                            "パネル未準備", ToolTipIcon.None, null);
                    return true;
                case ECmd.Icon: // アイコンの表示・非表示
                    var cp = (CIconParameter)para;
                    if (cp.SimpleColor) SetSimpleColor(DesktopColor, true, true);
                    return ShowHideIcon(cp.Icon) != DesktopIcon.EIcon.Error;
                case ECmd.MoveIcon:
                    if (DtPanel == null)
                    { msg = "パネルがないので -/+moveIcon を実行できません。";
                        if (stay == null) { ErMsg = msg; return false; }
                        MsgBoxA.MBox("ホットキー " + sOwner + "\r\n" + msg); return true; }
                    // The '+' variant moves by one unit instead of by the desktop icon size.
                    mip = (CMoveIconParameter)para; iIconSize = DtIcon.ImageSize(out bIconBig);
                    DtPanel.MoveDtIcon(mip.Direction, mip.One ? 1 : iIconSize, bIconBig);
                    return true;
                case ECmd.FitIcon: // 格子位置に採用、格子位置決定
                    if (DtPanel == null)
                    { msg = "パネルがないので -/+fitIcon を実行できません。";
                        if (stay == null) { ErMsg = msg; return false; }
                        MsgBoxA.MBox("ホットキー " + sOwner + "\r\n" + msg); return true; }
                    fip = (CFitIconParameter)para; DtPanel.FitGridDesktopIcon(fip.Position, fip.Left);
                    return true;
                case ECmd.SimpleColor:
                    // para may be a Color, a CColorAdjust or null. An adjustment applies to the
                    // current desktop color; for example, "-co +hue" adds 20 hue units to it
                    // before it is applied.
                    clAdjust = null; if (para != null) { if (para is Color?) cl = (Color?)para; else if (para is CColorAdjust) clAdjust = (CColorAdjust)para; }
                    Color clSimple = (Color)(cl == null ? DesktopColor : cl), clDts = clAdjust == null ? clSimple : CColorAdjust.AjustColor(clSimple, clAdjust);
                    return SetSimpleColor(clDts, true, true);
                case ECmd.KeyCode:
                    // fmKC aliases FmKeyCode.This by reference, so it reflects any later
                    // assignment to that field, including one made while an FmKeyCode is
                    // constructed.
                    ref var fmKC = ref FmKeyCode.This;
                    if (fmKC != null && fmKC.Visible) { fmKC.Activate(); return true; }
                    keepBusy = true;
                    if (fmKC == null) new FmKeyCode();
                    // Shown modal when neither stay mode nor the panel is running, so the call
                    // blocks rather than returning straight to Main's shutdown.
                    if (Program.stay == null && Program.DtPanel == null) fmKC.ShowDialog(true); else fmKC.Show(true);
                    return true;
                case ECmd.PlainDt:
                    CPlainDtParameter pd = (CPlainDtParameter)para;
                    return minAlls[pd.MethodIndex](pd);
                case ECmd.CreateDt:
                    var pcr = (CCreateDtParameter)para;
                    // Uses the shell fallback when the desktop manager is unavailable or the shell
                    // option was given; otherwise the manager creates the desktop and switches
                    // only when asked.
                    if (!CanVDManager || pcr.Shell) return Util.VertualDesktop.Create();
                    VDManagerInternal.CreateDesktopTh(pcr.Switch);
                    return true;
                case ECmd.RemoveDt: RemoveDesktop((CRemoveDtParameter)para); return true;
                // SwitchDepend runs as SwitchDt only when panel settings exist; otherwise it does
                // nothing and succeeds.
                case ECmd.SwitchDepend: if (DesktopPanel.oSave != null) goto case ECmd.SwitchDt; return true;
                case ECmd.SwitchDt:
                    var psw = (CSwitchDtParameter)para;
                    var ssw = psw.SwitchDt;
                    // True only for SwitchDepend while the panel is in settings mode, which
                    // switches settings sets instead of virtual desktops.
                    bool bStgs = IsSwitchDtStgs(cmd);
                    // Number is one-based; for Left, Right, First and Last it is 0, so i is -1 and
                    // the enum decides.
                    int i = psw.Number - 1;
                    // Loop mode wraps around. Example: 4 desktops, current 0, Left gives index 3;
                    // current 3, Right gives 0. A single desktop leaves nothing to do.
                    if (psw.Loop)
                    { int iCount = bStgs ? DesktopPanel.MyDtItem.Dts.Length : Program.DesktopCount;
                        if (iCount == 1) return true;
                        var iCurr = bStgs ? DesktopPanel.MyDtItem.CurrentIndex : Program.CurrentDesktopIndex;
                        i = ssw == VirtualDesktop.ESwitchDt.Left ? iCurr == 0 ?
                            iCount - 1 : iCurr - 1 : iCurr == iCount - 1 ? 0 : iCurr + 1;
                        ssw = VirtualDesktop.ESwitchDt.Number;
                    }
                    if (bStgs)
                        DtPanel.MyDtApplyDtStgsMode(ssw, i);
                    else
                    { if (OsVersion < 100)
                        { if (cmd == ECmd.SwitchDt) return true;
                            msg = "Windows 10 未満では仮想デスクトップは使用できません。";
                            if (stay == null) { ErMsg = msg; return false; }
                            MsgBoxA.MBox("ホットキー " + sOwner + "\r\n" + msg); return true; }
                        else if (!CanVDManager || psw.KeyInput) return Util.VertualDesktop.Switch(ssw == VirtualDesktop.ESwitchDt.Right);
                        VDManagerInternal.SwitchDesktopTh(ssw, i); }
                    return true;
                case ECmd.SwDtWinApp:
                    ret = CSwDtWinApp.SwDtWinApp((bool)para, true, out msg);
                    if (!ret) MsgBoxA.MBox("ホットキー " + sOwner + "\r\n" + msg);
                    return ret;
                case ECmd.PinApplication: case ECmd.PinWindow:
                    CPinParameter ppin = (CPinParameter)para;
                    ret = cmd == ECmd.PinApplication ? PinApplication(ppin.Mouse, ppin.Pin, out msg) :
                        PinWindow(ppin.Mouse, ppin.Pin, out msg);
                    if (!ret) {
                        if (stay == null) { ErMsg = msg; return false; }
                        MsgBoxA.MBox("ホットキー " + sOwner + "\r\n" + msg); return true; }
                    TipA.Show(null, sOwner, msg, ToolTipIcon.Info, null);
                    return true;
                case ECmd.TaskView: return Program.TaskView();
                case ECmd.Stay:
                    // A stay process that already holds the mutex, or a mutex error, stops here.
                    // If the user answers anything but No, the start is abandoned as success.
                    // Otherwise the stay form's message loop runs until the form closes, and the
                    // run succeeds when ErMsg is still null.
                    if (IsRunning(out mutexStay, "Stay reciever", out ErMsg))
                    {
                        if (ErMsg != null || !Program.showError) return false;
                        var str = "既に stay 指定で実行しています。起動を中止しますか？";
                        if (MsgBoxA.MBox(str, MsgBoxA.MBBtns.YesNo) != DialogResult.No) return true;
                    }
                    stay = new Stay { Text = "Stay reciever" };
                    Application.Run(stay);
                    return ErMsg == null;
                case ECmd.AutoStgs:
                    keepBusy = true;
                    AutoDesktop.Show(IntPtr.Zero);
                    return true;
                case ECmd.ShowArgs: keepBusy= true; return Program.ShowArgs();
                case ECmd.HotkeyMouse:
                    keepBusy = true;
                    FmHotKeyMouse fhm = FmHotKeyMouse.This;
                    if (fhm == null) fhm = new FmHotKeyMouse();
                    if (fhm.Visible) { if (fhm.WindowState == FormWindowState.Minimized)
                            fhm.WindowState = FormWindowState.Normal; fhm.Activate(); }
                    else fhm.Show();
                    return true;
                case ECmd.Help:
                    ret = ShowHelpB(para, null, out msg);
                    if (ret) return true;
                    else { if (stay == null) { ErMsg = msg; return false; }
                        MsgBoxA.MBox("ホットキー " + sOwner + "\r\n" + msg); }
                    return true;
                case ECmd.AboutThis:
                    ShowAbout(null);
                    return true;
                case ECmd.Error:
                    // Closes the running stay form and reports failure.
                    Stay.stay.Close(); return false;
                case ECmd.Exit:
                    // Without a stay form, the panel is told to exit through its own command path
                    // and the busy flag is kept; with one, closing the stay form ends its message
                    // loop.
                    if (Stay.stay == null) { keepBusy = true; DesktopPanel.Exit = true;
                        DesktopPanel.DoCommandPanel(null); }
                    else Stay.stay.Close(); return true;
                default:
                    if (develop) MsgBoxA.MBox($"DEV DoCommand(): Not implemented command: {cmd}");
                    return true;
            }
        }
        /// <summary>
        /// Restores only a minimized Form, so a later Activate shows it; other objects and null are
        /// ignored.
        /// </summary>
        internal static void NormalSize(object dialog)
        { if (!(dialog is Form form)) return;
            if (form.WindowState == FormWindowState.Minimized) form.WindowState = FormWindowState.Normal; }

        /// <summary>
        /// Parses everything after -stay into hotkey and mouse bindings added to Stay.oSave's
        /// lists. An optional "m:time,tolerance,corner,clickmove" sets mouse defaults; then each
        /// key or mouse spec starts a binding, and the tokens after it up to the next spec form its
        /// command. '+stay' also starts the panel. On any invalid or overlapping binding it returns
        /// false with ErMsg set.
        /// </summary>
        private static bool ReadArgsStay(string[] args, int start)
        {
            if (Stay.oSave == null) Stay.InitDataAndSettings();
            List<CHotKey> loh = Stay.oSave.loHotKey;
            List<CMouse> lom = Stay.oSave.loMouse;
            Stay.startDtPanel = args[start][0] == '+';
            int index = start + 1; string str0, str;
            if (args.Length > index) // 直後の引数読み込み 0=時間, 1=許容距離, 2=除外距離, 3=クリック時許容距離
            { str0 = args[index];
                // Example: "m:500,,3" sets MouseTime 500 and MouseCorner 3 and leaves tolerance
                // unchanged; fields that do not parse as integers are skipped silently.
                if (str0.StartsWith("m:"))
                {
                    ++index; var cs = str0.Substring(2).Split(',');
                    int count = cs.Length;
                    if (count > 4)
                    { ErMsg = "マウスのオプションは [時間],[許容距離],[除外距離],[クリック時許容距離] です。値: " + str0; return false; }
                    for (int i = 0; count > i && i < 4; i++)
                    { var sv = cs[i];
                        if (sv != "" && Int32.TryParse(sv, System.Globalization.NumberStyles.AllowLeadingWhite |
                            System.Globalization.NumberStyles.AllowTrailingWhite |
                            System.Globalization.NumberStyles.AllowLeadingSign |
                            System.Globalization.NumberStyles.AllowThousands, null, out int val))
                        {
                            // The time must be positive; the three distances may be zero but not
                            // negative.
                            if (i == 0 && val <= 0 || val < 0)
                            {
                                string s = null;
                                switch (i)
                                {
                                    case 0: s = "時間が 0 以下です。"; break;
                                    case 1: s = "許容距離が負の値です。"; break;
                                    case 2: s = "除外距離が負の値です。"; break;
                                    case 3: s = "クリック時許容距離が負の値です。"; break;
                                }
                                ErMsg = s + " 値: " + str0;
                                return false;
                            }
                            switch (i)
                            {
                                case 0: Stay.oSave.MouseTime = val; break;
                                case 1: Stay.oSave.MouseTolerance = val; break;
                                case 2: Stay.oSave.MouseCorner = val; break;
                                case 3: Stay.oSave.MouseClickMove = val; break;
                            }
                        }
                    }
                }
            }
            var lstr = new List<string>();
            CCommand hk = null, hk0 = null; object op; string sk0 = null;
            var dd = DateTime.Now;
            // When a token parses as a spec, or the list ends, the binding collected so far is
            // finished by running ReadCommand over its tokens. Example: "cs+f1 -plain m+tl -sw ri"
            // binds Ctrl+Shift+F1 to -plain and the top-left mouse corner to switching right.
            while (true)
            {
                str0 = args.Length > index ? args[index] : null;
                str = NormalizeString(str0);
                ++index;
                // A token starting with "//" is treated as the end of the list, so it and
                // everything after it are ignored.
                if (str != null && str.StartsWith("//")) str = null;
                if (str == null || ReadArgKeyMouse(str, out hk, out var err))
                {
                    if (hk0 != null) // 時系列で意味があるので並び替え抑制
                    {
                        // The hotkey flag is true only for keyboard bindings, so hotkey-only
                        // restrictions do not apply to mouse bindings.
                        ECmd ecmd = ReadCommand(lstr.ToArray(), 0, hk0 is CHotKey, out op);
                        // A binding whose command is itself -stay is rejected like a parse error.
                        if (ecmd == ECmd.Error || ecmd == ECmd.Stay)
                        {
                            if (ErMsg == null) ErMsg = hk0 == null ?
                                    args[index - 1] + " に続いて mod+key または m+pos を指定してください。" :
                                    sk0 + " の実行内容が正しくありません。値: " + (lstr.Count == 0 ? null : string.Join(" ", lstr.ToArray()));
                            return false;
                        }
                        hk0.Cmd = ecmd;
                        hk0.Param = op;
                        hk0.On = true;
                        hk0.Save = false;
                        // Entry stamps rise by one millisecond per binding, so the command-line
                        // order can be recovered from the times.
                        hk0.Entry = dd; dd = dd.AddMilliseconds(1);
                        if (hk0 is CHotKey chk) loh.Add(chk);
                        else if (hk0 is CMouse cmk) lom.Add(cmk);
                        lstr.Clear();
                    }
                    if (str == null) break;
                    hk0 = hk; sk0 = str0;
                }
                // 最初の語は mod+key または m+pos
                else if (hk0 == null) { ErMsg = err; return false; }
                else lstr.Add(str);
            }

            // Only enabled bindings are compared: hotkeys clash on equal modifiers and key, mouse
            // bindings on equal message and data with overlapping rectangles.
            int cnt = loh.Count;
            for (int i = 0; i < cnt; i++)
            {
                var h0 = loh[i]; if (!h0.On) continue;
                for (int j = i + 1; j < cnt; j++)
                {
                    var h1 = loh[j]; if (!h1.On) continue; // オフのは除外
                    if (h0.ModKey == h1.ModKey && h0.Key == h1.Key)
                    { ErMsg = "ホットキーの指定でキーが重複しています。値: " + HotkeyString(h0);
                        return false; }
                }
            }
            cnt = lom.Count;
            for (int i = 0; i < cnt; i++)
            {
                var m0 = lom[i]; if (!m0.On) continue;
                // Records whether any enabled mouse binding reacts to plain movement.
                Stay.mouseMove |= m0.WM == MouseHook.WM.WM_MOUSEMOVE;
                for (int j = i + 1; j < cnt; j++)
                {
                    var m1 = lom[j]; if (!m1.On) continue;
                    if (m0.WM == m1.WM && m0.Data == m1.Data)
                    {
                        var r = Rectangle.Intersect(m0.Bounds, m1.Bounds);
                        if (!r.IsEmpty)
                        { ErMsg = "マウス位置が重複しています。値: " + m0.Arg + " と " + m1.Arg;
                            if (develop) ErMsg = ErMsg + "\r\n" + m0.Bounds.ToString() + ", " +
                                    m1.Bounds.ToString() + " Intersect " + r.ToString();
                        return false; }
                    }
                }
            }
            ErMsg = null;
            return true;
        }

        /// <summary>
        /// Parses "mods+key" into a CHotKey, or "m+position[,button|mode[,up|down|time]]" into a
        /// CMouse whose trigger rectangle is computed from the screen under the cursor. On success
        /// error is null; on failure it holds the reason.
        /// </summary>
        internal static bool ReadArgKeyMouse(string str0, out CCommand keym, out string error)
        {
            string si = NormalizeString(str0); keym = null; error = null;
            string[] ss = si.Split('+'); // 修飾キーとキーは 1 つ
            // Exactly one '+' is allowed, splitting prefix and key or position.
            error = "ホットキー、または、マウス指定が不正です。値：" + str0; if (ss.Length != 2) return false;
            if (ss[0] == "m")
            {
                var pp = ss[1].Split(',');
                var p0 = pp[0]; int divColRow = 1; int divAreaNum = 1;
                int iPos = p0.Length;
                // Two trailing digits split an edge into bands: "left32" means 3 bands, band 2.
                // The band count must be 1 to 9 and the band must not exceed it.
                if (iPos > 2 && int.TryParse(p0.Substring(iPos - 2), out int dig))
                {
                    divColRow = dig / 10; divAreaNum = dig % 10;
                    error = string.Format("マウス位置の分割数、または、分割位置が不正です。値： {0}, {1}", divColRow, divAreaNum);
                    if (divColRow < 1 || divColRow > 9 || divAreaNum < 1 || divAreaNum > divColRow) return false;
                    p0 = p0.Substring(0, iPos - 2);
                }
                var wm = MouseHook.WM.WM_MOUSEMOVE; int time = -1, data = 0; bool once = true, iso = true;
                iPos = pp.Length;
                if (iPos > 2)
                {
                    // Third field: "up" (the default) or "down" for buttons, or a non-negative
                    // delay in milliseconds.
                    switch (pp[2])
                    {
                        case "up": case "u": iso = true; break;
                        case "down": case "d": iso = false; break;
                        default: error = "マウス・ボタンの指定が不正です。値: " + str0;
                            if (!int.TryParse(pp[2], out time)) return false;
                            error = "動作までの時間の指定が不正です。値：" + str0;
                            if (time < 0) return false;
                            break;
                    }
                }
                if (iPos > 1)
                {
                    // Second field: a button, or a repeat mode where forms starting with 'o' mean
                    // once and the 'c' forms mean continuous.
                    switch (pp[1])
                    {
                        case "left": case "l": wm = iso ? MouseHook.WM.WM_LBUTTONUP : MouseHook.WM.WM_LBUTTONDOWN; break;
                        case "right": case "r": wm = iso ? MouseHook.WM.WM_RBUTTONUP : MouseHook.WM.WM_RBUTTONDOWN; break;
                        case "middle": case "m": wm = iso ? MouseHook.WM.WM_MBUTTONUP : MouseHook.WM.WM_MBUTTONDOWN; break;
                        case "x1": case "1": wm = iso ? MouseHook.WM.WM_XBUTTONUP : MouseHook.WM.WM_XBUTTONDOWN; data = 1; break;
                        case "x2": case "2": wm = iso ? MouseHook.WM.WM_XBUTTONUP : MouseHook.WM.WM_XBUTTONDOWN; data = 2; break;
                        case "once": case "cont": case "one": case "continuously": case "continuous": case "c": case "o":
                            once = pp[1][0] == 'o'; break;
                        default: error = "マウスボタンの指定が不正です。値: " + str0; return false;
                    }
                }
                // Sizes come from the screen that contains the cursor at parse time.
                Rectangle rect = Screen.FromPoint(Cursor.Position).Bounds;
                int corner = Stay.oSave.MouseCorner; int disp = Stay.oSave.MouseOver;
                // Button bindings reach MouseClickMove pixels inside the edge; movement bindings
                // lie only beyond it, MouseOver pixels wide.
                int shift = wm == MouseHook.WM.WM_MOUSEMOVE ? 0 : Stay.oSave.MouseClickMove;
                int wh = rect.Width; int ht = rect.Height; 
                int x = 0, y = 0, w = 0, h = 0;
                switch (p0)
                {
                    // Example for "left32" on a 1080-pixel-high screen: band height 360, y = 360,
                    // h = 359. Band 1 starts at corner and is corner pixels shorter, and the last
                    // band also loses corner pixels, so side bands stay clear of the corner zones.
                    case "left": case "l": x = -disp; y = ht / divColRow * (divAreaNum - 1) + (divAreaNum == 1 ? corner : 0);
                        w = disp + shift; h = ht / divColRow - 1 - (divAreaNum == 1 ? corner : 0) -
                        (divAreaNum == divColRow ? corner : 0); break;
                    case "right": case "r": x = wh - shift; y = ht / divColRow * (divAreaNum - 1) + (divAreaNum == 1 ? corner : 0);
                        w = disp + shift; h = ht / divColRow - 1 - (divAreaNum == 1 ? corner : 0) -
                        (divAreaNum == divColRow ? corner : 0); break;
                    case "top": case "t": x = wh / divColRow * (divAreaNum - 1) + (divAreaNum == 1 ? corner : 0); y = -disp;
                        w = wh / divColRow - 1 - (divAreaNum == 1 ? corner : 0) - (divAreaNum == divColRow ? corner : 0);
                        h = disp + shift; break;
                    case "bottom": case "b": x = wh / divColRow * (divAreaNum - 1) + (divAreaNum == 1 ? corner : 0);
                        y = ht - shift; w = wh / divColRow - 1 - (divAreaNum == 1 ? corner : 0) -
                        (divAreaNum == divColRow ? corner : 0); h = disp + shift; break;
                    // Corner zones are squares of disp + 2 * corner, starting disp + corner + 1
                    // pixels beyond the screen corner and reaching about corner pixels inward.
                    case "lefttop": case "topleft": case "lt": case "tl":
                        x = -disp - corner - 1; y = -disp - corner - 1;
                        w = disp + corner * 2; h = disp + corner * 2; break;
                    case "lb": case "bl": case "leftbottom": case "bottomleft":
                        x = -disp - corner - 1; y = ht - corner + 1; w = disp + corner * 2; h = disp + corner * 2; break;
                    case "tr": case "rt": case "righttop": case "topright":
                        x = wh - corner + 1; y = -disp - corner - 1; w = disp + corner * 2; h = disp + corner * 2; break;
                    case "br": case "rb": case "rightbottom": case "bottomright":
                        x = wh - corner + 1; y = ht - corner + 1; w = disp + corner * 2; h = disp + corner * 2; break;
                    default: error = "マウス位置指定で位置が不正です。値: " + str0; return false;
                }
                error = "マウス指定に誤りがあります。";
                // A delay is allowed only for movement bindings.
                if (wm != MouseHook.WM.WM_MOUSEMOVE && time != -1) return false;
                // Button bindings act at once (time 0); movement uses the given delay or the
                // default MouseTime.
                time = wm != MouseHook.WM.WM_MOUSEMOVE ? 0 : time == -1 ? Stay.oSave.MouseTime : time;
                keym = new CMouse { Arg = si, Bounds = new Rectangle(x, y, w, h), WM = wm, Data = data, Once = once,
                    Time = time, MovedNotPos = false };
            }
            else
            { int ii; ModKeys nMK = ModKeys.None; Keys key = Keys.None; string s1 = ss[0];
                for (ii = 0; ii < s1.Length; ii++)
                {
                    switch (s1[ii])
                    {
                        case 'c': nMK = nMK | ModKeys.Control; break;
                        case 's': nMK = nMK | ModKeys.Shift; break;
                        case 'a': nMK = nMK | ModKeys.Alt; break;
                        case 'w': nMK = nMK | ModKeys.Win; break;
                        default: error = "ホットキーの指定で修飾キーが正しくありません。値: " + str0; return false;
                    }
                }
                // A hotkey needs at least one modifier.
                if (nMK == 0) return false;
                try { key = (Keys)Enum.Parse(typeof(Keys), ss[1], true); }
                catch {  error = "ホットキーの指定で修飾キーに続くキーコードが正しくありません。値: " + str0; return false; }
                // Rejects names that carry modifier bits, such as "control", which parse as Keys
                // values but are not plain key codes.
                if ((key & Keys.KeyCode) != key) return false; // キーコードに該当しない無効な値
                keym = new CHotKey() { ModKey = nMK, Key = key };
            }
            error = null; return true;
        }

        /// <summary>
        /// Sets a solid desktop color. Unless only is set, permanent saves it in the Colors
        /// registry key, and the wallpaper is set to an empty path so the color shows. The live
        /// system color is always changed with SetSysColors. only changes just that live color,
        /// leaving registry and wallpaper untouched.
        /// </summary>
        internal static bool SetSimpleColor(Color color, bool permanent, bool send, bool only = false)
        {
            if (!only)
            {
                if (permanent)
                {
                    Microsoft.Win32.RegistryKey keyColors = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Control Panel\\Colors", true);
                    if (keyColors == null)
                    { ErMsg = "SetSimpleColor(): Registry key \"Colors\" を取得できません。"; return false; }
                    // Stored as "R G B", for example "0 120 215".
                    try { keyColors.SetValue("Background", color.R + " " + color.G + " " + color.B); }
                    catch { ErMsg = "SetSimpleColor(): Registry \"Background\" に値を設定できません。"; return false; }
                    finally { keyColors.Close(); }
                }
                int flags = 0;
                if (permanent) flags = SPIF_UPDATEINIFILE;
                if (send) flags |= SPIF_SENDWININICHANGE;
                if (!NativeMethods.SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, "", flags))
                { ErMsg = "SetSimpleColor(): SystemParametersInfo(SPI_SETDESKWALLPAPER) 失敗。" + Win32ErrorMsg; return false; }
            }
            int[] elements = new int[] { COLOR_DESKTOP };
            int[] colors = new int[] { ColorTranslator.ToWin32(color) };
            if (!NativeMethods.SetSysColors(elements.Length, elements, colors))
            { ErMsg = "SetSimpleColor(): SetSysColors() 失敗。" + Win32ErrorMsg; return false; }
            ErMsg = null;
            return true;
        }

        /// <summary>
        /// A missing operand means toggle; an unknown one sets ErMsg and returns Error.
        /// </summary>
        private static DesktopIcon.EIcon ReadArgIcon(string control)
        {
            switch (NormalizeString(control))
            {
                case "show": case "s": return DesktopIcon.EIcon.Show;
                case "hide": case "h": return DesktopIcon.EIcon.Hide;
                case "toggle": case "t": case null: return DesktopIcon.EIcon.Toggle;
                default:
                    ErMsg = "アイコン指定が不正です。値: " + control;
                    return DesktopIcon.EIcon.Error;
            }
        }

        /// <summary>
        /// Chooses the dialog: color input by default, a color-name list for "name", an image
        /// picker for "image".
        /// </summary>
        private static ECmd ReadInputViewDialog(string para)
        {
            switch (NormalizeString(para))
            {
                case null: case "": case "color": case "co": case "c": return ECmd.InputColor;
                case "name": case "na": case "n": return ECmd.SelectColor;
                case "image": case "im": case "i": return ECmd.SelectImage;
                default:
                    ErMsg = "色入力ダイアログ指定が不正です。値: " + para;
                    return ECmd.Error;
            }
        }

        /// <summary>
        /// Reuses one color dialog. The InputColor busy flag is set during the modal call, so a
        /// repeated request only focuses the dialog. OK returns the chosen color, Cancel returns
        /// true with color null, and callers treat null as no change.
        /// </summary>
        internal static bool InputColor(IWin32Window owner, ref Color? color, string title)
        {
            if (colorDialog == null)
            { colorDialog = NewColorDialog(); colorDialog.Icon = IconApp; }
            colorDialog.Title = title;
            if (color.HasValue) colorDialog.Color = color.Value;
            bool ret;
            try
            {
                lock (oBusyLock) { cmdBusy[(int)ECmd.InputColor] = true; }
                DialogResult dr = colorDialog.ShowDialog(owner);
                colorDialog.bLocation = true;
                switch (dr)
                {
                    case DialogResult.OK: color = colorDialog.Color; ret = true; break;
                    case DialogResult.Cancel: color = null; ret = true; break;
                    default: ErMsg = "色入力ダイアログのエラーです。"; ret = false; break;
                }
            }
            catch (Exception e) { ErMsg = "色入力ダイアログのエラーです。" + e.Message; ret = false; }
            finally { lock (oBusyLock) { cmdBusy[(int)ECmd.InputColor] = false; } }
            return ret;
        }

        /// <summary>
        /// Rebuilds the name dialog when it is missing or disposed, otherwise refreshes its system
        /// colors. The busy and result rules match InputColor.
        /// </summary>
        internal static bool SelectColor(IWin32Window owner, ref Color? color, string title, bool direct)
        {
            if (nameDialog == null || nameDialog.IsDisposed)
            { NewNameDialog(); nameDialog.Icon = IconApp; }
            else nameDialog.UpdateSystemColors();
            nameDialog.colorSelect = color;
            nameDialog.Text = title;
            nameDialog.directEnable = direct;
            bool ret;
            try
            {
                lock (oBusyLock) { cmdBusy[(int)ECmd.SelectColor] = true; }
                switch (nameDialog.ShowDialog(owner))
                {
                    case DialogResult.OK: color = nameDialog.colorSelect; ret = true; break;
                    case DialogResult.Cancel: color = null; ret = true; break;
                    default: ErMsg = "色選択ダイアログのエラーです。"; ret = false; break;
                }
            }
            catch (Exception e) { ErMsg = "色選択ダイアログのエラーです。" + e.Message; ret = false; }
            finally { lock (oBusyLock) { cmdBusy[(int)ECmd.SelectColor] = false; } }
            return ret;
        }

        /// <summary>
        /// Applies an existing image file as wallpaper. The style and tile values are written to
        /// the registry first; a registry write failure is reported only in develop mode and the
        /// wallpaper call still runs. Returns the SystemParametersInfo result.
        /// </summary>
        internal static bool SetWallPaperImage(CImage oWall, int flags = SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE)
        {
            if ( oWall == null || oWall.File == null || !File.Exists(oWall.File))
            {
                if (develop)
                    MsgBoxA.MBox("SetWallPaperImage(): oWall " + (oWall == null ? "null" :
                        "oWall.File " + oWall.File + ", Exist " + File.Exists(oWall.File)));
                return false;
            }
            // Version 10 and later, and 6.0 and earlier, use the Control Panel\Desktop key; other
            // versions use an older per-user desktop key.
            var win10 = OsVersion >= 100 || OsVersion <= 60;
            var strCurrUser = win10 ? "Control Panel\\Desktop" : "Software\\Microsoft\\Internet Explorer\\Desktop\\General";
            string strRegKey = win10 ? "WallPaper" : "WallpaperSource";
            Microsoft.Win32.RegistryKey keyCurrentUser = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strCurrUser, true);
            if (keyCurrentUser == null) return false;
            try
            {
                strRegKey = "WallpaperStyle"; keyCurrentUser.SetValue(strRegKey, oWall.Style.ToString());
                strRegKey = "TileWallpaper"; keyCurrentUser.SetValue(strRegKey, oWall.Tile.ToString());
            }
            catch (Exception e) { if (Program.develop) MsgBoxA.MBox("SetWallPaperImage(): Reg.SetValue(" + strRegKey + ") failed. " + e.Message); }
            finally { keyCurrentUser.Close(); }
            bool success = NativeMethods.SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, 
                oWall.File, flags);
            if (!success && develop) MsgBoxA.MBox("SetWallPaperImage(): SPI_SETDESKWALLPAPER failed. " + Win32ErrorMsg);
            return success;
        }

        /// <summary>
        /// Searches known colors in two passes, non-system colors first and then system colors,
        /// always skipping Desktop, and returns the first name whose ARGB matches. exceptSys stops
        /// after the first pass. Example: opaque pure red gives "Red".
        /// </summary>
        internal static string ColorName(int argb, bool exceptSys = false)
        {
            string s = null;
            for (int j = 0; j < 2; j++)
            {
                foreach (KnownColor c in Enum.GetValues(typeof(KnownColor)))
                {
                    if (c == KnownColor.Desktop) continue;
                    Color col = Color.FromKnownColor(c);
                    if ((j == 0) ^ (!col.IsSystemColor)) continue;
                    if (col.ToArgb() == argb)
                    { s = c.ToString(); break; }
                }
                if (exceptSys || s != null) break;
            }
            return s;
        }

        /// <summary>
        /// Maps palette index 0 to 23 to the letters A to X; any other index gives "?".
        /// </summary>
        internal static string PaletteName(int n)
        {
            string s = n >= 0 && n < "ABCDEFGHIJKLMNOPQRSTUVWX".Length ?
                "ABCDEFGHIJKLMNOPQRSTUVWX"[n].ToString() : "?";
            return s;
        }

        /// <summary>
        /// Returns the palette letter for an exact ARGB match, or null.
        /// </summary>
        internal static string PaletteNameArgb(int argb)
        {
            string s = null;
            for (int i = 0; i < paletteW10.Length; i++)
                if (paletteW10[i] == argb) { s = PaletteName(i); break; }
            return s;
        }

        /// <summary>
        /// Modifiers are written in the order W, S, C, A; Control+Shift with F1 gives "SC+F1", and
        /// with no modifier only the key name.
        /// </summary>
        internal static string HotkeyString(CHotKey hk)
        {
            string s = null;
            ModKeys mk = hk.ModKey;
            if (mk.HasFlag(ModKeys.Win)) s += "W";
            if (mk.HasFlag(ModKeys.Shift)) s += "S";
            if (mk.HasFlag(ModKeys.Control)) s += "C";
            if (mk.HasFlag(ModKeys.Alt)) s += "A";
            return s == null ? string.Format("{0}", hk.Key) : string.Format("{0}+{1}", s, hk.Key);
        }

        /// <summary>
        /// Loads the main settings unless a reset was already chosen, then fills defaults for
        /// missing parts and pushes values into fonts, buttons, tooltip parameters and auto-desktop
        /// settings. A load error throws.
        /// </summary>
        internal static void InitDataAndSettings()
        {
            CreateDirectoryIf(MyDataDir);
            if (InitStgsOrCancel != DialogResult.Yes)
            {
                oSave = (CSave)CDataAndSettings.Load(MyDataDir, xmlName, typeof(CSave), out SerializeBinary, out string error);
                if (error != null) throw new Exception(error);
                // A version mismatch asks the user: No keeps the loaded data, Yes discards it, and
                // any other answer sets Cancel and returns without settings.
                if (oSave != null && oSave.Version != "8.11.0.0")
                {
                    DialogResult dr = VersionDiffDialog(xmlName, oSave.Version, "8.11.0.0");
                    InitStgsOrCancel = dr;
                    switch (dr)
                    {
                        case DialogResult.No: break;
                        case DialogResult.Yes: oSave = null; break;
                        default: InitStgsOrCancel = DialogResult.Cancel; return;
                    }
                }
            }
            if (oSave == null) oSave = new CSave();
            oSave.Version = "8.11.0.0";
            bool hasFont = oSave.DefaultFont != null;
            bool hasSize = oSave.DefaultFontSize > 0f;
            // A custom default font is built only when the name, size or style differs from the
            // system menu font.
            if (hasFont || hasSize || oSave.DefaultFontStyle != FontDefaultDefault.Style)
            {
                FontDefault = new Font(hasFont ? oSave.DefaultFont : FontDefault.Name,
                    hasSize ? oSave.DefaultFontSize : FontDefault.SizeInPoints, oSave.DefaultFontStyle);
                loDispose.Add(FontDefault);
            }
            IconFont = GetFont(oSave.IconFont, oSave.IconFontSize, oSave.IconFontStyle);
            if (oSave.DtViewImage == null) oSave.DtViewImage = new List<CViewImage>();
            ButtonA.Initialize(oSave.BrightLevel, oSave.BtColorEnter, oSave.BtColorFocused);
            if (oSave.Tooltip == null) oSave.Tooltip = new CSaveTooltip() { Enabled = true, EnabledMenu = true };
            if (oSave.Tooltip.Param == null)
                oSave.Tooltip.Param = new TooltipA.CParameter() { bNotHideDuration = true, bNotHideMouseIn = true,
                    bShowAlways = true, bWorkingArea = true, dMaxSizeRatio = 1d, iHideDelay = 500, iHideOpaTime = 300,
                    iLocInterval = 100, iOpacityInterval = 50, iShowDelay = 500, iShowDuration = 5000, iShowOpaTime = 200 };
            if (oSave.AutoDtStgs == null) oSave.AutoDtStgs = new CAutoDtStgs() { Enabled = CanVDManager };
            AutoDesktop.Stgs = oSave.AutoDtStgs;
            List<CAutoItem> lsAuto = AutoDesktop.Stgs.LsAuto;
            if (lsAuto != null)
            {
                foreach (CAutoItem item in lsAuto)
                {
                    // A stored color-number array must have eight entries; otherwise the item
                    // falls back to single-color matching.
                    if (item.MatchColorNumA != null && item.MatchColorNumA.Length != 8)
                    { item.MatchImage = EMatchImage.ColorSingle; item.MatchColorNumA = null; }
                    // Items whose run command cannot be prepared are switched off instead of
                    // failing later.
                    if (item.IsOn && item.RunCmd && !AutoDesktop.CheckAndPrepareRunCmd(item, out string errRun))
                        item.IsOn = false;
                }
                // Detection entries are cleared when the settings were last saved before the
                // current boot; a never-saved date is excluded.
                if (oSave.Date != DateTime.MinValue && DateBoot > oSave.Date && AutoDesktop.Stgs.LsDetect != null)
                    AutoDesktop.Stgs.LsDetect.Clear();
            }
        }

        static void GetMyPathName()
        {
            myPath = Application.ExecutablePath;
            myDirectory = Path.GetDirectoryName(myPath);
            myNameWe = Path.GetFileName(myPath);
            myName = Path.GetFileNameWithoutExtension(myNameWe);
            // Data lives in the roaming application-data folder, in a subfolder named after the
            // executable without its extension.
            MyDataDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), myName);
        }

        /// <summary>
        /// Lowercases the text, maps full-width letters, digits and symbols and the kanji numerals
        /// to ASCII, then trims. Example: "－ＰＡＮＥＬ" becomes "-panel" and "一" becomes "1". Null and
        /// empty are returned unchanged.
        /// </summary>
        internal static string NormalizeString(string str)
        {
            if (string.IsNullOrEmpty(str)) return str;
            string sLowerZenHan = str.ToLower(), sReturn = "";
            for (int i = 0; i < sLowerZenHan.Length; i++)
            {
                char c = sLowerZenHan[i];
                // 全角英数記号、漢数字を半角に
                int i0 = "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ＋－ー―‐０１２３４５６７８９零一二三四五六七八九．、，／\u3000；：！＃＄％＆＝～｜＊＠（）＜＞".IndexOf(c);
                if (i0 >= 0) c = "abcdefghijklmnopqrstuvwxyz+----01234567890123456789.,,/ ;:!#$%&=~|*@()<>"[i0];
                sReturn = sReturn + c;
            }
            return sReturn.Trim();
        }

        /// <summary>
        /// Tries, in order: empty (reapply the current color), a palette letter a to x, a relative
        /// "+" or "-" adjustment, "0x" hexadecimal, three numbers separated by commas or spaces,
        /// and finally a known color name.
        /// </summary>
        private static ECmd ReadArgColor(string str, out object para)
        {
            para = null;
            if (string.IsNullOrEmpty(str)) return ECmd.SimpleColor;
            if (str.Length == 1)
            {
                int i = "abcdefghijklmnopqrstuvwx".IndexOf(str[0]); // a から x がパレット色
                if (i >= 0) { para = Color.FromArgb(paletteW10[i]); return ECmd.SimpleColor; }
            }
            if (str.Length >= 3)
            {
                var c = str[0];
                // Example: "-lum,10" gives Luminance -10, and "+hue" with no amount gives Hue +20.
                // The first letter after the sign picks hue, saturation or luminance.
                if (c == '+' || c == '-') { // +hue, -sat などの指定で現在色との相対色
                    var strs = str.Substring(1).Split(',');
                    if (strs.Length > 2) return ECmd.Error;
                    switch (strs[0])
                    {
                        case "hue": case "sat": case "lum": case "saturation": case "luminance":
                        case "hu": case "sa": case "lu":
                            float ang = 20f;
                            if (strs.Length == 2 && !string.IsNullOrEmpty(strs[1]) && !float.TryParse(strs[1], out ang)) return ECmd.Error;
                            if (c == '-') ang = -ang;
                            switch (str[1])
                            {
                                case 'h': para = new CColorAdjust() { Hue = ang }; break;
                                case 's': para = new CColorAdjust() { Saturation = ang }; break;
                                case 'l': para = new CColorAdjust() { Luminance = ang }; break;
                            }
                            return ECmd.SimpleColor;
                    }
                }
            }
            if (str.StartsWith("0x") && Int32.TryParse(str.Substring(2), System.Globalization.NumberStyles.HexNumber,
                System.Globalization.NumberFormatInfo.InvariantInfo, out int ival))
            { para = Color.FromArgb(ival | cnAlpha); return ECmd.SimpleColor; }
            char[] delimiters = new char[] { ',', ' ' };
            // "0,128,255" or "0 128 255" gives an RGB color; a parse or range failure falls
            // through to the known-name test.
            if (str.IndexOfAny(delimiters) > 0) { try { para = ReadColorRGB(str, delimiters); return ECmd.SimpleColor; } catch { } }
            KnownColor kc = KnownColor.White;
            // The enum converter matches names regardless of case, so lowercased input such as
            // "red" still works.
            if (!bCnvFromStr(str, ref kc)) return ECmd.Error;
            para = Color.FromKnownColor(kc);
            return ECmd.SimpleColor;
        }

        private static Color ReadColorRGB(string str, char delimiter) { return ReadColorRGB(str, new char[] { delimiter }); }
        /// <summary>
        /// Uses the first three fields and ignores the rest; fewer fields, non-numbers or values
        /// outside 0 to 255 throw, and the caller catches this.
        /// </summary>
        private static Color ReadColorRGB(string str, char[] delimiter)
        {
            var strs = str.Split(delimiter); var ints = new int[3];
            for (int i = 0; i < 3; i++) ints[i] = Int32.Parse(strs[i]);
            return Color.FromArgb(ints[0], ints[1], ints[2]);
        }

        /// <summary>
        /// Converts text with the type's TypeConverter; null, empty or a converter exception gives
        /// false and leaves tValue unchanged.
        /// </summary>
        private static bool bCnvFromStr<Type>(string sValue, ref Type tValue)
        {
            if (sValue == null || sValue == "" ) return false;
            var tc = TypeDescriptor.GetConverter(typeof(Type));
            try { tValue = (Type)tc.ConvertFromString(sValue); }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// The argument after -plain is always taken as "method,switch,time,timeout". Method must
        /// be 0, 1 or 2 and is checked against the OS and hotkey use; switches other than toggle
        /// need method 1. Example: "1,min,20,5000" minimizes through the shell, polling every 20 ms
        /// for up to 5000 ms. '+plain' also changes icons.
        /// </summary>
        private static bool ReadArgsPlain(string[] args, int start, bool hotkey, out object para)
        {
            para = null;
            string str0 = args[start];
            string str = NormalizeString(str0);
            int index = start + 1; int i = args.Length;
            var minAll = EMinimizeAll.Toggle;
            bool bIcon = str[0] == '+';
            bool old;
            int method = DefaultPlainMethodIndex(out old);
            int time = -1, outtime = -1;
            if (i > index)
            {
                var str1 = args[index++]; str += (" " + str1);
                string[] strs = str1.Split(',');
                int cnt = strs.Length;
                if (cnt > 0) // メソッド指定ありのオプション指定
                {
                    string s0 = strs[0];
                    switch (s0)
                    {
                        case "0":
                            method = 0; break;
                        case "1":
                            method = 1; break;
                        case "2":
                            method = 2; break;
                        default: ErMsg = "method の指定が不正です。値: " + s0; return false;
                    }
                    if (method == 0 & old) { ErMsg = "method 0 :::shell{ID} は XP, Vista では指定できません。値: " + s0; return false; }
                    if (method == 2 & hotkey) { ErMsg = "ホットキーでは method 2 SendInput は指定できません。値: " + s0; return false; }
                    if (cnt > 1) // メソッド指定、ミニマム方法指定のオプション指定
                    {
                        switch (strs[1])
                        {
                            case "minimizeall": case "minimize": case "min": case "mi": case "m":
                                minAll = EMinimizeAll.Minimize; break;
                            case "unm": case "un": case "unminimizeall": case "unminimize": case "unmin": case "u":
                                minAll = EMinimizeAll.UnMinimize; break;
                            case "tog": case "to": case "toggleall": case "toggle": case "t":
                            case "": minAll = EMinimizeAll.Toggle; break;
                            default:
                                ErMsg = "switch の指定が不正です。値: " + strs[1]; return false;
                        }
                        if (minAll != EMinimizeAll.Toggle && method != 1) { ErMsg = "method または switch の指定が不正です。toggle 以外を指定できるのは method 1 だけです。値: " + str1; return false; }
                        if (cnt > 2)
                        {
                            if (!Int32.TryParse(strs[2], out time) || time < 0) { ErMsg = "time の指定が不正です。値: " + strs[2]; return false; }
                        }
                    }
                    if (cnt > 3)
                    {
                        if (!Int32.TryParse(strs[3], out outtime) || outtime < 0)
                        { ErMsg = "timeout の指定が不正です。値: " + strs[3]; return false; }
                    }
                }
            }
            para = new CPlainDtParameter()
            {
                MinAll = minAll, Icon = bIcon, MethodIndex = method, Interval = time, Timeout = outtime
            };
            return minAll != EMinimizeAll.None;
        }

        /// <summary>
        /// Starts a shell command through Process.Start. On failure it sets ErMsg and returns
        /// false; in develop mode it shows the message, clears it and returns true instead.
        /// </summary>
        internal static bool ShellExecute(string command)
        {
            System.Diagnostics.Process p = null;
            try
            {
                p = System.Diagnostics.Process.Start(command);
            }
            catch (System.Exception e)
            {
                ErMsg = "shell command(" + command + ") を実行できません。" + e.Message;
                if (!Program.develop) return false;
                MsgBoxA.MBox(ErMsg);
                ErMsg = null;
                return true;
            }
            if (p != null) p.Dispose();
            return true;
        }

        /// <summary>
        /// Frees resources before exit: desktop icon objects, dialogs and forms, the
        /// reverse-ordered dispose list, cached bitmaps, the tooltip, icon handles, helper
        /// processes, COM objects and the mutexes.
        /// </summary>
        private static void ReleaseResorce()
        { void DisposeIcon(Icon icon, IntPtr handle) {
                if (icon == null) return; icon.Dispose();
                if (!NativeMethods.DestroyIcon(handle) && develop)
                { int i = Marshal.GetLastWin32Error();
                        MsgBoxA.MBox(string.Format("ReleaseResorce(): DestroyIcon() failed. Code {0}\r\n{1}",
                            i, Util.sWin32Error(i))); }
            }
            if (DtIcon != null) { DtIcon.Dispose();
                if (DtPanel != null) { DtPanel.EndAvertAnimation();
                    var pp = DtPanel.pbIcon.Image; if (pp != null) { DtPanel.pbIcon.Image = null; pp.Dispose(); }
                    CDt.Reset(); } }
            if (colorDialog != null)
                colorDialog.Dispose();
            foreach (Form f in new Form[] { DtPanel, nameDialog, imageDialog, FmPickImage.This, AutoDesktop.This })
                if (f != null && !f.IsDisposed)
                {
                    // Visible forms are closed before disposal so their closing handlers run.
                    if (f.Visible) { f.Close(); } f.Dispose();
                }
            if (loDispose != null)
                for (int i = loDispose.Count - 1; i >= 0; i--) // 登録と反対順
                    { IDisposable d = loDispose[i]; try { if (d is ButtonA b) b.Dispose(); else if (!(d is Font f && f.IsSystemFont)) { d.Dispose(); } } catch { } }
            foreach (var viv in oSave.DtViewImage)
                if (viv.Bitmap != null) viv.Bitmap.Dispose();
            if (TipA != null && !TipA.IsDisposed) { TipA.bDisableShowNew = true; TipA.Dispose(); }
            DisposeIcon(Icon, hIcon); DisposeIcon(IconNum, hIconNum);
            if (DesktopPanel.CKeyCommand.editProc != null) DesktopPanel.CKeyCommand.editProc.Dispose(); 
			DesktopPanel.CKeyCommand.editProc = null;
            if (DesktopPanel.editIL != null) {
                if (DesktopPanel.editIL.Process != null) DesktopPanel.editIL.Process.Dispose();
                DesktopPanel.editIL.Process = null; }
            // The desktop folder object is released before the shell object that created it.
            if (Shell32Shell != null)
            {
                if (ShellDtFolder != null)
                { Marshal.ReleaseComObject(ShellDtFolder); ShellDtFolder = null; }
                Marshal.ReleaseComObject(Shell32Shell); Shell32Shell = null;
            }
            var ctm = CSwDtWinApp.cms; if (ctm != null && ctm.IsDisposed) ctm.Dispose();

            AboutC.ReleaseResource();
            if (mutexStay != null) mutexStay.Close();
            if (mutexDtPanel != null) mutexDtPanel.Close();
        }
        
        /// <summary>
        /// Creates the desktop manager COM object, then the internal manager with its notification
        /// callbacks. If that setup throws, VDManager is set to null and no state is cached. On
        /// success it caches GUIDs, count, current index and, when supported, names.
        /// </summary>
        private static void GetVirtualDesktopManager()
        {
            VDManager = (IVirtualDesktopManager)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("aa509086-5ca9-4c25-8f95-589d3c07b48a")));
            try
            {
                VirtualDtManager.develop = Program.develop;
                VDManagerInternal = new VirtualDesktop.VirtualDtManager(); loDispose.Add(VDManagerInternal);
                loDispose.Add(VirtualDesktop.VirtualDtManager.VDNotification);
                VirtualDtManager.ViewVirtualDesktopCreated = VirtualDesktopCreated; VirtualDtManager.ViewVirtualDesktopDestroyBegin = VirtualDesktopDestroyBegin;
                VirtualDtManager.ViewVirtualDesktopDestroyFailed = VirtualDesktopDestroyFailed; VirtualDtManager.ViewVirtualDesktopDestroyed = VirtualDesktopDestroyed;
                VirtualDtManager.ViewVirtualDesktopMoved = VirtualDesktopMoved; VirtualDtManager.ViewVirtualDesktopChanged = ViewVirtualDesktopChanged;
                VirtualDtManager.ViewVirtualDesktopRenamed = VirtualDesktopRenamed; VirtualDtManager.CurrentVirtualDesktopChanged = CurrentVirtualDesktopChanged;
                VirtualDtManager.WallpaperChanged = VirtualDesktopWallpaperChanged;
            }
            catch (Exception e)
            { if (develop) MsgBoxA.MBox("GetVirtualDesktopManager(): " + e.Message);
                VDManager = null; return; }
            DesktopGuids = VDManagerInternal.GetGuids();
            DesktopCount = DesktopGuids.Length;
            CurrentDesktopGuid = VDManagerInternal.GetCurrentDesktopGuidTh();
            CurrentDesktopIndex = Array.FindIndex(DesktopGuids, delegate (Guid guid) { return guid == CurrentDesktopGuid; });
            if (VirtualDtManager.SetName != null)
                GetDesktopNames();
        }

        /// <summary>
        /// Parses the target (left, right, first, last or a number of 1 or more). '+' requests
        /// wrap-around and is allowed only with left or right. A following shell token asks for
        /// key-input switching.
        /// </summary>
        private static bool ReadArgSwitchDesktop(string[] args, int start, out object para)
        {
            para = null;
            string str0 = args[start];
            string str = NormalizeString(str0);
            bool Loop = !string.IsNullOrEmpty(str) && str[0] == '+';
            int index = start + 1;
            var str1 = args.Length > index ? args[index++] : null;
            var str2 = NormalizeString(str1);
            ESwitchDt eDtNum = ESwitchDt.Number; int num = 0;
            switch (str2)
            {
                case "left": case "le": eDtNum = ESwitchDt.Left; break;
                case "ri": case "right": eDtNum = ESwitchDt.Right; break;
                case "fi": case "first": eDtNum = ESwitchDt.First; break;
                case "last": case "la": eDtNum = ESwitchDt.Last; break;
                default:
                    if (str2 == null || !Int32.TryParse(str2, out num) || num <= 0)
                    { ErMsg = str0 + " でどこに切り替えるかの指定が不正です。値: " + (str1 ?? "null"); return false; }
                    break;
            }
            if (Loop && eDtNum != ESwitchDt.Left && eDtNum != ESwitchDt.Right)
            { ErMsg = str0 + " で切り替え先が Left, Right 以外です。値: " + (str1 ?? "null"); return false; }
            bool key = IsArgShell(args, ref index, out var _);
            para = new CSwitchDtParameter() { Loop = Loop, SwitchDt = eDtNum, Number = num, KeyInput = key };
            return true;
        }

        /// <summary>
        /// Probes the manager on first access only, and only on version 10 or later; later calls
        /// return the cached result.
        /// </summary>
        internal static bool CanVDManager
        {
            get {
                if (_VDManagerTry) { _VDManagerTry = false;
                    if (OsVersion >= 100) GetVirtualDesktopManager();
                    _CanVDManager = VDManager != null; }
                return _CanVDManager;
            }
        }

        /// <summary>
        /// Each adapter turns a manager callback into a VirtualDesktopChanged call with its change
        /// kind; the destroy-begin and destroy-failed callbacks, Proc7 and wallpaper changes do
        /// nothing.
        /// </summary>
        public static void VirtualDesktopCreated(VirtualDesktop.IObjectArray p0, object pDt) { VirtualDesktopChanged(EVDtChanged.Created, pDt, null); }
        public static void VirtualDesktopDestroyBegin(VirtualDesktop.IObjectArray p0, object pDestroyed, object pFallback) { }
        public static void VirtualDesktopDestroyFailed(VirtualDesktop.IObjectArray p0, object pDestroyed, object pFallback) { }
        public static void VirtualDesktopDestroyed(VirtualDesktop.IObjectArray p0, object pDestroyed, object pFallback) { VirtualDesktopChanged(EVDtChanged.Destroyed, pDestroyed, pFallback); }
        public static void Proc7(int p0) { }
        public static void VirtualDesktopMoved(VirtualDesktop.IObjectArray p0, object pDesktop, int nFrom, int nTo) { VirtualDesktopChanged(EVDtChanged.Moved, pDesktop, null); }
        /// <summary>
        /// View changes go straight to AutoDesktop and skip the shared refresh.
        /// </summary>
        public static void ViewVirtualDesktopChanged(IntPtr pView) { AutoDesktop.ViewVirtualDesktopChanged(pView); }
        public static void CurrentVirtualDesktopChanged(object pOld, object pNew) { VirtualDesktopChanged(EVDtChanged.Current, pOld, pNew); }
        public static void VirtualDesktopRenamed(object pDesktop, [MarshalAs(UnmanagedType.HString)] string name) { VirtualDesktopChanged(EVDtChanged.Name, pDesktop, null); }
        public static void CurrentVirtualDesktopChanged(VirtualDesktop.IObjectArray p0, object pDesktopOld, object pDesktopNew) { VirtualDesktopChanged(EVDtChanged.Current, pDesktopOld, pDesktopNew); }
        public static void VirtualDesktopWallpaperChanged(object pDesktop, [MarshalAs(UnmanagedType.HString)] string chPath) { }

        /// <summary>
        /// Handles every desktop notification. While notifications are disabled it only records a
        /// miss. During an ignore window, unexpected changes are dropped and recorded as missed.
        /// The expected change, or any change after the timeout, ends the window. A missed change
        /// or a Multiple notification leads to a full refresh. The panel is then updated on its
        /// thread, and stay's auto processing is triggered for current-desktop changes.
        /// </summary>
        internal static void VirtualDesktopChanged(EVDtChanged chg, object dtA, object dtB)
        {
            if (VDNotifDisable) { VDNotifDisableDetect = true; return; }
            lock (VDNotifLockIgnore)
            {
                if (VDNotifIgnore != null)
                {
                    // For a current-desktop change the new desktop (dtB) is compared with the
                    // awaited GUID; for other kinds the first desktop (dtA).
                    bool expected = chg == VDNotifIgnore && (VDNotifIgnoreGuid == null ||
                        VirtualDtManager.GetID(VDNotifIgnore == EVDtChanged.Current ? dtB : dtA)
                        == VDNotifIgnoreGuid); // 待っていた通知は通常処理
                    if (!expected && DateTime.Now < VDNotifIgnoreTimeout)
                    {
                        VDNotifDisableDetect = true;
                        return;
                    }
                    VDNotifIgnore = null;
                }
            }

            bool detect = chg == EVDtChanged.Multiple || VDNotifDisableDetect;
            if (chg == EVDtChanged.Current)
                CurrentDesktopGuid = VirtualDesktop.VirtualDtManager.GetID(dtB);
            else if (detect)
                CurrentDesktopGuid = VDManagerInternal.GetCurrentDesktopGuidTh();
            // Index and count are refreshed on every notification; GUIDs and names only when the
            // set or order of desktops may have changed.
            CurrentDesktopIndex = VDManagerInternal.GetCurrentDesktopIndexAndCount(out DesktopCount);
            if (chg == EVDtChanged.Created || chg == EVDtChanged.Destroyed || chg == EVDtChanged.Moved || detect)
            {
                DesktopGuids = VDManagerInternal.GetGuids();
                if (VirtualDtManager.SetName != null) GetDesktopNames();
            }
            if (dtA != null)
                guidDtA = VirtualDesktop.VirtualDtManager.GetID(dtA);
            if (dtB != null)
                guidDtB = VirtualDesktop.VirtualDtManager.GetID(dtB);
            EVDtChanged ch = detect ? EVDtChanged.Multiple : chg;
            VDNotifDisableDetect = false;
            // Control.Invoke runs the panel's handler on its UI thread and waits for it.
            if (DtPanel != null) DtPanel.Invoke(new dlVDChanged(DtPanel.VirtualDesktopChanged), ch, guidDtA, guidDtB);
            if ((chg == EVDtChanged.Current || detect) &&
                !oSave.AutoDtStgs.ModePatrol && AutoDesktop.AutoCount_ > 0)
                stay.Invoke(new Action(stay.AutoProcAsap));
        }

        /// <summary>
        /// Reads "state,mode,keep,leave,location,y" after -panel; empty fields keep their defaults.
        /// Example: "open,s,k,min,100,200" opens in settings mode, keeps the panel, minimizes on
        /// leave and places it at 100,200. With no operand para stays null and the call succeeds.
        /// </summary>
        private static bool ReadArgPanel(string[] args, int start, out object para)
        {
            para = null;
            string str0 = args.Length > start ? args[start] : "-panel";
            int index = start + 1; if (args.Length <= index) return true;
            EPanelState ps = EPanelState.Open;
            bool? stgsMode = null, keep = null;
            EDtPanelLoc loc = EDtPanelLoc.Last;
            ELeave? leave = null;
            int x = 0, y = 0; bool err = false;
            var str = args[index++];
            if (string.IsNullOrEmpty(str)) return true;
            str = NormalizeString(str);
            string[] strs = str.Split(',');
            for (int i = 0; i < strs.Length && !err; i++)
            {
                var str1 = strs[i].Trim(); if (str1.Length == 0) continue;
                switch (i)
                {
                    case 0:
                        if (str1 == "open" || str1 == "op" || str1 == "o") ps = EPanelState.Open;
                        else if (str1 == "close" || str1 == "cl" || str1 == "c") ps = EPanelState.Close;
                        else if (str1 == "minimized" || str1 == "minimize" || str1 == "min" ||
                            str1 == "mi" || str1 == "m") ps = EPanelState.Minimize;
                        else if (str1 == "toggle" || str1 == "to" || str1 == "t") ps = EPanelState.Toggle;
                        else err = true; break;
                    case 1:
                        if (str1 == "last" || str1 == "la" || str1 == "l") stgsMode = null;
                        else if ((str1 == "switchdesktopmode" || str1 == "switchdesktop" || str1 == "swdtmode" ||
                            str1 == "swdt" || str1 == "dt" || str1 == "d") && OsVersion >= 100)
                            stgsMode = false; // 仮想デスクトップ切替
                        else if (str1 == "switchdesktopsettingsmode" || str1 == "switchdesktopsettings" || str1 == "swdtstgsmode" ||
                            str1 == "swdtstgs" || str1 == "stgs" || str1 == "s") stgsMode = true; // 設定切替
                        else err = true; break;
                    case 2:
                        if (str1 == "last" || str1 == "la" || str1 == "l") keep = null;
                        else if (str1 == "keep" || str1 == "ke" || str1 == "k") keep = true;
                        else if (str1 == "notkeep" || str1 == "not" || str1 == "no" || str1 == "n") keep = false;
                        else err = true; break;
                    case 3:
                        switch (str1)
                        {
                            case "last": case "la": case "l":
                                leave = null; break;
                            case "mi": case "minimized": case "minimize": case "min": case "m":
                                leave = ELeave.Minimize; break;
                            case "cl": case "close": case "c":
                                leave = ELeave.Close; break;
                            case "exit": case "ex": case "e":
                                leave = ELeave.Exit; break;
                            default: err = true; break;
                        }
                        break;
                    case 4:
                        switch (str1)
                        {
                            case "default": case "def": case "de": case "d":
                                loc = EDtPanelLoc.Default; break;
                            case "lastclose": case "last": case "la": case "l":
                                loc = EDtPanelLoc.Last; break;
                            case "mouse": case "mo": case "m":
                                loc = EDtPanelLoc.Mouse; break;
                            // Any other text must be the x coordinate, and it selects a fixed
                            // location.
                            default: err = !Int32.TryParse(str1, out x); loc = EDtPanelLoc.Fix; break;
                        } break;
                    case 5:
                        // A y value is valid only after a numeric x.
                        err = loc != EDtPanelLoc.Fix || !Int32.TryParse(str1, out y);
                        break;
                }
            }
            if (err) { ErMsg = str0 + " の指定に誤りがあります。値: " + str; return false; }
            para = new CPanelParameter() { State = ps, StgsMode = stgsMode, Keep = keep, LeaveClose = leave, Loc = loc, X = x, Y = y };
            return true;
        }

        /// <summary>
        /// Sets the disabled flag and returns its previous value, so a caller can tell whether it
        /// was already disabled before resuming.
        /// </summary>
        internal static bool VDNotificationDisable()
        {
            bool ret;
            lock (VDNotifDisableLock)
            { ret = VDNotifDisable; VDNotifDisable = true; }
            return ret;
        }

        /// <summary>
        /// After re-enabling, a Multiple change is processed to catch up on anything missed, unless
        /// an expected change is still awaited.
        /// </summary>
        internal static void VDNotificationResume()
        {
            VDNotifDisable = false;
            if (VDNotifIgnore == null) VirtualDesktopChanged(EVDtChanged.Multiple, null, null);
        }

        /// <summary>
        /// Starts a three-second window in which only the given change, optionally for one desktop
        /// GUID, is processed normally; returns the change that was awaited before.
        /// </summary>
        internal static EVDtChanged? VDNotifIgnoreUntil(EVDtChanged chg, Guid? guid)
        { lock (VDNotifLockIgnore) { var cur = VDNotifIgnore; VDNotifIgnore = chg;
                VDNotifIgnoreGuid = guid; VDNotifIgnoreTimeout = DateTime.Now.AddSeconds(3); return cur; } }

        /// <summary>
        /// '-' asks for confirmation and '+' removes without asking. Targets are current
        /// (optionally through the shell), first, last, all or a number of 1 or more; without the
        /// desktop manager only the shell removal of the current desktop is allowed.
        /// </summary>
        private static bool ReadArgRemove(string[] args, int start, bool hotkey, out object para)
        {
            para = null;
            string str0 = args[start];
            string str = NormalizeString(str0); bool Confirm = str[0] == '-';
            if (!IsVer10AndLater(str)) return false;
            int index = start + 1;
            var str1 = args.Length > index ? args[index++] : null;
            var str2 = NormalizeString(str1);
            ERemoveDt Remove = ERemoveDt.Current;
            int num = -1;
            switch (str2)
            {
                case "current": case "cu": case "c":
                    string sShell;
                    bool shell = IsArgShell(args, ref index, out sShell);
                    if (shell & hotkey)
                    { ErMsg = str0 + " " + str1 + " で " + sShell + " はホットキーでは使用できません。"; return false; }
                    else if (!shell && CanVDManager) break;
                    Remove = ERemoveDt.CurrentShell; break;
                case "fi": case "first": case "f": num = 0;
                    Remove = ERemoveDt.Number; break;
                case "la": case "last":
                    Remove = ERemoveDt.Last; if (CanVDManager) break;
                    ErMsg = "この PC では " + str0 + " " + str1 + " は指定できません。"; return false;
                case "al": case "all": case "a": Remove = ERemoveDt.All; break;
                default:
                    if (int.TryParse(str2, out int i) && i > 0)
                    { num = i - 1; Remove = ERemoveDt.Number; break; }
                    ErMsg = str0 + " で削除する内容が不正です。値: " + str1; return false;
            }
            if (!CanVDManager && Remove != ERemoveDt.CurrentShell)
            { ErMsg = "この PC 環境では " + str0 + " " + str1 + " は指定できません。"; return false; }
            para = new CRemoveDtParameter() { Remove = Remove, Number = num, Confirm = Confirm };
            return true;
        }

        /// <summary>
        /// Confirms when asked, naming the target desktop, then removes it. Current passes -1 to
        /// the manager, and an out-of-range number is reported only in develop mode.
        /// </summary>
        private static void RemoveDesktop(CRemoveDtParameter para)
        {
            var rmv = para.Remove;
            if (para.Confirm)
            {
                string target;
                switch (rmv)
                {
                    case ERemoveDt.Number: target = string.Format("デスクトップ {0} ", para.Number + 1); break;
                    case ERemoveDt.Current: case ERemoveDt.CurrentShell:
                        target = "現在デスクトップ (" + DtNameDisp(CurrentDesktopIndex) + ") "; break;
                    case ERemoveDt.All: target = "全デスクトップ"; break;
                    case ERemoveDt.Last: target = "最後のデスクトップ (" + DtNameDisp(DesktopCount - 1) + ") "; break;
                    default: target = "?"; break;
                }
                if (MsgBoxA.MBox(target + "を削除します。", MsgBoxA.MBBtns.OKCancel) != System.Windows.Forms.DialogResult.OK)
                    return;
            }
            var rmvIndex = para.Number;
            switch (rmv)
            {
                default: return;
                case ERemoveDt.Number: if (rmvIndex < 0 || rmvIndex >= Program.DesktopCount)
                    { if (Program.develop) MsgBoxA.MBox("削除するデスクトップ番号が不正です。値: " + para.Number); }
                    else VDManagerInternal.RemoveDesktopTh(rmvIndex); return;
                case ERemoveDt.Current: VDManagerInternal.RemoveDesktopTh(-1); return;
                case ERemoveDt.CurrentShell: Util.VertualDesktop.Remove(); return;
                case ERemoveDt.Last: VDManagerInternal.RemoveDesktopTh(DesktopCount - 1); return;
                case ERemoveDt.All: DesktopPanel.RemoveDesktopAll(); return;
            }
        }

        /// <summary>
        /// Consumes a following "shell", "sh" or "s" token, advancing index only when it matches.
        /// </summary>
        private static bool IsArgShell(string[] args, ref int index, out string sShell)
        {
            sShell = null;
            if (args.Length <= index) return false;
            var str = NormalizeString(args[index]);
            bool bFound = str == "shell" || str == "sh" || str == "s";
            if (bFound) { ++index; sShell = str; }
            return bFound;
        }

        /// <summary>
        /// File paths are matched regardless of case.
        /// </summary>
        internal static CViewImage GetDtViewImage(string file)
        { return oSave.DtViewImage.Find(delegate (CViewImage v)
            { return string.Compare(v.File, file, true) == 0; }); }

        internal static int GetDtViewImageIndex(string file)
        { return oSave.DtViewImage.FindIndex(delegate (CViewImage v)
            { return string.Compare(v.File, file, true) == 0; }); }

        /// <summary>
        /// Adds an entry stamped with the current time; the thumbnail is read only when the file
        /// information says it can be.
        /// </summary>
        internal static CViewImage NewViewImageAndAdd(string file)
        {
            var viv = new CViewImage()
            {
                File = file, DateEntry = DateTime.Now.ToBinary(), DateUse = 0, Count = 0
            };
            bool b = false;
            if (DesktopPanel.GetImageFileInfo(file, ref b, ref viv.FileSize, ref viv.FileDate)
                && b) ReadImageFile(viv, Program.oSave.ImageCacheImgSz);
            oSave.DtViewImage.Add(viv);
            return viv;
        }

        /// <summary>
        /// Reads every entry that has no bitmap yet and records that all were read.
        /// </summary>
        internal static void ReadImageFileAll()
        {
            foreach (var viv in oSave.DtViewImage)
                if (viv.Bitmap == null) ReadImageFile(viv);
            ImageFileReadAll = true;
        }

        internal static bool ReadImageFile(CViewImage vii)
        { return ReadImageFile(vii, Math.Max(oSave.ImageCacheImgSz, oSave.ImageCacheImgSz)); }

        /// <summary>
        /// Discards any old bitmap and marks the entry with the unknown-image color, then retries
        /// every 300 ms for up to five seconds. On success Argb is the image's derived background
        /// color.
        /// </summary>
        internal static bool ReadImageFile(CViewImage vii, int sizeMin)
        {
            if (vii.Bitmap != null) vii.Bitmap.Dispose(); vii.Bitmap = null;
            vii.Argb = oSave.UnknownImageColor;
            if (!File.Exists(vii.File)) return false;
            DateTime timeOut = DateTime.Now.AddSeconds(5);
            do {
                vii.Bitmap = ReadImageFileBody(vii, sizeMin);
                if (vii.Bitmap != null)
                { vii.Argb = Library.Util.oGetBackColor(vii.Bitmap).ToArgb(); return true; }
                else System.Threading.Thread.Sleep(300);
            } while (DateTime.Now < timeOut);
            if (develop) MsgBoxA.MBox("ReadImageFile(): timeout.");
            return false;
        }

        /// <summary>
        /// Copies the image into a new Bitmap so the file stream can close, records its original
        /// size, and scales it so the shorter side equals sizeMin when it is larger. Example:
        /// 1920x1080 with sizeMin 100 gives scale 0.0926 and 178x100. Errors appear as a tooltip
        /// and return null.
        /// </summary>
        internal static Bitmap ReadImageFileBody(CViewImage vii, int sizeMin)
        {
            Bitmap bmp = null;
            try
            {
                using (var fs = new FileStream(vii.File, FileMode.Open, FileAccess.Read))
                using (var src = new Bitmap(fs)) // Bitmapクラスで画像を作成
                    bmp = new Bitmap(src);
                vii.Width = bmp.Width; vii.Height = bmp.Height;
                float fScale = (float)sizeMin / (bmp.Width > bmp.Height ? bmp.Height : bmp.Width);
                if (fScale < 1F)
                {
                    int iWidth = (int)(bmp.Width * fScale + 0.5f);
                    int iHeight = (int)(bmp.Height * fScale + 0.5f);
                    using (Bitmap tmp = bmp)
                    {
                        bmp = new Bitmap(iWidth, iHeight);
                        using (Graphics gr = Graphics.FromImage(bmp))
                        {
                            gr.InterpolationMode = InterpolationMode.High;
                            gr.DrawImage(tmp, 0, 0, iWidth, iHeight);
                        }
                    }
                }
            }
            catch (Exception ex) { if (bmp != null) bmp.Dispose(); bmp = null; ShowErrorTip(null, ex.Message); }
            return bmp;
        }

        /// <summary>
        /// Relaunches this executable with RestartArgs or the original arguments. The elevation
        /// option picks a normal start, a "RunAs" start or a start as the desktop user. A failure
        /// is shown before this process ends.
        /// </summary>
        private static void StartNew(ERestartOpt opt, string[] args)
        {
            string argStr;
            if (RestartArgs != null) argStr = RestartArgs;
            else
            { var r = Environment.CommandLine; 
                // Skips the program path: up to the closing quote when it starts quoted, otherwise
                // up to the first space.
                var p = r.StartsWith("\"") ? r.IndexOf('"', 1) : r.IndexOf(' ');
                argStr = p == -1 || p >= r.Length ? null : r.Substring(p + 1);
            }
            // With RestartWait, waits in 300 ms steps until the desktop window exists.
            if (RestartWait)
                while (true)
                {
                    CDt.GetDesktopWindows();
                    if (CDt.Desktop != IntPtr.Zero && NativeMethods.IsWindow(CDt.Desktop)) break;
                    System.Threading.Thread.Sleep(300);
                }

            string errorMsg = null;
            if (Debugger.IsAttached)
                errorMsg = "Restart: " + argStr + "\r\n\r\nDebugger.IsAttached 要手動再起動";
            else if (opt == ERestartOpt.DtUser)
                { if (!Principal.RunAsDesktopUser(myPath, argStr))
                    { errorMsg = Library.Util.sWin32Error(); if (string.IsNullOrEmpty(errorMsg)) errorMsg = "RunAsDesktopUser()"; } }
            else { var psi = new ProcessStartInfo() { FileName = myPath, Arguments = argStr };
                if (opt == ERestartOpt.Admin) psi.Verb = "RunAs";
                Process p = null;
                try { p = Process.Start(psi); }
                catch (Exception e) { errorMsg = e.Message; }
                finally { if (p != null) p.Dispose(); }
            }
            if (errorMsg != null)
            { MsgBoxA.MBIconTitle = Resources.Icon;
                MsgBoxA.MBox("「" + (opt == ERestartOpt.DtUser ? "通常権限に戻す" :
                    opt == ERestartOpt.Admin ? "管理者権限取得" : opt == ERestartOpt.None ? "再起動" :
                    $"{opt} ") + "」に失敗しました。終了します。\r\n\r\n" + errorMsg); }
        }

        internal static void ShowImageSizeTipIf(Form owner, int width, int height)
        { if ((Program.oSave.ShowTipDetail || Program.develop) && width > oSave.ImageCacheImgSz ||
                height > oSave.ImageCacheImgSz) ShowImageSizeTip(owner); }

        internal static void ShowImageSizeTip(Form owner)
        { ShowMessageTip(owner, "（参考）設定したサイズは、キャッシュの画像\r\nサイズを越えていて画質が低下します。\r\n詳細調整で ImageCacheImgSz を増加させ\r\nると回避できます。"); }

        /// <summary>
        /// A visible tooltip for the same owner is updated in place instead of being shown again.
        /// </summary>
        internal static void SetTooltip(object owner, string tip)
        {
            if (TipA.Visible && TipA.oOwner == owner) TipA.UpdateView(null, tip, null);
            else TipA.SetTooltip(owner, tip); }

        /// <summary>
        /// Shortens long paths for tooltips, keeping the end. Example: a 60-character path with
        /// limit 48 and a drive letter becomes "C:" + "…" + its last 45 characters, 48 in all;
        /// without a drive it is "…" plus the last 47.
        /// </summary>
        internal static string PathLimitLen(string path)
        {
            int len = path.Length;
            int maxlen = oSave.TipPathLengthMax;
            string sPath = path;
            if (len > maxlen)
                if (path[1] == ':')
                    sPath = path.Substring(0, 2)
                  + "…" + path.Substring(len - maxlen + 1 + 2);
                else
                    sPath = "…" + path.Substring(len - maxlen + 1);
            return sPath;
        }

        /// <summary>
        /// Yes resets the settings, No uses them anyway, Cancel stops the run.
        /// </summary>
        internal static DialogResult VersionDiffDialog(string file, string verFile, string ver)
        {
            return MsgBoxA.MBox("設定ファイル " + file + " のバージョン " + verFile +
                " は期待値 " + ver + " と異なります。\r\n初期化しますか？\r\n\r\n［はい(Y)］初期化する\r\n［いいえ(N)］無視して強制実行する\r\n［キャンセル］実行をキャンセルする",
                MsgBoxA.MBBtns.YesNoCancel);
        }

        /// <summary>
        /// Saves once per process, and not at all after a cancelled initialization. The panel and
        /// stay parts save their own data first; then the image cache is trimmed, About values are
        /// copied back, and the main file is written with the current time.
        /// </summary>
        internal static void SaveDataAndStgs()
        {
            if (Stay.InitStgsOrCancel == DialogResult.Cancel || DesktopPanel.InitStgsOrCancel == DialogResult.Cancel
                ) return;
            lock (oSave) { if (DataAndStgsSaved) return; DataAndStgsSaved = true; }

            if (DtPanel != null && !DesktopPanel.Exit) 
                DtPanel.SaveDataAndStgs();
            if (stay != null) 
                stay.SaveDataAndStgs();
            List<CViewImage> iv = oSave.DtViewImage;
            // Example: 35 entries with a maximum of 30 removes the 5 least recently used after
            // sorting by last use.
            int over = iv.Count - oSave.ImageCacheMax;
            if (over > 0)
            { iv.Sort(delegate (CViewImage a, CViewImage b)
                { return DateTime.FromBinary(a.DateUse).CompareTo(DateTime.FromBinary(b.DateUse)); });
                iv.RemoveRange(0, over);
            }
            oSave.AboutInterval = AboutC.Interval;
            oSave.AboutShowExceptOverHead = AboutC.CCpuTime.ShowExceptOverHead;
            oSave.AboutNumShowOverHead = AboutC.CCpuTime.NumShowOverHeads;
            if (oSave.AutoDtStgs.RemoveLsDetectItem) AutoDesktop.RemoveLsDetectItemIf(ERemoveDetect.NoWindowOld, false);
            oSave.Date = DateTime.Now;
            CDataAndSettings.Save(MyDataDir, xmlName, oSave, SerializeBinary,
                oSave.SaveStgsPrev, out var error); // 更新データの出力　設定ファイル
            if (error != null && develop) MsgBoxA.MBox(error);
        }

        /// <summary>
        /// Opens the PDF beside the executable, or the target of a .lnk of the same name. With a
        /// page number or bookmark, the associated viewer is started with open-action parameters;
        /// otherwise the file is opened through the shell. Example: page 5 gives /A
        /// "page=5=OpenActions" followed by the quoted path.
        /// </summary>
        internal static bool ShowHelpB(object oPageOrBm, Point? oLoc, out string sError)
        {
            string sHelpPath = Path.ChangeExtension(Program.myPath, ".pdf");
            sError = null;
            string sExe = Library.Util.AssociatedExecutable(".pdf");
            if (sExe == null)
            { sError = "ヘルプ・ファイルに関連付けられたプログラムがありません。\r\n" + sHelpPath;
                return false; }
            string sExeNameWeSh = Path.GetFileName(sExe);
            string args = null;
            if (!File.Exists(sHelpPath))
            {
                string sHelpPathLink = sHelpPath + ".lnk";
                if (!File.Exists(sHelpPathLink))
                { sError = "ヘルプ・ファイルが見つかりません。\r\n" + sHelpPath;
                    return false; }
                Library.Util.ShortcutFile.Data ssdSource = Library.Util.ShortcutFile.Read(sHelpPathLink);
                if (ssdSource.Error != null)
                { sError = ssdSource.Error + "\r\n" + sHelpPathLink;
                    return false; }
                sHelpPath = ssdSource.TargetPath;
            }

            if (oPageOrBm != null)
            {
                if (oPageOrBm is int)
                {
                    int iPageNumber = (int)oPageOrBm;
                    args = string.Format("/A \"page={0}=OpenActions\"", iPageNumber);
                    sExeNameWeSh = sExeNameWeSh + " Page " + iPageNumber;
                }
                else if (oPageOrBm is string strDest)
                {
                    args = "/A \"nameddest=" + strDest + "\"";
                    sExeNameWeSh = sExeNameWeSh + " " + strDest;
                }
                else
                    throw new ArgumentException("oPageOrBm はページ番号(int)またはBookmark(string)でなくてはいけない。");
                args = args + " \"" + sHelpPath + "\"";
            }
            else sExe = sHelpPath;

            if (TipA != null)
                TipA.Show(null, "説明書を開いています。", sExeNameWeSh, null, oLoc);
            try
            {
                Process p = Process.Start(new ProcessStartInfo()
                { FileName = sExe, UseShellExecute = true, Arguments = args});
                p.Dispose();
            }
            catch (Exception ex)
            {
                sError = "ヘルプのビューアを起動できません。\n" + ex.Message + "\r\n" + sExe;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the data directory when it is missing; a failure is shown only in develop mode
        /// and returns false.
        /// </summary>
        internal static bool CreateDirectoryIf(string dir)
        {
            if (!System.IO.Directory.Exists(MyDataDir))
            {
                try { System.IO.Directory.CreateDirectory(dir); }
                catch (Exception e)
                {
                    if (develop) MsgBoxA.MBox("CreateDirectoryIf(" + dir + "): failed.\r\n" + e.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the shared color dialog with a help button, shown topmost and in the taskbar, and
        /// fills the first 16 custom colors from the palette.
        /// </summary>
        internal static ColorDialogWithTitle NewColorDialog()
        {
            var cd = new ColorDialogWithTitle();
            cd.ShowHelp = true;
            cd.HelpRequest += delegate
            { if (!ShowHelpB("ColorDialog", null, out var err))
                MsgBoxA.MBox(err); };
            cd.TopMostShow = true;
            cd.ShowInTaskBar = true;
            // カスタム色追加
            int count = Math.Min(paletteW10.Length, 16); // CustomColors は 16 色まで
            int[] aColorNum = new Int32[count];
            // The palette values are ARGB but CustomColors expects Win32 colour values (BGR with no
            // alpha), so each value is converted.
            for (int i = 0; i < count; i++) aColorNum[i] = ColorTranslator.ToWin32(Color.FromArgb(paletteW10[i])); // 透明値対策
            cd.CustomColors = aColorNum;
            cd.FullOpen = true;
            return cd;
        }

        /// <summary>
        /// The help callback opens the NameDialog page; the dialog's menu is registered for menu
        /// styling.
        /// </summary>
        internal static void NewNameDialog()
        {
            nameDialog = new ColorNameDialog(() =>
            { 
                if (!ShowHelpB("NameDialog", null, out var err))
                    MsgBoxA.MBox(err);
            }
            );
            loMenuAddAndSet(nameDialog.contextMenuStrip);
        }

        /// <summary>
        /// Creates the image dialog only once and reports whether it did.
        /// </summary>
        internal static bool NewImageDialogIf()
        {
            bool bRet = imageDialog == null;
            if (bRet) { imageDialog = new ImageDialog();
                loMenuAddAndSet(imageDialog.contextMenuStrip); }
            return bRet;
        }

        /// <summary>
        /// Sets menu font, widths and colors on the menus registered from index on. Example: a
        /// 12-point font gives widths 133 and 200.
        /// </summary>
        internal static void SetMenu(int index)
        {
            if (MenuFont == null) MenuFont = GetFont(Program.oSave.MenuFont,
                Program.oSave.MenuFontSize, Program.oSave.MenuFontStyle);
            _tstbcb100 = (int)(100.0f / 9.0f * MenuFont.SizeInPoints + 0.5f);
            _tstbcb150 = (int)(150.0f / 9.0f * MenuFont.SizeInPoints + 0.5f);
            PrepareMenuColor();

            for (int i = index; i < loContextMenu.Count; i++)
            { var cms = loContextMenu[i]; cms.Font = MenuFont;
                cms.SuspendLayout();
                foreach (ToolStripItem tsi in cms.Items) SetMenu(tsi);
                cms.ResumeLayout(); }
        }
        /// <summary>
        /// Recurses into drop-downs and strips access keys when they are off. Non-autosized text
        /// boxes and combo boxes whose Name has 'T' or 'C' as third character get the wide width.
        /// </summary>
        private static void SetMenu(ToolStripItem item)
        { if (item is ToolStripMenuItem tsmi)
            {
                if (Program.oSave.MenuAccessKey == EAccessKey.None) item.Text = DesktopPanel.MenuText(item);
                if (tsmi.DropDownItems.Count > 0) { tsmi.DropDown.SuspendLayout();
                    foreach (ToolStripItem ti in tsmi.DropDownItems) SetMenu(ti);
                    tsmi.DropDown.ResumeLayout(); }
            }
            else if (item is ToolStripTextBox || item is ToolStripComboBox || item is ToolStripSeparator)
            { item.Font = MenuFont; if (!item.AutoSize)
                { var c = item.Name[2]; item.Width = c == 'T' || c == 'C' ? _tstbcb150 : _tstbcb100; }
                item.Owner.BackColor = MenuBackColor; item.Owner.ForeColor = MenuForeColor; }
            item.BackColor = MenuBackColor; item.ForeColor = MenuForeColor; }
        internal static void PrepareMenuColor()
        { MenuBackColor = Color.FromArgb(Program.oSave.MenuBackColor);
            // Dark text on a light background: foreground is ControlText when perceived brightness
            // is above 0.5, otherwise Control.
            MenuForeColor = ConvertColor.PerceivedBrightness(MenuBackColor) > 0.5f ?
                SystemColors.ControlText : SystemColors.Control; }

        /// <summary>
        /// Accepts one menu or an array and styles only the menus just added.
        /// </summary>
        internal static void loMenuAddAndSet(object cms)
        {
            int index = loContextMenu.Count;
            if (cms is ContextMenuStrip[])
                loContextMenu.AddRange((ContextMenuStrip[])cms);
            else
                loContextMenu.Add((ContextMenuStrip)cms);
            SetMenu(index);
        }

        internal static void ShowErrorTip(Form owner, string text)
        { ShowMessageTip(owner, "エラー", text, TooltipA.SHSTOCKICONID.ERROR); }

        internal static void ShowMessageTip(Form owner, string text)
        { ShowMessageTip(owner, null, text, TooltipA.SHSTOCKICONID.INFO); }
        /// <summary>
        /// Places the tip 10 pixels inside the owner's top-left corner when the owner is visible
        /// and not minimized, otherwise just up and left of the cursor, and shows it for five
        /// seconds.
        /// </summary>
        internal static void ShowMessageTip(Form owner, string title,
            string text, TooltipA.SHSTOCKICONID? SIID)
        {
            Point pt = owner != null && owner.Visible && owner.WindowState
                != FormWindowState.Minimized ? new Point(owner.Left + 10, owner.Top + 10) :
                new Point(Cursor.Position.X - 5, Cursor.Position.Y - 5);
            TipA.Show(null, title, text, SIID, pt, 5000);
        }

        /// <summary>
        /// With the panel and a current desktop entry, the icon state is stored per desktop and
        /// applied through the panel. Otherwise a DesktopIcon is created when DtIcon is null and
        /// changes the icons directly. Returns the resulting state, or Error on failure.
        /// </summary>
        internal static DesktopIcon.EIcon ShowHideIcon(DesktopIcon.EIcon icon)
        {
            if (DtPanel != null)
            {
                DesktopPanel.CDesktop dt = DesktopPanel.GetDesktop(CurrentDesktopIndex);
                if (dt != null)
                {
                    bool show;
                    switch (icon)
                    {
                        case DesktopIcon.EIcon.Toggle: show = !DtIcon.Visible; break;
                        case DesktopIcon.EIcon.Hide: show = false; break;
                        case DesktopIcon.EIcon.Show: show = true; break;
                        default: show = DtIcon.Visible; break;
                    }
                    dt.ShowIcon = show;
                    return DtPanel.ApplyDesktopIcon(dt, false, DtPanel.IsBitDtIconShowChange(EIconShPrc.Apply));
                }
            }
            else if (DtIcon == null) new DesktopIcon(true, null);
            DesktopIcon.EIcon ret = DtIcon.ShowHide(icon);
            if (ret == DesktopIcon.EIcon.Error && develop) MsgBoxA.MBox("ShowHideIcon(" + icon.ToString() + "): error.");
            return ret;
        }

        /// <summary>
        /// True when any registered menu is visible.
        /// </summary>
        internal static bool IsContextMenuOpen
        { get { foreach (ContextMenuStrip cms in loContextMenu) if (cms.Visible) return true;
                return false; } }

        internal static void CloseAllContextMenuStrip()
        { foreach (ContextMenuStrip cms in loContextMenu) cms.Close(); }

        /// <summary>
        /// Restores the saved tooltip setting once the menu closes.
        /// </summary>
        private static void ctmTooltipClosed(object sender, ToolStripDropDownClosedEventArgs e)
        { TipA_.bDisableShowNew = !oSave.Tooltip.Enabled; }

        /// <summary>
        /// The copy item copies the tooltip text; other items go to the panel.
        /// </summary>
        private static void ctmTooltipItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            TooltipA tip = TipA;
            if (e.ClickedItem == tsiCopy) { tip.CopyText(); return; }
            if (DtPanel != null) DtPanel.ctmTtItemClicked(e);
        }

        /// <summary>
        /// Flips the setting and lets the panel and image dialog refresh.
        /// </summary>
        internal static void SwitchShowTipDetail()
        {
            oSave.ShowTipDetail = !oSave.ShowTipDetail;
            if (DtPanel != null) DtPanel.ShowTipDetailChanged();
            if (imageDialog != null) imageDialog.ShowTipDetailChanged();
        }

        /// <summary>
        /// Copies the message and stack trace to the clipboard when possible, shows them in a box
        /// at most 400 pixels or 70% of the work area wide, and exits with code Exception.
        /// </summary>
        private static void ProgramUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (!(e.ExceptionObject is Exception ex)) return;
            string msg = ex.Message + "\r\n\r\n" + ex.StackTrace;
            bool copied = true;
            try { Clipboard.SetText(msg + "\r\n"); }
            catch { copied = false; }
            double wiMax = Math.Min(400d, (DtPanel != null ? Screen.FromControl(DtPanel) : Screen.PrimaryScreen).WorkingArea.Width * 0.7);
            MsgBoxA.MBox(new MsgBoxA.MBData() { Msg = "予期しないエラーを検出しました。\r\n" +
                (copied ? "(この内容をコピーしました。メール等に貼り付けできます。)\r\n" : null) + "\r\n" + msg,
                Icon = MsgBoxA.MBIcon.None, WiMax = (int)wiMax });
            Environment.Exit((int)EReturn.Exception);
        }

        /// <summary>
        /// True only for commands other than plain SwitchDt while panel settings exist and settings
        /// mode is on.
        /// </summary>
        internal static bool IsSwitchDtStgs(ECmd cmd)
        { return cmd != ECmd.SwitchDt && DesktopPanel.oSave != null && DesktopPanel.oSave.DtStgsMode; }

        /// <summary>
        /// Centers text horizontally and places it at 0.6 of the free height, a little below
        /// center. Example: height 48 with text height 20 gives y 16.8 instead of 14.
        /// </summary>
        internal static void DrawTextCenter(Graphics gr, Size size, string text, Font font, Brush brush)
        {
            SizeF sz = gr.MeasureString(text, font);
            float x = (size.Width - sz.Width) * 0.5f;
            float y = (size.Height - sz.Height) * 0.6f;
            gr.DrawString(text, font, brush, x, y);
        }

        /// <summary>
        /// Rebuilds every icon with the current desktop number, one-based and taken from the
        /// settings index in settings mode. It draws on the panel picture, makes a plain icon from
        /// the 32-pixel bitmap and, when a flag asks for it, a numbered icon. Forms get the
        /// numbered or plain icon by the App flag. Old images and icons are released last, once
        /// nothing uses them.
        /// </summary>
        internal static void SetAppIcon()
        {
            void ReleaseIcon(Icon icon, IntPtr handle)
            { icon.Dispose(); if (handle != IntPtr.Zero && !NativeMethods.DestroyIcon(handle) && develop)
                { int i = Marshal.GetLastWin32Error(); MsgBoxA.MBox(string.Format(
                        "SetAppIcon(): DestroyIcon() failed. Code {0}\r\n{1}", i, Util.sWin32Error(i))); } }
            EIconNum icNum = oSave.IconNum;
            Bitmap iBmpOld = IconBmp, iBmpOld32 = IconBmp32; Image imgOld = DtPanel?.pbIcon.Image;
            Icon icOld = Icon, icOldNum = IconNum; IntPtr hOld = hIcon, hOldNum = hIconNum;
            string sNum = (DtPanel != null && DesktopPanel.oSave.DtStgsMode ?
                DesktopPanel.MyDtItem.CurrentIndex : CurrentDesktopIndex) + 1 + "";
            SolidBrush brTextColor = IconBright ? brBlack : brWhite;

            if (DtPanel != null)
            {
                int iSize = DtPanel.pbIcon.Width;
                var bmp = new Bitmap(iSize, iSize);
                using (var g = Graphics.FromImage(bmp))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(IconBmp, 0, 0, iSize, iSize);
                    if ((icNum & EIconNum.Panel) != 0)
                    { var fSize = IconFont.Size / 16.0f * iSize;
                        using (var fn = new Font(IconFont.FontFamily, fSize))
                            DrawTextCenter(g, bmp.Size, sNum, fn, brTextColor);
                    }
                }
                DtPanel.pbIcon.Image = bmp;
            }

            hIcon = IconBmp32.GetHicon(); Icon = Icon.FromHandle(hIcon);
            var stay = Stay.stay;
            if ((DtPanel != null && (icNum & EIconNum.App) != 0) || (stay != null && (icNum & EIconNum.Notify) != 0))
            {
                // Uses 70% of the 48-pixel scale: a 9-point icon font gives about 18.9.
                float fIcon = IconFont.Size / 16f * IconBmp.Width * 0.7f;
                using (var bmp = new Bitmap(IconBmp32))
                {
                    using (Graphics grph = Graphics.FromImage(bmp))
                    {
                        using (Font fn2 = new Font(IconFont.FontFamily, fIcon))
                        {
                            grph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            DrawTextCenter(grph, bmp.Size, sNum, fn2, brTextColor);
                            hIconNum = bmp.GetHicon(); IconNum = Icon.FromHandle(hIconNum);
                        }
                    }
                }
            }
            if (stay != null)
            {
                stay.Icon = (icNum & EIconNum.Notify) != 0 ? IconNum : Icon;
                stay.NiStay.Icon = stay.Icon;
            }
            if ((icNum & EIconNum.App) != 0)
            {
                if (DtPanel != null) DtPanel.Icon = IconNum;
                if (TipA != null) TipA.Icon = IconNum;
                if (FmKeyCode.This != null) FmKeyCode.This.Icon = IconNum;
                IconApp = IconNum;
                if (colorDialog != null) colorDialog.Icon = IconNum;
                if (nameDialog != null) nameDialog.Icon = IconNum;
                if (rtbDialogStay != null) rtbDialogStay.Icon = IconNum;
                if (AutoDt != null) AutoDt.Icon = IconNum;
                if (FmHotKeyMouse.This != null) FmHotKeyMouse.This.Icon = IconNum;
                if (FmMouse.This != null) FmMouse.This.Icon = IconNum;
            }
            else
            {
                if (DtPanel != null) DtPanel.Icon = Icon;
                if (TipA != null) TipA.Icon = Icon;
                if (FmKeyCode.This != null) FmKeyCode.This.Icon = Icon;
                IconApp = Icon;
                if (colorDialog != null) colorDialog.Icon = Icon;
                if (nameDialog != null) nameDialog.Icon = Icon;
                if (rtbDialogStay != null) rtbDialogStay.Icon = Icon;
                if (AutoDt != null) AutoDt.Icon = Icon;
                if (FmHotKeyMouse.This != null) FmHotKeyMouse.This.Icon = Icon;
                if (FmMouse.This != null) FmMouse.This.Icon = Icon;
            }
            MsgBoxA.MBIconTitle = IconApp; AboutC.Icon = IconApp;

            if (iBmpOld != null && iBmpOld != IconBmp) iBmpOld.Dispose();
            if (iBmpOld32 != null && iBmpOld32 != IconBmp32) iBmpOld32.Dispose();
            if (imgOld != null) imgOld.Dispose();
            if (icOld != null && icOld != Icon) ReleaseIcon(icOld, hOld);
            if (icOldNum != null && icOldNum != IconNum) ReleaseIcon(icOldNum, hOldNum);
        }

        /// <summary>
        /// Draws into 48x48 a white frame at (1,3,45,38) and a black frame at (2,4,43,36), fills
        /// (3,5,41,34) with the icon color, then scales it to 32x32.
        /// </summary>
        internal static void MakeIconBmp() {
            int x = 1, y = 3, h = 38, w = 45;
            Action Next = delegate () { ++x; ++y; w = w - 2; h = h - 2; };
            IconBmp = new Bitmap(48, 48);
            using (Graphics grph = Graphics.FromImage(IconBmp))
            {
                using (Pen penWhite = new Pen(Color.White, 1.0F))
                { grph.DrawRectangle(penWhite, x, y, w, h); }
                Next();
                using (Pen penBlack = new Pen(Color.Black, 1.0F))
                { grph.DrawRectangle(penBlack, x, y, w, h); }
                Color crRef = Color.FromArgb(IconColor); Next();
                using (SolidBrush iconBrush = new SolidBrush(crRef))
                { grph.FillRectangle(iconBrush, x, y, w, h); }
            }
            IconBmp32 = new Bitmap(32, 32);
            using (Graphics grph2 = Graphics.FromImage(IconBmp32))
            { grph2.InterpolationMode = InterpolationMode.HighQualityBicubic;
                grph2.DrawImage(IconBmp, 0, 0, IconBmp32.Width, IconBmp32.Height); }
        }

        /// <summary>
        /// Text is black when the icon color's perceived brightness is above BrightLevel.
        /// </summary>
        internal static void SetIconBright() { IconBright = ConvertColor.PerceivedBrightness(Color.FromArgb(IconColor)) > oSave.BrightLevel; }

        /// <summary>
        /// Keeps the old bitmaps until SetAppIcon has switched to the new ones, then disposes them.
        /// </summary>
        internal static void UpdateIconColor() {
            Bitmap bmpOrg = IconBmp, bmpOrg32 = IconBmp32;
            MakeIconBmp();
            SetAppIcon(); 
            if (bmpOrg != null && bmpOrg != IconBmp) bmpOrg.Dispose();
            if (bmpOrg32 != null && bmpOrg32 != IconBmp32) bmpOrg32.Dispose();
        }

        /// <summary>
        /// Maps registry style strings: "10" Fill, "6" Fit, "2" Stretch, "0" Tile when Tile is "1"
        /// and Center otherwise, "22" Span. Other values give Center, and missing values Fill.
        /// </summary>
        internal static EImageStyle DtImageViewStyle(CImage view)
        {
            EImageStyle life = EImageStyle.Fill;
            if (view != null && view.Style != null && view.Tile != null)
                switch (view.Style)
                {
                    case "10": life = EImageStyle.Fill; break;
                    case "6": life = EImageStyle.Fit; break;
                    case "2": life = EImageStyle.Stretch; break;
                    case "0": life = view.Tile == "1" ?
                            EImageStyle.Tile : EImageStyle.Center; break;
                    case "22": life = EImageStyle.Span; break;
                    default:
                        if (develop) MsgBoxA.MBox("SetRbStyle(): view.Style: " + view.Style);
                        life = EImageStyle.Center; break;
                }
            return life;
        }

        /// <summary>
        /// Requires a direction; '+' moves by one unit instead of by the icon size.
        /// </summary>
        private static bool ReadArgsMoveIcon(string[] args, int start, out object para)
        {
            para = null;
            string str0 = args[start];
            int index = start + 1;
            if (args.Length <= index)
            { ErMsg = str0 + " に続いて移動方向の指定が必要です。"; return false; }
            string str = args[index++];
            EDtIconMove eDiMove = EDtIconMove.None;
            switch (NormalizeString(str))
            {
                case "up": case "u": eDiMove = EDtIconMove.Up; break;
                case "do": case "down": case "d": eDiMove = EDtIconMove.Down; break;
                case "le": case "left": case "l": eDiMove = EDtIconMove.Left; break;
                case "ri": case "right": case "r": eDiMove = EDtIconMove.Right; break;
                default:
                    ErMsg = str0 + " に続く移動方向が不正です。値: " + str; return false;
            }
            para = new CMoveIconParameter() { Direction = eDiMove, One = str0[0] == '+' };
            return true;
        }

        /// <summary>
        /// Requires a grid side; the '+' form sets Left, which FitGridDesktopIcon receives.
        /// </summary>
        private static bool ReadArgsFitIcon(string[] args, int start, out object para)
        {
            para = null;
            string str0 = args[start];
            int index = start + 1;
            if (args.Length <= index)
            { ErMsg = str0 + " に続いて合わせる格子の位置の指定が必要です。"; return false; }

            if (DtIcon == null) new Library.DesktopIcon(true, null); // アプリ処理で未実施でもコマンド実行を可能に。
            string str = args[index++];
            EDtIconFitGrid eDiPos = EDtIconFitGrid.Near;
            switch (NormalizeString(str))
            {
                case "near": case "ne": case "n": eDiPos = EDtIconFitGrid.Near; break;
                case "up": case "u": eDiPos = EDtIconFitGrid.Up; break;
                case "down": case "do": case "d": eDiPos = EDtIconFitGrid.Down; break;
                case "left": case "le": case "l": eDiPos = EDtIconFitGrid.Left; break;
                case "ri": case "right": case "r": eDiPos = EDtIconFitGrid.Right; break;
                default:
                    ErMsg = str0 + " に続く合わせる格子の位置が不正です。値: " + str; return false;
            }
            para = new CFitIconParameter() { Position = eDiPos, Left = str0[0] == '+' };
            return true;
        }

        /// <summary>
        /// Lists the settings files for the About dialog; a file that was reinitialized is marked
        /// as not read.
        /// </summary>
        internal static void AboutSetSettings()
        {
            var ls = new List<AboutC.CStgsFile>();
            void LsAdd(string nam, DialogResult ini) { 
                var name = nam + (SerializeBinary ? null : ".xml");
                bool b = ini != DialogResult.Yes;
                ls.Add(new AboutC.CStgsFile() { Name = name, Read = b }); }
            LsAdd(xmlName, InitStgsOrCancel);
            if (stay != null) LsAdd("Stay", Stay.InitStgsOrCancel);
            if (Program.DtPanel != null) LsAdd("Panel", DesktopPanel.InitStgsOrCancel);
            AboutC.SetSettings(MyDataDir, ls.ToArray(), false);
        }

        /// <summary>
        /// Configured on first use only; shown modal unless stay mode keeps a message loop running.
        /// </summary>
        internal static void ShowAbout(IWin32Window owner)
        {
            if (AboutC.About == null)
            {
                AboutSetSettings();
                AboutC.MakeFixed("デスクトップ操作", "デスクトップの背景、アイコン、名前、仮想デスクトップを操作します。",
                    "Release", dtBuildDate);
                AboutC.Interval = oSave.AboutInterval;
                AboutC.CCpuTime.ShowExceptOverHead = oSave.AboutShowExceptOverHead;
                AboutC.CCpuTime.NumShowOverHeads = oSave.AboutNumShowOverHead;
                AboutC.Icon = IconApp != null ? IconApp : Resources.Icon;
            }
            if (stay == null)
                AboutC.ShowDialog(owner);
            else
                AboutC.Show(owner, null);
        }

        /// <summary>
        /// Reads all names again and returns true when the count or any name differs from the
        /// cached ones.
        /// </summary>
        internal static bool GetDesktopNames()
        {
            int iCount = DesktopCount; bool bChanged = DesktopNames == null || iCount != DesktopNames.Length;
            var arrayNames = new string[iCount];
            for (int i = 0; i < iCount; i++)
            {
                object p = VDManagerInternal.GetVirtualDesktopAtTh(i);
                string strName = VirtualDesktop.VirtualDtManager.GetName(p);
                arrayNames[i] = strName;
                if (!bChanged) bChanged = DesktopNames[i] != strName;
            }
            DesktopNames = arrayNames;
            return bChanged;
        }

        /// <summary>
        /// Prefers the virtual-desktop name, then the panel's stored name, then the one-based
        /// number, with the default header when the panel exists.
        /// </summary>
        internal static string DtNameDisp(int index)
        { string name = null;
            if (DesktopNames != null) { name = DesktopNames[index]; if (!string.IsNullOrEmpty(name)) return name; }
            else { var l = DesktopPanel.loDesktop; if (l != null) name = l[index].Name;
                if (name != null) return DesktopPanel.RegexUnescapeOne(name); }
            var d = DesktopPanel.DtPanel; var sName = (index + 1).ToString();
            return d == null ? sName : DesktopPanel.DefaultDesktopHeader + sName; }

        internal static void SetShell()
        {
            Shell32Shell = Activator.CreateInstance(typeShell);
        }

        /// <summary>
        /// Finds the name, size, type, modified and created columns among the first 32 by their
        /// Japanese or English headers; if any is missing, columns 0 to 4 are used.
        /// </summary>
        private static void SetShellDtFolder()
        {
            if (Shell32Shell == null) SetShell();
            ShellDtFolder = Shell32Shell.NameSpace(0);
            int i;
            for (i = 0; i < 32; i++)
            {
                string s = ShellDtFolder.GetDetailsOf(null, i).ToLower() as string;
                if (s != null) switch(s) {
                    case "名前": case "name": GdoName = i; break;
                    case "サイズ": case "size": GdoSize = i; break;
                    case "項目の種類": case "種類": case "type": GdoType = i; break;
                    case "更新日時": case "date modified": GdoModify = i; break;
                    case "作成日時": case "date created": GdoCreate = i; break; }
                if (GdoName != -1 && GdoSize != -1 && GdoType != -1 && GdoModify != -1 && GdoCreate != -1) break;
            }
            if (i >= 32)
            { if (develop) MsgBoxA.MBox("SetShellDtFolder(): 想定外のShellDtFolder.GetDetailsOf(null, column)。columnは既定値を設定。");
                GdoName = 0; GdoSize = 1; GdoType = 2; GdoModify = 3; GdoCreate = 4; }
        }

        /// <summary>
        /// Folders have Size -1 and SizeText null.
        /// </summary>
        internal class CDtItemInfo
        {
            internal string Name;
            internal DateTime Modify;
            internal DateTime Create;
            internal string SizeText;
            internal long Size;
            internal string ItemType;
        }

        /// <summary>
        /// Relative color change: Hue 20 adds 30 to the hue value, while Saturation and Luminance
        /// add their value divided by 240.
        /// </summary>
        [DataContract(Name = "ColorAdjust", Namespace = SaveNameSpace)]
        internal class CColorAdjust
        {
            [DataMember] internal float Hue;
            [DataMember] internal float Saturation;
            [DataMember] internal float Luminance;

            internal static Color AjustColor(Color color, CColorAdjust adjust)
            {
                if (adjust == null) return color;
                ConvertColor.HslFromColor(color, out double hue, out double sat, out double lum, 240d);
                return ConvertColor.oColorFromHsl(hue + adjust.Hue / 240d * 360d, sat + adjust.Saturation / 240d,
                    lum + adjust.Luminance / 240d, 255);
            }

            internal static bool Same(CColorAdjust a, CColorAdjust b)
            {
                // Equal when both are the same reference, including both null, or all three values
                // match.
                if (a == b) return true;
                if (a == null || b == null) return false;
                return a.Hue == b.Hue && a.Saturation == b.Saturation && a.Luminance == b.Luminance;
            }
        }

        /// <summary>
        /// Lists entries of the user's desktop folder with shell display and type names; when
        /// SHGetFileInfo fails, those two stay null.
        /// </summary>
        internal static List<CDtItemInfo> GetDtFolderItemsInfo()
        {
            var l = new List<CDtItemInfo>();
            var dir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var dts = System.IO.Directory.GetFileSystemEntries(dir);
            foreach (var dt in dts)
            {
                string dtNameLucid = null;
                string fType = null;
                if (NativeMethods.SHGetFileInfo(dt, 0,
                    ref shfi, shfiSize,
                    NativeMethods.SHGFI_DISPLAYNAME | NativeMethods.SHGFI_TYPENAME)
                    != IntPtr.Zero)
                { dtNameLucid = shfi.szDisplayName; fType = shfi.szTypeName; }
                var finfo = new FileInfo(dt); bool df = (finfo.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory; 
                long dtFileSize = df ? -1 : finfo.Length;
                string strFileSize = df ? null : Library.Util.sLucidSize(dtFileSize, 1024.0, 2, "B", "#,0");
                DateTime dtCreate = finfo.CreationTime; DateTime dtModify = finfo.LastWriteTime;
                l.Add(new CDtItemInfo() {
                    Name = dtNameLucid, Modify = dtModify, Create = dtCreate, SizeText = strFileSize,
                    Size = dtFileSize, ItemType = fType
                });
            }
            return l;
        }

        /// <summary>
        /// Pins or unpins one window on all desktops. The target is the window under the mouse or
        /// the foreground window, never the desktop or the panel, and an owned window is redirected
        /// to its owner after the user agrees. If pin already matches, it reports that and
        /// succeeds.
        /// </summary>
        internal static bool PinWindow(bool mouse, bool? pin, out string msg)
        {
            IntPtr hWnd;
            if (mouse) {
                hWnd = Program.GetWindowAtLoc(Cursor.Position);
                if (hWnd == IntPtr.Zero)
                { msg = "マウス位置にウインドウがありません。"; return false; }
            }
            else {
                hWnd = Library.NativeMethods.GetForegroundWindow();
                if (hWnd == IntPtr.Zero || hWnd == Library.NativeMethods.GetDesktopWindow()
                    || hWnd == Library.CDt.Desktop )
                { msg = "アクティブなウインドウがありません。"; return false; } }
            if (Program.DtPanel != null && hWnd == Program.DtPanel.Handle) { msg = "パネルを操作してはいけません。"; return false; }
            // A declined owner prompt leaves msg null and counts as success; an owner lookup error
            // fails.
            if (!AskIfOwner(hWnd, out var hOwner, out msg)) return msg == null;
            if (hOwner != IntPtr.Zero) hWnd = hOwner;

            var sb = new StringBuilder(52);
            NativeMethods.GetWindowText(hWnd, sb, 52);
            // Titles longer than 50 characters end with "…" at position 50.
            if (sb.Length > 50) sb[50] = '…';
            string strTit = sb.ToString() + "\r\n";

            bool pinned = VirtualDesktop.VirtualDtManager.IsPinnedWindow(hWnd, out msg);
            if (msg != null) { msg = strTit + "現在全デスクトップへのウインドウ表示が設定されているかどうかを取得できません。\r\n" + msg; return false; }
            if (pin != null && pin == pinned)
            { msg = strTit + "既に全デスクトップへのウインドウ表示は" + (pinned ? "設定" : "解除") + "されています。"; return true; }
            var ret = VirtualDesktop.VirtualDtManager.PinWindow(!pinned, hWnd, out var err);
            if (ret) {
                string s = !pinned ? "設定" : "解除";
                msg = strTit + "全デスクトップへの表示" + (ret ? "を" : "の") + s + (ret ? "しました。" : "ができませんでした。"); }
            else msg = "全デスクトップへの表示切替に失敗しました。\r\n" + err;
            return ret;
        }

        /// <summary>
        /// Like PinWindow, but for the whole application of the target window. An application with
        /// no taskbar main window cannot be changed; an unpin request then succeeds silently.
        /// </summary>
        internal static bool PinApplication(bool mouse, bool? pin, out string msg)
        {
            msg = null; IntPtr hWnd;
            if (mouse)
            { hWnd = Program.GetWindowAtLoc(Cursor.Position);
                if (hWnd == IntPtr.Zero) { msg = "マウス位置にウインドウがありません。"; return false; } }
                else { hWnd = NativeMethods.GetForegroundWindow();
                    if (hWnd == IntPtr.Zero || hWnd == NativeMethods.GetDesktopWindow()
                        || hWnd == CDt.Desktop )
                    { msg = "アクティブなウインドウがありません。"; return false; } }
            if (Program.DtPanel != null && hWnd == Program.DtPanel.Handle) { msg = "パネルを操作してはいけません。"; return false; }
            if (!AskIfOwner(hWnd, out var hOwner, out msg)) return msg == null;
            if (hOwner != IntPtr.Zero) hWnd = hOwner;

            bool? appPinned = IsPinApp(hWnd, out _, out string procName, out string err);
            string strTit = procName + "\r\n";
            if (!appPinned.HasValue)
            {
                if (pin == false) return true;
                msg = strTit + "ウインドウの全デスクトップ表示を" + (pin == null ? "切替" : pin == true ? "設定" : "解除") +
                    "できません。\r\nアプリはタスクバーに表示されていません。";
                return false;
            }
            bool isPinned = appPinned.Value;
            if (err != null) { msg = strTit + "現在全デスクトップへのアプリ表示が設定されているかどうかを取得できません。（設定できないアプリの可能性があります）\r\n" + err; return false; }
            if (pin != null && pin == isPinned)
            { msg = strTit + "既に全デスクトップへのアプリ表示は" + (isPinned ? "設定" : "解除") + "されています。"; return true; }
            bool ret = VirtualDesktop.VirtualDtManager.PinApp(!isPinned, hWnd, out err);
            string s = !isPinned ? "設定" : "解除";
            msg = strTit + "全デスクトップへのアプリ表示" + (ret ? "を" : "の") + s +
                (ret ? "しました。" : "ができませんでした。\r\n" + err);
            return ret;
        }

        /// <summary>
        /// Walks top-level windows in Z order and returns the first visible, uncloaked one whose
        /// frame bounds contain the point, edges included. It stops at the desktop window and
        /// returns zero when nothing matched before it.
        /// </summary>
        internal static IntPtr GetWindowAtLoc(Point loc)
        {
            int x = loc.X, y = loc.Y; var ret = IntPtr.Zero;
            var hDesktop = CDt.Desktop;
            NativeMethods.EnumWindows((hWnd, lParam) =>
            {
                if (!NativeMethods.IsWindowVisible(hWnd)) return true;
                if (hWnd == hDesktop) return false;

                int cloakOut;
                if (NativeMethods.DwmGetWindowAttribute(hWnd, NativeMethods.DWMWA.CLOAKED, out cloakOut, NativeMethods.SizeOfInt) != 0 || cloakOut != 0)
                    return true;
                var rc = new NativeMethods.RECT();
                if (NativeMethods.DwmGetWindowAttribute(hWnd, NativeMethods.DWMWA.EXTENDED_FRAME_BOUNDS, out rc, NativeMethods.RECT.SizeOf) != 0 ||
                    x < rc.Left || x > rc.Right || y < rc.Top || y > rc.Bottom)
                    return true;
                ret = hWnd;
                return false;
            }, 0);
            return ret;
        }

        /// <summary>
        /// Needs "mouse" or "active" and optionally switch (default), pin or unpin.
        /// </summary>
        private static bool ReadArgPin(string[] args, int start, out object para)
        {
            para = null;
            string str0 = args[start]; string str = NormalizeString(str0);
            int index = start + 1;
            if (args.Length <= index)
            { ErMsg = str0 + " で対象をマウス位置のウインドウにするのか、アクティブ・ウインドウにするのかの指定がありません。"; return false; }
            string[] strs = args[index].Split(',');
            if (strs.Length == 0) { ErMsg = str + " の指定が不正です。"; return false; }
            string strT = strs[0];
            bool mouse = false;
            switch (NormalizeString(strT))
            {
                case "m": case "mo": case "mouse": mouse = true; break;
                case "a": case "ac": case "active": mouse = false; break;
                default: ErMsg = str0 + " 対象をマウス位置のウインドウにするのか、アクティブ・ウインドウにするのかの指定が不正です。値: " + strT; return false;
            }
            bool? mode = null;
            if (strs.Length >= 2)
            {
                string strM = strs[1];
                switch (NormalizeString(strM))
                {
                    case "sw": case "switch": case "s": case "": mode = null; break;
                    case "pi": case "pin": case "p": mode = true; break;
                    case "un": case "unpin": case "u": mode = false; break;
                    default: ErMsg = str0 + " 設定するのか解除するのか切り替えるのかの指定が不正です。値: " + strM; return false;
                }
            }
            para = new CPinParameter() { Mouse = mouse, Pin = mode };
            return true;
        }

        private static void onSuspendResume(bool suspend)
        {
            AboutC.SuspendResume(suspend);
        }

        /// <summary>
        /// Reads raw and effective DPI of the primary screen; scale is effective over 96, so 144
        /// gives 1.5. An error leaves the scale at 1.
        /// </summary>
        private static void PrepareDpi()
        {
            Screen s = Screen.PrimaryScreen; string err;
            DpiRawStart = Library.Util.ScreenDpi(s, NativeMethods.MDT_DPI.RAW, out err);
            if (err != null && develop) MsgBoxA.MBox("PrepareDpiScaling(): ScreenDpi(RAW): " + err);
            DpiRaw = DpiRawStart;
            DpiEffective = Library.Util.ScreenDpi(s, NativeMethods.MDT_DPI.EFFECTIVE, out err);
            if (err != null && develop) MsgBoxA.MBox("PrepareDpiScaling(): ScreenDpi(EFFECTIVE): " + err);
            DpiScale = 1.0f;
            if (err == null)
            { float f = DpiEffective / cfStdDpi;
                if (f != 0) DpiScale = f; }
            DpiScaling = DpiScale != 1.0f;
        }

        /// <summary>
        /// Recursively widens list and grid columns and tab item sizes; 100 at scale 1.5 becomes
        /// 150.
        /// </summary>
        internal static void SetForDpiScaling(Control control)
        {
            foreach (Control ctl in control.Controls)
            {
                if (ctl is ListView lv)
                {
                    foreach (ColumnHeader ch in lv.Columns)
                        ch.Width = DpiScl(ch.Width);
                }
                else if (ctl is DataGridView dgv)
                {
                    foreach (DataGridViewColumn dgvc in dgv.Columns)
                        dgvc.Width = DpiScl(dgvc.Width);
                }
                else if (ctl is TabControl tab) // フォームのタブのタブ見出しが切れないようにするための対処。
                    tab.ItemSize = new Size(DpiScl(tab.ItemSize.Width), DpiScl(tab.ItemSize.Height));
                if (ctl.Controls.Count != 0) SetForDpiScaling(ctl);
            }
        }

        internal static void SetForDpiScaling(ToolStripItemCollection tsis)
        {
            foreach (ToolStripItem tsi in tsis)
            {
                ToolStripTextBox tstb = tsi as ToolStripTextBox;
                if (tstb != null)
                {
                    if (!tstb.AutoSize)
                        tstb.Width = DpiScl(tstb.Width);
                }
                else
                {
                    ToolStripMenuItem tsm = tsi as ToolStripMenuItem;
                    if (tsm != null && tsm.DropDownItems.Count > 0)
                        SetForDpiScaling(tsm.DropDownItems);
                }
            }
        }
        /// <summary>
        /// メニューをドロップダウンごと破棄する。Mono は ContextMenuStrip を components に加えず、
        /// ToolStripDropDownItem.Dispose もドロップダウンを破棄しないため、終了時のファイナライザー
        /// でテキストボックスが破棄されて例外になる。
        /// </summary>
        internal static void DisposeMenu(ToolStrip menu)
        {
            // Nested drop-downs are disposed first, then the menu itself.
            foreach (ToolStripItem tsi in menu.Items)
                if (tsi is ToolStripDropDownItem tsdi && tsdi.HasDropDownItems) DisposeMenu(tsdi.DropDown);
            menu.Dispose();
        }
        /// <summary>
        /// Math.Round rounds halves to even: at scale 1.5, 3 gives 4 and 5 gives 8; DpiUnS undoes
        /// it, so 150 gives 100.
        /// </summary>
        internal static int DpiScl(int v) { return !DpiScaling ? v : (int)Math.Round(v * DpiScale); }
        internal static int DpiUnS(int v) { return !DpiScaling ? v : (int)Math.Round(v / DpiScale); }

        /// <summary>
        /// Uses the process's main window. A tool window without the app-window style returns null,
        /// and so does a closed window (err set) or a state query error.
        /// </summary>
        internal static bool? IsPinApp(System.IntPtr hWnd, out uint procId, out string procName, out string err)
        {
            procName = null; err = null;
            if (Library.NativeMethods.GetWindowThreadProcessId(hWnd, out procId) == 0)
            { err = string.Format("ウインドウが閉じました。hWnd 0x{0:X}", hWnd.ToInt64()); return null; }
            System.IntPtr hMwnd; uint exi;
            using (var proc = System.Diagnostics.Process.GetProcessById((int)procId)) {
                procName = proc.ProcessName; hMwnd = proc.MainWindowHandle; }
            if (!(hMwnd != System.IntPtr.Zero)) return null;
            if (0 != Library.Util.GetWinExStyle(hMwnd, out exi) || !Library.Util.IsFlag(exi, NativeMethods.WS_EX_APPWINDOW) && Library.Util.IsFlag(exi, NativeMethods.WS_EX_TOOLWINDOW)) return null;
            bool pinned = VirtualDesktop.VirtualDtManager.IsPinApp(hMwnd, out err);
            if (err != null) err = string.Format("{0} hWnd 0x{1:X}, hMainWindow 0x{2:X}\r\n", procName, hWnd.ToInt64(), hMwnd.ToInt64()) +
                    " 現在全デスクトップへのアプリ表示が設定されているかどうかを取得できません。（設定できないアプリの可能性があります）\r\n" + err;
            return err != null ? null : (bool?)pinned;
        }

        /// <summary>
        /// Clears every callback so notifications stop; returns false when they were already
        /// cleared, judged by the created callback alone.
        /// </summary>
        internal static bool OffVDNotification()
        {
            if (VirtualDesktop.VirtualDtManager.ViewVirtualDesktopCreated == null) return false;
            VirtualDesktop.VirtualDtManager.ViewVirtualDesktopCreated = null;
            VirtualDesktop.VirtualDtManager.ViewVirtualDesktopDestroyBegin = null;
            VirtualDesktop.VirtualDtManager.ViewVirtualDesktopDestroyFailed = null;
            VirtualDesktop.VirtualDtManager.ViewVirtualDesktopDestroyed = null;
            VirtualDesktop.VirtualDtManager.ViewVirtualDesktopMoved = null;
            VirtualDesktop.VirtualDtManager.ViewVirtualDesktopChanged = null;
            VirtualDesktop.VirtualDtManager.ViewVirtualDesktopRenamed = null;
            VirtualDesktop.VirtualDtManager.CurrentVirtualDesktopChanged = null;
            VirtualDesktop.VirtualDtManager.WallpaperChanged = null;
            return true;
        }

        /// <summary>
        /// With an owner, asks whether to act on it instead. A refusal returns false with err null,
        /// and a lookup failure returns false with err set.
        /// </summary>
        internal static bool AskIfOwner(IntPtr hWnd, out IntPtr hOwner, out string err)
        {
            err = null;
            int i = Library.Util.GetWinOwner(hWnd, out hOwner);
            if (i != 0) { err = "ウインドウのオーナーを取得できません。" + Library.Util.sWin32Error(i);
                return false; }
            if (hOwner != IntPtr.Zero)
            {
                i = Library.Util.GetWinText(hOwner, out string strOwnText);
                strOwnText = i == 0 ? " " + strOwnText : null; 
                if (Library.MsgBoxA.MBox("このウインドウにはオーナー（0x" + hOwner.ToString("X") + strOwnText +
                        "）が設定されているため単独で設定することはできません。\r\nオーナーに対して設定しますか？", MsgBoxA.MBBtns.YesNo) != DialogResult.Yes)
                    return false;
            }
            return true;
        }
    }
}
