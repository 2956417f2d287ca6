/*
 * System-variable lookup with type code 11 and exactly one argument, the variable name. Invoke
 * gets the view cache from the context's connection, which is cast to ConnectionBase. When
 * StringHelper.F accepts the name and "@@ROWCOUNT", it returns the cache's result position.
 */
namespace QueryRewriting
{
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
    internal sealed class RowCountVariable : SqlFunctionBase
    {
        public RowCountVariable()
            : base("SYSTEM_VARIABLE", 11, 1, 1)
        {
        }
        public override object Invoke(ProviderContext cV, object[] cR)
        {
            // cR[0] is cast to string, so it must be a string or null.
            if (((cR != null) && (cR.Length > 0)))
            {
                ResultState Rb = null;
                if ((cV != null))
                {
                    ConnectionBase Gz = (ConnectionBase)cV.GetConnection();
                    if ((Gz != null))
                    {
                        Rb = Gz.GetViewCache();
                    }
                }
                if (StringHelper.F((string)cR[0], "@@ROWCOUNT"))
                {
                    int r = (Rb != null) ? Rb.GetResultPosition() : (-1);
                    // A missing context, connection or cache gives -1, and -1 or any other
                    // negative position is returned as null.
                    return (r > (-1)) ? (object)r : (object)null;
                }
            }
            return null;
        }
    }
}
