/*
 * One void member taking an lFi and an Xgr.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface Pyt
	{
		void xh(lFi A, Xgr A_1);
	}
}
