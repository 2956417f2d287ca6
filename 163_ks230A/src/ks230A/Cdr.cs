/*
 * Eight void members; x alone takes eleven arguments, mixing ints, strings, a bool and a byte
 * array.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cdr
	{
		void Tf(int A, string A_1);

		void x(int A, string A_1, int A_2, string A_3, string A_4, string A_5, string A_6, bool A_7, byte[] A_8, string A_9, int A_10);

		/// <summary>
		/// SB and SZ share an identical signature.
		/// </summary>
		void SB(string A, int A_1, int A_2, string A_3);

		void SZ(string A, int A_1, int A_2, string A_3);

		void GI(string A, int A_1, string A_2);

		/// <summary>
		/// e and Q share one signature, whose bool array the implementer can write into for the
		/// caller.
		/// </summary>
		void e(string A, int A_1, byte[] A_2, string A_3, string A_4, string A_5, bool[] A_6);

		void Q(string A, int A_1, byte[] A_2, string A_3, string A_4, string A_5, bool[] A_6);

		void GA(string A, int A_1, string A_2);
	}
}
