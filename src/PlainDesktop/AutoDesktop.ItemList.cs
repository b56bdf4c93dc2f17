/*
 * Manages the automatic-desktop rule list: it lists top-level windows in a combo box, builds a
 * CAutoItem rule from a picked window, shows each rule as a row of LvAuto, and loads the selected
 * rule into the editing controls. LsAutoTmp and LvAuto are kept in step by index, so item i of the
 * list view always shows rule i. Adding, removing and moving each update both collections
 * together. IgnoreEvent is raised while controls are filled from code, and TmLvAuto defers
 * handling of an empty selection until it is certain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Windows.Forms;

using NativeMethods = Library.NativeMethods;
using CDt = Library.CDt;
using MsgBoxA = Library.MsgBoxA;
using Util = Library.Util;
using NumericUpDownB = Library.NumericUpDownB;

namespace PlainDesktop
{
	partial class AutoDesktop : Form
	{
		/// <summary>
		/// Refills CmAutoEntry at most once every 3 seconds unless force is true, and returns
		/// whether it refilled. For example, a call 2 seconds after the last refresh with force
		/// false returns false and leaves the list as it was.
		/// </summary>
		private bool UpdateCmAutoItems(bool force)
		{
			DateTime dt = DateTime.Now;
			if(!force && dt - UpdateCmAutoItemsDate < TimeSpan.FromSeconds(3)) return false;
			// The time is stored before enumerating, so the 3-second window counts from the start
			// of this refresh.
			UpdateCmAutoItemsDate = dt;

			List<CWin> ls = ListWindow(false);
			// The previous IgnoreEvent value is restored afterwards rather than set to false, so a
			// caller that had already raised it, such as AddAutoItem, keeps it raised.
			bool ign = IgnoreEvent;	IgnoreEvent = true;

			CmAutoEntry.Items.Clear();			
			CmAutoEntry.Items.AddRange(ls.ToArray());
			// This trailing entry is a plain string, not a CWin; code that casts Items[index] to
			// CWin must only be given indexes of the entries before it.
			CmAutoEntry.Items.Add("　　　　　　　　　　--- 更新 ---");
			
			IgnoreEvent = ign;
			return true;
		}
	   
	   /// <summary>
	   /// Enumerates top-level windows in Z-order through EnumWindows, drops those excluded by the
	   /// Stgs.Except flags, and returns the rest as CWin objects. With bounds true it also fills
	   /// WinInfo and the DWM extended frame, and skips any window whose query fails.
	   /// </summary>
	   internal List<CWin> ListWindow(bool bounds)
		{
			List<CWin> lsWin = new List<CWin>();
			Rectangle rcDt = Screen.FromControl(this).Bounds;

			lsWin.Clear();
			enumStatus.EnumCount++;
			NativeMethods.EnumWindows((hWnd, lParam) => {
				// Order takes the counter before it is incremented, and the counter advances for
				// skipped windows too. Order therefore gives the position in the enumeration, not
				// in the returned list.
				int order = enumStatus.TopLevel++;

				// Returning false stops EnumWindows, so no window that comes after the desktop
				// handle in the enumeration is listed.
				if(hWnd == CDt.Desktop) return false;

				uint thread = NativeMethods.GetWindowThreadProcessId(hWnd, out uint process);

				// For windows of the CDt.ProcId process, those whose class name cannot be read,
				// and the Shell_TrayWnd and WorkerW classes, are skipped.
				if(process == CDt.ProcId)
				{
					if( Util.GetWinClassName(hWnd, out string className)!=0 || 
						className == "Shell_TrayWnd" || className == "WorkerW")
						return true;
				}

				var exc = Stgs.Except;

				if(exc.HasFlag(EExcept.My) && process == Program.myProcessId) return true;

				// A window whose title cannot be read is always skipped, whatever the flags. An
				// empty title is skipped only with EExcept.NoTitle.
				if(Util.GetWinText(hWnd, out string title)!=0) return true;

				if(exc.HasFlag(EExcept.NoTitle) && string.IsNullOrEmpty(title)) return true;

				if(Util.GetWinStyle(hWnd, out uint style)!=0) return true;

				bool isMini = Util.IsFlag(style, NativeMethods.WS_MINIMIZE);
				bool visible = Util.IsFlag(style, NativeMethods.WS_VISIBLE);

				if(visible)
				{
					// A window with WS_VISIBLE may still be cloaked by DWM, in which case it
					// counts as not visible. A failed query drops the window.
					int hr = NativeMethods.DwmGetWindowAttribute(hWnd, NativeMethods.DWMWA.CLOAKED, out int attrib, Marshal.SizeOf(typeof(int)));
					if(hr!=0) return true;

					visible = (attrib == 0);
				}

				if(exc.HasFlag(EExcept.Hidden) && !visible) return true;

				if(exc.HasFlag(EExcept.Minimized) & isMini) return true;

				// For a minimized window the restored rectangle from rcNormal is measured instead
				// of its current one. With ExceptShort 10, a 200x8 window is dropped because its
				// height is 8 <= 10.
				if(exc.HasFlag(EExcept.Short))
				{
					NativeMethods.RECT rc = new NativeMethods.RECT();
					if(isMini)
					{
						NativeMethods.WINDOWPLACEMENT wp = new NativeMethods.WINDOWPLACEMENT();
						wp.Length = NativeMethods.WINDOWPLACEMENT.SizeOf;
						if(!NativeMethods.GetWindowPlacement(hWnd, ref wp)) return true;
						rc = wp.rcNormal;
					}
					else
					{
						if(!NativeMethods.GetWindowRect(hWnd, ref rc)) return true;
					}

					int sless = Stgs.ExceptShort;
					if(rc.Width <= sless || rc.Height <= sless) return true;
				}

				NativeMethods.WINDOWINFO wi = new NativeMethods.WINDOWINFO();
				wi.cbSize = NativeMethods.WINDOWINFO.SizeOf;
				 
				NativeMethods.RECT bNow = new NativeMethods.RECT();

				// Without bounds, WinInfo holds only cbSize and ExtFrame stays empty.
				if(bounds)
				{
					if(!NativeMethods.GetWindowInfo(hWnd, ref wi)) return true;					
					if(NativeMethods.DwmGetWindowAttribute(hWnd, NativeMethods.DWMWA.EXTENDED_FRAME_BOUNDS, out bNow, NativeMethods.RECT.SizeOf)!=0) return true;
				}

				var win = new CWin{
					hWnd = hWnd,
					ThreadId = thread,
					ProcessId = process,
					Text = title,
					Order = order,
					Visible = visible,
					WinInfo = wi,
					ExtFrame = bNow,
				};

				lsWin.Add(win);

				return true;
			}, 0);

			enumStatus.Date = DateTime.Now;

			return lsWin;
		}
		
		/// <summary>
		/// Builds a rule for base sbs from the combo entry at index and appends it to LsAutoTmp and
		/// LvAuto. It returns the new row, or null when the window is gone, data cannot be read, or
		/// the user declines. A message stored in error is shown by the finally block, prefixed by
		/// the window text, on every return that set it.
		/// </summary>
		private ListViewItem AddAutoItem(int index, string sbs)
		{
			CWin win = (CWin)CmAutoEntry.Items[index];
			if(win == null) return null;

			IntPtr hWnd = win.hWnd;
			string error = null;
			ListViewItem li = null;

			try {

			// ウィンドウの存在確認
			if(!NativeMethods.IsWindow(hWnd))
			{
				bool ign = IgnoreEvent;	IgnoreEvent = true;
				UpdateCmAutoItems(true);	//	リストを更新
				IgnoreEvent = ign;

				error = "ウインドウは削除されたので登録できません。\r\n\r\n（リストを更新しました）";
				return null;
			}

			string sPath = null, sProcName = null;
			bool needsProcName = false;
			bool utilProcName = false;
			
			// プロセスパス取得
			try
			{
				using(Process p = Process.GetProcessById((int)win.ProcessId))
				{
					sProcName = p.ProcessName;
					// This flag is set after ProcessName succeeds but before MainModule is read.
					// The catch can then tell whether the process name is available as a fallback
					// when only the path failed.
					needsProcName = true;	//	成功
					sPath = p.MainModule.FileName;
				}
			}
			catch (Exception er)
			{
				error = "ウインドウを作成したプロセスのパスを取得できません。\n" + er.Message + "\n\n" +
						(needsProcName ? "権限を有するユーザで実行し直すのを勧めますか、代替としてプロセス名での指定も可能です。プロセス名で指定しますか。\n\n" +
						"［はい］プロセス名で指定する\n［いいえ］中止する" : "権限を有するユーザで実行し直す必要があります。");
				var btns = needsProcName? MsgBoxA.MBBtns.YesNo : MsgBoxA.MBBtns.OK;
				DialogResult dr = MsgBoxA.MBox(this, error, btns);
				// The message has already been shown here, so error is cleared to keep the finally
				// block from showing it a second time.
				error = null;
				if(!needsProcName || dr != DialogResult.Yes)
				{
					return null;
				}

				// With the user's consent, the process name stands in for the path and
				// MatchProcessName marks the rule accordingly.
				sPath = sProcName;
				utilProcName = true;
			}

			// ウインドウクラス名
			int hr = Util.GetWinClassName(hWnd, out string className);
			if(hr!=0)
			{
				error = "ウインドウのクラス名を取得できないため登録できません。\r\n\r\n" + Util.sWin32Error(hr);
				return null;
			}

			// ウインドウスタイル
			NativeMethods.WINDOWINFO wi = new NativeMethods.WINDOWINFO();
			wi.cbSize = NativeMethods.WINDOWINFO.SizeOf;

			if(!NativeMethods.GetWindowInfo(hWnd, ref wi))
			{
				error = "ウインドウ情報を取得できないため登録できません。\r\n\r\n" + Util.sWin32Error(hr);
				return null;
			}

			bool isMinimized = Util.IsFlag(wi.dwStyle, NativeMethods.WS_MINIMIZE);
			bool isMaximized = Util.IsFlag(wi.dwStyle, 0x01000000u);	//	WS_MAXIMIZE

			NativeMethods.RECT rc;

			// A minimized window's current rectangle is its iconic one, so its restored rectangle
			// from rcNormal is stored instead.
			if(isMinimized)
			{
				NativeMethods.WINDOWPLACEMENT wp = new NativeMethods.WINDOWPLACEMENT();
				wp.Length = NativeMethods.WINDOWPLACEMENT.SizeOf;

				if(!NativeMethods.GetWindowPlacement(hWnd, ref wp))
				{
					hr = Marshal.GetLastWin32Error();
					error = "通常表示時の位置とサイズ取得に失敗したため登録できません。\r\n\r\n" + Util.sWin32Error(hr);
					
					return null;
				}

				rc = wp.rcNormal;
			}
			else
			{
				rc = wi.rcWindow;
			}

			// 予備ユーザーパラメーター
			IntPtr userData = NativeMethods.GetWindowLongPtr(hWnd, NativeMethods.GWLP_USERDATA);
			// Zero is both a valid stored value and the failure result, so only a nonzero last
			// error is treated as failure.
			if(userData == IntPtr.Zero)
			{
				hr = Marshal.GetLastWin32Error();
				if(hr != 0)
				{
					error = "WS_USERDATA の取得に失敗したため登録できません。\r\n\r\n" + Util.sWin32Error(hr);
					return null;
				}
			}

			// Only the low 32 bits are kept, so 0x100000005 gives 5. Values with the top bit set
			// come out negative in an unchecked context, for example 0xFFFFFFFF gives -1.
			int udata = (int)(userData.ToInt64() & 0xffffffff);

			string sName = AutoItemDefaultName(sProcName, false);

			CAutoItem aui = new CAutoItem{
				Base = sbs,
				Name = sName,

				Win = win,
				MatchPathStr = sPath,
				MatchProcessName = utilProcName,
				MatchTitleStr = win.Text,
				MatchClassStr = className,

				MatchSizeKind = isMinimized ? EMatchSize.Minimized :
					(isMaximized ? EMatchSize.Maximized : EMatchSize.None),
				MatchWidth = rc.Width,
				MatchHeight = rc.Height,
				MatchX = rc.Left,
				MatchY = rc.Top,
				MatchDataValue = udata,

				Client = isMinimized ? EClient.Outside : EClient.Inside,
				Entry = DateTime.Now,
			};
			
			// The rule is appended to LsAutoTmp before its row is added to LvAuto, so both get the
			// same last index.
			LsAutoTmp.Add(aui);

			// リストビューアイテム追加
			var subs = LvAutoSubItems(aui);
			li = LvAuto.Items.Add(new ListViewItem(subs));
			li.Checked = aui.IsOn;
			}finally
			{
				if(error != null)
				{
					string win32 = Util.LimitWidth(win.ToString(), 48, "..");
					MsgBoxA.MBox(this, win32 + "\r\n\r\n" + error);
				}
			}

			return li;
		}

		/// <summary>
		/// Removes the selected rule and its row at the same index, disposing the rule's captured
		/// bitmap first.
		/// </summary>
		private void BtAutoRemoveClick(object sender, EventArgs e)
		{
			int iSel = LvAutoSelectedIndex();
			if(iSel < 0) return;

			CAutoItem aui = LsAutoTmp[iSel];

			if(aui.MatchImageBmp != null) aui.MatchImageBmp.Dispose();

			LsAutoTmp.RemoveAt(iSel);
			LvAuto.Items.RemoveAt(iSel);
			SetAutoDesktopText(false);
		}

		private void LvAutoAfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			int index = e.Item;

			// A null label means the edit ended without a new text. The edit is cancelled and the
			// rule's name is left unchanged.
			if(e.Label == null)
			{
				e.CancelEdit = true;
			}
			else
			{
				LsAutoTmp[index].Name = e.Label;
			}

			SetAutoDesktopText(false);
		}

		private void LvAutoItemChecked(object sender, ItemCheckedEventArgs e)
		{
			int iSel = e.Item.Index;
			// ItemChecked can arrive for a row without a matching rule, for example while rows are
			// being added; such events are ignored.
			if(iSel < 0 || iSel >= LsAutoTmp.Count) return;

			LsAutoTmp[iSel].IsOn = e.Item.Checked;

			SetAutoDesktopText(false);
		}

		private int LvAutoSelectedIndex()
		{
			// Returns the first selected index, or -1 when nothing is selected.
			return (LvAuto.SelectedIndices.Count == 0) ? -1 : LvAuto.SelectedIndices[0];
		}

		private void LvAutoSelectedIndexChanged(object sender, EventArgs e)
		{
			// Stopping the timer first discards a pending empty-selection check once a real
			// selection arrives. Moving from one row to another then does not clear the controls
			// in between.
			TmLvAuto.Stop();

			if(IgnoreEvent) return;

			int iSel = LvAutoSelectedIndex();
			if(iSel < 0)
			{
				TmLvAuto.Start();	//	ctrl+clickで-1になり操作不能になるため..タイマで処理。
				return;
			}

			SetAutoItemControls(iSel);

			SetAutoDesktopText(false);
		}

		/// <summary>
		/// Returns the cell text of rule aui for column chdr, with null meaning an empty cell. A ㊣
		/// prefix marks a text match that is not Exact, and csProcName prefixes a path that is
		/// really a process name.
		/// </summary>
		private string LvAutoSubItem(CAutoItem aui, ColumnHeader chdr)
		{
			string sub = null;

			if(chdr == ColName)
			{
				sub = aui.Name;
			}
			else if(chdr == ColMatchPath)
			{
				sub = (aui.MatchPath == EMatch.None) ? null : 
						(aui.MatchPath == EMatch.Exact ? "" : "㊣") +
						(aui.MatchProcessName ? csProcName : null) + aui.MatchPathStr;
			}
			else if(chdr == ColMatchTitle)
			{
				sub = (aui.MatchTitle == EMatch.None) ? null :
						(aui.MatchTitle == EMatch.Exact ? "" : "㊣") + aui.MatchTitleStr;
			}
			else if(chdr == ColMatchClass)
			{
				sub = (aui.MatchClass == EMatch.None) ? null :
						(aui.MatchClass == EMatch.Exact ? "" : "㊣") + aui.MatchClassStr;
			}
			else if(chdr == ColMatchSize)
			{
				var eMatchSize = aui.MatchSizeKind;
				string w = string.Format("{0}", aui.MatchWidth);
				string h = string.Format("{0}", aui.MatchHeight);
				string wxh = w + "x" + h;

				// With MatchWidth 800 and MatchHeight 600, LessThan gives "＜800x600" and LessThanH
				// gives "＜＊x600". The ＊ stands for the side that is not compared.
				sub = (!aui.MatchSize) ? null :
						(eMatchSize == EMatchSize.LessThanH	? "＜＊x" + h :
						 eMatchSize == EMatchSize.GreaterThanH ? "＞＊x" + h  :
						 eMatchSize == EMatchSize.NotEqualH	? "≠＊x" + h :
						 eMatchSize == EMatchSize.EqualH	? "＊x" + h :
						 eMatchSize == EMatchSize.LessThanW	? "＜" + w + "x＊" :
						 eMatchSize == EMatchSize.GreaterThanW ? "＞" + w + "x＊"  :
						 eMatchSize == EMatchSize.NotEqualW	? "≠" + w + "x＊" :
						 eMatchSize == EMatchSize.EqualW	? w + "x＊" :
						 eMatchSize == EMatchSize.LessThan	? "＜" + wxh :
						 eMatchSize == EMatchSize.GreaterThan	? "＞" + wxh :
						 eMatchSize == EMatchSize.NotEqual	? "≠" + wxh      :
						 eMatchSize == EMatchSize.Equal		? wxh ?? "" :
						 eMatchSize == EMatchSize.Maximized	? "最大化" :
						 eMatchSize == EMatchSize.Minimized	? "最小化" :
						 eMatchSize == EMatchSize.Normal	? "通常表示" :
						 null);
			}
			else if(chdr == ColMatchLoc)
			{
				// Location is shown only when it can apply: not when the size match is Minimized
				// or Maximized. The same rule enables the location controls in
				// SetAutoItemControls.
				if(aui.MatchLoc && (!aui.MatchSize ||
					!(aui.MatchSizeKind == EMatchSize.Minimized || aui.MatchSizeKind == EMatchSize.Maximized)))
				{
					var eMatchKind = aui.MatchLocKind;
					string x = string.Format("{0}", aui.MatchX);
					string y = string.Format("{0}", aui.MatchY);
					string xy = x + "," + y;

					sub =
						eMatchKind == EMatchLoc.LessThanY	? "＜＊," + y :
						eMatchKind == EMatchLoc.GreaterThanY ? "＞＊," + y  :
						eMatchKind == EMatchLoc.NotEqualY	? "≠＊," + y :
						eMatchKind == EMatchLoc.EqualY		? "＊," + y :
						eMatchKind == EMatchLoc.LessThanX	? "＜" + x + ",＊" :
						eMatchKind == EMatchLoc.GreaterThanX ? "＞" + x + ",＊" :
						eMatchKind == EMatchLoc.NotEqualX	? "≠" + x + ",＊" :
						eMatchKind == EMatchLoc.EqualX		? x + ",＊" :
						eMatchKind == EMatchLoc.LessThan	? "＜" + xy :
						eMatchKind == EMatchLoc.GreaterThan	? "＞" + xy :
						eMatchKind == EMatchLoc.NotEqual	? "≠" + xy      :
						eMatchKind == EMatchLoc.Equal		? xy ?? ""  : null;
				}
			}
			else if(chdr == ColMatchColor)
			{
				if(aui.MatchColor != EColor.None)
				{
					string d = (aui.MatchColor==EColor.Direct)? "直接" : "間接";

					if(aui.MatchImage == EMatchImage.ColorSingle)
					{
						sub = "色 " + d + " " + ((aui.MatchColorType == EColorType.None)? "未設定" :
							MatchColorStr(aui.MatchColorType, aui.MatchColorColor));
					}
					if(aui.MatchImage == EMatchImage.ColorMulti)
					{
						int nColors = 0;
						// Only entries whose colour type is set are counted, so unset slots do not
						// add to the number shown.
						foreach(var c in aui.MatchColorNumA)
						{
							if(c.MatchColorType != EColorType.None) nColors++;
						}
						sub = string.Format("{0} 色 {1}", nColors, d);
					}
					if(aui.MatchImage == EMatchImage.Image)
					{
						// "未採取" is appended when no bitmap is held or its size differs from
						// MatchImageSize.
						sub = "画像 " + d + " " + MatchImageSizeText(aui).Replace(" ", "") + 
								(aui.MatchImageBmp == null || aui.MatchImageBmp.Size != aui.MatchImageSize ? " 未採取" : null);
					}
				}
			}
			else if(chdr == ColMatchData)
			{
				var eMatchKind = aui.MatchDataKind;

				// For a data value of 255, Hex shows "0xFF"; for 1234, Dec shows "1,234". A kind
				// suffix follows, and unknown enum values show "???".
				string snum =
					aui.MatchData == EMatchData.Hex? string.Format("0x{0:X}", aui.MatchDataValue) :
					aui.MatchData == EMatchData.Dec? string.Format("{0:#,0}", aui.MatchDataValue) :
					aui.MatchData == EMatchData.None? null : "???";

				string skind = 
					eMatchKind == EMatchDataKind.More ? " 以上" :
					eMatchKind == EMatchDataKind.Less ? " 以下" :
					eMatchKind == EMatchDataKind.NotEqual ? " 以外" :
					eMatchKind == EMatchDataKind.Equal ? null : " ???";

				sub = (aui.MatchData == EMatchData.None) ? null : snum + skind;
			}
			else if(chdr == ColDesktop)
			{
				sub = AutoDtDoStr(aui);
			}
			else if(chdr == ColRunCmd)
			{
				if(aui.RunCmd)
				{
					string cmd = aui.RunCmdStr;
					sub = (aui.RunCmdMin? "最小化 " : null) + (string.IsNullOrEmpty(cmd)? "未設定" : cmd);
				}
			}
			else if(chdr == ColAtOff)
			{
				sub = (aui.AtOff) ? "オフ" : null;
			}
			else if(chdr == ColModify)
			{
				if(aui.Modify != DateTime.MinValue)
					sub = Util.sDateTimeSimple(aui.Modify, DateTime.Now, false, false, false, true);
			}
			else if(chdr == ColEntry)
			{
				sub = Util.sDateTimeSimple(aui.Entry, DateTime.Now, false, false, false, true);
			}

			return sub;
		}

		private string[] LvAutoSubItems(CAutoItem aui)
		{
			// Cells are placed by each column's Index, not its display position, so the array
			// matches the Columns collection even after columns are reordered.
			string[] subs = new string[LvAuto.Columns.Count];

			foreach(ColumnHeader chdr in LvAuto.Columns)
			{
				subs[chdr.Index] = LvAutoSubItem(aui, chdr);
			}

			return subs;
		}

		private void TmLvAutoTick(object sender, EventArgs e)
		{
			// Runs once, after a deselection. It clears the controls only if nothing has been
			// selected again in the meantime.
			TmLvAuto.Stop();

			if(LvAutoSelectedIndex() == -1)
			{
				SetAutoItemControls(-1);
				SetAutoDesktopText(false);
			}
		}

		/// <summary>設定中項目を書式として画面に表示する（CtrlはSuspendされているものとする）</summary>
		private void SetAutoItemControls(int index)
		{
			// Passing -1 clears and disables the groups; any other index loads that rule.
			// IgnoreEvent is set to false at the end, not restored to its earlier value.
			TmLvAuto.Stop();
			IgnoreEvent = true;

			CAutoItem aui = (index == -1) ? null : LsAutoTmp[index];

			//  削除ボタンの有効化
			bool mtch = (aui != null);
			BtAutoRemove.Enabled = mtch;

			//  各CTRLのクリア
			foreach(GroupBox gr in new GroupBox[]{ GrWindow, GrExecute, GrExecute, GrRunCmd })
			{
				gr.Enabled = mtch;

				if(mtch) continue;

				foreach(Control c in gr.Controls)
				{
					if(c is CheckBox)
					{
						((CheckBox)c).Checked = false;
					}
					else if(c is TextBox)
					{
						// Text boxes tagged with a NumericUpDownB are left alone when the controls
						// are cleared.
						if(!(((TextBox)c).Tag is NumericUpDownB))
						{
							((TextBox)c).Text = null;
						}
					}
					else if(c is NumericUpDown)
					{
						NumericUpDown nud = (NumericUpDown)c;
						// Numeric fields go to 0, or to their Minimum when that is above 0; a
						// Minimum of 1 gives 1.
						nud.Value = (nud.Minimum <= 0) ? 0 : nud.Minimum;
					}
					else if(c is ComboBox)
					{
						((ComboBox)c).SelectedIndex = -1;
					}
					else if(c == RbDtAll)
					{
						RbDtAll.Checked = true;
					}
				}
			}

			//  各CTRLに設定値をセット
			if(mtch)
			{
				//	Match タイトル
				EMatch eMatch = aui.MatchTitle;

				// Three-state mapping: None is Unchecked, Regexp is Indeterminate, any other kind
				// is Checked. The class and path boxes below use the same mapping.
				CxMatchTitle.CheckState =
					(eMatch == EMatch.None)? CheckState.Unchecked :
					(eMatch == EMatch.Regexp)? CheckState.Indeterminate : CheckState.Checked;

				TbMatchTitle.Text = aui.MatchTitleStr;
				TbMatchTitle.Enabled = (aui.MatchTitle != EMatch.None);
				SetTipTbMatch(TbMatchTitle, eMatch);

				//	Match 子CLASS名

				eMatch = aui.MatchClass;

				CxMatchClass.CheckState =
					(eMatch == EMatch.None)? CheckState.Unchecked :
					(eMatch == EMatch.Regexp)? CheckState.Indeterminate : CheckState.Checked;

				TbMatchClass.Text = aui.MatchClassStr;
				TbMatchClass.Enabled = (aui.MatchClass != EMatch.None);
				SetTipTbMatch(TbMatchClass, eMatch);

				//	Match プロセスパス

				eMatch = aui.MatchPath;

				CxMatchPath.CheckState =
					(eMatch == EMatch.None)? CheckState.Unchecked :
					(eMatch == EMatch.Regexp)? CheckState.Indeterminate : CheckState.Checked;

				TbMatchPath.Text = (aui.MatchProcessName ? csProcName : null) + aui.MatchPathStr;

				SetTipTbMatch(TbMatchPath, eMatch);

				//	Match サイズ

				CxMatchSize.Checked = aui.MatchSize;

				// The combo index is the enum's numeric value, so the combo items must stay in
				// EMatchSize order. The same holds for the location and data kind combos.
				CmMatchSize.SelectedIndex = (int)aui.MatchSizeKind;
				CmMatchSize.Enabled = aui.MatchSize;

				NudMatchWidth.Value = aui.MatchWidth;
				NudMatchHeight.Value = aui.MatchHeight;

				EMatchSize eMatchKind = aui.MatchSizeKind;
				var maximized = eMatchKind == EMatchSize.Maximized || eMatchKind == EMatchSize.Minimized;

				bool enabled = aui.MatchSize && eMatchKind != EMatchSize.None && !maximized;

				// Width is disabled for the kinds that compare only height, and height is disabled
				// for those that compare only width.
				NudMatchWidth.Enabled = enabled && eMatchKind != EMatchSize.EqualH
						&& eMatchKind != EMatchSize.NotEqualH && eMatchKind != EMatchSize.GreaterThanH && eMatchKind != EMatchSize.LessThanH;

				NudMatchHeight.Enabled = enabled  && eMatchKind != EMatchSize.EqualW
						&& eMatchKind != EMatchSize.NotEqualW && eMatchKind != EMatchSize.GreaterThanW && eMatchKind != EMatchSize.LessThanW;

				//	Match 左上

				CxMatchLoc.Checked = aui.MatchLoc;

				enabled = (!aui.MatchSize ||
					!(aui.MatchSizeKind == EMatchSize.Minimized || aui.MatchSizeKind == EMatchSize.Maximized));

				CxMatchLoc.Enabled = enabled;
				CmMatchLoc.SelectedIndex = (int)aui.MatchLocKind;

				enabled = enabled && aui.MatchLoc;
				CmMatchLoc.Enabled = enabled;

				NudMatchX.Value = aui.MatchX;
				NudMatchY.Value = aui.MatchY;

				var eKindLoc = aui.MatchLocKind;
				NudMatchX.Enabled =
					enabled && eKindLoc != EMatchLoc.EqualY && eKindLoc != EMatchLoc.NotEqualY && eKindLoc != EMatchLoc.GreaterThanY
					&& eKindLoc != EMatchLoc.LessThanY;

				NudMatchY.Enabled = enabled && eKindLoc != EMatchLoc.EqualX && eKindLoc != EMatchLoc.NotEqualX  && eKindLoc != EMatchLoc.GreaterThanX
					&& eKindLoc != EMatchLoc.LessThanX;

				//	Match 色

				EColor eColor = aui.MatchColor;

				bool suppress = aui.MatchSize && aui.MatchSizeKind == EMatchSize.Minimized;

				// When the size match is Minimized, colour is shown unchecked without changing
				// aui.MatchColor.
				CxMatchColor.CheckState = (suppress || eColor == EColor.None)? CheckState.Unchecked :
					(eColor == EColor.Direct)? CheckState.Checked : CheckState.Indeterminate;

				//	Match 予備

				var eMatchData = aui.MatchData;

				CxMatchData.CheckState =
					eMatchData == EMatchData.None ? CheckState.Unchecked :
					eMatchData == EMatchData.Dec  ? CheckState.Checked : CheckState.Indeterminate;

				bool orgHex = NudMatchData.Hexadecimal;

				NudMatchData.Hexadecimal = (eMatchData == EMatchData.Hex);

				NudMatchData.Value = aui.MatchDataValue;
				NudMatchData.Enabled = (eMatchData != EMatchData.None);

				if(orgHex != NudMatchData.Hexadecimal)	//	16進/10進の切り替え再表示
				{
					// The value is assigned to a different number and then back, so it is set anew
					// after the base change: 0 becomes 1 then 0, and anything else becomes 0 then
					// its value.
					decimal wk = NudMatchData.Value;
					NudMatchData.Value = wk == 0 ? 1 : 0;
					NudMatchData.Value = wk;
				}

				CmMatchData.SelectedIndex = (int)aui.MatchDataKind;
				CmMatchData.Enabled = NudMatchData.Enabled;

				//	デスクトップ

				EDtAuto edt = aui.DtAuto;

				(
					(edt == EDtAuto.Last)	 ? RbDtLast		:
					(edt == EDtAuto.Number)  ? RbDtNumber	:
					(edt == EDtAuto.Name)	 ? RbDtName		:
					(edt == EDtAuto.New)	 ? RbDtNew		:
					(edt == EDtAuto.Current) ? RbDtCurrent	: RbDtAll
				).Checked = true;

				TbDtName.Text = aui.DtName;
				TbDtName.Enabled = (aui.DtAuto == EDtAuto.Name);
				NudDtNumber.Value = aui.DtNumber;
				NudDtNumber.Enabled = (aui.DtAuto == EDtAuto.Number);

				//	コマンド

				CxRunCmd.Checked = aui.RunCmd;
				CxRunCmdMin.Checked = aui.RunCmdMin;
				TbRunCmd.Text = aui.RunCmdStr;

				enabled = aui.RunCmd;
				CxRunCmdMin.Enabled = enabled;
				TbRunCmd.Enabled = enabled;

				//	無効
				CxAtOff.Checked = aui.AtOff;
			}

			SetMatchColorControls(aui);

			IgnoreEvent = false;
		}

		// アイテム 右クリック時
		private void CmsLvAutoOpening(object sender, CancelEventArgs e)
		{
			// Up is disabled on the first row and Down on the last, so a move always has a
			// neighbour to swap with.
			e.Cancel = false;

			var idx = LvAutoSelectedIndex();
			var has = LvAuto.Items.Count > 0 && idx >=0;

			TsmiUp.Enabled = has && idx != 0;
			TsmiDown.Enabled = has && idx != (LsAutoTmp.Count - 1);
		}

		/// <summary>　必要に応じてメニューをOpen状態で残す</summary>
		private void CmsAutoSetLvAutoClosing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			// KeepOpenMenu works for one close only: it is set after a move so the menu stays open
			// for the next move, and it is cleared on every closing attempt.
			e.Cancel = KeepOpenMenu;
			KeepOpenMenu = false;
		}

		private void CmsLvAutoItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			var tsi = e.ClickedItem;
			int index = LvAutoSelectedIndex();
			CAutoItem aui = (index < 0)? null : LsAutoTmp[index];

			if(tsi == TsmiUp || tsi == TsmiDown)
			{
				// The move assumes a valid neighbour, which the enabled state of TsmiUp and
				// TsmiDown guarantees. Moving row 2 up gives 1, and the same remove-and-insert is
				// applied to LsAutoTmp and LvAuto.
				int idx2 = index + ( (tsi == TsmiUp) ? -1 : 1 );

				LsAutoTmp.RemoveAt(index);
				LsAutoTmp.Insert(idx2, aui);
				LvAuto.BeginUpdate();

				var lvi = LvAuto.Items[index];
				LvAuto.Items.RemoveAt(index);
				LvAuto.Items.Insert(idx2, lvi);
				lvi.Selected = true;
				LvAuto.EnsureVisible(lvi.Index);

				TsmiUp.Enabled = idx2 != 0;
				TsmiDown.Enabled = idx2 != (LvAuto.Items.Count - 1);

				LvAuto.EndUpdate();
				KeepOpenMenu = true;
			}
			else if(tsi == TsmiFitColWidthA || tsi == TsmiFitColWidthB)
			{
				LvAuto.BeginUpdate();
				// In WinForms, a column width of -1 sizes the column to its longest item and -2
				// sizes it to its header.
				int wc = (tsi == TsmiFitColWidthA) ? -1 : -2;
				foreach(ColumnHeader chdr in LvAuto.Columns) chdr.Width = wc;
				LvAuto.EndUpdate();
			}
			else if(tsi == TsmiResetColWidth)
			{
				ResetLvAutoColumnWidth();
			}
			else if(tsi == TsmiResetColOrder)
			{
				ResetLvAutoColumnOrder();
			}
		}
		
		private void ResetLvAutoColumnWidth()
		{
			LvAuto.BeginUpdate();
			for(int i = 0; i < lvAutoColWidthDefault.Length; i++)
			{
				// Default widths are scaled for the current DPI by DpiScl.
				LvAuto.Columns[i].Width = DpiScl(lvAutoColWidthDefault[i]);
			}
			LvAuto.EndUpdate();
		}

		private void ResetLvAutoColumnOrder()
		{
			LvAuto.BeginUpdate();
			LvAuto.LabelEdit = false; // workaround for .Net winforms bug
			for(int i = 0; i < lvAutoColWidthDefault.Length; i++)
			{
				LvAuto.Columns[i].DisplayIndex = lvAutoColOrderDefault[i];
			}
			LvAuto.EndUpdate();
			LvAuto.LabelEdit = true;
			LvAuto.Invalidate();
		}

		/// <summary>
		/// A middle click on the cancel button reloads the values into the screen without closing
		/// the form.
		/// </summary>
		private void BtCancelMouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Middle)
			{
				Cancel(false);
			}
		}

		private void Cancel(bool close)
		{
			// With close true, the form closes with DialogResult.Cancel. Otherwise
			// Prepare(IntPtr.Zero) reloads the screen and a tip reports it.
			if(close)
			{
				DialogResult = DialogResult.Cancel;
				Close();
				TipA.HideAndCancel();
			}
			else
			{
				Prepare(IntPtr.Zero);
				TipA.Show(this, csTitle, "キャンセルし画面に値を再ロードしました。", ToolTipIcon.Info);
			}
		}
	}
}
