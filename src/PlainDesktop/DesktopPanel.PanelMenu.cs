/*
 * Handles clicks and mouse-ups on the desktop panel: the panel context menu, the auto-switch,
 * create, remove, keep and task-view buttons, the hide timer, and the opening of the per-button
 * menu. Most menu branches toggle a flag on oSave or BtConfig and set bUpdate when the panel must
 * be rebuilt. The shared tail then calls UpdateDesktopPanel and SetToolStripItem, and any branch
 * that returns early skips both. Button handlers branch on the mouse button, Shift or Control, and
 * oSave.DtStgsMode, which picks MyDtItem's list or the system desktops through
 * Program.VDManagerInternal. bKeep is set true around modal dialogs, and the hide timer and
 * mouse-leave handler only hide the panel while it is false.
 */
using System;
using System.Runtime.InteropServices;
using VirtualDesktop;

/*
 *  DesktopPanel
 */
namespace PlainDesktop
{
	partial class DesktopPanel
	{
		/*
         *  cmsPanel_ItemClicked（パネルのコンテキストメニュー）
         */
		private void cmsPanelItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			// Every branch below compares this item by reference against the menu fields, so an
			// item that matches none falls straight to the shared tail.
			System.Windows.Forms.ToolStripItem fc = e.ClickedItem;
			// Set by branches whose change affects button layout or colours; only branches that
			// reach the end of the method act on it.
			bool bUpdate = false;

			/*
             *  パネルの表示を変更する項目
             *      ToolStripSeparator クラスにはイベントがない。TsmiSep... は表示テストのためにある？
             */
			if(fc == tsmiDtView || fc == tsmiWidthMax ||		// Checked 変化後の項目
               fc == tsmiDtButton || fc == tsmiBtTextAlignment || fc == tsmiBtSizeMin || fc == tsmiBtTextCurrentDt ||
               fc == tsmiNamelessHeader || fc == tsmiAdjust || fc == tsmiDtIconRefresh ||
               fc == tsmiDtIconHidePos ||
               fc is System.Windows.Forms.ToolStripSeparator)
			{
				// Clicks on these items and on any separator end here, so neither
				// UpdateDesktopPanel nor SetToolStripItem runs for them.
				return;
			}

			/*
             *  すべての既定
             */
			if(fc == tsmiSwitchDefault)
			{
				// Only turning the default view on reapplies the view at once; turning it off
				// leaves the current background until something else applies a view.
				oSave.SwitchDefaultView ^= true;
				if(oSave.SwitchDefaultView)
				{
					this.ApplyDesktopView();
				}
			}

			/*
             *  現在の表示をすべての既定に
             */
			else if(fc == this.tsmiViewSetDefault)
			{
				// Stores the current view as the default; bUpdate redraws buttons because
				// SetButtonView shows oDefaultView for desktops without their own view when
				// SwitchDefaultView is on.
				this.oDefaultView = CurrentDesktopView(true, false);
				bUpdate = true;
			}

			/*
             *  全画面固定色
             */
			else if(fc == this.tsmiViewColorDefaultSelect || fc == tsmiViewColorDefaultInput)
			{
				// The menu is closed before the modal colour dialog opens.
				cmsPanel.Close();
				// The dialog starts from the existing default when that is a colour, otherwise
				// from Program.DesktopColor.
				CColor rColor = this.oDefaultView as CColor ?? this.NewColor(Program.DesktopColor.ToArgb());
				// The boolean picks input mode for tsmiViewColorDefaultInput and select mode for
				// the other item; a null result means the dialog was cancelled.
				CColor rSetColor = this.InputSelectColor(fc == this.tsmiViewColorDefaultInput, rColor,
						"既定のデスクトップ背景色", false);
				if(rSetColor == null)
				{
					// A cancelled dialog leaves oDefaultView unchanged and skips the shared tail.
					return;
				}
				this.oDefaultView = rSetColor;
				var rDesktop = GetDesktop(Program.CurrentDesktopGuid);
				// The new default is visible now only when the current desktop has no view of its
				// own, so only then is it applied at once.
				if(rDesktop == null || rDesktop.View == null)
				{
					this.ApplyDesktopView();
				}
				bUpdate = true;
			}

			/*
             *  全画面固定画像
             */
			else if(fc == this.tsmiViewImageDefault)
			{
				cmsPanel.Close();
				var rImage = this.oDefaultView as CImage;
				// bKeep is forced true while the file dialog is open so the panel is not hidden
				// under it, then its prior value is restored whatever the result.
				bool bKeepPrev = bKeep;
				bKeep = true;
				CImage rSetFile = SelectImage(this, rImage, "既定のデスクトップ背景画像", false);
				bKeep = bKeepPrev;
				if(rSetFile == null)
				{
					return;
				}
				this.oDefaultView = rSetFile;
				var rDesktop = GetDesktop(Program.CurrentDesktopGuid);
				if(rDesktop == null || rDesktop.View == null)
				{
					this.ApplyDesktopView();
				}
				bUpdate = true;
			}

			/*
             *  表示の自動設定
             */
			else if(fc == this.tsmiViewSetAuto)
			{
				oSave.SetViewAuto ^= true;
			}

			/*
             *  アニメーションを無効にする
             */
			else if(fc == tsmiDisableAnimation)
			{
				// The Animation flag changes only when SetAnimation reports success, so a failed
				// call leaves it as it was.
				bool bSetAnimation = !Animation;
				if(this.SetAnimation(bSetAnimation))
				{
					Animation = bSetAnimation;
				}
			}

