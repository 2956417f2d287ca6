/*
 * Evaluates SQL CASE over a flat argument array. Position 0 holds the value being tested, or null
 * for the searched form. It is followed by (condition, result) pairs, and an even total length
 * adds a trailing ELSE value. Invoke returns the first matching result. Simplify computes the
 * result type by folding each result position, and the ELSE value, through WiderType. A static QKO
 * instance does the equality tests for the simple form.
 */
namespace QueryRewriting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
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
    internal sealed class CaseFunction : ScalarFunctionBase
    {
        private bool isConstant;
        public CaseFunction()
            : this(false)
        {
        }
        /// <summary>
        /// Accepts 1 to byte.MaxValue (255) arguments. Its type code is -99, so the real type comes
        /// from Simplify. The parameterless constructor gives a non-constant instance.
        /// </summary>
        public CaseFunction(bool g)
            : base("CASE", (-99), 1, byte.MaxValue)
        {
            this.isConstant = g;
        }
        /// <summary>
        /// cR must not be null. An empty array returns null.
        /// </summary>
        public override object Invoke(ProviderContext cV, object[] cR)
        {
            if ((cR.Length > 0))
            {
                // An even length means the last slot is ELSE, so pairs end two slots before the
                // end. For length 6, t is 4, the pairs are (1,2) and (3,4), and slot 5 is ELSE.
                // For length 5, t is also 4 and there is no ELSE.
                bool z = ((cR.Length % 2) == 0);
                int t = z ? (cR.Length - 2) : (cR.Length - 1);
                // A null first slot selects the searched form. Each condition is turned into a
                // string and passed to StringUtil2.uD.
                if ((cR[0] == null))
                {
                    for (int u = 1; u <= t; u += 2)
                    {
                        bool pU = false;
                        try
                        {
                            pU = StringUtil2.uD(cR[u].ToString(), false);
                        }
                        catch (System.Exception)
                        {
                        }
                        if (pU)
                        {
                            return cR[u + 1];
                        }
                    }
                }
                else
                {
                    object o = cR[0];
                    for (int u = 1; u <= t; u += 2)
                    {
                        // In the simple form the first slot is compared with each WHEN value using
                        // ConditionOperator.Equal. The first true comparison wins.
                        bool c = Comparer.W(o, cR[u], ConditionOperator.Equal);
                        if (c)
                        {
                            return cR[u + 1];
                        }
                    }
                }
                // With no match, the ELSE value is returned if one exists, otherwise null.
                return z ? cR[cR.Length - 1] : null;
            }
            return null;
        }
        /// <summary>
        /// Finds the result type by widening over the result arguments; null constants are skipped.
        /// A column argument's type widens the running type as well.
        /// </summary>
        public override IResultInfo Simplify(IResultInfo[] cR)
        {
            bool z = ((cR.Length % 2) == 0);
            int t = z ? (cR.Length - 2) : (cR.Length - 1);
            int u = (-99);
            for (int x = 1; x <= t; )
            {
                if ((cR[x + 1].GetColumnInfo() != null))
                {
                    if ((cR[x + 1].GetColumnInfo().c() != ValueKind.Null))
                    {
                        u = WiderType(u, cR[x + 1].GetColumnInfo().I());
                    }
                }
                else if ((cR[x + 1].GetRowInfo() != null))
                {
                    u = WiderType(u, cR[x + 1].GetRowInfo().m());
                }
                // For an even length, once the last pair has been read the index steps by 1 onto
                // the ELSE slot. Trace for length 6 (t = 4): x=1 reads slot 2, x=3 reads slot 4,
                // x=4 reads ELSE slot 5, then x=5 ends the loop. With one or two arguments t is 0,
                // the loop never runs, and the type stays -99.
                if (z && (((x + 2) > t)))
                {
                    x += 1;
                }
                else
                {
                    x += 2;
                }
            }
            IResultInfo Ma = new QLF(new ColumnInfo3(-1, ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), this.GetText(), this.GetText(), u, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
            return Ma;
        }
        public override bool IsConstant()
        {
            bool o = this.isConstant;
            {
                return o;
            }
        }
        /// <summary>
        /// Combines a running type code t with a new code x. -99 means no type yet, so x is taken
        /// as it is. Equal codes stay the same. The groups 14/10/11, 12 and 15/8/7 combine within
        /// that set, and anything outside gives 16. For example: (10,11) gives 11, (10,12) gives
        /// 12, (12,8) gives 8, and (8,5) gives 16.
        /// </summary>
        private static int WiderType(int t, int x)
        {
            int g;
            if ((t == (-99)))
            {
                g = x;
            }
            else if ((t == x))
            {
                g = x;
            }
            else if ((t == 12))
            {
                switch (x)
                {
                    case 14:
                    case 10:
                    case 11:
                    case 12:
                        g = 12;
                        break;
                    case 15:
                    case 8:
                    case 7:
                        g = 8;
                        break;
                    default:
                        g = 16;
                        break;
                }
            }
            else if ((t == 14) || (t == 11) || (t == 10))
            {
                switch (x)
                {
                    case 14:
                    case 11:
                    case 10:
                        g = 11;
                        break;
                    case 12:
                        g = 12;
                        break;
                    case 15:
                    case 8:
                    case 7:
                        g = 8;
                        break;
                    default:
                        g = 16;
                        break;
                }
            }
            else if ((t == 8) || (t == 15) || (t == 7))
            {
                switch (x)
                {
                    case 12:
                    case 14:
                    case 10:
                    case 11:
                        g = 8;
                        break;
                    case 15:
                    case 8:
                    case 7:
                        g = 8;
                        break;
                    default:
                        g = 16;
                        break;
                }
            }
            else
            {
                g = 16;
            }
            return g;
        }
        /// <summary>
        /// One comparer shared by every CaseFunction instance.
        /// </summary>
        private static QKO Comparer = new QKO();
    }
}
