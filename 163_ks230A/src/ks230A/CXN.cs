/*
 * Combines three inherited contracts and adds one more CXi-returning member.
 */
using ks0D4;

namespace ks230A
{
	internal interface CXN : CXj, CXM, CXQ
	{
		CXi Of();
	}
}
