/*
 * Adapts the NoD JSON output to action and method results. FC turns off single-entity mode, sets
 * the context type to a collection of V.g plus "Output", and rebuilds the column map a from the
 * output columns in fxo.gfa. FF answers 204 without a body when no output columns and no rows
 * exist, and UI sets 200, or 400 on error.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Design;
using System.Web;

using System.Security;
using System.Security.Cryptography;

namespace sx220t
{
    /// <summary>
    /// RestODATAServerOutSchema implements the server object that handles  ODATA document output for
    /// actions and methods.
    /// All server-specific ODATA document syntax handling for output is
    /// implemented here
    /// </summary>
    internal sealed class NoF : NoD
    {
        public NoF()
        {
        }

        override public void FC(utw what)
        {
            base.FC(what);
            base.v = false;
            
            // For example, V "NS" and g "Run" give "Collection(NS.RunOutput)".
            fxr = "Collection(" + V + "." + g + "Output)";

            if (fxo != null) {
                a.Clear();
                // Entries are keyed by the lowercased column name o. When x fails the tQr.ai
                // check, o also serves as the mapped name.
                for (int idx = 0;idx < fxo.gfa.i();idx++) {
                    NJN nc = (NJN) fxo.gfa.D(idx);
                    String cn = nc.o;
                    String rn = nc.x;
                    if (tQr.ai(rn)) rn = nc.o;
                    String tp = nc.K;
                    a.R(cn.ToLower(), new Nos.Tn(rn, tp));
                }
            }
        }

        public override void FF(utw what)
        {
            // The 204 path returns before base.FF, so nothing further is written for empty
            // results.
            if (!fxx && fxo != null && (fxo.gfa == null || fxo.gfa.i() == 0) && fxv <= 0) {
                NZZ respCfg = what.o("_response");
                if (null != respCfg) respCfg.VT("statuscode", 204 + "");
                return;
            }

            base.FF(what);
        }

        protected internal override void UI(utw what, bool err)
        {
            NZZ respCfg = what.o("_response");
            if (null != respCfg)
            {
                if (err)
                {
                    respCfg.VT("statuscode", "400");
                }
                else
                {
                    respCfg.VT("statuscode", "200");
                }
            }
        }
    }
}
