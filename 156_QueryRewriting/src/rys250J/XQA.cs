/*
 * Specializes XQL, replacing its constructor's l(6) setting with l(14).
 */
namespace rys250J
{
	internal sealed class XQA : XQL
	{
		public XQA()
			: base()
		{
			((XBk)this).l(14);
		}
	}
}
