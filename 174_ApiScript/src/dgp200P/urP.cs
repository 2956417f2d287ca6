/*
 * urM factory that creates, for each session, a uhl from the stored info and a fixed urI. Every
 * uhl it creates shares the one uur made at construction.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class urP : urM
    {
        private readonly urI url;
        private readonly uur view;

        protected internal urP(uNQ info, urI mcdurl)
        {
            this.e = info;
            this.url = mcdurl;
            this.view = new uur();
        }

        internal override uSz En(uhu session)
        {
            uSz u = new uhl(this.e, session, this.url, this.view);
            return u;
        }
    }
}
