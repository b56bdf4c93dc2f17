/*
 * Implements part of the desktop panel form: toolbar visibility while the mouse leaves, fixed
 * button aspect ratio, per-desktop icon and view switching, the system animation flag, the desktop
 * removal menu, the auto-desktop button, session-end closing and disposal. The toolbar helpers
 * read oSave and the shared activated flag. The animation pair reuses one AniInfo struct for reads
 * and writes. The removal menu is rebuilt by SetMenuBtRemove before its clicks are handled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Library;

namespace PlainDesktop
{
	partial class DesktopPanel
	{
		/// <summary>
		/// Polls while the mouse may be leaving; once the cursor is outside Bounds the timer stops,
		/// and the last call passes false so the toolbar can hide.
		/// </summary>
		void tmLeaveTick( object sender, EventArgs e )
		{
			// マウスはフォームの領域内にある？
			bool MouseInForm = Bounds.Contains( Cursor.Position );
			// マウスがフォームから離れたことを確認したら終わり
			if( !MouseInForm )
			{
				tmLeave.Stop( );
			}
			RequestShowToolbar( MouseInForm );
		}

		/// <summary>
		/// Resolves the ShowToolbar setting to a yes/no; when minimized the cursor is tested
		/// against RestoreBounds, the normal-state rectangle, and unknown modes show the toolbar.
		/// </summary>
		bool CurrentShowTbar( )
		{
			bool ret;
			switch( oSave.ShowToolbar )
			{
				case EShowTbar.Show: ret = true; break;
				case EShowTbar.Hide: ret = false; break;
				case EShowTbar.Mouse: ret = ( WindowState == FormWindowState.Minimized ? RestoreBounds : Bounds ).Contains( Cursor.Position ); break;
				case EShowTbar.Active: ret = activated; break;
				case EShowTbar.MouseOrActive: ret = ( WindowState == FormWindowState.Minimized ? RestoreBounds : Bounds ).Contains( Cursor.Position ) || activated; break;
				default: ret = true; break;
			}
			return ret;
		}

		/// <summary>
		/// Grows one side so width/height reaches FixedRatio and never shrinks either; e.g. ratio
		/// 1.5, 200x80: fwidth 120 is not wider, fheight round(133.33)=133, so height becomes 133.
		/// </summary>
		static void BtFixedAspectRatio( ref int width, ref int height )
		{
			if( !BtConfig.FixedRatio.HasValue ) return;
			int fwidth = ( int )Math.Round( height * ( float )BtConfig.FixedRatio.Value );

			if( width < fwidth )
			{
				width = fwidth;
				return;
			}
			int fheight = ( int )Math.Round( width / ( float )BtConfig.FixedRatio.Value );

			if( height < fheight )
			{
				height = fheight;
			}
		}

		#region ビュー
		// 切り替えたか
		bool ApplyDesktopIconAndViewIf( )
		{
			// 現在のビュー状態
			object CurrentView = CurrentDesktopView( false, false );

			// typeDtStgsModeがオンかオフかで設定を切り替える。
			CDesktop Dt = oSave.DtStgsMode ? MyDtItem.Dts[ MyDtItem.CurrentIndex ] : GetDesktop( Program.CurrentDesktopIndex );
			// このデスクトップが設定になかった場合
			if( Dt == null )
			{
				// このデスクトップを新規作成。
				Dt = NewDesktopAndAddLo( Program.CurrentDesktopGuid );
			}
			// アイコン
			// 各デスクトップごとにアイコンをする設定になっているとき
			else if( oSave.FeatureDtIcon && oSave.DtIcon.EachDt )
			{
				// アイコンの再登録
				ApplyDesktopIcon( Dt, false, IsBitDtIconShowChange( EIconShPrc.Apply ) );
				CLineupBack.Icons = null;
			}

			// ビュー
			object NewView = Dt.View;

			// デフォルト設定が割り当てられているか
			if( NewView == null && oSave.SwitchDefaultView )
			{
				NewView = oDefaultView;
			}

			// 現在のビューと違っていれば適用する
			bool ApplyView = NewView != null && !IsSameView( CurrentView, NewView );

			if( ApplyView )
			{
				ApplyDesktopView( NewView );
			}

			// With no stored or default view, the current view is recorded on the desktop so later
			// switches back can restore it.
			if( NewView == null && oSave.SetViewAuto )
			{
				// ビューを保存
				Dt.View = CurrentView;
			}
			return ApplyView;
		}

		/// <summary>
		/// Writes iMinAnimate into the shared AniInfo and broadcasts the change; in develop mode it
		/// reads back through AnimationSetting, which overwrites AniInfo.
		/// </summary>
		bool SetAnimation( bool enable )
		{
			AniInfo.iMinAnimate = enable ? 1 : 0;

			bool ret =
				NativeMethods.SystemParametersInfo( 0x0049 /* SPI_SETANIMATION */, AniInfo.cbSize, ref AniInfo, 0x0002 /* SPIF_SENDCHANGE */ );
			if( !ret && Program.develop )
			{
				MsgBoxA.MBox( "SetAnimation(): SystemParametersInfo(): " + Util.sWin32Error() );
			}
			if( ret && Program.develop && AnimationSetting( ) != enable )
			{
				MsgBoxA.MBox( string.Format( "SetAnimation({0}): failed.", enable ) );
			}
			return ret;
		}

		bool AnimationSetting( )
		{
			if( !NativeMethods.SystemParametersInfo( 0x0048 /* SPI_GETANIMATION */, AniInfo.cbSize, ref AniInfo, 0 ) && Program.develop )
			{
				MsgBoxA.MBox( "AnimationSetting(): SystemParametersInfo(): " + Util.sWin32Error() );
			}

			return AniInfo.iMinAnimate != 0 ? true : false;
		}
		#endregion

		#region デスクトップ削除
		/// <summary>
		/// Item 0 of the drop-down is not a desktop, so desktop i lives at i+1. Items are added
		/// lazily and surplus ones hidden. The desktop being removed is disabled, since it can't be
		/// its own fallback.
		/// </summary>
		void SetMenuBtRemove( int index )
		{
			tsmiBtRemove.Tag = index;
			ToolStripItemCollection tsics = tsmiBtRemove.DropDownItems;
			int n = Program.DesktopCount;
			int Current = Program.CurrentDesktopIndex;

			for( int i = 0; i < n; i++ )
			{
				string text = RegexUnescapeOne( DesktopName( i ) );

				// エスケープを戻してから、アクセスキーをつける。
				text = text?.Replace( "&", "&&" );
				if( Program.oSave.MenuAccessKey != 0 )
				{
					text += Util.Ack( i );
				}

				int itemindex = i + 1;
				if( itemindex >= tsics.Count )
				{
					tsics.Add( new ToolStripMenuItem
					{
						Tag = i
					} );
				}
				ToolStripMenuItem tsmi = ( ToolStripMenuItem )tsics[ itemindex ];

				tsmi.Text = text;
				tsmi.Enabled = i != index;
				tsmi.CheckState = i == Current ? CheckState.Checked : CheckState.Unchecked;
				tsmi.Visible = true;
			}
			for( int i = n + 1; i < tsics.Count; i++ ) tsics[ i ].Visible = false;
		}

		/// <summary>
		/// The parent Tag holds the desktop to remove and the clicked item's Tag the fallback;
		/// holding Shift skips the confirmation.
		/// </summary>
		void tsmiBtRemoveDropDownItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			string TsiText( ToolStripItem ts )
			{
				string s = ts.Text;
				// Strips the appended access-key suffix for the message; u > 0 leaves a text that
				// starts with "(&" untouched.
				int u = s.IndexOf( "(&" );
				if( u > 0 ) s = s.Substring( 0, u ).TrimEnd( );
				return s;
			}

			ToolStripItem tsi = e.ClickedItem;
			if( sender == tsmiBtRemove && tsmiBtRemove.Tag is int index && tsi.Tag is int index1 )
			{
				if( Control.ModifierKeys != Keys.Shift )
				{
					string removed = TsiText( tsmiBtRemove.DropDownItems[ index + 1 ] );
					string fallbackto = TsiText( tsi );

					// デスクトップを削除するという意味の文章を作成し、OKなら削除
					string msg = "デスクトップ「" + removed + "」を削除します。\r\n" +
						"フォールバックは「" + fallbackto + "」です。";
					if( MsgBoxA.MBox( this, msg, MsgBoxA.MBBtns.OKCancel ) != DialogResult.OK ) return;
				}

				Program.VDManagerInternal.RemoveDesktopTh( index, index1 );
			}
		}
		#endregion

		#region 常に手前
		void SetTopMost( bool tm )
		{
			oSave.TopMost = tm;
			TopMost = tm;
		}
		#endregion

		#region autoデスクトップボタン
		internal void SetBtAutoDt( )
		{
			bool btd = Program.develop && !AutoDesktop.Stgs.ModePatrol && Stay.stay != null && ( Stay.stay.TmAutoDtDelay.Enabled || Stay.stay.TmAutoDt.Enabled );
			SetBtAutoDt( btd );
		}

		/// <summary>
		/// No auto desktops gives the default border; otherwise det picks 50 versus 30 opacity.
		/// </summary>
		internal void SetBtAutoDt( bool det )
		{
			if( BtAutoDt == null ) return;
			BtAutoDt.BorderStyle = AutoDesktop.AutoCount_ == 0 ? EBorder.Default : det ? EBorder.Opacity50 : EBorder.Opacity30;
		}

		void CmsBtAutoDtOpening( object sender, CancelEventArgs e )
		{
			// Shift swaps this menu for the panel menu at the cursor.
			if( Control.ModifierKeys == Keys.Shift )
			{
				e.Cancel = true;
				cmsPanel.Show( Cursor.Position );
				return;
			}
			AutoDesktop.SetMenuAutoDt( tsmiAutoOnOff, tsmiAutoClear );
		}
		#endregion
		void SystemEventsSessionEnding( object sender, Microsoft.Win32.SessionEndingEventArgs e )
		{
			// Logoff is allowed to proceed while the form closes itself; CloseForm is set first
			// so the closing path treats this as a real close.
			e.Cancel = false;

			Action ac = new Action( ( ) =>
			  {
				  CloseForm = true;
				  Close( );
			  } );
			// Invoke blocks until the close has run on the UI thread.
			if( InvokeRequired )
			{
				Invoke( ac );
			}
			else
			{
				ac( );
			}
		}

		void CmsBtAutoDtItemClicked( object sender, ToolStripItemClickedEventArgs e )
		{
			ToolStripItem tsi = e.ClickedItem;
			if( tsi != tsmiAutoDtStgs && tsi != tsmiAutoOnOff && tsmiAutoOnOff != tsmiAutoClear )
			{
				if( tsi == tsmiHelpAutoDtCms )
				{
					if( !Program.ShowHelpB( "CmsAutoDt", null, out string msgHelp ) ) MsgBoxA.MBox( msgHelp );
				}
			}
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				// The image is taken before components are disposed and freed afterwards, because
				// it isn't released with them.
				var last_img = pbIcon == null || pbIcon.IsDisposed ? null : pbIcon.Image;

				foreach( var cms in new ContextMenuStrip[] { cmsBtKeep, cmsPanel, cmsButton, cmsBtMyDt, cmsBtAutoDt } )
					Program.DisposeMenu( cms );
				components.Dispose( );

				// 破棄しないとメモリリークする
				if( last_img != null ) last_img.Dispose( );

				// SystemEvents is static, so without unsubscribing it would keep referencing this
				// form.
				Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= new EventHandler( SystemEventsDisplaySettingsChanged );
			}
			base.Dispose( disposing );
		}
	}
}
