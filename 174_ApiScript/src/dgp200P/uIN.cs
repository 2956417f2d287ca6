/*
 * uuG whose cb always returns an empty column array. cJ builds columns by handing the work to
 * another uuG, chosen by how many tokens the uIh argument carries.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class uIN : uuG
    {
        protected internal uIN(uha sess, string shellns, uIS toks) : base(sess, shellns)
        {
        }

        protected internal override laK[] cb(string bsonnames, string reqflds)
        {
            laK[] columns = new laK[0];
            return columns;
        }

        protected internal override laK[] cJ(string bsonnames, object arg)
        {
            bool check = false;
            laK[] columns = null;
            // Any argument that is not a uIh yields an empty lXN array.
            check = !(arg is uIh);
            if (check)
            {
                columns = new lXN[0];
            }
            else
            {
                uIh tokens = (uIh)arg;
                // More than one token selects uIX; one token or none selects uuo.
                check = 1 < tokens.M().UP();
                uuG ctlg;
                if (check)
                {
                    ctlg = new uIX(this.i, this.I);
                }
                else
                {
                    ctlg = new uuo(this.i, this.I);
                }
                // cxv is copied onto the delegate only when it is set.
                check = null != this.cxv;
                if (check)
                {
                    ctlg.a(this.cxv);
                }
                // The token list becomes a string array, is combined with n.D through NJ.VC, and
                // the result is passed to the delegate's cb as reqflds.
                string reqflds = NJ.VC(this.n.D, tokens.M().p(typeof(string)));
                columns = lXu.R(ctlg.cb(bsonnames, reqflds));
            }
            return columns;
        }
    }
}
