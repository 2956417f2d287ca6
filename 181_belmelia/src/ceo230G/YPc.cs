/*
 * Groups five YPx values, all allocated at construction so none is null.
 */
using ceo230G;
using static ceo230G.YPZ;

namespace ceo230G
{
	internal sealed class YPc
	{
		public YPx D = new YPx();

		public YPx S = new YPx();

		public YPx A = new YPx();

		public YPx g = new YPx();

		public YPx M = new YPx();

		public YPc()
		{
		}
	}
}
