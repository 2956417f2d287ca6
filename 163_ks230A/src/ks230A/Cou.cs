/*
 * Accepts byte ranges, returns a byte array, and reports a long.
 */
namespace ks230A
{
	internal interface Cou
	{
		void Mx(byte[] A, int A_1, int A_2);

		byte[] ZZ();

		long cLL();
	}
}
