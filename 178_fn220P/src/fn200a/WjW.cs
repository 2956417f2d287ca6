/*
 * Non-unique Wjj with no order arrays, plus a static string P.
 */
using fn200a;

namespace fn200a
{
	internal sealed class WjW : Wjj
	{
		public WjW(string name, Wnd parent) : base(name, parent)
		{
		}

		public static string P = "VALUEOFFUNC";
	}
}
