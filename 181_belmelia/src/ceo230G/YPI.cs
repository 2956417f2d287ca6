/*
 * Groups three YPx values, each allocated up front so none starts null.
 */
using ceo230G;
using static ceo230G.YPZ;

namespace ceo230G
{
	internal sealed class YPI
	{
		public YPx N = new YPx();

		public YPx w = new YPx();

		public YPx h = new YPx();

		public YPI()
		{
		}
	}
}
