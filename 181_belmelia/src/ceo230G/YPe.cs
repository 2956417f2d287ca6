/*
 * Pairs a YPI triple with one extra YPx; BuildCombTable reads B and P separately.
 */
using ceo230G;
using static ceo230G.YPZ;

namespace ceo230G
{
	internal sealed class YPe
	{
		public YPI B = new YPI();

		public YPx P = new YPx();

		public YPe()
		{
		}
	}
}
