/*
 * Joins ClF, CXj and CXM, adding one CXi-returning member.
 */
using ks0D4;

namespace ks230A
{
	internal interface ClX : ClF, CXj, CXM
	{
		CXi Bx();
	}
}
