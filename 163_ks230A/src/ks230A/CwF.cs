/*
 * Eleven void members, with X overloaded on int-first and string-first parameter lists.
 */
using ks0D4;

namespace ks230A
{
	internal interface CwF : Pe
	{
		void X(int A, string A_1);

		void X(string A, int A_1, string A_2);

		/// <summary>
		/// Takes a byte array followed by two bools.
		/// </summary>
		void v(int A, byte[] A_1, bool A_2, bool A_3);

		void k(byte[] A, bool A_1);

		void L(int A, string A_1);

		void y(int A, string A_1);

		void g(string A, string A_1);

		/// <summary>
		/// R is the only parameterless member in this interface.
		/// </summary>
		void R();

		void U(string A, bool[] A_1);

		void K(string A, string A_1, string A_2, string A_3, string A_4, bool A_5);

		void p(int A, string A_1, string A_2);
	}
}
