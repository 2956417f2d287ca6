/*
 * Base class for single-argument aggregates. The constructor sets both the minimum and maximum
 * argument counts to 1, and stores a flag that IsConstant returns. Every subclass reports itself
 * as grouped and nullable. Because IsNullable is always true here, Simplify picks its path from
 * the declared type code alone: code -99 means the result type is taken from the argument and then
 * adjusted by function name, and any other code is used as given.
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
    internal abstract class AggregateFunctionBase : ScalarFunctionBase
    {
        private bool isConstant;
        public abstract override object Invoke(ProviderContext cV, object[] cR);
        /// <summary>
        /// q is the function name and t the declared type code. The 1, 1 passed to the base are the
        /// minimum and maximum argument counts.
        /// </summary>
        public AggregateFunctionBase(string q, int t, bool g)
            : base(q, t, 1, 1)
        {
            this.isConstant = g;
        }
        public override bool IsGrouped()
        {
            bool o = true;
            {
                return o;
            }
        }
        public override IResultInfo Simplify(IResultInfo[] cR)
        {
            IResultInfo Ma;
            {
                // CountArgs ignores cR and returns the type code given to the constructor, so t
                // starts as that code.
                int t = this.CountArgs(cR);
                if (((t == -99) && this.IsNullable()))
                {
                    // Deriving a type needs exactly one argument. Any other count raises an error
                    // that names the function.
                    if ((cR.Length != 1))
                    {
                        throw ErrorFactory2.D("Wrong list of parameters in the aggregate function {0}", new object[] { this.GetText() });
                    }
                    // Column info is tried before row info. If the argument has neither, t stays
                    // -99 through the adjustments below.
                    if ((cR[0].GetColumnInfo() != null))
                    {
                        SqlValue tR = cR[0].GetColumnInfo();
                        t = tR.I();
                    }
                    else if ((cR[0].GetRowInfo() != null))
                    {
                        ColumnInfo2 Kc = cR[0].GetRowInfo();
                        t = Kc.m();
                    }
                    // For SUM, 14 becomes 11, and 10 or 11 become 12; other codes pass through
                    // unchanged. For example, SUM over a code 10 argument yields 12.
                    if (StringUtil2.uQ("SUM", this.GetText()))
                    {
                        switch (t)
                        {
                            case 14:
                                t = 11;
                                break;
                            case 10:
                            case 11:
                                t = 12;
                                break;
                        }
                    }
                    else if (StringUtil2.uQ("AVG", this.GetText()) || StringUtil2.uQ("MEDIAN", this.GetText()))
                    {
                        // AVG and MEDIAN keep codes 17, 5, 6 and 7, and turn every other code,
                        // including -99, into 8.
                        switch (t)
                        {
                            case 17:
                            case 5:
                            case 6:
                            case 7:
                                break;
                            default:
                                t = 8;
                                break;
                        }
                    }
                    else if (StringUtil2.uQ("COUNT", this.GetText()))
                    {
                        t = 11;
                    }
                    Ma = new QLF(new ColumnInfo3(-1, ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), this.GetText(), this.GetText(), t, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
                }
                else
                {
                    // A declared code other than -99 goes straight into the descriptor, so
                    // COUNT_BIG, declared as 12, reports 12.
                    Ma = new QLF(new ColumnInfo3(-1, ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), this.GetText(), this.GetText(), t, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
                }
            }
            return Ma;
        }
        /// <summary>
        /// Always true, which lets the derive-from-argument branch of Simplify depend only on the
        /// type code.
        /// </summary>
        public override bool IsNullable()
        {
            bool o = true;
            {
                return o;
            }
        }
        public override bool IsConstant()
        {
            bool o = this.isConstant;
            {
                return o;
            }
        }
    }
}
