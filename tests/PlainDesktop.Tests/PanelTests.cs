using System;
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
	/// The panel of the test process, opened as -panel opens it (one panel a process, as in the
	/// program: much of its state is static). Its message loop runs on its own thread; the tests act
	/// on that thread through Ui. Message boxes it shows are answered with Answer and kept in
	/// Dialogs; exceptions of its handlers are kept in Errors.
	/// </summary>
	public sealed class PanelFixture : IDisposable
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		internal readonly List<string> Dialogs = new List<string>();
		internal readonly List<Exception> Errors = new List<Exception>();
		internal DialogResult Answer = DialogResult.OK;
		internal readonly bool Opened;
		internal readonly string Image = Path.Combine(Path.GetTempPath(), "pdt-red-" + Guid.NewGuid().ToString("N") + ".bmp");
		readonly Thread thread;
		CDesktopIcon[] icons;
		int exStyle;
		Timer watcher;
		volatile bool stop;

		internal DesktopPanel Panel => DesktopPanel.DtPanel;

		public PanelFixture()
		{
			App.Init();
			if (App.F<Bitmap>(typeof(Program), "IconBmp") == null) { Program.SetIconBright(); Program.MakeIconBmp(); }
			foreach (var f in new[] { "Panel", "Panel.xml" }) File.Delete(Path.Combine(Program.MyDataDir, f));
			using (var b = new Bitmap(8, 8)) { using (var g = Graphics.FromImage(b)) g.Clear(Color.Red); b.Save(Image); }
			var ready = new ManualResetEventSlim();
			thread = new Thread(() => {
				Application.ThreadException += ThreadException;
				EventHandler idle = null;
				idle = (s, e) => {
					Application.Idle -= idle;
					watcher = new Timer { Interval = 100 };
					watcher.Tick += (s2, e2) => {
						foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList()) {
							lock (Dialogs) Dialogs.Add(f is MsgBoxA mb ? mb.Data.Msg : f.GetType().Name);
							f.DialogResult = f is MsgBoxA ? Answer : DialogResult.Cancel;
						}
					};
					watcher.Start();
					ready.Set();
				};
				Application.Idle += idle;
				try {
					Assert.Equal(ECmd.Panel, Program.ReadCommand(new[] { "-panel", "open,stgs,keep,minimize" }, 0, false, out object para));
					Program.DoCommand(ECmd.Panel, para);
				} catch (Exception x) {
					// Under Mono an exception of a handler ends the message loop: it is kept, and the
					// panel's messages are pumped on, so the next tests still run.
					lock (Errors) Errors.Add(x);
					while (!stop && Panel != null && !Panel.IsDisposed)
						try { Application.DoEvents(); Thread.Sleep(10); } catch (Exception y) { lock (Errors) Errors.Add(y); }
				}
				finally { ready.Set(); }
			}) { IsBackground = true };
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(ready.Wait(60000), "the panel did not open");
			Opened = Panel != null && !Panel.IsDisposed && Panel.Visible;
			if (!Opened) return;
			// As the user turns Explorer's "snap to grid" off, so icons may go anywhere.
			Ui(() => {
				icons = DesktopPanel.DtIcon.GetNameAndPositionAll();
				exStyle = DesktopPanel.DtIcon.ExtendedListViewStyle;
				DesktopPanel.DtIcon.ExtendedListViewStyle = exStyle & ~(int)NativeMethods.LVS_EX_SNAPTOGRID;
			});
		}

		void ThreadException(object sender, ThreadExceptionEventArgs e) { lock (Errors) Errors.Add(e.Exception); }

		/// <summary>Runs a on the panel's thread; its exception is thrown here.</summary>
		internal void Ui(Action a)
		{
			Exception ex = null;
			var r = Panel.BeginInvoke((MethodInvoker)(() => { try { a(); } catch (Exception x) { ex = x; } }));
			if (!r.AsyncWaitHandle.WaitOne(60000)) lock (Errors) throw new TimeoutException("the panel does not answer", Errors.FirstOrDefault());
			if (ex != null) ExceptionDispatchInfo.Capture(ex).Throw();
		}

		internal T Ui<T>(Func<T> f)
		{
			T ret = default(T);
			Ui(() => { ret = f(); });
			return ret;
		}

		/// <summary>Lets the panel's thread run its timers for ms.</summary>
		internal void Wait(int ms) => Thread.Sleep(ms);

		/// <summary>The text of the panel's tooltip while it is shown.</summary>
		internal string Tip => Ui(() => Program.TipA.Visible ? App.F<string>(Program.TipA, "sText") : null);

		public void Dispose()
		{
			try {
				if (Opened) Ui(() => {
					watcher.Dispose();
					// The stand-in's desktop is shared by the tests of this process: as it was.
					foreach (var i in icons) DesktopPanel.DtIcon.SetPosition(i.Index, i.X, i.Y);
					DesktopPanel.DtIcon.ExtendedListViewStyle = exStyle;
					DesktopPanel.DtIcon.Show();
					Program.mutexDtPanel.ReleaseMutex();
					Panel.Close();
				});
				stop = true;
				thread.Join(30000);
			} finally {
				Application.ThreadException -= ThreadException;
				// Main ends here; what it leaves for the process end is undone for other tests.
				Program.mutexDtPanel?.Close(); Program.mutexDtPanel = null;
				DesktopPanel.DtPanel = null; Program.DtPanel = null; Stay.DtPanel = null; ImageDialog.DtPanel = null; DesktopPanel.oSave = null;
				typeof(Program).GetField("DataAndStgsSaved", Any).SetValue(null, false);
				Array.Clear(Program.cmdBusy, 0, Program.cmdBusy.Length);
				File.Delete(Image);
			}
		}
	}

	[Collection("Program")]
	public class PanelTests : IClassFixture<PanelFixture>
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		readonly PanelFixture p;
		DesktopPanel Panel => p.Panel;
		static DesktopPanel.CSave Save => DesktopPanel.oSave;
		static DesktopPanel.CMyDesktopItem My => DesktopPanel.MyDtItem;

		public PanelTests(PanelFixture fixture)
		{
			p = fixture;
			lock (p.Errors) Assert.True(p.Opened, "the panel did not open: " + string.Join("\n", p.Errors));
			lock (p.Errors) p.Errors.Clear();
			lock (p.Dialogs) p.Dialogs.Clear();
			p.Answer = DialogResult.OK;
		}

		/// <summary>No exception in the panel's handlers, and the dialogs it showed.</summary>
		List<string> Done()
		{
			lock (p.Errors) if (p.Errors.Count > 0) ExceptionDispatchInfo.Capture(p.Errors[0]).Throw();
			lock (p.Dialogs) return p.Dialogs.ToList();
		}

		T Get<T>(string name) => App.F<T>(Panel, name);
		List<DesktopPanel.CDtButton> Buttons => App.F<List<DesktopPanel.CDtButton>>(typeof(DesktopPanel), "loDtButton");

		/// <summary>Mouse button b released over control c, as after a click.</summary>
		void MouseUp(Control c, MouseButtons b) => p.Ui(() => App.Call(c, "OnMouseUp", new MouseEventArgs(b, 1, 2, 2, 0)));

		/// <summary>Key k pressed and released on the panel.</summary>
		void Key(Keys k) => p.Ui(() => {
			App.Call(Panel, "OnKeyDown", new KeyEventArgs(k));
			App.Call(Panel, "OnKeyUp", new KeyEventArgs(k));
		});

		/// <summary>A menu item clicked: its menu's ItemClicked, or its parent's DropDownItemClicked.</summary>
		void Click(ToolStripItem item) => p.Ui(() => {
			if (item.OwnerItem is ToolStripDropDownItem parent)
				typeof(ToolStripDropDownItem).GetMethod("OnDropDownItemClicked", Any).Invoke(parent, new object[] { new ToolStripItemClickedEventArgs(item) });
			else
				typeof(ToolStrip).GetMethod("OnItemClicked", Any).Invoke(item.Owner, new object[] { new ToolStripItemClickedEventArgs(item) });
		});

		/// <summary>The menu of control c opened by a right click on it.</summary>
		void OpenMenu(ContextMenuStrip cms, Control c) => p.Ui(() => {
			typeof(ContextMenuStrip).GetMethod("SetSourceControl", Any).Invoke(cms, new object[] { c });
			cms.Show(c, new Point(2, 2));
		});

		static object View => DesktopPanel.CurrentDesktopView(false);

		void AddSetting() => MouseUp(Get<ButtonA>("BtCreate"), MouseButtons.Middle);

		// -panel opens the panel with its state, mode, keep and leave.
		[Fact]
		public void PanelOpens()
		{
			Assert.True(p.Ui(() => Panel.Visible));
			// No virtual-desktop service: the buttons are desktop settings.
			Assert.True(Save.DtStgsMode);
			Assert.True(DesktopPanel.bKeep);
			Assert.Equal(ELeave.Minimize, Save.Leave);
			Assert.Equal("1", p.Ui(() => Panel.Text));
			Done();
		}

		[Fact]
		public void PanelArgumentErrors()
		{
			Assert.Equal(ECmd.Error, Program.ReadCommand(new[] { "-panel", "open,x" }, 0, false, out _));
			Assert.Equal("-panel の指定に誤りがあります。値: open,x", Program.ErMsg);
			// The virtual-desktop mode needs Windows 10.
			Assert.Equal(ECmd.Error, Program.ReadCommand(new[] { "-pa", "toggle,dt" }, 0, false, out _));
			Assert.Equal(ECmd.Panel, Program.ReadCommand(new[] { "-pa", "t,s,n,e,mouse" }, 0, false, out object para));
			var pp = (CPanelParameter)para;
			Assert.Equal(new object[] { EPanelState.Toggle, true, false, ELeave.Exit, EDtPanelLoc.Mouse },
				new object[] { pp.State, pp.StgsMode, pp.Keep, pp.LeaveClose, pp.Loc });
		}

		// A left click on a desktop(-setting) button applies that setting's background; a middle
		// click removes the setting after asking.
		[Fact]
		public void DesktopButtons()
		{
			AddSetting();
			Assert.Equal(2, My.Dts.Length);
			Assert.Equal(0, My.CurrentIndex);
			My.Dts[1].View = new CImage { File = p.Image, Style = "10", Tile = "0" };
			try {
				MouseUp(Buttons[1].Button, MouseButtons.Left);
				Assert.Equal(1, My.CurrentIndex);
				Assert.Equal(p.Image, (View as CImage)?.File);
				// Back to the first: its background (recorded when leaving it) again.
				MouseUp(Buttons[0].Button, MouseButtons.Left);
				Assert.Equal(0, My.CurrentIndex);
				Assert.IsType<CColor>(View);
			} finally { MouseUp(Buttons[1].Button, MouseButtons.Middle); }
			Assert.Single(My.Dts);
			Assert.Equal(new[] { "デスクトップ設定 2 を削除します。" }, Done());
		}

		// The toolbar's ☐ adds a desktop setting and switches to it, ☒ removes the current one.
		[Fact]
		public void ToolbarCreateRemove()
		{
			MouseUp(Get<ButtonA>("BtCreate"), MouseButtons.Left);
			Assert.Equal(2, My.Dts.Length);
			Assert.Equal(1, My.CurrentIndex);
			Assert.Equal(new[] { true, true }, Buttons.Take(2).Select(b => p.Ui(() => b.Button.Visible)));
			p.Answer = DialogResult.Cancel;
			MouseUp(Get<ButtonA>("BtRemove"), MouseButtons.Left);
			Assert.Equal(2, My.Dts.Length);
			p.Answer = DialogResult.OK;
			MouseUp(Get<ButtonA>("BtRemove"), MouseButtons.Left);
			Assert.Single(My.Dts);
			Assert.Equal(0, My.CurrentIndex);
			Assert.Equal(2, Done().Count);
		}

		// The button menu names its desktop setting, and resets the name.
		[Fact]
		public void ButtonMenuName()
		{
			var bt = Buttons[0].Button;
			OpenMenu(Get<ContextMenuStrip>("cmsButton"), bt);
			try {
				p.Ui(() => Get<ToolStripTextBox>("tstbBtName").Text = "仕事");
				Click(Get<ToolStripItem>("tsmiBtNameSet"));
				Assert.Equal("仕事", My.Dts[0].Name);
				Assert.Equal("仕事", p.Ui(() => bt.Text));
				Click(Get<ToolStripItem>("tsmiBtNameReset"));
				Assert.Null(My.Dts[0].Name);
				Assert.Equal("1", p.Ui(() => bt.Text));
			} finally { p.Ui(() => Get<ContextMenuStrip>("cmsButton").Close()); }
			Done();
		}

		// With 色を画像として設定する a desktop setting's colour becomes a 1×1 image wallpaper
		// in the data folder's color folder, and still reads back as that colour.
		[Fact]
		public void ColorAsImage()
		{
			var keep = My.Dts[0].View;
			Click(Get<ToolStripItem>("tsmiColorToImage"));
			try {
				Assert.True(Save.ColorToImage);
				My.Dts[0].View = new CColor { Argb = Color.FromArgb(0x12, 0x34, 0x56).ToArgb() };
				MouseUp(Buttons[0].Button, MouseButtons.Left);
				string file = Path.Combine(Save.ColorToImageDir, "123456.bmp");
				Assert.Equal(file, App.Reg(@"Control Panel\Desktop", "WallPaper"));
				using (var b = new Bitmap(file)) Assert.Equal(Color.FromArgb(0x12, 0x34, 0x56).ToArgb(), b.GetPixel(0, 0).ToArgb());
				Assert.Equal(Color.FromArgb(0x12, 0x34, 0x56).ToArgb(), (View as CColor)?.Argb);
			} finally {
				Click(Get<ToolStripItem>("tsmiColorToImage"));
				My.Dts[0].View = keep;
				MouseUp(Buttons[0].Button, MouseButtons.Left);
			}
			Assert.False(Save.ColorToImage);
			Done();
		}

		// S+Home keeps the icon layout in the current desktop setting; the button menu's
		// 記憶に戻す puts a moved icon back.
		[Fact]
		public void IconLayoutKept()
		{
			var icon = DesktopPanel.DtIcon;
			Key(Keys.Shift | Keys.Home);
			Assert.Contains("にアイコンを", p.Tip);
			Assert.Equal(p.Ui(() => icon.Count), My.Dts[0].Icons.Length);
			var before = p.Ui(() => icon.GetNameAndPosition(0));
			p.Ui(() => icon.SetPosition(0, before.X + 300, before.Y + 200));
			OpenMenu(Get<ContextMenuStrip>("cmsButton"), Buttons[0].Button);
			try { Click(Get<ToolStripItem>("tsmiIconBack")); }
			finally { p.Ui(() => Get<ContextMenuStrip>("cmsButton").Close()); }
			var after = p.Ui(() => icon.GetNameAndPosition(0));
			Assert.Equal((before.X, before.Y), (after.X, after.Y));
			Done();
		}

		// My Desktop in the desktop-settings mode: add a setting, move it up, reset to the current.
		[Fact]
		public void MyDesktopMenu()
		{
			var menu = Get<ContextMenuStrip>("cmsBtMyDt");
			Click(Get<ToolStripItem>("tsmiMyDtAdd"));
			Assert.Equal(2, My.Dts.Length);
			var added = My.Dts[1];
			p.Ui(() => menu.Show(Panel, new Point(2, 2)));
			try { Click(Get<ToolStripMenuItem>("tsmiMyDtOrder").DropDownItems[1]); }
			finally { p.Ui(() => menu.Close()); }
			Assert.Same(added, My.Dts[0]);
			Assert.Equal(1, My.CurrentIndex);
			Click(Get<ToolStripItem>("tsmiMyDtReset"));
			Assert.Single(My.Dts);
			Assert.Equal(0, My.CurrentIndex);
			Assert.NotSame(added, My.Dts[0]);
			Assert.Single(Done(), t => t.StartsWith("マイ・デスクトップ 1 の内容をリセットします。"));
		}

		// A second bank, never registered, starts from the current desktop; back in it, the
		// current desktop is found among its settings though another one kept no icons.
		[Fact]
		public void MyDesktopBanks()
		{
			var menu = Get<ContextMenuStrip>("cmsBtMyDt");
			var tb = Get<ToolStripTextBox>("tsTbMyDtBankSize");
			void Bank(int i) {
				p.Ui(() => menu.Show(Panel, new Point(2, 2)));
				try { Click(Get<ToolStripMenuItem>("tsmiMyDtBank").DropDownItems[i]); }
				finally { p.Ui(() => menu.Close()); }
			}
			var first = My;
			p.Ui(() => { tb.Text = "2"; App.Call(tb, "OnKeyPress", new KeyPressEventArgs('\r')); });
			try {
				Bank(1);
				Assert.NotSame(first, My);
				Assert.Single(My.Dts);
				var second = My;
				var noIcons = (DesktopPanel.CDesktop)p.Ui(() => App.Call(Panel, "NewCurrentDesktop"));
				noIcons.Icons = null;
				second.Dts = new[] { noIcons, second.Dts[0] };
				second.CurrentIndex = 1;
				Bank(0);
				Bank(1);
				Assert.Equal(1, My.CurrentIndex);
			} finally {
				Bank(0);
				p.Ui(() => { tb.Text = "1"; App.Call(tb, "OnKeyPress", new KeyPressEventArgs('\r')); });
				p.Ui(() => Panel.UpdateDesktopPanel());
			}
			Assert.Same(first, My);
			Assert.Equal(1, Save.MyDesktop.BankSize);
			Done();
		}

		// A button with a background image paints its name, with the text edge on, though the name
		// is wider than the panel: the edge lies under the name. Closing a window releases the
		// bitmaps of its buttons.
		[Fact]
		public void ImageButtonPaints()
		{
			var bt = Buttons[0].Button;
			var bc = App.F<DesktopPanel.CBtConfig>(typeof(DesktopPanel), "BtConfig");
			var keep = (My.Dts[0].View, My.Dts[0].Name, bc.TextEdge);
			void Edge(bool on) { if (bc.TextEdge != on) Click(Get<ToolStripItem>("tsmiBtTextEdge")); }
			Bitmap Paint(string name) {
				My.Dts[0].Name = name;
				return p.Ui(() => {
					Panel.UpdateDesktopPanel();
					var b = new Bitmap(bt.Width, bt.Height);
					using (var g = Graphics.FromImage(b)) App.Call(bt, "OnPaint", new PaintEventArgs(g, bt.ClientRectangle));
					return b;
				});
			}
			try {
				Edge(true);
				My.Dts[0].View = new CImage { File = p.Image, Style = "10", Tile = "0" };
				Paint(new string('W', 400)).Dispose();
				using (var edge = Paint("WWWW")) {
					Edge(false);
					using (var plain = Paint("WWWW")) {
						int right = 0;
						for (int x = edge.Width / 2; x < edge.Width; x++)
							for (int y = 0; y < edge.Height; y++)
								if (edge.GetPixel(x, y) != plain.GetPixel(x, y)) right++;
						Assert.True(right > 0, "no edge in the button's right half");
					}
				}
				var bmp = p.Ui(() => {
					using (var f = new Form()) {
						var other = new ButtonA { Image = new Bitmap(p.Image), Text = "1" };
						f.Controls.Add(other);
						using (var b = new Bitmap(20, 20)) using (var g = Graphics.FromImage(b))
							App.Call(other, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 20, 20)));
						return App.F<Bitmap>(other, "Bmp");
					}
				});
				Assert.Throws<ArgumentException>(() => bmp.Width);
			} finally {
				Edge(keep.TextEdge);
				(My.Dts[0].View, My.Dts[0].Name) = (keep.View, keep.Name);
				p.Ui(() => Panel.UpdateDesktopPanel());
			}
			Done();
		}

		// The panel's maximum width is read from its box on Enter; a value out of range is refused.
		[Fact]
		public void WidthMax()
		{
			var tb = Get<ToolStripTextBox>("tstbWidthMax");
			var bc = App.F<DesktopPanel.CBtConfig>(typeof(DesktopPanel), "BtConfig");
			int keep = bc.WidthMax;
			try {
				p.Ui(() => { tb.Text = "300"; App.Call(tb, "OnKeyPress", new KeyPressEventArgs('\r')); });
				Assert.Equal(300, bc.WidthMax);
				p.Ui(() => { tb.Text = "1"; App.Call(tb, "OnKeyPress", new KeyPressEventArgs('\r')); });
				Assert.Equal(300, bc.WidthMax);
				Assert.StartsWith("パネル幅の最大値が範囲外です。", p.Tip);
			} finally { p.Ui(() => { tb.Text = keep.ToString(); App.Call(tb, "OnKeyPress", new KeyPressEventArgs('\r')); }); }
			Done();
		}

		// Keys run their commands (K: 表示したまま切替, O: 画像フォルダを開く, S+L: 色名で選択); an
		// unknown key is told in the tooltip once 無効なキーが押されたら表示する is on.
		[Fact]
		public void KeyCommands()
		{
			// A command key such as Right (アイコンを右へ移動) is taken as an input key, so focus does not
			// move with it.
			var right = new PreviewKeyDownEventArgs(Keys.Right);
			p.Ui(() => App.Call(Panel, "ControlPreviewKeyDown", Panel, right));
			Assert.True(right.IsInputKey);
			Key(Keys.K);
			Assert.False(DesktopPanel.bKeep);
			Assert.Equal("「表示したままにする」を解除しました。", p.Tip);
			Key(Keys.K);
			Assert.True(DesktopPanel.bKeep);
			var noKey = Get<ToolStripItem>("tsmiKeyCmdNoKey");
			Click(noKey);
			try {
				Assert.Equal(EShowNoKeyCmd.ToolTip, Save.KeyCommand.ShowNoKeyCmd);
				Key(Keys.Z);
				Assert.Equal("入力したキーは無効または未設定です。キー: Z", p.Tip);
			} finally { Click(noKey); }
			// O opens the folder of the last image (explorer.exe /select).
			var keep = Save.LastImage;
			Save.LastImage = new CImage { File = p.Image, Style = "10", Tile = "0" };
			try { Key(Keys.O); } finally { Save.LastImage = keep; }
			// S+L shows the colour-name dialog over the panel (closed here by the fixture); once it is
			// closed the panel answers again.
			try {
				Key(Keys.Shift | Keys.L);
				Assert.True(p.Ui(() => Panel.Enabled));
			} finally { p.Ui(() => { Program.nameDialog?.Dispose(); Program.nameDialog = null; }); }
			Assert.Equal(new[] { "ColorNameDialog" }, Done());
		}

		// その他 > 設定 reads every text box of its menu, the tooltip's path length among them.
		[Fact]
		public void OtherSettingsRead()
		{
			int keep = Program.oSave.TipPathLengthMax;
			var tb = Get<ToolStripTextBox>("tsTbTipPathLenMax");
			p.Ui(() => tb.Text = DesktopPanel.TsiNameS(tb) + "300");
			Click(Get<ToolStripItem>("tsmiDevSet"));
			Assert.Contains("値が範囲外です。値: 300\r\n範囲: 36 から 255", p.Tip);
			Assert.Equal(keep, Program.oSave.TipPathLengthMax);
			Done();
		}

		/// <summary>Waits until done holds on the panel's thread (at most 20 s).</summary>
		bool Until(Func<bool> done)
		{
			for (var end = DateTime.Now.AddSeconds(20); DateTime.Now < end; p.Wait(200)) if (p.Ui(done)) return true;
			return false;
		}

		// キー操作を編集 writes KeyCommand.txt and opens it in Notepad (the stand-in's leaves it
		// as it is); when the editor ends, the file is read back, the keys stay and the file goes.
		[Fact]
		public void KeyCommandEdit()
		{
			string file = Path.Combine(Program.MyDataDir, "KeyCommand.txt");
			var keys = Save.KeyCommand.Items.Select(i => i.Key).ToArray();
			var edit = Get<ToolStripItem>("tsmiKeyCmdEdit");
			try {
				Click(edit);
				Assert.True(Until(() => edit.Enabled && !File.Exists(file)));
				Assert.Equal(keys, Save.KeyCommand.Items.Select(i => i.Key));
			} finally { p.Ui(() => { FmKeyCode.This?.Dispose(); FmKeyCode.This = null; }); }
			Done();
		}

		// The button menu's アイコン配置を編集 writes DesktopIconLayout.txt and opens it in
		// Notepad; when the editor ends unchanged, the kept layout stays and the file goes.
		[Fact]
		public void IconLayoutEdit()
		{
			Key(Keys.Shift | Keys.Home);
			var kept = My.Dts[0].Icons;
			string file = Path.Combine(Program.MyDataDir, "DesktopIconLayout.txt");
			OpenMenu(Get<ContextMenuStrip>("cmsButton"), Buttons[0].Button);
			try { Click(Get<ToolStripItem>("tsmiIconEditLayout")); }
			finally { p.Ui(() => Get<ContextMenuStrip>("cmsButton").Close()); }
			Assert.True(Until(() => DesktopPanel.editIL.Process == null && !File.Exists(file)));
			Assert.Same(kept, My.Dts[0].Icons);
			Assert.Empty(Done());
		}

		// The key commands on by default (CKeyCommand.Default), and the menu item that cycles them:
		// default → all on → all off → default.
		[Fact]
		public void KeyCommandDefaults()
		{
			var all = Get<ToolStripItem>("tsmiKeyCmdAll");
			var items = Save.KeyCommand.Items;
			bool[] On() => items.Select(i => i.Enabled).ToArray();
			var def = On();
			Assert.False(def[(int)EKeyCmd.RemoveDt]);
			Assert.True(def[(int)EKeyCmd.RemoveDtAsk]);
			Assert.Equal("全設定/全非設定/●既定/混在 (&A)", p.Ui(() => all.Text));
			Click(all);
			Assert.All(On(), Assert.True);
			Click(all);
			Assert.All(On(), Assert.False);
			Key(Keys.K);
			Assert.True(DesktopPanel.bKeep);
			Click(all);
			Assert.Equal(def, On());
			Done();
		}

		// A wallpaper set outside the panel is recorded in the current desktop setting, once the
		// registry watcher tells the panel.
		[Fact]
		public void OutsideWallpaperRecorded()
		{
			var keep = My.Dts[0].View;
			try {
				Assert.True(p.Ui(() => Program.SetWallPaperImage(new CImage { File = p.Image, Style = "6", Tile = "0" })));
				p.Ui(() => App.Call(Panel, "OnRegChanged", new object[] { null }));
				p.Wait(Save.GetDesktopViewDelay + 1000);
				Assert.Equal(p.Image, (My.Dts[0].View as CImage)?.File);
				Assert.Equal(p.Image, Save.LastImage?.File);
			} finally {
				My.Dts[0].View = keep;
				MouseUp(Buttons[0].Button, MouseButtons.Left);
			}
			Done();
		}

		// Another program's -color reaches the panel through the registry watcher: the current
		// desktop setting keeps the colour, which GetSysColor reads here too.
		[Fact]
		public void OutsideColorRecorded()
		{
			var keep = My.Dts[0].View;
			try {
				Assert.Equal(0, new Run(Environment.GetEnvironmentVariable("HOME")).Exe(60000, "-color", "255,0,0").ExitCode);
				Assert.True(Until(() => (My.Dts[0].View as CColor)?.Argb == Color.Red.ToArgb()));
				Assert.Equal(Color.Red.ToArgb(), Program.DesktopColor.ToArgb());
			} finally {
				My.Dts[0].View = keep;
				MouseUp(Buttons[0].Button, MouseButtons.Left);
			}
			Done();
		}

		/// <summary>Position of the icon that the stand-in's desktop has selected (メモ.txt).</summary>
		(int X, int Y) Selected() => p.Ui(() => {
			var icon = DesktopPanel.DtIcon;
			icon.GetPosition(icon.SelectedItems().Single(), out int x, out int y);
			return (x, y);
		});

		bool Command(params string[] args)
		{
			var cmd = Program.ReadCommand(args, 0, false, out object para);
			Assert.NotEqual(ECmd.Error, cmd);
			return p.Ui(() => Program.DoCommand(cmd, para));
		}

		/// <summary>Command args with Explorer's snap to grid on, its box answered with キャンセル.</summary>
		void SnapCancel(params string[] args)
		{
			p.Answer = DialogResult.Cancel;
			p.Ui(() => DesktopPanel.DtIcon.ExtendedListViewStyle |= (int)NativeMethods.LVS_EX_SNAPTOGRID);
			try { Assert.True(Command(args)); }
			finally { p.Ui(() => DesktopPanel.DtIcon.ExtendedListViewStyle &= ~(int)NativeMethods.LVS_EX_SNAPTOGRID); p.Answer = DialogResult.OK; }
		}

		// -moveicon moves the selected icons by the icon image size, +moveicon by one pixel;
		// キャンセル in the snap to grid box moves nothing.
		[Fact]
		public void MoveIcon()
		{
			var a = Selected();
			int size = p.Ui(() => DesktopPanel.DtIcon.ImageSize(out _));
			Assert.True(Command("-moveicon", "down"));
			Assert.Equal((a.X, a.Y + size), Selected());
			Assert.True(Command("+mo", "up"));
			Assert.Equal((a.X, a.Y + size - 1), Selected());
			Assert.True(Command("-mo", "up"));
			var b = Selected();
			SnapCancel("-mo", "down");
			Assert.Equal(b, Selected());
			Done();
		}

		// -fiticon moves the selected icons onto the grid; a second time they are on it already;
		// Back (整列等を戻す) puts them where they were. キャンセル in the snap to grid box moves nothing.
		[Fact]
		public void FitIcon()
		{
			var a = Selected();
			p.Ui(() => { var i = DesktopPanel.DtIcon; i.SetPosition(i.SelectedItems().Single(), a.X + 17, a.Y + 13); });
			var off = Selected();
			try {
				Assert.Equal((a.X + 17, a.Y + 13), off);
				SnapCancel("-fi", "near");
				Assert.Equal(off, Selected());
				Assert.True(Command("-fiticon", "near"));
				var b = Selected();
				Assert.NotEqual(off, b);
				Assert.True(Command("-fi", "near"));
				Assert.Equal(b, Selected());
				Assert.Equal("既に格子に合っています。", p.Tip);
				Key(Keys.Back);
				Assert.Equal(off, Selected());
			} finally { p.Ui(() => { var i = DesktopPanel.DtIcon; i.SetPosition(i.SelectedItems().Single(), a.X, a.Y); }); }
			Done();
		}

		// The button menu's 斜めに整列 lines up icons that all stand in one row: each a row lower,
		// inside the working area.
		[Fact]
		public void LineupDiagonalFromOneRow()
		{
			var icon = DesktopPanel.DtIcon;
			var row = new[] { 0, 1, 4 };
			p.Ui(() => {
				icon.SetPosition(1, 156, 2);
				icon.Select(3, false);
				foreach (int i in row) icon.Select(i, true);
			});
			OpenMenu(Get<ContextMenuStrip>("cmsButton"), Buttons[0].Button);
			try {
				Click(Get<ToolStripItem>("tsmiIconNaname"));
				var wa = p.Ui(() => Screen.FromControl(Panel).WorkingArea);
				var at = row.Select(i => p.Ui(() => icon.GetNameAndPosition(i))).ToList();
				Assert.Equal(3, at.Select(a => a.Y).Distinct().Count());
				Assert.All(at, a => Assert.True(wa.Contains(a.X, a.Y), a.Name + " " + a.X + "," + a.Y));
			} finally {
				p.Ui(() => { Get<ContextMenuStrip>("cmsButton").Close(); icon.Select(-1, false); icon.Select(3, true); });
			}
			Done();
		}

		// A size of the icon size menu that is one of Explorer's own, with the size item of
		// アイコン表示操作 on: the icons hidden while Explorer's sizes are measured are shown again.
		[Fact]
		public void IconSizeShowsIcons()
		{
			var icon = DesktopPanel.DtIcon;
			var keep = Save.DtIcon.ShowProcess;
			Save.DtIcon.ShowProcess |= DesktopPanel.EIconShPrc.Resize;
			p.Ui(() => icon.ResetIconShell());
			OpenMenu(Get<ContextMenuStrip>("cmsButton"), Buttons[0].Button);
			try {
				Click(Get<ToolStripItem>("tsmiIconSize5"));
				Assert.Equal(96, p.Ui(() => icon.ImageSize()));
				Assert.True(p.Ui(() => icon.Visible));
			} finally {
				Click(Get<ToolStripItem>("tsmiIconSize3"));
				Save.DtIcon.ShowProcess = keep;
				p.Ui(() => { Get<ContextMenuStrip>("cmsButton").Close(); icon.Show(); });
			}
			Done();
		}

		[Fact]
		public void IconArgumentErrors()
		{
			Assert.Equal(ECmd.Error, Program.ReadCommand(new[] { "-mo" }, 0, false, out _));
			Assert.Equal("-mo に続いて移動方向の指定が必要です。", Program.ErMsg);
			Assert.Equal(ECmd.Error, Program.ReadCommand(new[] { "-fi", "middle" }, 0, false, out _));
			Assert.Equal("-fi に続く合わせる格子の位置が不正です。値: middle", Program.ErMsg);
		}

		// With a panel, 単色・画像切替 goes from the plain colour to the last image and back.
		[Fact]
		public void SwitchColorImage()
		{
			var keep = Save.LastImage;
			Save.LastImage = new CImage { File = p.Image, Style = "10", Tile = "0" };
			try {
				Assert.IsType<CColor>(View);
				Assert.True(p.Ui(() => Program.DoCommand(ECmd.SwColorImage)));
				// The style is read from the key it was written to.
				Assert.Equal((p.Image, "10"), ((View as CImage)?.File, (View as CImage)?.Style));
				Assert.True(p.Ui(() => Program.DoCommand(ECmd.SwColorImage)));
				Assert.IsType<CColor>(View);
				Assert.Equal("", App.Reg(@"Control Panel\Desktop", "WallPaper"));
			} finally { Save.LastImage = keep; }
			Done();
		}

		// -icon with a panel hides and shows the desktop icons.
		[Fact]
		public void IconCommand()
		{
			try {
				Assert.True(Command("-icon", "hide"));
				Assert.False(p.Ui(() => DesktopPanel.DtIcon.Visible));
				Assert.True(Command("-icon", "toggle"));
				Assert.True(p.Ui(() => DesktopPanel.DtIcon.Visible));
			} finally { p.Ui(() => DesktopPanel.DtIcon.Show()); }
			Done();
		}

		// The panel writes its settings file in the format the Main file has (binary or XML),
		// and drops the other.
		[Fact]
		public void SettingsFileFormats()
		{
			string dir = Program.MyDataDir;
			bool keep = Program.SerializeBinary;
			try {
				foreach (bool binary in new[] { false, true }) {
					Program.SerializeBinary = binary;
					p.Ui(() => Panel.SaveDataAndStgs());
					Assert.Equal(binary, File.Exists(Path.Combine(dir, "Panel")));
					Assert.Equal(!binary, File.Exists(Path.Combine(dir, "Panel.xml")));
					var o = (DesktopPanel.CSave)CDataAndSettings.Load(dir, "Panel", typeof(DesktopPanel.CSave), out bool bin, out string error);
					Assert.Null(error);
					Assert.Equal(binary, bin);
					Assert.Equal("8.11.0.0", o.Version);
					Assert.True(o.DtStgsMode);
					Assert.Equal(p.Ui(() => Panel.Left), o.LocationX);
					Assert.Equal(My.Dts.Length, o.MyDesktop.Items[o.MyDesktop.Bank].Dts.Length);
				}
			} finally { Program.SerializeBinary = keep; }
			Done();
		}
	}

	/// <summary>The panel started as a program.</summary>
	public class PanelProcessTests
	{
		// -panel toggle opens the panel, which reads the Panel file at its start (here XML: its
		// caption is the desktop setting's name, its background transparent), closes on Escape, and
		// writes the file at exit (binary: the format of the Main file, which a fresh start lacks).
		[Fact]
		public void PanelJob()
		{
			var r = new Run();
			string name = "pdt" + Guid.NewGuid().ToString("N").Substring(0, 8);
			var dt = new DesktopPanel.CDesktop { Name = name };
			var o = new DesktopPanel.CSave {
				Version = "8.11.0.0", DtStgsMode = true, Taskbar = ETaskbar.Name, Transparent = true,
				MyDesktop = new DesktopPanel.CMyDesktop { Items = new[] { new DesktopPanel.CMyDesktopItem { Dts = new[] { dt } } } },
			};
			CDataAndSettings.Save(r.DataDir, "Panel", o, false, false, out string error);
			Assert.Null(error);
			using (var proc = r.Start("-panel", "toggle")) {
				proc.StandardError.ReadToEndAsync(); proc.StandardOutput.ReadToEndAsync();
				try {
					string win = null;
					for (var end = DateTime.Now.AddSeconds(40); win == null && DateTime.Now < end && !proc.HasExited; Thread.Sleep(300))
						win = XDoTool("search --onlyvisible --name ^" + name + "$").Split('\n').FirstOrDefault(l => l != "");
					Assert.NotNull(win);
					// The transparent background follows the desktop after tmTransparent (2 s).
					Thread.Sleep(3000);
					XDoTool("key --window " + win + " Escape");
					Assert.True(proc.WaitForExit(30000));
				} finally { if (!proc.HasExited) proc.Kill(); }
				Assert.Equal(0, proc.ExitCode);
			}
			Assert.False(File.Exists(Path.Combine(r.DataDir, "Panel.xml")));
			o = (DesktopPanel.CSave)CDataAndSettings.Load(r.DataDir, "Panel", typeof(DesktopPanel.CSave), out bool binary, out error);
			Assert.Null(error);
			Assert.True(binary);
			Assert.True(o.Transparent);
			Assert.Equal(name, o.MyDesktop.Items[0].Dts[0].Name);
			Assert.NotNull(o.Date);
		}

		// When Explorer ends, Windows (the stand-in) starts it again, and the panel restarts the
		// program with its arguments once the new desktop is there: the program ends with 0 and a new
		// one opens the panel.
		[Fact]
		public void ExplorerRestart()
		{
			var r = new Run();
			string name = "pdt" + Guid.NewGuid().ToString("N").Substring(0, 8);
			var o = new DesktopPanel.CSave {
				Version = "8.11.0.0", DtStgsMode = true, Taskbar = ETaskbar.Name,
				MyDesktop = new DesktopPanel.CMyDesktop { Items = new[] { new DesktopPanel.CMyDesktopItem { Dts = new[] { new DesktopPanel.CDesktop { Name = name } } } } },
			};
			CDataAndSettings.Save(r.DataDir, "Panel", o, false, false, out string error);
			Assert.Null(error);
			var err = new List<string>();
			var ended = new ManualResetEventSlim();
			using (var proc = r.Start("-panel", "toggle")) {
				proc.ErrorDataReceived += (s, e) => { if (e.Data == null) ended.Set(); else lock (err) err.Add(e.Data); };
				proc.BeginErrorReadLine(); proc.StandardOutput.ReadToEndAsync();
				try {
					Assert.NotNull(Window(name));
					int explorer = Pids("status", t => t.Contains("Name:\texplorer\n") && t.Contains("PPid:\t" + proc.Id + "\n")).Single();
					using (var x = Process.GetProcessById(explorer)) x.Kill();
					Assert.True(proc.WaitForExit(30000));
					Assert.Equal(0, proc.ExitCode);
					// The new program's panel closes on Escape; its stand-in's programs end with it.
					string win = Window(name);
					Assert.NotNull(win);
					XDoTool("key --window " + win + " Escape");
					Assert.True(ended.Wait(30000));
				} finally {
					if (!proc.HasExited) proc.Kill();
					// A program of this HOME left running (the restarted one) is ended.
					foreach (int id in Pids("environ", t => t.Contains("HOME=" + r.Home + "\0")))
						try { using (var x = Process.GetProcessById(id)) x.Kill(); } catch { }
				}
			}
			lock (err) {
				Assert.Contains(err, l => l.StartsWith("win32 stand-in: explorer (pid ") && l.EndsWith(") has ended, its windows are gone"));
				Assert.Contains(err, l => l.StartsWith("win32 stand-in: explorer started again"));
			}
		}

		/// <summary>The visible window named name, waited for up to 40 s.</summary>
		static string Window(string name)
		{
			string win = null;
			for (var end = DateTime.Now.AddSeconds(40); win == null && DateTime.Now < end; Thread.Sleep(300))
				win = XDoTool("search --onlyvisible --name ^" + name + "$").Split('\n').FirstOrDefault(l => l != "");
			return win;
		}

		/// <summary>The running processes whose /proc/ID/file pick accepts.</summary>
		static int[] Pids(string file, Func<string, bool> pick) =>
			Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(d => d.All(char.IsDigit)).Where(d => {
				try { return pick(File.ReadAllText("/proc/" + d + "/" + file)); } catch { return false; }
			}).Select(int.Parse).ToArray();

		static string XDoTool(string args)
		{
			var psi = new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			using (var x = Process.Start(psi)) {
				string s = x.StandardOutput.ReadToEnd();
				x.WaitForExit();
				return s;
			}
		}

		// -moveicon and -fiticon without a panel: an error (the message box is off with -error).
		[Theory]
		[InlineData("-moveicon", "up")]
		[InlineData("-fiticon", "near")]
		public void IconCommandsNeedPanel(string cmd, string arg)
		{
			var r = new Run().Exe(60000, "-error", cmd, arg);
			Assert.Equal(1, r.ExitCode);
			Assert.DoesNotContain("LVM_SETITEMPOSITION", r.Err);
		}
	}
}
