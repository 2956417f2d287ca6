/*
 * Seven members that work with PCN and PCQ instances, plus a bool query.
 */
using ks0D4;

namespace ks230A
{
	internal interface PCr
	{
		void xQ(int A, string[] A_1);

		PCN IG();

		void VA(PCN A);

		PCQ VT(int A);

		bool IV();

		void Vw(PCN A);

		void IJ();
	}
}
