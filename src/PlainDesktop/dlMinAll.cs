/*
 * Delegate type for methods that take a CPlainDtParameter and return a bool result.
 */
using System.Windows.Forms;

namespace PlainDesktop
{
	delegate bool dlMinAll(CPlainDtParameter plPara);
}
