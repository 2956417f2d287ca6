/*
 * Groups five YPx values, each allocated when the object is built, never null.
 */
using ceo230G;
using static ceo230G.Yad;

namespace ceo230G
{
	internal sealed class YPO
	{
		public YPx J = new YPx();

		public YPx I = new YPx();

		public YPx o = new YPx();

		public YPx r = new YPx();

		public YPx G = new YPx();

		public YPO()
		{
		}
	}
}
