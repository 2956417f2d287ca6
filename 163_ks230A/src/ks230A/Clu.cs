/*
 * Joins CXj, CXM and Cli, adding a ClS-returning member.
 */
using ks0D4;

namespace ks230A
{
	internal interface Clu : CXj, CXM, Cli
	{
		ClS BM();
	}
}
