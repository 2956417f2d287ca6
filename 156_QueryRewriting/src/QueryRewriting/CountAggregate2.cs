/*
 * COUNT aggregate declared with type code 11, so the inherited Simplify reports 11 directly.
 * Invoke returns the boxed value 1 on every call, whatever the context or arguments, including
 * null.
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
    internal sealed class CountAggregate2 : AggregateFunctionBase
    {
        public CountAggregate2(bool g)
            : base("COUNT", 11, g)
        {
        }
        public override object Invoke(ProviderContext cV, object[] cR)
        {
            object ot = 1;
            return ot;
        }
    }
}
