/*
 * Fourteen void members; r and a are each overloaded with unrelated parameter lists.
 */
using ks0D4;

namespace ks230A
{
	internal interface Fennevel : Pe
	{
		/// <summary>
		/// Takes two string arrays, and nothing in the signature ties their lengths together.
		/// </summary>
		void r(string A, string A_1, string[] A_2, string[] A_3);

		void a(string[] A, string[] A_1);

		void n(int A, string A_1);

		void a(string A, int A_1, string A_2);

		void d(int A, string A_1);

		void B(int A);

		void R(int A, string A_1);

		void o(string A, string A_1);

		/// <summary>
		/// The bool array is the one parameter here that the implementer can write into.
		/// </summary>
		void s(string A, bool[] A_1);

		void S(string A, string A_1, string A_2, string A_3, string A_4, bool A_5);

		void j(string A, int A_1, string A_2);

		void y(int A, string A_1, string A_2);

		void r(int A);

		void k(int A, long A_1, int A_2, byte[] A_3);
	}
}
