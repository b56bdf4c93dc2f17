/*
 * Checks how command-line arguments are read and how the jobs they name are run.
 * CommandLineProcessTests starts the program as its own process through Run().Exe and judges the
 * exit code, the API trace lines in r.Err and the files the run leaves under its home and data
 * folder. CommandLineTests parses in-process through Program.ReadCommand, which returns an ECmd
 * and a parameter object or ECmd.Error with the message in Program.ErMsg. It runs jobs with
 * Program.DoCommand and answers their modal dialogs through App.Modal. Tests that change Program's
 * static state (showError, oSave, myPath, RestartArgs, DataAndStgsSaved, the desktop colour) put
 * it back in finally blocks, because the next test in the process sees the same statics.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Library;
using PlainDesktop;
using VirtualDesktop;
using Xunit;

namespace PlainDesktop.Tests
{
	/// <summary>Command-line jobs run as a program: the stand-in's lines and the exit code.</summary>
	public class CommandLineProcessTests
	{
		/// <summary>
		/// -color with an RGB value: the wallpaper is cleared and the desktop system colour set, so
		/// the plain colour shows, and the value is stored for the next sign-in.
		/// </summary>
		[Fact]
		public void ColorJob()
		{
			var r = new Run().Exe(60000, "-color", "255,0,0");
			Assert.Equal(0, r.ExitCode);
			// Clearing the wallpaper appears as a SPI_SETDESKWALLPAPER call with no file.
			Assert.Contains("SystemParametersInfo SPI_SETDESKWALLPAPER (none)", r.Err);
			Assert.Contains("SetSysColors COLOR_DESKTOP 255,0,0", r.Err);
			// Kept for the next sign-in, in the key the stand-in made for the fresh HOME.
			Assert.Contains(">255 0 0<", File.ReadAllText(Path.Combine(r.Home, ".mono/registry/CurrentUser/control panel/colors/values.xml")));
		}

		/// <summary>
		/// A '+' command word with no value takes method 0 and the toggle switch, as the first
		/// PlainArguments row shows.
		/// </summary>
		[Fact]
		public void PlainJob()
		{
			// method 0 (the shell's "show desktop") with '+': the icons follow the windows.
			var r = new Run().Exe(60000, "+plain");
			Assert.Equal(0, r.ExitCode);
			Assert.Contains("shell:::{3080F90D-D7AD-11D9-BD98-0000947B0257}: 3 windows minimized", r.Err);
			// The icons follow only because of the '+'; PlainSendInputJob, with '-', checks that
			// FolderView is left alone.
			Assert.Contains("ShowWindow 0x10090 SW_HIDE \"FolderView\"", r.Err);
		}

		[Fact]
		public void PlainSendInputJob()
		{
			// Method 2 presses Win+D by SendInput; with '-' the icons are not touched.
			var r = new Run().Exe(60000, "-plain", "2");
			Assert.Equal(0, r.ExitCode);
			Assert.Contains("Win+D: 3 windows minimized", r.Err);
			Assert.DoesNotContain("FolderView", r.Err);
		}

		[Fact]
		public void IconJob()
		{
			var r = new Run().Exe(60000, "-icon", "hide");
			Assert.Equal(0, r.ExitCode);
			Assert.Contains("ShowWindow 0x10090 SW_HIDE \"FolderView\"", r.Err);
		}

		[Fact]
		public void TaskViewJob()
		{
			var r = new Run().Exe(60000, "-taskview");
			Assert.Equal(0, r.ExitCode);
			// The task view is opened through its shell: folder name, and the trace line names
			// that target.
			Assert.Contains("shell:::{3080F90E-D7AD-11D9-BD98-0000947B0257}: task view shown", r.Err);
		}

		[Fact]
		public void InitializeSettingJob()
		{
			// -InitializeSetting writes both settings files and ends with exit code 0.
			var r = new Run().Exe(60000, "-InitializeSetting");
			Assert.Equal(0, r.ExitCode);
			// Main and Panel hold nothing, so the next start builds the defaults.
			foreach (var name in new[] { "Main", "Panel" }) {
				Assert.True(File.Exists(Path.Combine(r.DataDir, name)), name);
				// Load is given the settings type that matches each file; a null result with a
				// null error means the file holds no settings.
				Assert.Null(CDataAndSettings.Load(r.DataDir, name, name == "Main" ? typeof(Program.CSave) : typeof(DesktopPanel.CSave),
					out bool binary, out string error));
				Assert.Null(error);
			}
		}

		[Fact]
		public void ExitJob()
		{
			// Without a stay, -exit is handed to a panel made for it, which is not shown; the run ends.
			var r = new Run().Exe(60000, "-exit");
			// Only the Main file is written: the panel made for -exit is never shown, so it has no
			// state to save in a Panel file.
			Assert.Equal(0, r.ExitCode);
			Assert.True(File.Exists(Path.Combine(r.DataDir, "Main")));
			Assert.False(File.Exists(Path.Combine(r.DataDir, "Panel")));
		}

		[Fact]
		public void ArgumentErrorExitCode()
		{
			// -error hides the final message box; the exit code tells the error.
			var r = new Run().Exe(60000, "-error", "-bogus");
			// An unknown argument ends the parse with ECmd.Error, and the run exits with 2 because
			// -error keeps the message box from showing.
			Assert.Equal(2, r.ExitCode);
			// No colour is set, since the job never runs once parsing fails.
			Assert.DoesNotContain("SetSysColors", r.Err);
		}
	}

	/// <summary>
	/// xUnit runs tests of one collection one after another, which these tests need because they
	/// change the same static state of Program.
	/// </summary>
	[Collection("Program")]
	public class CommandLineTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so App.Init runs before every test and Dispose
		/// drops the forms it left open.
		/// </summary>
		public CommandLineTests() { App.Init(); }

		public void Dispose() => App.DropForms();

		/// <summary>
		/// Parses from index 0 with the hotkey flag off; PlainHotkeyRefusesSendInput passes true to
		/// read as a hotkey would.
		/// </summary>
		static ECmd Read(out object para, params string[] args) => Program.ReadCommand(args, 0, false, out para);

		[Fact]
		public void ColorArgument()
		{
			Assert.Equal(ECmd.SimpleColor, Read(out object para, "-color", "255,0,0"));
			Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), ((Color)para).ToArgb());
			// A value that does not parse gives ECmd.Error, and ErMsg repeats the value as it was
			// typed.
			Assert.Equal(ECmd.Error, Read(out _, "-color", "12,zz"));
			Assert.Equal("色の指定が不正です。値: 12,zz", Program.ErMsg);
		}

		[Fact]
		public void ColorForms()
		{
			// Argb uses the short word -co, so it also checks that an abbreviated command word is
			// accepted.
			int Argb(params string[] value)
			{
				Assert.Equal(ECmd.SimpleColor, Read(out object para, new[] { "-co" }.Concat(value).ToArray()));
				return ((Color)para).ToArgb();
			}
			Program.CColorAdjust Adjust(string value)
			{
				Assert.Equal(ECmd.SimpleColor, Read(out object para, "-color", value));
				return (Program.CColorAdjust)para;
			}
			// No value: the current desktop colour when the command runs.
			Assert.Equal(ECmd.SimpleColor, Read(out object none, "-color"));
			Assert.Null(none);
			// A single letter picks an entry of paletteW10: here c gives entry 2, and the
			// full-width Ｘ gives entry 23.
			Assert.Equal(Program.paletteW10[2], Argb("c"));
			Assert.Equal(Program.paletteW10[23], Argb("Ｘ"));
			// An adjustment word with no amount gives a step of 20; '-' before the word makes the
			// amount negative (-sat,5 gives -5), and a fractional amount such as 2.5 is kept.
			Assert.Equal(20f, Adjust("+hue").Hue);
			Assert.Equal(-5f, Adjust("-sat,5").Saturation);
			Assert.Equal(2.5f, Adjust("+luminance,2.5").Luminance);
			// Hex with 0x, space-separated parts, full-width digits and comma, and .NET colour
			// names all read as the same kind of RGB value.
			Assert.Equal(Color.FromArgb(0, 255, 128).ToArgb(), Argb("0x00FF80"));
			Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), Argb("10 20 30"));
			Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), Argb("１０，２０，３０"));
			Assert.Equal(Color.DarkOrange.ToArgb(), Argb("DarkOrange"));
			// Each bad form fails with the same message ending in that value: a non-number amount,
			// an extra field, a bad RGB part, an unknown name and bad hex digits.
			foreach (var bad in new[] { "+lum,x", "+hue,1,2", "10,20,x", "y", "0xZZ" }) {
				Assert.Equal(ECmd.Error, Read(out _, "-color", bad));
				Assert.Equal("色の指定が不正です。値: " + bad, Program.ErMsg);
			}
		}

		[Fact]
		public void NormalizeString()
		{
			// Full-width letters become ASCII and lower case, so －ＰＬ reads as -pl.
			Assert.Equal("-pl", Program.NormalizeString("－ＰＬ"));
			Assert.Equal("0123456789", Program.NormalizeString("零一二三四五六七八九"));
			// Kanji numerals become digits, 、 becomes a comma, and full-width spaces at both ends
			// are trimmed.
			Assert.Equal("3,1.5/a", Program.NormalizeString("　三、１．５／Ａ\u3000"));
			// The full-width plus becomes '+', and each dash-like character becomes '-'.
			Assert.Equal("+-----", Program.NormalizeString("＋－ー―‐-"));
			Assert.Equal(";:!#$%&=~|*@()<>", Program.NormalizeString("；：！＃＄％＆＝～｜＊＠（）＜＞"));
			// A null string passes through as null, with no exception.
			Assert.Null(Program.NormalizeString(null));
			// Every command word goes through it.
			Assert.Equal(ECmd.PlainDt, Read(out _, "＋ＰＬ"));
		}

		/// <summary>
		/// Columns are the expected error, method, switch, interval, timeout and arguments. -1
		/// means the time or timeout was not given; rows that expect an error carry zeros that are
		/// never compared.
		/// </summary>
		[Theory]
		[InlineData(null, 0, (int)EMinimizeAll.Toggle, -1, -1, "+plain")]
		[InlineData(null, 1, (int)EMinimizeAll.Minimize, 10, 500, "-plain", "1,min,10,500")]
		[InlineData(null, 1, (int)EMinimizeAll.UnMinimize, -1, -1, "-pl", "1,unminimize")]
		[InlineData(null, 2, (int)EMinimizeAll.Toggle, -1, -1, "-plain", "2,")]
		[InlineData("method の指定が不正です。値: 3", 0, (int)EMinimizeAll.Toggle, 0, 0, "-plain", "3")]
		[InlineData("switch の指定が不正です。値: x", 0, (int)EMinimizeAll.Toggle, 0, 0, "-plain", "1,x")]
		[InlineData("method または switch の指定が不正です。toggle 以外を指定できるのは method 1 だけです。値: 0,min", 0, (int)EMinimizeAll.Toggle, 0, 0, "-plain", "0,min")]
		[InlineData("time の指定が不正です。値: -5", 0, (int)EMinimizeAll.Toggle, 0, 0, "-plain", "0,tog,-5")]
		[InlineData("timeout の指定が不正です。値: x", 0, (int)EMinimizeAll.Toggle, 0, 0, "-plain", "0,,10,x")]
		public void PlainArguments(string error, int method, int minAll, int time, int timeout, params string[] args)
		{
			// The Icon flag comes only from the '+' of the command word, whatever the value says.
			Assert.Equal(error == null ? ECmd.PlainDt : ECmd.Error, Read(out object para, args));
			if (error != null) { Assert.Equal(error, Program.ErMsg); return; }
			var p = (CPlainDtParameter)para;
			Assert.Equal((method, (EMinimizeAll)minAll, time, timeout, args[0][0] == '+'), (p.MethodIndex, p.MinAll, p.Interval, p.Timeout, p.Icon));
		}

		[Fact]
		public void PlainHotkeyRefusesSendInput()
		{
			// In a hotkey, method 2 (SendInput) is refused, though the same words are valid on the
			// command line.
			Assert.Equal(ECmd.Error, Program.ReadCommand(new[] { "-plain", "2" }, 0, true, out _));
			Assert.Equal("ホットキーでは method 2 SendInput は指定できません。値: 2", Program.ErMsg);
		}

		[Fact]
		public void IconArguments()
		{
			// A bare +icon sets SimpleColor from the '+' and toggles the icons.
			Assert.Equal(ECmd.Icon, Read(out object para, "+icon"));
			Assert.Equal((true, DesktopIcon.EIcon.Toggle), (((CIconParameter)para).SimpleColor, ((CIconParameter)para).Icon));
			// The value takes a single full-width letter, here Ｈ for hide.
			Assert.Equal(ECmd.Icon, Read(out para, "-ic", "Ｈ"));
			Assert.Equal((false, DesktopIcon.EIcon.Hide), (((CIconParameter)para).SimpleColor, ((CIconParameter)para).Icon));
			Assert.Equal(ECmd.Error, Read(out _, "-icon", "x"));
			Assert.Equal("アイコン指定が不正です。値: x", Program.ErMsg);
		}

		[Fact]
		public void InputDialogArguments()
		{
			// With no value, and with "co", -input opens the colour input dialog; "name" opens the
			// colour-name list and "ｉ" the image dialog.
			Assert.Equal(ECmd.InputColor, Read(out _, "-input"));
			Assert.Equal(ECmd.InputColor, Read(out _, "-in", "co"));
			Assert.Equal(ECmd.SelectColor, Read(out _, "-input", "name"));
			Assert.Equal(ECmd.SelectImage, Read(out _, "-input", "ｉ"));
			Assert.Equal(ECmd.Error, Read(out _, "-input", "xyz"));
			Assert.Equal("色入力ダイアログ指定が不正です。値: xyz", Program.ErMsg);
		}

		/// <summary>The virtual-desktop jobs need Windows 10's shell; under Mono the OS version is the Linux kernel's.</summary>
		[Theory]
		[InlineData("-createdesktop")]
		[InlineData("+cr", "shell")]
		[InlineData("-removedesktop", "current")]
		[InlineData("+re", "2")]
		[InlineData("-pinapplication", "mouse")]
		[InlineData("-ww", "active,pin")]
		public void VirtualDesktopNeedsWindows10(params string[] args)
		{
			// Under Mono OsVersion is below 100, so every virtual-desktop command fails whatever
			// its value is.
			Assert.True(Program.OsVersion < 100);
			Assert.Equal(ECmd.Error, Read(out _, args));
			// The message names the command word as typed, short form included.
			Assert.Equal(args[0] + " は Windows 10 以降以外では使用できません。", Program.ErMsg);
		}

		[Theory]
		[InlineData(null, (int)ESwitchDt.Left, 0, false, false, "-sw", "left")]
		[InlineData(null, (int)ESwitchDt.Right, 0, true, true, "+switchdesktop", "ri", "shell")]
		[InlineData(null, (int)ESwitchDt.Number, 3, false, false, "-swdt", "３")]
		[InlineData(null, (int)ESwitchDt.Last, 0, false, true, "-de", "last", "s")]
		[InlineData("-sw でどこに切り替えるかの指定が不正です。値: null", (int)ESwitchDt.Number, 0, false, false, "-sw")]
		[InlineData("-switch でどこに切り替えるかの指定が不正です。値: 0", (int)ESwitchDt.Number, 0, false, false, "-switch", "0")]
		[InlineData("+sw で切り替え先が Left, Right 以外です。値: 2", (int)ESwitchDt.Number, 0, false, false, "+sw", "2")]
		public void SwitchArguments(string error, int to, int number, bool loop, bool shell, params string[] args)
		{
			// '+' sets Loop and a following "shell" or "s" sets KeyInput. With '+' only Left and
			// Right are allowed, so "+sw 2" fails.
			var cmd = Read(out object para, args);
			if (error != null) { Assert.Equal((ECmd.Error, error), (cmd, Program.ErMsg)); return; }
			// A word ending in "de" (here -de) gives SwitchDepend; every other form gives
			// SwitchDt.
			Assert.Equal(args[0].EndsWith("de") ? ECmd.SwitchDepend : ECmd.SwitchDt, cmd);
			var p = (CSwitchDtParameter)para;
			// The full-width ３ is read as desktop number 3.
			Assert.Equal(((ESwitchDt)to, number, loop, shell), (p.SwitchDt, p.Number, p.Loop, p.KeyInput));
			// Below Windows 10 the switch itself does nothing and succeeds.
			Assert.True(Program.DoCommand(cmd, para));
		}

		[Theory]
		[InlineData(null, true, null, "mouse")]
		[InlineData(null, false, true, "ａｃ,pin")]
		[InlineData(null, true, false, "m,u")]
		[InlineData("-pinw で対象をマウス位置のウインドウにするのか、アクティブ・ウインドウにするのかの指定がありません。", false, null)]
		[InlineData("-pinw 対象をマウス位置のウインドウにするのか、アクティブ・ウインドウにするのかの指定が不正です。値: x", false, null, "x")]
		[InlineData("-pinw 設定するのか解除するのか切り替えるのかの指定が不正です。値: q", false, null, "m,q")]
		public void PinArguments(string error, bool mouse, bool? pin, params string[] value)
		{
			// The parser behind the Windows 10 check of -pinwindow and -pinapplication.
			var args = new[] { "-pinw" }.Concat(value).ToArray();
			// ReadArgPin is private static and returns bool. Reflection writes its out parameter
			// back into call[2], and that is where the CPinParameter is read from.
			object[] call = { args, 0, null };
			Assert.Equal(error == null, (bool)typeof(Program).GetMethod("ReadArgPin", System.Reflection.BindingFlags.NonPublic |
				System.Reflection.BindingFlags.Static).Invoke(null, call));
			if (error != null) { Assert.Equal(error, Program.ErMsg); return; }
			// "mouse" or "m" targets the window under the mouse and "ac" the active one; with no
			// second part Pin is null, "pin" gives true and "u" gives false.
			Assert.Equal((mouse, pin), (((CPinParameter)call[2]).Mouse, ((CPinParameter)call[2]).Pin));
		}

		[Fact]
		public void TaskViewArgument()
		{
			Assert.Equal(ECmd.TaskView, Read(out _, "-ta"));
			// The task view needs OsVersion 61 or above, which holds under Mono.
			Assert.True(Program.OsVersion >= 61);
		}

		[Fact]
		public void OptionSwitches()
		{
			// Tooltip.Enabled is saved first because the switches below overwrite it in the shared
			// settings.
			var tip = Program.oSave.Tooltip.Enabled;
			try {
				// Each switch acts and the parse goes on to the command after it.
				Assert.Equal(ECmd.KeyCode, Read(out _, "-error", "-tooltip", "-adjust", "-develop", "-keycode"));
				Assert.Equal((false, false, true, true), (Program.showError, Program.oSave.Tooltip.Enabled, Program.oSave.Adjust, Program.develop));
				// With no command after the switches the result is ECmd.None.
				Assert.Equal(ECmd.None, Read(out _, "+error", "+tooltip", "+adjust", "+develop"));
				Assert.Equal((true, true, false, false), (Program.showError, Program.oSave.Tooltip.Enabled, Program.oSave.Adjust, Program.develop));
				Assert.False(Program.DataAndStgsSaved);
				// -no marks the data and settings as saved before -exit is read.
				Assert.Equal(ECmd.Exit, Read(out _, "-no", "-exit"));
				Assert.True(Program.DataAndStgsSaved);
			} finally {
				// Every switch is put back so that later tests parse with the defaults.
				Program.DataAndStgsSaved = false; Program.showError = true; Program.develop = false;
				Program.oSave.Tooltip.Enabled = tip; Program.oSave.Adjust = false;
			}
			// The first command ends the parse; an unknown word before it is an error.
			Assert.Equal(ECmd.SimpleColor, Read(out _, "-color", "red", "-bogus"));
			Assert.Equal(ECmd.Error, Read(out _, "-error", "-bogus", "-color"));
			Assert.Equal("引数が未定義、または指定が不正です。値: -bogus", Program.ErMsg);
			// -error above turned showError off, and the error return skipped the finally that
			// restores it.
			Program.showError = true;
		}

		/// <summary>
		/// "1,0" and a value with spaces and a plus sign are accepted; a missing value, 0 and a
		/// fraction are refused. -ver after the value gives AboutThis.
		/// </summary>
		[Theory]
		[InlineData(null, "-delay", "1,0", "-ver")]
		[InlineData(null, "-delay", " +5 ", "-ver")]
		[InlineData("引数 -delay に値[ミリ秒]が指定されていません。", "-delay")]
		[InlineData("引数 -delay の値[ミリ秒]が不正です。値: 0", "-delay", "0", "-ver")]
		[InlineData("引数 -delay の値[ミリ秒]が不正です。値: 1.5", "-delay", "1.5", "-ver")]
		public void DelayValues(string error, params string[] args)
		{
			Assert.Equal(error == null ? ECmd.AboutThis : ECmd.Error, Read(out _, args));
			if (error != null) Assert.Equal(error, Program.ErMsg);
		}

		[Fact]
		public void HelpValues()
		{
			Assert.Equal(ECmd.Help, Read(out object para, "/?"));
			Assert.Null(para);
			// A full-width number becomes the int 12, a word is trimmed and kept as a string, and
			// "0" stays the string "0", not a number.
			Assert.Equal(ECmd.Help, Read(out para, "-help", "１２"));
			Assert.Equal(12, para);
			Assert.Equal(ECmd.Help, Read(out para, "-he", " Stay "));
			Assert.Equal("Stay", para);
			Assert.Equal(ECmd.Help, Read(out para, "-help", "0"));
			Assert.Equal("0", para);
		}

		[Fact]
		public void ExitArguments()
		{
			try {
				Assert.Equal(ECmd.Exit, Read(out object para, "-exit"));
				// The '-' or '+' of -exit sets both the bool parameter and Stay.ShowNotifyIcon;
				// the finally puts the icon flag back.
				Assert.Equal((false, false), ((bool)para, Stay.ShowNotifyIcon));
				Assert.Equal(ECmd.Exit, Read(out para, "+ex"));
				Assert.Equal((true, true), ((bool)para, Stay.ShowNotifyIcon));
			} finally { Stay.ShowNotifyIcon = true; }
		}

		/// <summary>
		/// What Main does after the run when a restart was asked for (Stay and panel menus): the exe
		/// is started again, here with -InitializeSetting, which writes its settings files to the
		/// data folder of the environment it inherits.
		/// </summary>
		[Theory]
		[InlineData("None")]
		[InlineData("DtUser")]
		public void RestartJob(string opt)
		{
			// A fresh folder set as XDG_CONFIG_HOME becomes the base of the new process's data
			// folder, so its files land in config/PlainDesktop.
			var config = Path.Combine(Path.GetTempPath(), "pdt-" + Guid.NewGuid().ToString("N"));
			var path = Program.myPath;
			var xdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			try {
				Program.myPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlainDesktop.exe");
				Program.RestartArgs = "-InitializeSetting";
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
				// StartNew is private; it is called with the restart option and no extra
				// arguments, so only RestartArgs reaches the new process.
				App.Call(typeof(Program), "StartNew", Enum.Parse(typeof(ERestartOpt), opt), new string[0]);
				var panel = Path.Combine(config, "PlainDesktop", "Panel");
				// The new process runs on its own; the Panel file is polled every 200 ms for up to
				// 40 s, then Main is checked.
				for (var end = DateTime.Now.AddSeconds(40); !File.Exists(panel) && DateTime.Now < end; ) System.Threading.Thread.Sleep(200);
				Assert.True(File.Exists(panel));
				Assert.True(File.Exists(Path.Combine(config, "PlainDesktop", "Main")));
			} finally {
				// The environment and statics are restored before the folder is deleted.
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", xdg);
				Program.myPath = path; Program.RestartArgs = null;
				if (Directory.Exists(config)) Directory.Delete(config, true);
			}
		}

		/// <summary>Sets the stand-in's desktop colour, as another program would.</summary>
		static void DesktopColour(Color c) =>
			Assert.True(NativeMethods.SetSysColors(1, new[] { 1 }, new[] { ColorTranslator.ToWin32(c) }));

		[Fact]
		public void InputColorJob()
		{
			var before = Program.DesktopColor;
			try {
				// The dialog opens on the desktop colour; OK sets it, to the registry as well.
				DesktopColour(Color.FromArgb(1, 2, 3));
				// App.Modal runs the command and answers the first modal form that is not a
				// message box, here the colour dialog, which opens on 1,2,3.
				Assert.True(App.Modal(() => Program.DoCommand(ECmd.InputColor), f => f.Modal && !(f is MsgBoxA),
					f => App.Click(f, "OK")));
				Assert.Equal("1 2 3", App.Reg(@"Control Panel\Colors", "Background"));
				// Cancel changes nothing.
				DesktopColour(Color.FromArgb(4, 5, 6));
				Assert.True(App.Modal(() => Program.DoCommand(ECmd.InputColor), f => f.Modal && !(f is MsgBoxA),
					f => App.Click(f, "Cancel")));
				// Cancel leaves the stored Background at 1 2 3, though the desktop colour is now
				// 4,5,6.
				Assert.Equal("1 2 3", App.Reg(@"Control Panel\Colors", "Background"));
			} finally { Program.SetSimpleColor(before, true, true); }
		}

		[Fact]
		public void SelectColorJob()
		{
			var before = Program.DesktopColor;
			try {
				// OK starts disabled and can be clicked only after a colour-name row is selected.
				Assert.True(App.Modal(() => Program.DoCommand(ECmd.SelectColor), f => f is ColorNameDialog, f => {
					var lv = App.F<ListView>(f, "lvColor");
					Assert.False(App.F<Button>(f, "btOk").Enabled);
					lv.Items.Cast<ListViewItem>().First(i => i.Text == "Crimson").Selected = true;
					App.F<Button>(f, "btOk").PerformClick();
				}));
				Assert.Equal(Color.Crimson.ToArgb(), Program.DesktopColor.ToArgb());
				// Crimson is stored as its RGB parts, 220 20 60.
				Assert.Equal("220 20 60", App.Reg(@"Control Panel\Colors", "Background"));
			} finally { Program.SetSimpleColor(before, true, true); }
		}

		[Fact]
		public void SelectImageJob()
		{
			var file = Path.Combine(Path.GetTempPath(), "pdt-" + Guid.NewGuid().ToString("N") + ".bmp");
			using (var bmp = new Bitmap(8, 8)) bmp.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
			// Style and tile go to the key of this OS version (under Mono the Linux kernel's, a 6.x).
			var key = Program.OsVersion >= 100 || Program.OsVersion <= 60 ? @"Control Panel\Desktop" : @"Software\Microsoft\Internet Explorer\Desktop\General";
			var style = (App.Reg(key, "WallpaperStyle"), App.Reg(key, "TileWallpaper"));
			var before = Program.DesktopColor;
			try {
				Assert.True(App.Modal(() => Program.DoCommand(ECmd.SelectImage), f => f is ImageDialog, f => {
					// A margin entered in the menu lays the thumbnails out again: one without an image
					// stays hidden, so it can't be clicked.
					var tb = App.F<ToolStripTextBox>(f, "tsTbButtonMargin");
					// Each margin is submitted by a '\r' key press, as Enter does in the menu box.
					foreach (var m in new[] { "x 2", "x 1" }) { tb.Text = m; App.Call(tb, "OnKeyPress", new KeyPressEventArgs('\r')); }
					Assert.All(App.F<System.Collections.Generic.List<ButtonA>>(f, "btViews"), b => Assert.True(b.Tag != null || !b.Visible));
					App.F<ComboBox>(f, "cbPath").Text = file;
					// Tile gives WallpaperStyle "0" and TileWallpaper "1"; the file itself always
					// goes to Control Panel\Desktop.
					App.F<RadioButton>(f, "rbTile").Checked = true;
					App.F<Button>(f, "btOK").PerformClick();
				}));
				Assert.Equal(file, App.Reg(@"Control Panel\Desktop", "WallPaper"));
				Assert.Equal(("0", "1"), (App.Reg(key, "WallpaperStyle"), App.Reg(key, "TileWallpaper")));
				Assert.NotNull(Program.GetDtViewImage(file));
			} finally {
				Program.SetSimpleColor(before, true, true);
				using (var k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key, true)) {
					k.SetValue("WallpaperStyle", style.Item1); k.SetValue("TileWallpaper", style.Item2);
				}
				// The view record kept for the temporary image is removed, so the shared settings
				// don't refer to a deleted file.
				Program.oSave.DtViewImage.RemoveAll(v => v.File == file);
				File.Delete(file);
			}
		}

		[Theory]
		[InlineData("", "パス（画像ファイル）が指定されていません。")]
		[InlineData("/tmp/x.txt", "指定可能な画像ファイルではありません。")]
		[InlineData("/tmp/pdt-missing.png", "/tmp/pdt-missing.png")]
		public void ImagePathRules(string path, string error)
		{
			// The dialog is made only if it does not exist yet; CheckPath, a private method,
			// returns the message for an empty path, a non-image extension, or a missing file,
			// whose message includes its path.
			Program.NewImageDialogIf();
			Assert.Contains(error, (string)App.Call(Program.imageDialog, "CheckPath", path));
		}

		[Fact]
		public void HelpJob()
		{
			var path = Program.myPath;
			var dir = Path.Combine(Path.GetTempPath(), "pdt-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try {
				// The help PDF is looked for next to myPath with the exe's name, so an empty
				// temporary folder has none.
				Program.myPath = Path.Combine(dir, "PlainDesktop.exe");
				Assert.False(Program.DoCommand(ECmd.Help, 3));
				Assert.Equal("ヘルプ・ファイルが見つかりません。\r\n" + Path.Combine(dir, "PlainDesktop.pdf"), Program.ErMsg);
				// The .pdf's program opens the page.
				File.WriteAllText(Path.Combine(dir, "PlainDesktop.pdf"), "%PDF-1.4");
				// ErMsg is cleared so the null check below is not met by the earlier message.
				Program.ErMsg = null;
				Assert.True(Program.DoCommand(ECmd.Help, 3));
				Assert.Null(Program.ErMsg);
			} finally {
				Program.myPath = path;
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void VersionJob()
		{
			string text = null;
			// The About form is found by identity, and the text of all its controls is joined to
			// check the version, the settings file name and the data folder.
			Assert.True(App.Modal(() => Program.DoCommand(ECmd.AboutThis), f => f == AboutC.About, f => {
				text = string.Join("\n", App.All(f).Select(c => c.Text));
				App.Click(f, "OK");
			}));
			Assert.Contains("Version 8.11.0.0", text);
			Assert.Contains("設定ファイル: Main", text);
			Assert.Contains(Program.MyDataDir, text);
		}
	}
}
