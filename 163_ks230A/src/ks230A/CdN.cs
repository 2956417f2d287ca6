/*
 * Two void members: one takes an int and a string, the other just an int.
 */
using ks0D4;

namespace ks230A
{
	internal interface CdN
	{
		void Tx(int A, string A_1);

		void ZQ(int A);
	}
}
