/*
 * Defines the data-contract classes that persist the automatic desktop feature: global settings, a
 * captured window, match rules, list-view layout, detection records, color sample points, and the
 * layouts of two forms. The settings object holds the match items (LsAuto) and the detection
 * records (LsDetect). Each match item can carry a captured window and an array of color samples.
 * CAutoItem.Same compares two items field by field and only then compares their match bitmaps
 * pixel by pixel, which refills each item's cached byte array. The log line count derives the
 * character limits whenever it is assigned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Library;

namespace PlainDesktop {
/********************************************************************/

/// <summary>設定 (自動)</summary>
[DataContract(Name="AutoDesktop", Namespace="http://schemas.datacontract.org/2004/07/PlainDesktop")]
class CAutoDtStgs {
	[DataMember]	internal EAutoSaveTabPage	SaveTabPage = EAutoSaveTabPage.Full;
	[DataMember]	internal bool				Enabled;

	[DataMember]	internal bool				ModeAuto = true;
	/// <summary>
	/// Interval and delay values are decimal, and each default comes from the const beside it so
	/// other code can restore it.
	/// </summary>
	[DataMember]	internal decimal			PatrolInterval = PartolIntervalDefault;
	internal const decimal	PartolIntervalDefault = 5;
	[DataMember]	internal decimal			WinDelay = WinDelayDef;
	internal const decimal	WinDelayDef = 1;
	[DataMember]	internal bool				WinDurationOn = true;
	[DataMember]	internal decimal			WinDuration = WinDurationDef;
	internal const decimal	WinDurationDef = 15;
	[DataMember]	internal EExcept			Except = EExcept.Hidden | EExcept.My;
	[DataMember]	internal int				ExceptShort = 10;
	[DataMember]	internal EAtAuto			AtAuto = EAtAuto.Tip;
	[DataMember]	internal EAtAuto			AtError = EAtAuto.Tip;
	[DataMember]	internal bool				SoundMonitor = true;
	[DataMember]	internal Rectangle			Bounds;
	[DataMember]	internal int				TabPage;
	[DataMember]	internal DateTime			Item;
	[DataMember]	internal int				PnUpperHeight;
	[DataMember]	internal List<CAutoItem>	LsAuto;
	[DataMember]	internal bool				ModePatrol;
	[DataMember]	internal string				AtAutoSound;
	[DataMember]	internal string				AtErrorSound;
	[DataMember]	internal CAutoList			AutoList;
	[DataMember]	internal List<CAutoDtDetect> LsDetect;
	[DataMember]	internal bool				RemoveLsDetectItem = true;
	[DataMember]	internal bool				LogWritable;
	[DataMember]	internal bool				LogFold;
	[DataMember]	internal string				LogDateFormat = LogDateFormatDefault;
	internal const string LogDateFormatDefault	= "MM/dd HH:mm:ss";
	[DataMember]	internal int				LinesInfo = cnLogLines;
	[DataMember]	internal bool				LogStrictLineCount;
	/// <summary>
	/// Backing field that is not a data member; the line count is saved and restored only through
	/// the LogLines property.
	/// </summary>
	internal int LogLines_;
	/// <summary>
	/// The serializer calls this setter when it restores the value, so LogCharsMax and LogCharsLim
	/// are recomputed on load.
	/// </summary>
	[DataMember]	internal int				LogLines { get => LogLines_; set => SetLogLines(value); }
	/// <summary>
	/// For example, 1000 lines gives LogCharsMax 100000 and LogCharsLim (int)(100000 * 1.1) =
	/// 110000, a 10 percent margin above the maximum.
	/// </summary>
	void SetLogLines(int lines) {
		LogLines_ = lines;
		LogCharsMax	= lines * cnLogCharsPerLine;
		LogCharsLim	= (int)(LogCharsMax * 1.1);
		}
	/// <summary>
	/// Derived only by SetLogLines and never serialized.
	/// </summary>
	internal int LogCharsMax, LogCharsLim;
	internal const int cnLogLines			= 1000;
	internal const int cnLogCharsPerLine	= 100;
	[DataMember]	internal bool				StatusButton;
	[DataMember]	internal ELogDisp			LogDisp = ELogDisp.Color;
	[DataMember]	internal bool				LogViewChanged;
	[DataMember(Name="PickColorFixA")] internal FmPickImage.EInfoColorFix		PickColorFix;
	[DataMember(Name="PickImageFixA")] internal FmPickImage.EInfoColorFix		PickImageFix;
	[DataMember]	internal FmPickImage.EImgBorder					ImageBorder;
	[DataMember]	internal Size?				PickImageSize;
	[DataMember]	internal Color				ImageBackColor = SystemColors.ControlLight;
	[DataMember]	internal decimal			DetectKeep = 24 * 60 * 60;
	[DataMember]	internal ETimeUnit			DetectKeepUnit = ETimeUnit.Hour;
	[DataMember]	internal decimal			DetectInterval = 3 * 60 * 60;
	[DataMember]	internal ETimeUnit			DetectIntervalUnit = ETimeUnit.Hour;
	[DataMember]	internal bool				GrTranspAuto;
	[DataMember]	internal bool				GrTranspOther;
	/// <summary>変更有り (保存しない)</summary>
	internal bool	Modified;
	/// <summary>
	/// Calls SetLogLines so a newly built object has its character limits set before any log text
	/// is counted.
	/// </summary>
	internal CAutoDtStgs() { SetLogLines(cnLogLines); }
	}

