/*
 * Command identifiers whose numeric values index arrays elsewhere: None is 0, Error 1, Stay 2 and
 * so on. Inserting a member shifts every later index.
 */
namespace PlainDesktop
{
	/// <summary>
	/// コマンド。値は Stay.CmdName、Stay.CmdLine と Program.cmdBusy の添字なので順番を変えない。
	/// </summary>
	enum ECmd
	{
		None = 0,
		Error,
		Stay,
		Help,
		SimpleColor,
		InputColor,
		SelectColor,
		SelectImage,
		SwColorImage,
		Icon,
		MoveIcon,
		FitIcon,
		KeyCode,
		PlainDt,
		CreateDt,
		RemoveDt,
		SwitchDt,
		SwitchDepend,
		SwDtWinApp,
		PinApplication,
		PinWindow,
		TaskView,
		Panel,
		AutoStgs,
		ShowArgs,
		HotkeyMouse,
		AboutThis,
		Exit,
	}
}
