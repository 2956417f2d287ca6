/*
 * Twelve void members over strings; rS also takes a string array and ru takes an int.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ks0D4;

namespace ks230A
{
	internal interface Paa
	{
		void JN(string A);

		void JY(string A);

		/// <summary>
		/// uL and uc share a three-string-plus-bool signature, and rx and rr share a two-string
		/// one.
		/// </summary>
		void uL(string A, string A_1, string A_2, bool A_3);

		void JK(string A);

		void ru(int A, string A_1);

		void rS(string A, string[] A_1);

		void Jh(string A);

		void Jp(string A);

		void JO(string A);

		void rx(string A, string A_1);

		void uc(string A, string A_1, string A_2, bool A_3);

		void rr(string A, string A_1);
	}
}