/********************************************************************/

/// <summary>ウィンドウ</summary>
[DataContract(Name="Win", Namespace="http://schemas.datacontract.org/2004/07/PlainDesktop")]
class CWin {
	/// <summary>
	/// Handle, thread and process ids, window info and frame are runtime values only; just Order,
	/// Text and Visible are saved.
	/// </summary>
	internal nint hWnd;
	internal uint ThreadId, ProcessId;
	internal NativeMethods.WINDOWINFO	WinInfo;
	internal NativeMethods.RECT			ExtFrame;
	[DataMember]	internal int		Order;
	[DataMember]	internal string		Text;
	[DataMember]	internal bool		Visible;
	/// <summary>
	/// Shallow copy, so reference-type fields are shared with the source.
	/// </summary>
	internal CWin Clone() => (CWin)MemberwiseClone();
	/// <summary>
	/// Uses static flags that apply to every CWin at once.
	/// </summary>
	public override string ToString() => ToString(StrHandle, StrProcName, StrProcId);
	internal static bool	StrHandle;
	internal static bool	StrProcName;
	internal static bool	StrProcId;
	/// <summary>
	/// Builds a space-separated label that starts with "非表示" for a hidden window. For example, a
	/// visible window with strHdl set, title "Memo" and the other flags clear gives "0x1A2B Memo".
	/// With an empty title it gives "(0x1A2B 1234 name)" instead.
	/// </summary>
	internal string ToString(bool strHdl, bool strPnm, bool strPid) {
		string	para = Visible ? null: "非表示";
		// Joins parts with one space and puts none before the first part.
		void Add(string t) => para = para + (para == null ? t: " " + t);
		string XhWnd() => "0x" + hWnd.ToString("X");
		if (strHdl)	Add(XhWnd());
		if (strPid)	Add(string.Format("{0}", ProcessId));
		bool	emptyTxt = string.IsNullOrEmpty(Text);
		string	pnm = null;
		// The process name is looked up when asked for, or as a fallback label when the title is
		// empty. It stays null if ProcessId no longer names a running process.
		if (strPnm || emptyTxt) {
			try {
				// GetProcessById throws if the id no longer names a running process, so pnm stays
				// null.
				using (System.Diagnostics.Process pr = System.Diagnostics.Process.GetProcessById((int)ProcessId))	pnm = pr.ProcessName;
				}
			catch (ArgumentException) {}
			catch (InvalidOperationException) {}
			}
		// When the process name is shown, the title follows it and is skipped if empty.
		if (strPnm) {
			Add(pnm);
			if (!emptyTxt)		Add(Text);
			}
		else Add(emptyTxt ?
			string.Format("({0} {1} {2})", XhWnd(), ProcessId, pnm): Text);
		return	para;
		}
	}

