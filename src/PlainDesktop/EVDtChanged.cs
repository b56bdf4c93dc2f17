/*
 * Kinds of desktop change: Current through Name run 0 to 7, Multiple is 8, and Changed and Switch
 * both equal Current's 0.
 */
using System.Windows.Forms;

namespace PlainDesktop
{
	enum EVDtChanged
	{
		Current = 0,
		Created,
		Destroyed,
		View,
		DestroyBegin,
		DestroyFailed,
		Moved,
		Name,
		Multiple = 8,
		Changed = Current,
		Switch = Current,
	}
}
