namespace PlainDesktop
{
	/// <summary>
	/// 照合する画像か色。
	/// </summary>
	enum EMatchImage
	{
		Image = 0,
		ColorSingle,
		ColorMulti,
	}
}
