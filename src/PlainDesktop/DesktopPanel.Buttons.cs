/*
 * Builds, lays out and reacts to the panel's desktop buttons. UpdateDesktopPanel reuses a pool of
 * buttons and adds any that are missing. It takes desktops from the my-desktop list in settings
 * mode, or from the live virtual desktops otherwise. It names and measures every button, flows the
 * buttons into rows that wrap at BtConfig.WidthMaxScl (and can spread each row evenly), then
 * resizes the form. VirtualDesktopChanged updates loDesktop for each kind of desktop notification,
 * then relayouts or only repaints the current button. The mouse handlers share mouseLeftDown and
 * mouseMoving, so a drag moves the form and the following mouse-up is not taken as a click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VirtualDesktop;
using Library;

namespace PlainDesktop
{
	partial class DesktopPanel : Form
	{
		[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0x0085 && !oSave.Transparent)
			{
				if (NativeMethods.DwmIsCompositionEnabled(out var pfEnabled) != 0)
				{
					if (Program.develop)
						MsgBoxA.MBox("DEV DesktopPanel WndProc(): DwmIsCompositionEnabled()");
				}
				else if (pfEnabled)
				{
					int shape = 2; // enabled
					int cb = Marshal.SizeOf(shape);
					if (NativeMethods.DwmSetWindowAttribute(Handle, 2, ref shape, cb) != 0 && Program.develop)
						MsgBoxA.MBox("DEV DesktopPanel WndProc(): DwmSetWindowAttribute()");

					if (NativeMethods.DwmExtendFrameIntoClientArea(Handle, ref margins) != 0 && Program.develop)
						MsgBoxA.MBox("DEV DesktopPanel WndProc(): DwmExtendFrameIntoClientArea()");
				}
			}
			base.WndProc(ref m);
		}

		internal object oDefaultView
		{
			get
			{
				// A stored default view that is an image whose file has since disappeared is
				// replaced by the current desktop view before it is returned.
				if (oSave._DefaultView is CImage dfImage && !File.Exists(dfImage.File))
				{
					oSave._DefaultView = CurrentDesktopView(true, false);
				}
				return oSave._DefaultView;
			}
			set
			{
				oSave._DefaultView = value;
			}
		}

		internal void UpdateDesktopPanel()
		{
			SuspendLayout();

			bool stgs = oSave.DtStgsMode;
			int curIndex = stgs ? MyDtItem.CurrentIndex : Program.CurrentDesktopIndex;
			bool specifyWidth = oSave.BtArrange && !oSave.BtCommonSize;
			int dtCount = stgs ? MyDtItem.Dts.Length : Program.DesktopCount;
			int dtBtCount = oSave.ShowButton ? dtCount : 0;

			Rectangle workingArea = Screen.FromControl(this).WorkingArea;
			// Computed before relayout: the form is pulled back into the working area at the end
			// only if buttons already existed, the form is normal, and it was fully inside. A
			// panel already placed partly off-screen is left where it is.
			bool registerFormLocation =
				loDtButton.Count != 0 && WindowState == FormWindowState.Normal &&
				workingArea.Contains(RectangleToScreen(ClientRectangle));

			ButtonA buttonLast = null;

			// Only the missing buttons are created, so the pool never shrinks; surplus buttons are
			// hidden further down. Tag holds the button's index, which BtDesktopMouseUp reads
			// back.
			for (int i = 0, to = dtBtCount - loDtButton.Count; i < to; i++)
			{
				buttonLast = new ButtonA();
				Controls.Add(buttonLast);
				loDispose.Add(buttonLast);
				buttonLast.DoubleBuffered = true;
				buttonLast.TextEdge = BtTextEdge;
				buttonLast.Tag = loDtButton.Count;
				buttonLast.Font = BtFont;
				buttonLast.Padding = BtTextPadding;
				buttonLast.TextAlign = BtConfig.TextAlignment;
				buttonLast.TextAlignLeft = BtConfig.TextAlignLeft;
				buttonLast.TextBack = BtConfig.TextBack;
				buttonLast.MouseUp += BtDesktopMouseUp;
				buttonLast.MouseDown += ControlMouseDown;
				buttonLast.MouseMove += ControlMouseMove;
				buttonLast.MouseLeave += ControlMouseLeave;
				buttonLast.PreviewKeyDown += ControlPreviewKeyDown;
				buttonLast.ContextMenuStrip = cmsButton;

				loDtButton.Add(new CDtButton {Button = buttonLast});
			}

			// Starting at -1 lets any measured size win; with no buttons the values stay -1.
			int wMax = -1, hMax = -1;
			var sizeMin = new Size(BtConfig.SizeMinW, BtConfig.SizeMinH);
			CDesktop Dt = null;

			for (int i = 0; i < dtBtCount; i++)
			{
				if (stgs)
				{
					Dt = MyDtItem.Dts[i];
				}
				else
				{
					var gd = Program.DesktopGuids[i];
					Dt = GetDesktop(gd);
					// A desktop GUID not yet in loDesktop gets a new CDesktop, so Dt is never null
					// in live mode.
					if (Dt == null) Dt = NewDesktopAndAddLo(gd);
				}
				loDtButton[i].Desktop = Dt;

				var dt = loDtButton[i];
				ButtonA bt = dt.Button;
				bt.SuspendLayout();
				bt.AutoSize = !oSave.BtCommonSize;
				// A zero maximum lifts the cap while measuring; the real cap sizeMax is applied in
				// the placement loop.
				bt.MaximumSize = sizeZero;
				bt.MinimumSize = sizeMin;

				bool btCurrent = i == curIndex;
				string name = null;
				if (BtConfig.ShowName && Dt != null)
				{
					// In live mode with name support, the system name is read each time. An empty
					// name is stored as null, so an unnamed third desktop shows
					// DefaultDesktopHeader + "3".
					if (!oSave.DtStgsMode && VirtualDtManager.SetName != null)
					{
						var objDt = Program.VDManagerInternal.GetVirtualDesktopAtTh(i);
						name = VirtualDtManager.GetName(objDt);
						Dt.Name = (name == "" ? null : name);
					}
					name = Dt.Name ?? DefaultDesktopHeader + (i + 1).ToString();
					if (btCurrent && oSave.BtTextCurrent != null)
						name = oSave.BtTextCurrent + name;
					name = RegexUnescape(name);
				}
				bt.Text = name;

				SetDtBtTip(dt, btCurrent);
				SetButtonView(i, i == curIndex);

				// Text size plus padding, rounded: text 40.6 wide with left and right padding of 4
				// gives 49.
				int w = (int)Math.Round(bt.TextSize.Width) + BtTextPadding.Left + BtTextPadding.Right;
				int h = (int)Math.Round(bt.TextSize.Height) + BtTextPadding.Top + BtTextPadding.Bottom;

				// Individual sizing applies the aspect ratio per button; common sizing applies it
				// once to the maxima after the loop.
				if (!oSave.BtCommonSize)
				{
					BtFixedAspectRatio(ref w, ref h);
					bt.Size = new Size(w, h);
				}

				wMax = Math.Max(wMax, w);
				hMax = Math.Max(hMax, h);
			}

			if (oSave.BtCommonSize)
			{
				BtFixedAspectRatio(ref wMax, ref hMax);
			}

			nCurDtIndexPrev = curIndex;
			// Caps the width so one button plus a margin on each side fits the maximum row width.
			wMax = Math.Min(wMax, BtConfig.WidthMaxScl - nBtMargin - nBtMargin);
			var sizeMax = new Size(wMax, hMax);

			int yt = (oSave.showToolbar ? pnToolbar.Bottom : 0) + nBtMargin;
			int yt0 = yt;
			int xt = nBtMargin;
			int ht = 0;
			int wSum = 0;

			// Starting from nWidthMin - nBtMargin keeps SetSize from going below nWidthMin.
			nBtMaxX = nWidthMin - nBtMargin;
			nBtMaxY = 0;

			List<CBtLine> lines = specifyWidth ? new List<CBtLine>() : null;

			int i_;
			for (i_ = 0; i_ < dtBtCount; i_++)
			{
				ButtonA bt = loDtButton[i_].Button;
				bt.MaximumSize = sizeMax;
				if (oSave.BtCommonSize)
				{
					bt.AutoSize = false;
					bt.Size = sizeMax;
				}

				// Wraps when the row already has a button (ht != 0) and the next one would pass
				// WidthMaxScl, so a too-wide button still gets a row of its own. In spread mode
				// the closed row records its summed width, tallest height and last index.
				if (ht != 0 && xt + bt.Width + nBtMargin > BtConfig.WidthMaxScl)
				{
					if (specifyWidth) 
					{
						lines.Add(new CBtLine {WSum = wSum, HMax = ht, Last = i_ - 1});
					}
					wSum = 0;
					yt += ht + nBtMargin;
					xt = nBtMargin;
					ht = 0;
				}

				if (bt.Height > ht) ht = bt.Height;
				wSum += bt.Width;

				// In spread mode, positioning and showing wait for the second pass below.
				if (!specifyWidth)
				{
					bt.Left = xt;
					bt.Top = yt;
					bt.Visible = true;
				}

				nBtMaxX = Math.Max(nBtMaxX, xt + bt.Width);
				nBtMaxY = Math.Max(nBtMaxY, yt + bt.Height);

				xt += bt.Width + nBtMargin;
			}
			// Closes the final row, which the wrap test never reaches.
			if (specifyWidth && wSum != 0)
			{
				lines.Add(new CBtLine() { WSum = wSum, HMax = ht, Last = i_ - 1 });
			}

			// hide all unused buttons
			for (int i = dtBtCount; i < loDtButton.Count; i++)
			{
				loDtButton[i].Button.Visible = false;
			}

			// Every row but the last gets equal gaps of (nBtMaxX + nBtMargin - WSum) / (btc + 1).
			// For example, nBtMaxX 300, margin 4 and three buttons totalling 240 give 64 / 4 = 16
			// px. Buttons are centred vertically in the row's HMax, and n runs on across rows
			// because Last is a global index.
			if (oSave.ShowButton && specifyWidth)
			{
				int n = 0;
				yt = yt0;
				int lineCount = lines.Count;

				for (int nl = 0; nl < lineCount; nl++)
				{
					CBtLine oline = lines[nl];
					int first = n;
					int btc = oline.Last - first + 1;

					float margin = nl == lineCount - 1 ? nBtMargin : (nBtMaxX + nBtMargin - oline.WSum) / (btc + 1f);
					float x = margin;

					for (; n <= oline.Last; n++)
					{
						var bt = loDtButton[n].Button;
						bt.Left = (int)(x + 0.5f);
						x = bt.Right + margin;
						bt.Top = yt + (oline.HMax - bt.Height) / 2;
						bt.Visible = true;
					}
					yt += oline.HMax + nBtMargin;
				}
			}

			// Matches the SuspendLayout done on each button in the measuring loop.
			for (int i = 0; i < dtBtCount; i++)
			{
				loDtButton[i].Button.ResumeLayout();
			}
			nWidthMaxPrev = BtConfig.WidthMaxScl;

			ResumeLayout(true);

			// Must follow the placement loops, since it reads nBtMaxX and nBtMaxY.
			SetSize();

			if (registerFormLocation)
			{
				var curRect = RectangleToScreen(ClientRectangle);

				// Shifts by the overshoot on one side only; a form wider than the area ends up
				// aligned to its left edge.
				if (curRect.Left < workingArea.Left)
					Left += workingArea.Left - curRect.Left;
				else if (curRect.Right > workingArea.Right)
					Left += workingArea.Right - curRect.Right;

				if (curRect.Top < workingArea.Top)
					Top += workingArea.Top - curRect.Top;
				else if (curRect.Bottom > workingArea.Bottom)
					Top += workingArea.Bottom - curRect.Bottom;
			}
		}

		internal void VirtualDesktopChanged(EVDtChanged change, Guid guidA, Guid guidB)
		{
			if (tmView.Enabled)
				RestartTmView();

			// Captured now so icon refresh further down runs only if the count changed.
			int dtIconCount = DtIcon.Count;

			switch (change)
			{
				case EVDtChanged.Created:
					{   
						// create a new CDesktop
						var Dt = NewDesktopAndAddLo(guidA);
						// A new desktop gets the current view unless switching applies the default
						// view.
						if (!oSave.SwitchDefaultView)
						{
							Dt.View = CurrentDesktopView(true, false);
						}
					}
					break;

				case EVDtChanged.Destroyed:
					{   
						// remove CDesktop
						int k = loDesktop.FindLastIndex(v => v.Guid == guidA);
						if (k != -1) loDesktop.RemoveAt(k);
					}
					break;

				case EVDtChanged.Name:
					{
						// update CDesktop list's names
						Program.GetDesktopNames();
						UpdateDesktopPanel();
						SetTaskbarText();
						return;
					}

				case EVDtChanged.Moved:
				case EVDtChanged.Multiple:
					{	
						UpdateLoDesktop();
					}
					break;
			}

			SetTaskbarText();
			Program.SetAppIcon();

			if (this.Visible)
			{
				// A plain switch only repaints which button is current; every other change
				// rebuilds the layout.
				if (change == EVDtChanged.Changed)
				{
					SetButtonView(Program.CurrentDesktopIndex);
				}
				else
				{
					UpdateDesktopPanel();
				}
			}
			// && binds tighter than ||, so this runs on Changed, or on Multiple unless
			// ignoreMultiUpdateView is set; the flag is cleared afterwards.
			if (change == EVDtChanged.Changed || !ignoreMultiUpdateView && change == EVDtChanged.Multiple)
			{
				// Changed or Multiple

				var newGuid = Program.CurrentDesktopGuid;
				// The icon is saved for the desktop being left, before currentDtPrev moves on.
				if (newGuid != currentDtPrev)
				{   
					// Save current desktop icon (optional)
					if (oSave.FeatureDtIcon && oSave.DtIcon.EachDt)
					{
						var Dt = GetDesktop(currentDtPrev);
						if (Dt != null) SaveDesktopIcon(Dt);
					}
					currentDtPrev = newGuid;
				}

				ApplyDesktopIconAndViewIf();

				// Without a taskbar button the panel, and its tooltip, follow the user to the new
				// desktop.
				if (!ShowInTaskbar)
				{   
					// move panel to current desktop
					var guid = newGuid;
					Program.VDManager.MoveWindowToDesktop(Handle, ref guid);
					if (TipA != null)
					{
						guid = newGuid;
						Program.VDManager.MoveWindowToDesktop(TipA.Handle, ref guid);
					}

					if (Visible) Activate();
				}

				// On older builds the icons are refreshed only when their count changed during
				// this handler.
				if (!Program.Late19043 && DtIcon.Count != dtIconCount)
					DtIcon.Refresh();
			}
			ignoreMultiUpdateView = false;
		}


		//--- Button

		private void BtDesktopMouseUp(object sender, MouseEventArgs e)
		{
			int i = (int)((ButtonA)sender).Tag;

			MouseButtons button = e.Button;
			// Right-click belongs to the context menu, and a left release that ends a drag is not
			// a click.
			if (button == MouseButtons.Right || button == MouseButtons.Left && mouseMoving)
			{
				return;
			}
			if (oSave.DtStgsMode)
			{
				if (button == MouseButtons.Left)
				{   
					// apply my desktop settings
					MyDtApplyDtStgsMode(i);
				}
				else if (button == MouseButtons.Middle)
				{   
					// remove mydt
					if (ModifierKeys == Keys.Shift || MBoxDtRemove(i) == DialogResult.OK)
					{
						if (MyDtDeleteDesktop(i))
						{
							UpdateDesktopPanel();
							SetTaskbarText();
							if (Program.oSave.IconNum.HasFlag(EIconNum.App))
							{
								Program.SetAppIcon();
							}
							SetMenuMyDesktop();
						}
					}
				}
			}
			else if (button == MouseButtons.Left)
			{
				// Clicking the desktop that is already current reapplies its view instead of
				// switching.
				int curIndex = Program.VDManagerInternal.GetCurrentDesktopIndexAndCount(out _);

				if (curIndex != i)
				{
					Program.VDManagerInternal.SwitchDesktopTh(ESwitchDt.Number, i);
				}
				else
				{   
					// 現在のデスクトップに行く場合
					ApplyDesktopView();
				}
			}
			else if (button == MouseButtons.Middle)
			{   
				// remove
				if (ModifierKeys == Keys.Shift || MBoxDtRemove(i) == DialogResult.OK)
					Program.VDManagerInternal.RemoveDesktopTh(i);
			}
		}

		// placement when the DesktopPanel is shown
		internal void Show(CPanelParameter para)
		{
			if (para == null)
			{
				// No parameters means open at the last saved location.
				para = new CPanelParameter { State = EPanelState.Open, Loc = EDtPanelLoc.Last };
			}
			var ePos = para.Loc;
			// Default never repositions; Last only does so when StartPosition is not default and a
			// location was saved (short.MinValue marks none); every other location always does.
			bool fPos = ePos switch
			{
				EDtPanelLoc.Default => false,
				EDtPanelLoc.Last => StartPosition != 0 && oSave.LocationX != short.MinValue,
				_ => true,
			};
			// Run first so Size reflects the laid-out buttons.
			UpdateDesktopPanel();

			if (fPos)
			{
				// adjust location
				int x = para.X, y = para.Y;

				Size size = WindowState != FormWindowState.Minimized ?
					this.Size : RestoreBounds.Size;
				// When transparent, the outer margins are left out of the size used for clamping.
				if (oSave.Transparent)
				{
					size.Width -= nBtMargin + nBtMargin;
					size.Height -= nBtMargin;
					x += nBtMargin;
				}

				switch (para.Loc)
				{
					case EDtPanelLoc.Last:
						x = oSave.LocationX;
						// The saved Y is used as is when the toolbar shows, otherwise it is
						// lowered by the toolbar height.
						y = oSave.showToolbar ? oSave.LocationY : oSave.LocationY + pnToolbar.Height;
						break;
					case EDtPanelLoc.Mouse:
						Point pt = Control.MousePosition;
						x = pt.X - size.Width / 2;
						y = pt.Y - size.Height / 2;
						break;
				}
				var scr = Screen.FromControl(this);
				// A topmost panel may cover the taskbar area, so it is clamped to the full screen
				// bounds.
				Rectangle reg = oSave.TopMost ? scr.Bounds : scr.WorkingArea;

				if (x < reg.Left)
					x = reg.Left;
				else if (x + size.Width > reg.Right)
					x = reg.Right - size.Width;

				if (y < reg.Top)
					y = reg.Top;
				else if (y + size.Height > reg.Bottom)
					y = reg.Bottom - size.Height;

				StartPosition = FormStartPosition.Manual;
				Left = x;
				Top = y;
			}

			// Keep and LeaveClose overwrite settings only when supplied.
			if (para.Keep != null)
			{
				bKeep = (bool)para.Keep;
			}
			if (para.LeaveClose != null)
			{
				oSave.Leave = (ELeave)para.LeaveClose;
			}
			SetToolStripItem(tsmiLeaveMinimize);
			SetKeep();

			if (Stay.stay != null)
			{   
				base.Show();
				StartPosition = FormStartPosition.Manual;
			}

			if (para.State == EPanelState.Minimize)
			{
				WindowState = FormWindowState.Minimized;
			}
			else
			{
				if (WindowState != FormWindowState.Normal)
				{
					WindowState = FormWindowState.Normal;
				}
				this.Activate();
			}

			// Hiding desktop icons behind the panel happens on the first show only.
			if (!panelShown)
			{
				panelShown = true;
				if (oSave.DtIcon.HidePos == EHideIcon.BackPanel)
				{
					HideMoveDtIcon();
				}
			}
		}

		private void SetKeep()
		{
			if (!oSave.NormalToolbar)
				BtKeep.Text = ToolBtTextSa[ToolBtTextSa.Length - (bKeep ? 2 : 1)];

			BtKeep.BorderStyle = oSave.TopMost ? EBorder.FirstPixel : EBorder.TranspKeep;

			tsmiKeep.Checked = bKeep || oSave.TopMost;
			tsmiTopMost.Checked = bKeep && oSave.TopMost;

			// taskbar button display
			foreach (var item in new ToolStripItem[]{tsmiLeaveMinimize, tsmiLeaveClose, tsmiMinimize})
				item.Enabled = ShowInTaskbar;
		}

		#region mouse action
		private void ControlMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Capture keeps mouse moves coming to this control even when the cursor leaves it
				// during a drag.
				mouseLeftDown = e.Location;
				((Control)sender).Capture = true;
				mouseMoving = false;
			}
			if (TipA != null)
				TipA.Hide();
		}

		#endregion mouse action

		#region form event
		private void ControlMouseMove(object sender, MouseEventArgs e)
		{
			bool fMouse = oSave.ShowToolbar == EShowTbar.Mouse;

			// Each move restarts tmLeave; in MouseOrActive mode it restarts only while the panel
			// is not active.
			if (fMouse || oSave.ShowToolbar == EShowTbar.MouseOrActive)
			{
				RequestShowToolbar(true);
				tmLeave.Stop();
				if (fMouse || !activated) tmLeave.Start();
			}

			if (e.Button == MouseButtons.Left)
			{   
				// drag form
				int moveX = e.X - mouseLeftDown.X;
				int moveY = e.Y - mouseLeftDown.Y;

				// A drag starts only beyond 5 px: an offset of (3,4) is exactly 5 and does not
				// start one, while (4,4) does. The control moves with the form, so the offset
				// stays relative to mouseLeftDown.
				if (mouseMoving || Math.Sqrt(moveX * moveX + moveY * moveY) > 5)
				{   
					// move form
					this.Left += moveX;
					this.Top  += moveY;
					mouseMoving = true;
					if (TipA != null)
						TipA.Hide();
				}
			}
		}

		private void DesktopPanel_Shown(object sender, EventArgs e)
		{
			Activate();
			// Set after Activate so deactivation handling starts only once the panel has been
			// shown.
			DeactivateReady = true;
		}
		#endregion form event

		private void SetSize()
		{
			// Adds one margin after the farthest button and never goes below the minimum size.
			int width = Math.Max(nWidthMin, nBtMaxX + nBtMargin);
			int height = Math.Max(nHeightMin, nBtMaxY + nBtMargin);
			ClientSize = new Size(width, height);
		}

		private void cmsPanelOpening(object sender, CancelEventArgs e)
		{
			TipA.HideAndCancel();

			// Ctrl while opening turns Adjust mode on.
			if (ModifierKeys.HasFlag(Keys.Control) && !Program.oSave.Adjust)
			{
				Program.oSave.Adjust = true;
				SetToolStripItem(tsmiAdjust);
			}

			// tsmiKeyCmd may sit in the tooltip's menu; it is removed there only if it is the last
			// item, and reinserted at its fixed index here.
			if (tsmiAdjust.DropDownItems[tsmiKeyCmdIndex] != tsmiKeyCmd)
			{
				// move the key command item back from the tooltip menu
				var items = TipA.ContextMenuStrip.Items;
				int last = items.Count - 1;
				if (items[last] == tsmiKeyCmd)
					items.RemoveAt(last);

				tsmiAdjust.DropDownItems.Insert(tsmiKeyCmdIndex, tsmiKeyCmd);
				tsmiKeyCmdEnable.Visible = true;
				tss20.Visible = true;
			}
		}
	}
}
