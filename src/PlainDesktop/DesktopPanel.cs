/*
 * Holds the state of the DesktopPanel form: fields and constants only, with no methods. Static
 * fields are shared by every instance and set up once, when the type is first used. These include
 * the desktop list, settings-seeded colours and padding, the seven tool buttons and the
 * key-command tables. Instance fields cover mouse tracking, fonts and the menus, timers and panels
 * of the form. Values copied from Properties.Settings.Default in initializers reflect the settings
 * at that moment and stay unchanged until code assigns them again. Many reference fields start
 * null, so readers must handle null until they are assigned.
 */
namespace PlainDesktop {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using Library;
    using static PlainDesktop.Constants;
    using static PlainDesktop.Properties.Settings;

    internal partial class DesktopPanel : Form {

        /// <summary>
        /// A static slot typed as the form itself, so other code can reach a panel without holding
        /// a reference of its own. All instances share this one field, so the last assignment wins.
        /// </summary>
        internal static DesktopPanel DtPanel;
        /// <summary>
        /// Starts null, not empty, so code that reads it must test for null before enumerating it.
        /// </summary>
        internal static List<CDesktop> loDesktop = null;
        /// <summary>
        /// Static and null by default, like DtIcon below, until some code assigns it.
        /// </summary>
        internal static TooltipA TipA;
        internal static DesktopIcon DtIcon;

        /// <summary>
        /// Explicitly null; any read before assignment must allow for that.
        /// </summary>
        internal static CSave oSave = null;
        /// <summary>
        /// These three static sizes start at 0, the same as the default for int. A value of 0
        /// cannot limit anything until it is given a real value.
        /// </summary>
        private static int nBtMargin = 0;
        private static int nWidthMin = 0;
        private static int nHeightMin = 0;
        /// <summary>
        /// Color is a struct, so this field holds its own copy of the setting taken when the type
        /// initialized. Later changes to Default.BtColorCurrent do not reach it unless it is
        /// assigned again.
        /// </summary>
        private static Color oBtColorCurrent = Default.BtColorCurrent;
        /// <summary>
        /// A static list of IDisposable that starts null, so it must be created before anything is
        /// added to it.
        /// </summary>
        private static List<IDisposable> loDispose = null;

        /// <summary>
        /// One declaration creates all seven static tool buttons when the type is first used, and
        /// they persist for the life of the process. Each Text joins a Constants prefix with
        /// Constants.csNumber. Only BtKeep starts visible; the other six begin hidden until code
        /// sets Visible.
        /// </summary>
        internal static ButtonA
            BtTaskView = new ButtonA {
                Name    = "BtTaskView",
                Text    = Constants.csBtNameTask + Constants.csNumber,
                Visible = false,
            },
            BtMyDesktop = new ButtonA {
                Name    = "BtMyDesktop",
                Text    = Constants.csBtNameCrcl + Constants.csNumber,
                Visible = false,
            },
            BtAutoDt = new ButtonA {
                Name    = "BtAutoDt",
                Text    = Constants.csBtNameDial + Constants.csNumber,
                Visible = false,
            },
            BtCreate = new ButtonA {
                Name    = "BtCreate",
                Text    = Constants.csBtNameCrte + Constants.csNumber,
                Visible = false,
            },
            BtRemove = new ButtonA {
                Name    = "BtRemove",
                Text    = Constants.csBtNameRmv + Constants.csNumber,
                Visible = false,
            },
            BtMinimize = new ButtonA {
                Name    = "BtMinimize",
                Text    = Constants.csBtNameMnmz + Constants.csNumber,
                Visible = false,
            },
            BtKeep = new ButtonA {
                Name    = "BtKeep",
                Text    = Constants.csBtNameKeep + Constants.csNumber,
                Visible = true,
            };

        /// <summary>
        /// A compile-time constant, so every use in the assembly is inlined as 32.
        /// </summary>
        private const int DefaultIconImageSize = 32;
        /// <summary>
        /// Null until assigned, like selectIconsSave on the next line. Both are plain arrays, so
        /// their length is fixed once they are created.
        /// </summary>
        private CDesktopIcon[] hideIconsSave;
        private CDesktopIcon[] selectIconsSave;
        /// <summary>
        /// A Japanese menu label. Its trailing space is part of the literal and is kept wherever
        /// the constant is used or joined.
        /// </summary>
        private const string csFitGrid = "格子に合わせ移動 ";

