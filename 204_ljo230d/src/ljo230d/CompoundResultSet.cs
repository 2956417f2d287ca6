/*
 * Defines statement descriptors and dialect helpers for SQL text. CDz stores a statement kind from
 * CQm, a list of CQo column hints and three flags. Each sealed or concrete subclass fixes the
 * kind: READ, INSERT with a table and a CEm source, DELETE with a table between two item lists,
 * CREATE, UPDATE and DROP with a table. CEv parses a type name with optional parenthesized
 * arguments and a column definition from a token stream, and renders column definitions and term
 * lists back to SQL text.
 */
using System.Transactions;

using evdefen.util;
using evdefen.util.data2;
using evdefen.util.charset;

namespace ljo230d
{
    public abstract class CDW
    {
        protected CDW() { }
    }

    public abstract class CDz : CDW
    {
        protected readonly CQm v;
        protected readonly bool cla;
        protected readonly bool h;
        protected readonly bool I;
        protected CQa<CQo> clb;
        /// <summary>
        /// Flags arrive as blocking, global, compact; subclass constructors list them in other
        /// orders and map them positionally here.
        /// </summary>
        protected CDz(CQm kind, CQa<CQo> hints, bool blocking, bool global, bool compact)
        {
            this.v = kind;
            this.clb = hints;
            this.cla = blocking;
            this.h = global;
            this.I = compact;
        }
        /// <summary>
        /// Gives an empty hint list and all three flags false.
        /// </summary>
        protected CDz(CQm kind) : this(kind, new CQa<CQo>(), false, false, false) { }

        // Getters
        public CQa<CQo> L()
        {
            return clb;
        }
        /// <summary>
        /// r reports the blocking flag, Y the compact flag and d the global flag.
        /// </summary>
        public bool r()
        {
            return cla;
        }
        public bool Y()
        {
            return I;
        }
        public bool d()
        {
            return h;
        }
        public CQm Q()
        {
            return this.v;
        }