			/*
             *  色抽出したら画像にして渡す
             */
			else if(fc == tsmiColorToImage)
			{
				oSave.ColorToImage ^= true;
			}

			/*
             *  すべての表示を初期状態に戻す
             */
			else if(fc == this.tsmiViewResetAll)
			{
				var rDesktop = loDtButton[Program.CurrentDesktopIndex].Desktop;
				// Captures whether the current desktop had its own view before the loop below
				// clears every view.
				object rView = (rDesktop == null || rDesktop.View == null) ? null : rDesktop.View;
				// Walks the first Program.DesktopCount entries of loDtButton and clears each view;
				// entries with no desktop are skipped.
				for(int i = 0; i < Program.DesktopCount; i++)
				{
					var rButton = loDtButton[i];
					var rDtw = rButton.Desktop;
					if(rDtw != null)
					{
						rDtw.View = null;
					}
				}
				// The view is reapplied only if the current desktop's own view was removed;
				// otherwise the screen already shows the default.
				if(rView != null)
				{
					this.ApplyDesktopView();
				}
				bUpdate = true;
			}

			// *** アイコン ***

			/*
             *  表示を各デスクトップに(DtDesktop.CItem) *** 共有メニュー
             */
			else if(fc == tsmiIconEachDt)
			{
				// SetIconEachDt receives the inverted EachDt flag, and the return skips the shared
				// tail.
				this.SetIconEachDt(!oSave.DtIcon.EachDt, true);
				return;
			}

			/*
             *  アイコンの個別非表示を有効にする
             */
			else if(fc == tsmiDtIconHideMenu)
			{
				bool bSetHide = !oSave.DtIcon.Hide;
				// Only enabling, and only when Program.Late16299 is set, asks for confirmation;
				// Cancel leaves Hide unchanged.
				if(bSetHide && Program.Late16299)
				{
					cmsPanel.Close();
					if(Library.MsgBoxA.MBox(this, "使用している Windows バージョンの制限により、アイコンの個別非表示には制限があります。詳しくは説明書で説明します。" + "\r\n\r\n" + "個別非表示を有効にしますか。", Library.MsgBoxA.MBBtns.OKCancel) != System.Windows.Forms.DialogResult.OK)
					{
						return;
					}
				}
				oSave.DtIcon.Hide = bSetHide;
				// The panel is rebuilt only when ShowTipDetail is on.
				if(Program.oSave.ShowTipDetail)
				{
					bUpdate = true;
				}
			}

			/*
             *  位置を各デスクトップに (DtDesktop.CItem)*** 共有メニュー
             */
			else if(fc == tsmiDtIconLayout)
			{
				// The check runs only when EachDtLayout is being turned on and
				// DtIcon.IsAutoArrange returns true.
				if(!oSave.DtIcon.EachDtLayout && DtIcon.IsAutoArrange())
				{
					cmsPanel.Close();
					string stMenu = "「" + MenuText(tsmiDtIconLayout) + "」";
					string stMsg = "Explorer の「アイコンの自動整列」が設定されているため" + stMenu + "を有効にしてもアイコンを配置できません。再試行しますか？" + "\r\n\r\n" + "［はい(Y)］再度自動整列の解除を確認する" + "\r\n" + "［いいえ(N)］強制的に" + stMenu + "を設定する" + "\r\n" + "［キャンセル］キャンセルする" + "\r\n\r\n" + "アイコンの自動整列を解除するには、デスクトップを右クリックして「表示(V)」→「✓ アイコンの自動整列(A)」を選びます。";
					// Yes re-tests auto-arrange and leaves the loop once it is off, otherwise asks
					// again; No leaves the loop and forces the toggle; Cancel or closing the box
					// returns with the flag unchanged.
					for(; ; )
					{
						var rMsgRes = Library.MsgBoxA.MBox(this, stMsg, Library.MsgBoxA.MBBtns.YesNoCancel);
						if(rMsgRes == System.Windows.Forms.DialogResult.No)
						{
							break;
						}
						if(rMsgRes != System.Windows.Forms.DialogResult.Yes)
						{
							return;
						}
						if(!DtIcon.IsAutoArrange())
						{
							break;
						}
					}
				}
				// Reached after the loop breaks, or directly when no check was needed.
				oSave.DtIcon.EachDtLayout ^= true;
			}

			/*
             *  サイズを各デスクトップに (DtDesktop.CItem)*** 共有メニュー
             */
			else if(fc == tsmiDtIconSize)
			{
				oSave.DtIcon.EachDtSize ^= true;
			}

			/*
             *  形式を各デスクトップに
             */
			else if(fc == tsmiDtIconStyle)
			{
				oSave.DtIcon.EachDtStyle ^= true;
			}

			/*
             *  再配置時に位置を保存 (DtDesktop.CItem)*** 共有メニュー
             */
			else if(fc == tsmiRefreshLayout)
			{
				oSave.DtIcon.RefreshLayout ^= true;
			}

			/*
             *  再配置時にサイズを保存
             */
			else if(fc == tsmiRefreshSize)
			{
				oSave.DtIcon.RefreshSize ^= true;
			}

			/*
             *  再配置時に名前を保存
             */
			else if(fc == tsmiRefreshName)
			{
				oSave.DtIcon.RefreshName ^= true;
			}

			/*
             *  再配置ボタン
             */
			else if(fc == tsmiRefreshNow)
			{
				cmsPanel.Close();
				DtIcon.Refresh();
			}

			/*
             *  再現時の配置に注意を残す
             */
			else if(fc == this.tsmiDtIconWarn)
			{
				// The argument is true when any of the three warning flags is off and false only
				// when all three are on.
				this.SetDtIconWarn(!oSave.DtIcon.WarnLineup || !oSave.DtIcon.WarnMultiLine || !oSave.DtIcon.WarnOutArea);
			}

