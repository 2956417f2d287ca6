/*
 * Base class for functions that implement IExpression. Each stores a name, a declared type code,
 * and minimum and maximum argument counts. Simplify folds a call into a constant when every
 * argument carries column info: it runs Invoke with a null context and wraps the result in a
 * SqlValue. Otherwise it describes the result as a column of the declared type. Protected helpers
 * check argument counts, detect null values, filter out non-finite doubles, read boolean options
 * and resolve date values. Subclasses supply Invoke and may override the virtual flags.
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
    internal abstract class ScalarFunctionBase : IExpression
    {
        private readonly string name;
        private readonly int resultType;
        private readonly int minArgs;
        private readonly int maxArgs;
        public abstract object Invoke(ProviderContext cV, object[] cR);
        /// <summary>
        /// q is the name, t the type code, and x and u the minimum and maximum argument counts. A
        /// negative count turns off that bound in ValidateArguments.
        /// </summary>
        public ScalarFunctionBase(string q, int t, int x, int u)
        {
            this.name = q;
            this.resultType = t;
            this.minArgs = x;
            this.maxArgs = u;
        }
        public string GetText()
        {
            string o = this.name;
            {
                return o;
            }
        }
        /// <summary>
        /// Returns null by default.
        /// </summary>
        public virtual int[] ArgumentIndexes()
        {
            int[] t = null;
            return t;
        }
        /// <summary>
        /// Returns the declared type code and ignores cR. Simplify uses it as the result type.
        /// </summary>
        public virtual int CountArgs(object[] cR)
        {
            int t = this.resultType;
            {
                return t;
            }
        }
        public virtual bool IsGrouped()
        {
            bool o = false;
            {
                return o;
            }
        }
        /// <summary>
        /// Returns the maximum argument count.
        /// </summary>
        public int GetPosition()
        {
            int u = this.maxArgs;
            {
                return u;
            }
        }
        /// <summary>
        /// Returns the minimum argument count.
        /// </summary>
        public int GetLength()
        {
            int x = this.minArgs;
            {
                return x;
            }
        }
        public virtual bool IsAggregate()
        {
            bool o = true;
            {
                return o;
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
                int t = 0;
                // Counts how many leading arguments are non-null and carry column info. Folding
                // happens only if that count reaches the end of the array.
                for (; ((t < cR.Length) && ((cR[t] != null) && (cR[t].GetColumnInfo() != null))); t++)
                {
                }
                // An empty array is never folded, so zero-argument functions such as
                // SCOPE_IDENTITY never have Invoke called here with a null context.
                if ((cR.Length == t) && (cR.Length > 0))
                {
                    object[] yt = new object[cR.Length];
                    for (int u = 0; u < cR.Length; u++)
                    {
                        yt[u] = NameNormalizer.NN(cR[u].GetColumnInfo());
                    }
                    object dt;
                    // The context is null during folding, so an Invoke that uses cV cannot be
                    // folded safely.
                    dt = this.Invoke(null, yt);
                    Ma = new QLF(null, new SqlValue(this.CountArgs(cR), dt, (FormatOptions)null));
                }
                else
                {
                    // Not foldable: a column descriptor with the function name as its labels and
                    // the declared type code.
                    Ma = new QLF(new ColumnInfo3(-1, ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), ErrorFactory2.YG(343), this.GetText(), this.GetText(), this.CountArgs(cR), 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
                }
            }
            return Ma;
        }
        protected void ValidateArguments(object[] yt)
        {
            // A null array counts as zero arguments.
            int t = (yt == null) ? 0 : yt.Length;
            // Equal bounds mean an exact count. A mismatch throws a message worded for counts 0 to
            // 5, 7 or 8.
            if ((this.minArgs == this.maxArgs))
            {
                if ((this.minArgs == 0) && (t != 0))
                {
                    throw ErrorFactory2.S("Function", ErrorFactory2.l("No parameters are accepted.", new object[0]), new object[0]);
                }
                if ((this.minArgs == 1) && (t != 1))
                {
                    throw ErrorFactory2.S("Function", ErrorFactory2.l("You must set one parameter.", new object[0]), new object[0]);
                }
                if ((this.minArgs == 2) && (t != 2))
                {
                    throw ErrorFactory2.S("Function", ErrorFactory2.l("Two parameters are required.", new object[0]), new object[0]);
                }
                if ((this.minArgs == 3) && (t != 3))
                {
                    throw ErrorFactory2.S("Function", ErrorFactory2.l("You must set three parameters.", new object[0]), new object[0]);
                }
                if ((this.minArgs == 4) && (t != 4))
                {
                    throw ErrorFactory2.S("Function", ErrorFactory2.l("You must set four parameters.", new object[0]), new object[0]);
                }
                if ((this.minArgs == 5) && (t != 5))
                {
                    throw ErrorFactory2.S("Function", ErrorFactory2.l("You must set five parameters.", new object[0]), new object[0]);
                }
                if ((this.minArgs == 7) && (t != 7))
                {
                    throw ErrorFactory2.S("Function", ErrorFactory2.l("You must set seven parameters.", new object[0]), new object[0]);
                }
                if ((this.minArgs == 8) && (t != 8))
                {
                    throw ErrorFactory2.S("Function", ErrorFactory2.l("Eight parameters are required.", new object[0]), new object[0]);
                }
            }
            else
            {
                // Unequal bounds are checked as a range. For CASE (1 to 255), zero arguments
                // throws "You must set 1 to 255 parameters."
                if (((this.minArgs > (-1)) && (t < this.minArgs)))
                {
                    throw ErrorFactory2.S("Function", ErrorFactory2.l("You must set {0} to {1} parameters.", new object[] { this.minArgs, this.maxArgs }), new object[0]);
                }
                if (((this.maxArgs > (-1)) && (t > this.maxArgs)))
                {
                    throw ErrorFactory2.S("Function", ErrorFactory2.l("You must set {0} to {1} parameters.", new object[] { this.minArgs, this.maxArgs }), new object[0]);
                }
            }
        }
        protected bool IsNullOrDefault(object q)
        {
            {
                // True for null, or for a SqlValue whose c() returns ValueKind.Null.
                return (((q == null)) || (((q is SqlValue) && (((SqlValue)q).c() == ValueKind.Null)))) ? true : false;
            }
        }
        protected object FiniteOrNull(double dq)
        {
            {
                // NaN and positive or negative infinity become null. For example, 1.0/0 gives null
                // and 2.5 comes back boxed.
                return ((((double.IsNaN(dq) || double.IsInfinity(dq)))) ? null : (object)dq);
            }
        }
        protected bool EvaluateBool(IConnectionHost Ke, OptionKey CO, bool uw)
        {
            object Zq = Ke.GetOption(CO);
            {
                // The option value is used only when it is a bool. A missing or non-bool value
                // falls back to uw.
                return (Zq is bool) ? ((bool)Zq) : (uw);
            }
        }
        protected DateValue ResolveExpression(ProviderContext cV, object q, DateValue kj)
        {
            DateValue lj;
            // A DateValue goes through ch() and is cast back. Any other value is converted by the
            // context's write store using kj, so cV must be non-null in that case.
            lj = ((q is DateValue) ? ((DateValue)((DateValue)q).ch()) : cV.GetWriteStore().ConvertToEnumValue(q, kj));
            return lj;
        }
        /// <summary>
        /// One converter shared by all subclasses; AverageAggregate uses it for ConvertToDouble.
        /// </summary>
        protected static ValueConverter3 Converter = new ValueConverter3();
    }
}
