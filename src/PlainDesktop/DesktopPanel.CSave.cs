/*
 * Defines the saved panel settings as DataContract classes written under Program.SaveNameSpace.
 * CSave is the root. It nests per-desktop entries (CDesktop), desktop-icon options
 * (CSaveDesktopIcon), one CBtConfig for image backgrounds and one for the rest, and the My Desktop
 * banks (CMyDesktop with CMyDesktopItem). Contract names and member names form the file format, so
 * renaming either breaks reading existing files. Members typed object hold CColor or CImage, which
 * is why those two types are listed as KnownType. Members without DataMember live in memory only.
 * DataContractSerializer skips constructors and field initializers when reading, so a member
 * absent from an older file comes back as false, 0 or null rather than its initializer value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Library;
using Settings = PlainDesktop.Properties.Settings;

namespace PlainDesktop
{
	internal partial class DesktopPanel : Form
	{
		/// <summary>
		/// パネルの設定。ファイル名 Panel で保存する。
		/// </summary>
		[DataContract(Name = "Panel", Namespace = Program.SaveNameSpace)]
		[KnownType(typeof(CColor))]
		[KnownType(typeof(CImage))]
		internal class CSave
		{
			[DataMember] internal string Version = null;
			[DataMember] internal string Date = null;

			//.. デスクトップ
			[DataMember] internal bool DtStgsMode;					//デスクトップ設定切替モード
			[DataMember] internal bool Fallback;					//削除時の移動先
			/// <summary>
			/// Null on a new object, so code that reads it must allow for a missing list.
			/// </summary>
			[DataMember] internal List<CDesktop> loDesktop = null;
			[DataMember] internal string DtNameless = null;			//名前の無いデスクトップの見出し（null は既定）
			/// <summary>名前の無いデスクトップの既定の見出し（空白）。保存しない。</summary>
			internal string DtNamelessDefault => "";

			//.. 背景
			[DataMember] internal object _DefaultView = null;		//既定の背景 CColor / CImage
			[DataMember] internal bool SwitchDefaultView;			//既定の背景を使用する
			[DataMember] internal bool SetViewAuto = true;			//背景を自動的に登録する
			[DataMember] internal CImage LastImage = null;
			[DataMember] internal bool ColorToImage;				//色を画像にする
			[DataMember] internal string ColorToImageDir = null;
			[DataMember] internal int ColorToImageMax = 100;		//0 以下では削除しない
			[DataMember] internal bool ApplyViewPanelStartIf;
			[DataMember] internal bool ReadImagePanelStart;
			[DataMember] internal bool SlideShow;
			/// <summary>
			/// EColorMenu values act as bits: Both is 3, so Both &amp; Select equals Select. A file
			/// lacking this member reads back as None (0), not Both.
			/// </summary>
			[DataMember] internal EColorMenu ColorMenu = EColorMenu.Both;
			[DataMember] internal bool AdjColorInput;				//色を入力で指定
			/// <summary>
			/// Milliseconds; the default waits one second.
			/// </summary>
			[DataMember] internal int GetDesktopViewDelay = 1000;	//ms

			//.. パネル
			[DataMember] internal int LocationX = Program.cnInitialLocation;
			[DataMember] internal int LocationY = Program.cnInitialLocation;	//ツールバー表示時の位置
			[DataMember] internal bool Keep;						//表示したまま
			/// <summary>
			/// Close is the zero value, so a file that lacks this member also reads back as Close.
			/// </summary>
			[DataMember] internal ELeave Leave = ELeave.Close;		//不使用時
			[DataMember] internal bool TopMost;
			[DataMember] internal bool ShowInTaskbar = true;
			[DataMember] internal ETaskbar Taskbar = ETaskbar.Number;
			/// <summary>
			/// Form opacity from 0.0 to 1.0; the default 1.0 is fully opaque.
			/// </summary>
			[DataMember] internal double Opacity = 1.0;
			[DataMember] internal bool Transparent;					//背景を透明にする
			/// <summary>
			/// Colors are stored as ARGB ints, the form Color.ToArgb gives and Color.FromArgb reads
			/// back. unchecked lets a hex literal above int.MaxValue become a negative int.
			/// </summary>
			[DataMember] internal int BackColor = unchecked((int)0xFFF0F0F0);
			[DataMember] internal int ForeColor = Program.cnAlpha;	//黒
			/// <summary>
			/// 3000 ms, three seconds.
			/// </summary>
			[DataMember] internal int HideDelay = 3000;				//ms
			[DataMember] internal bool NoConfirmDpiChanged;

			//.. ツールバー
			[DataMember] internal EShowTbar ShowToolbar = EShowTbar.MouseOrActive;
			/// <summary>ツールバーを現在表示しているか。保存しない。</summary>
			internal bool showToolbar => showTbar;
			[DataMember] internal bool NormalToolbar = true;		//右端のボタンを － × にする
			[DataMember] internal bool TransparentToolbar;
			[DataMember] internal bool BtKeepTopMost;
			/// <summary>
			/// Same ARGB int form as BackColor.
			/// </summary>
			[DataMember] internal int ToolBarColorActive = unchecked((int)0xFFB9D1EA);
			[DataMember] internal string ToolBtText = ToolBtTextDefault;
			[DataMember] internal float ToolBtSizeFactor = 1f;
			[DataMember] internal string ToolBtFont = null;
			[DataMember] internal float ToolBtFontSize = 0f;		//0 は既定
			/// <summary>
			/// Defaults to FontStyle.Regular, the enum's zero value.
			/// </summary>
			[DataMember] internal FontStyle ToolBtFontStyle;

			//.. デスクトップ切替ボタン
			[DataMember] internal bool ShowButton = true;
			/// <summary>
			/// A file without this member reads back as 0, which is None (also named Transparent),
			/// not Image.
			/// </summary>
			[DataMember] internal EDtBtBack DtBtBack = EDtBtBack.Image;
			[DataMember] internal CBtConfig BtConfigImage = null;	//背景が画像の時
			[DataMember] internal CBtConfig BtConfigNotImage = null;
			[DataMember] internal bool BtCommonSize;				//ボタンサイズを同じにする
			[DataMember] internal bool BtArrange;
			[DataMember] internal bool BtFocusClick;
			[DataMember] internal EBorder BtBorder = EBorder.Default;
			[DataMember] internal EBorder BtBorderCurrent = EBorder.Default;
			[DataMember] internal float BtMarginFactor = 1f;
			/// <summary>
			/// Copied from Settings.Default as ARGB ints each time a CSave is constructed. A value
			/// read from a file replaces it.
			/// </summary>
			[DataMember] internal int BtColorBack = Settings.Default.BtColorBack.ToArgb();
			[DataMember] internal int BtColorCurrent = Settings.Default.BtColorCurrent.ToArgb();
			[DataMember] internal string BtTextCurrent = null;		//現在デスクトップのボタンの名前の前
			[DataMember] internal string BtFont = null;
			[DataMember] internal float BtFontSize = 0f;			//0 は既定
			[DataMember] internal FontStyle BtFontStyle;
			/// <summary>
			/// Each read of Settings.Default.BtTextEdge builds a new CTextEdge, so these two lines
			/// read separate instances that hold the same defaults.
			/// </summary>
			[DataMember] internal float BtTextEdgeDistance = Settings.Default.BtTextEdge.Distance;
			[DataMember] internal float BtTextEdgeSoftness = Settings.Default.BtTextEdge.Softness;
			/// <summary>
			/// Padding(2) gives 2 on every side, so all four fields start at 2.
			/// </summary>
			[DataMember] internal int BtTextPaddingL = Settings.Default.BtTextPadding.Left;
			[DataMember] internal int BtTextPaddingT = Settings.Default.BtTextPadding.Top;
			[DataMember] internal int BtTextPaddingR = Settings.Default.BtTextPadding.Right;
			[DataMember] internal int BtTextPaddingB = Settings.Default.BtTextPadding.Bottom;

			//.. 機能
			[DataMember] internal bool FeatureDtIcon = true;		//デスクトップ・アイコン操作
			[DataMember] internal bool FeatureMyDt = true;			//マイ・デスクトップ
			[DataMember] internal CSaveDesktopIcon DtIcon = null;
			[DataMember] internal CMyDesktop MyDesktop = null;

			//.. キー操作
			[DataMember] internal CKeyCommand KeyCommand = null;
			[DataMember] internal bool KeyCmdAll;					//全キー操作有効
			[DataMember] internal bool WithOffHkMsList;				//無効なホットキー/マウスも一覧に表示
		}

		/// <summary>
		/// デスクトップ・アイコンの設定。
		/// </summary>
		[DataContract(Name = "PanelDesktopIcon", Namespace = Program.SaveNameSpace)]
		internal class CSaveDesktopIcon
		{
			[DataMember] internal bool EachDt;						//デスクトップ毎にアイコン
			[DataMember] internal bool EachDtLayout;
			[DataMember] internal bool EachDtSize;
			[DataMember] internal bool EachDtStyle;
			[DataMember] internal bool RefreshLayout;
			[DataMember] internal bool RefreshSize;
			[DataMember] internal bool RefreshName;
			[DataMember] internal bool Hide;						//個別非表示
			/// <summary>
			/// None means no destination is chosen. The other values follow the destination menu
			/// positions.
			/// </summary>
			[DataMember] internal EHideIcon HidePos = EHideIcon.None;	//個別非表示の移動先
			[DataMember] internal int HideFixedX;
			[DataMember] internal int HideFixedY;
			/// <summary>
			/// Milliseconds; 500 is half a second.
			/// </summary>
			[DataMember] internal int HideMoveDelay = 500;			//ms、正数
			[DataMember] internal List<CDesktopIcon> loHide = null;
			[DataMember] internal List<string> Names = null;		//アイコン名の表
			[DataMember] internal EDtIconSort LineupSort;
			[DataMember] internal EDtIconSort MenuSort;
			/// <summary>
			/// Nullable, so it holds a third state, null, besides true and false.
			/// </summary>
			[DataMember] internal bool? ShowMenuSortValue = null;	//☑ 全項目 ▣ 該当項目
			[DataMember] internal bool ShowMenuSelect = true;
			[DataMember] internal bool ShowMenuMove = true;
			[DataMember] internal EIconShPrc ShowProcess;			//表示したまま行う操作
			[DataMember] internal int NameLines = 2;				//名前の最大行数 1～4
			/// <summary>
			/// decimal keeps fractional values exact. Distances start at 1 and the grid offsets
			/// below start at 0.
			/// </summary>
			[DataMember] internal decimal DistanceDX = 1;			//整列と格子の間隔
			[DataMember] internal decimal DistanceDY = 1;
			[DataMember] internal decimal DistanceRX = 1;
			[DataMember] internal decimal DistanceRY = 1;
			[DataMember] internal decimal GridOffsetDX = 0;			//格子のオフセット
			[DataMember] internal decimal GridOffsetDY = 0;
			[DataMember] internal decimal GridOffsetRX = 0;
			[DataMember] internal decimal GridOffsetRY = 0;
			[DataMember] internal bool WarnLineup = true;
			[DataMember] internal bool WarnMultiLine = true;
			[DataMember] internal bool WarnOutArea = true;
		}

		/// <summary>
		/// デスクトップ切替ボタンの表示設定。背景が画像の時とそれ以外で別に持つ。
		/// </summary>
		[DataContract(Name = "ButtonConfig", Namespace = Program.SaveNameSpace)]
		internal class CBtConfig
		{
			/// <summary>
			/// Stored unscaled. The DPI-converted copy in WidthMaxScl is not a DataMember and must
			/// be recomputed after reading.
			/// </summary>
			[DataMember] internal int WidthMax;						//パネルの最大幅
			/// <summary>
			/// Kept as text. SizeMinW and SizeMinH hold the numbers read from it and are not saved.
			/// </summary>
			[DataMember] internal string SizeMin;					//ボタンサイズの最小
			[DataMember] internal bool ShowName = true;				//ボタンへの名前表示
			[DataMember] internal ContentAlignment TextAlignment;
			[DataMember] internal bool TextAlignLeft;				//左端を揃える
			[DataMember] internal bool TextBack;
			[DataMember] internal bool TextEdge;					//文字を縁取る
			[DataMember] internal float WhiteBlackRatio;			//-1.0～1.0
			internal int WidthMaxScl;								//WidthMax の DPI 換算
			internal int SizeMinW, SizeMinH;						//SizeMin から読み取る
			/// <summary>
			/// Not saved; null until a value is assigned.
			/// </summary>
			internal float? FixedRatio;								//幅：高さ
		}

		/// <summary>
		/// マイ・デスクトップ。
		/// </summary>
		[DataContract(Name = "MyDesktop", Namespace = Program.SaveNameSpace)]
		internal class CMyDesktop
		{
			/// <summary>
			/// With the default BankSize 1 and Bank 0, only the first entry of Items is in play.
			/// </summary>
			[DataMember] internal int BankSize = 1;
			[DataMember] internal int Bank;							//使用中のバンク
			[DataMember] internal CMyDesktopItem[] Items = null;	//BankSize 個
			[DataMember] internal CMyDesktopItem Revert = null;		//元に戻す
			[DataMember] internal bool ShowApply = true;			//適用の確認を表示
			[DataMember] internal bool ShowRegist = true;			//登録の確認を表示
			[DataMember] internal bool ShowMenuApplyDt = true;
			[DataMember] internal bool PrepareMenu;					//メニューを事前に準備
		}

		/// <summary>
		/// マイ・デスクトップの 1 バンク。
		/// </summary>
		[DataContract(Name = "MyDesktopItem", Namespace = Program.SaveNameSpace)]
		[KnownType(typeof(CColor))]
		[KnownType(typeof(CImage))]
		internal class CMyDesktopItem
		{
			[DataMember] internal string Name;						//NameSpecification の日付を置き換えた名前
			[DataMember] internal string NameSpecification;
			/// <summary>
			/// Restore with DateTime.FromBinary, which keeps the Kind that ToBinary stored.
			/// </summary>
			[DataMember] internal long Date;						//DateTime.ToBinary()
			[DataMember] internal CDesktop[] Dts;
			[DataMember] internal int CurrentIndex;
			[DataMember] internal object DefaultView;				//CColor / CImage
		}

		/// <summary>
		/// デスクトップ（設定）。
		/// </summary>
		[DataContract(Name = "Desktop", Namespace = Program.SaveNameSpace)]
		[KnownType(typeof(CColor))]
		[KnownType(typeof(CImage))]
		internal class CDesktop
		{
			/// <summary>
			/// Nullable, so a desktop entry can exist without a shell ID.
			/// </summary>
			[DataMember] internal Guid? Guid;
			[DataMember] internal string Name;
			[DataMember] internal object View;						//CColor / CImage
			[DataMember] internal bool ShowIcon = true;				//アイコン表示
			[DataMember] internal CDesktopIcon[] Icons;
			/// <summary>
			/// DateTime.MinValue on a new object.
			/// </summary>
			[DataMember] internal DateTime IconsDate;
			[DataMember] internal int IconImageSize;
			[DataMember] internal bool IconNameRight;
		}
	}
}
