/*
 * Keeps the list of saved desktops in MyDtItem.Dts and lets the user reorder, apply, add and
 * delete entries. In desktop-settings mode, CurrentIndex marks the active entry. After any reorder
 * or delete, the entry that was current is found again by reference so CurrentIndex follows it,
 * and the panel, taskbar text, app icon and menu are refreshed. Virtual desktops are moved and
 * renamed through the virtual desktop manager. The nested CKeyCommand turns the saKeyCmd text
 * lines into key values, writes them to a UTF-8 file for an external editor, and reads the file
 * back when the editor process exits. Static tables at the end hold default key texts, tips and
 * command groups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Library;
using Color = System.Drawing.Color;
using Keys = System.Windows.Forms.Keys;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace PlainDesktop
{
	internal partial class DesktopPanel : Form
	{
		/// <summary>
		/// Moves the clicked entry, whose index is in Tag, one place up, or one place down when
		/// Shift is held, wrapping at both ends. Example with 4 entries: raising index 0 leaves 3
		/// entries after removal, dst becomes -1 and wraps to 3, so the entry goes to the end;
		/// lowering index 3 gives dst 4 &gt; 3, which wraps to 0, so the entry goes to the front.
		/// </summary>
		private void MyDtOrderDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			ToolStripItem tsmi = e.ClickedItem;
			// Keeping the menu open lets repeated clicks keep moving the entry, and it also makes
			// SetMenuMyDesktop rebuild the menu body at once.
			MenuKeepOpen = true;
			int src = (int)tsmi.Tag;
			bool raise = ModifierKeys != Keys.Shift;

			// Works on a copy; the array is swapped in as a whole afterwards.
			List<CDesktop> Dts = new List<CDesktop>(MyDtItem.Dts);
			CDesktop move = MyDtItem.Dts[src];

			bool dodt = oSave.DtStgsMode;
			// The current entry is held by reference before the move so its new index can be found
			// after reordering.
			CDesktop cur = dodt ? MyDtItem.Dts[MyDtItem.CurrentIndex] : null;

			Dts.RemoveAt(src);
			int dst = raise ? src - 1 : src + 1;
			if (dst < 0) dst = Dts.Count;
			else if (dst > Dts.Count) dst = 0;
			Dts.Insert(dst, move);

			MyDtItem.Dts = Dts.ToArray();
			if (dodt)
			{
				int last = MyDtItem.CurrentIndex;
				// FindIndex compares references, so it finds the same object even when its
				// position changed.
				MyDtItem.CurrentIndex = Dts.FindIndex(dt => dt == cur);
				UpdateDesktopPanel();
				// Taskbar text and app icon depend on the current index, so they are refreshed
				// only when that index actually moved.
				if (MyDtItem.CurrentIndex != last)
				{
					SetTaskbarText();
					Program.SetAppIcon();
				}
			}
			SetMenuMyDesktop();
		}

		/// <summary>
		/// Only menu items with an int Tag act, and nothing happens without a MyDtItem. The context
		/// menu is closed before applying. In settings mode the switch goes through
		/// MyDtApplyDtStgsMode, which first stores the current view into the outgoing entry;
		/// otherwise the entry is applied directly.
		/// </summary>
		private void MyDtApplyDtDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			object tag = e.ClickedItem.Tag;
			if (!(tag is int) || MyDtItem == null) return;
			cmsBtMyDt.Close();
			int index = (int)tag;
			if (oSave.DtStgsMode) MyDtApplyDtStgsMode(index);
			else
			{
				ApplyDesktop(MyDtItem.Dts[index]);
				UpdateDesktopPanel();
				SetTaskbarText();
			}
			Program.SetAppIcon();
		}

		/// <summary>
		/// Appends a snapshot of the current desktop to the list. If no item exists yet, one is
		/// created and stored in the active bank slot first. The item date is set to now, and the
		/// name is cleared when resetName is true.
		/// </summary>
		private void MyDtAddCurrentDesktop(bool resetName)
		{
			if (MyDtItem == null)
			{
				MyDtItem = new CMyDesktopItem();
				oSave.MyDesktop.Items[oSave.MyDesktop.Bank] = MyDtItem;
			}

			MyDtItem.Date = DateTime.Now.ToBinary();

			List<CDesktop> list = new List<CDesktop>();
			// Dts may be null on a freshly created item, so copying is skipped in that case.
			if (MyDtItem.Dts != null) list.AddRange(MyDtItem.Dts);

			CDesktop ri = NewCurrentDesktop();
			if (resetName) ri.Name = null;
			list.Add(ri);

			MyDtItem.Dts = list.ToArray();
			if (BtMyDesktop != null) BtMyDesktop.Enabled = IsRegistedMyDtItem();
		}

		/// <summary>
		/// Returns false only in settings mode when the last remaining entry would be deleted.
		/// Outside settings mode, deleting the only entry drops the whole item from the bank slot;
		/// index is not used in that case.
		/// </summary>
		private bool MyDtDeleteDesktop(int index)
		{
			bool dodt = oSave.DtStgsMode;
			if (MyDtItem.Dts.Length == 1)
			{
				if (dodt)
				{
					ShowErrorTip(this, "全てのデスクトップ設定を\r\n削除することはできません。");
					return false;
				}
				MyDtItem = null;
				oSave.MyDesktop.Items[oSave.MyDesktop.Bank] = null;
				BtMyDesktop.Enabled = false;
			}
			else
			{
				List<CDesktop> Dts = new List<CDesktop>(MyDtItem.Dts);
				Dts.RemoveAt(index);
				MyDtItem.Dts = Dts.ToArray();
				// In settings mode CurrentIndex is adjusted to keep pointing at valid content.
				// Example: with current 2, deleting 1 makes current 1 (same entry). Deleting 2
				// makes current 1 and applies that entry. Deleting 0 while current is 0 keeps
				// current 0 and applies the entry that moved into slot 0.
				if (dodt)
				{
					if (index < MyDtItem.CurrentIndex) --MyDtItem.CurrentIndex;
					else if (index == MyDtItem.CurrentIndex)
					{
						if (index != 0) --MyDtItem.CurrentIndex;
						ApplyDesktop(MyDtItem.Dts[MyDtItem.CurrentIndex]);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Turns a switch direction into a target index: First is 0, Last is max-1, and Left and
		/// Right are one below or above the current index; any other value keeps the index passed
		/// in. There is no wrapping, so Left at index 0 gives -1 and returns false, as does Right
		/// at the last entry.
		/// </summary>
		internal bool MyDtApplyDtStgsMode(VirtualDesktop.ESwitchDt sw, int index)
		{
			int cur = MyDtItem.CurrentIndex;
			int max = MyDtItem.Dts.Length;
			switch (sw)
			{
				case VirtualDesktop.ESwitchDt.First: index = 0; break;
				case VirtualDesktop.ESwitchDt.Last: index = max - 1; break;
				case VirtualDesktop.ESwitchDt.Left: index = cur - 1; break;
				case VirtualDesktop.ESwitchDt.Right: index = cur + 1; break;
			}

			if (index < 0 || index >= max) return false;
			return MyDtApplyDtStgsMode(index);
		}

		/// <summary>
		/// Returns true when it switched to another entry. On a switch, the view now on screen is
		/// stored into the outgoing entry and its icons are saved before the new entry is applied.
		/// When index is already current, only the view is reapplied.
		/// </summary>
		private bool MyDtApplyDtStgsMode(int index)
		{
			bool change = index != MyDtItem.CurrentIndex;
			if (change)
			{
				CDesktop cur = MyDtItem.Dts[MyDtItem.CurrentIndex];
				object view = CurrentDesktopView(true, false);
				// During a slideshow, an image shown by the slideshow is not stored; the entry
				// keeps its earlier view instead of the slide that happened to be on screen.
				if (oSave.SlideShow && view is CImage)
				{
					CViewImage cv = Program.GetDtViewImage(((CImage)view).File);
					if (cv != null && cv.SlideShow) view = cur.View;
				}
				cur.View = view;
				SaveDesktopIcon(cur);

				MyDtItem.CurrentIndex = index;
				ApplyDesktop(MyDtItem.Dts[index]);
				UpdateDesktopPanel();
				SetTaskbarText();
				Program.SetAppIcon();
				SetMenuMyDesktop();
				return change;
			}
			ApplyDesktopView();
			return change;
		}

		/// <summary>
		/// Each call bumps the static request counter. The menu body is built immediately only when
		/// the menu is kept open or PrepareMenu is set.
		/// </summary>
		private void SetMenuMyDesktop()
		{
			SetMenuMyDesktopReq++;
			if (MenuKeepOpen || oSave.MyDesktop.PrepareMenu) SetMenuMyDesktopBody();
		}

		private static int SetMenuMyDesktopReq = 0;
		/// <summary>
		/// Deletes every entry except the current one, walking from the end. Removing index i only
		/// shifts entries above i, so the lower indices still to be visited stay valid. Example: 5
		/// entries with current 2 leaves 4 and 3 removed, 2 skipped, then 1 removed (current
		/// becomes 1), then 0 removed (current becomes 0). Returns true if any delete succeeded.
		/// </summary>
		private bool MyDtRemoveExceptCurrent()
		{
			bool delete = false;
			for (int i = MyDtItem.Dts.Length - 1; i >= 0; --i)
			{
				if (i != MyDtItem.CurrentIndex) delete |= MyDtDeleteDesktop(i);
			}
			if (oSave.DtStgsMode)
			{
				SetTaskbarText();
				// The app icon is refreshed only when the App flag is set in IconNum.
				if ((Program.oSave.IconNum & EIconNum.App) != 0) Program.SetAppIcon();
			}

			return delete;
		}

		/// <summary>
		/// Moves the entry or virtual desktop at src, taken from the parent menu item, next to the
		/// one at dst, taken from the clicked item. Holding Shift places it after dst; otherwise it
		/// goes before dst.
		/// </summary>
		private void tsmiBtMove_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			int src = (int)tsmiBtMove.Tag;
			int dst = (int)e.ClickedItem.Tag;
			bool ctrl = ModifierKeys == Keys.Shift;
			if (oSave.DtStgsMode)
			{
				CDesktop[] Dts = MyDtItem.Dts;
				int max = Dts.Length;
				CDesktop cur = Dts[MyDtItem.CurrentIndex];

				// Out-of-range indexes are ignored, with a message shown only in develop mode.
				if (src < 0 || src >= max || dst < 0 || dst >= max)
				{
					if (Program.develop) MsgBoxA.MBox(this, string.Format("tsmiBtMove_DropDownItemClicked(): 範囲外。fr {0}, to {1}, len {2}", src, dst, max));
					return;
				}
				// When the entry already sits directly before dst, or directly after it with Shift
				// held, nothing moves.
				if (dst + (ctrl ? 1 : -1) == src)
				{
					if (Program.develop) MsgBoxA.MBox(this, string.Format("tsmiBtMove_DropDownItemClicked(): 移動無。fr {0}, to {1}, lower {2}", src, dst, ctrl));
					return;
				}

				// Each index i gets sort key 2i, and the moved entry gets 2*dst-1 or 2*dst+1 so it
				// sorts just before or after dst. Example: 4 entries, src 0, dst 2, before: the
				// keys are 3,2,4,6, which sort to the order 1,0,2,3. Array.Sort reorders
				// MyDtItem.Dts itself, since Dts is that same array.
				int[] key = new int[max];
				for (int i = 0; i < max; i++) key[i] = i * 2;
				key[src] = dst * 2 + (ctrl ? 1 : -1);
				Array.Sort(key, Dts);
				MyDtItem.Date = DateTime.Now.ToBinary();

				int last = MyDtItem.CurrentIndex;
				MyDtItem.CurrentIndex = Array.FindIndex(Dts, d => d == cur);
				UpdateDesktopPanel();
				if (MyDtItem.CurrentIndex != last)
				{
					SetTaskbarText();
					Program.SetAppIcon();
				}
				SetMenuMyDesktop();
				return;
			}

			// The same adjacency test, applied to virtual desktops.
			if (ctrl && dst == src - 1 || !ctrl && dst == src + 1) return;

			object VD = Program.VDManagerInternal.GetVirtualDesktopAtTh(src);
			// Removing src first shifts later positions down by one, so a dst after src is
			// reduced. Example: src 0, dst 3, before: dst becomes 2 and the desktop moves to
			// position 2, giving b,c,a,d, which is just before the old d.
			if (dst > src) --dst;
			int move = ctrl ? dst + 1 : dst;
			VirtualDesktop.VirtualDtManager.MoveDesktop(VD, move);
		}

		/// <summary>
		/// Returns false with no error when the manager offers no SetName. A null name is sent as
		/// an empty string. An exception's message goes into error and makes the result false.
		/// </summary>
		private static bool SetVirtualDtName(int index, string name, out string error)
		{
			error = null;
			if (VirtualDesktop.VirtualDtManager.SetName == null) return false;

			object vd = Program.VDManagerInternal.GetVirtualDesktopAtTh(index);
			try { VirtualDesktop.VirtualDtManager.SetName(vd, name ?? ""); }
			catch (Exception ex) { error = ex.Message; }
			return error == null;
		}

		/// <summary>
		/// True only when every bit of flag is set in key.
		/// </summary>
		private static bool IsFlag(Keys key, Keys flag) { return (key & flag) == flag; }

		internal static CEditIconLayout editIL = null;

		private static readonly EDtIconSort[] iconSorts = new EDtIconSort[]
		{
			EDtIconSort.Index,
			EDtIconSort.Name,
			EDtIconSort.X,
			EDtIconSort.Y,
			EDtIconSort.Distance,
			EDtIconSort.Modify,
			EDtIconSort.Create,
			EDtIconSort.Size,
			EDtIconSort.Type,
		};

		/// <summary>
		/// Menu texts for moving icons to the grid: nearest, left, right, up and down.
		/// </summary>
		private static readonly string[] fitGrid = new string[]
		{
			"格子に合わせ移動 近くへ",
			"格子に合わせ移動 左へ",
			"格子に合わせ移動 右へ",
			"格子に合わせ移動 上へ",
			"格子に合わせ移動 下へ",
		};

		private static readonly DateTime DateTimeMin = new DateTime(1900, 1, 1);

		/// <summary>
		/// Holds together a file path, its encoding, a process, a desktop and a settings index.
		/// </summary>
		internal class CEditIconLayout
		{
			internal string File;
			internal Encoding Encoding;
			internal Process Process;
			internal CDesktop Desktop;
			internal int IndexStgs;
		}

		/// <summary>
		/// A single static slot: each Save overwrites the icons, the label and the time stored by
		/// the previous one.
		/// </summary>
		private class CLineupBack
		{
			internal static CDesktopIcon[] Icons;
			internal static string By;
			internal static DateTime Date;
			internal static void Save(CDesktopIcon[] icons, string by)
			{
				Date = DateTime.Now;
				Icons = icons;
				By = by;
			}
		}

		[DataContract(Name = "KeyCmdItem", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]

		[KnownType(typeof(Keys))]
		internal class CKeyCmdItem
		{
			/// <summary>
			/// Key holds a Keys value with its modifier bits, as set by ParseKey.
			/// </summary>
			[DataMember] internal int Key;
			[DataMember] internal bool Enabled;
			/// <summary>
			/// Option is null while the command text equals its default; only changed texts are
			/// stored.
			/// </summary>
			[DataMember] internal string Option;
		}

		[DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
		internal partial class CKeyCommand
		{
			[DataMember] internal bool Enabled = true;
			[DataMember] internal CKeyCmdItem[] Items;
			[DataMember] internal EShowNoKeyCmd ShowNoKeyCmd;

			private const string fileName = "KeyCommand.txt";
			/// <summary>
			/// Non-null while an editor process is running; it is cleared when that process exits.
			/// </summary>
			internal static Process editProc;
			/// <summary>
			/// True when the key code window was not showing before Edit opened it, so the exit
			/// handler closes it again.
			/// </summary>
			private static bool closeKeyCode;
			/// <summary>
			/// キー操作編集ファイル
			/// </summary>
			private static string editFile => Path.Combine(Program.MyDataDir, fileName);
			private static readonly Encoding editEncoding = Encoding.UTF8;

			/// <summary>
			/// 既定で有効なキー操作：無確認の削除 2 つ以外の全て
			/// </summary>
			internal static readonly EKeyCmd[] Default = Array.FindAll((EKeyCmd[])Enum.GetValues(typeof(EKeyCmd)),
				k => k != EKeyCmd.RemoveDt && k != EKeyCmd.RemoveAllDt);

			/// <summary>
			/// Registers itself as oSave.KeyCommand before filling Items, because ParseKey and
			/// SetDefault work through oSave.KeyCommand and not through this.
			/// </summary>
			internal CKeyCommand()
			{
				oSave.KeyCommand = this;
				int length = KeyCmdLength;
				oSave.KeyCommand.Items = new CKeyCmdItem[length];
				for (int i = 0; i < KeyCmdLength; i++) oSave.KeyCommand.Items[i] = new CKeyCmdItem();
				ParseKey();
				SetDefault();
			}

			/// <summary>
			/// For each command, takes the text before ':' in saKeyCmd[i] and splits it on an ASCII
			/// or fullwidth plus sign. With more than one part, the first part is read as modifier
			/// letters S, C and A in any case, and the last part is parsed as a Keys name ignoring
			/// case. Example: "SC+R" gives Shift|Control|R. A bad key name sets that command to
			/// None, and only the first error text is kept. Returns null when every command parsed.
			/// </summary>
			internal static string ParseKey()
			{
				CKeyCmdItem[] items = oSave.KeyCommand.Items;
				Type tKeys = typeof(Keys);
				string error = null;

				for (int i = 0; i < KeyCmdLength; i++)
				{
					string[] keys = saKeyCmd[i].Split(new char[] { ':' })[0].Split(new char[] { '+', '＋' });
					Keys modify = Keys.None;
					if (keys.Length > 1)
					{
						string s = keys[0].ToUpper();
						if (s.IndexOf('S') >= 0) modify |= Keys.Shift;
						if (s.IndexOf('C') >= 0) modify |= Keys.Control;
						if (s.IndexOf('A') >= 0) modify |= Keys.Alt;
					}

					Keys key;
					// The two switch commands use digit ranges like "1～9,0", which is no single
					// key, so D1 is stored; only their modifier comes from the text.
					if (i == (int)EKeyCmd.SwitchDesktop || i == (int)EKeyCmd.SwitchDtStgs) key = Keys.D1;
					else
					{
						try { key = (Keys)Enum.Parse(tKeys, keys[keys.Length - 1], true); }
						catch
						{
							modify = Keys.None;
							key = Keys.None;
							if (error == null) error = "キーが不正です。\r\n" + saKeyCmd[i];
						}
					}
					Keys cmd = modify | key;

					items[i].Key = (int)cmd;
				}

				return error;
			}

			/// <summary>
			/// Disables every command, then enables only those listed in Default.
			/// </summary>
			internal static void SetDefault()
			{
				CKeyCmdItem[] items = oSave.KeyCommand.Items;
				foreach (CKeyCmdItem item in items) item.Enabled = false;
				foreach (EKeyCmd eKey in Default) items[(int)eKey].Enabled = true;
			}

			/// <summary>
			/// Writes the key texts to the edit file, or the defaults when def is true, and opens
			/// it in an editor. Returns true once the editor is running and its exit is being
			/// watched. With reEdit, an existing file is reused without asking.
			/// </summary>
			internal static bool Edit(bool reEdit, bool def)
			{
				string error = null;

				if (!Directory.Exists(Program.MyDataDir))
				{
					error = "キー操作編集ファイルを格納するフォルダが見つかりません。編集を中止します。\r\n" + Program.MyDataDir;
				}
				else
				{
					bool create = true;
					if (!def)
					{
						DateTime dtUpdate = File.GetLastWriteTime(editFile);
						// For a missing file GetLastWriteTime returns the 1601 base time, whose
						// file time is 0, so this tests whether the file exists.
						if (dtUpdate.ToFileTime() != 0)
						{
							if (reEdit) create = false;
							else
							{
								DialogResult dr = MsgBoxA.MBox(DtPanel, "既にキー操作編集ファイルが存在します。このファイルを使用しますか？\r\n" + editFile +
									"\r\n更新日時: " + sDateTime(dtUpdate), MsgBoxA.MBBtns.YesNoCancel);
								// Yes reuses the file, No overwrites it, and any other answer
								// returns false at once with no message.
								switch (dr)
								{
									case DialogResult.No: break;
									case DialogResult.Yes: create = false; break;
									default: return false;
								}
							}
						}
					}

					if (create)
					{
						// Header lines start with ';', and the reader skips them.
						string txt = "; " + Program.myName + " キー操作編集" + (def ? "（既定値） " : " ") + sDateTime(DateTime.Now) + " 出力\r\n"
							+ "; 編集し終わったら上書き保存して閉じると読み取ります。\r\n"
							+ "; 編集するのは行の後半で、書式は “[キー修飾+]キー: 表示”です。\r\n"
							+ "; 編集箇所を空白にすると既定に戻します。\r\n"
							+ "; 行先頭に ; でコメントにするか、削除した行は変更しません。\r\n"
							+ "; " + EKeyCmd.SwitchDesktop + ", " + EKeyCmd.SwitchDtStgs + " はキー修飾と表示を変更できます。\r\n\r\n";
						for (int i = 0; i < KeyCmdLength; ++i)
						{
							string cmd = ((EKeyCmd)i).ToString();
							// Each command name is padded to 18 columns; the reader splits at the
							// first space or tab and trims, so the padding width does not matter
							// when reading back.
							txt += cmd + new string(' ', 18 - cmd.Length) + (def ? saKeyCmdDefault[i] : saKeyCmd[i]) + "\r\n";
						}
						try { File.WriteAllText(editFile, txt, editEncoding); }
						catch (Exception ex) { error = "ファイルへの書き込みに失敗しました。\r\n" + ex.Message; }
					}

					if (error == null)
					{
						ProcessStartInfo psi = new ProcessStartInfo(editFile);
						psi.Verb = "edit";
						string error1 = null;
						try
						{
							// Uses the shell "edit" verb when one is registered for the file, and
							// otherwise runs Notepad from the system folder. error1 records which
							// launch was tried, for the error message.
							if (Array.FindIndex(psi.Verbs, v => string.Compare(v, "edit", true) == 0) >= 0)
							{
								error1 = "Verb edit";
								editProc = Process.Start(psi);
							}
							else
							{
								editProc = Process.Start(error1 = Path.Combine(Environment.SystemDirectory, "notepad.exe"), editFile);
							}
						}
						catch (Exception ex)
						{
							error = "キー操作編集用プロセスを起動できません。起動情報: " + error1 + "\r\n" + ex.Message;
						}
						// Process.Start may return null when no new process was started, and then
						// there is nothing to watch for exit.
						if (error == null && editProc == null)
						{
							error = "キー操作編集用プロセスの終了を監視できません。起動情報: " + error1;
						}

						if (error == null)
						{
							// SynchronizingObject makes Exited run on the panel's UI thread.
							// Events are enabled only after the handler is attached.
							editProc.SynchronizingObject = DtPanel;
							editProc.Exited += EditProcExited;
							editProc.EnableRaisingEvents = true;
							Thread.Sleep(3000);
							// Recorded before DoCommand shows the key code window, so the exit
							// handler knows whether it was opened here.
							closeKeyCode = FmKeyCode.This == null || !FmKeyCode.This.Visible;
							Program.DoCommand(ECmd.KeyCode, null);
						}
					}
				}

				if (error != null)
				{
					MsgBoxA.MBox(DtPanel, error);
					DtPanel.tsmiKeyCmdEdit.Enabled = true;
				}

				return error == null;
			}

			/// <summary>
			/// キー操作編集プロセス終了時：編集ファイルを読み取る
			/// </summary>
			private static void EditProcExited(object sender, EventArgs e)
			{
				// ExitCode is read before Dispose, since it is unavailable afterwards.
				int code = editProc.ExitCode;
				editProc.Dispose();
				editProc = null;
				// Edit で開いたキーコードは閉じる
				if (closeKeyCode && FmKeyCode.This != null && FmKeyCode.This.Visible) FmKeyCode.This.Close();

				string error = null;
				string[] lines = null;
				bool remake = false;
				string[] options = (string[])saKeyCmd.Clone();

				// A zero exit code reads the file directly; any other code asks the user first.
				if (code == 0 || MsgBoxA.MBox(DtPanel, "キー操作編集プロセスはコード " + code.ToString() + " で終了しました。\r\nファイルを読み取りますか？",
					MsgBoxA.MBBtns.YesNo) == DialogResult.Yes)
				{
					try { lines = File.ReadAllLines(editFile, editEncoding); }
					catch (Exception ex) { error = "キー操作編集ファイルの読み込みに失敗しました。\r\n" + ex.Message; }
				}

				if (lines != null)
				{
					int i;
					for (i = 0; i < lines.Length; i++)
					{
						string s = lines[i].Trim();
						// Blank lines and lines starting with an ASCII or fullwidth semicolon are
						// skipped.
						if (s.Length == 0 || s[0] == ';' || s[0] == '；') continue;
						// “名前  [キー修飾+]キー: 表示”、後半が空白なら既定
						string[] sp = s.Split(new char[] { ' ', '\t' }, 2);
						int k;
						// An unknown command name stops the loop early; the i < length check below
						// then reports that line with its 1-based number.
						for (k = 0; k < KeyCmdLength && ((EKeyCmd)k).ToString() != sp[0]; k++) { }
						if (k == KeyCmdLength) break;
						string opt = sp.Length < 2 ? "" : sp[1].Trim();
						// An empty text after the name restores the default. Commands with no line
						// keep their current text from the cloned options.
						options[k] = opt == "" ? saKeyCmdDefault[k] : opt;
					}
					if (i != lines.Length)
					{
						error = "キー操作の記述が不正です。\r\n" + (i + 1).ToString() + "行目、" + lines[i];
						remake = true;
					}
					else
					{
						// The new texts are tried in saKeyCmd. If any key fails to parse, the old
						// texts are restored and parsed again so Items matches them.
						string[] last = saKeyCmd;
						saKeyCmd = options;
						error = ParseKey();
						if (error != null)
						{
							// キーが不正なら編集前に戻す
							saKeyCmd = last;
							ParseKey();
							remake = true;
						}
					}
				}

				bool del = false;
				if (error != null)
				{
					// Yes edits the same file again. No deletes the file so Edit writes a fresh
					// one from the restored texts. Cancel ends editing. A read failure only shows
					// OK.
					string msg = remake ? error + "\r\n\r\n修正しますか？" +
						"\r\n\r\n［はい(Y)］修正する" +
						"\r\n［いいえ(N)］全てを編集開始時に戻して編集し直す" +
						"\r\n［キャンセル］編集をキャンセルする" :
						error;
					DialogResult dr = MsgBoxA.MBox(DtPanel, msg, remake ? MsgBoxA.MBBtns.YesNoCancel : MsgBoxA.MBBtns.OK);
					if (dr == DialogResult.No)
						del = true;
					else if (dr != DialogResult.Yes)
						remake = false;
				}

				if (remake)
				{
					if (del)
						try { File.Delete(editFile); } catch { }
					// reEdit true reuses the file if it still exists, without asking.
					Edit(true, false);
					return;
				}
				// On success the edit file is deleted and Option is set only for texts that differ
				// from the default.
				if (error == null && lines != null)
				{
					try { File.Delete(editFile); } catch { }
					CKeyCmdItem[] items = oSave.KeyCommand.Items;
					for (int i = 0; i < KeyCmdLength; i++)
						items[i].Option = saKeyCmd[i] == saKeyCmdDefault[i] ? null : saKeyCmd[i];
					DtPanel.SetMenuKeyCommand();
					DtPanel.SetTipKeyCmd();
				}
				// Reached on every path except re-editing, where Edit takes over the menu item
				// state.
				DtPanel.tsmiKeyCmdEdit.Enabled = true;
			}
		}

		/// <summary>
		/// Indexed by command number in Edit and EditProcExited, so the entries follow EKeyCmd
		/// order. The format is "[modifiers+]key: label".
		/// </summary>
		private static readonly string[] saKeyCmdDefault = new string[]
		{
			"1～9,0: デスクトップ切替",
			"S+1～9,0: デスクトップ設定切替",
			"Return: タスク ビュー",
			"M: マイ・デスクトップ適用",
			"S+M: マイ・デスクトップ登録",
			"G: マイ・デスクトップ バンク切替",
			"C: デスクトップ作成",
			"SC+R: デスクトップ削除(無確認)",
			"C+R: デスクトップ削除",
			"SA+R: デスクトップ全削除(無確認)",
			"A+R: デスクトップ全削除",
			"K: 表示したまま切替",
			"L: パネルを最小化する",
			"Escape: パネルを閉じる",
			"W: 表示デスクトップ切替",
			"S+W: 全デスクトップにウインドウ表示切替",
			"C+W: 全デスクトップにアプリ表示切替",
			"A: 自動仮想デスクトップ設定",
			"I: アイコン表示切替",
			"S+H: アイコン個別非表示切替",
			"T: アイコンを縦に整列",
			"Y: アイコンを横に整列",
			"N: アイコンを斜めに整列",
			"S+T: アイコンを縦に間分割整列",
			"S+Y: アイコンを横に間分割整列",
			"S+N: アイコンを斜めに間分割整列",
			"C+T: アイコンを縦に群れに整列",
			"C+Y: アイコンを横に群れに整列",
			"C+N: アイコンを斜めに群れに整列",
			"CS+T: アイコンの横位置を揃える",
			"CS+Y: アイコンの縦位置を揃える",
			"Left: アイコンを左へ移動",
			"Right: アイコンを右へ移動",
			"Up: アイコンを上へ移動",
			"Down: アイコンを下へ移動",
			"S+Left: アイコンを左へ 1 画素移動",
			"S+Right: アイコンを右へ 1 画素移動",
			"S+Up: アイコンを上へ 1 画素移動",
			"S+Down: アイコンを下へ 1 画素移動",
			"F: アイコンを近くの格子へ",
			"C+Left: アイコンを左の格子へ",
			"C+Right: アイコンを右の格子へ",
			"C+Up: アイコンを上の格子へ",
			"C+Down: アイコンを下の格子へ",
			"A+F: 最左アイコンを近くの格子へ",
			"A+Left: 最左アイコンを左の格子へ",
			"A+Right: 最左アイコンを右の格子へ",
			"A+Up: 最左アイコンを上の格子へ",
			"A+Down: 最左アイコンを下の格子へ",
			"Back: アイコン整列等を戻す",
			"Home: アイコンを記憶に戻す",
			"S+Home: アイコンを記憶する",
			"C+S: アイコンの記憶を表示",
			"C+E: デスクトップ毎アイコン切替",
			"O: 画像フォルダを開く",
			"B: ボタン背景切替",
			"C+M: ボタンへの名前表示切替",
			"S+P: 名前表示位置切替",
			"S+B: ボタン表示切替",
			"J: ツールバー表示切替",
			"A+T: ツールバーをリセットする",
			"S+S: タスクバーへの表示切替",
			"S+A: タスクバーへの内容切替",
			"C+A: 詳細調整切替",
			"D: 詳細表示切替",
			"H: キー操作一覧を表示する",
			"C+P: パネル背景の透明切替",
			"A+A: 全キー操作有効切替",
			"A+P: パネル動作モード切替",
			"A+H: ホットキー切替",
			"A+M: マウス操作切替",
			"R: ホットキーとマウスをリセット",
			"Q: ツールチップ表示切替",
			"P: プレーン切替",
			"S: 単色・画像切替",
			"S+C: 色を入力する",
			"S+L: 色を選択する",
			"S+I: 画像を選択する",
			"S+K: キーコードを求める",
			"S+G: 引数を表示する",
			"F1: 説明書を開く",
			"V: バージョン情報",
			"S+R: 再起動する",
			"X: 終了する",
		};

		private static readonly EKeyCmd[] KeyCmdGt10s = new EKeyCmd[] {
					EKeyCmd.SwitchDesktop, EKeyCmd.ApplyMyDt, EKeyCmd.RegistMyDt, EKeyCmd.CreateDt, EKeyCmd.RemoveDt, EKeyCmd.RemoveDtAsk,
					EKeyCmd.RemoveAllDt, EKeyCmd.RemoveAllDtAsk, EKeyCmd.SwDtWinApp, EKeyCmd.SwPinWindow, EKeyCmd.SwPinApp,
					EKeyCmd.AutoDtStgs, EKeyCmd.SwIconEachDt, EKeyCmd.SwPanelMode, };

		private static readonly EKeyCmd[] KeyCmdFeatureIcon = new EKeyCmd[] {
					EKeyCmd.SwitchIcon, EKeyCmd.SwHideDtIcon, EKeyCmd.TateDtIcon, EKeyCmd.YokoDtIcon, EKeyCmd.NanameDtIcon, EKeyCmd.TateDtIconD,
					EKeyCmd.YokoDtIconD, EKeyCmd.NanameDtIconD, EKeyCmd.TateDtIconG, EKeyCmd.YokoDtIconG, EKeyCmd.NanameDtIconG, EKeyCmd.LeftDtIcon,
					EKeyCmd.RightDtIcon, EKeyCmd.UpDtIcon, EKeyCmd.DownDtIcon, EKeyCmd.LeftDtIcon1, EKeyCmd.RightDtIcon1, EKeyCmd.UpDtIcon1,
					EKeyCmd.DownDtIcon1, EKeyCmd.FitNearDtIcon, EKeyCmd.FitLeftDtIcon, EKeyCmd.FitRightDtIcon, EKeyCmd.FitUpDtIcon, EKeyCmd.FitDownDtIcon,
					EKeyCmd.FitNearDtIconL, EKeyCmd.FitLeftDtIconL, EKeyCmd.FitRightDtIconL, EKeyCmd.FitUpDtIconL, EKeyCmd.FitDownDtIconL,
					EKeyCmd.BackDtIconLup, EKeyCmd.BackIconSaved, EKeyCmd.SaveDtIcon, EKeyCmd.ShowIconSaved, EKeyCmd.SwIconEachDt, };

		private static readonly EKeyCmd[] KeyCmdFutureMyDt = new EKeyCmd[] { EKeyCmd.ApplyMyDt, EKeyCmd.RegistMyDt, EKeyCmd.SwMyDtBank };
		private static readonly EKeyCmd[] KeyCmdFutureAutoDt = new EKeyCmd[] { EKeyCmd.AutoDtStgs };

		/// <summary>
		/// Tip text for each command, in the same order as the default texts; null means the
		/// command has no tip.
		/// </summary>
		private static readonly string[] KeyCmdTips = new string[]
		{
			"キーに対応するデスクトップに切り替える。\r\nキー 0 では最後のデスクトップに切り替える。",
			"キーに対応するデスクトップ設定に\r\n切り替える。キー 0 では最後のデ\r\nスクトップ設定に切り替える。",
			null,
			null,
			"現在のデスクトップ構成をマイ・デスクトップ\r\nに既定背景を含めて登録する。",
			null,
			"デスクトップを作成し、そのデスクトップに\r\n切り替える。",
			null,
			"削除前に確認ダイアログを表示する。",
			null,
			"削除前に確認ダイアログを表示する。",
			"パネルを使用しなくなった時でも表示した\r\nままにするかどうかを切り替える。",
			null,
			null,
			"マウス位置のアプリ/ウインドウの表示\r\nデスクトップを切り替える。",
			"マウス位置のウインドウの全デスクトップ\r\n表示を切り替える。",
			"マウス位置のアプリの全デスクトップ\r\n表示を切り替える。",
			"自動仮想デスクトップの設定画面を\r\n表示する。",
			"デスクトップにアイコンを表示するか\r\nどうかを切り替える。",
			"デスクトップ・アイコンの個別非表示を\r\n切り替える。",
			null,
			null,
			null,
			"選択されたデスクトップの最上\r\nと最下間に縦に整列する。",
			"選択されたデスクトップの最左\r\nと最右間に横に整列する。",
			"選択されたデスクトップの最上\r\nと最下間に斜めに整列する。",
			null,
			null,
			null,
			null,
			null,
			"選択されたデスクトップ・アイコンを\r\n左へ画像サイズ分移動する。",
			"選択されたデスクトップ・アイコンを\r\n右へ画像サイズ分移動する。",
			"選択されたデスクトップ・アイコンを\r\n上へ画像サイズ分移動する。",
			"選択されたデスクトップ・アイコンを\r\n下へ画像サイズ分移動する。",
			"選択されたデスクトップ・アイコンを\r\n左へ 1 画素移動する。",
			"選択されたデスクトップ・アイコンを\r\n右へ 1 画素移動する。",
			"選択されたデスクトップ・アイコンを\r\n上へ 1 画素移動する。",
			"選択されたデスクトップ・アイコンを\r\n下へ 1 画素移動する。",
			"選択されたデスクトップ・アイコンの最上が\r\n近くの格子に合うように移動する。",
			"選択されたデスクトップ・アイコンの最上が\r\n左の格子に合うように移動する。",
			"選択されたデスクトップ・アイコンの最上が\r\n右の格子に合うように移動する。",
			"選択されたデスクトップ・アイコンの最上が\r\n上の格子に合うように移動する。",
			"選択されたデスクトップ・アイコンの最上が\r\n下の格子に合うように移動する。",
			"選択されたデスクトップ・アイコンの最左が\r\n近くの格子に合うように移動する。",
			"選択されたデスクトップ・アイコンの最左が\r\n左の格子に合うように移動する。",
			"選択されたデスクトップ・アイコンの最左が\r\n右の格子に合うように移動する。",
			"選択されたデスクトップ・アイコンの最左が\r\n上の格子に合うように移動する。",
			"選択されたデスクトップ・アイコンの最左が\r\n下の格子に合うように移動する。",
			"最後に実行したデスクトップ・アイコンの\r\n整列、格子に移動、この戻す操作を戻す。",
			"デスクトップ・アイコンを記憶位置(通常\r\nデスクトップ切り替え直後)に戻す。",
			"デスクトップ・アイコンを記憶する。",
			"デスクトップ・アイコンの記憶を\r\n表示する。",
			"デスクトップ毎にデスクトップ・アイ\r\nコンを設定するかどうかを切り替える。",
			"デスクトップ背景が画像の場合、その画像\r\nファイルのフォルダを開く。単色の場合は\r\n最後にデスクトップの背景に表示した画像\r\nファイルのフォルダを開く。",
			null,
			"デスクトップ切り替えボタンにデスク\r\nトップ名を表示するかどうかを切替。",
			"デスクトップ切り替えボタンに表示する\r\nデスクトップ名の表示位置切替。",
			null,
			null,
			"各ツールボタンとツールバー表示、\r\nToolBtSizeFactor を既定に戻します。",
			null,
			null,
			null,
			null,
			null,
			"パネル背景を透明にする・しないを切り替える。",
			"個々の設定に依らずに全キー操作項目を\r\n有効にする。一時的に全キー操作項目を\r\n有効にしたい場合に使用する。",
			null,
			null,
			null,
			"ホットキーとマウスのシステムへの登録\r\nと設定をし直す。",
			"ツールチップの有効・無効を切り替える。",
			null,
			null,
			null,
			null,
			null,
			null,
			"起動時の引数を表示する。",
			null,
			null,
			null,
			null,
		};

		private static readonly decimal IconPixcelJudge = 5M;

		internal static bool bKeep = true;
		internal static readonly Size sizeZero = new Size(0, 0);
		internal static DialogResult InitStgsOrCancel = DialogResult.None;
		internal static bool Exit = false;

		internal static bool SerializeBinary = true;

		private static List<CDtButton> loDtButton = new List<CDtButton>();

		private static Util.RegWatcher[] regWatcher = null;
		private static EBorder[] eBorders = (EBorder[])Enum.GetValues(typeof(EBorder));

		/// <summary>
		/// Delegates to Program's tip methods; MyDtDeleteDesktop uses ShowErrorTip to refuse
		/// deleting the last settings entry.
		/// </summary>
		private static dlVoidString ShowErrorTip = new dlVoidString(Program.ShowErrorTip);
		private static dlVoidString ShowMessageTip = new dlVoidString(Program.ShowMessageTip);

		private static readonly string[] saImageStyle = new string[] { "ページ幅に合わせる", "画面サイズに合わせる", "拡大して表示", "並べて表示", "中央に表示", "スパン" };

		internal static AutoDesktop AutoDt = null;

		private static NativeMethods.MARGINS margins = new NativeMethods.MARGINS() { Left = 1 };

		private static bool panelShown = false;
		private static bool activated = true;

		private static bool DeactivateReady = false;

		internal static bool CloseForm = false;

		private static int pinTry = 3;	//ピン留め失敗時の試行上限回数

		/// <summary>
		/// Access key letters that pair by index with the labels on the next line.
		/// </summary>
		private static readonly string[] DtIconAcKey = new string[] { "E", "L", "S", "N" };
		private static readonly string[] DtIconText = new string[] { "設定", "配置", "サイズを設定", "名前位置を設定" };

		private static readonly Func<int, int> DpiScl = new Func<int, int>(Program.DpiScl);
		private static readonly Func<int, int> DpiUnS = new Func<int, int>(Program.DpiUnS);

		private static bool showTbar = false;

		/// <summary>
		/// The Win32 ANIMATIONINFO structure must carry its own byte size in cbSize before it is
		/// passed to the system.
		/// </summary>
		private static NativeMethods.ANIMATIONINFO AniInfo = new NativeMethods.ANIMATIONINFO()
		{ cbSize = (uint)Marshal.SizeOf(typeof(NativeMethods.ANIMATIONINFO)) };

		internal static bool ignoreMultiUpdateView = false;
	}
}
