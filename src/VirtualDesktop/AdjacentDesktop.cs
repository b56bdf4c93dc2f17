namespace VirtualDesktop
{
	/// <summary>
	/// 隣のデスクトップの方向。値はシェルの GetAdjacentDesktop にそのまま渡す。
	/// </summary>
	enum AdjacentDesktop : int
	{
		Left = 3,
		Right = 4
	}
}
