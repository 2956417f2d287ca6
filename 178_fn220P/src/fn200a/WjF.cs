/*
 * Unnamed, unique, parentless Wjk that compares itself with another WjF through Fm.
 */
using fn200a;

namespace fn200a
{
	internal class WjF : Wjk
	{
		public WjF(int[] orders) : base(true, "", null, orders, orders)
		{
		}

		public override int tu(Wnh other)
		{
			return this.Fm((WjF)other);
		}
	}
}
