/*
 * Installs a low-level mouse hook and hands each event, copied into an MSLLHOOKSTRUCT, to the
 * caller's proc before passing it on along the hook chain. Every proc call is timed with Stopwatch
 * against the user's LowLevelHooksTimeout. That limit is 300 ms when the registry value is missing
 * or not positive. When proc ran that long, timeout is called afterwards so the caller can install
 * a new hook. The hook is set in the constructor and removed by Dispose.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Library {
	/// <summary>
	/// 低レベル・マウス・フック（WH_MOUSE_LL）。マウス操作毎に proc を呼ぶ。Dispose で解除する。
	/// </summary>
	internal class MouseHook : IDisposable {
		/// <summary>マウス・メッセージ。</summary>
		internal enum WM {
			WM_MOUSEMOVE = 0x0200,
			WM_LBUTTONDOWN = 0x0201,
			WM_LBUTTONUP = 0x0202,
			WM_RBUTTONDOWN = 0x0204,
			WM_RBUTTONUP = 0x0205,
			WM_MBUTTONDOWN = 0x0207,
			WM_MBUTTONUP = 0x0208,
			WM_XBUTTONDOWN = 0x020B,
			WM_XBUTTONUP = 0x020C,
		}
		[StructLayout(LayoutKind.Sequential)]
		internal struct POINTxy {
			internal int x;
			internal int y;
		}
		[StructLayout(LayoutKind.Sequential)]
		internal struct MSLLHOOKSTRUCT {
			internal POINTxy pt;
			internal uint mouseData;
			internal uint flags;
			internal uint time;
			internal IntPtr dwExtraInfo;
		}
		/// <summary>
		/// msData is a managed copy made with PtrToStructure; changes proc makes to it are not
		/// written back to lParam.
		/// </summary>
		internal delegate void MouseProcHandler(WM wm, ref MSLLHOOKSTRUCT msData);

		const int WH_MOUSE_LL = 14;
		delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);
		/// <summary>フック中に GC されないよう保持する。</summary>
		readonly HookProc hookProc;
		readonly MouseProcHandler proc;
		readonly Action timeout;
		/// <summary>
		/// LowLevelHooksTimeout（ミリ秒）。proc がこれ以上かかると、Windows 7 以降はフックが黙って外されるので timeout を呼ぶ。
		/// </summary>
		readonly long timeoutTicks;
		IntPtr hHook;

		/// <param name="proc">マウス操作毎に呼ぶ。</param>
		/// <param name="timeout">proc が時間切れでフックが外された恐れがある時に呼ぶ（再フック用）。</param>
		internal MouseHook(MouseProcHandler proc, Action timeout) {
			this.proc = proc;
			this.timeout = timeout;
			int ms = 300;
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop")) {
				object v = key?.GetValue("LowLevelHooksTimeout");
				if (v is int i && i > 0) ms = i;
			}
			// Converts milliseconds to Stopwatch ticks; for example, 300 ms at a frequency of
			// 10,000,000 Hz gives 3,000,000 ticks.
			timeoutTicks = ms * Stopwatch.Frequency / 1000;
			hookProc = HookCallback;
			hHook = NativeMethods.SetWindowsHookEx(WH_MOUSE_LL, hookProc,
				Marshal.GetHINSTANCE(typeof(MouseHook).Module), 0);
		}

		IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam) {
			bool timedOut = false;
			// A negative nCode must go straight to CallNextHookEx without processing, as the hook
			// contract requires.
			if (nCode >= 0) {
				var msData = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
				long start = Stopwatch.GetTimestamp();
				proc((WM)wParam.ToInt32(), ref msData);
				timedOut = Stopwatch.GetTimestamp() - start >= timeoutTicks;
			}
			// The event is always passed on, so this hook never blocks mouse input. timeout runs
			// only after that, which keeps its cost out of the timed span.
			IntPtr ret = NativeMethods.CallNextHookEx(hHook, nCode, wParam, lParam);
			if (timedOut) timeout?.Invoke();
			return ret;
		}

		public void Dispose() {
			if (hHook != IntPtr.Zero) {
				NativeMethods.UnhookWindowsHookEx(hHook);
				// Clearing the handle makes a second Dispose do nothing.
				hHook = IntPtr.Zero;
			}
		}

		static class NativeMethods {
			[DllImport("user32.dll", EntryPoint = "SetWindowsHookExW", SetLastError = true)]
			internal static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);
			[DllImport("user32.dll")]
			internal static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
			[DllImport("user32.dll", SetLastError = true)]
			internal static extern bool UnhookWindowsHookEx(IntPtr hhk);
		}
	}
}
