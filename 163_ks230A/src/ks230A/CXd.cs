/*
 * Extends CXa, CXM and CXQ with one more CXi-returning call.
 */
using ks0D4;

namespace ks230A
{
	internal interface CXd : CXa, CXM, CXQ
	{
		CXi ON();
	}
}
