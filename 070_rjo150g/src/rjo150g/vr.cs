/*
 * Default vm that vD.j hands out when no provider is registered; each WS call returns a new Wn.
 */
using melmetro;
using rjo150g.lib.melmetro;

namespace rjo150g
{
    internal sealed class vr : vm
	{
		public override WC WS()
		{
		    WC c = new Wn();
		    return c;
		}
	}
}
