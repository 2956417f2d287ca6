/*
 * Carries a limb count, a top-bit offset, a length and a word array exactly as the caller passes
 * them.
 */
using ceo230G;

namespace ceo230G
{
	internal sealed class YPS
	{
		public int N;

		public uint gap;

		public int w;

		public uint[] J;

		public YPS(int limbCount, uint topBits, int length, uint[] words)
		{
			N = limbCount;
			gap = topBits;
			w = length;
			// Keeps the caller's array reference; G passes the static orderComplement array here.
			J = words;
		}
	}
}
