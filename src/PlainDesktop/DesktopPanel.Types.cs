using System;
using System.Windows.Forms;
using Library;

namespace PlainDesktop
{
	internal partial class DesktopPanel : Form
	{
		/// <summary>
		/// 色メニューに表示する項目。Both は Input と Select の両方。
		/// </summary>
		internal enum EColorMenu
		{
			None = 0,
			Input = 1,
			Select = 2,
			Both = Input | Select,
		}

		/// <summary>
		/// アイコンの移動方向。値 1～4 は "-上下左右" の位置。
		/// </summary>
		internal enum EDtIconMove
		{
			None = 0,
			Up,
			Down,
			Left,
			Right,
			SameName = None,
		}

		/// <summary>
		/// アイコンの並べ順。NeedShellInfo はシェル情報の取得が必要な順、Descend は降順。
		/// </summary>
		[Flags]
		internal enum EDtIconSort
		{
			None = 0,
			Index = 1,
			Name = 2,
			X = 3,
			Y = 4,
			Distance = 5,
			Modify = NeedShellInfo | 6,
			Create = NeedShellInfo | 7,
			Size = NeedShellInfo | 8,
			Type = NeedShellInfo | 9,
			NeedShellInfo = 0x100,
			Descend = 0x1000,
		}

		/// <summary>
		/// 個別非表示のアイコンの移動先。値は移動先メニューの項目の位置。
		/// </summary>
		internal enum EHideIcon
		{
			None = 0,
			BackPanel,
			DtLeftTop,
			DtRightTop,
			DtLeftBottom,
			DtRightBottom,
			DtCenter,
			Fixed,
		}

		/// <summary>
		/// 処理中もアイコンを表示する操作。宣言順は「アイコン表示操作」メニューの項目順。
		/// </summary>
		[Flags]
		internal enum EIconShPrc
		{
			Apply = 0x001,
			BackApply = 0x002,
			Lineup = 0x004,
			Move = 0x008,
			BackLineupFit = 0x010,
			Resize = 0x020,
			SwNameRight = 0x040,
			SwHideAllAndSelected = 0x080,
			SwSelectAll = 0x100,
			HideMove = 0x200,
		}

		/// <summary>
		/// デスクトップ毎のアイコン名の保存と復元。
		/// </summary>
		internal delegate void dlDtIconSaveRestore(CDesktop dt);

		/// <summary>
		/// アイコンの整列。test が true なら確認だけ行い、整列できるかを返す。
		/// </summary>
		internal delegate bool dlgLineup(bool test);

		/// <summary>
		/// 複数行に並べるデスクトップ切替ボタンの 1 行。
		/// </summary>
		internal class CBtLine
		{
			internal int WSum;	//幅の合計
			internal int HMax;	//高さの最大
			internal int Last;	//行の最後のボタンの位置
		}

		/// <summary>
		/// デスクトップ切替ボタンとそのデスクトップ。
		/// </summary>
		internal class CDtButton
		{
			internal ButtonA Button;
			internal CDesktop Desktop;
		}

		/// <summary>
		/// 色を画像にしたファイル。
		/// </summary>
		internal class CAvertFile
		{
			internal string FullPath;
			internal string FileName;
		}
	}
}
