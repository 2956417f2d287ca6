/*
 * Three parameterless members, each of which returns a CXi value.
 */
using ks0D4;

namespace ks230A
{
	internal interface CXz
	{
		CXi OZ();

		CXi BL();

		CXi Bc();
	}
}
