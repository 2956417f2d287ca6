/*
 * Five parameterless accessors returning an XFv, an XFH and three generic values.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface Plz
	{
		XFv JV();

		XFH JJ();

		PjN<object> JI();

		Xjj<Pzg, PjN<object>> JA();

		Xjj<object, object> JT();
	}
}
