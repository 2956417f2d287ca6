/*
 * Each of the nine array-returning members has a void counterpart that takes the same leading
 * arguments plus an array of the returned type. For example, uB(a, b, c) returns XFy[], and cT(a,
 * b, c, XFy[]) accepts one, so a change to either side of a pair should keep its partner in step.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PFr
	{
		Pzv[] VK();

		XFi[] GN(string A);

		/// <summary>
		/// cI and its counterpart e both take an extra string array before the element array.
		/// </summary>
		XFM[] cI(string A, string A_1, string A_2, string[] A_3);

		XFy[] uB(string A, string A_1, string A_2);

		Pzi[] uZ(string A, string A_1, string A_2);

		XFS[] SL(string A, string A_1, string A_2);

		PzN[] Sc(string A, string A_1, string A_2);

		XFX[] Su(string A, string A_1, string A_2);

		/// <summary>
		/// cA and its counterpart Q both take an extra int after the three strings.
		/// </summary>
		Pza[] cA(string A, string A_1, string A_2, int A_3);

		void GY(Pzv[] A);

		void xx(string A, XFi[] A_1);

		void e(string A, string A_1, string A_2, string[] A_3, XFM[] A_4);

		void cT(string A, string A_1, string A_2, XFy[] A_3);

		void cw(string A, string A_1, string A_2, Pzi[] A_3);

		void ce(string A, string A_1, string A_2, XFS[] A_3);

		void cQ(string A, string A_1, string A_2, PzN[] A_3);

		void cD(string A, string A_1, string A_2, XFX[] A_3);

		void Q(string A, string A_1, string A_2, int A_3, Pza[] A_4);
	}
}
