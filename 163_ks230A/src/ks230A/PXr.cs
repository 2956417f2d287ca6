/*
 * A public member that returns a bool from two objects and a Pbk.
 */
using System.Net.Security;
using ks0D4;

namespace ks230A
{
	public interface PXr
	{
		bool SS(object A, object A_1, Pbk A_2);
	}
}
