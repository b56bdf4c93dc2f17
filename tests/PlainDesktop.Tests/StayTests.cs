/*
 * Tests the resident "stay" mode: argument and hotkey/mouse parsing, mouse edge triggers, hotkey
 * registration, the notify icon menu, the hotkey/mouse editor, saved stay settings and a few
 * single commands. StayEnv sends each in-process test body to one dedicated STA thread through a
 * queue, and resets the shared static windows before and after each body. StayEnv.Stay parses the
 * arguments with ReadCommand and then blocks in DoCommand(ECmd.Stay). A one-shot WinForms timer,
 * which can only tick once that message loop pumps, runs the test action inside the running stay.
 * Afterwards Stay undoes the statics, mutex and busy flags that Main would leave for process exit.
 * StayProcessTests starts the program as a child process, sends keys with xdotool and waits for
 * trace lines on its stderr.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Library;
using PlainDesktop;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace PlainDesktop.Tests
{
	/// <summary>
	/// The in-process tests of stay and the automatic desktop: their windows live on one thread of
	/// their own (Mono binds a window to the thread that made it), and -stay runs inside the test
	/// (DoCommand(ECmd.Stay) runs the stay form's message loop).
	/// </summary>
	static class StayEnv
	{
		/// <summary>
		/// Public and non-public, static and instance together, so GetField also finds the private
		/// static fields reset below.
		/// </summary>
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		/// <summary>
		/// Work items for the single UI thread, run in the order they are added; the collection
		/// also serves as the lock for creating that thread.
		/// </summary>
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		/// <summary>
		/// Created once and kept for the rest of the test run; background, so it never keeps the
		/// process alive.
		/// </summary>
		static Thread ui;

		/// <summary>
		/// Runs body on the thread of these tests. The shared windows it leaves (tooltip, key code,
		/// arguments, automatic desktop) are closed afterwards, so tests on other threads make theirs.
		/// </summary>
		internal static void Ui(Action body)
		{
			// The lock makes sure that test classes calling Ui at the same time start only one
			// thread.
			lock (queue) if (ui == null) {
				// GetConsumingEnumerable blocks until an item arrives and the queue is never
				// completed, so the thread runs one action at a time for as long as the process
				// lives.
				ui = new Thread(() => { foreach (var a in queue.GetConsumingEnumerable()) a(); }) { IsBackground = true };
				// Windows Forms needs a single-threaded apartment, and the state has to be set
				// before Start.
				ui.SetApartmentState(ApartmentState.STA);
				ui.Start();
			}
			Exception ex = null;
			var done = new ManualResetEventSlim();
			queue.Add(() => {
				// Drop runs first in case an earlier body left windows open, then App.Init is
				// called and StartPanel is switched off in the settings before each body.
				try { Drop(); App.Init(); Program.oSave.StartPanel = false; body(); }
				catch (Exception x) { ex = x; }
				finally { Drop(); done.Set(); }
			});
			// A hung body fails the test after 60 s instead of blocking it for ever, but the hung
			// action still holds the thread, so later Ui calls stay queued behind it.
			Assert.True(done.Wait(60000), "UI thread hangs");
			// Rethrows on the test thread with the body's own stack trace, so failed asserts
			// report where they happened.
			if (ex != null) ExceptionDispatchInfo.Capture(ex).Throw();
		}

		/// <summary>
		/// Closes the automatic desktop, clears its CloseReq flag and disposes the shared forms,
		/// then nulls their statics so the next use creates new ones.
		/// </summary>
		static void Drop()
		{
			AutoDesktop.CloseIf();
			typeof(AutoDesktop).GetField("CloseReq", Any).SetValue(null, false);
			var rtb = App.F<RichTextBoxDialog>(typeof(Program), "rtbDialogStay");
			foreach (Form f in new Form[] { FmKeyCode.This, rtb, Program.TipA_ })
				if (f != null && !f.InvokeRequired) f.Dispose();
			FmKeyCode.This = null; Program.TipA_ = null;
			typeof(Program).GetField("rtbDialogStay", Any).SetValue(null, null);
		}

		/// <summary>
		/// Reads the -stay arguments as Main does and runs the stay; inStay runs once its form is
		/// loaded, then the stay is closed (close false: it is left to end by itself). Returns
		/// DoCommand's result.
		/// </summary>
		internal static bool Stay(Action inStay, params string[] args) => Stay(inStay, true, args);

		internal static bool Stay(Action inStay, bool close, params string[] args)
		{
			// Clears the stay's settings object and hotkey list and turns the notify icon back on,
			// so each run starts from the arguments alone.
			PlainDesktop.Stay.oSave = null; PlainDesktop.Stay.ShowNotifyIcon = true; PlainDesktop.Stay.hotKeyList = null;
			// Parses exactly as Main does; para carries the parsed stay data into DoCommand.
			Assert.Equal(ECmd.Stay, Program.ReadCommand(args, 0, false, out object para));
			Exception ex = null;
			// A Forms timer ticks only while a message loop pumps, that is, once DoCommand has
			// entered the stay form's loop.
			var t = new Timer { Interval = 100 };
			t.Tick += (s, e) => {
				// Stops first, so the action runs once even when it pumps messages itself
				// (DoEvents, modal dialogs) and would otherwise re-enter Tick.
				t.Stop();
				// A failing action forces the close, so DoCommand returns and the exception is
				// rethrown after cleanup instead of waiting for Ui's 60 s timeout.
				try { inStay(); } catch (Exception x) { ex = x; close = true; }
				if (close) PlainDesktop.Stay.stay?.Close();
			};
			t.Start();
			bool ret;
			// Blocks until the stay form closes, or returns at once when the stay cannot start.
			try { ret = Program.DoCommand(ECmd.Stay, para); }
			finally {
				t.Dispose();
				// Main ends here; what it leaves for the process end is undone for the next stay.
				typeof(Program).GetField("stay", Any).SetValue(null, null);
				var mu = App.F<Mutex>(typeof(Program), "mutexStay");
				// ReleaseMutex has to be called on the owning thread, which holds here because
				// DoCommand ran on this same UI thread.
				if (mu != null) { mu.ReleaseMutex(); mu.Close(); typeof(Program).GetField("mutexStay", Any).SetValue(null, null); }
				// Editor windows left open by the action are disposed, and their statics nulled so
				// the next stay makes new ones.
				foreach (Form f in new Form[] { FmHotKeyMouse.This, FmMouse.This }) f?.Dispose();
				FmHotKeyMouse.This = null; FmMouse.This = null;
				// Clears every busy flag, so commands that were running in this stay are not seen
				// as busy in the next one.
				Array.Clear(Program.cmdBusy, 0, Program.cmdBusy.Length);
			}
			if (ex != null) ExceptionDispatchInfo.Capture(ex).Throw();
			return ret;
		}

		/// <summary>Answers every MsgBoxA that action shows with OK; gives their texts.</summary>
		internal static List<string> Answer(Action action)
		{
			var texts = new List<string>();
			var t = new Timer { Interval = 50 };
			t.Tick += (s, e) => {
				// ToList takes a snapshot first, because setting DialogResult closes the modal box
				// and changes OpenForms.
				foreach (var mb in Application.OpenForms.OfType<MsgBoxA>().Where(f => f.Visible).ToList()) {
					texts.Add(mb.Data.Msg); mb.DialogResult = DialogResult.OK;
				}
			};
			t.Start();
			try { action(); } finally { t.Dispose(); }
			return texts;
		}

		/// <summary>Runs act on the modal form of type T that show opens.</summary>
		internal static void Modal<T>(Action show, Action<T> act) where T : Form =>
			App.Modal(() => { show(); return 0; }, f => f is T, f => act((T)f));
	}

	/// <summary>-stay started as a program: hotkeys through the X display, settings saved at exit.</summary>
	public class StayProcessTests
	{
		/// <summary>
		/// Polls every 100 ms for up to 40 s and stops early if the process exits. The lock is
		/// needed because ErrorDataReceived adds lines from another thread. A failure reports the
		/// exit code and all of stderr.
		/// </summary>
		static void WaitFor(Process p, List<string> err, string text)
		{
			bool Has() { lock (err) return err.Any(l => l.Contains(text)); }
			for (var end = DateTime.Now.AddSeconds(40); !Has() && DateTime.Now < end && !p.HasExited; ) Thread.Sleep(100);
			lock (err) Assert.True(Has(), text + (p.HasExited ? " exit " + p.ExitCode : "") + "\n" + string.Join("\n", err));
		}

		// Win as modifier: the in-process tests of this display read Shift, Ctrl and Alt.
		[Fact]
		public void StayJob()
		{
			var r = new Run();
			// m:900 sets the mouse time, Win+F9 is bound to -color 10,20,30 and Win+F10 to -exit.
			using (var p = r.Start("-stay", "m:900", "w+F9", "-color", "10,20,30", "w+F10", "-exit")) {
				var err = new List<string>();
				p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (err) err.Add(e.Data); };
				// Both streams are drained so the child never blocks on a full pipe; stdout itself
				// is not checked.
				p.BeginErrorReadLine(); p.StandardOutput.ReadToEndAsync();
				try {
					// Waits for the second registration (index 1), so both hotkeys are active
					// before any key is sent.
					WaitFor(p, err, "RegisterHotKey 1 Win+F10");
					Process.Start("xdotool", "key super+F9").WaitForExit();
					// The traced colour call shows that the F9 hotkey ran its -color command.
					WaitFor(p, err, "SetSysColors COLOR_DESKTOP 10,20,30");
					Process.Start("xdotool", "key super+F10").WaitForExit();
					// The F10 hotkey's -exit has to end the process within 30 s.
					Assert.True(p.WaitForExit(30000));
				} finally { if (!p.HasExited) p.Kill(); }
				Assert.Equal(0, p.ExitCode);
			}
			// Saved at exit: the m: values; the hotkeys given on the command line are for this run only.
			var o = (Stay.CSave)CDataAndSettings.Load(r.DataDir, "Stay", typeof(Stay.CSave), out _, out string error);
			Assert.Null(error);
			Assert.Equal(900, o.MouseTime);
			Assert.Empty(o.loHotKey);
		}
	}

	/// <summary>
	/// xUnit does not run classes of the same collection in parallel, which matters because these
	/// tests share Program's statics.
	/// </summary>
	[Collection("Program")]
	public class StayTests
	{
		[Theory]
		[InlineData("マウスのオプションは [時間],[許容距離],[除外距離],[クリック時許容距離] です。値: m:1,2,3,4,5", "m:1,2,3,4,5")]
		[InlineData("時間が 0 以下です。 値: m:0", "m:0")]
		[InlineData("除外距離が負の値です。 値: m:,,-1", "m:,,-1")]
		[InlineData("マウス位置の分割数、または、分割位置が不正です。値： 3, 4", "m+right34", "-color", "1,1,1")]
		[InlineData("引数が未定義、または指定が不正です。値: -bogus", "csa+F1", "-bogus")]
		[InlineData("csa+F1 の実行内容が正しくありません。値: -stay", "csa+F1", "-stay")]
		[InlineData("ホットキーでは method 2 SendInput は指定できません。", "csa+F1", "-plain", "2")]
		[InlineData("ホットキーの指定でキーが重複しています。値: SCA+F1", "csa+F1", "-keycode", "acs+f1", "-keycode")]
		[InlineData("マウス位置が重複しています。値: m+left と m+left32", "m+left", "-keycode", "m+left32", "-keycode")]
		public void StayArgumentErrors(string error, params string[] args)
		{
			StayEnv.Ui(() => {
				Stay.oSave = null;
				// "-stay" is put in front of the case's arguments; every case must end in
				// ECmd.Error.
				Assert.Equal(ECmd.Error, Program.ReadCommand(new[] { "-stay" }.Concat(args).ToArray(), 0, false, out _));
				// Contains, so ErMsg may carry more text around the expected message.
				Assert.Contains(error, Program.ErMsg);
			});
		}

		[Fact]
		public void StayArguments()
		{
			StayEnv.Ui(() => {
				Stay.oSave = null;
				// A click and a move trigger on the same edge do not clash; m: sets the mouse values.
				Assert.Equal(ECmd.Stay, Program.ReadCommand(new[] { "-stay", "m:700,3", "csa+F1", "-keycode", "m+left,l", "-exit",
					"m+left", "+plain", "//", "csa+F2", "-exit" }, 0, false, out _));
				var o = Stay.oSave;
				Assert.Equal(new[] { 700, 3 }, new[] { o.MouseTime, o.MouseTolerance });
				var hk = Assert.Single(o.loHotKey);
				// Save is false for a hotkey that comes from the command line.
				Assert.Equal((ECmd.KeyCode, ModKeys.Control | ModKeys.Shift | ModKeys.Alt, Keys.F1, true, false), (hk.Cmd, hk.ModKey, hk.Key, hk.On, hk.Save));
				Assert.Equal("Exit PlainDt", string.Join(" ", o.loMouse.Select(m => m.Cmd)));
				// The second mouse trigger takes the time 700 from m:.
				Assert.Equal(700, o.loMouse[1].Time);
			});
		}

		[Fact]
		public void KeyMouseSyntax()
		{
			StayEnv.Ui(() => {
				Stay.oSave = null; Stay.InitDataAndSettings();
				// The expected rectangles are derived from the bounds of the screen under the
				// cursor.
				var sc = Screen.FromPoint(Cursor.Position).Bounds;
				Assert.True(Program.ReadArgKeyMouse("csa+F1", out CCommand c, out _));
				Assert.Equal((ModKeys.Control | ModKeys.Shift | ModKeys.Alt, Keys.F1), (((CHotKey)c).ModKey, ((CHotKey)c).Key));
				// Middle third of the left edge, 5 px inside for a click, pressed.
				Assert.True(Program.ReadArgKeyMouse("m+left32,l,d", out c, out _));
				var m = (CMouse)c;
				// With a screen height of 900, m+left32 gives y 300 and height 299.
				Assert.Equal((MouseHook.WM.WM_LBUTTONDOWN, new Rectangle(-200, sc.Height / 3, 205, sc.Height / 3 - 1)), (m.WM, m.Bounds));
				// The bottom right corner, repeated after 700 ms.
				Assert.True(Program.ReadArgKeyMouse("m+rb,cont,700", out c, out _));
				m = (CMouse)c;
				// cont gives Once false, and 700 is the repeat time. On a 1600x900 screen the 220
				// px corner square starts at 1591,891.
				Assert.Equal((MouseHook.WM.WM_MOUSEMOVE, false, 700, new Rectangle(sc.Width - 9, sc.Height - 9, 220, 220)),
					(m.WM, m.Once, m.Time, m.Bounds));
			});
		}

		[Theory]
		[InlineData("x+F1", "ホットキーの指定で修飾キーが正しくありません。値: x+F1")]
		[InlineData("c+Foo", "ホットキーの指定で修飾キーに続くキーコードが正しくありません。値: c+Foo")]
		[InlineData("c+F1+2", "ホットキー、または、マウス指定が不正です。値：c+F1+2")]
		[InlineData("m+left30", "マウス位置の分割数、または、分割位置が不正です。値： 3, 0")]
		[InlineData("m+left,l,700", "マウス指定に誤りがあります。")]
		[InlineData("m+mid", "マウス位置指定で位置が不正です。値: m+mid")]
		[InlineData("m+left,q", "マウスボタンの指定が不正です。値: m+left,q")]
		public void KeyMouseSyntaxErrors(string arg, string error)
		{
			StayEnv.Ui(() => {
				Stay.oSave = null; Stay.InitDataAndSettings();
				Assert.False(Program.ReadArgKeyMouse(arg, out _, out string er));
				Assert.Equal(error, er);
			});
		}

		/// <summary>What the low-level mouse hook hands to the stay form.</summary>
		static void Mouse(MouseHook.WM wm, int x, int y)
		{
			// Only the point is set, because MouseProc is given the message and the position, as
			// the hook would pass them.
			var ms = new MouseHook.MSLLHOOKSTRUCT { pt = new MouseHook.POINTxy { x = x, y = y } };
			App.Call(typeof(Stay), "MouseProc", wm, ms);
		}

		[Fact]
		public void MouseTriggers()
		{
			StayEnv.Ui(() => {
				bool timedOut = false;
				// A 5 s safety timer closes the stay if the move trigger never fires, and the test
				// then fails on timedOut.
				var safety = new Timer { Interval = 5000 };
				StayEnv.Stay(() => {
					// The mouse hook is installed because the stay has mouse triggers.
					Assert.NotNull(App.F<MouseHook>(typeof(Stay), "mouseHook"));
					var ms = Stay.oSave.loMouse;
					// A click in the left edge runs its command at once.
					Mouse(MouseHook.WM.WM_LBUTTONUP, ms[0].Bounds.X + 1, ms[0].Bounds.Y + 1);
					Assert.True(FmKeyCode.This.Visible);
					// A move trigger waits for the pointer to come in from outside, then for its time
					// (the stay then ends with -exit).
					Mouse(MouseHook.WM.WM_MOUSEMOVE, ms[1].Bounds.X + 1, ms[1].Bounds.Y + 1);
					// Waits beyond the trigger's 50 ms time: a first move that did not come from
					// outside leaves the stay running.
					Application.DoEvents(); Thread.Sleep(150); Application.DoEvents();
					Assert.NotNull(Stay.stay);
					Mouse(MouseHook.WM.WM_MOUSEMOVE, 600, 400);
					// Leaving the edge and coming back in arms the trigger; after 50 ms its -exit
					// closes the stay and ends DoCommand.
					Mouse(MouseHook.WM.WM_MOUSEMOVE, ms[1].Bounds.X + 1, ms[1].Bounds.Y + 1);
					// close is false, so either the trigger or this timer ends the loop.
					safety.Tick += (s, e) => { safety.Stop(); timedOut = true; Stay.stay?.Close(); };
					safety.Start();
				}, false, "-stay", "m+left,l", "-keycode", "m+right,o,50", "-exit");
				safety.Dispose();
				Assert.False(timedOut);
			});
		}

		[Fact]
		public void HotkeyRefusedClosesStay()
		{
			StayEnv.Ui(() => {
				// The other registration holds Ctrl+Shift+Alt+F2, so the stay's own registration
				// is refused.
				using (var other = new HotKey()) {
					Assert.Equal(0, other.RegisterHotKey(ModKeys.Control | ModKeys.Shift | ModKeys.Alt, Keys.F2));
					bool ran = false;
					// The stay never reaches its loop, so DoCommand returns false and the action
					// never runs.
					Assert.False(StayEnv.Stay(() => ran = true, "-stay", "csa+F2", "-keycode"));
					Assert.False(ran);
					Assert.Equal("ホットキーの登録に失敗しました。キー：SCA+F2\r\nこのホットキーは既に登録済みです。", Program.ErMsg);
				}
			});
		}

		[Fact]
		public void NotifyIconMenu()
		{
			StayEnv.Ui(() => {
				StayEnv.Stay(() => {
					var st = Stay.stay;
					Assert.True(st.NiStay.Visible);
					ToolStripMenuItem Item(string name) => App.F<ToolStripMenuItem>(st, name);
					// Calls the private click handler directly, as a menu click would.
					void Click(ToolStripItem i) => App.Call(st, "CmsItemClicked", st.Cms, new ToolStripItemClickedEventArgs(i));
					// CmsOpening sets the check states before the menu is shown.
					App.Call(st, "CmsOpening", st.Cms, new System.ComponentModel.CancelEventArgs());
					Assert.Equal(CheckState.Unchecked, Item("TsmiReset").CheckState);
					Stay.SwitchHotkey(false);
					App.Call(st, "CmsOpening", st.Cms, new System.ComponentModel.CancelEventArgs());
					// Turning the hotkeys off puts Reset into the partial Indeterminate state.
					Assert.Equal(CheckState.Indeterminate, Item("TsmiReset").CheckState);
					bool tip = Program.oSave.Tooltip.Enabled;
					Click(st.TsmiTooltip);
					Assert.Equal(!tip, Program.oSave.Tooltip.Enabled);
					Assert.Equal(!tip, st.TsmiTooltip.Checked);
					// The second click restores the tooltip setting for later tests.
					Click(st.TsmiTooltip);
					Click(Item("TsmiExit"));
					// Exit closes the form, which clears Stay.stay.
					Assert.Null(Stay.stay);
				}, "-stay", "csa+F3", "-keycode");
				// -exit read in a -stay list hides the notify icon.
				StayEnv.Stay(() => Assert.False(Stay.stay.NiStay.Visible), "-stay", "csa+F3", "-exit");
			});
		}

		[Fact]
		public void HotkeyMouseEditor()
		{
			StayEnv.Ui(() => {
				StayEnv.Stay(() => {
					Assert.True(Program.DoCommand(ECmd.HotkeyMouse));
					var f = FmHotKeyMouse.This;
					// Hotkeys are off while the editor is open.
					Assert.Null(Stay.keyHook);
					var lv = App.F<ListView>(f, "LvHkMs");
					// The first three columns are key, command and argument text, with -color
					// 1,2,3 shown as 0x10203.
					Assert.Equal("SCA+F4|-Color|0x10203", string.Join("|", lv.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Take(3).Select(s => s.Text)));
					// 追加 by name: キーコード.
					App.F<ComboBox>(f, "CmEntry").SelectedItem = Stay.CmdName[(int)ECmd.KeyCode];
					Assert.Equal(2, lv.Items.Count);
					StayEnv.Modal<FmKeyCode>(() => App.Call(f, "BtKeyClick", f, EventArgs.Empty), k => {
						// Ctrl+Alt+F4 is pressed in the key dialog and copied into the new row.
						App.Call(k, "KeyCode_PreviewKeyDown", k, new PreviewKeyDownEventArgs(Keys.Control | Keys.Alt | Keys.F4));
						App.Call(k, "btCopy_Click", k, EventArgs.Empty);
					});
					Assert.Equal("CA+F4", lv.Items[1].Text);
					App.Call(f, "BtOkClick", f, EventArgs.Empty);
					Assert.False(f.Visible);
					// Rows made in the editor are saved; the one from the command line is not.
					Assert.Equal(new[] { "SCA+F4 SimpleColor False", "CA+F4 KeyCode True" },
						Stay.oSave.loHotKey.Select(h => Program.HotkeyString(h) + " " + h.Cmd + " " + h.Save));
					// Registered again: the new key runs its command.
					Assert.NotNull(Stay.keyHook);
					// Firing hotkey id 1 shows the keycode window, so the new key was registered
					// with its command.
					Stay.stay.Hotkey_KeyPressed(null, new KeyPressedEventArgs(1));
					Assert.True(FmKeyCode.This.Visible);
				}, "-stay", "csa+F4", "-color", "1,2,3");
			});
		}

		[Fact]
		public void HotkeyMouseEditorRejects()
		{
			StayEnv.Ui(() => {
				StayEnv.Stay(() => {
					Program.DoCommand(ECmd.HotkeyMouse);
					var f = FmHotKeyMouse.This;
					var lv = App.F<ListView>(f, "LvHkMs");
					App.F<ComboBox>(f, "CmEntry").SelectedItem = Stay.CmdName[(int)ECmd.KeyCode];
					// OK on a row without a key or mouse is refused with a message box.
					var texts = StayEnv.Answer(() => App.Call(f, "BtOkClick", f, EventArgs.Empty));
					Assert.Equal(new[] { "キー、またはマウスが設定されていません。" }, texts);
					// The key dialog refuses a key without modifier.
					StayEnv.Modal<FmKeyCode>(() => App.Call(f, "BtKeyClick", f, EventArgs.Empty), k => {
						App.Call(k, "KeyCode_PreviewKeyDown", k, new PreviewKeyDownEventArgs(Keys.F5));
						// F5 without modifiers is refused while the dialog stays open, so a second
						// key can still be copied.
						texts = StayEnv.Answer(() => App.Call(k, "btCopy_Click", k, EventArgs.Empty));
						App.Call(k, "KeyCode_PreviewKeyDown", k, new PreviewKeyDownEventArgs(Keys.Control | Keys.Shift | Keys.Alt | Keys.F5));
						App.Call(k, "btCopy_Click", k, EventArgs.Empty);
					});
					Assert.StartsWith("修飾キーの指定がありません。", Assert.Single(texts));
					texts = StayEnv.Answer(() => App.Call(f, "BtOkClick", f, EventArgs.Empty));
					// The new row duplicates csa+F5 from the command line, so OK is refused, the
					// editor stays open and the settings keep one hotkey.
					Assert.Equal(new[] { "ホットキーの指定でキーが重複しています。値: SCA+F5" }, texts);
					Assert.True(f.Visible);
					Assert.Single(Stay.oSave.loHotKey);
					App.Call(f, "BtCancelClick", f, EventArgs.Empty);
					// After Cancel the hotkeys are registered again.
					Assert.NotNull(Stay.keyHook);
				}, "-stay", "csa+F5", "-color", "1,2,3");
			});
		}

		[Fact]
		public void MouseEditor()
		{
			StayEnv.Ui(() => {
				StayEnv.Stay(() => {
					Program.DoCommand(ECmd.HotkeyMouse);
					var f = FmHotKeyMouse.This;
					var lv = App.F<ListView>(f, "LvHkMs");
					lv.Items[0].Selected = true;
					StayEnv.Modal<FmMouse>(() => App.Call(f, "BtMouseClick", f, EventArgs.Empty), m => {
						// m+left alone is a move trigger that runs once.
						Assert.True(App.F<RadioButton>(m, "RbLocL").Checked);
						Assert.True(App.F<RadioButton>(m, "RbContLocOnce").Checked);
						App.F<RadioButton>(m, "RbLocR").Checked = true;
						App.Call(m, "BtOkClick", m, EventArgs.Empty);
					});
					// After switching to the right edge the row reads M+R,O, keeping the once
					// mode.
					Assert.Equal("M+R,O", lv.Items[0].Text);
					App.Call(f, "BtOkClick", f, EventArgs.Empty);
					var ms = Assert.Single(Stay.oSave.loMouse);
					// The argument text is rebuilt from the dialog's choices.
					Assert.Equal(("m+right,once", ECmd.KeyCode), (ms.Arg, ms.Cmd));
				}, "-stay", "m+left", "-keycode");
			});
		}

		[Fact]
		public void EnableDisableReset()
		{
			StayEnv.Ui(() => {
				StayEnv.Stay(() => {
					MouseHook Hook() => App.F<MouseHook>(typeof(Stay), "mouseHook");
					// Each switch stores its Disable flag and removes its hook.
					Assert.True(Stay.SwitchHotkey(false));
					Assert.True(Stay.SwitchMouse(false));
					Assert.Equal((true, true), (Stay.oSave.DisableHotKey, Stay.oSave.DisableMouse));
					Assert.Null(Stay.keyHook); Assert.Null(Hook());
					// Reset clears both flags and installs both hooks again.
					Stay.stay.ResetHotkeyAndMouse();
					Assert.Equal((false, false), (Stay.oSave.DisableHotKey, Stay.oSave.DisableMouse));
					Assert.NotNull(Stay.keyHook); Assert.NotNull(Hook());
					// A hotkey the system refuses is turned off.
					using (var other = new HotKey()) {
						// The stay's keys are released first, so that the other registration can
						// take F7.
						Stay.stay.UnregisterHotKey();
						other.RegisterHotKey(ModKeys.Control | ModKeys.Shift | ModKeys.Alt, Keys.F7);
						var texts = StayEnv.Answer(Stay.stay.ResetHotkeyAndMouse);
						Assert.Equal("ホットキーの登録に失敗しました。キー：SCA+F7\r\nこのホットキーは既に登録済みです。\r\n\r\nこのホットキーをオフにしました。", Assert.Single(texts));
						// F6 stays on, and the refused F7 is switched off.
						Assert.Equal(new[] { true, false }, Stay.oSave.loHotKey.Select(h => h.On));
					}
					// Not while the editor is open.
					Program.DoCommand(ECmd.HotkeyMouse);
					// With the editor open, Reset only shows a message.
					var t2 = StayEnv.Answer(Stay.stay.ResetHotkeyAndMouse);
					Assert.StartsWith("現在、ホットキー/マウス操作を編集中です。", Assert.Single(t2));
				}, "-stay", "csa+F6", "-keycode", "csa+F7", "-keycode", "m+top", "-keycode");
			});
		}

		[Fact]
		public void SavedStayIsRead()
		{
			StayEnv.Ui(() => {
				var hk = new CHotKey { ModKey = ModKeys.Control | ModKeys.Shift | ModKeys.Alt, Key = Keys.F8, Cmd = ECmd.KeyCode, On = true, Save = true };
				var o = new Stay.CSave { Version = "8.11.0.0", loHotKey = new List<CHotKey> { hk }, loMouse = new List<CMouse>(), MouseTime = 777 };
				// Writes saved stay settings with one saved hotkey, Ctrl+Shift+Alt+F8, and mouse
				// time 777.
				CDataAndSettings.Save(Program.MyDataDir, "Stay", o, Program.SerializeBinary, false, out string error);
				Assert.Null(error);
				try {
					Stay.oSave = null;
					// A command-line key equal to a saved one is an error.
					Assert.Equal(ECmd.Error, Program.ReadCommand(new[] { "-stay", "acs+f8", "-exit" }, 0, false, out _));
					Assert.Equal("ホットキーの指定でキーが重複しています。値: SCA+F8", Program.ErMsg);
					Stay.oSave = null;
					// -stay alone takes the saved settings.
					Assert.Equal(ECmd.Stay, Program.ReadCommand(new[] { "-stay" }, 0, false, out _));
					Assert.Equal((777, ECmd.KeyCode), (Stay.oSave.MouseTime, Assert.Single(Stay.oSave.loHotKey).Cmd));
				} finally {
					// Both saved forms are deleted so that later stays start without saved
					// settings.
					File.Delete(Path.Combine(Program.MyDataDir, "Stay")); File.Delete(Path.Combine(Program.MyDataDir, "Stay.xml"));
					Stay.oSave = null;
				}
			});
		}

		[Fact]
		public void KeyCodeViewer()
		{
			StayEnv.Ui(() => {
				// As -keycode alone: shown modal without stay and panel.
				StayEnv.Modal<FmKeyCode>(() => Assert.True(Program.DoCommand(ECmd.KeyCode)), k => {
					App.Call(k, "KeyCode_PreviewKeyDown", k, new PreviewKeyDownEventArgs(Keys.Control | Keys.Shift | Keys.F5));
					Assert.Equal(("SC+F5", "Shift + Control + F5"), (k.LaKeyCode.Text, k.LaKeyGeneral.Text));
					App.Call(k, "btClose_Click", k, EventArgs.Empty);
				});
				Assert.False(FmKeyCode.This.Visible);
				// Closing the viewer clears its busy flag.
				Assert.False(Program.cmdBusy[(int)ECmd.KeyCode]);
			});
		}

		[Fact]
		public void ShowArguments()
		{
			StayEnv.Ui(() => {
				void Args(string[] a) {
					typeof(Program).GetField("Args", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, a);
					// _CmdLine is cleared together with each new Args.
					typeof(Program).GetField("_CmdLine", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				}
				Args(new[] { "-stay", "csa+F9", "", "-keycode" });
				Assert.True(Program.DoCommand(ECmd.ShowArgs));
				var d = App.F<RichTextBoxDialog>(typeof(Program), "rtbDialogStay");
				Assert.True(d.Visible);
				// An empty argument is shown as "".
				Assert.Equal("-stay csa+F9 \"\" -keycode", d.textBox.Text);
				// The command stays busy while its dialog is open and is freed by Close.
				Assert.True(Program.cmdBusy[(int)ECmd.ShowArgs]);
				d.Close();
				Assert.False(d.Visible);
				Assert.False(Program.cmdBusy[(int)ECmd.ShowArgs]);
				// A start without arguments (a new window: it keeps the text it was made with).
				d.Dispose(); typeof(Program).GetField("rtbDialogStay", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				Args(new string[0]);
				try {
					Program.DoCommand(ECmd.ShowArgs);
					Assert.Equal("（引数は指定されていません。）", App.F<RichTextBoxDialog>(typeof(Program), "rtbDialogStay").textBox.Text);
				} finally { Args(null); }
			});
		}

		[Fact]
		public void SwDtWinAppWithoutWindow()
		{
			StayEnv.Ui(() => {
				// +sd gives para false and -swdtwinapp gives true.
				Assert.Equal(ECmd.SwDtWinApp, Program.ReadCommand(new[] { "+sd" }, 0, false, out object para));
				Assert.False((bool)para);
				Assert.Equal(ECmd.SwDtWinApp, Program.ReadCommand(new[] { "-swdtwinapp" }, 0, false, out para));
				Assert.True((bool)para);
				// Below the model desktop's screen, no window.
				Cursor.Position = new Point(5, 900);
				// Fails with a message when no window lies under the cursor.
				Assert.False(CSwDtWinApp.SwDtWinApp(true, true, out string msg));
				Assert.Equal("マウス位置にウインドウがありません。", msg);
			});
		}
	}
}
