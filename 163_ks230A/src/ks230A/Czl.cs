/*
 * Mixes int, long, bool and string queries with one-argument calls, plus three members that take
 * bool arrays.
 */
using ks0D4;

namespace ks230A
{
	internal interface Czl
	{
		int cuI();

		void wV(string A, int A_1);

		long cuA();

		void cce(long A);

		int cuT();

		void ccQ(int A);

		int cuw();

		void ccD(int A);

		/// <summary>
		/// Like GN and GY, its bool array can be filled by the implementer for the caller to read.
		/// </summary>
		void cx(long A, int A_1, int A_2, int A_3, int A_4, bool[] A_5);

		void GN(int A, int A_1, bool[] A_2);

		void GY(long A, int A_1, bool[] A_2);

		bool cue();

		bool cuQ();

		void ccf(bool A);

		bool cuD();

		bool cuf();

		void ccN(bool A);

		void ccY(string A);

		string cuN();

		void ccK(string A);
	}
}
