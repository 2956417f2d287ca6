/*
 * Four members, one of which returns a PjN of lFk.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PvN
	{
		void VK(PNz A);

		void IT();

		void Vh(bool A);

		PjN<lFk> Iw();
	}
}
