/*
 * Twelve void members; AD's bool array and Sf's byte array are the only array parameters.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cdy : Pe
	{
		void AT(int A, string A_1);

		/// <summary>
		/// MJ and MA share an identical string, int, string signature.
		/// </summary>
		void MJ(string A, int A_1, string A_2);

		void Aw(int A, string A_1);

		void ZV(int A);

		void Ae(int A, string A_1);

		void AQ(string A, string A_1);

		void MI(int A, string A_1, string A_2);

		void AD(string A, bool[] A_1);

		void Y(string A, string A_1, string A_2, string A_3, string A_4, bool A_5);

		void ZJ(int A);

		void MA(string A, int A_1, string A_2);

		void Sf(int A, long A_1, int A_2, byte[] A_3);
	}
}
