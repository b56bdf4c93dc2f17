/*
 * Drives the desktop's icon list view, which lives in another process: it reads and sets icon
 * names, positions, rectangles, selection, styles and icon size. List-view messages that carry
 * pointers need memory inside the owning process. So GetDesktopProcMem opens that process and
 * allocates remote buffers, and each query writes a request structure there, sends the message and
 * reads the answer back into reused fields. Icon size changes go through shell view commands
 * (SetSizeShell) or wheel messages (AdjustImageSize), and SetImageSize combines both, caching
 * measured preset sizes in SizeShell. The remote buffers must exist before any name, position or
 * rectangle call, and Dispose releases them along with the process handle.
 */
using PlainDesktop;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;

namespace Library {
    /// <summary>デスクトップアイコンを操作する</summary>
    /// <remarks>
    /// リスト表示のアイテム(ListView に表示中のアイテム)を操作する
    /// 任意プロセスのメモリに読み込み書き込み http://www.atmarkit.co.jp/fdotnet/codedojo/visual/codedojo_05.html
    /// </remarks>
    internal class DesktopIcon : IDisposable {
        /// <summary>GETITEMRECTコードをさめる</summary>
        internal enum ECode { LVIR_BOUNDS, LVIR_ICON, LVIR_LABEL, LVIR_SELECTBOUNDS }
        /// <summary>
        /// ShowHide returns Show or Hide for the state before the call, and Error when the
        /// requested action is not Show, Hide or Toggle.
        /// </summary>
        internal enum EIcon { None, Show, Hide, Toggle, Error }
        /// <summary>
        /// The numeric values index both SizeShell and the command table in SetSizeShell, so their
        /// order must stay Small, Medium, Large.
        /// </summary>
        internal enum EIconSize { Small, Medium, Large }
        /// <summary>SHELLDLLDefViewイベントのデレゲート</summary>
        internal delegate void DlgShell();
        /// <summary>ウィンドウスタイル</summary>
        // ListView styles http://msdn.microsoft.com/en-us/library/windows/desktop/bb761130%28v=vs.85%29.aspx
        const int LVS_ICON = 0x00000000; //アイコンで表示
        /// <summary>
        /// SetNamePosition clears these two low bits before setting or leaving out LVS_SMALLICON,
        /// so the view type is rebuilt from a clean state.
        /// </summary>
        const int LVS_TYPEMASK = 3; //アイコンのタイプ
        const int LVS_SMALLICON = 0x0002; //アイコンサイズが小さい (名前右)
        const int LVS_AUTOARRANGE = 0x00000100;//アイコンを自動整列
        const int LVS_ALIGNLEFT = 0x00000800;//アイコンをクライアント ウィンドウの左端に配置します。

        /// <summary>
        /// Target window for every list-view message sent by this class; the constructor rejects a
        /// zero handle.
        /// </summary>
        internal IntPtr hSysListView32;
        /// <summary>
        /// Addresses inside the desktop process, not in this one; they are only valid with hProcDt
        /// and are freed in Dispose.
        /// </summary>
        IntPtr shRect, shPoint;
        IntPtr hProcDt = IntPtr.Zero; //デスクトップウィンドウのプロセスハンドル
        /// <summary>
        /// Byte counts used both for the remote allocations and for every read and write of those
        /// buffers.
        /// </summary>
        int shPointSize, shRectSize;
        /// <summary>
        /// Remote copy of lvItem; GetName, FindIndex and Select write lvItem here before sending
        /// the message that points to it.
        /// </summary>
        IntPtr shLvItem;
        int shLvItemSize;
        IntPtr shName;
        readonly int shNameSize = 260; // 260はパス名の最大長
        /// <summary>
        /// Local receive buffer for the remote name text, sized one past the remote buffer.
        /// </summary>
        StringBuilder sbName;

        /// <summary>
        /// Callback run whenever the cached shell sizes are reset or recalibrated; it is assigned
        /// last in the constructor.
        /// </summary>
        DlgShell dlShell;
        // 使いまわしのための変数
        NativeMethods.LVITEM lvItem;
        NativeMethods.POINT point;
        NativeMethods.RECT rect;

        /// <summary>IconSize の Minimum 値</summary>
        internal int
            Maximum = 260, Minimum = 20;
        internal const int ImageSizeMin = 20; //16
        internal const int ImageSizeMax = 260; //96x96だと140
        /// <summary>各サイズボタンコントロール時の画像サイズを格納</summary>
        internal int[] SizeShell;

