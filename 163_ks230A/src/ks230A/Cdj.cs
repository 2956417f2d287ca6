/*
 * Twelve void members over strings, ints and longs; S takes nine arguments, with a long in second
 * place.
 */
using System.Net.Security;
using ks0D4;

namespace ks230A
{
	internal interface Cdj : Pe
	{
		void MY(string A, int A_1, string A_2);

		void AN(string A, string A_1);

		void MK(string A, string A_1, string A_2);

		/// <summary>
		/// MK and Mh have identical three-string signatures.
		/// </summary>
		void Mh(string A, string A_1, string A_2);

		void B(string A, string A_1, string A_2, string A_3, string A_4, long A_5);

		void S(string A, long A_1, string A_2, string A_3, string A_4, string A_5, string A_6, string A_7, string A_8);

		void AY(int A, string A_1);

		void ZT(int A);

		void SK(int A, long A_1, int A_2, string A_3);

		void Zw(int A);

		void AK(int A, string A_1);

		/// <summary>
		/// Ah's bool array is the only parameter in this interface that the implementer can write
		/// into for the caller.
		/// </summary>
		void Ah(string A, bool[] A_1);
	}
}
