/*
 * Four void members, including two p overloads that are distinguished by the type of their first
 * parameter.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cgj
	{
		void g(int A, string A_1);

		void p(int A, string A_1, string A_2, bool A_3, string A_4, string A_5, string A_6);

		void U(int A, int A_1);

		void p(byte[] A, string A_1, byte[] A_2, string A_3, int A_4, int A_5);
	}
}
