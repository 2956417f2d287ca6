/*
 * Six void members taking byte arrays, strings, ints and a bool; since none returns a value, any
 * outcome shows only through side effects.
 */
using System.Net.Security;
using ks0D4;

namespace ks230A
{
	internal interface CSd
	{
		void f(byte[] A, string A_1, string A_2, string A_3, int A_4, int A_5);

		void cD(byte[] A, string A_1, string A_2, string A_3, bool A_4);

		void SG(string A, int A_1, string A_2, int A_3);

		void If(int A, string A_1);

		void pD(string A);

		void rN(int A, string A_1, string A_2);
	}
}
