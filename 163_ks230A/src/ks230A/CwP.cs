/*
 * Thirteen void members over strings; TZ also takes a string array and TB takes an int.
 */
using ks0D4;

namespace ks230A
{
	internal interface CwP
	{
		void Zp(string A);

		void ZO(string A);

		/// <summary>
		/// xc and xu share one signature, and wL and wc share another.
		/// </summary>
		void xc(string A, string A_1, string A_2, bool A_3);

		void ZB(string A);

		void TB(int A, string A_1);

		void TZ(string A, string[] A_1);

		void ZZ(string A);

		void cLL(string A);

		void cLc(string A);

		void wL(string A, string A_1);

		void xu(string A, string A_1, string A_2, bool A_3);

		void wc(string A, string A_1);

		void cLu(string A);
	}
}
