/*
 * Int-backed view cloak types numbered 0 to 2, with AVCT_NONE as 0.
 */
namespace VirtualDesktop
{
	enum APPLICATION_VIEW_CLOAK_TYPE : int
	{
		AVCT_NONE = 0,
		AVCT_DEFAULT = 1,
		AVCT_VIRTUAL_DESKTOP = 2
	}
}
