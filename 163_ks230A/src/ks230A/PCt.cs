/*
 * One void member taking an int and a PjN of lFk.
 */
using ks0D4;
using ks8cd;

namespace ks230A
{
	internal interface PCt
	{
		void xe(int A, PjN<lFk> A_1);
	}
}
