/*
 * Fifteen void members; L takes eleven arguments, ending in two bools.
 */
using ks0D4;

namespace ks230A
{
	internal interface Pau
	{
		void cO(string A, string A_1, string A_2, string A_3);

		void JQ(int A);

		void xB(int A, string A_1);

		/// <summary>
		/// SV and Y take bool arrays that the implementer can write into for the caller.
		/// </summary>
		void SV(int A, int A_1, bool[] A_2);

		/// <summary>
		/// xZ, rL and rc share a two-string signature.
		/// </summary>
		void xZ(string A, string A_1);

		void SJ(int A, string A_1, string A_2);

		void rL(string A, string A_1);

		void L(string A, string A_1, string A_2, long A_3, string A_4, string A_5, string A_6, string A_7, string A_8, bool A_9, bool A_10);

		void S(int A, string A_1, string A_2, long A_3, string A_4, string A_5, string A_6);

		void rc(string A, string A_1);

		/// <summary>
		/// cB carries two longs, and cZ carries a long together with a byte array.
		/// </summary>
		void cB(int A, long A_1, long A_2, int A_3);

		void Y(byte[] A, string A_1, string A_2, string A_3, bool[] A_4);

		void JD(string A);

		void Jf(int A);

		void cZ(int A, long A_1, int A_2, byte[] A_3);
	}
}
