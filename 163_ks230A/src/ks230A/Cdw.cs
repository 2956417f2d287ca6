/*
 * Fourteen void members; G alone takes ten arguments, nine of which are strings.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cdw : Pe
	{
		void Tr(int A, string A_1);

		/// <summary>
		/// Gc and Gu share one signature, and TG and TI share another.
		/// </summary>
		void Gc(string A, int A_1, string A_2);

		void TM(int A, string A_1);

		void TG(string A, string A_1);

		/// <summary>
		/// TV's bool array, like SO's byte array, is a parameter that the implementer can write
		/// into for the caller.
		/// </summary>
		void TV(string A, bool[] A_1);

		void cL(string A, string A_1, string A_2, string A_3, string A_4, bool A_5);

		void Gu(string A, int A_1, string A_2);

		void GS(int A, string A_1, string A_2);

		void ZD(int A);

		void SO(int A, long A_1, int A_2, byte[] A_3);

		void Zf(int A);

		void TJ(int A, string A_1);

		void TI(string A, string A_1);

		void G(int A, string A_1, string A_2, string A_3, string A_4, string A_5, string A_6, string A_7, string A_8, string A_9);
	}
}
