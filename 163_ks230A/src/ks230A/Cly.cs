/*
 * Joins CXa, CXM and Cli, adding a CXi-returning member.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cly : CXa, CXM, Cli
	{
		CXi BG();
	}
}
