/*
 * Adds fourteen void members to the inherited contract; most take an int followed by strings, and
 * no result is returned to the caller.
 */
using System.Net.Security;
using ks0D4;

namespace ks230A
{
	internal interface Cdb : Pe
	{
		void AB(int A, string A_1);

		void MO(string A, int A_1, string A_2);

		void AZ(int A, string A_1);

		void TL(int A, string A_1);

		/// <summary>
		/// Sh and Sp share an identical parameter list, so only their names tell them apart.
		/// </summary>
		void Sh(int A, string A_1, int A_2, string A_3);

		void Sp(int A, string A_1, int A_2, string A_3);

		void MB(int A, string A_1, string A_2);

		/// <summary>
		/// Its bool array can be written by the implementer and read back by the caller afterward.
		/// </summary>
		void uu(int A, string A_1, int A_2, string A_3, bool[] B);

		void Tc(int A, string A_1);

		void Tu(int A, string A_1);

		void Z(int A, string A_1, int A_2, string A_3, string A_4, byte[] A_5);

		void MZ(string A, string A_1, string A_2);

		void uS(string A, string A_1, string A_2, string A_3, string A_4);

		void ux(string A, string A_1, string A_2, int A_3, string A_4);
	}
}
