/*
 * One void member taking an int and a string.
 */
using ks0D4;

namespace ks230A
{
	internal interface Czu
	{
		void wT(int A, string A_1);
	}
}
