/*
 * Seven members over ints and bools, five of which are parameterless queries.
 */
using ks0D4;

namespace ks230A
{
	internal interface PFF
	{
		bool GT(int A);

		int VT();

		void Gw(int A);

		int Vw();

		bool Ve();

		bool VQ();

		bool VD();
	}
}
