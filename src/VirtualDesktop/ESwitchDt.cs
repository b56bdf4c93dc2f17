namespace VirtualDesktop
{
	/// <summary>
	/// 切替先。Number(=Element) は番号で指定。
	/// </summary>
	enum ESwitchDt
	{
		Left,
		Right,
		First,
		Last,
		Number,
		/// <summary>
		/// Number の別名
		/// </summary>
		Element = Number
	}
}
