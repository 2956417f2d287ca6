/*
 * SCOPE_IDENTITY with type code 16 and no arguments. Invoke works only when the context's
 * connection is a Connection whose view cache has a result source that StringUtil2.CZ rejects. It
 * asks the connection for column info using the cache's text, key and source. For the first entry
 * whose SS() is true and whose J() name is non-null, it reads the first cached row by the
 * lowercased name. Every other path returns null.
 */
namespace QueryRewriting
{
    using System;
    using System.Data.Common;
    using System.Transactions;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Hosting;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    internal sealed class ScopeIdentityFunction : ScalarFunctionBase
    {
        public ScopeIdentityFunction()
            : base("SCOPE_IDENTITY", 16, 0, 0)
        {
        }
        public override object Invoke(ProviderContext cV, object[] cR)
        {
            // cV must be non-null.
            IConnectionHost Ke = cV.GetConnection();
            object ot;
            if ((Ke is Connection))
            {
                ResultState Rb = ((Connection)Ke).GetViewCache();
                if (((Rb != null) && !StringUtil2.CZ(Rb.GetResultSource())))
                {
                    try
                    {
                        ColumnInfo2[] gN = Ke.GetProcedures(Rb.GetResultText(), Rb.GetResultKey(), Rb.GetResultSource());
                        for (int t = 0; ((gN != null) && (t < gN.Length)); t++)
                        {
                            if (gN[t].SS())
                            {
                                string Ld = gN[t].J();
                                ResultList<ResultRow> pU = Rb.GetResults();
                                // Requires at least one cached row. Only row 0 is read.
                                if (((pU != null) && (pU.ra() > 0)) && (Ld != null))
                                {
                                    return pU.LB(0).Br(Ld.ToLower());
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            return ot = null;
        }
    }
}
