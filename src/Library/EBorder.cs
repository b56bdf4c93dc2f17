using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// ButtonA の枠スタイル。None と Single 以外は Border3DStyle の値を持ち、そのまま描く。
	/// 並び（値の順）はメニューの枠スタイル選択の項目順
	/// （RaisedOuter, SunkenOuter, RaisedInner, Raised, Etched, SunkenInner, Bump, Sunken, Adjust, Flat, None, Single）。
	/// </summary>
	internal enum EBorder {
		/// <summary>RaisedOuter 外側 1 ピクセルの枠。</summary>
		FirstPixel = Border3DStyle.RaisedOuter,
		/// <summary>SunkenOuter 外側の凹み。</summary>
		FixOut = Border3DStyle.SunkenOuter,
		/// <summary>RaisedInner 内側の浮き。</summary>
		Opacity30 = Border3DStyle.RaisedInner,
		/// <summary>Raised 通常のボタン枠。</summary>
		Default = Border3DStyle.Raised,
		/// <summary>Etched 溝（交差した凹凸）。</summary>
		FixCross = Border3DStyle.Etched,
		/// <summary>SunkenInner 内側の凹み。</summary>
		Inside = Border3DStyle.SunkenInner,
		/// <summary>Bump 畝。</summary>
		Bump = Border3DStyle.Bump,
		/// <summary>Sunken 凹み。</summary>
		Opacity50 = Border3DStyle.Sunken,
		/// <summary>Adjust 枠を描かない（透明）。</summary>
		TranspKeep = Border3DStyle.Adjust,
		/// <summary>Flat 平らな枠。</summary>
		Flat = Border3DStyle.Flat,
		/// <summary>枠なし。</summary>
		None,
		/// <summary>単線の枠。</summary>
		Single,
	}
}
