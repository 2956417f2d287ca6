/*
 * One member that maps a Pot to a Pdz.
 */
using ks0D4;
using ks8cd;

namespace ks230A
{
	internal interface PbN
	{
		Pdz a(Pot A);
	}
}
