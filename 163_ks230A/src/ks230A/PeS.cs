/*
 * Two members over Por: one returns a Pot, the other a bool.
 */
using ks0D4;

namespace ks230A
{
	internal interface PeS
	{
		Pot II(Por A);

		bool IA(Por A);
	}
}
