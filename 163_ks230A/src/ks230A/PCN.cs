/*
 * Extends PCQ with five members, one of which is a boolean query.
 */
using ks0D4;

namespace ks230A
{
	internal interface PCN : PCQ
	{
		void Ic();

		void xT(int A, string A_1);

		void Sr(int A, int A_1, string A_2);

		bool Iu();

		void IS();
	}
}
