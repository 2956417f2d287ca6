/*
 * Three void members; the two v overloads differ in whether they take any arguments.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cdg
	{
		void v(byte[] A, string A_1, int A_2);

		void K(int A, string A_1);

		void v();
	}
}
