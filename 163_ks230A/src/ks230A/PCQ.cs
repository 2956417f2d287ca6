/*
 * Returns a string array, two ints and a string built from two ints, plus one action.
 */
namespace ks230A
{
	internal interface PCQ
	{
		string[] JO();

		int JB();

		int JZ();

		string xA(int A, int A_1);

		void IL();
	}
}