			/*
             *  アイコンの配置隙間を設定する
             */
			else if(fc == this.tsmiDtIconDistSet)
			{
				this.ReadDtIconDistance();
			}

			/*
             *  アイコン名の行数を設定する
             */
			else if(fc == tsmiDtIconName1)
			{
				// Each of the four items writes its own line count, from 1 to 4, directly.
				oSave.DtIcon.NameLines = 1;
			}
			else if(fc == tsmiDtIconName2)
			{
				oSave.DtIcon.NameLines = 2;
			}
			else if(fc == tsmiDtIconName3)
			{
				oSave.DtIcon.NameLines = 3;
			}
			else if(fc == tsmiDtIconName4)
			{
				oSave.DtIcon.NameLines = 4;
			}

			/*
             *  アイコンの配置境界をピクセルで設定する
             */
			else if(fc == tsmiDtIconOfsSet)
			{
				this.ReadDtIconGridOffset();
			}

			/*
             *  ボタンの幅の上限
             */
			else if(fc == tsmiWidthMaxSet)
			{
				// ReadWidthMax decides through the ref parameter whether the panel is rebuilt.
				this.ReadWidthMax(ref bUpdate);
			}

			/*
             *  ボタンの幅の下限(TsmiBtSizeMin 共有メニュー)
             */
			else if(fc == tsmiBtSizeMinSet)
			{
				this.ReadBtSizeMin(tstbBtSizeMin.Text, ref bUpdate);
			}

			/*
             *  ボタンの背景(TsmiBt) *** 共有メニュー
             */
			else if(fc == this.tsmiDtBtImage || fc == this.tsmiDtBtColor || fc == this.tsmiDtBtNone)
			{
				// The nested conditional maps the three items to Image, Color or None; the return
				// skips the shared tail.
				this.SetDtBtBack(fc == this.tsmiDtBtImage ? EDtBtBack.Image : fc == this.tsmiDtBtColor ? EDtBtBack.Color : EDtBtBack.None);
				return;
			}

			/*
             *  表示している番号もしくは名前
             */
			else if(fc == tsmiBtNameShow)
			{
				this.SwitchBtNameShow();
				return;
			}

			/*
             *  文字を縁取る(TsmiBtText) *** 共有メニュー
             */
			else if(fc == tsmiBtTextEdge)
			{
				BtConfig.TextEdge ^= true;
				// BtTextEdge mirrors the toggled flag, and every button is refreshed so its text
				// is redrawn with or without the edge.
				BtTextEdge.Edge = BtConfig.TextEdge ? Library.ButtonA.ETextEdge.Edge : Library.ButtonA.ETextEdge.None;
				for(int i = 0; i < loDtButton.Count; i++)
				{
					loDtButton[i].Button.Refresh();
				}
			}

			/*
             *  文字の抜き部分を現在のボタン背景色に
             */
			else if(fc == tsmiBtTextBack)
			{
				BtConfig.TextBack ^= true;
				for(int i = 0; i < loDtButton.Count; i++)
				{
					loDtButton[i].Button.TextBack = BtConfig.TextBack;
				}
				// In image background mode the panel is also rebuilt.
				if(oSave.DtBtBack == EDtBtBack.Image)
				{
					bUpdate = true;
				}
			}

			/*
             *  文字の字体
             */
			else if(fc == tsmiBtTextFont)
			{
				// The Name of the CFont in tsmiBtFont.Tag is replaced only while PerformClick runs
				// tsmiBtFont's click handler synchronously, then restored.
				CFont rvFont = (CFont)this.tsmiBtFont.Tag;
				string stName = rvFont.Name;
				rvFont.Name = "デスクトップ切替ボタン";
				tsmiBtFont.PerformClick();
				rvFont.Name = stName;
				return;
			}

			/*
             *  文字の表示位置
             */
			else if(fc == tsmiAlignTopLeft)
			{
				this.SetTextAlignment(System.Drawing.ContentAlignment.TopLeft);
			}
			else if(fc == tsmiAlignTopCenter)
			{
				this.SetTextAlignment(System.Drawing.ContentAlignment.TopCenter);
			}
			else if(fc == tsmiAlignTopRight)
			{
				this.SetTextAlignment(System.Drawing.ContentAlignment.TopRight);
			}
			else if(fc == tsmiAlignMiddleLeft)
			{
				this.SetTextAlignment(System.Drawing.ContentAlignment.MiddleLeft);
			}
			else if(fc == tsmiAlignMiddleCenter)
			{
				this.SetTextAlignment(System.Drawing.ContentAlignment.MiddleCenter);
			}
			else if(fc == tsmiAlignMiddleRight)
			{
				this.SetTextAlignment(System.Drawing.ContentAlignment.MiddleRight);
			}
			else if(fc == tsmiAlignBottomLeft)
			{
				this.SetTextAlignment(System.Drawing.ContentAlignment.BottomLeft);
			}
			else if(fc == tsmiAlignBottomCenter)
			{
				this.SetTextAlignment(System.Drawing.ContentAlignment.BottomCenter);
			}
			else if(fc == tsmiAlignBottomRight)
			{
				this.SetTextAlignment(System.Drawing.ContentAlignment.BottomRight);
			}

			/*
             *  文字を左や上の端に詰める
             */
			else if(fc == this.tsmiBtTextAlignLeft)
			{
				BtConfig.TextAlignLeft ^= true;
				foreach(DesktopPanel.CDtButton rvButton in loDtButton)
				{
					rvButton.Button.TextAlignLeft = BtConfig.TextAlignLeft;
				}
			}