/********************************************************************/

/// <summary>マッチング要素</summary>
[DataContract(Name="AutoDtItem", Namespace="http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CAutoItem {
	[DataMember]	internal string				Base;
	[DataMember]	internal bool				IsOn = true;
	[DataMember]	internal string				Name;
	[DataMember]	internal EMatch				MatchTitle = EMatch.Exact;
	[DataMember]	internal string				MatchTitleStr;
	[DataMember]	internal EMatch				MatchClass = EMatch.Exact;
	[DataMember]	internal string				MatchClassStr;
	[DataMember]	internal bool				MatchSize;
	[DataMember]	internal EMatchSize			MatchSizeKind;
	[DataMember]	internal int				MatchWidth;
	[DataMember]	internal int				MatchHeight;
	[DataMember]	internal bool				MatchLoc;
	[DataMember]	internal EMatchLoc			MatchLocKind;
	[DataMember]	internal int				MatchX;
	[DataMember]	internal int				MatchY;
	[DataMember]	internal EClient			Client;
	[DataMember]	internal EColorType			MatchColorType;
	[DataMember]	internal EColor				MatchColor;
	[DataMember]	internal int				MatchColorColor;
	[DataMember]	internal int				MatchColorX;
	[DataMember]	internal int				MatchColorY;
	[DataMember]	internal EMatchImage		MatchImage = EMatchImage.Image;
	internal const EMatchImage	MatchImageDefault = EMatchImage.Image;
	[DataMember(Name="MatchImageSizeA")] internal Size MatchImageSize = new Size(16, 16);
	[DataMember]	internal PictureBoxSizeMode	MatchImageSizeMode = PictureBoxSizeMode.CenterImage;
	[DataMember]	internal CAutoColorItem[]	MatchColorNumA;
	[DataMember]	internal int				MatchColorNumI;
	[DataMember]	internal Bitmap				MatchImageBmp;
	/// <summary>
	/// Byte cache of MatchImageBmp that is not serialized; SameMatchImageData fills it on demand
	/// and SameMatchImageBmp overwrites it.
	/// </summary>
	internal byte[]			MatchImageData;
	[DataMember]	internal EMatchData			MatchData;
	[DataMember]	internal EMatchDataKind		MatchDataKind;
	[DataMember]	internal int				MatchDataValue;
	[DataMember]	internal EMatch				MatchPath = EMatch.Exact;
	[DataMember]	internal string				MatchPathStr;
	[DataMember]	internal bool				MatchProcessName;
	[DataMember]	internal CWin				Win;
	[DataMember]	internal EDtAuto			DtAuto;
	[DataMember]	internal string				DtName;
	[DataMember]	internal int				DtNumber = 1;
	[DataMember]	internal bool				RunCmd;
	[DataMember]	internal string				RunCmdStr;
	/// <summary>
	/// Not data members, so they are empty after loading until other code sets them.
	/// </summary>
	internal string						RunCmdPath, RunCmdArgs;
	[DataMember]	internal bool				RunCmdMin;
	[DataMember]	internal bool				AtOff;
	[DataMember]	internal DateTime			Entry;
	[DataMember]	internal DateTime			Modify;
	/// <summary>
	/// Shallow copy: the bitmap, color array and Win are shared with the original.
	/// </summary>
	internal CAutoItem Clone() => (CAutoItem)MemberwiseClone();
	/// <summary>
	/// Two items match only if Entry and Name agree. When isOn is false, the IsOn state is ignored.
	/// Base, Win, Modify and RunCmdPath/RunCmdArgs are not compared.
	/// </summary>
	internal static bool Same(CAutoItem a, CAutoItem b, bool isOn) {
		if (a.Entry == b.Entry && a.Name == b.Name) {
			if (!isOn || a.IsOn == b.IsOn) {
				if (a.MatchTitle == b.MatchTitle && a.MatchTitleStr == b.MatchTitleStr &&
					a.MatchClass == b.MatchClass && a.MatchClassStr == b.MatchClassStr &&
					a.MatchSize == b.MatchSize && a.MatchSizeKind == b.MatchSizeKind &&
					a.MatchWidth == b.MatchWidth && a.MatchHeight == b.MatchHeight &&
					a.MatchLoc == b.MatchLoc && a.MatchLocKind == b.MatchLocKind &&
					a.MatchColor == b.MatchColor &&
					a.MatchImage == b.MatchImage && a.MatchImageSize == b.MatchImageSize &&
					a.MatchImageSizeMode == b.MatchImageSizeMode &&
					CAutoColorItem.Same(a.MatchColorNumA, b.MatchColorNumA) &&
					a.MatchColorNumI == b.MatchColorNumI &&
					a.MatchColorColor == b.MatchColorColor && a.MatchColorType == b.MatchColorType &&
					a.MatchColorX == b.MatchColorX && a.MatchColorY == b.MatchColorY &&

					a.Client == b.Client &&
					a.MatchX == b.MatchX && a.MatchY == b.MatchY &&
					a.MatchData == b.MatchData && a.MatchDataKind == b.MatchDataKind &&
					a.MatchDataValue == b.MatchDataValue &&
					a.MatchPath == b.MatchPath && a.MatchPathStr == b.MatchPathStr &&
					a.MatchProcessName == b.MatchProcessName &&
					a.DtAuto == b.DtAuto && a.DtName == b.DtName && a.DtNumber == b.DtNumber &&
					a.RunCmd == b.RunCmd && a.RunCmdMin == b.RunCmdMin && a.RunCmdStr == b.RunCmdStr &&
					a.AtOff == b.AtOff) {
					// The bitmap comparison runs last because it converts both images to bytes.
					return a.SameMatchImageBmp(b);
					}
				}
			}
		return false;
		}
	internal bool SameMatchImageData(byte[] bda) {
		// A ref to the field, so filling the cache here stores it on the item for later calls.
		ref byte[] a = ref MatchImageData;
		if (a == null)		a = Library.Util.BitmapBytes(MatchImageBmp);
		// Same array, or both null, counts as equal.
		if (a == bda)	return true;
		if (a == null || bda == null || bda.Length != a.Length)	return false;
		// Row stride comes from the length divided by the height, and only the first Width*3 bytes
		// of each row are compared, so row padding is ignored. For example, width 5 and height 16
		// with 256 bytes give a stride of 16, and bytes 0 to 14 of each row are checked.
		int	bw = bda.Length / MatchImageSize.Height;
		for (int row = 0; row < MatchImageSize.Height; row++) {
			int ln = row * bw;
			for (int col = 0; col < MatchImageSize.Width; col++) {
				int sb = ln + col * 3;
				for (int i = 0; i < 3; i++) {
					int si = sb + i;
					if (bda[si] != a[si])	return false;
					}
				}
			}
		return true;
		}
	/// <summary>
	/// Equal when both items hold the same Bitmap object or both have none, and unequal when only
	/// one has one or the sizes differ.
	/// </summary>
	internal bool SameMatchImageBmp(CAutoItem b) {
		Bitmap	ba = MatchImageBmp, bb = b.MatchImageBmp;
		if (ba == bb)	return true;
		if (ba == null || bb == null)	return false;
		if (ba.Width != bb.Width || ba.Height != bb.Height)	return false;
		// Refs to both items' caches: each is replaced with fresh bytes from its bitmap, so
		// comparing also updates both caches.
		ref byte[] a = ref MatchImageData, bm = ref b.MatchImageData;
		a = Library.Util.BitmapBytes(ba);
		bm = Library.Util.BitmapBytes(bb);
		// Uses the bitmap's real size and derives the stride from this item's data, then compares
		// 3 bytes per pixel as above.
		int	w = ba.Width, h = ba.Height, bw = a.Length / h;
		for (int row = 0; row < h; row++) {
			int ln = row * bw;
			for (int col = 0; col < w; col++) {
				int sb = ln + col * 3;
				for (int i = 0; i < 3; i++) {
					int si = sb + i;
					if (a[si] != bm[si])	return false;
					}
				}
			}
		return true;
		}
	/// <summary>文字列化</summary>
	public override string ToString() => "「"+ (IsOn ? "✅": "☐") +" "+ Name +"」"+ AutoDesktop.AutoDtDoStr(this);
	}

/********************************************************************/

/// <summary>リストビューのレイアウト</summary>
[DataContract(Name="AutoList", Namespace="http://schemas.datacontract.org/2004/07/PlainDesktop")]
class CAutoList {
	/// <summary>
	/// Saved list-view column widths and display order.
	/// </summary>
	[DataMember]	internal int[] ColWidth, ColOrder;
	}

/********************************************************************/

/// <summary>動作検出</summary>
[DataContract(Name="AutoDtDetect", Namespace="http://schemas.datacontract.org/2004/07/PlainDesktop")]
class CAutoDtDetect {
	/// <summary>
	/// Persisted detection entry keyed by window handle, with the name, the action text, removal
	/// and no-window flags, and their dates.
	/// </summary>
	[DataMember]	internal nint		hWnd;
	[DataMember]	internal string		Name;
	[DataMember]	internal string		Auto;
	[DataMember]	internal bool		Removed;
	[DataMember]	internal bool		NoWindow;
	[DataMember]	internal DateTime	NoWindowDate;
	[DataMember]	internal DateTime	Date;
	}

/// <summary>自動マッチング要素・色情報</summary>
[DataContract(Name="AutoColorItem", Namespace="http://schemas.datacontract.org/2004/07/PlainDesktop")]
class CAutoColorItem {
	/// <summary>
	/// Number of color sample points that Same compares.
	/// </summary>
	internal const int	cnMatchColorNum = 8;
	[DataMember]	internal EColorType		MatchColorType;
	[DataMember]	internal int			MatchColorColor;
	[DataMember]	internal int			MatchColorX;
	[DataMember]	internal int			MatchColorY;
	internal CAutoColorItem Clone() => (CAutoColorItem)MemberwiseClone();
	/// <summary>画素情報が完全同一か求める</summary>
	internal static bool Same(CAutoColorItem[] a, CAutoColorItem[] b) {
		// Both null counts as equal; only one null counts as unequal.
		if (a == null)	return b == null;
		if (b == null)	return false;
		// Compares exactly cnMatchColorNum entries, so both arrays need at least that many
		// non-null items.
		for (int i = 0; i < cnMatchColorNum; i++) {
			CAutoColorItem	ia = a[i], ib = b[i];
			if (ia.MatchColorType == ib.MatchColorType && ia.MatchColorColor == ib.MatchColorColor &&
				ia.MatchColorX == ib.MatchColorX && ia.MatchColorY == ib.MatchColorY)	continue;
			return	false;
			}
		return	true;
		}
	}

/********************************************************************/

/// <summary>ホットキー・マウス操作 フォーム</summary>
[DataContract(Name="FmHotKeyMouse", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
class CFmHotKeyMouse {
	/// <summary>
	/// Saved layout and options of the hotkey/mouse form.
	/// </summary>
	[DataMember]	internal Rectangle		Bounds;
	[DataMember]	internal int			PnUpperHeight;
	[DataMember]	internal int[]			LvHkMsColWidth, LvHkMsColOrder;
	[DataMember]	internal DateTime		LvHkMsSelected;
	[DataMember]	internal EAddType		AddType;
	[DataMember]	internal int			SortColumn;
	[DataMember]	internal SortOrder		SortOrder;
	/// <summary>
	/// Nullable flag with true as its default.
	/// </summary>
	[DataMember]	internal bool?			ULKeyMouse = true;
	[DataMember]	internal bool?			ULParameter;
	[DataMember]	internal Color			Error = SystemColors.GradientInactiveCaption;
	[DataMember]	internal bool			ShowCmdHelp = true;
	}

/// <summary>マウス操作 フォーム</summary>
[DataContract(Name="FmMouse", Namespace="http://schemas.datacontract.org/2004/07/PlainDesktop")]
class CFmMouse {
	/// <summary>
	/// Saved bounds, page and shortened-view option of the mouse form.
	/// </summary>
	[DataMember]	internal Rectangle	Bounds;
	[DataMember]	internal int		PageIndex;
	[DataMember]	internal bool		Shorten = true;
	}

/********************************************************************/
}
