/*
 * Byte-array calls with int arguments, a call taking a Cgu, and bool and parameterless calls.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cbz
	{
		int MS(byte[] A, int A_1, int A_2);

		void cN(byte[] A, int A_1, int A_2, int A_3, int A_4);

		void Oh(byte[] A);

		void Op(Cgu A);

		void ZO();

		void OO(bool A);

		void ZB();
	}
}
