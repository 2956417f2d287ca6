/*
 * One boolean member that takes two PdM values.
 */
using ks0D4;

namespace ks230A
{
	internal interface Pgk
	{
		bool rI(PdM A, PdM A_1);
	}
}
