/*
 * Same shape as PCP: returns a PoN of Por from the same two argument types.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PlN
	{
		PoN<Por> xJ(gy A, eM A_1);
	}
}
