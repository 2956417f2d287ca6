/*
 * Three void members taking an int, two of them with a string or bytes added.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cdo
	{
		void Ze(int A);

		void TS(int A, string A_1);

		void GL(int A, string A_1, byte[] A_2);
	}
}