        #region [Not Read From Config]
        /// <summary>
        /// Instance fields that start at 0 for each new form, unlike the static sizes above, which
        /// all instances share.
        /// </summary>
        private int nBtMaxX;
        private int nBtMaxY;
        /// <summary>
        /// Static, so one value is shared by all panels. It starts as Guid.Empty until assigned.
        /// </summary>
        internal static Guid currentDtPrev;

        /// <summary>
        /// Starts as (0, 0). It only has meaning once a press has stored a point, which is why it
        /// sits beside the mouseMoving flag.
        /// </summary>
        private Point mouseLeftDown;
        private bool mouseMoving = false;

        /// <summary>
        /// Per instance, and seeded from settings when each form is constructed, not once per type.
        /// </summary>
        internal ButtonA.CTextEdge BtTextEdge = Default.BtTextEdge;
        /// <summary>
        /// A ButtonA reference that is null until assigned.
        /// </summary>
        private ButtonA menuOpening;

        // フォールバック
        private const int FallbackCurrent = -1; private const int FallbackCreate = -2;

        /// <summary>
        /// Shift as a Keys value. Comparing it with a Keys value that holds modifiers, such as
        /// Control.ModifierKeys, only matches when Shift is the sole modifier held.
        /// </summary>
        private const Keys ModCommonMenu = Keys.Shift;
        /// <summary>
        /// Font is IDisposable. Each Font assigned here holds a GDI+ handle until it is disposed.
        /// </summary>
        private Font ToolBtFont;
        private Font BtFont;
        /// <summary>
        /// A static bool, so it defaults to false and is shared by every instance.
        /// </summary>
        private static bool FirstTimeOrInitStgs;
        #endregion [Not Read From Config]

        /// <summary>
        /// A static array of menu items that starts null.
        /// </summary>
        private static ToolStripMenuItem[] tsmiColors;
        /// <summary>
        /// Null until filled, so a null check and a length check are not the same test.
        /// </summary>
        private static string[] fonts = null;

        /// <summary>
        /// Static and null by default, unlike the seven individually declared buttons, which exist
        /// from type initialization.
        /// </summary>
        private static ButtonA[] oaToolBts;
        /// <summary>
        /// These three statics are copied from settings at type initialization. BtColorBack is a
        /// Color struct and ColorToImageFile is an immutable string, so neither follows later
        /// setting changes on its own.
        /// </summary>
        private static Color BtColorBack = Default.BtColorBack;
        private static CColor ColorToImageView = Default.ColorToImageView;
        private static string ColorToImageFile = Default.File;
        /// <summary>
        /// Built once per type when the class initializes, and held in a static field for the
        /// process lifetime. InstalledFontCollection is IDisposable.
        /// </summary>
        private static InstalledFontCollection fontCollection = new InstalledFontCollection();
        #region 一時ファイルに保管される（保存データ扱いで個人情報を含みそうな場合）
        /// <summary>
        /// Null until assigned.
        /// </summary>
        private static string[] ToolBtTextSa = null;
        private FontDialogA fontDialog;
        /// <summary>
        /// Padding is a struct, so this is a static copy of the setting taken at type
        /// initialization.
        /// </summary>
        private static Padding BtTextPadding = Default.BtTextPadding;
        #endregion 一時ファイルに保管される（保存データ扱いで個人情報を含みそうな場合）

        /// <summary>
        /// The constant 3, used as a count limit under the name pinTryMax.
        /// </summary>
        private const int pinTryMax = 3;

        /// <summary>
        /// These three statics start null and must be assigned before their members are used.
        /// </summary>
        private static CBtConfig BtConfig = null;
        private static List<CDesktopIcon> loHideIcon = null;
        private static CDesktop IconHideDesktop = null;
        /// <summary>
        /// Holds 0f until assigned. As a float, dividing by it before then gives Infinity or NaN
        /// rather than throwing.
        /// </summary>
        private static float DpiScale;
        /// <summary>
        /// Color.Transparent has alpha 0, but it is a named colour. Color equality compares the
        /// name state too, so it is not equal to Color.FromArgb(0, 255, 255, 255), even though
        /// ToArgb() gives the same int.
        /// </summary>
        private static Color transpColor = Color.Transparent;
        /// <summary>
        /// The only bool here with a non-default start: it is true.
        /// </summary>
        private static bool Animation = true;
        /// <summary>
        /// 0 is the HRESULT success code in the Windows API.
        /// </summary>
        private const int S_OK = 0;
        /// <summary>
        /// A constant alias for the nested enum value TooltipA.SHSTOCKICONID.INFO, so uses can name
        /// it without the full qualification.
        /// </summary>
        private const TooltipA.SHSTOCKICONID SIID_INFO = TooltipA.SHSTOCKICONID.INFO;

