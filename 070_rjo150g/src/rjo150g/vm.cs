/*
 * Abstract provider base; each subclass returns a WC from WS.
 */
using melmetro;
using rjo150g.lib.melmetro;

namespace rjo150g
{
	internal abstract class vm
	{
        public abstract WC WS();
    }
}
