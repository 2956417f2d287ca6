/*
 * Extends Pe with byte-buffer calls, two parameterless calls, and a call taking a bool array.
 */
using System.Net.Security;
using ks0D4;

namespace ks230A
{
	internal interface Cdt : Pe
	{
		/// <summary>
		/// GV and GJ share the same byte array, int, int signature.
		/// </summary>
		void GV(byte[] A, int A_1, int A_2);

		void GJ(byte[] A, int A_1, int A_2);

		void cLY();

		void cLK();

		void TD(int A, string A_1);

		void ur(byte[] A, string A_1, string A_2, string A_3, bool[] A_4);
	}
}
