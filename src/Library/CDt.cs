/*
 * Finds and caches the desktop icon windows: EnumWindows looks for a top-level Progman or WorkerW
 * window with a SHELLDLL_DefView child owned by explorer, and the FolderView SysListView32 list is
 * then taken from that child. Each getter runs the lookup only while its cached field is zero or
 * null, and the thread ID, process ID and Process object come from the Desktop handle. Reset
 * clears the cache so the next read searches again.
 */
using System;
using System.Diagnostics;
using System.Text;
using static Library.NativeMethods;
namespace Library {
	static class CDt {
		internal static bool Devenv=false;
		/**<summary>デスクトップ・アイコンのハンドル。</summary>*/
		internal static IntPtr Desktop { get { if (Desktop_ == IntPtr.Zero) GetDesktopWindows(); return Desktop_; } }
		internal static IntPtr Desktop_ = IntPtr.Zero;
		/**<summary>Desktop 親。</summary>*/
		internal static IntPtr SHELLDLL_DefView { get { if (SHELLDLL_DefView_ == IntPtr.Zero && Desktop_ == IntPtr.Zero) GetDesktopWindows(); return SHELLDLL_DefView_; } }
		internal static IntPtr SHELLDLL_DefView_ = IntPtr.Zero;
		const int sbSize = 32;//SHELLDLL_DefView は 'WorkerW', 'Progman'(31文字)。
		static StringBuilder sb = new StringBuilder(sbSize+1);
		internal static IntPtr SysListView32 { get {
			if (SysListView32_ == IntPtr.Zero) {
				if (Desktop_ == IntPtr.Zero) GetDesktopWindows();
				if (SHELLDLL_DefView_ != IntPtr.Zero) SysListView32_ = FindWindowEx(SHELLDLL_DefView_, IntPtr.Zero, "SysListView32", "FolderView");
			}
			return SysListView32_;
		} }
		internal static IntPtr SysListView32_ = IntPtr.Zero;
		internal static uint ProcId { get { if (ProcId_ == 0) GetWindowThreadProcessId(); return ProcId_; } }
		/**<summary>デスクトップ・アイコンのプロセスID。</summary>*/
		internal static uint ProcId_ = 0;
		internal static uint ThreadId { get { if (ThreadId_ == 0) GetWindowThreadProcessId(); return ThreadId_; } }
		internal static uint ThreadId_ = 0;
		internal static Process Proc { get {
			if (Proc_ == null) Proc_ = Process.GetProcessById((int)ProcId);
			return Proc_;
		} set {
			Proc_ = value;
		} }
		internal static Process Proc_ = null;
		internal static void Reset() {
			Desktop_ = IntPtr.Zero;
			SHELLDLL_DefView_ = IntPtr.Zero;
			ThreadId_ = 0;
			ProcId_ = 0;
			if (Proc_ != null) {
				try { Proc.Dispose(); } catch { }
				Proc_ = null;
			}
		}
		internal static void GetDesktopWindows() {
			Reset();
			/*WorkerWをウィンドウハンドルから探す。*/
			EnumWindows(new EnumWinCallback(EnumWindowsCB), 0);
		}
		static bool EnumWindowsCB(IntPtr hWnd, int lParam) {
			// A zero return means GetClassName failed, so that window is skipped and enumeration
			// continues.
			if (GetClassName(hWnd, sb, sbSize) == 0) return true;
			string s = sb.ToString();
			if (s=="Progman" || s=="WorkerW") {
				SHELLDLL_DefView_ = FindWindowEx(hWnd, IntPtr.Zero, "SHELLDLL_DefView", "");
				if (SHELLDLL_DefView_ == IntPtr.Zero || !IsValidProcess(hWnd)) return true;
				Desktop_ = hWnd;
				// Returning false stops EnumWindows at the first match.
				return false;
			}
			return true;
		}
		static bool IsValidProcess(IntPtr hWnd) {
			uint i;
			NativeMethods.GetWindowThreadProcessId(hWnd, out i);
			// GetDesktopWindows calls Reset first, so during its enumeration ProcId_ is 0 and the
			// explorer name check below decides.
			if (ProcId_ != 0) return i == ProcId;
			/*デスクトップ・アイコンのプロセスIDが不明なのでexplorer.exeを認める。*/
			string sName = null;
			try {
				using (Process p = Process.GetProcessById((int)i)) sName = p.ProcessName;
			}catch {
				return false;
			}
			return String.Compare(sName, "explorer", true) == 0;
		}
		static void GetWindowThreadProcessId() {
			// Reading Desktop runs the window search if no handle is cached yet.
			if (Desktop == IntPtr.Zero) Throw("Desktop not found.");
			ThreadId_ = NativeMethods.GetWindowThreadProcessId(Desktop_, out ProcId_);
			if (ThreadId_ == 0 || ProcId_ == 0) Throw("GetWindowThreadProcessId(): thid " + ThreadId_ + ", pid " + ProcId_);//Win10x64  内部API: thid 1147692, pid 2512
		}
		static void Throw(String msg) {
			// With Devenv set the error is only shown, not thrown, so the IDs stay 0 and the
			// getters search again on the next read.
			if (Devenv) MessageBox(IntPtr.Zero, msg, null, 0);
			else throw new Exception("CDt " + msg);
		}
	}
}
