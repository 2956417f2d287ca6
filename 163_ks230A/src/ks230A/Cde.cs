/*
 * Twelve void members over ints, strings and a long; Te's bool array lets the implementer hand
 * values back.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cde : Pe
	{
		void TA(int A, string A_1);

		/// <summary>
		/// Gx and Gr share the same string, int, string signature.
		/// </summary>
		void Gx(string A, int A_1, string A_2);

		void TT(int A, string A_1);

		void Tw(string A, string A_1);

		void Te(string A, bool[] A_1);

		void cc(string A, string A_1, string A_2, string A_3, string A_4, bool A_5);

		void Gr(string A, int A_1, string A_2);

		void ZN(int A);

		void GM(int A, long A_1, int A_2);

		void ZY(int A);

		void TQ(int A, string A_1);

		void GG(int A, string A_1, string A_2);
	}
}
