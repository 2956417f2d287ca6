/*
 * Six void members; xr and xM share a signature that ends in a bool.
 */
using ks0D4;

namespace ks230A
{
	internal interface Czy : Pe
	{
		void ccp(string A);

		void ccO(string A);

		void xr(string A, string A_1, string A_2, bool A_3);

		void ww(int A, string A_1);

		void ccB(string A);

		void xM(string A, string A_1, string A_2, bool A_3);
	}
}
