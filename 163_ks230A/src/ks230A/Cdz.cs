/*
 * Fourteen void members; Th's bool array and xL's byte array are the only array parameters.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cdz : Pe
	{
		void TN(int A, string A_1);

		/// <summary>
		/// GT and Gw share one signature, as do TK and Tp.
		/// </summary>
		void GT(string A, int A_1, string A_2);

		void TY(int A, string A_1);

		void TK(string A, string A_1);

		void Th(string A, bool[] A_1);

		void cu(string A, string A_1, string A_2, string A_3, string A_4, bool A_5);

		void Gw(string A, int A_1, string A_2);

		void Ge(int A, string A_1, string A_2);

		/// <summary>
		/// cS is the only member here that takes six strings.
		/// </summary>
		void cS(string A, string A_1, string A_2, string A_3, string A_4, string A_5);

		void Tp(string A, string A_1);

		void ZK(int A);

		void xL(int A, long A_1, int A_2, byte[] A_3);

		void Zh(int A);

		void TO(int A, string A_1);
	}
}
