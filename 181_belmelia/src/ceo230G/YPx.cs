/*
 * Holds sixteen 32-bit limbs, all zero after the parameterless constructor.
 */
using ceo230G;

namespace ceo230G
{
	internal sealed class YPx
	{
		public uint v;

		public uint n;

		public uint R;

		public uint g;

		public uint j;

		public uint D;

		public uint I;

		public uint O;

		public uint x;

		public uint c;

		public uint p;

		public uint k;

		public uint q;

		public uint b;

		public uint h;

		public uint T;

		public YPx()
		{
		}

		/// <summary>
		/// Stores limb0 through limb15 in field order v, n, R, g, j, D, I, O, x, c, p, k, q, b, h,
		/// T, so callers must pass limbs in that exact order.
		/// </summary>
		public YPx(uint limb0, uint limb1, uint limb2, uint limb3, uint limb4, uint limb5, uint limb6, uint limb7, uint limb8, uint limb9, uint limb10, uint limb11, uint limb12, uint limb13, uint limb14, uint limb15)
		{
			v = limb0;
			n = limb1;
			R = limb2;
			g = limb3;
			j = limb4;
			D = limb5;
			I = limb6;
			O = limb7;
			x = limb8;
			c = limb9;
			p = limb10;
			k = limb11;
			q = limb12;
			b = limb13;
			h = limb14;
			T = limb15;
		}
	}
}
