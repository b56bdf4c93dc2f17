using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;

namespace Library {
	/// <summary>
	/// 通知音。Windows の Media フォルダのサウンド・ファイルから選んで鳴らす。
	/// </summary>
	internal class Sound {
		/// <summary>
		/// 選べる音の名前（Media フォルダの .wav ファイル名）。無いファイルは CheckExistAndRemove で除く。
		/// </summary>
		internal static string[] saSound = {
			"Windows Notify System Generic", "Windows Notify Messaging", "Windows Notify Email",
			"Windows Notify Calendar", "Windows Proximity Notification", "Windows Message Nudge",
			"Windows Background", "Windows Foreground", "Windows Ding", "Windows Exclamation",
			"Windows Critical Stop", "Windows Error", "chimes", "chord", "ding", "notify", "tada",
			"Alarm01", "Ring01",
		};
		static Sound() {
			// 一覧を表示する前に、無いファイルを除いておく。
			CheckExistAndRemove(true, out _);
		}
		static string PathOf(string name) {
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Media", name + ".wav");
		}
		/// <summary>
		/// saSound のファイルの有無を調べる。
		/// </summary>
		/// <param name="remove">無いものを saSound から除く。</param>
		/// <param name="list">無かった音の名前。</param>
		/// <returns>全て在れば true。</returns>
		internal static bool CheckExistAndRemove(bool remove, out List<string> list) {
			list = saSound.Where(s => !File.Exists(PathOf(s))).ToList();
			if (remove && list.Count > 0) saSound = saSound.Except(list).ToArray();
			return list.Count == 0;
		}

		SoundPlayer player = new SoundPlayer();
		/// <summary>
		/// saSound[index] を鳴らす。
		/// </summary>
		/// <param name="loop">Stop() まで繰り返す。</param>
		internal void Play(int index, bool loop) {
			player.SoundLocation = PathOf(saSound[index]);
			if (loop) player.PlayLooping(); else player.Play();
		}
		/// <summary>
		/// 鳴っている音を止める。
		/// </summary>
		internal void Stop() {
			player.Stop();
		}
	}
}
