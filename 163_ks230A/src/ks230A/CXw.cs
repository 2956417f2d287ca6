/*
 * Adds six parameterless CXi-returning members on top of the CXd hierarchy.
 */
using ks0D4;

namespace ks230A
{
	internal interface CXw : CXd, CXa, CXM, CXQ
	{
		CXi OY();

		CXi OK();

		CXi Oh();

		CXi Op();

		CXi OO();

		CXi OB();
	}
}
