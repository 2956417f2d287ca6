/*
 * A single void call that takes a byte array and two ints.
 */
using ks0D4;

namespace ks230A
{
	internal interface CdS
	{
		void MT(byte[] A, int A_1, int A_2);
	}
}
