/*
 * Builds one reusable "about" window and records how much CPU time the process uses in each fixed
 * interval while it runs. Prepare must come first: it stores the owner and OS text that MakeFixed
 * reads, and it starts the CCpuTime sampling timer. MakeFixed creates the form, stores it in About
 * and wires every control to the static state, so Show and ShowDialog need it to have run.
 * SetSettings may be called before or after MakeFixed. Interval keeps both the auto-refresh period
 * and its on/off state in one signed value, and ApplyInterval copies it into the controls under
 * the ignore flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// バージョン情報ウインドウ。製品情報、OS、設定ファイルと、常駐中の CPU 時間を表示する。
	/// </summary>
	internal static class AboutC {
		/// <summary>設定ファイル。Read が偽は読めずに初期化した。</summary>
		internal class CStgsFile {
			internal string Name;
			internal bool Read;
		}

		/// <summary>
		/// CPU 時間の計測。Prepare() の区間ごとに、その間に使った CPU 時間 (常駐のオーバーヘッド) を記録する。
		/// </summary>
		internal static class CCpuTime {
			/// <summary>区間ごとの CPU 時間を表示しない。</summary>
			internal static bool ShowExceptOverHead;
			/// <summary>表示する区間ごとの CPU 時間の数 (新しい順)。</summary>
			internal static int NumShowOverHeads = 8;
			/// <summary>
			/// Upper limit on stored interval samples; it is also the maximum of the "count to
			/// show" box in the window.
			/// </summary>
			internal const int cnMax = 100;
			/// <summary>
			/// Sampling interval in seconds as passed to Start; Text lists per-interval values only
			/// while it is above zero.
			/// </summary>
			internal static double Seconds;
			/// <summary>
			/// Per-interval CPU times, newest at index 0.
			/// </summary>
			private static readonly List<TimeSpan> lsOverHeads = new List<TimeSpan>();
			private static readonly Process process = Process.GetCurrentProcess();
			private static readonly DateTime dtStart = process.StartTime;	// CPU 時間と同じくプロセスの開始から
			/// <summary>
			/// Process CPU total at the start of the current interval; Sample subtracts it from the
			/// new total.
			/// </summary>
			private static TimeSpan cpuPrev;
			private static Timer tmSample;
			/// <summary>
			/// Both flags are read on each timer tick in Sample, and SuspendResume can write them
			/// from a thread other than the UI thread.
			/// </summary>
			private static volatile bool suspended, restart;

			/// <summary>
			/// Refresh is needed because Process caches its values; without it TotalProcessorTime
			/// would keep returning the first value read.
			/// </summary>
			internal static TimeSpan Cpu { get { process.Refresh(); return process.TotalProcessorTime; } }

			/// <summary>
			/// The timer is created on the first call and reused after that; a later call only
			/// changes its interval, e.g. seconds 2.5 gives 2500 ms.
			/// </summary>
			internal static void Start(double seconds) {
				Seconds = seconds;
				if (tmSample == null) {
					tmSample = new Timer();
					tmSample.Tick += (s, e) => Sample();
				}
				tmSample.Interval = (int)(seconds * 1000);
				// Sets the baseline so the first sample counts only CPU time used after Start.
				cpuPrev = Cpu;
				tmSample.Start();
			}

			/// <summary>休止中は記録しない。再開後は次の記録を区間の始まりにする (電源通知は別スレッドからも来る)。</summary>
			internal static void SuspendResume(bool suspend) {
				// restart is set before suspended is cleared, so any tick that sees the resume
				// also sees restart and rebases cpuPrev instead of recording a span that includes
				// the suspension.
				if (!suspend) restart = true;
				suspended = suspend;
			}

			/// <summary>
			/// Each tick records the CPU time used since the previous tick, e.g. previous total
			/// 1.200 s and current 1.250 s store 50 ms; while suspended nothing is recorded, and
			/// the first tick after a resume only resets the baseline.
			/// </summary>
			private static void Sample() {
				if (suspended) return;
				TimeSpan cpu = Cpu;
				if (restart) { restart = false; cpuPrev = cpu; return; }
				lsOverHeads.Insert(0, cpu - cpuPrev);
				// With cnMax 100, the 101st entry pushes the count to 101 and index 100, the
				// oldest, is dropped, so at most 100 remain.
				if (lsOverHeads.Count > cnMax) lsOverHeads.RemoveAt(cnMax);
				cpuPrev = cpu;
			}

			internal static void Release() {
				// Setting the field to null lets a later Start create a fresh timer.
				if (tmSample != null) { tmSample.Dispose(); tmSample = null; }
			}

			/// <summary>表示する文字列。</summary>
			internal static string Text() {
				TimeSpan cpu = Cpu;
				TimeSpan run = DateTime.Now - dtStart;
				// The percentage is CPU time divided by elapsed time, with elapsed clamped to at
				// least 1 ms to avoid dividing by zero; e.g. 3,000 ms of CPU in 600,000 ms shows
				// 0.50%.
				string s = $"起動後 {Span(run)}、CPU 時間 {Span(cpu)} ({cpu.TotalMilliseconds / Math.Max(1d, run.TotalMilliseconds):P2})";
				if (!ShowExceptOverHead && Seconds > 0) {
					// Takes the newest NumShowOverHeads samples and formats them with thousands
					// separators and no decimals, e.g. 1234.6 ms becomes "1,235".
					var ls = lsOverHeads.Take(NumShowOverHeads).Select(t => t.TotalMilliseconds.ToString("#,0")).ToArray();
					s += $"\r\n{Seconds:0.#} 秒ごとの CPU 時間 (ms, 新しい順): " + (ls.Length == 0 ? "(なし)" : string.Join(", ", ls));
				}
				return s;
			}

			private static string Span(TimeSpan t) {
				// TotalHours is used so spans longer than a day keep counting hours, e.g. 26 h 3
				// min 5.123 s gives "26:03:05.123".
				return $"{(int)t.TotalHours}:{t.Minutes:00}:{t.Seconds:00}.{t.Milliseconds:000}";
			}
		}

		/// <summary>
		/// When true, the info text also shows the executable path.
		/// </summary>
		internal static bool DevEnv;
		/// <summary>コントロールにツールチップを設定する。</summary>
		internal static Action<object, string> SetToolTip;
		/// <summary>
		/// Opened by OpenLatestUrl and used as the tooltip of the "latest information" link.
		/// </summary>
		internal static string LatestInfoUrl;
		/// <summary>
		/// Called by the help button and by F1 in the window.
		/// </summary>
		internal static Action OnHelp;
		/// <summary>
		/// Applied to the window each time it is shown, and drawn in the header each time it
		/// becomes visible.
		/// </summary>
		internal static Icon Icon;
		/// <summary>MakeFixed() までは null。</summary>
		internal static Form About;
		/// <summary>
		/// False before MakeFixed, after ReleaseResource and once the form is disposed.
		/// </summary>
		internal static bool Visible => About != null && !About.IsDisposed && About.Visible;

		/// <summary>
		/// The sign is the on/off state and the absolute value is the period: the default -60000
		/// means auto-refresh is off with 60 s kept for when it is turned on.
		/// </summary>
		private static int Interval_ = -60000;
		/// <summary>表示の自動更新間隔 (ms)。0 以下は更新しない (絶対値は間隔として残す)。</summary>
		internal static int Interval {
			get => Interval_;
			// ApplyInterval copies the new value into the checkbox and number box and starts or
			// stops the refresh timer.
			set { Interval_ = value; ApplyInterval(); }
		}

		private static Form owner;
		private static string osVersion;
		private static string dataDir;
		private static CStgsFile[] stgsFiles;
		private static bool stgsNotSave;
		private static Label laInfo, laStgs, laCpu;
		private static LinkLabel llDataDir, llLatest;
		private static CheckBox cxAuto, cxExcept;
		private static NumericUpDown nudSec, nudNum;
		private static Timer tmRefresh;
		/// <summary>
		/// True while ApplyInterval writes to the controls, so their change handlers do not write
		/// back into Interval or the CPU display settings.
		/// </summary>
		private static bool ignore;

		/// <summary>起動時の準備。seconds は CPU 時間を記録する区間。osVersion は "ビルド.UBR" または null。</summary>
		internal static void Prepare(Form owner, double seconds, string osVersion) {
			// MakeFixed reads both of these, so Prepare has to run before it.
			AboutC.owner = owner;
			AboutC.osVersion = osVersion;
			CCpuTime.Start(seconds);
		}

		/// <summary>設定フォルダーと設定ファイルの一覧。notSave が真なら保存しない旨を添える。</summary>
		internal static void SetSettings(string dataDir, CStgsFile[] files, bool notSave) {
			AboutC.dataDir = dataDir;
			stgsFiles = files;
			stgsNotSave = notSave;
			// The labels exist only after MakeFixed, so before that the values are just stored and
			// MakeFixed shows them.
			if (About != null) SetStgsText();
		}

		/// <summary>ウインドウを作る。more は版の後に並べる (構成名、ビルド日時など)。</summary>
		internal static void MakeFixed(string title, string description, params object[] more) {
			var asm = Assembly.GetExecutingAssembly();
			var copy = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyCopyrightAttribute));
			// DateTime items are formatted as yyyy/MM/dd HH:mm, other items use ToString, and null
			// items become empty strings.
			string sMore = string.Join(" ", more.Select(o => o is DateTime d ? d.ToString("yyyy/MM/dd HH:mm") : o?.ToString()));
			// The window appears in the taskbar only when Prepare was given no owner.
			var f = new Form() {
				Text = "バージョン情報 - " + Application.ProductName,
				FormBorderStyle = FormBorderStyle.FixedDialog,
				MaximizeBox = false, MinimizeBox = false, ShowInTaskbar = owner == null,
				StartPosition = FormStartPosition.CenterScreen,
				AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink,
				KeyPreview = true,
			};
			var fl = new FlowLayoutPanel() {
				FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Padding = new Padding(10), WrapContents = false,
			};
			// A height of 0 leaves the height unlimited, so labels wrap at 460 pixels and grow
			// downward.
			var maxW = new Size(460, 0);
			var pb = new PictureBox() { Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.Zoom };
			var laTitle = new Label() { AutoSize = true, MaximumSize = maxW, Font = new Font(f.Font.FontFamily, f.Font.Size * 1.3f, FontStyle.Bold),
				Text = $"{Application.ProductName} {title}" };
			var hd = new FlowLayoutPanel() { AutoSize = true, WrapContents = false, Margin = new Padding(0) };
			hd.Controls.AddRange(new Control[] { pb, laTitle });
			laTitle.Anchor = AnchorStyles.Left;
			string os = Environment.OSVersion.VersionString + (osVersion == null ? null : $" ({osVersion})");
			laInfo = new Label() { AutoSize = true, MaximumSize = maxW, Text =
				$"{description}\r\n\r\nVersion {Application.ProductVersion} {sMore}" +
				(copy == null ? null : "\r\n" + copy.Copyright) +
				$"\r\nOS: {os}{(Environment.Is64BitOperatingSystem ? " 64 bit" : null)}\r\n.NET CLR {Environment.Version}" +
				(DevEnv ? "\r\n" + Application.ExecutablePath : null) };
			llLatest = new LinkLabel() { AutoSize = true, Text = "最新情報" };
			llLatest.LinkClicked += (s, e) => OpenLatestUrl();
			laStgs = new Label() { AutoSize = true, MaximumSize = maxW, Margin = new Padding(3, 10, 3, 0) };
			llDataDir = new LinkLabel() { AutoSize = true, MaximumSize = maxW };
			llDataDir.LinkClicked += (s, e) => {
				// Shell execution opens the folder in the file manager; the returned process
				// object is disposed at once, and any failure is shown as a message box.
				try { Process.Start(new ProcessStartInfo(dataDir) { UseShellExecute = true })?.Dispose(); }
				catch (Exception exc) { MsgBoxA.MBox(exc.Message); }
			};
			laCpu = new Label() { AutoSize = true, MaximumSize = maxW, Margin = new Padding(3, 10, 3, 3) };

			cxAuto = new CheckBox() { AutoSize = true, Text = "自動更新 (秒)" };
			// The auto-refresh period is limited to 1 to 3600 seconds.
			nudSec = new NumericUpDown() { Minimum = 1, Maximum = 3600, Width = 60 };
			cxExcept = new CheckBox() { AutoSize = true, Text = "区間ごとを表示しない" };
			var laNum = new Label() { AutoSize = true, Text = "表示数", Anchor = AnchorStyles.Left };
			nudNum = new NumericUpDown() { Minimum = 1, Maximum = CCpuTime.cnMax, Width = 50 };
			// The checkbox sets only the sign: with 30 in the box, checking gives 30000 and
			// unchecking gives -30000.
			cxAuto.CheckedChanged += (s, e) => { if (!ignore) Interval = (cxAuto.Checked ? 1 : -1) * (int)nudSec.Value * 1000; };
			// The current sign is kept, and 0 counts as off: with Interval_ at -60000, entering 10
			// gives -10000.
			nudSec.ValueChanged += (s, e) => { if (!ignore) Interval = Math.Sign(Interval_ == 0 ? -1 : Interval_) * (int)nudSec.Value * 1000; };
			// Both display options change CCpuTime directly and redraw the CPU label at once.
			cxExcept.CheckedChanged += (s, e) => { if (!ignore) { CCpuTime.ShowExceptOverHead = cxExcept.Checked; RefreshCpu(); } };
			nudNum.ValueChanged += (s, e) => { if (!ignore) { CCpuTime.NumShowOverHeads = (int)nudNum.Value; RefreshCpu(); } };
			var opt = new FlowLayoutPanel() { AutoSize = true, WrapContents = false, Margin = new Padding(0) };
			opt.Controls.AddRange(new Control[] { cxAuto, nudSec, cxExcept, laNum, nudNum });

			var btHelp = new Button() { Text = "ヘルプ", AutoSize = true };
			btHelp.Click += (s, e) => OnHelp?.Invoke();
			var btRefresh = new Button() { Text = "更新", AutoSize = true };
			btRefresh.Click += (s, e) => RefreshCpu();
			var btOk = new Button() { Text = "OK", AutoSize = true, DialogResult = DialogResult.OK };
			// In a modeless window this Close is turned into Hide by the FormClosing handler
			// below.
			btOk.Click += (s, e) => f.Close();
			var bts = new FlowLayoutPanel() { AutoSize = true, WrapContents = false, Anchor = AnchorStyles.Right, Margin = new Padding(0, 10, 0, 0) };
			bts.Controls.AddRange(new Control[] { btHelp, btRefresh, btOk });

			fl.Controls.AddRange(new Control[] { hd, laInfo, llLatest, laStgs, llDataDir, laCpu, opt, bts });
			f.Controls.Add(fl);
			// Enter and Esc both press OK, so either one closes or hides the window.
			f.AcceptButton = btOk;
			f.CancelButton = btOk;
			// Marking the event handled stops F1 from being passed on after OnHelp runs.
			f.HelpRequested += (s, e) => { e.Handled = true; OnHelp?.Invoke(); };
			f.FormClosing += (s, e) => {
				// 使い回すので、モードレスでは閉じずに隠す。
				if (!f.Modal && e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; f.Hide(); }
			};
			// Each time the window is shown the icon and the CPU text are reloaded; ApplyInterval
			// runs on both show and hide so the refresh timer runs only while the window is
			// visible.
			f.VisibleChanged += (s, e) => { if (f.Visible) { pb.Image = Icon?.ToBitmap(); RefreshCpu(); } ApplyInterval(); };
			if (SetToolTip != null) {
				SetToolTip(llLatest, LatestInfoUrl);
				SetToolTip(llDataDir, "設定フォルダーを開きます。");
				SetToolTip(cxExcept, "起動後の合計だけを表示します。");
				SetToolTip(laCpu, $"区間は {CCpuTime.Seconds:0.#} 秒で、その間にこのアプリが使った CPU 時間です。");
			}
			// The timer is created before About is set, and ApplyInterval returns while About is
			// null, so the timer exists whenever ApplyInterval uses it.
			tmRefresh = new Timer();
			tmRefresh.Tick += (s, e) => RefreshCpu();
			About = f;
			SetStgsText();
		}

		private static void SetStgsText() {
			// For files A (read) and B (not read) with notSave set, this gives "設定ファイル: A, B (初期化)
			// (保存しない)".
			laStgs.Text = "設定ファイル: " + (stgsFiles == null ? null :
				string.Join(", ", stgsFiles.Select(sf => sf.Name + (sf.Read ? null : " (初期化)")))) +
				(stgsNotSave ? " (保存しない)" : null);
			llDataDir.Text = dataDir;
		}

		private static void ApplyInterval() {
			if (About == null) return;
			ignore = true;
			cxAuto.Checked = Interval_ > 0;
			// The period is shown in whole seconds and clamped to the box's range: -60000 gives
			// 60, and 500 gives 0, which becomes 1.
			nudSec.Value = Math.Min(nudSec.Maximum, Math.Max(nudSec.Minimum, Math.Abs(Interval_) / 1000));
			cxExcept.Checked = CCpuTime.ShowExceptOverHead;
			nudNum.Value = Math.Min(nudNum.Maximum, Math.Max(nudNum.Minimum, CCpuTime.NumShowOverHeads));
			ignore = false;
			// The timer is stopped on every call and restarted only when auto-refresh is on and
			// the window is visible.
			tmRefresh.Stop();
			if (Interval_ > 0 && About.Visible) {
				tmRefresh.Interval = Interval_;
				tmRefresh.Start();
			}
		}

		private static void RefreshCpu() {
			// laCpu is null until MakeFixed, so calls made before that do nothing.
			if (laCpu != null) laCpu.Text = CCpuTime.Text();
		}

		internal static void Show(IWin32Window owner, object arg) {
			// A window that is already visible is only brought to the front.
			if (About.Visible) { About.Activate(); return; }
			About.Icon = Icon;
			// With no owner given, the owner from Prepare is used.
			About.Show(owner ?? AboutC.owner);
		}

		internal static DialogResult ShowDialog(IWin32Window owner) {
			About.Icon = Icon;
			// A modal close is not cancelled by FormClosing, and ShowDialog hides the form without
			// disposing it, so it can be shown again.
			return About.ShowDialog(owner ?? AboutC.owner);
		}

		/// <summary>最新情報のページを既定のブラウザーで開く。</summary>
		internal static void OpenLatestUrl() {
			try { Process.Start(new ProcessStartInfo(LatestInfoUrl) { UseShellExecute = true })?.Dispose(); }
			catch (Exception exc) { MsgBoxA.MBox(exc.Message); }
		}

		/// <summary>休止で CPU 時間の区間記録を止め、再開後は新たな区間から記録する。</summary>
		internal static void SuspendResume(bool suspend) {
			CCpuTime.SuspendResume(suspend);
		}

		internal static void ReleaseResource() {
			CCpuTime.Release();
			if (tmRefresh != null) { tmRefresh.Dispose(); tmRefresh = null; }
			// About is cleared before Dispose so the rest of the class treats the window as gone
			// while it is being disposed.
			if (About != null) { var f = About; About = null; f.Dispose(); }
		}
	}
}
