using System;

namespace Library {
	/// <summary>
	/// HotKey.KeyPressed の引数。
	/// </summary>
	internal class KeyPressedEventArgs : EventArgs {
		/// <summary>押されたホットキーの登録番号（登録順に 0 から）。</summary>
		internal int Id { get; }
		internal KeyPressedEventArgs(int id) {
			Id = id;
		}
	}
}
