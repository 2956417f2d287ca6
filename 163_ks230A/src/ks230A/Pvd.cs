/*
 * One void member taking two ints.
 */
using ks0D4;

namespace ks230A
{
	internal interface Pvd
	{
		void xK(int A, int A_1);
	}
}