        /// <summary>
        /// An array of menu items, null until assigned.
        /// </summary>
        private ToolStripMenuItem[] tsmiTaskbars;

        /// <summary>
        /// Tooltip text for a size input, built at compile time from joined literals with Windows
        /// \r\n line breaks. It tells the user to enter pixels as "width, height" or as a
        /// "width:height" ratio. It then lists letters A to G, which select the working area's
        /// ratio or the ratios 1:1, 4:3, √2:1, 3:2, golden ratio and 16:9. A V prefix swaps width
        /// and height.
        /// </summary>
        internal const string ReadSizeTip = "“幅、高さ”または“幅：高さ”で画素数を指定。\r\n"
            + "“幅：高さ”では幅と高さの比率を固定します。\r\n"
            + "どちらかを A にするとワーキングエリアの比率、\r\n"
            + "B で 1:1、C で 4:3、D で √2:1、E で 3:2、F で\r\n"
            + "黄金比、G で 16:9 にします。V を前に付けると\r\n"
            + "幅と高さの比率が入れ替わります。";

        /// <summary>
        /// DateTime.MinValue is the earliest value DateTime can hold, so it sorts before any real
        /// time.
        /// </summary>
        internal DateTime NotUse = DateTime.MinValue;

        #region フォーム・メニュー

        /// <summary>
        /// An instance flag that starts false.
        /// </summary>
        private bool MenuKeepOpen = false;
        /// <summary>
        /// These three static bools start false. Being static, a flag set by one panel is seen by
        /// every instance.
        /// </summary>
        private static bool ignoreLocChange;
        private static bool viewChangedReq;
        private static bool requestShow;

