/*
 * Base class for IExpression functions with the same four stored settings as ScalarFunctionBase,
 * used by RowCountVariable. It reports a non-constant, non-nullable aggregate by default, and
 * CountArgs is not virtual. Its Simplify never folds constants. It only builds a column descriptor
 * whose type code comes either from the declaration or, for code -99 with IsNullable overridden to
 * true, from the single argument adjusted by function name.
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
    internal abstract class SqlFunctionBase : IExpression
    {
        private readonly string name;
        private readonly int resultType;
        private readonly int minArgs;
        private readonly int maxArgs;
        public abstract object Invoke(ProviderContext cV, object[] cR);
        /// <summary>
        /// q is the name, x the type code, and u and t the minimum and maximum argument counts. The
        /// parameter order differs from ScalarFunctionBase.
        /// </summary>
        public SqlFunctionBase(string q, int x, int u, int t)
        {
            this.name = q;
            this.resultType = x;
            this.minArgs = u;
            this.maxArgs = t;
        }
        public string GetText()
        {
            string o = this.name;
            {
                return o;
            }
        }
        /// <summary>
        /// Returns the declared type code whatever cR holds.
        /// </summary>
        public int CountArgs(object[] cR)
        {
            int x = this.resultType;
            {
                return x;
            }
        }
        /// <summary>
        /// Returns the maximum argument count.
        /// </summary>
        public int GetPosition()
        {
            int t = this.maxArgs;
            {
                return t;
            }
        }
        /// <summary>
        /// Returns the minimum argument count.
        /// </summary>
        public int GetLength()
        {
            int u = this.minArgs;
            {
                return u;
            }
        }
        public virtual bool IsConstant()
        {
            bool o = false;
            {
                return o;
            }
        }
        public virtual bool IsNullable()
        {
            bool o = false;
            {
                return o;
            }
        }
        public virtual IResultInfo Simplify(IResultInfo[] cR)
        {
            IResultInfo Ma;
            {
                int x = CountArgs(cR);
                // IsNullable is false here, so the derive-from-argument branch needs both code -99
                // and a subclass that returns true from IsNullable.
                if (((x == -99) && this.IsNullable()))
                {
                    if ((cR.Length != 1))
                    {
                        throw ErrorFactory2.D("Wrong list of parameters in the aggregate function {0}", new object[] { this.GetText() });
                    }
                    // Column info wins over row info. With neither, x stays -99.
                    if ((cR[0].GetColumnInfo() != null))
                    {
                        SqlValue tR = cR[0].GetColumnInfo();
                        x = tR.I();
                    }
                    else if ((cR[0].GetRowInfo() != null))
                    {
                        ColumnInfo2 Kc = cR[0].GetRowInfo();
                        x = Kc.m();
                    }
                    if (StringUtil2.uQ("SUM", this.GetText()))
                    {
                        // SUM over 14 gives 11, and over 10 or 11 gives 12. For example, SUM on a
                        // code 11 argument reports 12.
                        switch (x)
                        {
                            case 14:
                                x = 11;
                                break;
                            case 10:
                            case 11:
                                x = 12;
                                break;
                        }
                    }
                    else if (StringUtil2.uQ("AVG", this.GetText()) || StringUtil2.uQ("MEDIAN", this.GetText()))
                    {
                        // For AVG and MEDIAN, codes 17, 5, 6 and 7 survive and everything else
                        // becomes 8.
                        switch (x)
                        {
                            case 17:
                            case 5:
                            case 6:
                            case 7:
                                break;
                            default:
                                x = 8;
                                break;
                        }
                    }
                    else if (StringUtil2.uQ("COUNT", this.GetText()))
                    {
                        x = 11;
                    }
                    Ma = new QLF(new ColumnInfo3(-1, ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), this.GetText(), this.GetText(), x, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
                }
                else
                {
                    // Other codes are used as declared. RowCountVariable's 11 ends up here, since
                    // IsNullable is false.
                    Ma = new QLF(new ColumnInfo3(-1, ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), this.GetText(), this.GetText(), x, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
                }
            }
            return Ma;
        }
        public virtual bool IsAggregate()
        {
            bool o = true;
            {
                return o;
            }
        }
    }
}
