/*
 * Wraps the Windows virtual desktop COM interfaces behind static delegates, which the
 * build-specific class chosen in the VirtualDtManager constructor is expected to fill in. On top
 * of them it offers blocking helpers for counting, switching, creating and removing desktops. Most
 * helpers put their work in a delegate, start it with BeginInvoke and wait on EndInvoke, so the
 * COM calls run on a thread-pool thread while the caller blocks. Desktop objects fetched inside a
 * helper are released with Marshal.ReleaseComObject in finally blocks, and two helpers that take a
 * desktop object also release that object. Errors inside the workers are mostly swallowed and
 * shown only when develop is true.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Library;
using PlainDesktop;

namespace VirtualDesktop
{
	/// <summary>
	/// Small static helpers for the manager: a COM release that accepts null and a modal message
	/// box used for development diagnostics.
	/// </summary>
	class Util
	{
		/// <summary>
		/// COMオブジェクトを解放する。null なら何もしない。
		/// </summary>
		internal static void ReleaseComObject(Object obj)
		{
			// Callers release variables that stay null when an early step throws or a branch is
			// skipped, so the null check lets finally blocks release every slot unconditionally.
			if (obj == null) return;
			// Decrements the runtime callable wrapper's reference count; once it reaches zero the
			// wrapper can no longer be used, so callers must not touch the object afterwards.
			Marshal.ReleaseComObject(obj);
		}

		/// <summary>
		/// 開発時にデバグ用メッセージボックス表示
		/// </summary>
		/// <param name="msg"></param>
		/// <returns></returns>
		internal static int MBox(String msg)
		{
			// Owner window IntPtr.Zero with type 0 shows a plain OK box; the native return value
			// is passed back unchanged.
			return NativeMethods.MessageBox(IntPtr.Zero, msg, "VirtualDesktop", 0x0000_0000);
		}
	}

	/// <summary>
	/// 仮想デスクトップマネージャー
	/// </summary>
	class VirtualDtManager : IDisposable
	{
		/// <summary>
		/// Gates every diagnostic MBox call in this class; when false, errors caught in the worker
		/// delegates are discarded without a trace.
		/// </summary>
		internal static bool develop = false;//開発時に true にして msg を見れるように

		/// <summary>
		/// Each delegate type is paired with a static field of that type; the fields start null, so
		/// invoking one before a build-specific class has assigned it throws
		/// NullReferenceException.
		/// </summary>
		internal delegate Int32 dlGetCount();			internal static dlGetCount			GetCount;
		internal delegate IObjectArray dlGetDesktops();	internal static dlGetDesktops		GetDesktops;
		internal delegate String dlGetName(Object desktop); internal static dlGetName		GetName;
		internal delegate String dlGetWallpaperPath(Object desktop);
													internal static dlGetWallpaperPath	GetWallpaperPath;
		internal delegate void dlMoveViewToDesktop(IntPtr hWnd, Int32 dtIndex);
													internal static dlMoveViewToDesktop	MoveViewToDesktop;
		internal delegate void dlMoveViewToDesktopO(Object pView, Object desktop);
		internal delegate Boolean dlCanViewMoveDesktopsO(Object pView);
													internal static dlCanViewMoveDesktopsO CanViewMoveDesktopsO;
		internal delegate Object dlGetCurrentDesktop();
													internal static dlGetCurrentDesktop	GetCurrentDesktop;
		internal delegate Object dlGetAdjacentDesktop(Object pDesktopRef, AdjacentDesktop dir);
													internal static dlGetAdjacentDesktop GetAdjacentDesktop;
		internal delegate void dlSwitchDesktop(Object desktop); internal static dlSwitchDesktop SwitchDesktop;
		internal delegate Object dlCreateDesktopW();	internal static dlCreateDesktopW	CreateDesktopW;
		internal delegate void dlMoveDesktop(Object desktop, Int32 index);
													internal static dlMoveDesktop		MoveDesktop;
		internal delegate void dlRemoveDesktop(Object pRemove, Object pFallbackDesktop);
													internal static dlRemoveDesktop		RemoveDesktop;
		/// <summary>
		/// The pin delegates report problems through an out error string in addition to the Boolean
		/// result.
		/// </summary>
		internal delegate Boolean dlIsPinApp(IntPtr hWnd, out String error);
													internal static dlIsPinApp			IsPinApp;
		internal delegate Boolean dlPinAppIf(Boolean pin, IntPtr hWnd, out String error);
													internal static dlPinAppIf			PinApp;
		internal delegate Boolean dlIsPinnedWindow(IntPtr hWnd, out String error);
													internal static dlIsPinnedWindow	IsPinnedWindow;
		internal delegate Boolean dlPinWindow(Boolean pin, IntPtr hWnd, out String error);
													internal static dlPinWindow			PinWindow;
		internal delegate Guid dlGetID(Object desktop);	internal static dlGetID				GetID;
		internal delegate void dlSetName(Object desktop, String name);
													internal static dlSetName			SetName;
		internal delegate void dlSetDesktopWallpaper(Object desktop, String path);
													internal static dlSetDesktopWallpaper SetDesktopWallpaper;
		internal delegate void dlSetDesktopIsPerMonitor(Boolean state);
													internal static dlSetDesktopIsPerMonitor SetDesktopIsPerMonitor;
		internal delegate void dlViewVirtualDesktopCreated(IObjectArray p0, Object pDesktop);
													internal static dlViewVirtualDesktopCreated ViewVirtualDesktopCreated;
		internal delegate void dlViewVirtualDesktopDestroyBegin(IObjectArray p0, Object pDestroyed, Object pFallback);
													internal static dlViewVirtualDesktopDestroyBegin ViewVirtualDesktopDestroyBegin;
		internal delegate void dlViewVirtualDesktopDestroyFailed(IObjectArray p0, Object pDestroyed, Object pFallback);
													internal static dlViewVirtualDesktopDestroyFailed ViewVirtualDesktopDestroyFailed;
		internal delegate void dlViewVirtualDesktopDestroyed(IObjectArray p0, Object pDestroyed, Object pFallback);
													internal static dlViewVirtualDesktopDestroyed ViewVirtualDesktopDestroyed;
		internal delegate void dlViewVirtualDesktopMoved(IObjectArray p0, Object pDesktop, Int32 nIndexFrom, Int32 nIndexTo);
													internal static dlViewVirtualDesktopMoved ViewVirtualDesktopMoved;
		/// <summary>
		/// The HString attribute marshals the name as a Windows Runtime HSTRING.
		/// </summary>
		internal delegate void dlViewVirtualDesktopRenamed(Object pDesktop, [MarshalAs(UnmanagedType.HString)] String chName);
													internal static dlViewVirtualDesktopRenamed ViewVirtualDesktopRenamed;
		internal delegate void dlViewVirtualDesktopChanged(IntPtr pView);
													internal static dlViewVirtualDesktopChanged ViewVirtualDesktopChanged;
		internal delegate void dlCurrentVirtualDesktopChanged(IObjectArray p0, Object pOld, Object pNew);
													internal static dlCurrentVirtualDesktopChanged CurrentVirtualDesktopChanged;
		internal delegate void dlWallpaperChanged(Object pDesktop, [MarshalAs(UnmanagedType.HString)] String chPath);
													internal static dlWallpaperChanged WallpaperChanged;

		/// <summary>
		/// Left null until a build-specific class sets it; the constructor treats null as an
		/// unsupported OS, and Dispose releases it.
		/// </summary>
		internal static Object VDManagerInternal;		// IVirtualDesktopManagerInternal{Win11}
		internal static IDisposable VDNotification;     // IVirtualDesktopNotification{Win10 ~}
		/// <summary>
		/// Interface id passed to every IObjectArray.GetAt call here; this class reads it but never
		/// assigns it, so it must be set before any desktop is fetched.
		/// </summary>
		internal static Guid IVirtualDesktopGuid;

		internal VirtualDtManager()
		{
			// Only the major build picks the branch, except for 22621, where the update revision
			// also matters: with OsUbr 2500, 2500 < 2283 fails and 2500 < 3155 selects
			// Build22621A.
			int	Build = CMy.OsBuild;

			// Thresholds run from newest to oldest, so the first one met wins; build 19045 skips
			// 26000 and 22000 and lands on Build19041. The created object is discarded, so only
			// the static fields its constructor sets remain.
			if (Build >= 26000) new Build26100();
			else if (Build >= 22621)
			{
				if (CMy.OsUbr < 2283) new Build22621();
				else if (CMy.OsUbr < 3155) new Build22621A();   // 22621.3155  Windows 11 22H2 2023-11-14リリース
				else new Build22621B();
			}
			else if (Build >= 22000) new Build22000();
			else if (Build >= 19041) new Build19041();
			else if (Build >= 17763) new Build17763();  // 1809
			else if (Build >= 17134) new Build17134();  // 1803  Build問わず win10_v1803[VirtualDesktopAccessor]
			else if (Build >= 16299) new Build16299();  // 1709
			else if (Build >= 14393) new Build14393();  // 1607
			else if (Build >= 10240) new Build10240();  // 1507-1511  WIN10

			// Builds below 10240, and any build whose class left VDManagerInternal unset, end here
			// with NotSupportedException, so a constructed manager always has VDManagerInternal
			// set.
			if (VDManagerInternal == null)
			{
				String str = $"この Windows(Build {Build}) はサポートされません。アプリの更新が必要です。";
				if (develop) Util.MBox(str);
				throw new NotSupportedException(str);
			}
		}

		#region public methods

		/// <summary>
		/// 現在の仮想デスクトップの数
		/// </summary>
		internal Int32 GetCountTh()
		{
			// The BeginInvoke/EndInvoke pair runs GetCount on a thread-pool thread and rethrows
			// any exception from it here.
			IAsyncResult	r = GetCount.BeginInvoke(null, null);
			return GetCount.EndInvoke(r);
		}

		/// <summary>
		/// 仮想デスクトップ取得
		/// </summary>
		/// <param name="index">開始位置(0から)。最後は-1。</param>
		internal Object GetVirtualDesktopAtTh(Int32 index)
		{
			// -1 means the last desktop; indices past the end are passed to GetAt unchecked.
			if (index < -1) throw new ArgumentOutOfRangeException();
			IAsyncResult	r = _GetVirtualDesktopAtAsy.BeginInvoke(index, null, null);
			return _GetVirtualDesktopAtAsy.EndInvoke(r);
		}
		private delegate Object dlGetVirtualDesktopAtAsy(Int32 index);
		/// <summary>
		/// Static delegate wrapping GetVirtualDesktopAtAsy, used for the thread-pool hop in
		/// GetVirtualDesktopAtTh.
		/// </summary>
		private static dlGetVirtualDesktopAtAsy _GetVirtualDesktopAtAsy = new dlGetVirtualDesktopAtAsy(GetVirtualDesktopAtAsy);
		/// <summary>
		/// Runs on the calling thread with no range check; the switch and remove helpers call it
		/// directly from inside their own worker delegates.
		/// </summary>
		internal static Object GetVirtualDesktopAtAsy(Int32 index)
		{
			// With 4 desktops, index -1 becomes 4 - 1 = 3, the last slot.
			Int32 n = (index != -1) ? index : GetCount.Invoke() - 1;//-1なら最後
			// The returned desktop belongs to the caller, who releases it in its own finally
			// block.
			GetDesktops.Invoke().GetAt(n, ref IVirtualDesktopGuid, out Object d);
			return d;
		}

		/// <summary>
		/// 隣へ移動、指定への移動。現在への移動の場合は何もしない。結果は保証されない。
		/// Last はデスクトップ数が変わる可能性があるので、１つのみ。
		/// </summary>
		/// <param name="sw"></param>
		/// <exception cref="ArgumentException"></exception>
		internal Boolean SwitchDesktopTh(ESwitchDt sw)
		{
			// Number needs an index, so it is rejected here; the other kinds forward with a dummy
			// index 0 that their cases ignore.
			if (sw == ESwitchDt.Number) throw new ArgumentException("Numberの場合は引数numが必要です。");
			return SwitchDesktopTh(sw, 0);
		}
		internal Boolean SwitchDesktopTh(ESwitchDt sw, Int32 index)
		{
			// The anonymous method captures sw and index and runs on a thread-pool thread through
			// BeginInvoke, while this thread waits on EndInvoke.
			dlBool r = new dlBool(
			delegate()
			{
				Int32 count = GetCount.Invoke();
				// With a single desktop there is nowhere to go, so false is returned before any
				// desktop object is fetched.
				if (count <= 1) return false;

				Object	current = null;
				Object	s1 = null;
				Object	d = null;
				try
				{
					current = GetCurrentDesktop.Invoke();
					switch (sw)
					{
					// Asking for the left neighbour of desktop 0 has no answer, so
					// GetAdjacentDesktop is called only when current is not desktop 0; otherwise d
					// stays null and the method returns false.
					case ESwitchDt.Left:
						s1 = GetVirtualDesktopAtAsy(0);
						if (current != s1) d = GetAdjacentDesktop.Invoke(current, AdjacentDesktop.Left);
						break;
					// Right mirrors Left, comparing against the last desktop at count - 1.
					case ESwitchDt.Right:
						s1 = GetVirtualDesktopAtAsy(count - 1);
						if (current != s1) d = GetAdjacentDesktop.Invoke(current, AdjacentDesktop.Right);
						break;
					case ESwitchDt.First: d = GetVirtualDesktopAtAsy(0); break;
					case ESwitchDt.Last: d = GetVirtualDesktopAtAsy(count - 1); break;
					// An index at or past count leaves d null, so index 5 with 3 desktops returns
					// false; index -1 passes the test and selects the last desktop.
					case ESwitchDt.Number: if (index < count) d = GetVirtualDesktopAtAsy(index); break;
					}
					// Comparison is by reference on the wrapper objects; a switch to the desktop
					// already shown, or to nothing, reports false.
					if (d == current || d == null) { return false; }
					SwitchDesktop.Invoke(d);
				}
				catch (Exception ex)
				{
					// The exception is swallowed and execution falls through to return true, so
					// true means a switch was attempted, not that it took effect.
					if (develop) Util.MBox("SwitchDesktopTh(): " + ex.Message);
				}
				finally
				{
					Util.ReleaseComObject(current);
					Util.ReleaseComObject(s1);
					Util.ReleaseComObject(d);
				}
				return true;
			});
			IAsyncResult a = r.BeginInvoke(null, null);
			return r.EndInvoke(a);

		}
		/// <summary>
		/// Switches to a desktop supplied by the caller and releases it in the finally block
		/// whether or not the switch succeeded, so the caller must not reuse dt.
		/// </summary>
		internal Boolean SwitchDesktopTh(Object dt)
		{
			dlBool r = new dlBool(
			delegate()
			{
				//このアプリを入れて　count==1 なら何もしない
				if (GetCount.Invoke() <= 1) return false;

				try
				{
					SwitchDesktop.Invoke(dt);
				}
				catch (Exception ex)
				{
					if (develop) Util.MBox("SwitchDesktopTh(): " + ex.Message);
				}
				finally
				{
					Util.ReleaseComObject(dt);
				}
				return true;
			});
			IAsyncResult a = r.BeginInvoke(null, null);
			return r.EndInvoke(a);
		}

		/// <summary>
		/// 仮想デスクトップ新規作成。作成したものに切り替えるかは任意。
		/// </summary>
		/// <param name="sw">作成したものに切り替える</param>
		internal void CreateDesktopTh(Boolean sw)
		{
			Object	dt = null;
			// The worker assigns the captured local dt, so the new desktop is available here after
			// EndInvoke for release; with sw true it also becomes the current desktop.
			dlVoid	r = new dlVoid(delegate(){ dt = CreateDesktopW.Invoke(); if (sw) SwitchDesktop.Invoke(dt); });
			IAsyncResult z = r.BeginInvoke(null, null);
			r.EndInvoke(z);
			//RemoveDesktopと互換が無いのでGCRootで加えたら解放必要
			Util.ReleaseComObject(dt);
		}

		/// <summary>
		/// すべて削除
		/// </summary>
		/// <param name="fallbackIndex">戻る対象。-1なら最後。-2なら削除後に新規に作る。</param>
		internal Int32 RemoveDesktopAllTh(Int32 fallbackIndex)
		{
			// fallbackIndex picks the desktop that survives: -2 creates a new one, -1 keeps the
			// current one, any other value keeps the desktop at that index. Every other desktop is
			// removed, and r counts them.
			dlInt	dl = new dlInt(delegate() {
				Int32 r = 0;
				Int32 count = GetCount.Invoke();
				// Only the -1 case checks the count up front; with -2 a new desktop is created
				// even when just one exists, and the remove helpers rely on this to delete the
				// last desktop.
				if (fallbackIndex == -1 && count <= 1) return r;	//今あるだけなら削除できない

				Object	dt = null;
				Object	para = null;
				IObjectArray a = null;
				try
				{
					if (fallbackIndex == -2) para = CreateDesktopW.Invoke();				//新規に作る
					else if (fallbackIndex == -1) para = GetCurrentDesktop.Invoke();		//現在のものが削除されないように選ぶ
					else para = GetVirtualDesktopAtAsy(fallbackIndex);	//indexと同じ。戻る先

					// The array is fetched after para is obtained, so with -2 it already holds the
					// newly created desktop, and count is refreshed from it.
					a = GetDesktops.Invoke();
					a.GetCount(out count);
					//count == 1 の場合は何もしない。つまり count ２以上時のみ削除。
					for (Int32 i = 0; i < count; i++)
					{
						Object	d;
						a.GetAt(i, ref IVirtualDesktopGuid, out d);
						dt = d;
						// With 3 desktops and fallbackIndex -2: a fourth is created as para, the
						// loop sees 4 entries, skips the new one, removes the other 3 and returns
						// 3.
						if (dt != para)
						{
							// para is passed as the fallback desktop for every removal.
							RemoveDesktop.Invoke(dt, para);
							Util.ReleaseComObject(d);
							r++;
						}
					}
				}
				catch (Exception ex)
				{
					if (develop) Util.MBox("RemoveDesktopAllTh(): " + ex.Message);
				}
				finally
				{
					// para is never removed; only its wrapper is released here, together with the
					// array.
					Util.ReleaseComObject(para);
					Util.ReleaseComObject(a);
				}
				return r;
			});
			IAsyncResult z = dl.BeginInvoke(null, null);
			return dl.EndInvoke(z);
		}

		/// <summary>
		/// 戻る先不明の場合、どのくらいの可能性で成功するか
		/// </summary>
		internal Boolean RemoveDesktopTh(Object dt)
		{
			// When only one desktop exists, RemoveDesktopAllTh(-2) creates a replacement and then
			// removes every other desktop, dt included; true means at least one removal happened.
			Int32 count = GetCount.Invoke();

			//Win11 GetAdjacentDesktop が成功する環境では一応問題ないらしい。1の時を除いて動作確認不足。
			if (count == 1) return RemoveDesktopAllTh(-2) > 0;

			// Removes dt with a neighbour as fallback: Right when dt is desktop 0, otherwise Left.
			// Removing desktop 0 of 3 falls back to desktop 1, and removing desktop 2 falls back
			// to desktop 1.
			dlBool	dl = new dlBool(
				delegate()
				{
					Object		s = null;
					Object		d = null;
					IObjectArray	a = null;
					Boolean	r = false;
					try
					{
						a = GetDesktops.Invoke();
						a.GetAt(0, ref IVirtualDesktopGuid, out Object ss);
						s = ss;
						//当たり前だが、0 への移動の場合は常に 1 を返すと疑わない。
						AdjacentDesktop ad = (dt == s) ? AdjacentDesktop.Right : AdjacentDesktop.Left;
						d = GetAdjacentDesktop.Invoke(dt, ad);

						RemoveDesktop.Invoke(dt, d);	//戻る先は隣

						r = true;
					}
					catch (Exception ex)
					{
						// GetID reads dt inside the catch, which still works because the finally
						// that releases dt runs after it.
						if (develop) Util.MBox($"RemoveDesktopTh(): guid {GetID.Invoke(dt)}, count" + count.ToString() + "\r\n" + ex.Message);
					}
					finally
					{
						Util.ReleaseComObject(dt);
						Util.ReleaseComObject(s);
						Util.ReleaseComObject(d);
						Util.ReleaseComObject(a);
					}
					return r;
				});
			IAsyncResult z = dl.BeginInvoke(null, null);
			return dl.EndInvoke(z);
		}
		internal Boolean RemoveDesktopTh(Int32 index)
		{
			// With one desktop the only valid targets are 0 and the current (-1), so those go to
			// RemoveDesktopAllTh(-2), which creates a replacement first.
			if (index == 0 || index == -1)
			{
				//無い場合に最後に今のを削除すると戻る先が無because切り替えていない。（Win11）特定用件で 0 だと起こる。
				if (GetCount.Invoke() == 1) return RemoveDesktopAllTh(-2) > 0;
			}

			dlBool	dl = new dlBool(
				delegate()
				{
					Object		dt = null;
					Object		repl = null;
					Object		s = null;
					IObjectArray	a = null;
					Int32	count = -1;
					Boolean	r = false;
					try
					{
						a = GetDesktops.Invoke();
						a.GetCount(out count);
						// The range check runs inside the try, so its ArgumentOutOfRangeException
						// is caught below and becomes a false return instead of reaching the
						// caller.
						if (index < -1 || index >= count) throw new ArgumentOutOfRangeException();

						//このアプリを入れて　count==1 なら何もしない
						if (count <= 1) return false;

						// -1 targets the current desktop and picks its neighbour the same way as
						// RemoveDesktopTh(Object).
						if (index == -1)
						{
							dt = GetCurrentDesktop.Invoke();
							a.GetAt(0, ref IVirtualDesktopGuid, out s);
							//当たり前だが、0 への移動の場合は常に 1 を返すと疑わない。
							AdjacentDesktop ad = (dt == s) ? AdjacentDesktop.Right : AdjacentDesktop.Left;
							repl = GetAdjacentDesktop.Invoke(dt, ad);
						}
						else
						{
							a.GetAt(index, ref IVirtualDesktopGuid, out dt);
							// An explicit index falls back to the previous desktop, or to desktop
							// 1 when removing desktop 0; index 3 of 5 falls back to index 2.
							a.GetAt((index == 0) ? 1 : index - 1, ref IVirtualDesktopGuid, out repl);
						}
						RemoveDesktop.Invoke(dt, repl);
						r = true;
					}
					catch (Exception ex)
					{
						if (develop) Util.MBox($"RemoveDesktopTh(): index {index}, count {count}\r\n{ex.Message}");
					}
					finally
					{
						Util.ReleaseComObject(dt);
						Util.ReleaseComObject(repl);
						Util.ReleaseComObject(s);
						Util.ReleaseComObject(a);
					}
					return r;
				});
			IAsyncResult z = dl.BeginInvoke(null, null);
			return dl.EndInvoke(z);
		}
		/// <summary>
		/// Argument problems found in the worker come back as a message string and are rethrown as
		/// ArgumentException on the caller's thread, while COM failures are swallowed and the
		/// method still returns true.
		/// </summary>
		internal Boolean RemoveDesktopTh(Int32 index, Int32 fallback)
		{
			if (index < -1) throw new ArgumentOutOfRangeException($"index {index}");
			if (index == 0 || index == -1)
			{
				//無い場合に最後に今のを削除すると戻る先が無because切り替えていない。（Win11）特定用件で 0 だと起こる。
				if (GetCount.Invoke() == 1) return RemoveDesktopAllTh(-2) > 0;
			}

			dlString	r = new dlString(
				delegate()
				{
					Object		dt = null;
					Object		repl = null;
					IObjectArray	a = null;
					Int32	count = -1;
					try
					{
						// Calls the public index helper, which makes its own BeginInvoke hop from
						// inside this worker; -1 is resolved to the current desktop's index.
						Int32 i = GetCurrentDesktopIndexAndCount(out count);
						if (index == -1) index = i;

						//このアプリを入れて　count==1 なら何もしない
						if (count <= 1) return "Desktop は 1 つしかないので削除できない。";
						// With count 3, index 1 and fallback 1 is rejected because a desktop
						// cannot fall back to itself; fallback 3 is rejected as past the end.
						if (index >= count || index == fallback || fallback < 0 || fallback >= count)
							return $"引数が不正。count {count}, index == fallback. {index}";

						a = GetDesktops.Invoke();
						a.GetAt(index, ref IVirtualDesktopGuid, out dt);
						a.GetAt(fallback, ref IVirtualDesktopGuid, out repl);

						RemoveDesktop.Invoke(dt, repl);
					}
					catch (Exception ex)
					{
						if (develop) Util.MBox($"RemoveDesktopTh(): index {index}, fb {repl}, count {count}\r\n{ex.Message}");
					}
					finally
					{
						Util.ReleaseComObject(dt);
						Util.ReleaseComObject(repl);
						Util.ReleaseComObject(a);
					}
					return null;
				});
			IAsyncResult z = r.BeginInvoke(null, null);
			String str = r.EndInvoke(z);
			// A non-null string means validation failed; null covers both success and a swallowed
			// exception.
			if(str != null) throw new ArgumentException(str);
			return true;
		}

		/// <summary>
		/// 現在のデスクトップのインデックス番号とデスクトップ数 [VirtualDesktopAccessor]
		/// </summary>
		internal Int32 GetCurrentDesktopIndexAndCount(out Int32 count)
		{
			// The worker also uses index as its loop variable, so its final value is read here
			// after EndInvoke returns.
			Int32 index = -1;
			dlInt	dt = new dlInt(
				delegate()
				{
					Object	d1 = null;
					Object	d2 = GetCurrentDesktop.Invoke();
					IObjectArray	ar = GetDesktops.Invoke();
					ar.GetCount(out Int32 iterator);
					// The loop stops at the first match, leaving index at the current desktop's
					// position; if nothing matches, index ends equal to the count, for example 4
					// with 4 desktops.
					for (index = 0; index < iterator; index++)
					{
						ar.GetAt(index, ref IVirtualDesktopGuid, out d1);
						if(d1 == d2) break;
					}
					Util.ReleaseComObject(ar);
					Util.ReleaseComObject(d2);
					Util.ReleaseComObject(d1);
					return iterator;
				});
			IAsyncResult a = dt.BeginInvoke(null, null);
			count = dt.EndInvoke(a);
			return index;
		}

		/// <summary>
		/// 現在のデスクトップの Guid 情報
		/// </summary>
		internal Guid GetCurrentDesktopGuidTh()
		{
			// Fetches the current desktop, reads its Guid and releases the desktop, all within one
			// worker call.
			dlGuid	r = new dlGuid(
				delegate()
				{
					Object	desk = GetCurrentDesktop.Invoke();
					Guid id = GetID.Invoke(desk);
					Util.ReleaseComObject(desk);
					return id;
				});

			IAsyncResult a = r.BeginInvoke(null, null);
			return r.EndInvoke(a);
		}

		/// <summary>
		/// デスクトップのGuid配列。
		/// </summary>
		internal Guid[] GetGuids()
		{
			// Unlike the other helpers, this runs directly on the calling thread with no
			// BeginInvoke hop.
			IObjectArray	ar = GetDesktops.Invoke();
			ar.GetCount(out Int32 count);
			// id[i] holds the Guid of the desktop at position i; a count of 0 gives an empty
			// array.
			Guid[] id = new Guid[count];
			for (Int32 i = 0; i < count; i++)
			{
				ar.GetAt(i, ref IVirtualDesktopGuid, out Object desk);
				id[i] = GetID.Invoke(desk);
				Util.ReleaseComObject(desk);
			}
			Util.ReleaseComObject(ar);
			return id;
		}

		#endregion

		/// <summary>
		/// Releases only the shared static VDManagerInternal; the delegates and VDNotification are
		/// left as they are, and disposing any instance affects every VirtualDtManager.
		/// </summary>
		public void Dispose()
		{
			// VirtualDesktopクラス内でリリースしていない場合の対策。二重リリースは問題ないみたい。
			// あまり意味なさそう。前に消えるところが問題ｏｒさすがにここしか無理。
			Util.ReleaseComObject(VDManagerInternal);
		}
	}
}
