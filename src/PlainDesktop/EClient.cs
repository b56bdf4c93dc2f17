namespace PlainDesktop
{
	/// <summary>
	/// 照合する位置と大きさの基準。
	/// </summary>
	enum EClient
	{
		Inside = 0,
		Outside,
	}
}
