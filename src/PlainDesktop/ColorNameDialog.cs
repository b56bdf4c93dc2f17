/*
 * Shows every KnownColor plus the Program.paletteW10 palette as a grouped ListView, so the user
 * can pick a color, copy its values or sort the list by a numeric or text column. The constructor
 * builds one CData per color through colorData, adds an item and a swatch image for each, and
 * restores the saved sort, detail and scale settings from Program.oSave. Selecting an item updates
 * the swatch label and, when cxDirect is checked, applies the color at once; OK and Cancel then
 * set colorSelect and DialogResult. Every re-sort goes through lvColorItemSort, which moves the
 * header arrow, saves the choice and installs a comparer that reads the shared dcData map. The
 * form is reused: closing a modeless instance only hides it, the busy flag in Program.cmdBusy is
 * cleared under Program.oBusyLock, and the window position is kept in static fields for the next
 * Show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PlainDesktop {
	class ColorNameDialog : System.Windows.Forms.Form {
		/// <summary>
		/// Holds one color's values: numeric fields used by the sort comparer, and preformatted
		/// strings used for the list columns and the tab-separated copy.
		/// </summary>
		internal class CData {
			internal System.Drawing.KnownColor KnownColor;
			internal int Index;
			internal System.Drawing.Color Color;
			internal System.Drawing.Image Image;
			internal string Name;
			internal int iR, iG, iB;
			internal double dwH, dwS, dwL, dwSs, dwVv, dwP, dgH, dgS, dgL, dgSs, dgVv, dgP;
			internal string swR, swG, swB, sgR, sgG, sgB;
			internal string swH, swS, swL, swSs, swVv, swP, sgH, sgS, sgL, sgSs, sgVv, sgP;
			internal string Other;
		}
		/// <summary>
		/// Maps each list item to its data. It is shared by reference with CLvColorItemComparer,
		/// and UpdateSystemColors replaces its values in place.
		/// </summary>
		Dictionary<System.Windows.Forms.ListViewItem, CData> dcData = new Dictionary<System.Windows.Forms.ListViewItem, CData>();
		private CData[] dataName, dataPalette;
		internal System.Nullable<System.Drawing.Color> colorSelect;
		private delegate void dlMethodOk(System.Drawing.Color color);
		private dlMethodOk methodOk;
		private System.Action methodHelp;

		ListViewGroup groupName = new ListViewGroup("　色名称");
		ListViewGroup groupPalette = new ListViewGroup("　Windows 10 パレット");
		int[] palette = Program.paletteW10;
		System.Drawing.KnownColor[] knownColors = (System.Drawing.KnownColor[])System.Enum.GetValues(typeof(System.Drawing.KnownColor));

		private static int locationY;
		System.Drawing.Color? direct;
		/// <summary>
		/// Hiding the direct-set checkbox also unchecks it, so direct mode cannot stay on while its
		/// control is invisible.
		/// </summary>
		internal bool directEnable { set {
			cxDirect.Visible = value;
			if (!value) {
				cxDirect.Checked = false;
			}
		} }
		/// <summary>
		/// Holds the swatch label's designer text, restored by SetLbColor whenever nothing is
		/// selected.
		/// </summary>
		string lvColorNoSelect;

		/// <summary>
		/// The sort comparer reads column indices through this static, so they come from the most
		/// recently constructed dialog.
		/// </summary>
		internal static ColorNameDialog This;

		internal ColorNameDialog(System.Action help) {
			InitializeComponent();

			This = this;
			methodHelp = help;
			lvColorNoSelect = lbColor.Text;
			lvColor.TileSize = new System.Drawing.Size(170, lvColor.Font.Height + 4);

			dataName = new CData[knownColors.Length];
			dataPalette = new CData[palette.Length];

			// One counter runs across both arrays, so Index is unique and rising: known colors get
			// 0 to n-1 and palette colors n onward. The comparer's fallback branch sorts on it to
			// give the definition order.
			int index = 0;
			for (int c = 0; c < knownColors.Length; c++) {
				System.Drawing.KnownColor kc = knownColors[c];
				System.Drawing.Color sc = System.Drawing.Color.FromKnownColor(kc);
				dataName[c] = colorData(kc, index++, kc.ToString(), sc);
			}

			int length = palette.Length;
			for (int i = 0; i < length; i++) {
				int rgb32 = palette[i];
				dataPalette[i] = colorData(System.Drawing.KnownColor.White, index++, Program.PaletteName(i), System.Drawing.Color.FromArgb(rgb32));
			}

			lvColor.BeginUpdate();
			lvColor.View = System.Windows.Forms.View.Tile;
			lvColor.SmallImageList = imageList;
			lvColor.LargeImageList = imageList;
			lvColor.Groups.Add(groupName);
			lvColor.Groups.Add(groupPalette);

			AddItemLvColor(dataName, groupName);
			AddItemLvColor(dataPalette, groupPalette);

			// A saved sort on column c is replayed by calling lvColorItemSort(c) once, which sorts
			// ascending because c differs from the initial -1. A second call on the same column
			// flips it to descending.
			if (Program.oSave.ColorSelectSortOrder != -1) {
				bool asc = Program.oSave.ColorSelectSortAsc;
				lvColorItemSort(Program.oSave.ColorSelectSortOrder);
				if (!asc) {
					lvColorItemSort(Program.oSave.ColorSelectSortOrder);
				}
			}
			cxDetail.Checked = Program.oSave.ColorSelectDetail;
			cxScaleGeneral.Checked = Program.oSave.ColorSelectScale;
			// Setting Checked to true raises CheckedChanged, which already runs SetScale. When the
			// saved value is false no event fires, so the column widths are applied here instead.
			if (!cxScaleGeneral.Checked) {
				SetScale();
			}
			lvColor.EndUpdate();

			Program.SetForDpiScaling(this);
			lbColor.Height = btOk.Height;
		}
		int sortCol_ = -1;
		bool sortAsc_ = true;
		int sortCol {
			get { return sortCol_; }
			set {
				sortCol_ = value;
				Program.oSave.ColorSelectSortOrder = value;
			}
		}
		bool sortAsc {
			get { return sortAsc_; }
			set {
				sortAsc_ = value;
				Program.oSave.ColorSelectSortAsc = value;
			}
		}

		/// <summary>
		/// Selects the item whose ARGB equals colorSelect, skipping KnownColor.Desktop. A
		/// non-system match wins at once; otherwise the first system-color match found during
		/// dictionary enumeration is used. With no value or no match, the selection is cleared.
		/// </summary>
		internal void SelectCurrentIfFound() {
			if (colorSelect.HasValue) {
				ListViewItem item = null;
				ListViewItem itemNone = null;
				int argb = colorSelect.Value.ToArgb();
				foreach (KeyValuePair<ListViewItem, CData> keyValue in dcData) {
					CData data = keyValue.Value;
					if (item == null) {
						if (data.KnownColor != KnownColor.Desktop && data.Color.ToArgb() == argb) {
							if (!data.Color.IsSystemColor) {
								item = keyValue.Key;
								break;
							} else {
								if (itemNone == null) {
									itemNone = keyValue.Key;
								}
							}
						}
					}
				}
				if (item == null) {
					item = itemNone;
				}
				if (item != null) {
					item.Selected = true;
					item.Focused = true;
					lvEnsureVisibleMiddle(item);
					return;
				}
			}
			lvColor.SelectedItems.Clear();
		}
		/// <summary>
		/// Each image is appended just before its item is created, so Images.Count - 1 is that
		/// item's image index. UpdateSystemColors later relies on that index to swap the image.
		/// </summary>
		private void AddItemLvColor(CData[] data, ListViewGroup group) {
			foreach (CData d in data) {
				imageList.Images.Add(d.Image);
				ListViewItem item = new ListViewItem(NewListViewSubItems(d), imageList.Images.Count - 1, group);
				lvColor.Items.Add(item);
				dcData.Add(item, d);
			}
		}
		/// <summary>
		/// Derives all displayed and sortable values for one color. The HSV call's first output is
		/// overwritten by the HSL call, so h1 is the HSL hue, h2 feeds the Ss fields and vv feeds
		/// the Vv fields. For example s1 = 0.5 gives dwS 120, shown as "120", and dgS 50, shown as
		/// "50.0".
		/// </summary>
		CData colorData(KnownColor kcolor, int index, string name, Color color) {
			Image image = ColorImage(color);
			int R = color.R;
			int G = color.G;
			int B = color.B;
			double h1, s1, vv, h2, l;

			Library.ConvertColor.HsvFromColor(color, out h1, out h2, out vv);
			Library.ConvertColor.HslFromColor(color, out h1, out s1, out l);
			// A NaN hue becomes 160 in dwH and "-" in sgH, while dgH keeps NaN, which the comparer
			// sorts first.
			bool HkNan = double.IsNaN(h1);
			float brightness = Library.ConvertColor.PerceivedBrightness(color);

			// Hue is scaled by 160/240, so h1 = 90 gives dwH = 60.
			double dwH = HkNan ? 160 : h1 * (160d / 240);
			double dwS = s1 * 240;
			double dwL = l * 240;
			double dwSs = h2 * 240;
			double dwVv = vv * 240;
			double dwP = brightness * 240;

			double dgH = h1;
			double dgS = s1 * 100;
			double dgL = l * 100;
			double dgSs = h2 * 100;
			double dgVv = vv * 100;
			double dgP = brightness * 100;

			// The "S" mark is what column 19 shows and what the comparer sorts on as text.
			string Other = color.IsSystemColor ? "S" : null;

			return new CData() {
				KnownColor = kcolor,
				Index = index,
				Color = color,
				Image = image,
				Name = name,
				iR = R, iG = G, iB = B,
				dwH = dwH, dwS = dwS, dwL = dwL, dwSs = dwSs, dwVv = dwVv, dwP = dwP,
				dgH = dgH, dgS = dgS, dgL = dgL, dgSs = dgSs, dgVv = dgVv, dgP = dgP,
				swR = R.ToString(),
				swG = G.ToString(),
				swB = B.ToString(),
				swH = dwH.ToString("0"),
				swS = dwS.ToString("0"),
				swL = dwL.ToString("0"),
				swSs = dwSs.ToString("0"),
				swVv = dwVv.ToString("0"),
				swP = dwP.ToString("0"),
				sgR = (R * (100d / 255)).ToString("0.0"),
				sgG = (G * (100d / 255)).ToString("0.0").ToString(),
				sgB = (B * (100d / 255)).ToString("0.0"),
				sgH = HkNan ? "-" : h1.ToString("0.0"),
				sgS = dgS.ToString("0.0"),
				sgL = dgL.ToString("0.0"),
				sgSs = dgSs.ToString("0.0"),
				sgVv = dgVv.ToString("0.0"),
				sgP = dgP.ToString("0.0"),
				Other = Other
			};
		}
		/// <summary>
		/// Hiding runs first, so the busy flag is cleared even when nothing is selected and the
		/// method returns without setting DialogResult.
		/// </summary>
		private void btOk_Click(object sender, System.EventArgs e) {
			Hide();
			System.Windows.Forms.ListView.SelectedListViewItemCollection si = lvColor.SelectedItems;
			if (si.Count < 1) return;
			colorSelect = dcData[si[0]].Color;
			DialogResult = System.Windows.Forms.DialogResult.OK;
			if (Stay.stay != null) {
				if (methodOk != null) {
					methodOk(colorSelect.Value);
				}
			}
		}
		/// <summary>
		/// In direct mode the last color already applied is reported as OK, so the caller keeps
		/// that choice even though the label reads as a close button.
		/// </summary>
		private void btCancel_Click(object sender, System.EventArgs e) {
			Hide();
			if (direct != null) {
				colorSelect = direct;
				DialogResult = System.Windows.Forms.DialogResult.OK;
			} else {
				DialogResult = System.Windows.Forms.DialogResult.Cancel;
			}
		}
		/// <summary>
		/// OK is enabled only while an item is selected. In direct mode each selection is applied
		/// through Program.SetSimpleColor and remembered for btCancel_Click.
		/// </summary>
		private void lvColor_SelectedIndexChanged(object sender, System.EventArgs e) {
			System.Drawing.Color? color = SetLbColor();
			btOk.Enabled = color != null;
			if (color != null && cxDirect.Checked) {
				Program.SetSimpleColor(color.Value, true, true);
				direct = color;
			}
		}
		/// <summary>
		/// Runs before each menu display. It sets each order item's check state and stores its
		/// column in Tag, which contextMenuStrip_ItemClicked then passes to lvColorItemSort. H to P
		/// point at the column of the scale currently shown.
		/// </summary>
		private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			bool enabled = lvColor.SelectedItems.Count > 0;
			tsmiCopyName.Enabled = enabled;
			tsmiCopyHex.Enabled = enabled;
			tsmiCopy.Enabled = enabled;

			bool scaleGeneral = cxScaleGeneral.Checked;
			menuOrderCheckState(tsmiOrderReset, -1);
			menuOrderCheckState(tsmiOrderName, 0);
			menuOrderCheckState(tsmiOrderH, (scaleGeneral ? colHeaderHg : colHeaderHw).Index);
			menuOrderCheckState(tsmiOrderS, (scaleGeneral ? colHeaderSg : colHeaderSw).Index);
			menuOrderCheckState(tsmiOrderL, (scaleGeneral ? colHeaderLg : colHeaderLw).Index);
			menuOrderCheckState(tsmiOrderSs, (scaleGeneral ? colHeaderSsg : colHeaderSsw).Index);
			menuOrderCheckState(tsmiOrderVv, (scaleGeneral ? colHeaderVvg : colHeaderVvw).Index);
			menuOrderCheckState(tsmiOrderP, (scaleGeneral ? colHeaderPg : colHeaderPw).Index);
		}
		private void menuOrderCheckState(System.Windows.Forms.ToolStripMenuItem tsmi, int column) {
			// The current sort column shows Checked when ascending and Indeterminate when
			// descending; every other item shows Unchecked.
			tsmi.CheckState = sortCol != column ? System.Windows.Forms.CheckState.Unchecked : !sortAsc ? System.Windows.Forms.CheckState.Indeterminate : System.Windows.Forms.CheckState.Checked;
			tsmi.Tag = column;
		}
		private void contextMenuStrip_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e) {
			System.Windows.Forms.ToolStripItem tsi = e.ClickedItem;

			if (tsi == tsmiCopyName || tsi == tsmiCopyHex) {
				System.Windows.Forms.ListView.SelectedListViewItemCollection si = lvColor.SelectedItems;
				if (si.Count > 0) {
					System.Windows.Forms.ListViewItem item = si[0];
					// The mask drops alpha: opaque red has ARGB 0xFFFF0000, and masking leaves
					// 0xFF0000, formatted as "#FF0000".
					string text = tsi == tsmiCopyName ? item.Text : string.Format("#{0:X6}", dcData[item].Color.ToArgb() & 0xffffff);
					contextMenuStrip_ItemClicked00(text);
				}
			} else if (tsi == tsmiCopy) {
				System.Windows.Forms.ListView.SelectedListViewItemCollection si = lvColor.SelectedItems;
				if (si.Count > 0) {
					CData data = dcData[si[0]];
					// The copy lists the decimal RGB with the signed ARGB in parentheses, so
					// opaque red gives "16711680(-65536)", then the hex form "0xFF0000".
					int argb = data.Color.ToArgb();
					int rgb = argb & 0xffffff;
					string text = "Tab区切り。色名称、RGB、HSL(Hue,Saturation,Lightness)、HSVのS、HSVのV:Value、Perceived Brightness、一般単位でRGB、HSL、HSV S、HSV V、P、その他、10進値(alpha含む)、16進値\r\n" +
						string.Join("\t", new string[] {
							data.Name,
							data.swR, data.swG, data.swB,
							data.swH, data.swS, data.swL, data.swSs, data.swVv, data.swP,
							data.sgR, data.sgG, data.sgB,
							data.sgH, data.sgS, data.sgL, data.sgSs, data.sgVv, data.sgP,
							data.Other,
							rgb.ToString() + "(" + argb.ToString() + ")",
							"0x" + rgb.ToString("X6")
						}) + "\r\n";
					contextMenuStrip_ItemClicked00(text);
				}
			} else if (tsi == tsmiOrderReset || tsi == tsmiOrderName || tsi == tsmiOrderH || tsi == tsmiOrderS || tsi == tsmiOrderL || tsi == tsmiOrderSs || tsi == tsmiOrderVv || tsi == tsmiOrderP) {
				// Clicking the active order item toggles its direction, and Reset passes -1 to
				// restore the definition order.
				lvColorItemSort((int)tsi.Tag);
			} else if (tsi == tsmiHelp && methodHelp != null) {
				methodHelp();
			}
		}
		/// <summary>
		/// Clipboard failures are swallowed, so copying has no effect then; only in develop mode is
		/// the menu closed and the message shown.
		/// </summary>
		private void contextMenuStrip_ItemClicked00(string text) {
			try {
				System.Windows.Forms.Clipboard.SetText(text);
			} catch (Exception exc) {
				//こんな時に復旧できるわけもないが。
				//> System.Runtime.InteropServices.ExternalException: 'クリップボードを開くことが出来ませんでした'
				if (Program.develop) {
					contextMenuStrip.Close();
					Library.MsgBoxA.MBox("contextMenuStrip_ItemClicked(): Clipboard.SetText()\r\n\r\n" + exc.Message);
				}
			}
		}
		private void cxScaleGeneral_CheckedChanged(object sender, System.EventArgs e) {
			SetScale();
			lvColorEnsureVisibleAndFocusIfSelected();
		}
		/// <summary>
		/// Used after view, scale and sort changes, which can scroll the list, to bring the
		/// selection back to the middle and give it keyboard focus.
		/// </summary>
		private void lvColorEnsureVisibleAndFocusIfSelected() {
			ListView.SelectedListViewItemCollection si = lvColor.SelectedItems;
			if (si.Count > 0) {
				lvColor.Focus();
				ListViewItem item = si[0];
				lvEnsureVisibleMiddle(item);
				item.Focused = true;
			}
		}
		/// <summary>
		/// Builds the items in group display order, finds the target's position, and makes the
		/// items about half a screen before and after it visible so the target lands near the
		/// middle. In Details view with Height 297 and itemH 16, the half count is (18 - 1) / 2 =
		/// 8. In tile view it is rows times tiles per row, halved.
		/// </summary>
		private void lvEnsureVisibleMiddle(ListViewItem item) {
			ListView lv = item.ListView;
			int cy = lv.Height;
			int itemCount = lv.Items.Count;
			int itemH = lv.Font.Height + 1;
			View view = lv.View;

			ListViewItem iHead = item;
			ListViewItem iTail = null;

			ListViewItem[] lvItems = new ListViewItem[itemCount];
			int index = 0;
			int current = -1;
			foreach (ListViewGroup group in lv.Groups) {
				foreach (ListViewItem li in lv.Items) {
					if (group == li.Group) {
						lvItems[index] = li;
						if (li == item) {
							current = index;
						}
						index++;
					}
				}
			}

			int displayItemCount;
			if (view == View.Details) {
				displayItemCount = (int)(cy / itemH - 1) / 2;
			} else {
				displayItemCount = (int)(cy / itemH * (lv.Width / lv.TileSize.Width)) / 2;
			}

			// Both ends are clamped to the list bounds, so items near the top or bottom only
			// scroll as far as they can.
			iHead = lvItems[Math.Max(0, current - displayItemCount)];
			iTail = lvItems[Math.Min(itemCount - 1, current + displayItemCount)];

			iHead.EnsureVisible();
			if (iTail != iHead) {
				iTail.EnsureVisible();
			}
		}
		/// <summary>
		/// Columns 1 to 9 and 10 to 18 hold the two scales in the same order, so countScaleW is 9.
		/// Shown columns get width 40 and hidden ones width 0.
		/// </summary>
		private void SetScale() {
			lvColor.BeginUpdate();
			bool scaleGeneral = cxScaleGeneral.Checked;
			int countScaleW = this.colHeaderRg.Index - this.colHeaderRw.Index;
			int columnsW = (scaleGeneral ? this.colHeaderRg : this.colHeaderRw).Index;
			int columnsG = (scaleGeneral ? this.colHeaderRw : this.colHeaderRg).Index;
			for (int no = 0; no < countScaleW; no++) {
				lvColor.Columns[columnsW + no].Width = 40;
				lvColor.Columns[columnsG + no].Width = 0;
			}
			lvColor.EndUpdate();

			Program.oSave.ColorSelectScale = scaleGeneral;

			// A sort on one scale is moved to its twin column in the other group: Bw at 3 becomes
			// Bg at 12, and back. Because the column changes, the re-sort restarts ascending.
			int c = sortCol;
			if (c >= this.colHeaderRw.Index && c < this.colHeaderRg.Index) {
				c += this.colHeaderRg.Index - this.colHeaderRw.Index;
			} else if (c >= this.colHeaderRg.Index && c < this.colHeaderOther.Index) {
				c -= this.colHeaderRg.Index - this.colHeaderRw.Index;
			}
			if (c != sortCol) {
				lvColorItemSort(c);
			}
		}
		private void cxDirect_CheckedChanged(object sender, System.EventArgs e) {
			bool direct = cxDirect.Checked;
			Program.oSave.ColorSelectDirect = direct;
			btOk.Visible = !direct;
			btCancel.Text = direct ? "閉じる(&C)" : "キャンセル(&C)";
			// With the OK button hidden in direct mode, Enter is routed to the close button.
			AcceptButton = direct ? btCancel : btOk;
			lvColorEnsureVisibleAndFocusIfSelected();
		}
		View viLvColorNotDetail = View.Tile;
		private void cxDetail_CheckedChanged(object sender, System.EventArgs e) {
			bool flag = cxDetail.Checked;
			Program.oSave.ColorSelectDetail = flag;
			// The non-detail view is remembered so unchecking the box restores it. The scale
			// checkbox only matters in Details view, so it is only shown there.
			if (flag && lvColor.View != View.Details) {
				viLvColorNotDetail = lvColor.View;
			}
			lvColor.View = flag ? View.Details : viLvColorNotDetail;
			cxScaleGeneral.Visible = flag;
			lvColorEnsureVisibleAndFocusIfSelected();
		}
		private void lvColor_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) {
			lvColorItemSort(e.Column);
		}
		/// <summary>
		/// Column -1 means definition order. When no sort is active yet and the order is ascending,
		/// nothing needs to change.
		/// </summary>
		private void lvColorItemSort(int column) {
			if (column == -1 && sortCol_ == -1 && sortAsc_) { //初期状態
				return;
			}
			// Reset and a new column always start ascending; the same column again flips the
			// direction.
			bool asc = column == -1 || column != sortCol_ ? true : !sortAsc_;
			if (sortCol_ >= 0) {
				System.Windows.Forms.ColumnHeader lastHeader = lvColor.Columns[sortCol_];
				string text = lastHeader.Text;
				// Strips the arrow suffix added below; both arrow suffixes have the same length,
				// so either can be removed this way.
				lastHeader.Text = text.Substring(0, text.Length - " 🔼".Length);
			}
			if (column >= 0) {
				System.Windows.Forms.ColumnHeader newHeader = lvColor.Columns[column];
				string text = newHeader.Text;
				newHeader.Text = text + (asc ? " 🔼" : " 🔽");
			}
			sortCol = column;
			sortAsc = asc;
			lvColor.ListViewItemSorter = new CLvColorItemComparer(column, asc, dcData);
			lvColorEnsureVisibleAndFocusIfSelected();
		}
		/// <summary>
		/// Compares two list items for the given column, negating the result for descending order.
		/// Columns 0 and 19 compare displayed text, the others compare stored numbers, and any
		/// other column, including -1, falls back to Index.
		/// </summary>
		class CLvColorItemComparer : System.Collections.IComparer {
			int col;
			bool asc;
			Dictionary<System.Windows.Forms.ListViewItem, CData> dcDat;
			internal CLvColorItemComparer(int column, bool ascend, Dictionary<System.Windows.Forms.ListViewItem, CData> dcData) {
				col = column;
				asc = ascend;
				dcDat = dcData;
			}
			public int Compare(object x, Object y) {
				System.Windows.Forms.ListViewItem item1 = (System.Windows.Forms.ListViewItem)x;
				System.Windows.Forms.ListViewItem item2 = (System.Windows.Forms.ListViewItem)y;

				int ret = 0;
				if (col == 0 || col == 19) {
					ret = string.Compare(item1.SubItems[col].Text, item2.SubItems[col].Text);
				} else {
					CData data1 = dcDat[item1];
					CData data2 = dcDat[item2];
					if (col == This.colHeaderRw.Index || col == This.colHeaderRg.Index) {
						ret = data1.iR - data2.iR;
					} else if (col == This.colHeaderGw.Index || col == This.colHeaderGg.Index) {
						ret = data1.iG - data2.iG;
					} else if (col == This.colHeaderBw.Index || col == This.colHeaderBg.Index) {
						ret = data1.iB - data2.iB;
					} else if (col == This.colHeaderHw.Index) {
						ret = data1.dwH == data2.dwH ? 0 : data1.dwH > data2.dwH ? 1 : -1;
					} else if (col == This.colHeaderSw.Index) {
						ret = data1.dwS == data2.dwS ? 0 : data1.dwS > data2.dwS ? 1 : -1;
					} else if (col == This.colHeaderLw.Index) {
						ret = data1.dwL == data2.dwL ? 0 : data1.dwL > data2.dwL ? 1 : -1;
					} else if (col == This.colHeaderSsw.Index) {
						ret = data1.dwSs == data2.dwSs ? 0 : data1.dwSs > data2.dwSs ? 1 : -1;
					} else if (col == This.colHeaderVvw.Index) {
						ret = data1.dwVv == data2.dwVv ? 0 : data1.dwVv > data2.dwVv ? 1 : -1;
					} else if (col == This.colHeaderPw.Index) {
						ret = data1.dwP == data2.dwP ? 0 : data1.dwP > data2.dwP ? 1 : -1;
					} else if (col == This.colHeaderHg.Index) {
						bool b1 = double.IsNaN(data1.dgH);
						bool b2 = double.IsNaN(data2.dgH);
						if (b1 && b2) {
							ret = 0;
						} else if (b1) {
							ret = -1;
						} else if (b2) {
							ret = 1;
						} else {
							ret = data1.dgH == data2.dgH ? 0 : data1.dgH > data2.dgH ? 1 : -1;
						}
					} else if (col == This.colHeaderSg.Index) {
						ret = data1.dgS == data2.dgS ? 0 : data1.dgS > data2.dgS ? 1 : -1;
					} else if (col == This.colHeaderLg.Index) {
						ret = data1.dgL == data2.dgL ? 0 : data1.dgL > data2.dgL ? 1 : -1;
					} else if (col == This.colHeaderSsg.Index) {
						ret = data1.dgSs == data2.dgSs ? 0 : data1.dgSs > data2.dgSs ? 1 : -1;
					} else if (col == This.colHeaderVvg.Index) {
						ret = data1.dgVv == data2.dgVv ? 0 : data1.dgVv > data2.dgVv ? 1 : -1;
					} else if (col == This.colHeaderPg.Index) {
						ret = data1.dgP == data2.dgP ? 0 : data1.dgP > data2.dgP ? 1 : -1;
					} else {
						ret = data1.Index - data2.Index;
					}
				}
				return asc ? ret : -ret;
			}
		}

		/// <summary>
		/// short.MinValue marks that no position has been recorded yet.
		/// </summary>
		static int locationX = short.MinValue;
		/// <summary>
		/// A user close of a modeless dialog is cancelled and the form hidden, so the same instance
		/// and its list are reused. The position is recorded either way.
		/// </summary>
		private void NameDialog_FormClosing(object sender, FormClosingEventArgs e) {
			lock (Program.oBusyLock) {
				Program.cmdBusy[(int)ECmd.SelectColor] = false;
			}
			// モーダルは閉じても隠れるだけ。Mono は閉じた時にだけ ShowDialog で無効にしたフォームを戻す。
			if (e.CloseReason == CloseReason.UserClosing && !Modal) {
				Hide();
				e.Cancel = true;
			}
			locationX = Left;
			locationY = Top;
		}
		/// <summary>
		/// The Shown event fires only once per form, so on later showings the selection and focus
		/// are restored here.
		/// </summary>
		internal void Show() {
			if (locationX != short.MinValue) {
				StartPosition = FormStartPosition.Manual;
				Left = locationX;
				Top = locationY;
			}
			base.Show();
			if (shown) {
				SelectCurrentIfFound();
				lvColor.Focus();
			}
			Activate();
		}
		/// <summary>
		/// Fills the image cell with the color and draws a gray line along the bottom and right
		/// edges. The width is used for both coordinates, so the cell is treated as square: 13
		/// gives lim 12.
		/// </summary>
		private System.Drawing.Image ColorImage(System.Drawing.Color color) {
			System.Drawing.Size cellSize = imageList.ImageSize;
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(cellSize.Width, cellSize.Height);
			using (System.Drawing.Graphics gImg = System.Drawing.Graphics.FromImage(image)) {
				using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(color)) {
					System.Drawing.Rectangle area = new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), cellSize);
					gImg.FillRectangle(brush, area);

					int lim = cellSize.Width - 1;
					using (Pen p = new Pen(Color.Gray, 1)) {
						gImg.DrawLines(p, new Point[]{
							new Point(0,lim),
							new Point(lim,lim),
							new Point(lim,0)
						});
					}
				}
			}
			return image;
		}
		/// <summary>
		/// With no selection the label takes the form's back color and the saved placeholder text,
		/// and null is returned.
		/// </summary>
		private System.Drawing.Color? SetLbColor() {
			System.Windows.Forms.ListView.SelectedListViewItemCollection si = lvColor.SelectedItems;
			bool noSelect = si.Count <= 0;
			Color color = noSelect ? this.BackColor : dcData[si[0]].Color;
			lbColor.BackColor = color;
			lbColor.Text = noSelect ? lvColorNoSelect : null;
			return noSelect ? (Color?)null : color;
		}
		/// <summary>
		/// Re-running the detail handler after SelectCurrentIfFound scrolls the new selection into
		/// the middle of the shown list.
		/// </summary>
		private void NameDialog_Shown(object sender, System.EventArgs e) {
			SelectCurrentIfFound();
			lvColor.Focus();
			shown = true;
			if (cxDetail.Checked) {
				cxDetail_CheckedChanged(cxDetail, new System.EventArgs());
			}
		}
		bool shown;
		private void NameDialog_SystemColorsChanged(object sender, EventArgs e) {
			UpdateSystemColors();
		}
		/// <summary>
		/// Declared with new, so this only runs when called through a ColorNameDialog reference; it
		/// clears the busy flag after hiding.
		/// </summary>
		internal new void Hide() {
			base.Hide();
			lock (Program.oBusyLock) {
				Program.cmdBusy[(int)ECmd.SelectColor] = false;
			}
		}
		/// <summary>
		/// Recomputing from the same system Color picks up the new system values. Changes are
		/// gathered first and applied in a second loop because dcData cannot be changed while it is
		/// being enumerated.
		/// </summary>
		internal void UpdateSystemColors() {
			Dictionary<ListViewItem, CData> icData = new Dictionary<ListViewItem, CData>();
			foreach (KeyValuePair<ListViewItem, CData> keyValue in dcData) {
				CData cs = keyValue.Value;
				if (cs.Color.IsSystemColor) {
					int imagesIndex = keyValue.Key.ImageIndex;
					Image oldImage = imageList.Images[imagesIndex];
					System.Drawing.Color color = cs.Color;
					imageList.Images[imagesIndex] = ColorImage(color);
					icData.Add(keyValue.Key, colorData(cs.KnownColor, cs.Index, cs.Name, cs.Color));
				}
			}
			lvColor.BeginUpdate();
			foreach (KeyValuePair<ListViewItem, CData> keyValue in icData) {
				CData data = keyValue.Value;
				string[] subText = NewListViewSubItems(data);

				int sub = 0;
				// Sub-items are overwritten in column order from NewListViewSubItems, which yields
				// one string per column.
				foreach (ListViewItem.ListViewSubItem subitem in keyValue.Key.SubItems) {
					subitem.Text = subText[sub++];
				}

				dcData[keyValue.Key] = data;
			}
			// Sorting twice on the saved column flips the direction and then flips it back, so the
			// same order is re-applied to the refreshed values.
			if (Program.oSave.ColorSelectSortOrder != -1) {
				lvColorItemSort(Program.oSave.ColorSelectSortOrder);
				lvColorItemSort(Program.oSave.ColorSelectSortOrder);
			}
			lvColor.EndUpdate();
			SetLbColor();
		}
		private void ControlPreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
			if (e.KeyData == Keys.F1 && methodHelp != null) {
				methodHelp();
			}
		}

		/// <summary>
		/// The array order must match the column order: name, nine columns on one scale, nine on
		/// the other, then the "S" column at index 19.
		/// </summary>
		static string[] NewListViewSubItems(CData d) {
			string[] subText = new string[]{
				d.Name, d.swR, d.swG, d.swB,
				d.swH, d.swS, d.swL, d.swSs, d.swVv, d.swP,
				d.sgR, d.sgG, d.sgB, d.sgH,
				d.sgS, d.sgL, d.sgSs, d.sgVv, d.sgP, d.Other
			};
			return subText;
		}

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing) {
			// Releases the designer components container, which owns the image list, context menu
			// and tooltip.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region コンポーネント デザイナーで生成されたコード

		/// <summary> 
		/// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディターで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.lvColor = new System.Windows.Forms.ListView();
			this.colHeaderName = new System.Windows.Forms.ColumnHeader();
			this.colHeaderRw = new System.Windows.Forms.ColumnHeader();
			this.colHeaderGw = new System.Windows.Forms.ColumnHeader();
			this.colHeaderBw = new System.Windows.Forms.ColumnHeader();
			this.colHeaderHw = new System.Windows.Forms.ColumnHeader();
			this.colHeaderSw = new System.Windows.Forms.ColumnHeader();
			this.colHeaderLw = new System.Windows.Forms.ColumnHeader();
			this.colHeaderSsw = new System.Windows.Forms.ColumnHeader();
			this.colHeaderVvw = new System.Windows.Forms.ColumnHeader();
			this.colHeaderPw = new System.Windows.Forms.ColumnHeader();
			this.colHeaderRg = new System.Windows.Forms.ColumnHeader();
			this.colHeaderGg = new System.Windows.Forms.ColumnHeader();
			this.colHeaderBg = new System.Windows.Forms.ColumnHeader();
			this.colHeaderHg = new System.Windows.Forms.ColumnHeader();
			this.colHeaderSg = new System.Windows.Forms.ColumnHeader();
			this.colHeaderLg = new System.Windows.Forms.ColumnHeader();
			this.colHeaderSsg = new System.Windows.Forms.ColumnHeader();
			this.colHeaderVvg = new System.Windows.Forms.ColumnHeader();
			this.colHeaderPg = new System.Windows.Forms.ColumnHeader();
			this.colHeaderOther = new System.Windows.Forms.ColumnHeader();
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.lbColor = new System.Windows.Forms.Label();
			this.lbSelectedColor = new System.Windows.Forms.Label();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.cxScaleGeneral = new System.Windows.Forms.CheckBox();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiCopyName = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiCopyHex = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.tsSeparator0 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiOrderReset = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOrderName = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOrderH = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOrderS = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOrderL = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOrderSs = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOrderVv = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOrderP = new System.Windows.Forms.ToolStripMenuItem();
			this.tsSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.cxDetail = new System.Windows.Forms.CheckBox();
			this.cxDirect = new System.Windows.Forms.CheckBox();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvColor
			// 
			this.lvColor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lvColor.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colHeaderName,
            this.colHeaderRw,
            this.colHeaderGw,
            this.colHeaderBw,
            this.colHeaderHw,
            this.colHeaderSw,
            this.colHeaderLw,
            this.colHeaderSsw,
            this.colHeaderVvw,
            this.colHeaderPw,
            this.colHeaderRg,
            this.colHeaderGg,
            this.colHeaderBg,
            this.colHeaderHg,
            this.colHeaderSg,
            this.colHeaderLg,
            this.colHeaderSsg,
            this.colHeaderVvg,
            this.colHeaderPg,
            this.colHeaderOther});
			this.lvColor.FullRowSelect = true;
			this.lvColor.HideSelection = false;
			this.lvColor.Location = new System.Drawing.Point(9, 9);
			this.lvColor.Margin = new System.Windows.Forms.Padding(0);
			this.lvColor.MultiSelect = false;
			this.lvColor.Name = "lvColor";
			this.lvColor.Size = new System.Drawing.Size(571, 297);
			this.lvColor.TabIndex = 0;
			this.lvColor.UseCompatibleStateImageBehavior = false;
			this.lvColor.View = System.Windows.Forms.View.Details;
			this.lvColor.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvColor_ColumnClick);
			this.lvColor.SelectedIndexChanged += new System.EventHandler(this.lvColor_SelectedIndexChanged);
			this.lvColor.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
			// 
			// colHeaderName
			// 
			this.colHeaderName.Text = "　 色名称、パレット";
			this.colHeaderName.Width = 150;
			// 
			// colHeaderRw
			// 
			this.colHeaderRw.Text = "R";
			this.colHeaderRw.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderRw.Width = 40;
			// 
			// colHeaderGw
			// 
			this.colHeaderGw.Text = "G";
			this.colHeaderGw.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderGw.Width = 40;
			// 
			// colHeaderBw
			// 
			this.colHeaderBw.Text = "B";
			this.colHeaderBw.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderBw.Width = 40;
			// 
			// colHeaderHw
			// 
			this.colHeaderHw.Text = "H";
			this.colHeaderHw.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderHw.Width = 40;
			// 
			// colHeaderSw
			// 
			this.colHeaderSw.Text = "S";
			this.colHeaderSw.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderSw.Width = 40;
			// 
			// colHeaderLw
			// 
			this.colHeaderLw.Text = "L";
			this.colHeaderLw.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderLw.Width = 40;
			// 
			// colHeaderSsw
			// 
			this.colHeaderSsw.Text = "s";
			this.colHeaderSsw.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderSsw.Width = 40;
			// 
			// colHeaderVvw
			// 
			this.colHeaderVvw.Text = "v";
			this.colHeaderVvw.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderVvw.Width = 40;
			// 
			// colHeaderPw
			// 
			this.colHeaderPw.Text = "P";
			this.colHeaderPw.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderPw.Width = 40;
			// 
			// colHeaderRg
			// 
			this.colHeaderRg.Text = "R";
			this.colHeaderRg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderRg.Width = 40;
			// 
			// colHeaderGg
			// 
			this.colHeaderGg.Text = "G";
			this.colHeaderGg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderGg.Width = 40;
			// 
			// colHeaderBg
			// 
			this.colHeaderBg.Text = "B";
			this.colHeaderBg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderBg.Width = 40;
			// 
			// colHeaderHg
			// 
			this.colHeaderHg.Text = "H";
			this.colHeaderHg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderHg.Width = 40;
			// 
			// colHeaderSg
			// 
			this.colHeaderSg.Text = "S";
			this.colHeaderSg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderSg.Width = 40;
			// 
			// colHeaderLg
			// 
			this.colHeaderLg.Text = "L";
			this.colHeaderLg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderLg.Width = 40;
			// 
			// colHeaderSsg
			// 
			this.colHeaderSsg.Text = "s";
			this.colHeaderSsg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderSsg.Width = 40;
			// 
			// colHeaderVvg
			// 
			this.colHeaderVvg.Text = "v";
			this.colHeaderVvg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderVvg.Width = 40;
			// 
			// colHeaderPg
			// 
			this.colHeaderPg.Text = "P";
			this.colHeaderPg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHeaderPg.Width = 40;
			// 
			// colHeaderOther
			// 
			this.colHeaderOther.Text = "備考";
			this.colHeaderOther.Width = 40;
			// 
			// btOk
			// 
			this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btOk.Enabled = false;
			this.btOk.Location = new System.Drawing.Point(433, 312);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(70, 27);
			this.btOk.TabIndex = 6;
			this.btOk.Text = "&OK";
			this.btOk.UseVisualStyleBackColor = true;
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			this.btOk.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(509, 312);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(70, 27);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "キャンセル";
			this.btCancel.UseVisualStyleBackColor = true;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			this.btCancel.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
			// 
			// lbColor
			// 
			this.lbColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.lbColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbColor.Location = new System.Drawing.Point(371, 313);
			this.lbColor.Name = "lbColor";
			this.lbColor.Size = new System.Drawing.Size(48, 26);
			this.lbColor.TabIndex = 5;
			this.lbColor.Text = "―";
			this.lbColor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbSelectedColor
			// 
			this.lbSelectedColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.lbSelectedColor.AutoSize = true;
			this.lbSelectedColor.Location = new System.Drawing.Point(350, 318);
			this.lbSelectedColor.Margin = new System.Windows.Forms.Padding(0);
			this.lbSelectedColor.Name = "lbSelectedColor";
			this.lbSelectedColor.Size = new System.Drawing.Size(19, 15);
			this.lbSelectedColor.TabIndex = 4;
			this.lbSelectedColor.Text = "色";
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList.ImageSize = new System.Drawing.Size(13, 13);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// cxScaleGeneral
			// 
			this.cxScaleGeneral.AutoSize = true;
			this.cxScaleGeneral.Location = new System.Drawing.Point(110, 317);
			this.cxScaleGeneral.Name = "cxScaleGeneral";
			this.cxScaleGeneral.Size = new System.Drawing.Size(102, 19);
			this.cxScaleGeneral.TabIndex = 2;
			this.cxScaleGeneral.Text = "一般スケール(&G)";
			this.toolTip.SetToolTip(this.cxScaleGeneral, "一般的な 100 %、360 度 スケールで表示します。");
			this.cxScaleGeneral.UseVisualStyleBackColor = true;
			this.cxScaleGeneral.Visible = false;
			this.cxScaleGeneral.CheckedChanged += new System.EventHandler(this.cxScaleGeneral_CheckedChanged);
			this.cxScaleGeneral.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiCopyName,
            this.tsmiCopyHex,
            this.tsmiCopy,
            this.tsSeparator0,
            this.tsmiOrderReset,
            this.tsmiOrderName,
            this.tsmiOrderH,
            this.tsmiOrderS,
            this.tsmiOrderL,
            this.tsmiOrderSs,
            this.tsmiOrderVv,
            this.tsmiOrderP,
            this.tsSeparator1,
            this.tsmiHelp});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.ShowCheckMargin = true;
			this.contextMenuStrip.ShowImageMargin = false;
			this.contextMenuStrip.Size = new System.Drawing.Size(192, 302);
			this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
			this.contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
			// 
			// tsmiCopyName
			// 
			this.tsmiCopyName.Name = "tsmiCopyName";
			this.tsmiCopyName.Size = new System.Drawing.Size(191, 22);
			this.tsmiCopyName.Text = "色名称コピー (&C)";
			// 
			// tsmiCopyHex
			// 
			this.tsmiCopyHex.Name = "tsmiCopyHex";
			this.tsmiCopyHex.Size = new System.Drawing.Size(191, 22);
			this.tsmiCopyHex.Text = "RGB 16 進値をコピー (&D)";
			// 
			// tsmiCopy
			// 
			this.tsmiCopy.Name = "tsmiCopy";
			this.tsmiCopy.Size = new System.Drawing.Size(191, 22);
			this.tsmiCopy.Text = "値を含めてコピー (&E)";
			this.tsmiCopy.ToolTipText = "色名称、RGB各値、HSL各値、一般スケールのRGB各値、\r\nHSL各値、備考、RGB10進値(alpha含む)、16進値、を\r\nTab 区切りでコピー。";
			// 
			// tsSeparator0
			// 
			this.tsSeparator0.Name = "tsSeparator0";
			this.tsSeparator0.Size = new System.Drawing.Size(188, 6);
			// 
			// tsmiOrderReset
			// 
			this.tsmiOrderReset.Name = "tsmiOrderReset";
			this.tsmiOrderReset.Size = new System.Drawing.Size(191, 22);
			this.tsmiOrderReset.Text = "表示順リセット (&R)";
			this.tsmiOrderReset.ToolTipText = "定義順";
			// 
			// tsmiOrderName
			// 
			this.tsmiOrderName.Name = "tsmiOrderName";
			this.tsmiOrderName.Size = new System.Drawing.Size(191, 22);
			this.tsmiOrderName.Text = "色名称順 (&N)";
			// 
			// tsmiOrderH
			// 
			this.tsmiOrderH.Name = "tsmiOrderH";
			this.tsmiOrderH.Size = new System.Drawing.Size(191, 22);
			this.tsmiOrderH.Text = "HSL/HSV 色合い順 (&H)";
			this.tsmiOrderH.ToolTipText = "HSL の H:Hue";
			// 
			// tsmiOrderS
			// 
			this.tsmiOrderS.Name = "tsmiOrderS";
			this.tsmiOrderS.Size = new System.Drawing.Size(191, 22);
			this.tsmiOrderS.Text = "HSL 鮮やかさ順 (&S)";
			this.tsmiOrderS.ToolTipText = "HSL の S:Saturation";
			// 
			// tsmiOrderL
			// 
			this.tsmiOrderL.Name = "tsmiOrderL";
			this.tsmiOrderL.Size = new System.Drawing.Size(191, 22);
			this.tsmiOrderL.Text = "HSL 明るさ順 (&L)";
			this.tsmiOrderL.ToolTipText = "HSL の L:Lightness";
			// 
			// tsmiOrderSs
			// 
			this.tsmiOrderSs.Name = "tsmiOrderSs";
			this.tsmiOrderSs.Size = new System.Drawing.Size(191, 22);
			this.tsmiOrderSs.Text = "HSV 鮮やかさ順 (&T)";
			// 
			// tsmiOrderVv
			// 
			this.tsmiOrderVv.Name = "tsmiOrderVv";
			this.tsmiOrderVv.Size = new System.Drawing.Size(191, 22);
			this.tsmiOrderVv.Text = "HSV 明るさ順 (&V)";
			this.tsmiOrderVv.ToolTipText = "HSV の V:Value";
			// 
			// tsmiOrderP
			// 
			this.tsmiOrderP.Name = "tsmiOrderP";
			this.tsmiOrderP.Size = new System.Drawing.Size(191, 22);
			this.tsmiOrderP.Text = "明るさ順 (&P)";
			this.tsmiOrderP.ToolTipText = "Perceived brightness";
			// 
			// tsSeparator1
			// 
			this.tsSeparator1.Name = "tsSeparator1";
			this.tsSeparator1.Size = new System.Drawing.Size(188, 6);
			// 
			// tsmiHelp
			// 
			this.tsmiHelp.Name = "tsmiHelp";
			this.tsmiHelp.Size = new System.Drawing.Size(191, 22);
			this.tsmiHelp.Text = "説明書を開く (&G)";
			// 
			// cxDetail
			// 
			this.cxDetail.AutoSize = true;
			this.cxDetail.Location = new System.Drawing.Point(12, 317);
			this.cxDetail.Name = "cxDetail";
			this.cxDetail.Size = new System.Drawing.Size(90, 19);
			this.cxDetail.TabIndex = 1;
			this.cxDetail.Text = "詳細表示(&D)";
			this.toolTip.SetToolTip(this.cxDetail, "RGB, HSL の値を表示します。");
			this.cxDetail.UseVisualStyleBackColor = true;
			this.cxDetail.CheckedChanged += new System.EventHandler(this.cxDetail_CheckedChanged);
			this.cxDetail.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
			// 
			// cxDirect
			// 
			this.cxDirect.AutoSize = true;
			this.cxDirect.Location = new System.Drawing.Point(220, 317);
			this.cxDirect.Name = "cxDirect";
			this.cxDirect.Size = new System.Drawing.Size(85, 19);
			this.cxDirect.TabIndex = 3;
			this.cxDirect.Text = "直接設定(&I)";
			this.toolTip.SetToolTip(this.cxDirect, "色を選択すると直接設定します。");
			this.cxDirect.UseVisualStyleBackColor = true;
			this.cxDirect.Visible = false;
			this.cxDirect.CheckedChanged += new System.EventHandler(this.cxDirect_CheckedChanged);
			this.cxDirect.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
			// 
			// ColorNameDialog
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(589, 345);
			this.ContextMenuStrip = this.contextMenuStrip;
			this.Controls.Add(this.lbColor);
			this.Controls.Add(this.cxDetail);
			this.Controls.Add(this.cxDirect);
			this.Controls.Add(this.lbSelectedColor);
			this.Controls.Add(this.cxScaleGeneral);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.lvColor);
			this.Font = new System.Drawing.Font("Yu Gothic UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColorNameDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NameDialog_FormClosing);
			this.Shown += new System.EventHandler(this.NameDialog_Shown);
			this.SystemColorsChanged += new System.EventHandler(this.NameDialog_SystemColorsChanged);
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		internal System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ColumnHeader colHeaderName;
		/// <summary>
		/// The designer adds columns in this order: name at 0, Rw to Pw at 1 to 9, Rg to Pg at 10
		/// to 18, Other at 19. SetScale and the comparer's text branch depend on these indices.
		/// </summary>
		private System.Windows.Forms.ColumnHeader colHeaderRw;
		private System.Windows.Forms.ColumnHeader colHeaderGw;
		private System.Windows.Forms.ColumnHeader colHeaderBw;
		private System.Windows.Forms.ColumnHeader colHeaderHw;
		private System.Windows.Forms.ColumnHeader colHeaderSw;
		private System.Windows.Forms.ColumnHeader colHeaderLw;
		private System.Windows.Forms.ColumnHeader colHeaderOther;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Label lbColor;
		private System.Windows.Forms.Label lbSelectedColor;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.CheckBox cxScaleGeneral;
		private System.Windows.Forms.ToolStripMenuItem tsmiCopy;
		private System.Windows.Forms.ToolStripMenuItem tsmiCopyName;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.CheckBox cxDirect;
		private System.Windows.Forms.ColumnHeader colHeaderLg;
		private System.Windows.Forms.ColumnHeader colHeaderHg;
		private System.Windows.Forms.ColumnHeader colHeaderSg;
		private System.Windows.Forms.ColumnHeader colHeaderRg;
		private System.Windows.Forms.ColumnHeader colHeaderGg;
		private System.Windows.Forms.ColumnHeader colHeaderBg;
		private System.Windows.Forms.ToolStripSeparator tsSeparator0;
		private System.Windows.Forms.ToolStripMenuItem tsmiOrderReset;
		private System.Windows.Forms.ToolStripMenuItem tsmiOrderName;
		private System.Windows.Forms.ToolStripMenuItem tsmiOrderH;
		private System.Windows.Forms.ToolStripMenuItem tsmiOrderS;
		private System.Windows.Forms.ToolStripMenuItem tsmiOrderL;
		private System.Windows.Forms.ToolStripSeparator tsSeparator1;
		private System.Windows.Forms.ListView lvColor;
		internal System.Windows.Forms.CheckBox cxDetail;
		private System.Windows.Forms.ColumnHeader colHeaderVvw;
		private System.Windows.Forms.ColumnHeader colHeaderVvg;
		private System.Windows.Forms.ColumnHeader colHeaderPw;
		private System.Windows.Forms.ColumnHeader colHeaderPg;
		private System.Windows.Forms.ToolStripMenuItem tsmiOrderVv;
		private System.Windows.Forms.ToolStripMenuItem tsmiOrderP;
		private System.Windows.Forms.ToolStripMenuItem tsmiHelp;
		private System.Windows.Forms.ColumnHeader colHeaderSsg;
		private System.Windows.Forms.ColumnHeader colHeaderSsw;
		private System.Windows.Forms.ToolStripMenuItem tsmiOrderSs;
		private System.Windows.Forms.ToolStripMenuItem tsmiCopyHex;
	}
}
