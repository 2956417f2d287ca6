/*
 * Groups three YPH values, each created empty with the object.
 */
using ceo230G;
using static ceo230G.YPZ;

namespace ceo230G
{
	internal sealed class YPn
	{
		public YPH U = new YPH();

		public YPH J = new YPH();

		public YPH d = new YPH();

		public YPn()
		{
		}
	}
}
