/*
 * Taskbar label choices numbered 0 to 6 in order; LastItem shares MyName's value of 6.
 */
namespace PlainDesktop
{
	// Label for taskbar
	enum ETaskbar
	{
		Number = 0,
		NumTotal,
		Name,
		NameNumber,
		NameNumTotal,
		TotalName,
		MyName,
		LastItem = MyName,
	}
}