        /// <summary>
        /// With getDtWinOnly true, no process is opened, and GetDesktopProcMemIf must run before
        /// any remote-memory method.
        /// </summary>
        internal DesktopIcon(bool getDtWinOnly, DlgShell shMethod) {
            Program.DtIcon = this;
            DesktopPanel.DtIcon = this;
            // One slot per EIconSize value, filled with -1 by ResetIconShell until SetImageSize
            // measures them.
            SizeShell = new int[Enum.GetValues(typeof(EIconSize)).Length];
            // dlShell is still null at this point, so the reset here does not fire the callback.
            ResetIconShell();

            hSysListView32 = CDt.SysListView32;
            if(hSysListView32 == IntPtr.Zero) {
                throw new Exception("FindWindowEx(SysListView32, FolderView) failed.");
            }
            if(!getDtWinOnly) {
                GetDesktopProcMem();
            }
            dlShell = shMethod;
        }//func.New

        /// <summary>デスクトップアイコンを表示しているか</summary>
        internal bool Visible {
            get {
                uint style;
                // A non-zero result from GetWinStyle is treated as a missing window, so Visible
                // reports false instead of throwing.
                if(Util.GetWinStyle(hSysListView32, out style) != 0) {
                    // 存在しないウィンドウ
                    return false;
                }
                return (style & NativeMethods.WS_VISIBLE) == NativeMethods.WS_VISIBLE;
            }
        }//プロパティ.デスクトップアイコンを表示しているか

        /// <summary>デスクトップアイコンの数</summary>
        internal int Count {
            // Goes through CountSendMsg, so a negative item count is retried rather than returned.
            get { return CountSendMsg("Count get", hSysListView32, NativeMethods.LVM_GETITEMCOUNT, 0, IntPtr.Zero); }
        }//プロパティ.デスクトップアイコンの数

        /// <summary>オブジェクトが使用したアンマネージ リソースを解放し、オプションでマネージ リソースも解放する</summary>
        public void Dispose() {
            //解放
            if(shPoint != IntPtr.Zero) {
                // shPoint doubles as the flag that all four buffers were allocated; it is cleared
                // so a second Dispose skips the frees.
                NativeMethods.VirtualFreeEx(hProcDt, shPoint, 0, NativeMethods.MEM_RELEASE);
                shPoint = IntPtr.Zero;
                NativeMethods.VirtualFreeEx(hProcDt, shRect, 0, NativeMethods.MEM_RELEASE);
                NativeMethods.VirtualFreeEx(hProcDt, shName, 0, NativeMethods.MEM_RELEASE);
                NativeMethods.VirtualFreeEx(hProcDt, shLvItem, 0, NativeMethods.MEM_RELEASE);
            }
            if(hProcDt != IntPtr.Zero) NativeMethods.CloseHandle(hProcDt);
            hProcDt = IntPtr.Zero;
        }

        /// <summary>
        /// Idempotent: the process is opened and buffers allocated only on the first call that
        /// finds no handle.
        /// </summary>
        internal void GetDesktopProcMemIf() {
            if(hProcDt != IntPtr.Zero) return;
            GetDesktopProcMem();
        }

        /// <summary>
        /// Opens the process found through CDt.ProcId with only VM operation, read and write
        /// rights, which is exactly what the allocate, read and write calls below need.
        /// </summary>
        private void GetDesktopProcMem() {
            //プロセス｢progman.exe」を開く
            //ハンドル http://www.atmarkit.co.jp/bbs/phpBB/viewtopic.php?topic=18957&forum=6
            uint PROCESS_VM_OPERATION = 0x0008;
            uint PROCESS_VM_READ = 0x0010,
                PROCESS_VM_WRITE = 0x0020,
                PAGE_READWRITE = 0x04;
            uint iProcessId = CDt.ProcId;
            hProcDt = NativeMethods.OpenProcess(
                PROCESS_VM_OPERATION | PROCESS_VM_READ | PROCESS_VM_WRITE, false, iProcessId);

            shPointSize = NativeMethods.POINT.SizeOf;
            // Each structure gets its own committed read-write region in the desktop process, so
            // different queries never share a remote buffer.
            shPoint = NativeMethods.VirtualAllocEx(hProcDt,
                IntPtr.Zero, (uint)shPointSize, NativeMethods.MEM_COMMIT, PAGE_READWRITE);
            point = new NativeMethods.POINT(); //'デスクトップアイコンサイズチェック用

            shRectSize = NativeMethods.RECT.SizeOf;
            shRect = NativeMethods.VirtualAllocEx(hProcDt,
                IntPtr.Zero, (uint)shRectSize, NativeMethods.MEM_COMMIT, PAGE_READWRITE);
            rect = new NativeMethods.RECT();

            shName = NativeMethods.VirtualAllocEx(hProcDt,
              IntPtr.Zero, (uint)shNameSize, NativeMethods.MEM_COMMIT, PAGE_READWRITE);
            sbName = new StringBuilder(shNameSize + 1);
            // pszText holds the remote address of shName, so the list view writes item text
            // straight into that buffer, where ReadProcessMemory later finds it.
            lvItem = new NativeMethods.LVITEM {
                pszText = shName,
                cchTextMax = shNameSize
            };

            shLvItemSize = NativeMethods.LVITEM.SizeOf;
            shLvItem = NativeMethods.VirtualAllocEx(hProcDt,
                IntPtr.Zero, (uint)shLvItemSize, NativeMethods.MEM_COMMIT, PAGE_READWRITE);
        }//proc.GetDesktopProcMem

