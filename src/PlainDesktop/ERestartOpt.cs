/*
 * Restart privilege with three values. Normal, Administrator and User alias None, Admin and
 * DtUser.
 */
namespace PlainDesktop
{
	/// <summary>
	/// 再起動の権限。
	/// </summary>
	enum ERestartOpt
	{
		None = 0,
		Admin,
		DtUser,
		Normal = None,
		Administrator = Admin,
		User = DtUser,
	}
}
