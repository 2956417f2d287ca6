/*
 * Holds ten int limbs, all zero after the parameterless constructor.
 */
using ceo230G;
using static ceo230G.YPZ;

namespace ceo230G
{
	internal sealed class YPH
	{
		public int U;

		public int J;

		public int d;

		public int l;

		public int Y;

		public int w;

		public int P;

		public int a;

		public int k;

		public int r;

		public YPH()
		{
		}

		/// <summary>
		/// Stores limb0 through limb9 in field order U, J, d, l, Y, w, P, a, k, r, so callers must
		/// pass the limbs in that order.
		/// </summary>
		public YPH(int limb0, int limb1, int limb2, int limb3, int limb4, int limb5, int limb6, int limb7, int limb8, int limb9)
		{
			U = limb0;
			J = limb1;
			d = limb2;
			l = limb3;
			Y = limb4;
			this.w = limb5;
			P = limb6;
			a = limb7;
			this.k = limb8;
			r = limb9;
		}
	}
}
