/*
 * Schema defined by parallel arrays of field names and types rather than by encoded bytes; index i
 * of L and w describe the same field, and D reports version 4 to hAA.o.
 */
#pragma warning disable

namespace fi240Q
{
	internal class hAL : hAY
	{
		internal string[] L;

		internal het[] w;

		public hAL(string[] names, het[] types) : base(0, new byte[4], 0)
		{
			this.L = names;
			this.w = types;
		}

		public string T(int index)
		{
			return this.L[index];
		}

		public int D()
		{
			return 4;
		}

		public int u()
		{
			return this.w.Length;
		}

		public het o(int index)
		{
			return this.w[index];
		}
	}
}
