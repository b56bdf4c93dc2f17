/*
 * Hosts the settings window for automatic virtual desktops. It keeps a single instance in static
 * fields that other classes read. The static Show overloads create the window if needed and then
 * run Prepare, which copies Stgs.LsAuto into the working list LsAutoTmp and loads every control
 * from Stgs. A user close only hides the window. A real close, requested through CloseIf or by the
 * system, first writes the window bounds, the tab and the column layout back to Stgs. Sizes are
 * stored unscaled and pass through DpiScl when loaded and DpiUnS when saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;
using System.Windows.Forms;
using dllPInvoke = Library.NativeMethods;
using Library;
using static PlainDesktop.Program;

namespace PlainDesktop
{
	internal partial class AutoDesktop: Form
	{
		#region DataContract 用

		const string	SaveNameSpace	= "http://schemas.datacontract.org/2004/07/PlainDesktop";

		#endregion

		#region Static

		const string csTipBtReset	= "中ボタン、または Shift+ では\r\n表示したままリセットします。";
		const string csTipBtOk		= "中ボタン、または Shift+ では\r\n表示したまま値を適用します。";

		internal const string csTitle = "自動仮想デスクトップ";
		internal const string csProcName = "プロセス名 ";
		/// <summary>
		/// Sets both the count of placeholder entries in CmMatchColorNum and the length of the
		/// per-item color arrays. PrepareBody copies exactly indices 0 to 7, so a stored
		/// MatchColorNumA needs at least eight entries.
		/// </summary>
		private const int cnMatchColorNum = 8;

		internal static CAutoDtStgs	Stgs;				// 保存する設定
		internal static Stay		stay;

		static TooltipA				TipA => Program.TipA;

		/// <summary>
		/// Rebuilt by PrepareBody from copies of Stgs.LsAuto. Its order matches the rows of LvAuto,
		/// so a list view index also indexes this list, as AutoDesktopFormClosing relies on.
		/// </summary>
		List<CAutoItem>				LsAutoTmp;		// 編集するリスト
		/// <summary>
		/// Both arrays are taken in the constructor right after InitializeComponent, so they hold
		/// the designer layout from before AutoDesktopLoad applies any saved widths and order.
		/// </summary>
		readonly int[] lvAutoColOrderDefault;
		readonly int[] lvAutoColWidthDefault;
		readonly int PnUpperHeightDefault;
		/// <summary>
		/// Unscaled default client size, used only when no bounds were saved (Stgs.Bounds.Width
		/// &lt;= 0). It passes through DpiScl before use.
		/// </summary>
		const int cnWidthDefault = 730;
		const int cnHeightDefault = 630;
		DateTime					UpdateCmAutoItemsDate;
		bool						KeepOpenMenu;

		const string			csTipTpColor	= "ダブル・クリックで着色切替";

		static int				AtOffCount;
		/// <summary>
		/// Detected targets older than this time are discarded, as the original comment states.
		/// </summary>
		static DateTime			RemoveLsDetectItemLast;				// この日時より前の ColDetect.Target は破棄して消す

		static bool				LogUnread;
		static ToolStripItem	TsiDetClearAll;
		static ToolStripItem	TsiDetNoWin, TsiDetNoWinOld;

		#endregion

		#region Private

		static bool	AutoDesktopResizeBeginD;
		/// <summary>
		/// Difference between the form's client height and the tab control height, measured once in
		/// the constructor.
		/// </summary>
		static int	DeltaHeightClTcAuto;

		const string csPickColorKeyHelp	= "Enter： 色と位置を採取、または、キャンセル\r\nC： 色だけ間接採取（任意位置）\r\nEsc： キャンセル\r\n↑↓←→： 1 画素、Shift+ 10 画素、Ctrl+ 端へ移動\r\nP： 前回採取した位置へ移動\r\nF： 表示の色固定切替、Shift+ 固定色切替\r\nH： この説明表示切替";
		const string csPickImageKeyHelp	= "Enter： 画像と位置を採取、または、キャンセル\r\nI： 画像だけ間接採取（任意位置）\r\nEsc： キャンセル\r\n↑↓←→： 1 画素、Shift+ 10 画素、Ctrl+ 端へ移動\r\nP： 前回採取した位置へ移動、Shift+ サイズも戻す\r\nR： 画像サイズ設定\r\nB： 画像採取範囲表示切替、Shift+ 逆回り\r\nF： 表示の色固定切替、Shift+ 固定色切替\r\nH： この説明表示切替";

		int				AuiIndex;
		CAutoItem		Aui;
		EColorType		ColorTyp;
		CWin			PickImageWin;
		FmPickImage		fmPickImage;
		List<CWin>		LsWin;
		DateTime		EndHelp;
		string			HelpText;
		GroupBox[]		AutoGrs;
		GroupBox[]		OtherGrs;

		#endregion

		#region Controls

		System.ComponentModel.IContainer	components;
		ListView			LvAuto;
		ColumnHeader		ColName;
		ColumnHeader		ColMatchTitle;
		ColumnHeader		ColMatchClass;
		ColumnHeader		ColMatchSize;
		ColumnHeader		ColMatchLoc;
		ColumnHeader		ColMatchData;
		ColumnHeader		ColMatchPath;
		ColumnHeader		ColEntry;
		GroupBox			GrWindow;
		CheckBox			CxMatchLoc;
		Label				LaMatchLocation;
		TextBox				TbMatchPath;
		CheckBox			CxMatchSize;
		TextBox				TbMatchClass;
		CheckBox			CxMatchTitle;
		TextBox				TbMatchTitle;
		CheckBox			CxMatchClass;
		CheckBox			CxMatchData;
		Label				LaMatchSize;
		NumericUpDownB		NudMatchData;
		ComboBox			CmMatchData;
		NumericUpDownB		NudMatchY;
		NumericUpDownB		NudMatchX;
		ComboBox			CmMatchLoc;
		NumericUpDownB		NudMatchHeight;
		NumericUpDownB		NudMatchWidth;
		ComboBox			CmMatchSize;
		ComboBox			CmAutoEntry;
		Button				BtReset;
		Button				BtOk;
		Button				BtCancel;
		GroupBox			GrMode;
		RadioButton			RbModePatrol;
		RadioButton			RbModeWin;
		TabControl			TcAuto;
		TabPage				TpOther;
		TabPage				TpAuto;
		Button				BtAutoRemove;
		Label				LaDelayUnit;
		NumericUpDownB		NudDelay;
		Label				LaDelay;
		Label				LaIntervalUnit;
		NumericUpDownB		NudInterval;
		Label				LaInterval;
		internal ContextMenuStrip	CmsLvAuto;
		ToolStripMenuItem	TsmiUp;
		ToolStripMenuItem	TsmiDown;
		ToolStripSeparator	Tss0;
		ToolStripMenuItem	TsmiFitColWidthA;
		ToolStripMenuItem	TsmiFitColWidthB;
		ToolStripSeparator	Tss2;
		ToolStripMenuItem	TsmiResetColWidth;
		ToolStripMenuItem	TsmiResetColOrder;
		GroupBox			GrAutoExe;
		ComboBox			CmAutoSound;
		Button				BtAutoSound;
		CheckBox			CxAutoNotify;
		CheckBox			CxAutoTip;
		GroupBox			GrExecute;
		NumericUpDownB		NudDtNumber;
		TextBox				TbDtName;
		RadioButton			RbDtNumber;
		RadioButton			RbDtAll;
		RadioButton			RbDtName;
		Label				LaAutoEntry;
		GroupBox			GrExcept;
		Label				LaExceptUnit;
		NumericUpDownB		NudExceptShort;
		CheckBox			CxExceptMinimized;
		CheckBox			CxExceptShort;
		CheckBox			CxExceptHidden;
		TabPage				TpLog;
		CheckBox			CxLogDisp;
		RichTextBox			RtbLog;
		Label				LaAuto;
		ComboBox			CmErrorSound;
		Button				BtErrorSound;
		CheckBox			CxErrorNotify;
		CheckBox			CxErrorTip;
		Label				LaError;
		ColumnHeader		ColDesktop;
		Timer				TmLvAuto;
		RadioButton			RbDtCurrent;
		CheckBox			CxExceptMy;
		CheckBox			CxExceptNoTitle;
		CheckBox			CxMatchPath;
		Label				LaLogLines;
		NumericUpDownB		NudLogLines;
		Button				BtClearLog;
		CheckBox			CxAtOff;
		ColumnHeader		ColAtOff;
		ContextMenuStrip	CmsAutoDt;
		ToolStripMenuItem	TsmiClearDetect;
		ToolStripMenuItem	TsmiHelp;
		ToolStripMenuItem	TsmiOnOff;
		Label				LaDetecting;
		ToolStripMenuItem	TsmiLoad;
		ToolStripSeparator	Tss1;
		Label				LaOK;
		ToolStripMenuItem	TsmiLogWritable;
		Button				BtStatus;
		CheckBox			CxSavePage;
		Label				LaDurationUnit;
		NumericUpDownB		NudDuration;
		CheckBox			CxDuration;
		GroupBox			GrDetect;
		NumericUpDownB		NudDetKeep;
		Label				LaDetKeep;
		NumericUpDownB		NudDetInterval;
		Label				LaDetInterval;
		CheckBox			CxDetRemove;
		ComboBox			CmDetKeepUnit;
		ComboBox			CmDetIntervalUnit;
		RadioButton			RbDtNew;
		ToolStripMenuItem	TsmiLogViewChanged;
		RadioButton			RbDtLast;
		ColumnHeader		ColModify;
		ToolStripMenuItem	TsmiLogFold;
		Splitter			SpAuto;
		Panel				PnLower;
		Panel				PnUpper;
		NumericUpDownB		NudMatchColorY;
		NumericUpDownB		NudMatchColorX;
		Label				LaMatchColor;
		CheckBox			CxMatchColor;
		ComboBox			CmMatchColor;
		ColumnHeader		ColMatchColor;
		CheckBox			CxModeAuto;
		ComboBox			CmMatchColorNum;
		PictureBox			PbMatchImage;
		NumericUpDownB		NudMatchImageSize;
		ContextMenuStrip	CmsMatchImage;
		Label				LaPickResult;
		Label				LaMatchImageSize;
		GroupBox			GrRunCmd;
		GroupBox			GrDtSet;
		TextBox				TbRunCmd;
		CheckBox			CxRunCmdMin;
		CheckBox			CxRunCmd;
		ColumnHeader		ColRunCmd;
		Panel				panel1;
		Label				LaRunCmd;
		ToolStripMenuItem	TsmiLogCopy;
		ToolStripMenuItem	TsmiDateFormat;
		ToolStripSeparator	Tss3;

		#endregion
		#region Internal

		/// <summary>
		/// slog controls whether start-up entries are written to the log. In develop mode it also
		/// logs the Windows boot time and how long ago that was.
		/// </summary>
		internal AutoDesktop(bool slog)
		{
			InitializeComponent();
			SetForDpiScaling(this);
			// Right after SetForDpiScaling, these three sizes are passed through DpiUnS, so their
			// designer values are not left scaled.
			LaDetecting.Width  = DpiUnS(LaDetecting.Width);
			LaDetecting.Height = DpiUnS(LaDetecting.Height);
			RtbLog.Height = DpiUnS(RtbLog.Height);

			// Registers this instance wherever it is looked up. CloseIf clears the same four
			// references, so the next Show builds a fresh form.
			This = this;
			Program.AutoDt = this;
			Stay.AutoDt = this;
			DesktopPanel.AutoDt = this;
			PnUpperHeightDefault = DpiScl(PnUpper.Height);
			Text = "自動仮想デスクトップ設定";
			SetCmsMatchImage();
			BtStatus.Visible = Stgs.StatusButton;

			// レイアウト設定時点の項目幅と表示順を記録しておく
			{
				int n = LvAuto.Columns.Count;
				lvAutoColWidthDefault = new int[n];
				lvAutoColOrderDefault = new int[n];
				for(int i = 0; i < n; i ++)
				{
					ColumnHeader c = LvAuto.Columns[i];
					lvAutoColWidthDefault[i] = c.Width;
					lvAutoColOrderDefault[i] = c.DisplayIndex;
				}
			}
			DeltaHeightClTcAuto = ClientSize.Height - TcAuto.Height;
			// Only empty entries are added here, one per color slot, so the combo's item count
			// matches cnMatchColorNum.
			for(int i = 0; i < cnMatchColorNum; i ++)
				CmMatchColorNum.Items.Add("");
			loMenuAddAndSet(new ContextMenuStrip[] { CmsAutoDt, CmsLvAuto });
			Icon = Program.IconApp;
			// The "created by me" exclusion box starts hidden when that exclusion is already
			// active. Double-clicking the exclusion group toggles its visibility by hand.
			CxExceptMy.Visible = Stgs != null && ! Stgs.Except.HasFlag(EExcept.My);
			GrExcept.DoubleClick += (s, e) =>
			{
				CxExceptMy.Visible = ! CxExceptMy.Visible;
			};
			foreach(ComboBox cb in new ComboBox[]{CmAutoSound, CmErrorSound})
			{
				// Entry 0 means no sound, so Library.Sound.saSound[i] sits at combo index i + 1.
				cb.Items.Add(" 音を出さない");
				cb.Items.AddRange(Library.Sound.saSound);
			}
			// The tab chosen at the last close is restored only under the Full save mode.
			if(Stgs.SaveTabPage == EAutoSaveTabPage.Full) TcAuto.SelectedIndex = Stgs.TabPage;

			SetLaDetecting();
			TsmiLogFold.Checked = Stgs.LogFold;
			RtbLog.WordWrap = Stgs.LogFold;
			RtbLog.SelectionHangingIndent	= 16;
			RtbLog.SelectionIndent			= 5;
			TsmiLogWritable.Checked			= Stgs.LogWritable;
			RtbLog.ReadOnly					= ! Stgs.LogWritable;
			TsmiLogViewChanged.Visible			= Program.develop;
			TsmiLogViewChanged.Checked			= Stgs.LogViewChanged;

			// In automatic mode the patrol flag is not taken from the saved value. It is
			// recomputed from the current item list.
			if(Stgs.ModeAuto) Stgs.ModePatrol = IsModePatrol(Stgs.LsAuto);

			if(slog)
			{
				if(develop)
				{
					DateTime dateBoot	= DateBoot;
					TimeSpan spanBoot	= DateTime.Now - dateBoot;
					Log($"Windows 起動日時 {dateBoot}（{Util.SpanStr( spanBoot, 'j', 2, false)}前）", ELog.Develop);
				}
				WriteStartLog();
			}
			TsmiOnOff.DropDownItemClicked
				+= new ToolStripItemClickedEventHandler(TsmiAutoOnOffDropDownItemClicked);
			TsmiClearDetect.DropDownItemClicked
				+= new ToolStripItemClickedEventHandler(TsmiAutoClearDropDownItemClicked);
			PbMatchImage.BackColor = Stgs.ImageBackColor;
			if(Stgs.GrTranspAuto)  SetGroupBoxTransp(TpAuto, true);
			if(Stgs.GrTranspOther) SetGroupBoxTransp(TpOther, true);

			TpAuto.ToolTipText = csTipTpColor;
		}

		/// <summary>
		/// Swallows every key press, so the combo changes only by choosing from its list.
		/// </summary>
		void CmAutoEntryKeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Index -1 clears the item editor. The last entry is not a window: it rebuilds the combo
		/// through UpdateCmAutoItems(true) and then clears the selection. With 5 entries, choosing
		/// index 4 refreshes, and choosing 0 to 3 adds an item. Because the delay task starts
		/// before the update and is waited on after it, the refresh takes at least 500 ms.
		/// </summary>
		void CmAutoEntrySelectedIndexChanged(object sender, EventArgs e)
		{
			if(IgnoreEvent) return;
			int n = CmAutoEntry.SelectedIndex;
			if(n == -1)
			{
				SetAutoItemControls(-1);
				return;
			}
			if(n == CmAutoEntry.Items.Count - 1)
			{
				Task w = Util.Delay(500);
				UpdateCmAutoItems(true);
				w.Wait();
				CmAutoEntry.SelectedIndex = -1;
				return;
			}
			// A row that was added becomes focused, selected and scrolled into view, so the editor
			// shows the new item.
			var i = AddAutoItem(n, CmAutoEntry.Text);
			if(i != null)
			{
				LvAuto.Focus();
				i.Selected = i.Focused = true;
				LvAuto.EnsureVisible(i.Index);
			}
		}

		/// <summary>
		/// Applies the saved bounds and column layout, then the tooltips and layout. IgnoreEvent is
		/// cleared only at the end, so handlers such as CmAutoEntrySelectedIndexChanged react only
		/// once loading is complete.
		/// </summary>
		void AutoDesktopLoad(object sender, EventArgs e)
		{
			if(NumericUpDownB.UseTbNumeric) NumericUpDownB.SetTbNumberRecur(this, true);
			if(Stgs.Bounds.Width <= 0)
			{
				Size = new Size(DpiScl(cnWidthDefault), DpiScl(cnHeightDefault));
			}else
			{
				// Saved X and Y are used as they are, while width and height are scaled when
				// DpiScaling is on. A saved PnUpperHeight of 0 leaves the designer height, and any
				// other value is raised to at least the panel's minimum height.
				StartPosition	= FormStartPosition.Manual;
				ref Rectangle r	= ref Stgs.Bounds;
				Bounds			= DpiScaling
									? new Rectangle(r.X, r.Y, DpiScl(r.Width), DpiScl(r.Height))
									: r;
				int				n		= DpiScl(Stgs.PnUpperHeight);
				if(n != 0) PnUpper.Height = Math.Max( PnUpper.MinimumSize.Height, n);
			}
			CAutoList alsl		= Stgs.AutoList;
			// Saved widths are applied only when their count equals the current column count, so a
			// layout saved for a different set of columns is ignored.
			if(alsl != null && alsl.ColWidth != null && alsl.ColWidth.Length == LvAuto.Columns.Count)
			{
				for(int i = 0; i < LvAuto.Columns.Count; i ++)
				{
					ColumnHeader c = LvAuto.Columns[i];
					c.Width			= DpiScl(alsl.ColWidth[i]);
					c.DisplayIndex	= alsl.ColOrder[i];
				}
			}
			SetTooltip();
			DoLayout();
			IgnoreEvent = false;
		}

		void AutoDesktopShown(object sender, EventArgs e)
		{
			// Runs after the form is first shown, once its bounds have been applied.
			ReviseLocation();
		}

		/// <summary>
		/// The selected item's Entry time is always remembered, or DateTime.MinValue when nothing
		/// is selected, so PrepareBody can select it again next time.
		/// </summary>
		void AutoDesktopFormClosing(object sender, FormClosingEventArgs e)
		{
			int n			= LvAutoSelectedIndex();
			Stgs.Item		= n < 0 ? DateTime.MinValue : LsAutoTmp[n].Entry;
			if(CloseReq || e.CloseReason != CloseReason.UserClosing)
			{
				ref Rectangle r	= ref Stgs.Bounds;
				// When the form is minimized or maximized, RestoreBounds is saved, so the next
				// load restores the normal-state rectangle.
				r				= WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
				r.Width			= DpiUnS(r.Width);
				r.Height		= DpiUnS(r.Height);
				Stgs.TabPage	= TcAuto.SelectedIndex;
				Stgs.PnUpperHeight = DpiUnS(PnUpper.Height);

				ref CAutoList	alsl	= ref Stgs.AutoList;
				int				nc		= LvAuto.Columns.Count;
				// The saved layout arrays are replaced when their length no longer matches the
				// column count. This keeps them in step with the count check in AutoDesktopLoad.
				if(alsl == null || alsl.ColWidth.Length != nc) alsl = new CAutoList {ColWidth = new int[nc], ColOrder = new int[nc]};
				ListView.ColumnHeaderCollection	chs = LvAuto.Columns;
				for(int i = 0; i < nc; i ++)
				{
					alsl.ColWidth[i]	= DpiUnS(chs[i].Width);
					alsl.ColOrder[i]	= chs[i].DisplayIndex;
				}
			}else
			{
				// For an ordinary user close the form only hides and the close is cancelled. The
				// instance and its edits survive, and the busy flag for the settings command is
				// cleared so the command can run again.
				Hide();
				TipA.HideAndCancel();
				cmdBusy[(int)ECmd.AutoStgs] = false;
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Opens the form to build an item from the given window. Prepare switches to the automatic
		/// tab and adds an entry for it.
		/// </summary>
		static internal void Show(IntPtr hWnd)
		{
			NewIfAndShow();
			This.Prepare(hWnd);
		}

		/// <summary>
		/// Selects the tab whose Name equals pageName. When no tab matches, the current tab stays
		/// selected.
		/// </summary>
		static internal void Show(string pageName)
		{
			NewIfAndShow();
			TabControl tc = This.TcAuto;
			foreach(TabPage tp in tc.TabPages)
				if(tp.Name == pageName)
				{
					tc.SelectedTab = tp;
					break;
				}
			This.Prepare(IntPtr.Zero);
		}

		/// <summary>
		/// The constructor stores the new instance in This, so the object created here is reached
		/// through This. Returns whether a new instance was made, whether the form was activated or
		/// shown.
		/// </summary>
		static private bool NewIfAndShow()
		{
			bool bNew = This == null;
			if(bNew) new AutoDesktop(true);
			if(This.Visible)
			{
				This.Activate();
				return bNew;
			}
			This.Show();
			return bNew;
		}

		private void Prepare(IntPtr hWnd)
		{
			PrepareBody(hWnd);
			SetAutoDesktopText(false);
		}

		/// <summary>
		/// Each call discards earlier unapplied edits by rebuilding LsAutoTmp and every control
		/// from Stgs.
		/// </summary>
		private void PrepareBody(IntPtr hWnd)
		{
			LsAutoTmp = new List<CAutoItem>();
			if(Stgs.LsAuto != null)
				foreach(CAutoItem ai in Stgs.LsAuto)
				{
					// A zero image width is replaced with 16 by 16 on the stored item itself,
					// before it is cloned, so the stored settings change too.
					if(ai.MatchImageSize.Width == 0) ai.MatchImageSize = new Size(16,16);
					var aic			= ai.Clone();
					// The color entries and the bitmap are cloned one by one. Editing the copy
					// then leaves the stored item's color objects and image untouched.
					if(ai.MatchColorNumA != null)
					{
						aic.MatchColorNumA		= new CAutoColorItem[cnMatchColorNum];
						for(int i = 0; i < cnMatchColorNum; i ++)
							aic.MatchColorNumA[i] = ai.MatchColorNumA[i].Clone();
					}
					if(ai.MatchImageBmp != null) aic.MatchImageBmp = (Bitmap)ai.MatchImageBmp.Clone();
					LsAutoTmp.Add(aic);
				}

			if(hWnd != IntPtr.Zero)
				TcAuto.SelectedTab = TpAuto;
			// The window combo is refreshed only when the automatic tab is showing. When starting
			// from a window, that tab was selected on the line above.
			if(TcAuto.SelectedTab == TpAuto)
				UpdateCmAutoItems(hWnd != IntPtr.Zero);

			LvAuto.Items.Clear();
			foreach(CAutoItem ai in LsAutoTmp)
				LvAuto.Items.Add(new ListViewItem(LvAutoSubItems(ai))).Checked = ai.IsOn;
			LvAuto.SelectedIndices.Clear();
			// The remembered item is looked up by its Entry time only when no window was given. If
			// it is not found, or a window was given, nothing is selected and the editor is
			// cleared.
			int n = hWnd==IntPtr.Zero && Stgs.Item != DateTime.MinValue
					? LsAutoTmp.FindIndex( a => a.Entry == Stgs.Item) : -1;
			if(n >= 0)
			{
				LvAuto.Items[n].Selected = true;
				LvAuto.EnsureVisible(n);
			}else
				SetAutoItemControls(-1);

			CxModeAuto.Checked = Stgs.ModeAuto;
			if(CxModeAuto.Checked) SetModeAuto();
			else (Stgs.ModePatrol ? RbModePatrol : RbModeWin).Checked = true;
			NudDelay.Value		= Stgs.WinDelay;
			CxDuration.Checked	= Stgs.WinDurationOn;
			NudDuration.Value	= Stgs.WinDuration;
			SetNudDurationEnabled();
			NudInterval.Value	= Stgs.PatrolInterval;
			SetNudIntervalEnabled();

			CxExceptNoTitle.Checked			= Stgs.Except.HasFlag(EExcept.NoTitle);
			CxExceptMinimized.Checked		= Stgs.Except.HasFlag(EExcept.Minimized);
			CxExceptShort.Checked			= Stgs.Except.HasFlag(EExcept.Short);
			NudExceptShort.Value			= Stgs.ExceptShort;
			NudExceptShort.Enabled			= CxExceptShort.Checked;
			CxExceptHidden.Checked			= Stgs.Except.HasFlag(EExcept.Hidden);
			CxExceptMy.Checked				= Stgs.Except.HasFlag(EExcept.My);
			CxAutoTip.Checked				= Stgs.AtAuto.HasFlag(EAtAuto.Tip);
			CxAutoNotify.Checked			= Stgs.AtAuto.HasFlag(EAtAuto.Notify);
			CxErrorTip.Checked				= Stgs.AtError.HasFlag(EAtAuto.Tip);
			CxErrorNotify.Checked			= Stgs.AtError.HasFlag(EAtAuto.Notify);

			foreach(ComboBox cb in new ComboBox[]{CmAutoSound, CmErrorSound})
			{
				string	s				= cb == CmAutoSound ? Stgs.AtAutoSound : Stgs.AtErrorSound;
				// A sound name not found in saSound, or a null name, gives -1 here, and -1 + 1
				// selects index 0, the no-sound entry.
				int i				= s == null ? -1 : Array.FindIndex( Library.Sound.saSound, se => se == s);
				if(Stgs.SoundMonitor) cb.Enabled = false;
				cb.SelectedIndex		= i + 1;
				cb.Enabled				= true;
			}
			SetBtAutoSound();

			CxDetRemove.Checked				= Stgs.RemoveLsDetectItem;
			SetDetIntervalEnabled();
			SetNudCmTime(NudDetInterval, CmDetIntervalUnit, Stgs.DetectInterval, Stgs.DetectIntervalUnit);
			SetNudCmTime(NudDetKeep, CmDetKeepUnit, Stgs.DetectKeep, Stgs.DetectKeepUnit);

			// The three save modes map to the three check states: No is unchecked, UntilExit is
			// indeterminate, and any other value is checked.
			CxSavePage.CheckState			= Stgs.SaveTabPage == EAutoSaveTabPage.No ? CheckState.Unchecked
				: Stgs.SaveTabPage == EAutoSaveTabPage.UntilExit ? CheckState.Indeterminate : CheckState.Checked;

			NudLogLines.Value				= Stgs.LogLines;
			bool bBk						= Stgs.LogDisp.HasFlag(ELogDisp.Color);
			bool bFr						= Stgs.LogDisp.HasFlag(ELogDisp.Text);
			// Both flags give indeterminate and Color alone gives checked. Text alone, or neither
			// flag, gives unchecked.
			CxLogDisp.CheckState			= bBk && bFr ? CheckState.Indeterminate :
									bBk ? CheckState.Checked : CheckState.Unchecked;


			if(hWnd == IntPtr.Zero)
			{
				// Without a window and with tab saving off, the automatic tab is always the one
				// shown.
				if(Stgs.SaveTabPage == EAutoSaveTabPage.No)
					TcAuto.SelectedTab = TpAuto;
				return;
			}
			// ウインドウから開始
			if(! dllPInvoke.IsWindow(hWnd))
			{
				MsgBoxA.MBox(this, $"ウインドウ 0x{hWnd.ToString("X")} は無くなりました。このウインドウを元にして自動仮想デスクトップの項目を追加できません。");
				return;
			}
			// The loop stops one short of the end because the last combo entry is the refresh
			// entry, not a window.
			n = -1;
			ComboBox.ObjectCollection oc = CmAutoEntry.Items;
			for(int i = 0; i < oc.Count - 1; i ++)		// 未選択と巡回を考慮
				if(oc[i] is CWin w && w.hWnd == hWnd)
				{
					n = i;
					break;
				}
			// A window that is still open but not listed in the combo was filtered out as an
			// excluded window.
			if(n == -1)
			{
				MsgBoxA.MBox(this, $"ウインドウ 0x{hWnd.ToString("X")} は、除外ウインドウに該当します。このウインドウを元にして自動仮想デスクトップの項目を追加できません。");
				return;
			}
			// The selection is set while events are ignored, so the change handler does not also
			// add an item. The item is then added once, directly below.
			IgnoreEvent = true;
			CmAutoEntry.SelectedIndex = n;
			IgnoreEvent = false;
			ListViewItem lvi = AddAutoItem(n, CmAutoEntry.Items[n].ToString());
			if(lvi != null)
			{
				lvi.Selected = true;
				lvi.EnsureVisible();
			}
		}

		private void SetTooltip()
		{
			TipA.SetTooltip(BtReset , csTipBtReset);
			TipA.SetTooltip(BtCancel, "中ボタン、または Shift+ では\r\n表示したままにします。");
			TipA.SetTooltip(BtOk    , csTipBtOk);

			if(develop) TipA.SetTooltip(LaAutoEntry, "DEV Shift+Click 選択解除");

			string s;
			s = "☑ 完全に一致\r\n▣ 正規表現に合致";
			TipA.SetTooltip(CxMatchTitle	, s); // LVA_TITLE
			TipA.SetTooltip(CxMatchClass	, s); // LVA_CLASS
			TipA.SetTooltip(CxMatchPath		, "☑ 完全に一致（推奨）\r\n▣ 正規表現に合致");
			TipA.SetTooltip(CxMatchData		, "Window user data.\r\n(GWLP_USERDATA)");
			TipA.SetTooltip(CxMatchSize		, "設定時は「" + GrExcept.Text + "」のサイズに関する設定に注意");
			TipA.SetTooltip(CxMatchColor	, "☑ 直接取得\r\n▣ 間接取得\r\nShift+ 複数色切替\nCtrl+ 画像切替");
			TipA.SetTooltip(PbMatchImage	, "クリック：画像取得\n右クリック：画像設定");

			s = "内部(クライアント領域)座標を指定";
			TipA.SetTooltip(NudMatchColorX	, s);
			TipA.SetTooltip(NudMatchColorY	, s);

			TipA.SetTooltip(RbDtCurrent	, "全てへの表示を解除");
			TipA.SetTooltip(RbDtNew		, "新規に作成してそこに表示");
			// The DEVENV line about commands starting with Test is added only in develop mode.
			TipA.SetTooltip(TbRunCmd	, (Program.develop ?  "DEVENV 先頭が Test では非実行\r\n" : "" )
										+ "パスにスペースを含む場合は \" で括る\r\n"
										+ "使用可能変数： HWnd, HWndH, PId, TId,\r\n"
										+ "PName, File, VDt, VDtGuid, VDtName,\r\n"
										+ "Name, Entry, EntryS, Modify, ModifyS");
			TipA.SetTooltip(CxExceptMy,		Program.myName + " が作成");

			s = "音確認";
			TipA.SetTooltip(BtAutoSound , s);
			TipA.SetTooltip(BtErrorSound, s);

			TipA.SetTooltip(CxDetRemove, "対象ウインドウの削除から保持時間を\n経過した項目を削除します。");

			TipA.SetTooltip(CxSavePage, "□ 記憶しない\n▣ 終了まで記憶\n☑ 記憶する");

			TipA.SetTooltip(CxLogDisp, "□ 文字列\r\n☑ 色で区別\r\n▣  両方\r\n");
			// The figures 100 and 1000 are written directly into this text, so it does not follow
			// the real limit if that changes.
			TipA.SetTooltip(LaLogLines, $"保持量は 1 行 {100} 文字で換算して\r\n"
									+ $"文字数で制限。既定は {1000:#,0} 行。");
			TipA.SetTooltip(BtStatus, "巡回状況を記録する。修飾なしまたは\nAlt+ で最新の値、Shift+ で開始から\nCtrl+ で起動から、中ボタンでは全て\nAlt+ 中ボタンで最新を巡回毎切替");

			TipA.SetTooltip(TsmiLogCopy, "Shift+ で書式付き\r\nCtrl+ で全行");
			TipA.SetTooltip(TsmiLogFold, "横スクロールを不要にする");
			TipA.SetTooltip(TsmiLoad, "未適用の変更を破棄します。");
			TipA.SetTooltip(TsmiLogViewChanged, "ViewVirtualDesktopChanged() を記録する\r\nShift+ この項目非表示\r\n(再表示は再起動)");
		}

		/// <summary>
		/// Setting CloseReq makes AutoDesktopFormClosing save the layout and let the close go
		/// through instead of hiding. The static references are cleared afterwards, so a later Show
		/// constructs a new form.
		/// </summary>
		internal static void CloseIf()
		{
			if(This == null) return;
			CloseReq = true;
			This.Close();
			This			= null;
			Stay.AutoDt		= null;
			DesktopPanel.AutoDt	= null;
		}

		#endregion
	}
}
