/*
 * MAX aggregate. Invoke returns the first argument unchanged, or null when the array is null or
 * empty. Because its code is -99 and its name matches no renaming branch, the inherited Simplify
 * gives it the argument's own type.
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
    internal sealed class MaxAggregate : AggregateFunctionBase
    {
        public MaxAggregate(bool g)
            : base("MAX", (-99), g)
        {
        }
        public override object Invoke(ProviderContext cV, object[] cR)
        {
            if ((cR != null) && (cR.Length > 0))
            {
                return cR[0];
            }
            return null;
        }
    }
}
