/*
 * Runs the desktop panel's font and color menus, prunes cached single-color bitmaps, and reads
 * numeric and text settings typed into tool-strip controls. A font click goes through InputFont,
 * which shows a shared font dialog and reports whether the font changed; the handler then saves
 * the choice, builds the new Font and disposes the one it replaced. A color click finds the item's
 * position in tsmiColors, shows a picker seeded with the current ARGB value, and stores and
 * applies the result for that position. Both handlers end in RestartUpdate. The Read* helpers
 * parse one control into a setting and pass a changed flag back through the caller's update.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using IO = System.IO;

namespace PlainDesktop {
	partial class DesktopPanel : Form {
		#region FontMenu

		/// <summary>
		/// The default-font item only rewrites saved settings and needs a restart to take effect;
		/// the other font items are applied to live controls at once.
		/// </summary>
		private void FontDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			bool update = false;
			bool restart = false;
			bool diskFont = false;

			ToolStripItem tsi = e.ClickedItem;

			if (tsi == tsmiDefaultFont) {
				InputFont(tsi, ref restart);
				if (restart) {
					CFont fo = (CFont)tsi.Tag;
					// Entry 0 of fonts is the "default" choice, so it is saved as null rather than
					// as a font name.
					string f = fo.Index == 0 ? null : fonts[fo.Index];

					Program.oSave.DefaultFont = f;
					Program.oSave.DefaultFontSize = fo.Size;
					Program.oSave.DefaultFontStyle = fo.Style;
				}
			}
			else if (tsi == tsmiToolBtFont || tsi == tsmiBtFont || tsi == tsmiMenuFont || tsi == tsmiIconFont || tsi == tsmiTooltipFont) {
				bool IsDialogOK = false;
				InputFont(tsi, ref IsDialogOK);
				if (IsDialogOK) {
					CFont fo = (CFont)tsi.Tag;
					string f = fo.Index == 0 ? null : fonts[fo.Index];


					Font prev = null;
					if (tsi == tsmiToolBtFont) {
						prev = ToolBtFont;
						oSave.ToolBtFont = f;
						oSave.ToolBtFontSize = fo.Size;
						oSave.ToolBtFontStyle = fo.Style;

						ToolBtFont = Program.GetFont(f, fo.Size, fo.Style);
						SetToolbarAndButtons();
						update = true;
						// Only a size change sets diskFont, which makes the app icon rebuild after
						// the relayout.
						diskFont = (fo.Size != prev.Size);
					}
					else if (tsi == tsmiBtFont) {
						prev = BtFont;
						oSave.BtFont = f;
						oSave.BtFontSize = fo.Size;
						oSave.BtFontStyle = fo.Style;

						BtFont = Program.GetFont(f, fo.Size, fo.Style);
						// Each button's maximum size is cleared before the new font is set, so
						// SetBtSizeMinAndMargin can recompute sizes from scratch.
						foreach (CDtButton bt in loDtButton) {
							Library.ButtonA b = bt.Button;
							b.MaximumSize = sizeZero;
							b.Font = BtFont;
						}
						SetBtSizeMinAndMargin();
						update = true;
					}
					else if (tsi == tsmiMenuFont) {
						prev = Program.MenuFont;
						Program.oSave.MenuFont = f;
						Program.oSave.MenuFontSize = fo.Size;
						Program.oSave.MenuFontStyle = fo.Style;

						Program.MenuFont = Program.GetFont(f, fo.Size, fo.Style);
						Program.SetMenu(0);
					}
					else if (tsi == tsmiIconFont) {
						prev = Program.IconFont;
						Program.oSave.IconFont = f;
						Program.oSave.IconFontSize = fo.Size;
						Program.oSave.IconFontStyle = fo.Style;

						Program.IconFont = Program.GetFont(f, fo.Size, fo.Style);
						diskFont = true;
					}
					else if (tsi == tsmiTooltipFont) {
						CSaveTooltip tip = Program.oSave.Tooltip;
						tip.Font = f;
						tip.FontSize = fo.Size;
						tip.FontStyle = fo.Style;
						if (TipA != null) {
							prev = TipA.Font;
							TipA.Font = Program.GetFont(f, fo.Size, fo.Style);
						}
					}

					// The replaced font is disposed unless it is the shared FontDefault. Its first
					// entry in loDispose is removed first, so it will not be disposed a second
					// time later.
					if (!(prev is null) && prev != Program.FontDefault) {
						int n = loDispose.FindIndex(o => o == prev);
						if (n != -1) loDispose.RemoveAt(n);
						prev.Dispose();
					}
				}
			}

			RestartUpdate(restart, update);

			if (diskFont) Program.SetAppIcon();
		}

		/// <summary>
		/// The local restart is always true, so the caller's flag becomes true exactly when the
		/// dialog returns OK and reports FontUpdated. The dialog is created on first use and reused
		/// afterwards.
		/// </summary>
		private void InputFont(ToolStripItem tsmi, ref bool update) {
			bool restart = true;
			CFont of = (CFont)tsmi.Tag;

			if (fontDialog == null) {
				fontDialog = new Library.FontDialogA(fonts, fontCollection);
				fontDialog.sInfo = "サイズ 0.0 は、既定のサイズを表します。";
				
				float dpi = 96f * DpiScale;
				// Caps the size at one twentieth of the screen width, converted from pixels to
				// points. For example, 1920 px at DpiScale 1 gives 1920/20*72/96 = 72 pt. The
				// first two steps use integer division.
				fontDialog.nudSize.Maximum = (decimal)(Screen.FromControl(this).WorkingArea.Width / 20 * 72 / dpi);
			}
			fontDialog.sTitle = of.Name;
			// Label for list entry 0: for the default-font item it is the name of the built-in
			// default font; otherwise it is fonts[0].
			string s0 = (tsmi == tsmiDefaultFont) ? Program.FontDefaultDefault.Name + " 既定" : fonts[0];

			// bKeep is held true while the modal dialog is open, then restored to its earlier
			// value rather than simply cleared.
			bool bKeepOld = bKeep;
			bKeep = true;
			DialogResult r = fontDialog.ShowDialog(this, of, s0);
			bKeep = bKeepOld;

			if (r == DialogResult.OK && fontDialog.FontUpdated) {
				update |= restart;
				SetTsmiFont(tsmi);
			}
		}

		/// <summary>
		/// A restart takes precedence, so no separate relayout runs after it.
		/// </summary>
		private void RestartUpdate(bool restart, bool update) {
			if (restart) Restart();
			else if (update) UpdateDesktopPanel();	// ボタンの最大値が変わり再配置
		}
		#endregion FontMenu

		#region ColorMenu

		private void ColorDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			Keys md = ModifierKeys;
			ToolStripItem tsi = e.ClickedItem;

			bool update = false;
			bool restart = false;

			// Toggling the input mode keeps the menu open and returns before any menus are closed.
			if (tsi == tsmiAdjColorInput) {
				oSave.AdjColorInput = !oSave.AdjColorInput;
				SetToolStripItem(tsi);
				MenuKeepOpen = true;
				return;
			}
			else if (tsi is ToolStripSeparator) return;

			Program.CloseAllContextMenuStrip();

			// The index chosen here drives both switches below, so their case numbers depend on
			// the order of tsmiColors.
			int i = Array.FindIndex(tsmiColors, t => t == tsi);

			if (i == -1) {
				if (Program.develop) Library.MsgBoxA.MBox(this, "DEV ColorDropDownItemClicked(): item not found. " + tsi.Name);
				return;
			}
			int prev;

			bool bT = oSave.Transparent;
			switch (i) {
			case 1:
				// With Shift held, or while the panel is transparent, the back-color item toggles
				// transparency instead of opening a picker. So while transparent, a click turns
				// transparency off.
				if (md.HasFlag(Keys.Shift) || bT) {
					SetBackColorTransparent(!bT);
					SetToolStripItem(tsmiBackColor);
					return;
				}
				prev = BackColor.ToArgb();
				break;
			case 0: prev = ForeColor.ToArgb(); break;
			case 2: prev = oSave.ToolBarColorActive; break;
			case 3: prev = oSave.BtColorBack; break;
			case 4: prev = oSave.BtColorCurrent; break;
			case 5: prev = Program.oSave.BtColorEnter; break;
			case 6: prev = Program.oSave.BtColorFocused; break;
			case 7: prev = Program.oSave.MenuBackColor; break;
			case 8: prev = Program.oSave.Tooltip.BackColor; break;
			case 9: prev = Program.IconColor; break;
			default:
				if (Program.develop) Library.MsgBoxA.MBox(this, "ColorDropDownItemClicked(): TODO! " + tsi.Name);
				return;
			}

			bool bKeepOld = bKeep;
			bKeep = true;

			// The item name without its four-character "tsmi" prefix is passed to the picker as
			// its label.
			string str = tsi.Name.Substring("tsmi".Length);
			Nullable<Color> cv = Color.FromArgb(prev);
			bool ret = oSave.AdjColorInput ?
				Program.InputColor(this, ref cv, str) :
				Program.SelectColor(this, ref cv, str, false);
			bKeep = bKeepOld;

			// ユーザーは色の変更をキャンセルした
			if (!ret || !cv.HasValue) return;
			
			Color cvn = cv.Value;
			int updated = cvn.ToArgb();
			// An unchanged color ends here, except for back color (index 1), which is always
			// reapplied and triggers a relayout.
			if (updated == prev && i != 1) return;
			// From here on, prev holds the new ARGB value that is written into the saved settings.
			prev = updated;

			switch (i) {
			case 0: ForeColor = cvn; break;
			case 1:
				update = true;
				BackColor = cvn;

				SetColorToolbarAndButtons();

				break;
			case 2:
				oSave.ToolBarColorActive = prev;

				SetColorToolbarAndButtons();
				break;
			case 3:
				oSave.BtColorBack = prev;

				BtColorBack = cvn;
				// Only the None button-background mode needs a relayout for this color.
				update = oSave.DtBtBack == EDtBtBack.None;
				break;
			case 4:
				oSave.BtColorCurrent = prev;

				oBtColorCurrent = cvn;
				update = true;
				break;
			case 5:
				Program.oSave.BtColorEnter = prev;

				Library.ButtonA.MouseEnterColor = cvn;
				break;
			case 6:
				Program.oSave.BtColorFocused = prev;

				Library.ButtonA.FocusedColor = cvn;
				break;
			case 7:
				Program.oSave.MenuBackColor = prev;

				Program.PrepareMenuColor();
				Program.SetMenu(0);
				break;
			case 8:
				Program.oSave.Tooltip.BackColor = prev;

				if (TipA != null) TipA.BackColor = cvn;
				break;
			case 9:
				Program.IconColor = prev;

				Program.SetIconBright();
				Program.UpdateIconColor();
				break;
			}

			RestartUpdate(restart, update);
		}

		#endregion ColorMenu

		#region PrepAvertAnimation
		/// <summary>
		/// Ensures the bitmap cache folder exists; if it cannot be created, the color-to-image
		/// feature is switched off. When more cache files exist than ColorToImageMax, it deletes
		/// every file whose color no desktop view or default view still uses.
		/// </summary>
		private void PrepareColorToImage() {
			string d = oSave.ColorToImageDir;

			if (!IO.Directory.Exists(d)) {
				try {
					IO.Directory.CreateDirectory(d);
				}
				catch {
					Library.MsgBoxA.MBox(
						"単色を画像に変換したファイルの格納フォルダを作成できません。\r\n" + d +
						(oSave.ColorToImage ? "\r\n\r\n「色を画像にする」を無効にします。" : ""));
					oSave.ColorToImage = false;
					SetToolStripItem(tsmiColorToImage);
					return;
				}
			}

			// A maximum of zero or less disables pruning.
			if (oSave.ColorToImageMax <= 0) return;

			string[] sourceFiles;
			try {
				sourceFiles = IO.Directory.GetFiles(d);
			}
			catch (Exception ex) {
				if (Program.develop) Library.MsgBoxA.MBox("PrepAvertAnimation(): Directory.GetFiles() failed.\r\n" + ex.Message);
				return;
			}
			List<CAvertFile> fl = new List<CAvertFile>();

			foreach (string s in sourceFiles) {
				string name = IO.Path.GetFileName(s);

				// Accepts only names made of six hex characters followed by ".bmp" or ".BMP", such
				// as "1a2b3c.bmp".
				if (name.Length != 10) continue;

				bool valid = true;
				for (int i = 0; i < 10 && valid; i++) {
					char ch = name[i];
					if (6 <= i && i <= 9) {
						valid = ch == ".bmp"[i - 6] || ch == ".BMP"[i - 6];
					}
					else {
						valid = "01234567890abcdefABCDEF".IndexOf(ch) != -1;
					}
				}
				if (!valid) continue;

				fl.Add(new CAvertFile() { FullPath = s, FileName = name });
			}

			// Nothing is deleted while the count is within the limit. Once it is exceeded, all
			// unused files go, not just enough to reach the limit.
			if (fl.Count <= oSave.ColorToImageMax) return;

			List<int> ls = new List<int>();
			Action<CColor> getColor = delegate (CColor view) {
				if (view == null) return;

				int u = view.Argb;
				if (!ls.Exists(n => n == u)) ls.Add(u);
			};

			foreach (CDesktop dt in loDesktop) getColor(dt.View as CColor);
			if (MyDtItem != null) foreach (CDesktop dt in MyDtItem.Dts) getColor(dt.View as CColor);
			getColor(oDefaultView as CColor);
			if (MyDtItem != null) getColor(MyDtItem.DefaultView as CColor);

			int n1 = ls.Count;
			string[] files = new string[n1];
			// Alpha is masked off and the RGB is written as six lowercase hex digits, so ARGB
			// 0xFF1A2B3C maps to "1a2b3c.bmp". The comparison below ignores case.
			for (int i = 0; i < n1; i++) files[i] = (ls[i] & 0xFFFFFF).ToString("x6") + ".bmp";

			// The try wraps the whole loop, so one failed delete skips all remaining files.
			try {
				foreach (CAvertFile ea in fl) {
					string name = ea.FileName;

					if (Array.Exists(files, s => string.Compare(s, name, true) == 0)) continue;

					IO.File.Delete(ea.FullPath);
				}
			}
			catch (Exception ex) {
				if (Program.develop) Library.MsgBoxA.MBox("PrepAvertAnimation(): failed. May be File.Delete()\r\n" + ex.Message);
			}
		}

		#endregion PrepAvertAnimation

		#region Size/Background/Margin

		/// <summary>
		/// These helpers drop the first four characters of an item name to form its label; the S
		/// forms append a space.
		/// </summary>
		internal static string TsiName(ToolStripItem tsi) => TsiName(tsi, 4);
		internal static string TsiNameS(ToolStripItem tsi) => TsiName(tsi, 4) + " ";
		internal static string TsiName(ToolStripItem tsi, int head) => tsi.Name.Substring(head);
		internal static string TsiNameS(ToolStripItem tsi, int head) => TsiName(tsi, head) + " ";

		/// <summary>
		/// Opacity is accepted only in 0.0–1.0. On a parse failure the method returns false and
		/// leaves update untouched.
		/// </summary>
		private bool ReadAndSetOpacity(ref bool update) {
			bool up = false;
			double v = Opacity;
			if (!ParseDouble(tsTbOpacity, true, ref v, 0.0, 1.0, ref up, TsiName(tsTbOpacity))) return false;
			if (up)	Opacity = v;
			update |= up;
			return true;
		}

		private bool ReadAndSetGetDtViewDelay(ref bool update) {
			ToolStripTextBox tsTb = tsTbGetDtViewDelay;
			bool up = false;
			// The delay in milliseconds, 1–60000, becomes the view timer's interval when it
			// changes.
			if (!ParseInt(tsTb, true, ref oSave.GetDesktopViewDelay, 1, 60000, ref up, TsiName(tsTb))) return false;
			if (up) tmView.Interval = oSave.GetDesktopViewDelay;
			update |= up;
			return true;
		}

		private bool ReadAndSetIconHideMoveDelay(ref bool update) {
			ToolStripTextBox tsTb = tsTbIconHideMvDelay;
			bool up = false;
			if (!ParseInt(tsTb, true, ref oSave.DtIcon.HideMoveDelay, 1, 60000, ref up, TsiName(tsTb))) return false;
			if (up) tmIconMove.Interval = oSave.DtIcon.HideMoveDelay;
			update |= up;
			return true;
		}

		private bool ReadAndSetBtMargin(ref bool update) {
			ToolStripTextBox tsTb = tsTbBtMarginFactor;
			bool up = false;
			// The margin factor range is -3 to 30. SetBtSizeMinIf runs even when the value did not
			// change.
			if (!ParseFloat(tsTb, true, ref oSave.BtMarginFactor, -3.0f, 30.0f, ref up, TsiName(tsTb))) return false;
			if (up) {
				SetBtSizeMinAndMargin();
				update = up;
			}

			SetBtSizeMinIf();
			return true;
		}

		private bool ReadToolBtSizeFactor(ref bool update) {
			ToolStripTextBox tsTb = tsTbToolBtSizeFactor;
			if (!ParseFloat(tsTb, true, ref oSave.ToolBtSizeFactor, 0f, 30f, ref update, TsiName(tsTb))) return false;
			return true;
		}

		private bool ReadBtWBRatio(ref bool update) {
			ToolStripTextBox tsTb = tsTbBtWBRatio;
			return ParseFloat(tsTb, true, ref BtConfig.WhiteBlackRatio, -1.0f, 1.0f, ref update, TsiName(tsTb));
		}

		private bool ReadAvertAniMax(ref bool update) {
			ToolStripTextBox tsTb = tsTbAvertAniMax;
			return ParseInt(tsTb, true, ref oSave.ColorToImageMax, 0, 0, ref update, TsiName(tsTb));
		}

		/// <summary>
		/// Empty text is stored as null, so an empty box and an unset value count as equal.
		/// </summary>
		private void ReadBtTextCurrentDt(ref bool update) {
			string s = tscbBtTextCurrentDt.Text;
			if (s == "") s = null;
			if (s == oSave.BtTextCurrent) return;
			update = true;
			oSave.BtTextCurrent = s;
		}

		/// <summary>
		/// Returns false when nothing is selected. A change is detected by comparing the selected
		/// index with the current border's index in eBorders. Which saved field is written depends
		/// on which combo box this is.
		/// </summary>
		private bool ReadButtonBorder(ToolStripComboBox tscb, ref bool update) {
			int index = tscb.SelectedIndex;
			if (index == -1) return false;

			Library.EBorder b = tscb == tsCbBtBorder ? oSave.BtBorder : oSave.BtBorderCurrent;
			if (index != Array.FindIndex(eBorders, bdr => bdr == b)) {
				if (tscb == tsCbBtBorder)
					oSave.BtBorder = eBorders[index];
				else
					oSave.BtBorderCurrent = eBorders[index];
				update = true;
			}
			return true;
		}

		/// <summary>
		/// The reset item, or the first combo entry, clears the header to null.
		/// </summary>
		private void ReadAndSetNamelessHeader(ToolStripItem item) {
			string n = item == tsmiNamelessReset ? null :
				tscbNamelessHeader.SelectedIndex == 0 ? null : tscbNamelessHeader.Text;
			if (n == oSave.DtNameless) return;
			oSave.DtNameless = n;

			// The taskbar text is refreshed only when the current desktop has no name in the list.
			if (DesktopNameList(Program.CurrentDesktopIndex) == null) SetTaskbarText();
			UpdateDesktopPanel();
		}
		#endregion Size/BackGround/Margin
	}
}