			/*
             *  名前をすべて再設定
             */
			else if(fc == tsmiBtNameResetAll)
			{
				foreach(CDtButton rvButton in loDtButton)
				{
					// With |=, bUpdate ends true if any call reports a change, and SetDesktopName
					// is still called for every button after the first true.
					bUpdate |= SetDesktopName(rvButton.Desktop, null);
				}
				if(bUpdate)
				{
					// Taskbar text is refreshed only when at least one name changed.
					this.SetTaskbarText();
				}
			}

			/*
             *  全部同じ大きさ
             */
			else if(fc == tsmiBtComSize)
			{
				oSave.BtCommonSize ^= true;
				bUpdate = true;
			}

			/*
             *  タスクバーに表示
             */
			else if(fc == tsmiBarShow)
			{
				this.ShowInTaskbar ^= true;
			}

			/*
             *  タスクバーに表示する内容
             */
			else if(fc == tsmiBarNumber)
			{
				this.SetTaskbar(ETaskbar.Number);
			}
			else if(fc == tsmiBarNumTotal)
			{
				this.SetTaskbar(ETaskbar.NumTotal);
			}
			else if(fc == tsmiBarName)
			{
				this.SetTaskbar(ETaskbar.Name);
			}
			else if(fc == tsmiBarNameNumber)
			{
				this.SetTaskbar(ETaskbar.NameNumber);
			}
			else if(fc == tsmiBarNameNumTotal)
			{
				this.SetTaskbar(ETaskbar.NameNumTotal);
			}
			else if(fc == tsmiBarTotalName)
			{
				this.SetTaskbar(ETaskbar.TotalName);
			}
			else if(fc == tsmiBarMyName)
			{
				this.SetTaskbar(ETaskbar.MyName);
			}

			/*
             *  現在のデスクトップのボタン名の指定
             */
			else if(fc == tsmiBtTextCurrentDtSet)
			{
				this.ReadBtTextCurrentDt(ref bUpdate);
			}

			/*
             *  名前の無いデスクトップに名前を設定(TsmiNameless) *** 共有メニュー
             */
			else if(fc == tsmiNamelessSet || fc == tsmiNamelessReset)
			{
				// The clicked item is passed so one method serves both set and reset.
				this.ReadAndSetNamelessHeader(fc);
			}

			/*
             *  すべて初期状態にして終了する
             */
			else if(fc == this.tsmiInitialize)
			{
				cmsPanel.Close();
				// The confirmation runs with bKeep forced true. Restart(true, false) runs only on
				// OK, and both outcomes return.
				bool bKeepPrev = bKeep;
				bKeep = true;
				var rDlgRes = Library.MsgBoxA.MBox(this, "すべての設定を初期化して終了します。", Library.MsgBoxA.MBBtns.OKCancel);
				bKeep = bKeepPrev;
				if(rDlgRes == System.Windows.Forms.DialogResult.OK)
				{
					this.Restart(true, false);
				}

				return;
			}

			// *** ヘルプ ***

			/*
             *  バージョン情報
             */
			else if(fc == tsmiOpenHelp || fc == tsmiAboutThis || fc == TsmiOpenLatest)
			{
				cmsPanel.Close();
				// A failure from ShowHelpB shows its error text; the latest-version item only
				// opens the URL; About runs with bKeep held true.
				if(fc == tsmiOpenHelp)
				{
					string stErr;
					if(!Program.ShowHelpB(null, this.LocPanelTip(), out stErr))
					{
						Library.MsgBoxA.MBox(this, stErr);
						return;
					}
				}
				else if(fc == TsmiOpenLatest)
				{
					Library.AboutC.OpenLatestUrl();
					return;
				}
				else
				{
					bool bKeepPrev = bKeep;
					bKeep = true;
					Program.ShowAbout(this);
					bKeep = bKeepPrev;
				}
				// Every help branch returns, so the shared tail never runs for them.
				return;
			}

			/*
             *  終了する
             */
			else if(fc == tsmiExit)
			{
				cmsPanel.Close();
				// Unlike the restart branch, this one falls through to the shared tail after
				// ExitAppli.
				this.ExitAppli();
			}

			/*
             *  再起動する
             */
			else if(fc == tsmiRestart)
			{
				this.Restart();
				return;
			}

			// Reached only by branches that did not return; bUpdate is false unless the branch set
			// it.
			if(bUpdate)
			{
				this.UpdateDesktopPanel();
			}

			// Called with the clicked item for every branch that reaches the end.
			this.SetToolStripItem(fc);
		}

