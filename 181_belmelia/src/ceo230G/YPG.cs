/*
 * Groups four YPH values, each created empty with the object, so no field starts null.
 */
using ceo230G;
using static ceo230G.YPZ;

namespace ceo230G
{
	internal sealed class YPG
	{
		public YPH D = new YPH();

		public YPH S = new YPH();

		public YPH A = new YPH();

		public YPH g = new YPH();

		public YPG()
		{
		}
	}
}
