/*
 * A sealed class of seven readonly fields (one string, five ints and a bool), which can be
 * assigned only during construction.
 */
using ks0D4;
using ks2d7;

namespace ks230A
{
	internal sealed class XFF
	{
		public readonly string p;

		public readonly int H;

		public readonly int X;

		public readonly int W;

		public readonly int g;

		public readonly int R;

		public readonly bool V;
	}
}
