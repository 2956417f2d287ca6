/*
 * Abstract factory base: subclasses build a uSz per session through En, using the shared info e.
 */
using dgp200P;

namespace dgp200P
{
    internal abstract class urM
    {
        protected internal uNQ e;

        internal abstract uSz En(uhu p0);

        protected urM()
        {
        }
    }
}