        /// <summary>デスクトップアイコンを表示</summary>
        internal EIcon Show() {
            return ShowHide(EIcon.Show);
        }//func.Show

        /// <summary>デスクトップアイコンを非表示</summary>
        internal EIcon Hide() {
            return ShowHide(EIcon.Hide);
        }//func.Hide

        /// <summary>デスクトップアイコンのShow/Hide/Toggle...</summary>
        internal EIcon ShowHide(EIcon control) {
            // The current visibility is read first, so Toggle can invert it and ShowWindow is
            // skipped when nothing would change.
            bool visible = Visible;
            bool newStat;
            switch(control) {
                case EIcon.Show: newStat = true; break;
                case EIcon.Hide: newStat = false; break;
                case EIcon.Toggle: newStat = !visible; break;
                default: return EIcon.Error;
            }
            // 非表示の場合はアイコンを選択しておいてショートカットキー押下とかならアイコン名編集画面が開く
            if(visible != newStat)
                NativeMethods.ShowWindow(hSysListView32, newStat ? 4 : 0); // SW_SHOWNOACTIVATE : SW_HIDE
            // Reports the state before the change, not the new one: hiding visible icons returns
            // Show.
            return visible ? EIcon.Show : EIcon.Hide;
        }//func.ShowHide

        /// <summary>配列に 左詰めでアイコンの名前,位置情報を格納して返す</summary>
        internal CDesktopIcon[] GetNameAndPositionAll() {
            // Count is read once, so icons added or removed during the loop are not reflected;
            // entries are in list-view index order.
            int count = Count;
            var rArray = new CDesktopIcon[count];
            for(int i = 0; i < count; i++) {
                rArray[i] = GetNameAndPosition(i);
            }
            return rArray;
        }

