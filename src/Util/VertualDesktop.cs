/*
 * Drives Windows virtual desktops by synthesizing Win+Ctrl shortcuts through SendInput: Win+Ctrl+D
 * to create, Win+Ctrl+F4 to close the current desktop, and Win+Ctrl+Left or Right to switch. Each
 * method builds three key-down events, lets addUpKey append the releases, and reports whether
 * every event was queued.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Library;
using static Library.SendKey;

namespace Library
{
	static partial class Util {
	internal class VertualDesktop
	{
		internal static bool Create()
		{
			List<INPUT> lsKey = new List<INPUT>();
			INPUT kLWin = KeyInput(Keys.LWin);
			INPUT kCtrl = KeyInput(Keys.ControlKey);
			INPUT kVk = KeyInput(Keys.D);
			lsKey.Add(kLWin);
			lsKey.Add(kCtrl);
			lsKey.Add(kVk);

			addUpKey(lsKey);
			return sendInput(lsKey, "Create");
		}

		internal static bool Remove()
		{
			List<INPUT> lsKey = new List<INPUT>();
			INPUT kLWin = KeyInput(Keys.LWin);
			INPUT kCtrl = KeyInput(Keys.ControlKey);
			INPUT kVk = KeyInput(Keys.F4);
			lsKey.Add(kLWin);
			lsKey.Add(kCtrl);
			lsKey.Add(kVk);

			addUpKey(lsKey);
			return sendInput(lsKey, "Remove");
		}

		internal static bool Switch( bool right )
		{
			List<INPUT> lsKey = new List<INPUT>();
			INPUT kLWin = KeyInput(Keys.LWin);
			INPUT kCtrl = KeyInput(Keys.ControlKey);
			INPUT kVk = KeyInput( right?Keys.Right:Keys.Left );
			lsKey.Add(kLWin);
			lsKey.Add(kCtrl);
			lsKey.Add(kVk);

			addUpKey(lsKey);
			return sendInput(lsKey, "Move");
		}

		/// <summary>
		/// Appends a key-up entry for each key in reverse order, so [LWin, Ctrl, D] becomes [LWin,
		/// Ctrl, D, D up, Ctrl up, LWin up]; i holds the starting count, so appended entries are
		/// never revisited.
		/// </summary>
		static void addUpKey(List<INPUT> lsKey)
		{
			for ( int i=lsKey.Count, j=0; j<i; j++ )
			{
				INPUT key = lsKey[i-j-1];
				key.ki.dwFlags |= NativeMethods.KEYEVENTF_KEYUP;
				lsKey.Add(key);
			}
		}
		static bool sendInput(List<INPUT> lsKey, string method)
		{
			int call = lsKey.Count;
			#pragma warning disable 612, 618
			uint uSent = NativeMethods.SendInput((UInt32)call, lsKey.ToArray(), INPUT.SizeOf );
			// SendInput returns how many events it inserted, and anything short of the full count
			// is reported as failure.
			if ( call!=uSent )
			{
				return false;
			}
			return true;
		}
	}
}
}
