namespace PlainDesktop
{
	/// <summary>
	/// 自動のログの種類。
	/// </summary>
	enum ELog
	{
		Normal = 0,
		Info,
		Error,
		Develop,
	}
}
