namespace PlainDesktop
{
	/// <summary>
	/// プレーンでのウィンドウの最小化。
	/// </summary>
	enum EMinimizeAll
	{
		None = 0,
		Minimize,
		UnMinimize,
		Toggle,
	}
}
