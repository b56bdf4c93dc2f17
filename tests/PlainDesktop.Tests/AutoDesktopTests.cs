/*
 * Tests the automatic virtual desktop through Program commands, the resident Stay window and the
 * AutoDesktop form and menu handlers. Each test runs inside StayEnv.Ui, seeds AutoDesktop.Stgs
 * with Reset, runs its body under StayEnv.Stay with command-line arguments, and resets again
 * afterwards so the next test starts from empty settings. The assertions read the detected list,
 * the CStatus counters, the rules' IsOn flags, menu item texts and the log box text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using PlainDesktop;
using Xunit;
using CStatus = PlainDesktop.AutoDesktop.CStatus;

namespace PlainDesktop.Tests
{
	/// <summary>
	/// The automatic virtual desktop against the stand-in's model desktop. Without Windows'
	/// virtual-desktop service the moves themselves fail; matching, the detected list, rule on/off,
	/// log and status do not need it.
	/// </summary>
	[Collection("Program")]
	public class AutoDesktopTests
	{
		/// <summary>
		/// Belonging to the xUnit "Program" collection keeps these tests from running in parallel
		/// with others that share the static settings and forms.
		/// </summary>
		static CAutoDtStgs Stgs => AutoDesktop.Stgs;
		static AutoDesktop Form => App.F<AutoDesktop>(typeof(AutoDesktop), "This");
		static string LogText => App.F<RichTextBox>(Form, "RtbLog").Text;

		/// <summary>A rule on title and/or class only.</summary>
		static CAutoItem Rule(string name, string title = null, string cls = null, EMatch match = EMatch.Exact) =>
			new CAutoItem { Name = name, MatchTitle = title == null ? EMatch.None : match, MatchTitleStr = title,
				MatchClass = cls == null ? EMatch.None : EMatch.Exact, MatchClassStr = cls, MatchPath = EMatch.None, Entry = DateTime.Now };

		/// <summary>
		/// With no rules, LsAuto becomes null rather than an empty list. The detected list is
		/// always cleared, and the exclusions are reset to Hidden and My.
		/// </summary>
		static void Reset(params CAutoItem[] rules)
		{
			Stgs.LsAuto = rules.Length == 0 ? null : rules.ToList();
			Stgs.LsDetect = null;
			Stgs.Except = EExcept.Hidden | EExcept.My;
		}

		/// <summary>
		/// Removed entries are skipped, and ordinal sorting makes the order independent of
		/// detection order. For example, "Start Page…" sorts before "Untitled…" ('S' &lt; 'U'), and
		/// both sort before "notes.txt…" because lowercase letters follow uppercase.
		/// </summary>
		static IEnumerable<string> Detected() => Stgs.LsDetect.Where(d => !d.Removed).Select(d => d.Name + ":" + d.Auto).OrderBy(s => s, StringComparer.Ordinal);

		[Fact]
		public void RuleEditor()
		{
			StayEnv.Ui(() => {
				Reset();
				StayEnv.Stay(() => {
					// Opening the settings command shows the form and marks the command busy until
					// OK closes it.
					Assert.True(Program.DoCommand(ECmd.AutoStgs));
					var f = Form;
					Assert.True(f.Visible);
					// 追加 lists the model desktop's windows (not the cloaked one, not the taskbar).
					var cm = App.F<ComboBox>(f, "CmAutoEntry");
					var entries = cm.Items.Cast<object>().Select(o => o.ToString().Trim()).ToList();
					Assert.Equal(new[] { "Untitled - Editor", "Start Page - Browser", "notes.txt - Editor", "--- 更新 ---" }, entries);
					// Selecting the first window entry adds one rule row, filled from that
					// window's title and class.
					cm.SelectedIndex = 0;
					var row = App.F<ListView>(f, "LvAuto").Items.Cast<ListViewItem>().Single();
					Assert.Equal(new[] { "editor", "Untitled - Editor", "Notepad" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(3).Select(s => s.Text));
					// OK applies the rule, hides the form, clears the busy flag and logs the
					// applied rule.
					App.Call(f, "BtOkClick", f, EventArgs.Empty);
					Assert.False(f.Visible);
					Assert.False(Program.cmdBusy[(int)ECmd.AutoStgs]);
					var a = Assert.Single(Stgs.LsAuto);
					Assert.Equal(("editor", "Untitled - Editor", "Notepad", true), (a.Name, a.MatchTitleStr, a.MatchClassStr, a.IsOn));
					Assert.Contains("設定適用 自動オン 1/1 項目。追加 editor。", LogText);
				}, "-stay", "csa+F12", "-keycode");
				Reset();
			});
		}

		[Fact]
		public void MatchingModelWindows()
		{
			StayEnv.Ui(() => {
				var start = Rule("start", title: "^Start Page", match: EMatch.Regexp);
				start.AtOff = true;
				// Rule order matters. "notes.txt - Editor" matches "notes" before the "notepad"
				// class rule, "Untitled - Editor" falls through to "notepad", and "docs" matches
				// nothing.
				Reset(Rule("notes", title: "notes.txt - Editor"), Rule("notepad", cls: "Notepad"), start, Rule("docs", title: "Documents"));
				StayEnv.Stay(() => {
					// The first matching rule acts; the cloaked window is excluded as hidden.
					AutoDesktop.AutoProc();
					Assert.Equal(new[] { "Start Page - Browser:start", "Untitled - Editor:notepad", "notes.txt - Editor:notes" }, Detected());
					Assert.Equal(3L, CStatus.Match);
					// 動作後オフ.
					Assert.False(start.IsOn);
					// Detected windows are not taken again.
					AutoDesktop.AutoProc();
					// The second pass counts the 3 windows as already detected, so it finds 0 new
					// matches.
					Assert.Equal((3L, 0L), (CStatus.Det, CStatus.Match));
					// Minimized windows excluded.
					Stgs.LsDetect = null; Stgs.Except |= EExcept.Minimized;
					AutoDesktop.AutoProc();
					Assert.Equal(new[] { "Untitled - Editor:notepad" }, Detected());
				}, "-stay", "csa+F11", "-keycode");
				Reset();
			});
		}

		[Fact]
		public void RuleOnOffAndRelease()
		{
			StayEnv.Ui(() => {
				// "(" is an unbalanced group, so turning on "bad" fails its regular-expression
				// check.
				CAutoItem good = Rule("good", title: "Untitled - Editor"), bad = Rule("bad", title: "(", match: EMatch.Regexp);
				good.IsOn = bad.IsOn = false;
				Reset(good, bad);
				IntPtr editor = Library.NativeMethods.FindWindow("Notepad", "Untitled - Editor");
				// Seeds one live entry and one entry with a zero handle, which the "removed
				// targets" clear should drop.
				Stgs.LsDetect = new List<CAutoDtDetect> {
					new CAutoDtDetect { hWnd = editor, Name = "Untitled - Editor", Auto = "good", Date = DateTime.Now },
					// A window that is gone (to the stand-in, any handle but 0 may be a window of the program).
					new CAutoDtDetect { hWnd = IntPtr.Zero, Name = "gone", Auto = "good", Date = DateTime.Now } };
				StayEnv.Stay(() => {
					var st = Stay.stay;
					var clear = App.F<ToolStripMenuItem>(st, "TsmiAutoClear");
					// Raising the menu's opening handler rebuilds the dropdowns, so it runs before
					// each click that depends on current state.
					void Open() => App.Call(st, "CmsOpening", st.Cms, new CancelEventArgs());
					void OnOff(int i) => AutoDesktop.TsmiAutoOnOffDropDownItemClicked(st.TsmiAutoOnOff,
						new ToolStripItemClickedEventArgs(st.TsmiAutoOnOff.DropDownItems[i]));
					void Clear(string text) => AutoDesktop.TsmiAutoClearDropDownItemClicked(clear,
						new ToolStripItemClickedEventArgs(clear.DropDownItems.Cast<ToolStripItem>().First(t => t.Text.StartsWith(text))));
					Open();
					// 全てオンにする: a rule with a bad regular expression stops it.
					var texts = StayEnv.Answer(() => OnOff(0));
					Assert.Equal("自動項目「bad」のウインドウ条件「タイトル」に入力された正規表現に誤りがあります。オンにできません。\r\n\r\n入力：(", Assert.Single(texts));
					Assert.Equal((false, false), (good.IsOn, bad.IsOn));
					// One rule.
					Assert.StartsWith("good", st.TsmiAutoOnOff.DropDownItems[3].Text);
					OnOff(3);
					Assert.True(good.IsOn);
					Open();
					OnOff(1);	// 全てオフにする
					Assert.False(good.IsOn);
					// 検出済み解除: windows gone, one window, all.
					Open();
					Assert.Equal(CheckState.Indeterminate, ((ToolStripMenuItem)clear.DropDownItems[5]).CheckState);
					Clear("対象削除済みを削除する");
					Assert.Equal(new[] { "Untitled - Editor:good" }, Detected());
					Open();
					// A single detected window is selected through the menu text that starts with
					// its handle in hex.
					Clear("0x" + editor.ToString("X"));
					Assert.Empty(Detected());
					// Re-added so that "clear all" has something to remove.
					Stgs.LsDetect.Add(new CAutoDtDetect { hWnd = editor, Name = "Untitled - Editor", Auto = "good", Date = DateTime.Now });
					Open();
					Clear("全て解除する");
					Assert.Empty(Stgs.LsDetect);
				}, "-stay", "csa+F12", "-keycode");
				Reset();
			});
		}

		[Fact]
		public void LogAndStatus()
		{
			StayEnv.Ui(() => {
				Reset(Rule("notepad", cls: "Notepad"));
				StayEnv.Stay(() => {
					Program.DoCommand(ECmd.AutoStgs);
					var f = Form;
					AutoDesktop.AutoProc();
					// Detection logs the rule name, then each matched handle in hex and its title.
					Assert.Contains("notepad 全て：0x" + Library.NativeMethods.FindWindow("Notepad", "Untitled - Editor").ToString("X") + " Untitled - Editor", LogText);
					// 状況: the latest pass.
					App.Call(f, "BtStatusClick", f, EventArgs.Empty);
					var last = LogText.TrimEnd('\n').Split('\n').Last();
					Assert.Contains("状況 最新値 pat ", last);
					// The class rule matches 2 model windows, "Untitled - Editor" and "notes.txt -
					// Editor", and nothing was detected before this pass.
					Assert.Contains(" det 0 mat 2 ", last);
					// The log keeps about LogLines x 100 characters.
					Stgs.LogLines = 1;
					for (int i = 0; i < 10; i++) f.Log("line " + i + new string('.', 30));
					Assert.InRange(LogText.Length, 1, Stgs.LogCharsLim);
					Assert.StartsWith("…　", LogText);
					// Restores the default so later tests are not run with the one-line limit.
					Stgs.LogLines = CAutoDtStgs.cnLogLines;
					App.Call(f, "BtClearLogClick", f, EventArgs.Empty);
					Assert.Equal("", LogText);
				}, "-stay", "csa+F11", "-keycode");
				Reset();
			});
		}
	}
}
