/*
 * Nine void members; SI takes a long, a byte array and two ints, while OM, OG and OV each take a
 * single long.
 */
using ks0D4;

namespace ks230A
{
	internal interface Ckk : Pe
	{
		void IB(int A, string A_1);

		void rZ(string A, int A_1, string A_2);

		void IZ(int A, string A_1);

		void AL(int A, string A_1);

		void ML(int A, string A_1, string A_2);

		void OM(long A);

		void OG(long A);

		void SI(long A, byte[] B, int A_1, int A_2);

		void OV(long A);
	}
}
