/*
 * Three members over objects; IZ is overloaded to accept a PjN of objects.
 */
using ks0D4;
using ks8cd;

namespace ks230A
{
	internal interface XMv
	{
		void IB(object A);

		bool IZ(object A);

		bool IZ(PjN<object> A);
	}
}
