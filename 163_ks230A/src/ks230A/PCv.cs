/*
 * One action, plus a member that returns a PjN of lFk.
 */
using ks0D4;

namespace ks230A
{
	internal interface PCv
	{
		void Jw();

		PjN<lFk> Je();
	}
}
