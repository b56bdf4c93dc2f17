/*
 * Time units from Second to Week, given explicit consecutive values 0 to 4.
 */
namespace PlainDesktop
{
	enum ETimeUnit
	{
		Second = 0,
		Minute = 1,
		Hour = 2,
		Day = 3,
		Week = 4,
	}
}
