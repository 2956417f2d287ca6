/*
 * Groups four YPH values, each created empty along with the object.
 */
using ceo230G;

namespace ceo230G
{
	internal sealed class YPb
	{
		public YPH v = new YPH();

		public YPH n = new YPH();

		public YPH R = new YPH();

		public YPH g = new YPH();

		public YPb()
		{
		}
	}
}
