/*
 * Extends another interface with twenty-one void members whose parameters are mostly strings,
 * often followed by parallel-looking int and string arrays; nothing is returned, so results can
 * reach the caller only through side effects or writable arrays.
 */
using ks0D4;

namespace ks230A
{
	internal interface CdM : XX
	{
		void MQ(string A, int A_1, string A_2);

		void SN(string A, int A_1, string A_2, string A_3);

		void MD(string A, int A_1, string A_2);

		void SY(string A, string A_1, string A_2, string[] B);

		/// <summary>
		/// The array arguments carry no length contract in the signature, so callers and
		/// implementers must agree on their sizes themselves.
		/// </summary>
		void K(string A, string A_1, string A_2, bool A_3, int[] A_4, string[] A_5);

		void cO(string A, string A_1, bool A_2, int[] A_3, string[] A_4);

		void L(string A, string A_1, string A_2, bool A_3, string[] A_4, string[] A_5, int[] A_6, string[] A_7);

		void cB(string A, string A_1, bool A_2, int[] A_3, string[] A_4);

		void cZ(string A, string A_1, bool A_2, int[] A_3, string[] A_4);

		void w(string A, string A_1, long A_2, bool A_3, string[] A_4, int[] A_5, string[] A_6);

		void h(string A, string A_1, bool A_2, string[] A_3, int[] A_4, string[] A_5);

		void p(string A, string A_1, bool A_2, string[] A_3, int[] A_4, string[] A_5);

		void O(string A, string A_1, string A_2, bool A_3, int[] A_4, string[] A_5);

		/// <summary>
		/// Takes three separate bool flags plus three arrays; its long argument sits in the same
		/// position as the one in w.
		/// </summary>
		void u(string A, string A_1, long A_2, bool A_3, bool A_4, bool A_5, string[] A_6, int[] A_7, string[] A_8);

		void c(string A, string A_1, int A_2, string A_3, string A_4, string[] A_5, string[] A_6, bool[] A_7);

		void ZI(string A);

		void ZA(string A);

		/// <summary>
		/// A bool array is passed as a reference to its elements, so the implementation can set
		/// entries that the caller reads afterward.
		/// </summary>
		void Mf(string A, int A_1, bool[] A_2);

		void MN(string A, string A_1, int A_2);

		/// <summary>
		/// The only member here that takes raw bytes, and one of three that take a long.
		/// </summary>
		void uL(string A, string A_1, int A_2, long A_3, byte[] A_4);

		void uc(string A, string A_1, int A_2, int A_3, string A_4);
	}
}
