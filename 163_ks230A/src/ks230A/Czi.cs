/*
 * Five void members; GK and Gh share one signature, and wI and wA share another.
 */
using ks0D4;

namespace ks230A
{
	internal interface Czi
	{
		void wJ(int A, string A_1);

		void GK(string A, string A_1, int A_2);

		void Gh(string A, string A_1, int A_2);

		void wI(string A, string A_1);

		void wA(string A, string A_1);
	}
}
