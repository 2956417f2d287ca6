/*
 * COUNT_BIG aggregate declared with type code 12, which the inherited Simplify reports unchanged.
 * Invoke ignores its context and arguments and returns the boxed value 1 on every call.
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
    internal sealed class CountBigAggregate : AggregateFunctionBase
    {
        public CountBigAggregate(bool g)
            : base("COUNT_BIG", 12, g)
        {
        }
        public override object Invoke(ProviderContext cV, object[] cR)
        {
            object ot = 1;
            return ot;
        }
    }
}
