/*
 * Int-backed view compatibility policies numbered 0 to 4, with AVCP_NONE as 0.
 */
namespace VirtualDesktop
{
	enum APPLICATION_VIEW_COMPATIBILITY_POLICY : int
	{
		AVCP_NONE = 0,
		AVCP_SMALL_SCREEN = 1,
		AVCP_TABLET_SMALL_SCREEN = 2,
		AVCP_VERY_SMALL_SCREEN = 3,
		AVCP_HIGH_SCALE_FACTOR = 4
	}
}
