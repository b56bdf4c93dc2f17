using System.Windows.Forms;

namespace PlainDesktop
{
	/// <summary>
	/// Form と文字列を受け取る。Program.ShowErrorTip、ShowMessageTip の形。
	/// </summary>
	delegate void dlVoidString(Form owner, string text);
}