        /// <summary>
        /// The standard Windows Forms container for non-control components. Components added to it
        /// are disposed when it is.
        /// </summary>
        private IContainer components;
        private ToolStripMenuItem tsmiExit;
        /// <summary>
        /// Only System.Windows.Forms is imported and not System.Timers or System.Threading, so this
        /// and the other Timer fields are Windows Forms timers. They raise Tick on the UI thread
        /// and only run while Enabled.
        /// </summary>
        private Timer tmHidePanel;
        private ContextMenuStrip cmsButton;
        private ToolStripMenuItem tsmiBtName;
        private ToolStripSeparator tss01;
        private ToolStripMenuItem tsmiBtNameSet;
        private ToolStripMenuItem tsmiBtNameReset;
        private ToolStripMenuItem tsmiNamelessHeader;
        private ToolStripMenuItem tsmiNamelessSet;
        private ToolStripMenuItem tsmiNamelessReset;
        private ToolStripMenuItem tsmiBtComSize;
        private ToolStripMenuItem tsmiDtView;
        private ToolStripMenuItem tsmiSwitchDefault;
        private ToolStripMenuItem tsmiViewSetDefault;
        private ToolStripMenuItem tsmiViewResetAll;
        private ToolStripComboBox tscbNamelessHeader;
        private ContextMenuStrip cmsBtKeep;
        private ToolStripMenuItem tsmiKeep;
        private ToolStripMenuItem tsmiTopMost;
        private ToolStripMenuItem tsmiLeaveMinimize;
        private ToolStripMenuItem tsmiLeaveClose;
        private ToolStripMenuItem tsmiBtView;
        private ToolStripMenuItem tsmiBtViewRegist;
        private ToolStripMenuItem tsmiBtViewColorSelect;
        private ToolStripMenuItem tsmiBtViewReset;
        private ToolStripMenuItem tsmiBtRemove;
        private ToolStripMenuItem tsmiViewColorDefaultSelect;
        /// <summary>
        /// A Windows Forms timer, like tmHidePanel; it ticks only while enabled, on the UI thread.
        /// </summary>
        private Timer tmPin;
        private ToolStripMenuItem tsmiWidthMax;
        private ToolStripTextBox tstbWidthMax;
        private ToolStripMenuItem tsmiWidthMaxSet;
        private ToolStripSeparator tss02;
        /// <summary>
        /// Internal rather than private, so code elsewhere in the assembly can reach this
        /// PictureBox directly.
        /// </summary>
        internal PictureBox pbIcon;
        private ToolStripMenuItem tsmiAdjust;
        private ToolStripMenuItem tsmiAdjustEnd;
        private ToolStripMenuItem tsmiBackColor;
        private ToolStripMenuItem tsmiForeColor;
        private ToolStripMenuItem tsmiBtColorCurrent;
        private ToolStripMenuItem tsmiBtColorMouseEnter;
        private ToolStripTextBox tsTbOpacity;
        private ToolStripTextBox tsTbToolBtText;
        private ToolStripMenuItem tsmiDevSet;
        private ToolStripSeparator tss04;
        private ToolStripTextBox tsTbToolBtSizeFactor;
        private ToolStripComboBox tsCbBtBorderCurrent;
        private ToolStripTextBox tsTbBtMarginFactor;
        private ToolStripMenuItem tsmiBtColorFocus;
        private ToolStripMenuItem tsmiBtBackColor;
        private ToolStripTextBox tsTbBtWBRatio;
        private ToolStripMenuItem tsmiBtTextCurrentDt;
        private ToolStripComboBox tscbBtTextCurrentDt;
        private ToolStripMenuItem tsmiBtTextCurrentDtSet;
        private ToolStripMenuItem tsmiViewSetAuto;
        private Timer tmView;
        private ContextMenuStrip cmsBtMyDt;
        private ToolStripMenuItem tsmiMyDtRegist;
        private ToolStripMenuItem tsmiMyDtRegistWith;
        private ToolStripSeparator tss06;
        private ToolStripMenuItem tsmiMyDtApply;
        private ToolStripMenuItem tsmiMyDtApplyCurrent;
        private ToolStripMenuItem tsmiMyDtAppend;
        private ToolStripMenuItem tsmiDisableAnimation;
        private ToolStripMenuItem tsmiBtOpenImageDir;
        private ToolStripMenuItem tsmiColor;
        private ToolStripMenuItem tsmiAdjColorInput;
        private ToolStripSeparator tss07;
        private ToolStripMenuItem tsmiFont;
        private ToolStripMenuItem tsmiDefaultFont;
        private ToolStripMenuItem tsmiToolBtFont;
        private ToolStripMenuItem tsmiMenuFont;
        private ToolStripMenuItem tsmiBtFont;
        private ToolStripMenuItem tsmiTooltipFont;
        private ToolStripMenuItem tsmiTooltipBackColor;
        private ToolStripTextBox tsTbAvertAniMax;
        private ToolStripTextBox tsTbGetDtViewDelay;
        private ToolStripMenuItem tsmiSlideShow;
        private ToolStripTextBox tsTbHideDealy;
        private ToolStripMenuItem tsmiBtSizeMin;
        private ToolStripTextBox tstbBtSizeMin;
        private ToolStripMenuItem tsmiBtSizeMinSet;
        private ToolStripTextBox tsTbBtEdgeDistance;
        private ToolStripTextBox tsTbBtEdgeSoftness;
        private ToolStripMenuItem tsmiBtViewImage;
        private ToolStripSeparator tss08;
        private ToolStripMenuItem tsmiViewImageDefault;
        private ToolStripMenuItem tsmiDtButton;
        private ToolStripSeparator tss03;
        private ToolStripMenuItem tsmiDtBtSet;
        private ToolStripTextBox tsTbImageCacheMax;
        private ToolStripMenuItem tsmiBtArrange;
        private ToolStripMenuItem tsmiViewColorDefaultInput;
        private ToolStripMenuItem tsmiBtViewColorInput;
        private ToolStripMenuItem tsmiColorMenu;
        private ToolStripMenuItem tsmiColorMenuNone;
        private ToolStripMenuItem tsmiColorMenuInput;
        private ToolStripMenuItem tsmiColorMenuSelect;
        private ToolStripMenuItem tsmiColorMenuBoth;
        /// <summary>
        /// A Panel control field, null until the form's setup code creates it.
        /// </summary>
        private Panel pnToolbar;
        private ToolStripMenuItem tsmiToolBarActiveColor;
        private ToolStripTextBox tsTbBrightLevel;
        private ToolStripMenuItem tsmiApplyViewPanelStartIf;
        private ToolStripMenuItem tsmiMenuBackColor;
        private ToolStripTextBox tstbBtName;
        private ToolStripMenuItem tsmiBtTextAlignment;
        private ToolStripMenuItem tsmiAlignTopLeft;
        private ToolStripMenuItem tsmiAlignTopCenter;
        private ToolStripMenuItem tsmiAlignTopRight;
        private ToolStripMenuItem tsmiAlignMiddleLeft;
        private ToolStripMenuItem tsmiAlignMiddleCenter;
        private ToolStripMenuItem tsmiAlignMiddleRight;
        private ToolStripMenuItem tsmiAlignBottomLeft;
        private ToolStripMenuItem tsmiAlignBottomCenter;
        private ToolStripMenuItem tsmiAlignBottomRight;
        private ToolStripTextBox tsTbBtTextPadding;
        private ToolStripMenuItem tsmiRestart;
        private ToolStripMenuItem tsmiDtBtImage;
        private ToolStripMenuItem tsmiDtBtColor;
        private ToolStripMenuItem tsmiDtBtNone;
        private ToolStripMenuItem tsmiBtTextAlignLeft;
        private ToolStripTextBox tsTbImageCacheImgSz;
        private ToolStripSeparator tss10;
        private ToolStripMenuItem tsmiDtBtBack;
        private ToolStripSeparator tss11;
        private ToolStripMenuItem tsmiInitialize;
        private ToolStripMenuItem tsmiReadImagePanelStart;
        private ToolStripMenuItem tsmiDtBtName;
        private ToolStripMenuItem tsmiBtNameShow;
        private ToolStripMenuItem tsmiBtTextEdge;
        private ToolStripMenuItem tsmiBtTextBack;
        /// <summary>
        /// Internal, like pbIcon, so other types in the assembly can reach this context menu.
        /// </summary>
        internal ContextMenuStrip cmsPanel;
        private ToolStripMenuItem tsmiBtTextFont;
        private ToolStripMenuItem tsmiBtFocusClick;
        private ToolStripMenuItem tsmiBtNameResetAll;
        private ToolStripMenuItem tsmiHelp;
        private ToolStripMenuItem tsmiOpenHelp;
        private ToolStripMenuItem tsmiAboutThis;
        private ToolStripMenuItem tsmiMyDtReset;
        private ToolStripSeparator tss12;
        private ToolStripSeparator tss13;
        private ToolStripSeparator tss14;
        private ToolStripSeparator tss15;
        private ToolStripTextBox tsTbTipPathLenMax;
        private ToolStripSeparator tss16;
        private ToolStripMenuItem tsmiClosePanel;
        private ToolStripMenuItem tsmiMinimize;
        private ToolStripComboBox tsCbBtBorder;
        private ToolStripTextBox tsTbMyDtBankSize;
        private ToolStripMenuItem tsmiMyDtBank;
        private ToolStripMenuItem tsmiMyDtName;
        private ToolStripTextBox tsTbMyDtName;
        private ToolStripMenuItem tsmiMyDtNameSet;
        private ToolStripMenuItem tsmiMyDtNameReset;
        private ToolStripMenuItem tsmiMyDtRevert;
        private ToolStripMenuItem tsmiShowButton;
        private ToolStripMenuItem tsmiToolbar;
        private ToolStripMenuItem tsmiShowToolbar;
        private ToolStripSeparator tss17;
        private ToolStripMenuItem tsmiToolBtSet;
        private ToolStripMenuItem tsmiTaskbar;
        private ToolStripMenuItem tsmiBarShow;
        private ToolStripSeparator tss18;
        private ToolStripMenuItem tsmiBarNumber;
        private ToolStripMenuItem tsmiBarNumTotal;
        private ToolStripMenuItem tsmiBarName;
        private ToolStripMenuItem tsmiBarNameNumTotal;
        private ToolStripMenuItem tsmiBarMyName;
        private ToolStripSeparator tss19;
        private ToolStripMenuItem tsmiBarNameNumber;
        private ToolStripMenuItem tsmiKeyCmd;
        private ToolStripMenuItem tsmiKeyCmdEnable;
        private ToolStripSeparator tss20;
        private ToolStripMenuItem tsmiToolBtReset;
        private ToolStripMenuItem tsmiIcon;
        private ToolStripMenuItem tsmiIconShow;
        private ToolStripMenuItem tsmiIconBack;
        private ToolStripMenuItem tsmiIconSave;
        private ToolStripMenuItem tsmiIconShowLayout;
        private ToolStripMenuItem tsmiDesktopIcon;
        private ToolStripMenuItem tsmiIconEachDt;
        private ToolStripMenuItem tsmiDtIconLayout;
        private ToolStripMenuItem tsmiDtIconRefresh;
        private ToolStripMenuItem tsmiIconEditLayout;
        private ToolStripMenuItem tsmiIconNameRight;
        private ToolStripMenuItem tsmiIconSize;
        private ToolStripMenuItem tsmiIconSizeMax;
        private ToolStripMenuItem tsmiIconSizeBigger;
        private ToolStripMenuItem tsmiIconSize5;
        private ToolStripMenuItem tsmiIconSizeSmaller;
        private ToolStripMenuItem tsmiIconSizeMin;
        private ToolStripMenuItem tsmiDtIconSize;
        private ToolStripMenuItem tsmiDtIconStyle;
        private ToolStripSeparator tss22;
        private ToolStripMenuItem tsmiDtIconHideMenu;
        private ToolStripMenuItem tsmiIconHide;
        private ToolStripSeparator tss23;
        private ToolStripMenuItem tsmiMyDtAdd;
        private ToolStripMenuItem tsmiMyDtDelete;
        private ToolStripMenuItem tsmiMyDtOrder;
        private ToolStripSeparator tss21;
        private ToolStripSeparator tss24;
        private ToolStripMenuItem tsmiIconSize6;
        private ToolStripMenuItem tsmiIconSize4;
        private ToolStripMenuItem tsmiIconTate;
        private ToolStripMenuItem tsmiIconYoko;
        private ToolStripSeparator tss25;
        private ToolStripMenuItem tsmiIconNaname;
        private ToolStripMenuItem tsmiIconLineupBack;
        private ToolStripMenuItem tsmiIconSize3;
        private ToolStripMenuItem tsmiIconSize2;
        private ToolStripMenuItem tsmiIconSize1;
        private ToolStripMenuItem tsmiIconAll;
        private ToolStripMenuItem tsmiIconSort;
        private ToolStripMenuItem tsmiIconSortIndex;
        private ToolStripMenuItem tsmiIconSortName;
        private ToolStripMenuItem tsmiIconSortX;
        private ToolStripMenuItem tsmiIconSortY;
        private ToolStripMenuItem tsmiIconSortDistance;
        private ToolStripMenuItem tsmiIconSwSelected;
        private ToolStripSeparator tss26;
        private ToolStripMenuItem tsmiIconFitGrid;
        private ToolStripMenuItem tsmiIconFitNear;
        private ToolStripMenuItem tsmiIconFitUp;
        private ToolStripMenuItem tsmiIconFitDown;
        private ToolStripMenuItem tsmiIconFitLeft;
        private ToolStripMenuItem tsmiIconFitRight;
        private ToolStripMenuItem tsmiDtIconDistance;
        private ToolStripTextBox tsTbDtIconDistance;
        private ToolStripMenuItem tsmiDtIconDistSet;
        private ToolStripMenuItem tsmiDtIconOffset;
        private ToolStripTextBox tsTbDtIconOffset;
        private ToolStripMenuItem tsmiDtIconOfsSet;
        private ToolStripMenuItem tsmiSerializeBin;
        private ToolStripMenuItem tsmiDtIconWarn;
        private ToolStripMenuItem tsmiDtIconSort;
        private ToolStripSeparator tss27;
        private ToolStripMenuItem tsmiIconSizeShell;
        private ToolStripMenuItem tsmiIconSizeShellLarge;
        private ToolStripMenuItem tsmiIconSizeShellMedium;
        private ToolStripMenuItem tsmiIconSizeShellSmall;
        private ToolStripMenuItem tsmiDtIconShProc;
        private ToolStripMenuItem tsmiDtIconShApply;
        private ToolStripMenuItem tsmiDtIconShLup;
        private ToolStripMenuItem tsmiDtIconShMove;
        private ToolStripMenuItem tsmiDtIconShBackLF;
        private ToolStripMenuItem tsmiDtIconShSize;
        private ToolStripMenuItem tsmiDtIconShBackA;
        private ToolStripMenuItem tsmiDtIconShSwHide;
        private ToolStripMenuItem tsmiIconSize7;
        private ToolStripMenuItem tsmiTooltip;
        private ToolStripMenuItem tsmiTtShowAlways;
        private ToolStripMenuItem tsmiTtNotHideMouseIn;
        private ToolStripMenuItem tsmiTtNotHideDuration;
        private ToolStripMenuItem tsmiTtLeft;
        private ToolStripMenuItem tsmiTtCenter;
        private ToolStripMenuItem tsmiTtRight;
        private ToolStripMenuItem tsmiTtMenuSame;
        private ToolStripMenuItem tsmiTtMenuLeft;
        private ToolStripMenuItem tsmiTtMenuCenter;
        private ToolStripMenuItem tsmiTtMenuRight;
        private ToolStripMenuItem tsmiKeyCmdAll;
        private ToolStripMenuItem tsmiKeyCmdEdit;
        private ToolStripMenuItem tsmiMenuIconSelect;
        private ToolStripMenuItem tsmiIconSelect;
        private ToolStripMenuItem tsmiIconSelectAll;
        private ToolStripSeparator tss30;
        private ToolStripMenuItem tsmiDtIconShSwSelect;
        private ToolStripMenuItem tsmiIconSlSort;
        private ToolStripMenuItem tsmiMenu;
        private ToolStripMenuItem tsmiMenuAck;
        private ToolStripMenuItem tsmiMenuAckFull;
        private ToolStripMenuItem tsmiMenuAckExcept;
        private ToolStripMenuItem tsmiMenuAckNone;
        private ToolStripMenuItem tsmiBtKeepTopMost;
        private ToolStripTextBox tsTbTtShowDuration;
        private ToolStripTextBox tsTbTtShowDelay;
        private ToolStripTextBox tsTbTtShowOpaTime;
        private ToolStripTextBox tsTbTtHideDelay;
        private ToolStripTextBox tsTbTtHideOpaTime;
        private ToolStripTextBox tsTbTtOpaInterval;
        private ToolStripSeparator tss28;
        private ToolStripMenuItem tsmiTtSet;
        private ToolStripMenuItem tsmiTtPosition;
        private ToolStripMenuItem tsmiTtPositionMenu;
        /// <summary>
        /// One of the few internal menu fields, and open to code elsewhere in the assembly.
        /// </summary>
        internal ToolStripMenuItem tsmiTtEnabled;
        private ToolStripMenuItem tsmiMenuMyDtApply;
        private ToolStripMenuItem tsmiMyDtApplyDt;
        private ToolStripMenuItem tsmiPanelDtStgsMode;
        private ToolStripMenuItem tsmiMenuMyDtPrepare;
        private ToolStripMenuItem tsmiStartup;
        private ToolStripMenuItem tsmiStartPanel;
        private ToolStripMenuItem tsmiRefreshLayout;
        private ToolStripMenuItem tsmiRefreshSize;
        private ToolStripMenuItem tsmiRefreshName;
        private ToolStripMenuItem tsmiIconFont;
        private ToolStripSeparator tss29;
        private ToolStripMenuItem tsmiIconNum;
        private ToolStripMenuItem tsmiIconNumNotify;
        private ToolStripMenuItem tsmiIconNumPanel;
        private ToolStripMenuItem tsmiIconNumApp;
        private ToolStripMenuItem tsmiOther;
        private ToolStripMenuItem tsmiIconColor;
        private ToolStripMenuItem tsmiDtIconName1;
        private ToolStripMenuItem tsmiDtIconName2;
        private ToolStripMenuItem tsmiDtIconName3;
        private ToolStripSeparator tss31;
        private ToolStripMenuItem tsmiDtIconShName;
        private ToolStripMenuItem tsmiShowTipDetail;
        private ToolStripSeparator tss32;
        private ToolStripMenuItem tsmiRefreshNow;
        private ToolStripMenuItem tsmiBtMove;
        private ToolStripMenuItem tsmiDtIconHide;
        private ToolStripMenuItem tsmiDtIconHidePos;
        private Timer tmIconMove;
        private ToolStripMenuItem tsmiDtIconShHideMove;
        private ToolStripMenuItem tsmiDtIconName4;
        private ToolStripMenuItem tsmiMenuIconMove;
        private ToolStripMenuItem tsmiIconMove;
        private ToolStripMenuItem tsmiIconMoveUp;
        private ToolStripMenuItem tsmiIconMoveDown;
        private ToolStripMenuItem tsmiIconMoveLeft;
        private ToolStripMenuItem tsmiIconMoveRight;
        private ToolStripMenuItem tsmiBarTotalName;
        private ToolStripMenuItem tsmiIconSortUpdate;
        private ToolStripMenuItem tsmiIconSortCreate;
        private ToolStripMenuItem tsmiIconSortSize;
        private ToolStripMenuItem tsmiIconSortType;
        private ToolStripMenuItem tsmiMenuSortValue;
        /// <summary>
        /// Internal, so this text box can be read from outside the form's own code.
        /// </summary>
        internal ToolStripTextBox tsTbIconHideMvDelay;
        private ToolStripMenuItem tsmiFeatureIcon;
        private ToolStripMenuItem tsmiFeatureMyDt;
        private ToolStripMenuItem tsmiNormalToolbar;
        private ToolStripMenuItem tsmiKeyCmdNoKey;
        private Timer tmTransparent;
        private Timer tmToolbar;
        private ToolStripMenuItem tsmiShowTbar;
        private ToolStripMenuItem tsmiShowTbarHide;
        private ToolStripMenuItem tsmiShowTbarMouse;
        private ToolStripMenuItem tsmiShowTbarActive;
        private Timer tmLeave;
        private ToolStripMenuItem tsmiLeaveExit;
        private ToolStripMenuItem tsmiColorToImage;
        private ToolStripMenuItem tsmiFeatureAutoDt;
        private ToolStripMenuItem tsmiAutoDtStgs;
        private ToolStripMenuItem tsmiAutoOnOff;
        private ToolStripMenuItem tsmiAutoClear;
        /// <summary>
        /// Internal, like cmsPanel, so this context menu can be reached from elsewhere in the
        /// assembly.
        /// </summary>
        internal ContextMenuStrip cmsBtAutoDt;
        private ToolStripSeparator tss09;
        private ToolStripMenuItem tsmiHelpAutoDtCms;
        private ToolStripSeparator tss05;
        private ToolStripMenuItem tsmiMainMenu;
        private ToolStripMenuItem tsmiTransparentToolbar;
        private ToolStripMenuItem tsmiBtSimple;
        private ToolStripMenuItem TsmiOpenLatest;
        private ToolStripMenuItem tsmiSaveStgsPrev;
        private ToolStripMenuItem tsmiShowTbarMorA;
        #endregion フォーム・メニュー