        // Setters
        public void N(CQa<CQo> data)
        {
            clb = data;
        }
    }
    /// <summary>
    /// A read descriptor; compact is always false.
    /// </summary>
    internal sealed class CEN : CDz
    {
        public CEN(CQa<CQo> hints, bool global, bool blocking) : base(CQm.READ, hints, blocking, global, false) { }
    }
    internal sealed class CEC : CDz
    {
        private readonly Col table;
        private readonly CEm source;
        public CEC(Col table, CEm source) : base(CQm.INSERT)
        {
            this.table = table;
            this.source = source;
        }
        /// <summary>
        /// Leaves the target table null.
        /// </summary>
        public CEC(CEm source) : this(null, source) { }
        // Getters
        public CEm g()
        {
            return source;
        }
        public Col w()
        {
            return table;
        }
    }
    /// <summary>
    /// A DELETE descriptor with empty hints and all flags false.
    /// </summary>
    internal class CEu : CDz
    {
        private readonly Col table;
        private readonly CQa<CQx> firstItems;
        private readonly CQa<CQx> secondItems;
        public CEu(CQa<CQx> firstItems, Col table, CQa<CQx> secondItems) : base(CQm.DELETE, new CQa<CQo>(), false, false, false)
        {
            this.firstItems = firstItems;
            this.table = table;
            this.secondItems = secondItems;
        }
        // Getters
        public CQa<CQx> m()
        {
            return firstItems;
        }
        public Col c()
        {
            return table;
        }
        public CQa<CQx> s()
        {
            return secondItems;
        }
    }
    internal sealed class CEI : CDz
    {
        public CEI(CQa<CQo> hints) : base(CQm.CREATE, hints, false, false, false) { }
    }
    internal abstract class CEm
    {
        private readonly CHC kind;
        private readonly CQa<CQx> items;
        protected CEm(CHC kind, CQa<CQx> items)
        {
            this.kind = kind;
            this.items = items;
        }
        // Getters
        public CHC P()
        {
            return kind;
        }
        public CQa<CQx> K()
        {
            return items;
        }
    }
    /// <summary>
    /// Items are null, and P() hides the base P(), so a call through a CEm reference returns the
    /// kind CHC.T instead of the term.
    /// </summary>
    internal class CES : CEm
    {
        private CQt term;
        public CES(CQt term) : base(CHC.T, null)
        {
            this.term = term;
        }
        // Getters
        public CQt P()
        {
            return term;
        }
    }
    internal class CEl
    {
        private string name;
        private string[] arguments;
        public CEl(string name, string[] arguments)
        {
            this.name = name;
            this.arguments = arguments;
        }
        public string U()
        {
            return name;
        }
        public string[] B()
        {
            return arguments;
        }
    }
    internal class CEv
    {
        /// <summary>
        /// Consumes the first token; with no candidate list its text is taken as the type name. A
        /// candidate containing spaces is compared with the token joined to the following tokens
        /// fetched by d. On a match those tokens are consumed and the search ends, so a multi-word
        /// match wins over any single-word match. For example, "DOUBLE PRECISION" consumes "DOUBLE"
        /// and then "PRECISION". No match throws.
        /// </summary>
        public static CEl V(CoG tokens, string[] typeNames)
        {
            CoJ token = tokens.F();
            string typeName = null;
            if (typeNames == null)
            {
                typeName = token.m;
            }
            else
            {
                CoJ next = tokens.x();
                string singleMatch = null;
                string multiMatch = null;
                for (int i = 0; i < typeNames.Length; i++)
                {
                    string candidate = typeNames[i];
                    int spaces = CountChar(candidate, ' ');
                    if (spaces > 0)
                    {
                        CoJ[] following = tokens.d(spaces);
                        string rest = JoinTokens(following);

                        if (vE.pb(candidate, token.m + " " + rest))
                        {
                            multiMatch = candidate;
                            for (int j = 0; j < spaces; j++)
                            {
                                tokens.F();
                            }
                            break;
                        }
                    }
                    else if (vE.pb(token.m, candidate))
                    {
                        singleMatch = candidate;
                    }
                }
                if (multiMatch != null || singleMatch != null)
                {
                    typeName = multiMatch == null ? singleMatch : multiMatch;
                }
            }
            if (typeName != null)
            {
                token = tokens.x();
                Car<string> args = new Car<string>();
                // Arguments are read until ")" or the end of the tokens, skipping commas, so "(10,
                // 2)" yields "10" and "2". A token of kind CHm.F throws.
                if (token.K("("))
                {
                    tokens.F();
                    while (!tokens.r())
                    {
                        token = tokens.F();
                        if (token.cof == CHm.F)
                        {
                            throw CWK.P("DialectUtilities", "Invalid data type formatter.");
                        }
                        if (token.K(","))
                        {
                            token = tokens.F();
                        }
                        if (token.K(")"))
                        {
                            break;
                        }
                        args.Add(token.m);
                    }
                }
                return new CEl(typeName, args.g(typeof(string)));
            }
            throw CWK.P("DialectUtilities", "Invalid data type formatter.");
        }
        /// <summary>
        /// Stops at the name when first fails vE.qq, and adds one argument when only second fails.
        /// ("DECIMAL", "10", "2") gives "DECIMAL(10,2)".
        /// </summary>
        public static string V(string typeName, string first, string second)
        {
            if (!vE.qq(first))
            {
                return typeName;
            }
            if (!vE.qq(second))
            {
                return typeName + "(" + first + ")";
            }
            return typeName + "(" + first + "," + second + ")";
        }
        /// <summary>
        /// Builds " name type", then " PRIMARY KEY" and " DEFAULT value" when set; the default text
        /// is inserted unquoted.
        /// </summary>
        public static string K(CQo column, CEW quoter)
        {
            Imm sql = new Imm();
            sql.OG(" ").OG(quoter.s(CHD.L(column.K, quoter)));
            sql.OG(" ").OG(V(column.h, column.x, column.Q));
            if (column.g)
            {
                sql.OG(" PRIMARY KEY");
            }
            if (!vE.qq(column.a))
            {
                sql.OG(" DEFAULT ").OG(column.a);
            }
            return sql.ToString();
        }
        /// <summary>
        /// Only the first two type arguments are kept, in x and Q. PRIMARY must be followed by KEY,
        /// which tokens.U enforces.
        /// </summary>
        public static CQo K(CoG tokens, string[] typeNames, EF dialect)
        {
            CoJ token = tokens.F();
            CQo column = new CQo();
            column.K = B(token, dialect);
            CEl type = V(tokens, typeNames);

            column.h = type.U();

            if (type.B().Length > 0)
            {
                column.x = type.B()[0];
            }
            if (type.B().Length > 1)
            {
                column.Q = type.B()[1];
            }
            token = tokens.x();
            if (token.K("PRIMARY"))
            {
                tokens.F();
                tokens.U("KEY");
                column.g = true;
            }
            return column;
        }
        /// <summary>
        /// Uses the dialect's name for the token unless it fails vE.qq, falling back to the raw
        /// token text.
        /// </summary>
        public static string B(CoJ token, EF dialect)
        {
            string name = null;
            if (dialect != null)
            {
                name = dialect.tt(token);
            }
            if (!vE.qq(name))
            {
                return token.m;
            }
            return name;
        }
        /// <summary>
        /// Returns null for an empty term list; two terms give "-(t1, t2)", each formatted by hq.
        /// </summary>
        public static string a(CtE source, CQl formatter)
        {
            Imm sql = new Imm();
            CQa<CQt> terms = source.U();
            if (terms.B() == 0)
            {
                return null;
            }
            sql.OG("-(");
            for (int i = 0; i < terms.B(); i++)
            {
                if (i > 0)
                {
                    sql.OG(", ");
                }
                sql.OG(formatter.hq(terms.Q(i)));
            }
            sql.OG(")");
            return sql.ToString();
        }
        /// <summary>
        /// A null text counts as 0.
        /// </summary>
        private static int CountChar(string text, char character)
        {
            int count = 0;
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (character == text[i])
                    {
                        count++;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Null or empty input gives ""; otherwise token texts are joined by single spaces.
        /// </summary>
        private static string JoinTokens(CoJ[] tokens)
        {
            if (tokens == null || tokens.Length == 0)
            {
                return "";
            }
            Imm joined = new Imm();
            for (int i = 0; i < tokens.Length; i++)
            {
                if (i != 0)
                {
                    joined.OG(" ");
                }
                joined.OG(tokens[i].m);
            }
            return joined.ToString();
        }
    }
    /// <summary>
    /// An UPDATE descriptor whose global flag is always true and blocking always false.
    /// </summary>
    internal sealed class CEP : CDz
    {
        public CEP(CQa<CQo> hints, bool compact) : base(CQm.UPDATE, hints, false, true, compact) { }
    }
    internal class CEJ : CDz
    {
        private readonly Col table;
        public CEJ(Col table) : base(CQm.DROP)
        {
            this.table = table;
        }
        // Getters
        public Col e()
        {
            return table;
        }
    }
}
