/*
 * Five void members mixing ints, strings and bytes; T also takes a bool array, whose elements the
 * implementer can set for the caller to read.
 */
using ks0D4;

namespace ks230A
{
	internal interface CdH
	{
		void Af(int A, string A_1);

		void ch(int A, string A_1, int A_2, string A_3, bool A_4);

		void Mw(int A, string A_1, string A_2);

		void T(string A, int A_1, byte[] A_2, string A_3, string A_4, string A_5, bool[] A_6);

		void Me(string A, int A_1, string A_2);
	}
}
