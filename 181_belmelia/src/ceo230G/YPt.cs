/*
 * Holds ten 64-bit limbs named like YPH's fields, all zero on construction.
 */
using ceo230G;

namespace ceo230G
{
	internal sealed class YPt
	{
		public long U;

		public long J;

		public long d;

		public long l;

		public long Y;

		public long w;

		public long P;

		public long a;

		public long k;

		public long r;

		public YPt()
		{
		}
	}
}
