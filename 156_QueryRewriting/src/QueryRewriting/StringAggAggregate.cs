/*
 * STRING_AGG aggregate declared with type code 16, which the inherited Simplify uses directly.
 * Invoke returns null on every call, whatever its context or arguments.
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
    internal sealed class StringAggAggregate : AggregateFunctionBase
    {
        public StringAggAggregate(bool g)
            : base("STRING_AGG", 16, g)
        {
        }
        public override object Invoke(ProviderContext cV, object[] cR)
        {
            object ot = null;
            return ot;
        }
    }
}
