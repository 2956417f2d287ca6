/*
 * Wraps another provider so that, when slice expansion is on, SELECT statements get slice filters
 * added by SMx.X before the inner provider handles them; connection settings are read once in the
 * constructor.
 */
namespace dxo200P
{
    using System;

    internal class SMF : cO
    {
        private bool expandSlices;
        private bool autoExpandDetails;
        private yy connection;

        public SMF(yy c, xx d, bool e) : base(c, d)
        {
            this.connection = c;
            this.expandSlices = e;
            string str = c.SM("XeroAppAuthentication");
            // With PRIVATE app authentication, InitiateOAuth is forced OFF and any failure doing
            // so is ignored.
            if (Fe.hW(str, "PRIVATE"))
            {
                try
                {
                    c.Oe("InitiateOAuth", "OFF");
                }
                catch (Exception)
                {
                }
            }
            try
            {
                // A vx raised while reading AutoExpandDetails leaves it false.
                this.autoExpandDetails = Fe.hn(c.SM("AutoExpandDetails"), false);
            }
            catch (vx)
            {
                this.autoExpandDetails = false;
            }
        }

        public override yP OS(UG c, ODN d, int e)
        {
            OyD gF = c.vZ().i();
            if (this.expandSlices && (gF.V() == OGP.Select))
            {
                OyN i = gF.i();
                SMx.X(this.connection, i, this.autoExpandDetails);
            }
            return base.OS(c, d, e);
        }
    }
}
