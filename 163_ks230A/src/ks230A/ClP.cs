/*
 * Joins ClF, CXa and CXM, adding one CXi-returning member.
 */
using ks0D4;

namespace ks230A
{
	internal interface ClP : ClF, CXa, CXM
	{
		CXi BS();
	}
}
