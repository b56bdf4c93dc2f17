namespace PlainDesktop
{
	/// <summary>
	/// パネルの表示位置。
	/// </summary>
	enum EDtPanelLoc
	{
		Default = 0,
		Last,
		Mouse,
		Fix,
	}
}
