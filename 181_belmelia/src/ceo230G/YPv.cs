/*
 * Pairs two YPx values; YPZ keeps its base point in one of these.
 */
using ceo230G;
using static ceo230G.YPZ;

namespace ceo230G
{
	internal sealed class YPv
	{
		public YPx N = new YPx();

		public YPx w = new YPx();

		public YPv()
		{
		}
	}
}
