/*
 * Two members mapping an XFH to a Plz, plus a pair over one other type.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface Plt
	{
		Plz VS(XFH A);

		Plz Vx(XFH A);

		bX Vu();

		void MO(bX A);
	}
}