        internal CDesktopIcon GetNameAndPosition(int index) {
            // Count is queried again here, which costs an extra message per call when used from
            // GetNameAndPositionAll.
            if(index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index", "値 " + index);
            string name = GetName(index);
            int x, y;
            GetPosition(index, out x, out y);
            return new CDesktopIcon() { Index = index, Name = name, X = x, Y = y };
        }

        internal string GetName(int index) {
            if(index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index", "値 " + index);
            uint iReadSize = 0;
            // Only iItem changes between calls; the remote LVITEM is rewritten each time because
            // the list view reads the index from it.
            lvItem.iItem = index;
            if(!NativeMethods.WriteProcessMemory(hProcDt, shLvItem, ref lvItem, shLvItemSize, ref iReadSize)) {
                throw new Win32Exception();
            }
            NativeMethods.SetLastError(0);
            // LVM_GETITEMTEXTW returns the number of characters copied, so zero means an empty or
            // missing name and an empty string is returned without reading the buffer.
            var ret = NativeMethods.SendMessage(hSysListView32, NativeMethods.LVM_GETITEMTEXTW, index, shLvItem);
            if(ret == IntPtr.Zero) return "";

            // The read copies the whole remote name buffer into sbName, and the text ends at its
            // first terminator.
            if(!NativeMethods.ReadProcessMemory(hProcDt, shName, sbName, shNameSize, ref iReadSize)) {
                /*err87 : 間違ったデータが渡されました。
                 * LVM_GETITEMTEXTW http://msdn.microsoft.com/en-us/library/windows/desktop/bb761056%28v=vs.85%29.aspx
                          Byte buffer[.](Count は 整数で指定しなければならず、LVITEM 構造 は 整数で指定しなけれ ばならない。)*/
                throw new Win32Exception();
            }
            return sbName.ToString();
        }


        /// <summary>指定インデックスアイコンの位置情報を座標で取得</summary>
        internal void GetPositionImage(int index, out int x, out int y) {
            if(index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index", "値 " + index);
            // LVM_GETITEMPOSITION writes the item's own position into the remote POINT; this
            // coordinate is what LVM_SETITEMPOSITION accepts, unlike the icon-rectangle corner
            // from GetPosition.
            var ret = NativeMethods.SendMessage(hSysListView32, NativeMethods.LVM_GETITEMPOSITION, index, shPoint);
            if(ret == IntPtr.Zero) throw new Exception("SendMessage(hSysListView32, LVM_GETITEMPOSITION) failed.");
            uint iReadSize = 0;
            if(!NativeMethods.ReadProcessMemory(hProcDt, shPoint, ref point, shPointSize, ref iReadSize))
                throw new Win32Exception();
            x = point.X;
            y = point.Y;
        }

        internal void GetPosition(int index, out int x, out int y) {
            // Uses the top-left of the icon rectangle, so an empty list gives 0,0 and a failed
            // query also gives 0,0 instead of an error.
            NativeMethods.RECT iRect = GetRect(index, ECode.LVIR_ICON);
            x = iRect.Left;
            y = iRect.Top;
        }//func.GetPosition

        internal bool SetPosition(string name, int x, int y) {
            // FindIndex returns -1 for an unknown name, and that value is passed on to the index
            // overload unchanged.
            return SetPosition(FindIndex(name), x, y);
        }

        /// <summary>指定インデックスアイコンの位置情報を座標で設定</summary>
        /// <returns>成功?</returns>
        internal bool SetPositionImage(int index, int x, int y) {
            // PostMessage returns without waiting, so the icon may not have moved yet when this
            // returns true; coordinates outside the 16-bit range throw in MakeLParam.
            IntPtr pt = new IntPtr(MakeLParam(x, y));
            bool ret = NativeMethods.PostMessage(hSysListView32, NativeMethods.LVM_SETITEMPOSITION, index, pt);
            if(!ret && Program.develop) {
                int err = Marshal.GetLastWin32Error();
                MsgBoxA.MBox("DesktopIcon.SetPositionImage(): PostMessage(hSysListView32, LVM_SETITEMPOSITION) failed. "
                    + string.Format("error {0} {1}", err, Util.sWin32Error(err)));
            }
            return ret;
        }

        /// <summary>指定インデックスアイコンの位置情報を座標で設定</summary>
        internal bool SetPosition(int index, int x, int y) {
            //既に位置が一致しているかを dummy にアイコンの幅?( x = x + i)て取り寄せ?
            var rect = GetRect(index, ECode.LVIR_ICON);
            // Returns false without sending anything when the icon rectangle is already at the
            // target.
            if(rect.Left == x && rect.Top == y) return false;
            if(index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index", "値 " + index);
            var ret = NativeMethods.SendMessage(hSysListView32, NativeMethods.LVM_GETITEMPOSITION, index, shPoint);
            if(ret == IntPtr.Zero) throw new Exception("SendMessage(hSysListView32, LVM_GETITEMPOSITION) failed.");
            uint iReadSize = 0;
            if(!NativeMethods.ReadProcessMemory(hProcDt, shPoint, ref point, shPointSize, ref iReadSize))
                throw new Win32Exception();
            // Shifts the item position by the gap between target and current icon corner: with
            // point (10,20), icon corner (30,22) and target (50,40), the item is moved to (30,38).
            IntPtr pt = new IntPtr(MakeLParam(point.X + x - rect.Left, point.Y + y - rect.Top));
            ret = NativeMethods.SendMessage(hSysListView32, NativeMethods.LVM_SETITEMPOSITION, index, pt);
            if(ret == IntPtr.Zero) throw new Exception("SendMessage(hSysListView32, LVM_SETITEMPOSITION) failed.");
            return (ret != IntPtr.Zero);
        }

        /// <summary>指定した名前のデスクトップアイコンを探す</summary>
        /// <param name="name">デスクトップアイコンのタイトル</param>
        /// <returns>見つからない場合は -1</returns>
        internal int FindIndex(string name) {
            // Linear search; the first exact, case-sensitive match wins, so duplicate names always
            // resolve to the lowest index.
            int iCount = Count;
            for(int i = 0; i < iCount; i++) {
                uint iReadSize = 0;
                lvItem.iItem = i;
                if(!NativeMethods.WriteProcessMemory(hProcDt, shLvItem, ref lvItem, shLvItemSize, ref iReadSize))
                    throw new Win32Exception();
                // A zero text length counts as an empty name, so searching for "" returns the
                // first icon with no text.
                if(NativeMethods.SendMessage(hSysListView32, NativeMethods.LVM_GETITEMTEXTW, i, shLvItem) == IntPtr.Zero) {
                    if(name == "") return i;
                    continue;
                }
                if(!NativeMethods.ReadProcessMemory(hProcDt, shName, sbName, shNameSize, ref iReadSize))
                    throw new Win32Exception();
                if(sbName.ToString() == name) return i;
            }//for
            return -1;
        }//func.FindIndex

        /// <summary>32ﾋﾞｯﾄ整数を 上位 下位 16ﾋﾞｯﾄに分ける (上位と下位に同じ値を入力する)</summary>
        private static Int32 MakeLParam(int low, int high) {
            // Both halves must fit a signed 16-bit value, or packing would corrupt the other half.
            if(low < Int16.MinValue || low > Int16.MaxValue || high < Int16.MinValue || high > Int16.MaxValue)
                throw new ArgumentOutOfRangeException();
            // Low goes in bits 0-15 and high in bits 16-31: low 8 and high 120 give 0x00780008,
            // and high -120 gives a negative result with 0xFF88 on top.
            return (high << 16) | (low & 0xffff);
        }

        /// <summary>デスクトップアイコンのリフレッシュ</summary>
        internal void Refresh() {
            //「デスクトップ　更新」。F5 キーを押して離す
            if(!NativeMethods.PostMessage(hSysListView32, 0x0100, 0x74, IntPtr.Zero)) {//WM_KEYDOWN, VK_F5
                if(Program.develop) {
                    int err = Marshal.GetLastWin32Error();
                    MsgBoxA.MBox(
                        string.Format("DesktopIcon.Refresh(): PostMessage() failed."
                        + " error {0} {1}", err, Util.sWin32Error(err)));
                }
                // Returning here keeps a key-up from being posted without its matching key-down.
                return;
            }
            // int.MinValue sets bit 31 of lParam, the transition-state bit a key-up message
            // carries.
            if(!NativeMethods.PostMessage(hSysListView32, 0x0101, 0x74, new IntPtr(int.MinValue)) && Program.develop) {//WM_KEYUP, VK_F5
                int err = Marshal.GetLastWin32Error();
                MsgBoxA.MBox(
                    string.Format("DesktopIcon.Refresh(): PostMessage() failed."
                    + " error {0} {1}", err, Util.sWin32Error(err)));
            }
        }//func.CallMenu

        /// <summary>指定ウィンドウスタイル</summary>
        /// <param name="wStyle">null 現在のスタイル</param>
        /// <param name="LVS">比較するスタイル</param>
        private bool IsStyle(int? wStyle, int LVS) {
            int style;
            // With no style given, the live style is read, and GetWinStyle's return value is not
            // checked.
            if(!wStyle.HasValue) Util.GetWinStyle(hSysListView32, out style);
            else style = wStyle.Value;
            return Util.IsFlag(style, LVS);
        }//func.IsStyle

        /// <summary>自動整列しているか</summary>
        internal bool IsAutoArrange() {
            return IsStyle(null, LVS_AUTOARRANGE);
        }

        /// <summary>自動整列しているか</summary>
        internal bool IsAutoArrange(int? wStyle) {
            return IsStyle(wStyle, LVS_AUTOARRANGE);
        }

        /// <summary>アイコン名が右にあるか下にあるか</summary>
        internal bool IsNameRight(int? wStyle = null) {
            // Tests the LVS_SMALLICON bit; in this view the label sits right of the icon, which
            // ImageSize uses to pick width over height.
            return IsStyle(wStyle, LVS_SMALLICON);
        }

        /// <summary>アイコンをディスクトの左端に配置しているか</summary>
        internal bool IsAlignLeft(int? wStyle) {
            return IsStyle(wStyle, LVS_ALIGNLEFT);
        }

        /// <summary>デスクトップアイコンのサイズ</summary>
        internal int ImageSize() {
            bool dummy;
            return ImageSize(out dummy);
        }

        /// <summary>デスクトップアイコンのサイズ</summary>
        internal int ImageSize(out bool small) {//ImageSize:LVS_SMALLICON
            // Icon size is measured on item 0 only, so with no icons the result is 0 even though
            // small is still set.
            small = IsNameRight(null);//左右で .Top .Left 読み替え
            if(Count == 0) return 0;
            rect = GetRect(0, ECode.LVIR_ICON);//item 0 - item zero ?
            // Takes the icon rectangle's width when labels are on the right and its height
            // otherwise, then applies +1-5; a height of 51 gives 47.
            return (small ? (rect.Right - rect.Left) : (rect.Bottom - rect.Top)) + 1 - 5;
        }//func.ImageSize

        internal NativeMethods.RECT GetRect(int index, ECode code) {
            int count = Count;
            // An empty list yields an all-zero rectangle before the index check, so any index is
            // accepted then.
            if(count == 0) return new NativeMethods.RECT { Left = 0, Right = 0, Top = 0, Bottom = 0 };
            if(index < 0 || index >= count) throw new ArgumentOutOfRangeException("index", "値 " + index);
            // The RECT kind is passed in the Left member of the same structure that receives the
            // result.
            rect.Left = (int)code;
            uint iReadSize = 0;
            if(!NativeMethods.WriteProcessMemory(hProcDt, shRect, ref rect, shRectSize, ref iReadSize))
                throw new Win32Exception();//err 998 アイコンを選択して ALT+ enter? / ﾌｧｲﾙ名を編集状態 後?

            IntPtr ret2 = IntPtr.Zero;//err 0 iVisualStyles とってる間に SublassWndProc poskey 投げてアイコン移動してる事が...
            // A failed LVM_GETITEMRECT is caught here and turned into an all-zero rectangle below,
            // so callers get zeros rather than an exception.
            try {
                ret2 = NativeMethods.SendMessage(hSysListView32, NativeMethods.LVM_GETITEMRECT, index, shRect);
                if(ret2 == IntPtr.Zero) throw new Exception("SendMessage(hSysListView32, LVM_GETITEMRECT) failed.");
            } catch(Exception ) {
            }
            if(ret2 == IntPtr.Zero) {
                rect.Left = rect.Right = rect.Top = rect.Bottom = 0;
            } else if(!NativeMethods.ReadProcessMemory(hProcDt, shRect, ref rect, shRectSize, ref iReadSize)) {
                /*err487 : %1 を読み込めませんでした。 "書き込み操作でリージョンにページを割り当てようとして失敗しました"
                 err998 : %1 を書き込めませんでした。 "メモリ位置へのアクセスは無効です。(位置に何も無い,指定位置にアイコンがない)"
                   アイコン並べ変え中に掴んで放す前だと失敗した。"ｴｸｽﾌﾟﾛｰﾗｰからﾃﾞｽｸﾄｯﾌﾟｱｲｺﾝを常に整列" を OFF にしたらOK
                 err299 : %1 の読み込み中にエラーが発生しました。
                    * http://msdn.microsoft.com/ja-jp/library/bb761103.aspx
                            LVM_GETITEMRECT
                inRECT: 構造体 RECT のインスタンスへのポインター。left メンバーを変更することにより、表示領域の範囲を操作します。
                      LVIR_BOUNDS は、アイテム全体の境界、つまりアイコンとラベルの両方を含む境界のサイズが取得されます。
                outRECT: アイテムの RECT 構造が格納される構造体。

                LVIR_ICON は、アイテムのアイコン部分の境界が取得されます。
                LVIR_LABEL は、アイテムのテキスト部分の境界が取得されます。
                LVIR_SELECTBOUNDS は、アイテムの現在の表示の状態に対する選択境界が取得されます。*/
                throw new Win32Exception();
            }
            // Returns the shared rect field, which the next GetRect call overwrites.
            return rect;
        }//inf.GetRect

        /// <summary>アイコン名の位置を変更</summary>
        internal void SetNamePosition(bool right, bool keep) {
            // Switches the label between right of and below the icon by rewriting the window style
            // and telling the control with WM_STYLECHANGED.
            int style;
            Util.GetWinStyle(hSysListView32, out style);
            if(IsNameRight(style) == right) return;//位置が同じなら変更なし
            CDesktopIcon[] pts = null;
            // Positions are only saved and restored when keep is set and auto-arrange is off,
            // since auto-arrange would move icons anyway.
            bool ap = keep && !IsAutoArrange();
            if(ap) pts = GetNameAndPositionAll();
            // Both old and new styles are built from the same cleared base, differing only in
            // LVS_SMALLICON.
            style &= ~LVS_TYPEMASK;//アイコンのタイプをクリアする。
            NativeMethods.StructStyle stStyle = new NativeMethods.StructStyle {
                styleOld = style | (right ? 0 : LVS_SMALLICON),
                styleNew = style | (right ? LVS_SMALLICON : 0)
            };
            // The style is stored first, then WM_STYLECHANGED carries old and new values so the
            // control re-lays out items in the new mode.
            NativeMethods.SetWindowLongPtr(hSysListView32, NativeMethods.GWL_STYLE, new IntPtr(stStyle.styleNew));
            NativeMethods.SendMessage(hSysListView32, NativeMethods.WM_STYLECHANGED, NativeMethods.GWL_STYLE, ref stStyle);
            if(ap) {
                int offX = 0, offY = 0;
                // Saved coordinates are icon-rectangle corners; after switching to labels below,
                // item 0's offset between item position and icon corner is added so each icon
                // returns to the same spot.
                if(!right) {//上下の位置移動した場合の補正
                    int x, y;
                    GetPosition(0, out x, out y);
                    int xI, yI;
                    GetPositionImage(0, out xI, out yI);
                    offX = xI - x;
                    offY = yI - y;
                }
                // Restores by index, so this relies on indices not changing across the style
                // switch; moves are posted, not sent.
                for(int i = 0; i < pts.Length; i++) {
                    SetPositionImage(
                        i,
                        pts[i].X + offX,
                        pts[i].Y + offY);
                }
            } //ap
        }//func.ChangeIconNamePosition

        internal void AdjustImageSize(int inc) {
            // Sends one wheel notch per unit of inc, toward larger icons for positive values and
            // smaller for negative ones.
            if(inc == 0) return;
            bool increment = (inc > 0);
            int incN = increment ? inc : -inc;
            // The low word 8 is MK_CONTROL and the high word is one wheel notch of 120, up or
            // down.
            int param = MakeLParam(8, increment ? 120 : -120);
            for(int i = 0; i < incN; i++) {
                NativeMethods.SendMessage(hSysListView32, 0x020A, param, IntPtr.Zero);//WM_MOUSEWHEEL
            }
        }

        /// <summary>
        /// Returns true when any size command or wheel step was sent, telling the caller a refresh
        /// may be needed.
        /// </summary>
        internal bool SetImageSize(int size, int curr, bool hideIf, bool testShell) {
            //大きい順.. 255>128>96=2 48=1 32 专=0
            if(size <= 0) throw new ArgumentOutOfRangeException("size", "値 " + size);
            bool hided = false, needRefresh = false;
            int iconSize = curr;
            double dSize = (double)size;
            // A non-positive curr means the caller does not know the size, so it is measured.
            if(iconSize <= 0) iconSize = ImageSize();
            if(iconSize == size) return needRefresh;
            double d;
            bool inc;
            int n;
            // Hides the icons at most once, and only when hideIf allows it; when hideIf is true,
            // icons hidden here stay hidden on return.
            dlVoid fnHide = delegate {
                if(!hideIf || hided) return;
                Hide();
                hided = true;
            };
            if(testShell) {
                int sizeShellN = SizeShell.Length;
                // A -1 in the first slot means the presets were never measured, so each one is
                // applied and measured, largest first, ending on Small.
                if(SizeShell[0] == -1) {//ResetIconShell()
                    if(Visible) {
                        Hide();
                        hided = true;
                    }
                    // Icons are hidden during calibration whether or not hideIf is set, so the
                    // user does not see three size jumps.
                    for(n = sizeShellN - 1; n >= 0; n--) {//0=小, -1=大。大きい順で計測
                        SetSizeShell((Library.DesktopIcon.EIconSize)n);
                        bool dmy;
                        SizeShell[n] = ImageSize(out dmy);
                    }
                    iconSize = SizeShell[0];
                    needRefresh = true;
                    // Calibration has changed SizeShell, so the callback is told about the new
                    // values.
                    if(dlShell != null) dlShell();//SHELLDLLDefView
                }
                int shellN = -1;
                // Distance is measured as an absolute log ratio, so being twice too big counts the
                // same as being half too small.
                double log = Math.Abs(Math.Log(dSize / iconSize));
                inc = size > iconSize;
                for(n = 0; n < sizeShellN; n++) {
                    int i = inc ? n : sizeShellN - n - 1;
                    int shellVal = SizeShell[i];
                    d = Math.Abs(Math.Log(dSize / shellVal));
                    // Only a preset strictly closer than the current size is chosen: with presets
                    // 30, 45, 90, a current size of 30 and a target of 60, 45 wins.
                    if(d < log) {
                        shellN = i;
                        log = d;
                    }
                }//for n
                if(shellN != -1) {
                    SetSizeShell((DesktopIcon.EIconSize)shellN);
                    needRefresh = true;
                    iconSize = SizeShell[shellN];
                }
                // If a preset matches exactly, no wheel steps are needed and the early return
                // skips the loop.
                if(size == iconSize) {
                    if(!hideIf && hided) Show();
                    return needRefresh;
                }
            }//if(testShell) 

            // From here on, the size is stepped one wheel notch at a time, remeasuring after each
            // step.
            fnHide();
            inc = size > iconSize;
            d = Math.Abs(Math.Log(dSize / iconSize));
            double dLast = d;
            // Capped at 30 notches, so a size the view cannot reach still ends.
            for(n = 0; n < 30; n++) {
                AdjustImageSize(inc ? 1 : -1);
                needRefresh = true;
                iconSize = ImageSize();
                dLast = d;
                d = Math.Abs(Math.Log(dSize / iconSize));
                // Stops once the measured size reaches or passes the target in the direction of
                // travel.
                if((d == dLast && size != 256) && inc || inc ? iconSize >= size : iconSize <= size) break;
            }//for n
            // After overshooting, one notch back is taken when the previous size was closer in log
            // terms.
            if(iconSize != size && dLast < d) {
                AdjustImageSize(inc ? -1 : 1);
            }
            // Visibility is restored only if this call hid the icons and the caller did not ask
            // for them to stay hidden.
            if(!hideIf && hided) Show();
            return needRefresh;
        }//func.DesktopIconSize(int size)

        internal bool IsSnapToGrid(int? exStyle = null) {
            // With no style given, the current extended style is fetched from the control.
            return ((exStyle ?? ExtendedListViewStyle) & (int)NativeMethods.LVS_EX_SNAPTOGRID) == (int)NativeMethods.LVS_EX_SNAPTOGRID;
        }

        /// <summary>選択中のアイコンの数</summary>
        internal int SelectedCount() {
            var msg = NativeMethods.LVM_GETSELECTEDCOUNT;
            return CountSendMsg("SelectedCount()", hSysListView32, msg, 0, IntPtr.Zero);
        }

        /// <summary>選択中のアイコンインデックスの配列</summary>
        internal int[] SelectedItems() {
            // Checking the selected count first avoids one message per icon when nothing is
            // selected.
            if(SelectedCount() == 0) return new int[0];//-1
            int count = Count;
            var list = new List<int>();
            // 2 is LVIS_SELECTED, passed as the state mask, so the reply equals 2 only for
            // selected items.
            IntPtr focusStat = new IntPtr(2);
            for(int i = 0; i < count; i++) {
                if(NativeMethods.SendMessage(hSysListView32, NativeMethods.LVM_GETITEMSTATE, i, focusStat) == focusStat) {
                    list.Add(i);
                }//if
            }//for
            return list.ToArray();
        }//func.GetFocusedIndex

        /// <summary>Shellのメソッドを使用して指定アイコンサイズに</summary>
        internal void SetSizeShell(EIconSize size) {//1: 40, 0: 64, -1: 96
            //   KeyboodShortcut http://www.sevenforums.com/tutorials/15661-desktop-icon-size-change-keyboard-shortcut.html
            int[] ShellCommands = new int[] {
                0x7050, //小
                0x704E, //中
                0x704F  //大
            };
            // The enum value indexes the shell command table; values outside it throw before any
            // message is sent.
            int n = (int)size;
            if(n < 0 || n >= ShellCommands.Length)
                throw new System.ComponentModel.InvalidEnumArgumentException("SetSize(EIconSize size)");
            //デスクトップのプロセスハンドルは使えない! ｽﾃｰﾀｽとりにいかない。
            var ret = NativeMethods.SendMessage(CDt.SHELLDLL_DefView_, NativeMethods.WM_COMMAND, ShellCommands[n], IntPtr.Zero);
            // A non-zero reply is only reported in develop mode, so failures are silent otherwise.
            if(ret != IntPtr.Zero && Program.develop)
                MsgBoxA.MBox(string.Format("SendMessage(hSHELLDLL_DefView, WM_COMMAND, {0}) failed. ret {1}", size, ret));
        }//func.ReDivIcons(EIconSize size)

        /// <summary>Shellから取得した配列を初期化</summary>
        internal void ResetIconShell() {
            // Marking every slot -1 makes the next SetImageSize with testShell remeasure all
            // presets.
            for(int i = 0; i < SizeShell.Length; i++) SizeShell[i] = -1;
            if(dlShell != null) dlShell();
        }//func.ResetIconShell

        /// <summary>デスクトップアイコンを選択</summary>
        /// <param name="index">アイコンインデックス</param>
        /// <param name="slct">選択されているか</param>
        internal void Select(int index, bool slct) {//ﾌｪｰﾄﾞｲﾝは余韻が...
            // An index of -1 is accepted, and LVM_SETITEMSTATE then applies the state to every
            // item.
            int count = Count;
            //-1 は選択を解除
            if(index < -1 || index >= count) 
                throw new ArgumentOutOfRangeException("index", index + "が指定されました。-1 <= index < アイコン数(" + count + ") でなくてはいけません。");
            // LVM_SETITEMSTATE takes the item index from wParam, so the structure here only
            // supplies the state and its mask.
            lvItem.iItem = 0;
            lvItem.iSubItem = 0;
            lvItem.state = (uint)(slct ? NativeMethods.LVIS_SELECTED : 0);
            lvItem.stateMask = NativeMethods.LVIS_SELECTED;
            uint iReadSize = 0;
            //プロセス｢progman.exe」に書き込み ""選ぶと消える。
            if(!NativeMethods.WriteProcessMemory(hProcDt, shLvItem, ref lvItem, shLvItemSize, ref iReadSize))
                throw new Win32Exception();
            NativeMethods.SendMessage(hSysListView32, NativeMethods.LVM_SETITEMSTATE, index, shLvItem);
        }//proc.Select

        /// <summary>拡張スタイル</summary>
        internal int ExtendedListViewStyle {
            // Reads the extended style straight from the control; the value is not cached.
            get { return NativeMethods.SendMessage(hSysListView32, NativeMethods.LVM_GETEXTENDEDLISTVIEWSTYLE, 0, IntPtr.Zero).ToInt32(); }
            set {
                IntPtr val = new IntPtr(value);
                // wParam 0 means the mask covers every extended style bit, so the value replaces
                // the whole extended style.
                NativeMethods.SendMessage(hSysListView32, NativeMethods.LVM_SETEXTENDEDLISTVIEWSTYLE, 0, val);
            }
        }//プロパティ

        /// <summary>戻り値が -1 になる事があったけど原因わかった? #7</summary>
        internal int CountSendMsg(string from, IntPtr hWnd, uint msg, int wParam, IntPtr lParam) {
            // Retries any message whose result is negative, treating it as transient, and returns
            // the first non-negative value.
            int catched = 0;
            while(true) {
                IntPtr selCount = NativeMethods.SendMessage(hWnd, msg, wParam, lParam);
                int ret = selCount.ToInt32();
                if(ret >= 0) return ret;
                if(Program.develop) {
                    MsgBoxA.MBox(string.Format("DesktopIcon.{0} {1}", from, ret));
                } else {
                    // Outside develop mode this throws on the 301st negative result after about 30
                    // seconds of 100 ms waits; in develop mode it shows a box on each failure and
                    // keeps retrying.
                    if(catched++ >= 300)
                        throw new Exception(string.Format("DesktopIcon.{0} {1}, retry {2}", from, ret, 300));
                    Thread.Sleep(100);//数字大きくなると...
                }
            }//while ret
        }//super.SendMessage

    }//class


}//namespace
