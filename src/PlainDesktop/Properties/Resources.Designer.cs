using System.Drawing;
using System.Globalization;
using System.Resources;

namespace PlainDesktop.Properties
{
	/// <summary>
	/// Resources.resx のリソース。
	/// </summary>
	internal static class Resources
	{
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager =>
			resourceMan ??= new ResourceManager("PlainDesktop.Properties.Resources", typeof(Resources).Assembly);

		/// <summary>リソースを読む時のカルチャ。null は現在の UI カルチャ。</summary>
		internal static CultureInfo Culture { get; set; }

		/// <summary>アプリのアイコン。</summary>
		internal static Icon Icon => (Icon)ResourceManager.GetObject("Icon", Culture);

		/// <summary>コマンドライン引数の説明（RTF）。太字の行から空行までが 1 項目。</summary>
		internal static string CmdHelp => ResourceManager.GetString("CmdHelp", Culture);
	}
}