        #region ボタン・右クリック

        /// <summary>
        /// Seven comma-separated entries, the same count as the seven tool buttons declared above.
        /// Splitting on ',' yields "[[]]", "M", "A", "☐", "☒", "⊥" and "－", the last being a
        /// full-width minus, not an ASCII hyphen.
        /// </summary>
        private const string ToolBtTextDefault = "[[]],M,A,☐,☒,⊥,－";

        /// <summary>
        /// Three static menu items in one declaration, all null until created. A ToolStripItem has
        /// only one owner, and being static, all instances share them.
        /// </summary>
        private static ToolStripMenuItem tsmiHotKey, tsmiMouse,
            TsmiHotKeyMouse;
        /// <summary>
        /// Static like the items above, and null until created.
        /// </summary>
        private static ToolStripMenuItem TsmiWithOffHkMs;
        private static ToolStripSeparator Tss0;

        /// <summary>
        /// The key-command tables are static and start null. KeyCmdLength starts at 0, so any loop
        /// bounded by it runs no times until it is set.
        /// </summary>
        private static string[] saKeyCmd = null;
        private static int KeyCmdLength = 0;
        /// <summary>
        /// Two bool arrays, null until assigned.
        /// </summary>
        private static bool[] keyCmdSave = null;
        private static bool[] keyCmdDefault = null;

