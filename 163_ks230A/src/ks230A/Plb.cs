/*
 * Five members, three of which take a Pzi.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface Plb
	{
		void VL(string A);

		PzH[] JM();

		string Vc(Pzi A);

		bool xV(Pzi A, int A_1);

		object Sx(object A, Pzi A_1, int A_2);
	}
}
