/*
 * One member that returns a PoN of Por from two arguments.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PCP
	{
		PoN<Por> xI(gy A, eM A_1);
	}
}
