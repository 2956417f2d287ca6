/*
 * Handles the operation its own description calls adding a credit card charge in QuickBooks. LO
 * fills one writer through dG, n and h, then branches on the writetofile value, and Am returns the
 * markup that describes the operation's inputs.
 */
namespace rqo150A
{
    internal class WcW : Wcl, lhk
    {
        /// <summary>
        /// Execute the stored procedure
        /// </summary>
        public void LO(lty rset)
        {
            // One writer is shared by every later step, so whatever dG, n and h add to it is
            // already there before either branch uses it.
            ih writer = new ih();
            this.dG(rset, writer);
            this.n(rset, writer);
            this.h(rset, writer);
            // flag1 is true when lGD.BI returns false for writetofile. In that case the writer is
            // marked FullRequest=True and its l() result goes to ht, and Ki, x and E are skipped.
            bool flag1 = !lGD.BI(rset.YC("writetofile"));
            if (!flag1)
            {
                writer.Ki();
                this.x(rset, writer);
                this.E(rset, writer);
            }
            else
            {
                writer.Ur("FullRequest=True");
                this.ht(rset, writer.l());
            }
        }

        /// <summary>
        /// Returns the Information required by the function
        /// </summary>
        public string Am()
        {
            lNb writer = new lNb();
            writer.SN("<rsb:info             desc='" + "Adds a Credit card charge in QuickBooks." + "'>");
            writer.SN("<input name='outputitem'         " + "desc='" + "The type of item to output. Unless otherwise specified, each output item will be a transaction." + "'" + " default='transaction' values='transaction,lineitem,expenseitem'/>" );
            writer.SN(WRU.j);
            writer.SN(WRU.dcr);
            writer.SN(WRU.dcp);
            writer.SN(this.y());
            writer.SN(Wcl.e);
            writer.SN("</rsb:info>");
            return writer.ToString();
        }

        /// <summary>
        /// Overrides the base member to return zero.
        /// </summary>
        protected override internal int SY()
        {
            int counter = 0;
            return counter;
        }
    }
}
