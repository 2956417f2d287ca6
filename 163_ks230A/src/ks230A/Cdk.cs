/*
 * Seven void members, including two c overloads that are told apart only by their parameter types.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cdk : Pe
	{
		void c(string A, int A_1, string A_2);

		void cp(string A, string A_1, bool A_2, long A_3, string A_4);

		void Ix(int A, string A_1);

		void A(int A);

		void c(int A, long A_1, int A_2, byte[] A_3);

		void I(int A);

		void V(int A, string A_1);
	}
}
