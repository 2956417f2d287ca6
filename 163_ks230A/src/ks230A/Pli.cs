/*
 * Generic over a PbQ-constrained type; its one member returns an int.
 */
using ks0D4;

namespace ks230A
{
	internal interface Pli<Plu> where Plu : PbQ
	{
		int GZ(Plu A);
	}
}
