using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Library;
using Xunit;

namespace PlainDesktop.Tests
{
	/// <summary>
	/// Starts PlainDesktop.exe as the README does (stubs/win32/run, Mono with the Windows stand-in),
	/// with its own HOME, so settings files and Mono's registry stay in that folder.
	/// </summary>
	sealed class Run
	{
		static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
		/// <summary>stubs/win32, as the test project's build found it.</summary>
		internal static readonly string Stubs = typeof(Run).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
			.First(a => a.Key == "Stubs").Value;
		internal readonly string Home = Path.Combine(Path.GetTempPath(), "pdt-" + Guid.NewGuid().ToString("N"));
		internal string DataDir => Path.Combine(Home, ".config", "PlainDesktop");
		internal int ExitCode;
		internal string Err, Out;

		/// <summary>home: a HOME to share (Mono's registry) instead of a new one.</summary>
		internal Run(string home = null) { if (home != null) Home = home; }

		/// <summary>Runs the program to its end (killed after timeoutMs) and keeps its output.</summary>
		internal Run Exe(int timeoutMs, params string[] args)
		{
			using (var p = Start(args)) {
				var err = p.StandardError.ReadToEndAsync();
				var o = p.StandardOutput.ReadToEndAsync();
				if (!p.WaitForExit(timeoutMs)) { p.Kill(); p.WaitForExit(); ExitCode = -1; }
				else ExitCode = p.ExitCode;
				Err = err.Result; Out = o.Result;
			}
			return this;
		}

		internal Process Start(params string[] args)
		{
			Directory.CreateDirectory(Home);
			var psi = new ProcessStartInfo(Path.Combine(Stubs, "run")) {
				UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
			psi.ArgumentList_Add(Path.Combine(Bin, "PlainDesktop.exe"));
			foreach (var a in args) psi.ArgumentList_Add(a);
			psi.EnvironmentVariables["HOME"] = Home;
			psi.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
			return Process.Start(psi);
		}
	}

	/// <summary>
	/// The program's start-up in the test process, as Main makes it (its data folder under the HOME of
	/// the runsettings), and helpers for its modal windows and private members.
	/// </summary>
	static class App
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

		internal static void Init()
		{
			if (Program.MyDataDir == null) Call(typeof(Program), "GetMyPathName");
			if (Program.oSave == null) Program.InitDataAndSettings();
			if (Program.cmdBusy == null) Program.cmdBusy = new bool[Enum.GetValues(typeof(ECmd)).Length];
			Program.ErMsg = null;
		}

		/// <summary>
		/// Disposes the program's reused windows (dialogs, tooltip, About) and forgets them. Mono ties
		/// a window to the thread that made it (showing it from another thread hangs), and each test
		/// may run on another thread: a test that made them drops them at its end.
		/// </summary>
		internal static void DropForms()
		{
			foreach (var name in new[] { "colorDialog", "nameDialog", "imageDialog", "TipA_" }) {
				var f = typeof(Program).GetField(name, Any);
				if (f.GetValue(null) is IDisposable d && !(d is Control c && c.InvokeRequired)) d.Dispose();
				f.SetValue(null, null);
			}
			ColorNameDialog.This = null;
			if (AboutC.About != null && !AboutC.About.InvokeRequired) AboutC.About.Dispose();
			AboutC.About = null;
		}

		internal static T F<T>(object o, string name) =>
			(T)(o as Type ?? o.GetType()).GetField(name, Any).GetValue(o is Type ? null : o);

		internal static object Call(object o, string name, params object[] args) =>
			(o as Type ?? o.GetType()).GetMethod(name, Any).Invoke(o is Type ? null : o, args);

		/// <summary>
		/// Runs show, which opens a modal window and runs its message loop; act gets the first shown
		/// form that which picks, from a timer of that loop, and should close it. A window still open
		/// after 20 s is closed and fails the test.
		/// </summary>
		internal static T Modal<T>(Func<T> show, Func<Form, bool> which, Action<Form> act)
		{
			Exception ex = null;
			bool done = false;
			var end = DateTime.Now.AddSeconds(20);
			var t = new System.Windows.Forms.Timer { Interval = 100 };
			t.Tick += (s, e) => {
				var f = Application.OpenForms.Cast<Form>().LastOrDefault(o => o.Visible && which(o));
				if (f != null && !done) {
					done = true;
					try { act(f); } catch (Exception x) { ex = x; f.Close(); }
				} else if (DateTime.Now > end) {
					t.Stop();
					ex = new TimeoutException("no window to answer, or it stayed open");
					foreach (var o in Application.OpenForms.Cast<Form>().Where(o => o.Modal).ToList()) o.Close();
				}
			};
			t.Start();
			T ret;
			try { ret = show(); } finally { t.Dispose(); }
			if (ex != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
			Assert.True(done, "the window was not shown");
			return ret;
		}

		/// <summary>Clicks the button of the form whose text is text.</summary>
		internal static void Click(Control c, string text) =>
			All(c).OfType<Button>().First(b => b.Text == text).PerformClick();

		internal static IEnumerable<Control> All(Control c) =>
			c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

		/// <summary>A value of HKCU (Mono keeps it under HOME).</summary>
		internal static string Reg(string key, string name)
		{
			using (var k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key)) return k?.GetValue(name)?.ToString();
		}
	}

	static class PsiExt
	{
		/// <summary>net48 has no ArgumentList: quotes each argument into Arguments.</summary>
		internal static void ArgumentList_Add(this ProcessStartInfo psi, string a) =>
			psi.Arguments += (psi.Arguments.Length > 0 ? " " : "") + "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
	}
}
