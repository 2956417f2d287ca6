/*
 * Five void members; xY, N and xN take bool arrays that the implementer can fill for the caller.
 */
using ks0D4;

namespace ks230A
{
	internal interface Pvi
	{
		void xY(int A, bool[] A_1);

		void Vf(int A);

		void N(string A, int A_1, int A_2, string A_3, bool[] A_4);

		void xN(string[] A, bool[] A_1);

		void cp(byte[] A, string A_1, long A_2, int A_3);
	}
}
