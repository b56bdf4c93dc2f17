/*
 * Fixed defaults read through the single static instance Default. Each property returns a value
 * built on access, and CSave copies several of them into its field initializers as ARGB ints or
 * plain numbers.
 */
using System.Drawing;
using System.Windows.Forms;
using Library;

namespace PlainDesktop.Properties
{
	/// <summary>
	/// パネルの既定値。保存した設定が無い時に使う。
	/// </summary>
	internal sealed class Settings
	{
		/// <summary>
		/// Created once at type initialization; Default returns this same instance every time.
		/// </summary>
		private static readonly Settings defaultInstance = new Settings();
		internal static Settings Default => defaultInstance;

		/// <summary>現在デスクトップのボタンの色。</summary>
		internal Color BtColorCurrent => Color.Orange;
		/// <summary>背景を表示しない時のボタンの色。</summary>
		internal Color BtColorBack => Color.Gainsboro;
		/// <summary>ボタンの文字の縁取り（距離 10 %、ぼかし 2.5）。毎回新しく作る。</summary>
		internal ButtonA.CTextEdge BtTextEdge => new ButtonA.CTextEdge();
		/// <summary>ボタンの文字の端からの位置。</summary>
		internal Padding BtTextPadding => new Padding(2);
		/// <summary>色を画像にした背景の色。変換するまでは無い。</summary>
		internal CColor ColorToImageView => null;
		/// <summary>色を画像にしたファイル。変換するまでは無い。</summary>
		internal string File => null;
	}
}
