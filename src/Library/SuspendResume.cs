/*
 * Registers a power notification callback through powrprof. The system then calls Routine, which
 * turns suspend into callback(true) and automatic resume into callback(false). Both the delegate
 * and the callback live in static fields, so a second registration replaces the first one's
 * callback.
 */
using System;
using System.Runtime.InteropServices;

namespace Library {
	/// <summary>
	/// 電源のサスペンド・レジューム通知。解除は NativeMethods.PowerUnregisterSuspendResumeNotification。
	/// </summary>
	internal static class SuspendResume {
		const uint DEVICE_NOTIFY_CALLBACK = 2;
		const uint PBT_APMSUSPEND = 0x4, PBT_APMRESUMEAUTOMATIC = 0x12;

		delegate uint DeviceNotifyCallbackRoutine(IntPtr context, uint type, IntPtr setting);
		[StructLayout(LayoutKind.Sequential)]
		struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS {
			internal DeviceNotifyCallbackRoutine Callback;
			internal IntPtr Context;
		}

		/// <summary>通知中に GC されないよう保持する。</summary>
		static DeviceNotifyCallbackRoutine routine;
		static Action<bool> callback;

		/// <summary>
		/// サスペンド時に callback(true)、レジューム時に callback(false) を（システムのスレッドで）呼ぶよう登録する。
		/// </summary>
		/// <param name="develop">開発時は登録の失敗を表示する。</param>
		/// <param name="dwErr">Win32 エラー・コード。0 は成功。</param>
		/// <returns>登録のハンドル。失敗時は IntPtr.Zero。</returns>
		internal static IntPtr RegisterNotification(Action<bool> callback, bool develop, out int dwErr) {
			SuspendResume.callback = callback;
			// Native code keeps only a function pointer, so the delegate must stay referenced by
			// the static field for as long as the registration lasts.
			routine = Routine;
			var param = new DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS { Callback = routine, Context = IntPtr.Zero };
			// The function returns its Win32 error code directly instead of through SetLastError,
			// so the result is the code itself.
			dwErr = (int)PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, ref param, out IntPtr handle);
			if (dwErr != 0 && develop) MsgBoxA.MBox("SuspendResume.RegisterNotification(): " + Util.sWin32Error(dwErr));
			return dwErr == 0 ? handle : IntPtr.Zero;
		}

		/// <summary>
		/// Power events other than these two are ignored, and 0 is returned to the system for every
		/// event.
		/// </summary>
		static uint Routine(IntPtr context, uint type, IntPtr setting) {
			if (type == PBT_APMSUSPEND) callback(true);
			else if (type == PBT_APMRESUMEAUTOMATIC) callback(false);
			return 0;
		}

		[DllImport("powrprof.dll")]
		static extern uint PowerRegisterSuspendResumeNotification(uint flags, ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient, out IntPtr registrationHandle);
	}
}
