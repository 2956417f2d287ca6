/*
 * xD tests two ints, and f returns a bool while reporting four results through out parameters,
 * including an Encoding.
 */
using System.Text;

namespace ks230A
{
	internal interface PCz
	{
		bool xD(int A, int A_1);

		bool f(int A, out byte[] A_1, out int A_2, out int A_3, out Encoding A_4);
	}
}
