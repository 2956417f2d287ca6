/*
 * Two members over pairs of Pot: one returns a bool, the other a Pot.
 */
using ks0D4;
using ks8cd;

namespace ks230A
{
	internal interface Pwg
	{
		bool rG(Pot A, Pot A_1);

		Pot rV(Pot A, Pot A_1);
	}
}
