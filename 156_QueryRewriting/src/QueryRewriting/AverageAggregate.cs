/*
 * AVG aggregate. Its type code -99 lets the inherited Simplify give it type 8 unless the
 * argument's code is 17, 5, 6 or 7. Invoke passes the first argument through
 * Converter.ConvertToDouble.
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
    internal sealed class AverageAggregate : AggregateFunctionBase
    {
        public AverageAggregate(bool g)
            : base("AVG", (-99), g)
        {
        }
        public override object Invoke(ProviderContext cV, object[] cR)
        {
            if ((cR != null) && (cR.Length > 0))
            {
                return Converter.ConvertToDouble(cR[0], 0);
            }
            // A null or empty argument array yields a boxed integer 0, not a double.
            return 0;
        }
    }
}