        /// <summary>
        /// Per instance, unlike the static key-command arrays above.
        /// </summary>
        private ToolStripMenuItem[] tsmiKeyCmds;
        /// <summary>
        /// -1 is below any valid array index, so it serves as "no item" until a real index is
        /// stored.
        /// </summary>
        private int tsmiKeyCmdIndex = -1;

        /// <summary>
        /// Three suffix labels in full-width parentheses, meaning "(editing)", "(all)" and
        /// "(disabled)". Because the brackets are full-width, text matching must use these exact
        /// characters.
        /// </summary>
        private const string csKeyMouse = "（編集中）", csAll = "（全）", csDisabled = "（無効）";

        #endregion ボタン・右クリック

        /// <summary>
        /// DateTime.MinValue, the earliest value DateTime can hold. Time since this value is larger
        /// than any real interval, so comparisons against it give a huge span.
        /// </summary>
        private static DateTime dtKeyDown = DateTime.MinValue;
        /// <summary>
        /// Keys.None is 0, meaning no key. The field name keyDwon is used as it stands.
        /// </summary>
        private static Keys keyDwon = Keys.None;


        /// <summary>
        /// A static reference that is null until assigned.
        /// </summary>
        internal static CMyDesktopItem MyDtItem = null;

        #region 定数・スタティック
        /// <summary>
        /// An internal const, inlined as "Panel" wherever it is used in the assembly.
        /// </summary>
        internal const string xmlName = "Panel";
        /// <summary>
        /// As an unsigned hex pattern this is 0xFF000000: the top byte all ones and the low three
        /// bytes zero. In System.Drawing's ARGB int layout the top byte is alpha, so OR-ing it into
        /// a colour int gives full alpha.
        /// </summary>
        private const int cnAlpha = -16777216;
        /// <summary>
        /// Float allows leading and trailing white space, a leading sign, a decimal point and an
        /// exponent. AllowThousands adds group separators. For example, double.Parse(" -1,234.5e1
        /// ", StyleFloat, CultureInfo.InvariantCulture) gives -12345. Under another culture the
        /// group and decimal characters follow that culture instead.
        /// </summary>
        private const NumberStyles StyleFloat = NumberStyles.Float | NumberStyles.AllowThousands;
        #endregion 定数・スタティック

        /// <summary>
        /// A three-character literal, "$D$". As a const it is inlined wherever it is used.
        /// </summary>
        private const string csMyDtDate = "$D$";
    }
}
