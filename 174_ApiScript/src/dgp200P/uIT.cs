/*
 * Reply handler that feeds received bytes to a uYc parser created over itself, and takes uYM
 * callbacks from it. Each time PO is called with a null name, it takes the last parsed uYz. It
 * fills one argument per urI through urS.R, passes the array to M.AU, then clears that row and
 * removes it from the parser's list. The other callbacks do nothing.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class uIT : uSz, uYM
    {
        private readonly uYc parser;
        private readonly urI[] urls;

        protected internal uIT(uNQ info, uhu session, urI[] mdcurls) : base(info, session)
        {
            this.parser = new uYc(this);
            this.urls = mdcurls;
        }

        public override void hw(byte[] m, int offset, int length)
        {
            this.parser.s(m, offset, length);
        }

        public void PK(string errormsg)
        {
        }

        public void PO(string fqdn)
        {
            // Only a null name produces output; any non-null name returns at once.
            bool isRoot = null == fqdn;
            if (!isRoot)
            {
                return;
            }

            int total = this.parser.o().UP();
            uYz row = this.parser.o().cF(total - 1);
            // One slot per urI, filled in urls order.
            object[] args = new object[this.urls.Length];
            urI[] array = this.urls;
            for (int i = 0; i < array.Length; i++)
            {
                urI mcdurl = array[i];
                urS.R(args, row, mcdurl, U.I, U.czs);
            }

            this.M.AU(args);
            // The row is removed after AU, so finished rows are not kept in the parser's list.
            row.a();
            this.parser.o().Remove(row);
        }

        public void rz(int ele, string elementname)
        {
        }

        public void cI(string key, int value)
        {
        }

        public void PX(long v)
        {
        }

        public void Pz(int i)
        {
        }

        public void AI(decimal? value)
        {
        }

        public void An(double? value)
        {
        }

        public void AF(bool value)
        {
        }
    }
}
