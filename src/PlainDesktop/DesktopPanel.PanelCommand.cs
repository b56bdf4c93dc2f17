/*
 * Handles commands from the panel's menus and toolbar inside the DesktopPanel form, reads and
 * applies its settings, and opens, hides or closes the panel. The Read* methods parse a tool strip
 * text box into a field of the saved settings (oSave or Program.oSave) and push the new value into
 * live objects such as buttons, timers or static ButtonA settings. They report through a ref flag
 * whether the panel needs an update or the application a restart, and return false when input is
 * rejected. Setting changes are followed by SetToolStripItem and UpdateDesktopPanel, so the menu
 * checks and the layout match the saved state. DoCommandPanel is the static entry point: it
 * creates the panel form when there is none, then acts on the requested EPanelState.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;		// DataContract, DataMember
using System.Security.Cryptography;
using System.Windows.Forms;

namespace PlainDesktop
{
partial class DesktopPanel: Form
{
	/// <summary>
	/// Sets exist, and only for an existing file also its length and its last-write time as a
	/// DateTime.ToBinary value; for a missing file size and date keep what the caller passed in. It
	/// returns false only when FileInfo throws, and then the ref values may be left unchanged.
	/// </summary>
	internal static bool GetImageFileInfo(string file, ref bool exist, ref long size,
		ref long date)
	{
		try {

			FileInfo fi = new FileInfo(file);
			exist = fi.Exists;
			if (exist) {
				size = fi.Length;
				date = fi.LastWriteTime.ToBinary();
			}

		} catch(Exception ex) {

			if (Program.develop) Library.MsgBoxA.MBox(
				"GetImageFileInfo(): " + ex.Message);
			return false;
		}
		return true;
	}

// UI

	bool ReadAndSetHideDelay(ref bool update)
	{
		ToolStripTextBox tstb = tsTbHideDealy;
		// The lower bound of 1 keeps the hide timer's interval above zero, and the timer is given
		// the new value only when it changed.
		bool ok = ParseInt(tstb, true, ref oSave.HideDelay, 1, Int32.MaxValue,
			ref update, TsiName(tstb));
		if (ok && update) tmHidePanel.Interval = oSave.HideDelay;
		return ok;
	}

	/// <summary>
	/// Width is capped at the scaled maximum less the margin on both sides and height at 80% of the
	/// screen's working area. The working area's width/height ratio is passed as the first ratio
	/// preset. SizeMin keeps the raw text, which is stored only when a value changed.
	/// </summary>
	bool ReadBtSizeMin(string text, ref bool update)
	{
		Rectangle rc = Screen.FromControl(this).WorkingArea;
		string error = null;
		bool btSzMinModifyed = false;
		ReadSize(text, ref BtConfig.SizeMinW, ref BtConfig.SizeMinH,
			BtConfig.WidthMaxScl - nBtMargin - nBtMargin,
			(int)(rc.Height * 0.8f),
			(float)rc.Width / rc.Height,
			ref btSzMinModifyed, ref error, true, ref BtConfig.FixedRatio);
		if (error != null) {
			ShowErrorTip(this, error);
		} else {
			Program.ShowImageSizeTipIf(this, BtConfig.SizeMinW, BtConfig.SizeMinH);

			if (btSzMinModifyed) {
				BtConfig.SizeMin = text;
				update = true;
			}
		}
		return error == null;
	}

	/// <summary>
	/// Clamps the minimum width when the usable maximum falls below it. For example, WidthMaxScl
	/// 120 with nBtMargin 4 gives 112, so a minimum width of 150 becomes 112 and SizeMin is rebuilt
	/// as "112, H" for the unchanged height.
	/// </summary>
	void SetBtSizeMinIf()
	{
		int widthMax = BtConfig.WidthMaxScl - nBtMargin - nBtMargin;
		if (widthMax < BtConfig.SizeMinW) {
			ShowMessageTip(this, "ボタンサイズの最小幅を " + widthMax.ToString() +
				" に変更しました。");
			BtConfig.SizeMinW = widthMax;
			BtConfig.SizeMin = BtConfig.SizeMinW.ToString() + ", " +
				BtConfig.SizeMinH.ToString();
			SetToolStripItem(tstbBtSizeMin);
		}
	}

	bool ReadBtEdgeDistance(ref bool update)
	{
		ToolStripTextBox tstb = tsTbBtEdgeDistance;
		bool bSetting = false;
		// Accepts 0 to 100. The buttons for indexes 0 to Program.DesktopCount-1 are refreshed so
		// the new edge is drawn at once, which needs loDtButton to hold at least that many
		// entries.
		if (! ParseFloat(tstb, true, ref oSave.BtTextEdgeDistance, 0, 100, ref bSetting,
			TsiName(tstb))) return false;
		if (bSetting) {
			BtTextEdge.Distance = oSave.BtTextEdgeDistance;
			for (int ix = 0; ix < Program.DesktopCount; ix++)
				loDtButton[ix].Button.Refresh();
			update = true;
		}
		return true;
	}

	/// <summary>
	/// Follows the same steps as ReadBtEdgeDistance but sets the edge softness.
	/// </summary>
	bool ReadBtEdgeSoftness(ref bool update)
	{
		ToolStripTextBox tstb = tsTbBtEdgeSoftness;
		bool bSetting = false;
		if (! ParseFloat(tstb, true, ref oSave.BtTextEdgeSoftness, 0, 100, ref bSetting,
			TsiName(tstb))) return false;
		if (bSetting) {
			BtTextEdge.Softness = oSave.BtTextEdgeSoftness;
			for (int ix = 0; ix < Program.DesktopCount; ix++)
				loDtButton[ix].Button.Refresh();
			update = true;
		}
		return true;
	}

	/// <summary>
	/// Picks a starting image: the given view, else the current desktop view when it is a CImage,
	/// else the most recently used entry of DtViewImage by DateUse. For that entry it reuses a
	/// desktop's CImage with the same file name (case-insensitive, searched from the end), or else
	/// makes a new CImage holding only the file. The dialog edits imNew, which is returned on OK;
	/// any other result gives null.
	/// </summary>
	internal static CImage SelectImage(IWin32Window owner, CImage view, string title,
		bool direct)
	{
		Program.NewImageDialogIf();
		if (view == null) {
			view = CurrentDesktopView(false, false) as CImage;
			if (view == null && Program.oSave.DtViewImage.Count != 0) {
				// 最後に使用したイメージ
				string fileLast = null;
				DateTime dateLast = DateTime.MinValue;
				foreach (CViewImage vi in Program.oSave.DtViewImage) {
					DateTime dateUse = DateTime.FromBinary(vi.DateUse);
					// The null test makes the first entry count even when its DateUse equals
					// DateTime.MinValue.
					if (fileLast == null || dateUse > dateLast) {
						fileLast = vi.File;
						dateLast = dateUse;
					}
				}
				if (fileLast != null) {
					if (loDesktop != null) {
						for (int ix = loDesktop.Count - 1; ix >= 0 && view == null; ix--) {
							CImage im = loDesktop[ix].View as CImage;
							if (im != null && String.Compare(im.File, fileLast, true) == 0)
								view = im;
						}
					}
					if (view == null) view = new CImage() { File = fileLast };
				}
			}
		}
		CImage imNew = view == null ? new CImage() : NewCImage(view);
		// While the modal dialog is open, the SelectImage busy flag is set under oBusyLock and
		// ClickFocus is forced on. Afterwards the flag is cleared and ClickFocus is restored from
		// oSave.BtFocusClick when oSave exists, since this static method can run without it.
		lock (Program.oBusyLock) Program.cmdBusy[(int)ECmd.SelectImage] = true;
		Library.ButtonA.ClickFocus = true;
		DialogResult ret = Program.imageDialog.ShowDialog(owner, title, imNew, direct);
		if (oSave != null) Library.ButtonA.ClickFocus = oSave.BtFocusClick;
		lock (Program.oBusyLock) Program.cmdBusy[(int)ECmd.SelectImage] = false;
		if (ret != DialogResult.OK) return null;
		return imNew;
	}

	bool ReadImageCacheMax(ref bool update)
	{
		ToolStripTextBox tstb = tsTbImageCacheMax;
		bool bSetting = false;
		// Accepts 0 to 100 and only marks an update; no live object is changed here.
		if (! ParseInt(tstb, true, ref Program.oSave.ImageCacheMax, 0, 100, ref bSetting,
			TsiName(tstb))) return false;
		if (bSetting) update = true;
		return true;
	}

	void SetColorToolbarAndButtons()
	{
		Color bc;
		// The priority is the active-panel color first, then the transparent settings, then the
		// form's own back color.
		if (activated) {
			bc = Color.FromArgb(oSave.ToolBarColorActive);	// パネル(アプリケーション)をアクティブにしている
		} else if (oSave.Transparent) {
			if (oSave.TransparentToolbar) {
				bc = transpColor;
			} else {
				// 完全透明ではない背景色
				bc = Color.FromArgb(oSave.BackColor);
				// A color with red 0 is nudged to red 1, so (0,40,80) becomes (1,40,80). The
				// inline comment calls this a background that is not fully transparent. FromArgb
				// with three components also makes the color opaque.
				if (bc.R == 0) bc = Color.FromArgb(1, bc.G, bc.B);
			}
		} else {
			bc = BackColor;
		}
		pnToolbar.BackColor = bc;

		if (oaToolBts != null) {
			// Tool buttons get black text on backgrounds with perceived brightness above 0.5 and
			// white text otherwise.
			Color fc = Library.ConvertColor.PerceivedBrightness(bc) > 0.5 ? Color.Black :
				Color.White;
			foreach (Library.ButtonA bt in oaToolBts) {
				bt.BackColor = bc;
				bt.ForeColor = fc;
			}
		}
	}

	bool ReadAndSetBrightLevel(ref bool update)
	{
		ToolStripTextBox tstb = tsTbBrightLevel;
		bool bSetting = false;
		// The level must lie between 0 and 1. It is stored in a static on ButtonA, so it applies
		// to every such button.
		bool ret = ParseFloat(tstb, true, ref Program.oSave.BrightLevel, 0, 1, ref bSetting,
			TsiName(tstb));
		if (ret && bSetting) {
			Library.ButtonA.BrightLevel = Program.oSave.BrightLevel;
			update = true;
		}
		return ret;
	}

	bool ReadAndSetBtPadding(ref bool update)
	{
		// Expects exactly four comma-separated integers in left, top, right, bottom order, such as
		// "4, 2, 4, 2". Each may carry a sign or thousands separators, and each must be 0 to 1000.
		string[] sa = Program.NormalizeString(sSecond(tsTbBtTextPadding)).Split(',');
		if (sa.Length != 4) {
			ShowErrorTip(this, "値はカンマで区切って“左、上、右、下”\r\nで指定します。");
			return false;
		}
		NumberStyles nsty = NumberStyles.AllowLeadingWhite|NumberStyles.AllowTrailingWhite|
			NumberStyles.AllowLeadingSign| NumberStyles.AllowThousands;
		int val;
		Padding oldPadding = BtTextPadding;
		for (int ix = 0; ix < 4; ix++) {
			string s = sa[ix];
			if (! Int32.TryParse(s, nsty, null, out val)) {
				ShowErrorTip(this, TsiNameS(tsTbBtTextPadding) + "の値が不正です。" +
					"値: " + s);
				return false;
			}
			if (val < 0 || 1000 < val) {
				ShowErrorTip(this, TsiNameS(tsTbBtTextPadding) + "の値が範囲外です。" +
					"範囲: 0 から " + 1000.ToString() + "、値: " + s);
				return false;
			}

			switch (ix) {
			case 0: BtTextPadding.Left = val;	break;
			case 1: BtTextPadding.Top = val;	break;
			case 2: BtTextPadding.Right = val;	break;
			case 3: BtTextPadding.Bottom = val;	break;
			}
		}
		// The buttons get the new padding and an update is requested only when some side actually
		// differs from the old padding.
		if (oldPadding != BtTextPadding) {
			foreach (CDtButton dtb in loDtButton) dtb.Button.Padding = BtTextPadding;
			update = true;
		}
		return true;
	}

	void Restart()
	{
		this.Restart(false, false);
	}

	/// <summary>
	/// Writes the restart options into Program: "-InitializeSetting" as the arguments when init is
	/// set, otherwise none, together with the wait flag. It then closes through ExitAppli.
	/// </summary>
	void Restart(bool init, bool wait)
	{
		Program.Restart = ERestartOpt.None;
		Program.RestartArgs = init ? "-InitializeSetting" : null;
		Program.RestartWait = wait;
		ExitAppli();
	}

	bool ReadImageCacheImgSz(ref bool restart)
	{
		ToolStripTextBox tstb = tsTbImageCacheImgSz;
		bool bSetting = false;
		int lastImgSz = Program.oSave.ImageCacheImgSz;
		if (! ParseInt(tstb, true, ref Program.oSave.ImageCacheImgSz, 100, 3000, ref bSetting,
			TsiName(tstb))) return false;

		// Only raising the cache image size asks for a restart; lowering it, within 100 to 3000,
		// is only saved.
		if (bSetting && lastImgSz < Program.oSave.ImageCacheImgSz) // 大きくした場合
			restart = true;
		return true;
	}

	/// <summary>
	/// Parses "W,H" or "W:H". One side may be a preset letter a-g instead of a number: a is
	/// waRatio, b is 1, c is 4/3, d is √2, e is 3/2, f is 1.618034 and g is 16/9. A 'v' before or
	/// after the letter inverts the ratio. For example, "200,e" gives height round(200/1.5)=133 and
	/// "200,ve" gives round(200/(1/1.5))=300. Errors are reported through error and leave width and
	/// height unchanged.
	/// </summary>
	internal static void ReadSize(string text, ref int width, ref int height,
		int widthMax, int heightMax, float waRatio,
		ref bool update, ref string error,
		bool ratioEnabled, ref float? ratio)
	{
		string s = Program.NormalizeString(text);
		string[] sa = s.Split(new string[] {",", ":"}, StringSplitOptions.None);
		if (sa.Length != 2) {
			error = "値は“幅,高さ”、または“幅:高さ”で指定します。値: " + text;
			return;
		}
		// Ratio mode needs ratioEnabled and a ':' after the first character; only then is the
		// resulting ratio kept, and zero is rejected.
		bool toRatio = ratioEnabled && 0 < s.IndexOf(':');
		int val;
		int reqWidth = 0, reqHeight = 0;
		bool ratioToVertical = false;
		for (int ix = 0; ix < 2; ix++) {
			s = sa[ix].Trim();
			val = 0;
			// Only parts of one or two characters are checked for a letter. A letter at index i is
			// stored as -(i+1), so 'a' gives -1 and 'g' gives -7.
			if (0 < s.Length && s.Length <= 2) {
				char ch = s[0];
				if (s.Length == 2) {
					if (ch == 'v' || s[1] == 'v') ratioToVertical = true;
					if (ch == 'v') ch = s[1];
				}
				int ipos = "abcdefg".IndexOf(ch);
				if (ipos >= 0) val = (ipos + 1) * -1;	// -1:縦横比最小配列の 0番目、-2:1番目 ...
			}
			// Any part that is not a letter must parse as an integer. Negatives are always
			// rejected and zero too in ratio mode, so a part such as "v" alone fails here.
			if (val == 0 && (! Int32.TryParse(sa[ix], System.Globalization
				.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles
				.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign |
				System.Globalization.NumberStyles.AllowThousands,
					null, out val) ||
					(toRatio ? val <= 0 : val < 0))) {
				error = "値が不正です。値: " + text;
				return;
			}
			if (ix == 0) reqWidth	= val;
			else		reqHeight	= val;
		}
		// Both sides cannot be letters, because one number is needed to derive the other.
		if (reqWidth < 0 && reqHeight < 0) {
			error = "値が不正です。値: " + text;
			return;
		}
		float[] rats = new float[7]	// 縦横比の最小配列
			{ waRatio, 1f, 4f / 3f, (float)Math.Sqrt(2), 3f/2, 1.618034f, 16f/9};
		float? outRatio = null;
		if (reqWidth < 0) {
			// -reqWidth - 1 turns the stored -1..-7 back into array indexes 0..6. The width is
			// derived from the height.
			float rt = (ratioToVertical ? 1/rats[-reqWidth - 1] : rats[-reqWidth - 1]);
			outRatio = rt;
			reqWidth = (int)Math.Round(reqHeight * rt);
		} else if (reqHeight < 0) {
			float rt = (ratioToVertical ? 1/rats[-reqHeight - 1] : rats[-reqHeight - 1]);
			outRatio = rt;
			reqHeight = (int)Math.Round(reqWidth / rt);
		} else outRatio = (float)reqWidth / reqHeight;
		// Both limits are checked before anything is written back, so a rejected size keeps the
		// caller's values.
		if (reqWidth > widthMax) {
			error = String.Format("幅が大き過ぎます。値: {0}、範囲: {1} 以下", reqWidth,
				widthMax);
			return;
		}
		if (reqHeight > heightMax) {
			error = String.Format("高さが大き過ぎます。値: {0}、範囲: {1} 以下",
				reqHeight, heightMax);
			return;
		}

		if (!toRatio) outRatio = null;
		// The outputs change, and update is set, only when width, height or, with ratios enabled,
		// the stored ratio differ.
		if (reqWidth != width || reqHeight != height || ratioEnabled && ratio != outRatio)
		{
			update = true;
			width = reqWidth;
			height = reqHeight;
			ratio = (ratioEnabled ? outRatio : null);
		}
		// Under DPI scaling the stored width and height go through DpiScl whether or not they
		// changed in this call.
		if (Program.DpiScaling) {
			width = DpiScl(width);
			height = DpiScl(height);
		}
	}

	bool ReadTipPathLenMax(ref bool restart)
	{
		ToolStripTextBox tstb = tsTbTipPathLenMax;
		bool bSetting = false;
		// Accepts 36 to 255; any change needs a restart to take effect.
		if (! ParseInt(tstb, true, ref Program.oSave.TipPathLengthMax, 36,
			255, ref bSetting,
			TsiName(tstb))) return false;
		if (bSetting) restart = true;
		return true;
	}

	/// <summary>
	/// The new desktop takes its icon visibility, size and name position from DtIcon, with
	/// DefaultIconImageSize when DtIcon has no entries. It is appended to loDesktop and returned.
	/// </summary>
	internal static CDesktop NewDesktopAndAddLo(Guid guid)
	{
		CDesktop dtNew = new CDesktop();
		dtNew.Guid = guid;
		dtNew.ShowIcon = DtIcon.Visible;
		dtNew.IconImageSize = (DtIcon.Count == 0 ? DefaultIconImageSize : DtIcon
			.ImageSize());
		dtNew.IconNameRight = DtIcon.IsNameRight();
		loDesktop.Add(dtNew);
		return dtNew;
	}

	/// <summary>
	/// Lists, joined by "、", the uses of path as a background: the default background label first,
	/// then the name of each button's desktop whose CImage has that file. File names compare
	/// case-insensitively. It returns null when path is not used.
	/// </summary>
	internal static string DesktopNameImage(string path)
	{
		string sList = null;

		// 既定背景
		CImage im = DtPanel != null ? DtPanel.oDefaultView as CImage : null;
		if (im != null && String.Compare(path, im.File, true) == 0) sList = "既定背景";

		// デスクトップ背景
		for (int ix = 0; ix < loDtButton.Count; ix++) {
			CDesktop dt = loDtButton[ix].Desktop;
			if (dt != null) {
				im = dt.View as CImage;
				if (im != null) {	// デスクトップ(設定)のイメージ背景
					string name = RegexUnescapeOne(DesktopName(ix));
					if (String.Compare(path, im.File, true) == 0) {
						StrAddItem(ref sList, "、", name);
					}
				}
			}
		}

		return sList;
	}

	/// <summary>
	/// A null item is skipped, and the delimiter goes only between items: null then "A" gives "A",
	/// and adding "B" gives "A、B".
	/// </summary>
	internal static void StrAddItem(ref string list, string delimitter, string item)
	{
		if (item != null) {
			if (list != null) list += delimitter;
			list += item;
		}
	}

	void TscbSelectedIndexChanged(object sender, EventArgs e)
	{
		ToolStripComboBox tscb = (ToolStripComboBox)sender;
		bool update = false;
		// The context menu is closed before the change is handled. The nameless-header branch
		// never sets update, so it causes no panel update here.
		cmsPanel.Close();

		if (tscb == tsCbBtBorder || tscb == tsCbBtBorderCurrent) {
			ReadButtonBorder(tscb, ref update);
		} else if (tscb == tscbBtTextCurrentDt) {
			ReadBtTextCurrentDt(ref update);
		} else if (tscb == tscbNamelessHeader) {
			ReadAndSetNamelessHeader(tscb);
		}

		if (update) UpdateDesktopPanel();

	}

	internal static void ClosePanelForm()
	{
		CloseForm = true;
		if (DtPanel != null) DtPanel.Close();
	}

	/// <summary>
	/// Closes the Stay window when one exists, otherwise this form.
	/// </summary>
	void ExitAppli()
	{
		if (Stay.stay != null) {
			Stay.stay.Close();
		} else {
			Close();
		}
	}

	internal bool SwitchSimpleColorImage()
	{
		object bkg;
		// When the current view is an image or there is no last image, it switches to a plain
		// color from Program.DesktopColor, otherwise back to the last image. It returns true when
		// a color was applied.
		if (CurrentDesktopView(false, false) is CImage ||
			oSave.LastImage == null) {
			bkg = new CColor();
			((CColor)bkg).Argb = Program.DesktopColor.ToArgb();
		} else bkg = oSave.LastImage;

		ApplyDesktopView(bkg);
		return bkg is CColor;
	}

	void SetDtBtBack(EDtBtBack back)
	{
		// Nothing happens when the background mode is unchanged.
		if (back == oSave.DtBtBack)
			return;

		oSave.DtBtBack = back;

		CBtConfig btCfgLast = BtConfig;
		BtConfig = oSave.DtBtBack == EDtBtBack.Image ? oSave.BtConfigImage : oSave
			.BtConfigNotImage;

		// Two separate button configs exist, one for image backgrounds and one for others. Only
		// when the active object changes are edge, alignment and text background pushed to every
		// button and the dependent menu items refreshed.
		if (BtConfig != btCfgLast) {
			BtTextEdge.Edge = BtConfig.TextEdge ? Library.ButtonA.ETextEdge.White :
				Library.ButtonA.ETextEdge.None;
			foreach (CDtButton dtb in loDtButton) {
				Library.ButtonA bt = dtb.Button;
				bt.TextAlign = BtConfig.TextAlignment;
				bt.TextBack = BtConfig.TextBack;
			}
			ToolStripItem[] tsis = { tstbWidthMax, tstbBtSizeMin, tsmiBtNameShow,
				tsmiAlignTopLeft,
				tsTbBtWBRatio, tsmiBtTextEdge, tsmiBtTextBack };
			foreach (ToolStripItem tsi in tsis) SetToolStripItem(tsi);
		}
		
		SetToolStripItem(tsmiDtBtImage);
		UpdateDesktopPanel();
	}

	void SwitchShowButton()
	{
		// Hiding the buttons is refused unless the toolbar is always shown, because both must not
		// be hidden at once; showing them again is always allowed.
		if (oSave.ShowButton && oSave.ShowToolbar != EShowTbar.Show) {
			ShowErToolbarDtBt("現在、ツールバーが非表示、または、非表示になり得る設定です。" +
			"このため、デスクトップ(設定)切り替えボタンを非表示にできません。");
			return;
		}

		oSave.ShowButton = ! oSave.ShowButton;
		SetTsiEnableShowButton();
		UpdateDesktopPanel();
		SetToolStripItem(tsmiShowButton);
	}

	void SetShowToolbar(EShowTbar show)
	{
		bool showLast = oSave.showToolbar;
		oSave.ShowToolbar = show;
		bool sTbar = CurrentShowTbar();
		showTbar = sTbar;

		// When toolbar visibility changes, Top shifts by the toolbar height: up when it appears,
		// down when it hides. ignoreLocChange is set during the move and its earlier value
		// restored afterwards.
		if (sTbar != showLast) {
			bool ignoreLocChangeOld = ignoreLocChange;
			ignoreLocChange = true;
			Top += (sTbar ? -pnToolbar.Height : pnToolbar.Height);
			ignoreLocChange = ignoreLocChangeOld;
		}
		pnToolbar.Visible = oSave.showToolbar;

		UpdateDesktopPanel();

		SetToolStripItem(tsmiShowToolbar);
	}

	void SetTsiEnableShowButton()
	{
		ToolStripItem[] tsis = {
			tsmiDtBtBack, tsmiDtBtName,
			tsmiBtSizeMin,
			tsmiBtComSize, tsmiBtArrange, tsmiBtFocusClick,
			tsCbBtBorder, tsCbBtBorderCurrent,
			tsTbBtMarginFactor, 
			tsTbBtWBRatio, tsTbBtTextPadding, tsTbBtEdgeDistance, tsTbBtEdgeSoftness,
			tsmiDtBtSet
		};
		// Every listed button setting is enabled only while the desktop buttons are shown.
		foreach (ToolStripItem tsi in tsis) tsi.Enabled = oSave.ShowButton;
	}

	internal static bool DoCommandPanel(CPanelParameter paPara)
	{
		// A null parameter means Open.
		return DoCommandPanel(paPara == null ? EPanelState.Open : paPara.State, paPara);
	}

	internal static bool DoCommandPanel(EPanelState state)
	{
		return DoCommandPanel(state, null);
	}

	static bool DoCommandPanel(EPanelState state, CPanelParameter paPara)
	{
		// Close with no Stay window returns at once. With no panel, Close goes on only when
		// StartPanel is set, and SetNotUse does nothing.
		if (state == EPanelState.Close && Stay.stay == null) return true;
		if (DtPanel == null) {
			switch (state) {
			case EPanelState.Close:
				if (! Program.oSave.StartPanel) return true;
				break;
			case EPanelState.SetNotUse:
				return true;
			}
			// When another panel already holds the mutex, it returns false if that check failed or
			// errors are not shown. Otherwise it asks the user, and any answer other than No stops
			// here.
			if (Program.IsRunning(out Program.mutexDtPanel, "DesktopPanel", out Program.ErMsg)) {
				if (Program.ErMsg != null || ! Program.showError) {
					return false;
				} else if (Library.MsgBoxA.MBox("既にパネルは実行しています。重複して実行すると" +
							"\r\n不整合を生ずる恐れがあります。" +
							"\r\n\r\n中止しますか？",
						Library.MsgBoxA.MBBtns.YesNo) != DialogResult.No) {
					return true; // 外部では値は無視される
				}
			}

			if (paPara != null) Program.PanelSwStgsMode = paPara.StgsMode;

			new DesktopPanel();
			if (Exit) return true; // 外部では値は無視される
		}

		// Setup cancelled by the user ends the command without acting on the state.
		if (InitStgsOrCancel == DialogResult.Cancel) return true;

		switch (state) {
		case EPanelState.Open:
			DtPanel.Show(paPara);
			// Without a Stay window, Application.Run starts the message loop for the panel and
			// returns only when it closes.
			if (Stay.stay == null) Application.Run(DtPanel);
			break;
		case EPanelState.Hide:
			if (TipA != null) TipA.Hide();
			DtPanel.Hide();
			break;
		case EPanelState.Close:
			if (TipA != null) TipA.Hide();
			DtPanel.Close();
			break;
		case EPanelState.Minimize:
			if (TipA != null) TipA.Hide();
			// ウィンドウが表示されていない場合などに実行した時、最小化せずに
			// ウィンドウを表示する。
			if (! DtPanel.ShowInTaskbar) DtPanel.Close();
			else if (! DtPanel.Visible) DtPanel.Show(paPara);
			else DtPanel.WindowState = FormWindowState.Minimized;
			break;
		case EPanelState.Toggle:
			// Toggle shows the panel through ECmd.Panel when it needs showing. Otherwise it hides
			// the panel when Leave is Exit, or applies the Leave setting.
			if (Library.Util.bNeedShow(DtPanel))
				return Program.DoCommand(ECmd.Panel);

			if (oSave.Leave == ELeave.Exit) DtPanel.Hide();
			else SetNotUse();
			break;
		case EPanelState.SetNotUse:
			SetNotUse();
			break;
		case EPanelState.Accommodate:
			// The panel is closed only when it is minimized and not shown in the taskbar.
			if (! DtPanel.ShowInTaskbar && DtPanel.WindowState ==
				FormWindowState.Minimized) DtPanel.Close();
			break;
		default:
			if (Program.develop) Library.MsgBoxA.MBox(ECmd.Panel.ToString() +
				" コマンドで設定が未定義: " + state.ToString());
			break;
		}

		return true;
	}

	/// <summary>
	/// Applies the Leave setting (minimize, close, or exit the application); any other value only
	/// records the time. NotUse is set last in every case.
	/// </summary>
	static void SetNotUse()
	{
		if (TipA != null) TipA.Hide();
		switch (oSave.Leave) {
		case ELeave.Minimize:
			DtPanel.WindowState = FormWindowState.Minimized;
			break;
		case ELeave.Close:
			DtPanel.Close();
			break;
		case ELeave.Exit:
			DtPanel.cmsPanel.Close();
			DtPanel.ExitAppli();
			break;
		}
		DtPanel.NotUse = DateTime.Now;
	}

	void SetTextAlignment(ContentAlignment align)
	{
		if (align == BtConfig.TextAlignment) return;
		BtConfig.TextAlignment = align;

		foreach (CDtButton dtb in loDtButton) dtb.Button.TextAlign = align;
	}

	void SetTaskbar(ETaskbar taskbar)
	{
		if (taskbar == oSave.Taskbar) return;
		oSave.Taskbar = taskbar;
		SetTaskbarText();
	}

	void DropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
	{
		// MenuKeepOpen cancels one close caused by an item click. The flag is cleared on every
		// closing event, so it never carries over to a later close.
		if (MenuKeepOpen && e.CloseReason == ToolStripDropDownCloseReason.ItemClicked) {
			e.Cancel = true;
		}
		MenuKeepOpen = false;
	}

	bool OpenFileDir(string file)
	{
		// Starts explorer.exe from the Windows folder with /select,"file", which opens the
		// containing folder with the file selected. The process object is disposed at once, and
		// false is returned when the start throws.
		string expl = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),
			"explorer.exe");
		string dic = "/select," + "\"" + file + "\"";
		try {
			using (Process.Start(expl, dic)) { }
		} catch (Exception ex) {
			if (Program.develop) Library.MsgBoxA.MBox("OpenFileDir(): Process.Start()" +
				" failed.\r\n" + ex.Message);
			return false;
		}
		return true;
	}

	void SwitchBtNameShow()
	{
		BtConfig.ShowName = !BtConfig.ShowName;
		// These text settings depend on names being shown, so their menu items are refreshed after
		// the toggle.
		foreach (ToolStripItem tsi in new ToolStripItem[] { tsmiBtTextEdge, tsmiBtTextBack,
			tsmiBtTextFont, tsmiBtTextAlignment, tsmiBtNameResetAll })
			SetToolStripItem(tsi);
		UpdateDesktopPanel();
		SetToolStripItem(tsmiBtNameShow);
	}

	internal static string sDateTime(DateTime date)
	{
		// Develop mode adds milliseconds. The weekday comes from ddd under the current culture.
		string fmt = Program.develop ? "yyyy/MM/dd (ddd) HH:mm:ss.fff" :
			"yyyy/MM/dd (ddd) HH:mm:ss";
		return date.ToString(fmt);
	}

	internal void ShowTipDetailChanged()
	{
		if (DtPanel.Visible) UpdateDesktopPanel(); // デスクトップ(設定)詳細ツールチップの切り替えボタン用
		SetToolStripItem(tsmiShowTipDetail);
	}

	internal Point LocPanelTip()
	{
		Point pt = Location;
		// The tip anchor sits 10 pixels right of and below the panel's top-left corner.
		pt.Offset(10, 10);
		return pt;
	}

	void ShowErToolbarDtBt(string addMsg)
	{
		Library.MsgBoxA.MBox("ツールバーとデスクトップ(設定)切替ボタンの両方を非表示、また" +
		"は、非表示になり得る設定にすることはできません。" + "\r\n\r\n" + addMsg);
	}

	void ResetToolbarAndButton()
	{
		bool update = false;
		// The toolbar mode is always reset. The other settings are reset only when they differ
		// from the defaults, and a full rebuild happens only when text, size factor or toolbar
		// type changed.
		SetShowToolbar(EShowTbar.MouseOrActive);
		if (oSave.BtKeepTopMost) {
			oSave.BtKeepTopMost = false;
			SetToolStripItem(tsmiBtKeepTopMost);
		}
		if (oSave.TransparentToolbar) {
			oSave.TransparentToolbar = false;
			SetToolStripItem(tsmiTransparentToolbar);
			SetColorToolbarAndButtons();
		}
		if (oSave.ToolBtText != ToolBtTextDefault) {
			oSave.ToolBtText = ToolBtTextDefault;
			ToolBtTextSa = ToolBtTextDefault.Split(',');
			SetToolStripItem(tsTbToolBtText);
			update = true;
		}
		if (oSave.ToolBtSizeFactor != 1) {
			oSave.ToolBtSizeFactor = 1;
			SetToolStripItem(tsTbToolBtSizeFactor);
			update = true;
		}
		if (! oSave.NormalToolbar) {
			oSave.NormalToolbar = true;
			SetToolStripItem(tsmiNormalToolbar);
			update = true;
		}
		if (update) {
			SetToolbarAndButtons();
			UpdateDesktopPanel();
		}
	}

	internal static string MenuText(ToolStripItem tsi)
	{
		string s;
		return MenuText(tsi, out s);
	}

	static string MenuText(ToolStripItem tsi, out string accessKey)
	{
		string s = tsi.Text;
		// Cuts the text at "(&", so "Open (&O)" returns "Open" with accessKey "(&O)". Text without
		// "(&" returns trimmed with a null key.
		int ipos = s.IndexOf("(&");
		accessKey = ipos == -1 ? null : s.Substring(ipos);
		return (ipos >= 0 ? s.Substring(0, ipos) : s).TrimEnd();
	}

	void ShowInfoTipPanel(string text)
	{
		// When the panel is hidden or minimized, the tip appears just above-left of the mouse
		// cursor instead.
		Point pt = this.Visible && WindowState != FormWindowState.Minimized ? LocPanelTip() :
			new Point(Cursor.Position.X - 5, Cursor.Position.Y - 5);
		TipA.Show(this, null, text, Library.TooltipA.SHSTOCKICONID.INFO, pt);
	}

	void SetDtBtTip(CDtButton dtbt, bool cur = false)
	{
		CDesktop dt = dtbt.Desktop;
		string tip = null;
		// Without detailed tips the button's tooltip is cleared. The current desktop's button gets
		// a callback so its text is built each time it shows, and the others get fixed text.
		if (Program.oSave.ShowTipDetail) {
			if (cur) {
				TipA.SetTooltip(dtbt.Button,
					new Library.TooltipA.onTooltipShowingSIID(OnDtBtCurrent));
				return;
			}
			tip = DtBtTipText(dt, false);
		}
		Program.SetTooltip(dtbt.Button, tip);
	}

	void OnDtBtCurrent(object sender, out string title, out string tip, 
		out Library.TooltipA.SHSTOCKICONID? eSIID)
	{
		title = null;
		// The button's Tag holds its index into loDtButton. No tip is given while cmsButton is
		// open.
		tip = cmsButton.Visible ? null :
				DtBtTipText(loDtButton[(int)((Library.ButtonA)sender).Tag].Desktop, true);
		eSIID = null;
	}

	string DtBtTipText(CDesktop dt, bool curDt)
	{
		// The GUID line is left out in DtStgsMode, and the name line is added only when buttons
		// hide their names. A null tip still concatenates as an empty string.
		string tip = oSave.DtStgsMode ? null : "GUID " + dt.Guid.ToString() + "\r\n";
		if (! BtConfig.ShowName) tip += RegexUnescapeOne(dt.Name) + "\r\n";
		tip += DtViewAndIconText(dt, false, curDt); // dt の背景
		return tip;
	}

}
}
