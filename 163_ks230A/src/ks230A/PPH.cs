/*
 * Five members that each take a string first; Gp returns a string and GB returns a bool.
 */
using ks0D4;

namespace ks230A
{
	internal interface PPH
	{
		string Gp(string A);

		void xM(string A, string A_1);

		void xG(string A, int A_1);

		void GO(string A);

		bool GB(string A);
	}
}
