/*
 * Two void members; K takes eight arguments, ending in a bool.
 */
using ks0D4;

namespace ks230A
{
	internal interface CdQ
	{
		void v(int A, string A_1);

		void K(int A, string A_1, string A_2, int A_3, int A_4, int A_5, string A_6, bool A_7);
	}
}