		/*
         *  BtAuto_MouseUp（自動切替ボタン）
         */
		private void BtAutoDtMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			var rvMod = System.Windows.Forms.Control.ModifierKeys;
			var rvButton = e.Button;
			// Right clicks are ignored.
			if(rvButton == System.Windows.Forms.MouseButtons.Right)
			{
				return;
			}
			// && binds tighter than ||, so this matches Middle, or Left with exactly Shift and no
			// other modifier.
			if(rvButton == System.Windows.Forms.MouseButtons.Middle ||
					rvButton == System.Windows.Forms.MouseButtons.Left && rvMod == System.Windows.Forms.Keys.Shift)
			{
				var rvStgs = AutoDesktop.Stgs;
				if(rvStgs == null || rvStgs.LsAuto == null || rvStgs.LsAuto.Count == 0)
				{
					return;
				}
				// OnOffAll receives true only when AutoCount(true) returns zero, otherwise false.
				AutoDesktop.OnOffAll(AutoDesktop.AutoCount(true) == 0);
			}
			else if(rvButton == System.Windows.Forms.MouseButtons.Left && !this.mouseMoving)
			{
				// A plain left click opens the auto settings command unless the panel is being
				// dragged.
				Program.DoCommand(ECmd.AutoStgs, null);
			}
		}

		/*
         *  BtCreate_MouseUp（デスクトップ追加ボタン）
         */
		private void BtCreateMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			var rvMod = System.Windows.Forms.Control.ModifierKeys;
			var rvButton = e.Button;
			if((rvButton == System.Windows.Forms.MouseButtons.Left && mouseMoving) ||
					(rvButton != System.Windows.Forms.MouseButtons.Left && rvButton != System.Windows.Forms.MouseButtons.Middle))
			{
				return;
			}
			// bSelect is true for Left unless exactly Shift is held; Middle and Shift+Left create
			// without selecting.
			bool bSelect = rvButton == System.Windows.Forms.MouseButtons.Left && rvMod != System.Windows.Forms.Keys.Shift;

			if(oSave.DtStgsMode)
			{
				this.MyDtAddCurrentDesktop(true);
				if(bSelect)
				{
					// The new entry is selected as the last element, so a list grown to 5 entries
					// gets CurrentIndex 4.
					MyDtItem.CurrentIndex = MyDtItem.Dts.Length - 1;
				}
				this.UpdateDesktopPanel();
				// Taskbar text changes when the selection moved or when its format shows the
				// desktop total.
				if(bSelect || oSave.Taskbar == ETaskbar.NumTotal || oSave.Taskbar == ETaskbar.TotalName)
				{
					this.SetTaskbarText();
				}
				if(bSelect && (Program.oSave.IconNum & EIconNum.App) != 0)
				{
					Program.SetAppIcon();
				}
				this.SetMenuMyDesktop();
			}
			else
			{
				// In system mode, creation and optional selection are passed on to
				// VDManagerInternal.
				Program.VDManagerInternal.CreateDesktopTh(bSelect);
			}
		}

		/*
         *  BtRemove_MouseUp（デスクトップ削除ボタン）
         */
		private void BtRemoveMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			var rvMod = System.Windows.Forms.Control.ModifierKeys;
			var rvButton = e.Button;
			// Right clicks, and left clicks while the panel is being dragged, are ignored.
			if(rvButton == System.Windows.Forms.MouseButtons.Right ||
					(rvButton == System.Windows.Forms.MouseButtons.Left && mouseMoving))
			{
				return;
			}
			// Confirmations are skipped only when exactly Control is held.
			bool bMsgBox = !(System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control);

			if(oSave.DtStgsMode)
			{
				bool bUpdate = false;
				// In own-list mode Middle removes every entry except the current one, and Left,
				// including Shift+Left, deletes the current entry.
				if(rvButton == System.Windows.Forms.MouseButtons.Middle)
				{
					if(bMsgBox)
					{
						string stMsg = "現在のデスクトップ設定を除き、全てのデスクトップ設定を削除します。";
						if(Library.MsgBoxA.MBox(this, stMsg, Library.MsgBoxA.MBBtns.OKCancel) != System.Windows.Forms.DialogResult.OK)
						{
							return;
						}
					}
					bUpdate = this.MyDtRemoveExceptCurrent();
				}
				else if(rvButton == System.Windows.Forms.MouseButtons.Left)
				{
					if(bMsgBox && this.MBoxDtRemove(-1) != System.Windows.Forms.DialogResult.OK)
					{
						return;
					}
					bUpdate = this.MyDtDeleteDesktop(MyDtItem.CurrentIndex);
				}
				// The panel, taskbar text, app icon and desktop menu are refreshed only when the
				// removal reported a change.
				if(bUpdate)
				{
					this.UpdateDesktopPanel();
					this.SetTaskbarText();
					if((Program.oSave.IconNum & EIconNum.App) != 0)
					{
						Program.SetAppIcon();
					}
					this.SetMenuMyDesktop();
				}
			}
			else
			{
				// Middle or Shift+Left removes in bulk, and a plain Left removes one desktop.
				if(rvButton == System.Windows.Forms.MouseButtons.Middle || rvButton == System.Windows.Forms.MouseButtons.Left && rvMod == System.Windows.Forms.Keys.Shift)
				{
					// Finds the first desktop with no name. Names "A", null, "C" give i = 1 and
					// remove nameless desktops only; if all are named, i equals iCount and all
					// desktops are removed.
					int iCount = Program.DesktopCount;
					int i = 0;
					for(; i < iCount; i++)
					{
						if(DesktopNameList(i) == null)
						{
							break;
						}
					}
					if(bMsgBox)
					{
						string stMsg = i < iCount ? "名前の無いデスクトップを全て削除します。" : "デスクトップを全て削除します。";
						if(Library.MsgBoxA.MBox(this, stMsg, Library.MsgBoxA.MBBtns.OKCancel) != System.Windows.Forms.DialogResult.OK)
						{
							return;
						}
					}
					if(i < iCount)
					{
						RemoveDesktopNamelessAll();
					}
					else
					{
						RemoveDesktopAll();
					}
				}
				else if(rvButton == System.Windows.Forms.MouseButtons.Left)
				{
					if(bMsgBox && this.MBoxDtRemove(-1) != System.Windows.Forms.DialogResult.OK)
					{
						return;
					}
					// The same -1 is given to the confirmation and to the removal.
					Program.VDManagerInternal.RemoveDesktopTh(-1);
				}
				// A tooltip already showing for the remove button is refreshed so it matches the
				// new state.
				if(TipA.Visible && TipA.oOwner == BtRemove)
				{
					TipA.UpdateView(false);
				}
			}
		}

		/*
         *  tmHidePanel_Tick（バーを隠すタイマー）
         */
		private void tmHidePanelTick(object sender, System.EventArgs e)
		{
			// Stopping first makes each tick fire once; the panel is hidden only if it is not
			// kept, no context menu is open and the cursor is outside its bounds.
			this.tmHidePanel.Stop();
			if(!bKeep && !Program.IsContextMenuOpen)
			{
				if(!this.Bounds.Contains(System.Windows.Forms.Cursor.Position))
				{
					SetNotUse();
				}
			}
		}

		/*
         *  fnHide
         */
		internal void Hide() {
			// The busy flag for the Panel command is cleared under the shared lock before the form
			// hides.
			lock(Program.oBusyLock) {
				Program.cmdBusy[(int) ECmd.Panel] = false;
			}
			// This method is declared without override, so it runs only when called through a
			// DesktopPanel reference.
			base.Hide();
		}

		/*
         *  PMouseLeave（マウスカーソルと関係するコントロールすべて共通）
				 *      マウスは直接疎通しない子コントロールへも移動するため、This では不都合。
         */
		private void ControlMouseLeave(object sender, System.EventArgs e)
		{
			// In MouseOrActive mode an activated panel ignores the cursor leaving.
			if(oSave.ShowToolbar == EShowTbar.MouseOrActive && activated)
			{
				return;
			}
			if(oSave.ShowToolbar == EShowTbar.Mouse)
			{
				// In Mouse mode the toolbar is hidden as soon as the cursor leaves.
				this.RequestShowToolbar(false);
			}
			// Stop then Start restarts the full interval, so repeated leaves across child controls
			// delay the hide instead of stacking.
			if(!bKeep && !Program.IsContextMenuOpen)
			{
				this.tmHidePanel.Stop();
				this.tmHidePanel.Start();
			}
		}

		/*
         *  BtKeep_MouseUp（Keep ボタン）
         */
		private void BtKeepMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(mouseMoving)
			{
				return;
			}

			var rvMod = System.Windows.Forms.Control.ModifierKeys;
			var ev = e.Button;

			/*
             *  ボタンバーなし
            */
			if(oSave.NormalToolbar)
			{
				// With the normal toolbar, a left click closes the panel and other buttons do
				// nothing.
				if(ev == System.Windows.Forms.MouseButtons.Left)
				{
					this.Close();
				}
				return;
			}

			/*
             *  中ボタン、Shift＋左ボタン
             */
			if(ev == System.Windows.Forms.MouseButtons.Middle || ev == System.Windows.Forms.MouseButtons.Left && rvMod == System.Windows.Forms.Keys.Shift)
			{
				// If the keep button is not set to toggle TopMost, Middle or Shift+Left closes the
				// panel.
				if(!oSave.BtKeepTopMost)
				{
					this.Close();
					return;
				}
				SetTopMost(!oSave.TopMost);
			}

			/*
             *  左ボタン
             */
			else if(ev == System.Windows.Forms.MouseButtons.Left)
			{
				// The pending hide is cancelled so toggling keep cannot be undone by an earlier
				// tick.
				bKeep ^= true;
				tmHidePanel.Stop();
			}
			// Runs for every button that reaches this point, including clicks that matched no
			// branch.
			this.SetKeep();

			if(TipA.Visible && TipA.oOwner == BtKeep)
			{
				TipA.UpdateView(true);
			}
		}
		/*
         *  BtTaskView_MouseUp（タスクビューボタン）
         */
		private void BtTaskViewMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only an undragged left click opens Task View.
			if(e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				if(mouseMoving)
				{
					return;
				}
			}
			else
			{
				return;
			}
			Program.TaskView();
		}
		
		/*
         *  SetButtonView（ボタンの背景を現在のデスクトップと一致させる）
         */
		private void SetButtonView(int current)
		{
			// No-op when the current index has not changed; nCurDtIndexPrev of -1 means no button
			// has been styled as current yet.
			if(this.nCurDtIndexPrev == current)
			{
				return;
			}

			// With a current-desktop button text set, the whole panel is rebuilt instead, and
			// nCurDtIndexPrev is left as it was.
			if(oSave.BtTextCurrent != null)
			{
				this.UpdateDesktopPanel();
				return;
			}

			// The new current button is styled first, then the previous one is reverted to normal.
			this.SetButtonView(current, true);
			if(this.nCurDtIndexPrev != -1)
			{
				this.SetButtonView(this.nCurDtIndexPrev, false);
			}
			this.nCurDtIndexPrev = current;
		}

		/*
         *  SetButtonView（index 位置のボタンの背景をセットする current が true で現在のデスクトップ用にする）
         */
		private void SetButtonView(int index, bool current)
		{
			CDtButton rvButton = loDtButton[index];
			var rvButtonC = rvButton.Button;

			// Current and normal buttons take their border styles from separate settings.
			rvButtonC.BorderStyle = current ? oSave.BtBorderCurrent : oSave.BtBorder;

			// A desktop without its own view falls back to oDefaultView only when
			// SwitchDefaultView is on.
			object rvView = rvButton.Desktop != null ? rvButton.Desktop.View : null;
			if(rvView == null && oSave.SwitchDefaultView)
			{
				rvView = oDefaultView;
			}
			// A bitmap is drawn only in Image mode and only for an image view; colour views in
			// Image mode get just a background colour.
			bool bImage = oSave.DtBtBack == EDtBtBack.Image && rvView is CImage;

			CViewImage rvDti = null;
			System.Drawing.Color rBtColor;
			// In None mode the colour is fixed and ignores the view.
			if(oSave.DtBtBack == EDtBtBack.None) {
				rBtColor = current ? oBtColorCurrent : BtColorBack;
			}
			else {
				int iDti;
				if(rvView == null) {
					iDti = Program.oSave.UnknownImageColor;						// 不明色
				}
				else if(rvView is CColor) {
					iDti = ((CColor) rvView).Argb;
					// With Transparent set, the low byte moves by one: 0xff becomes 0xfe, any
					// other value v becomes v+1, and the upper 24 bits are kept.
					if(oSave.Transparent) {
						int iAlpha = iDti & 0xff;									// 透明度は非推奨ながらメッセージボックスと共用
						iAlpha += iAlpha == 0xff ? -1 : 1;
						iDti = iDti & unchecked((int) 0xffffff00) | iAlpha;
					}
				}
				else {
					var rvImage = (CImage) rvView;
					// Image views take their colour from the cached view image, which is created
					// and added on a cache miss.
					rvDti = Program.GetDtViewImage(rvImage.File);
					if(rvDti == null) {
						rvDti = Program.NewViewImageAndAdd(rvImage.File);
					}
					iDti = rvDti.Argb;
				}
				// The chosen ARGB value is turned into the button's back colour by DtBtBackColor.
				rBtColor = DtBtBackColor(iDti);
			}
			rvButtonC.BackColor = rBtColor;

			if(bImage) {
				CImage rvImage = (CImage) rvView;
				if(rvDti == null) {
					rvDti = Program.GetDtViewImage(rvImage.File);
				}
				if(rvDti == null) {
					rvDti = Program.NewViewImageAndAdd(rvImage.File);
				}
				else if(rvDti.Bitmap == null) {
					Program.ReadImageFile(rvDti);
				}
				rvButtonC.Image = rvDti.Bitmap;
				if(rvDti.Bitmap == null) {			// Program.ReadImageFile で解像度変更が原因で読み込めないとき
					// This overrides the colour set above, so an unreadable image shows the
					// unknown-image colour.
					rvButtonC.BackColor = System.Drawing.Color.FromArgb(Program.oSave.UnknownImageColor);
				}
			}
			else {
				// Clearing the image removes any bitmap left from an earlier image mode.
				rvButtonC.Image = null;
			}
		}

		/*
         *  SetTaskbarText（タスクバーのテキスト）
         */
		internal void SetTaskbarText()
		{
			string stText;
			var ieTB = oSave.Taskbar;
			// The index and total come from MyDtItem in own-list mode and from the system desktops
			// otherwise.
			int iIndex = oSave.DtStgsMode ? MyDtItem.CurrentIndex : Program.CurrentDesktopIndex;
			int iNumber = iIndex + 1;
			string stName = DesktopNameList(iIndex);
			int iTotal = oSave.DtStgsMode ? MyDtItem.Dts.Length : Program.DesktopCount;

			// Without a name, Name and NameNumber fall back to Number and NameNumTotal to
			// NumTotal, while TotalName simply omits the name.
			if(stName == null)
			{
				if(ieTB == ETaskbar.Name)
				{
					ieTB = ETaskbar.Number;
				}
				else if(ieTB == ETaskbar.NameNumber)
				{
					ieTB = ETaskbar.Number;
				}
				else if(ieTB == ETaskbar.NameNumTotal)
				{
					ieTB = ETaskbar.NumTotal;
				}
			}
			// For index 2 of 5 named "Work": NumTotal gives "3/5", NameNumTotal gives "Work
			// (3/5)", and TotalName gives "/5  Work"; MyName has no case and gets the product
			// name.
			switch(ieTB)
			{
				case ETaskbar.Number:
					stText = string.Format("{0}", iNumber);
					break;
				case ETaskbar.NumTotal:
					stText = string.Format("{0}/{1}", iNumber, iTotal);
					break;
				case ETaskbar.Name:
					stText = RegexUnescapeOne(stName);
					break;
				case ETaskbar.NameNumber:
					stText = RegexUnescapeOne(string.Format("{0} ({1})", stName, iNumber));
					break;
				case ETaskbar.NameNumTotal:
					stText = RegexUnescapeOne(string.Format("{0} ({1}/{2})", stName, iNumber, iTotal));
					break;

				case ETaskbar.TotalName:
					// This format appends the name without RegexUnescapeOne, unlike the other name
					// formats.
					stText = string.Format("/{0}", iTotal);
					if(stName != null)
					{
						stText += "  " + stName;
					}
					break;
				default:
					stText = System.Windows.Forms.Application.ProductName;
					break;
			}
			Text = stText;
		}

		/*
         *  cmsButton_Opening（ボタン長押しメニューを開くと、メニュー項目を更新する）
         */
		private void CmsButtonOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Shift＋長押し　パネルのコンテキストメニューを開く
			if((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != 0)
			{
				// Any combination that includes Shift opens the panel menu at the cursor and
				// cancels the button menu.
				cmsPanel.Show(System.Windows.Forms.Cursor.Position);
				e.Cancel = true;
				return;
			}

			TipA.HideAndCancel();

			bool bMyDt = oSave.DtStgsMode;
			// The source button's Tag holds its index into loDtButton.
			this.menuOpening = (Library.ButtonA) this.cmsButton.SourceControl;
			int index = (int) this.menuOpening.Tag;
			var rItem = loDtButton[index].Desktop;

			tstbBtName.Text = rItem.Name;

			// The current button is matched by list index in own-list mode and by desktop Guid in
			// system mode.
			bool bCurrent = bMyDt ? index == MyDtItem.CurrentIndex : rItem.Guid == Program.CurrentDesktopGuid;
			object rvView = (rItem != null && rItem.View != null) ? rItem.View : null;
			// The tooltip text exists only when the desktop has its own view.
			string stMenuTip = rvView != null ? "現在値:\r\n" + DtViewAndIconText(rvView, false, !bMyDt) : null;
			// A desktop with its own colour view gives no image; only a desktop with no view falls
			// back to the default view's image.
			CImage rvImage = rvView != null ? rvView as CImage : oDefaultView as CImage;
			var fcPath = rvImage != null ? rvImage.File : null;
			// The open-folder item is enabled, and its Tag set, only when the image file exists.
			bool bPath = fcPath != null && System.IO.File.Exists(fcPath);

			tsmiBtOpenImageDir.Enabled = bPath;
			if(bPath)
			{
				tsmiBtOpenImageDir.Tag = rvImage.File;
			}
			TipA.SetTooltip(tsmiBtOpenImageDir, bPath ? stMenuTip : null);
			tsmiBtNameReset.Enabled = DesktopNameList(index) != null;

			tsmiBtSimple.Enabled = bCurrent;

			// 不具合が生じた時のため、リセットが作動しなさそうな時も、背景抑止が設定されていたら、リセットメニューを有効
			tsmiBtViewReset.Enabled = rvView != null;
			TipA.SetTooltip(tsmiBtViewReset, stMenuTip);


			// アイコン
			bool bShown = bCurrent ? DtIcon.Visible : rItem.ShowIcon;
			// Visibility is read live from DtIcon for the current desktop and from the stored
			// ShowIcon flag for others.
			tsmiIconShow.Checked = bShown;
			tsmiIconShow.Enabled = oSave.DtIcon.EachDt || bCurrent;        // 共有メニュー
			// A null target means the hide menu acts on the live current desktop.
			IconHideDesktop = bCurrent ? null : rItem;
			SetMenuIconHideAndSelect(null);

			int iIfsImage = -1;
			int iIconCount = -1;
			bool bNameRight = false;
			if(bCurrent)
			{
				// The current desktop's size and name-right flag are read live; other desktops use
				// stored values.
				iIfsImage = DtIcon.ImageSize(out bNameRight);
				iIconCount = DtIcon.Count;
			}
			else
			{
				iIfsImage = rItem.IconImageSize;
				bNameRight = rItem.IconNameRight;
			}

			// -1 marks a desktop with no stored icon array, which is different from an empty
			// array.
			int iCount = rItem != null && rItem.Icons != null ? rItem.Icons.Length : -1;
			tsmiIconSize.Text = this.DtIconImageSizeText(iIfsImage);
			tsmiIconSize.Tag = bCurrent ? null : rItem;		// 共有メニュー対応（現在はその他フォルダ一覧は未対応のため現在値取得用）

			// アイコン共有メニュー対応
			tss27.Visible = bCurrent;
			tsmiIconSizeShell.Visible = bCurrent;

			// bPath is reused as an enable flag: icons must be shown and the count, live for the
			// current desktop and stored for others, must be above zero.
			bPath = bShown && (bCurrent ? iIconCount : iCount) > 0;
			tsmiIconSize.Enabled = bPath;

			tsmiIconNameRight.Checked = bNameRight;
			tsmiIconNameRight.Enabled = bPath;

			// アイコン共有メニュー対応
			System.Windows.Forms.ToolStripItem[] arItem = { tsmiDtIconSort, tsmiIconTate, tsmiIconYoko, tsmiIconNaname, tsmiIconFitGrid, tsmiIconLineupBack,
					tsmiIconBack, tss25 };
			// Arrange and back items appear only in the current desktop's menu.
			foreach(System.Windows.Forms.ToolStripItem fcItem in arItem)
			{
				fcItem.Visible = bCurrent;
			}
			tsmiIconMove.Visible = oSave.DtIcon.ShowMenuMove && bCurrent;
			if(bCurrent)
			{
				// Arranging needs at least two icons; & evaluates both operands but gives the same
				// result as &&.
				bPath = iIconCount > 1 & bShown;
				tsmiIconTate.Enabled = bPath;
				tsmiIconYoko.Enabled = bPath;
				tsmiIconNaname.Enabled = bPath;
				tsmiDtIconSort.Enabled = bPath;
				tsmiIconFitGrid.Enabled = bPath;
				tsmiIconLineupBack.Enabled = bCurrent && bShown && DesktopPanel.CLineupBack.Icons != null;
				tsmiIconBack.Enabled = iCount >= 0;
			}

			// The layout items need a stored icon array, which may be empty; editing also needs no
			// running editor process.
			bPath = iCount >= 0;
			tsmiIconShowLayout.Enabled = bPath;
			tsmiIconEditLayout.Enabled = bPath && (editIL == null || editIL.Process == null);

			if(!oSave.DtStgsMode && oSave.Fallback)		// OSが新しく仮想デスクトップが開けない時は、デスクトップ削除は無効
			{
				// The remove item is adjusted only in system mode when Fallback is set.
				SetMenuBtRemove(index);
			}

			// Shift＋長押しでメニューが開かないようにしてある。下記はそれ向けの機能追加対応
			if(bMyDt || VirtualDtManager.MoveDesktop != null)
			{
				// The move menu is prepared in own-list mode, or in system mode when MoveDesktop
				// is available.
				SetMenuBtMove(index);
			}
		}
	}
}
