/*
 * Two void members; r takes an int followed by nine strings.
 */
using ks0D4;

namespace ks230A
{
	internal interface CoM
	{
		void Ar(string A, string A_1);

		void r(int A, string A_1, string A_2, string A_3, string A_4, string A_5, string A_6, string A_7, string A_8, string A_9);
	}
}
