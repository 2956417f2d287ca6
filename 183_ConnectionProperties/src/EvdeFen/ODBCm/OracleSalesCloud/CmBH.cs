/*
 * Builds parsed-statement objects and the entry points that turn SQL text into them. CJH wraps one
 * parsed CoC together with its source text, a CmK kind and an optional exception. Its static K and
 * v first ask CmG.x for a ready result, and otherwise feed a new CAE tokenizer to CmG.F. CJn and
 * CJW are statement nodes that each keep one string taken from the tokenizer. CJT is a binary
 * arithmetic expression that CJG can wrap as a column, and CJr pairs an expression with a CIZ kind
 * and two flags. The CoC types copy through pG, which builds an empty instance and lets pV fill
 * it.
 */
using System;

namespace EvdeFen.ODBCm.OracleSalesCloud
{
    /// <summary>
    /// Statement node holding one name string; its visitor hook has an empty body, so a visitor
    /// walking statements sees nothing inside it.
    /// </summary>
    internal class CJn : CoC
    {
        private string name;

        public CJn(CAE tokenizer, CCJ context) : base(context)
        {
            // tokenizer.g() is called before tokenizer.O(), so name comes from the tokenizer state
            // after that first call; CmG.W then receives the half-built node with the same
            // tokenizer.
            tokenizer.g();
            name = tokenizer.O();
            CmG.W(this, tokenizer);
        }

        /// <summary>
        /// Reached only through pG, which passes a null context and leaves name null until pV fills
        /// it.
        /// </summary>
        private CJn(CCJ context) : base(context)
        {
        }

        public string c()
        {
            return name;
        }

        public override void pX(WZ visitor)
        {
        }

        public override object pG()
        {
            CJn copy = new CJn(null);
            // pV copies the base state first and then name.
            copy.pV(this);
            return copy;
        }

        protected override void pV(CoC source)
        {
            base.pV(source);
            // The cast throws InvalidCastException unless source is a CJn, so pV must be given an
            // instance of this type.
            CJn other = (CJn)source;
            name = other.name;
        }
    }
    /// <summary>
    /// Column that wraps a CJT expression; the two-argument constructor passes name as both base
    /// arguments, and the one-argument form passes null for both.
    /// </summary>
    internal sealed class CJG : Con, CIl
    {
        private readonly CJT expression;

        public CJG(CJT expression) : base(null, null)
        {
            this.expression = expression;
        }

        public CJG(string name, CJT expression) : base(name, name)
        {
            this.expression = expression;
        }

        public override Cov EL()
        {
            return expression;
        }

        public override bool Equals(string other)
        {
            // Returns false for every string, so this overload never reports a match.
            return false;
        }

        public override bool pr()
        {
            // True only when an expression is present and it reports true itself; pB uses this to
            // choose between delegating and CmA.D().
            return expression != null && expression.pr();
        }

        public override CmA pB()
        {
            if (pr())
            {
                return expression.pB();
            }
            else
            {
                return CmA.D();
            }
        }

        public override object pG()
        {
            // The copy shares the same CJT instance rather than cloning it; pz then copies the
            // remaining base state from this.
            CJG copy = new CJG(D(), expression);
            copy.pz(this);
            return copy;
        }

        public override bool EC()
        {
            if (t() != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Binary expression made of an operator op and two operands, left and right.
    /// </summary>
    internal sealed class CJT : Cov
    {
        private readonly CJl op;
        private readonly Cov left;
        private readonly Cov right;

        public CJT(CJl op, Cov left, Cov right)
        {
            this.op = op;
            this.left = left;
            this.right = right;
        }

        public CJl Ek()
        {
            return op;
        }

        /// <summary>
        /// Maps op to its symbol text; Concat maps to "||", and an operator not listed here gives
        /// null.
        /// </summary>
        public string Ei()
        {
            if (CJl.Add == op)
            {
                return "+";
            }
            else if (CJl.Subtract == op)
            {
                return "-";
            }
            else if (CJl.Multiply == op)
            {
                return "*";
            }
            else if (CJl.Divide == op)
            {
                return "/";
            }
            else if (CJl.Modulo == op)
            {
                return "%";
            }
            else if (CJl.Concat == op)
            {
                return "||";
            }
            else
            {
                return null;
            }
        }

        public override bool pr()
        {
            // A null operand makes the whole expression false without asking the other side.
            if (left == null || right == null)
            {
                return false;
            }
            else
            {
                return left.pr() && right.pr();
            }
        }

        /// <summary>
        /// Takes each operand's text, passes it through WI.g with a fallback of 0, applies op in
        /// double arithmetic and returns the result as a Cmd.Double CmA. For example, if the
        /// operand values come back as 7 and 2, Modulo gives 1, returned as the text "1".
        /// </summary>
        public override CmA pB()
        {
            if (!pr())
            {
                return CmA.D();
            }
            string leftText = left.pB().m(null);
            // A null text from either side short-circuits to CmA.D() before any arithmetic is
            // done.
            if (leftText == null)
            {
                return CmA.D();
            }
            string rightText = right.pB().m(null);
            if (rightText == null)
            {
                return CmA.D();
            }

            double leftValue = WI.g(leftText, 0d);
            double rightValue = WI.g(rightText, 0d);

            // Division by zero follows double rules rather than throwing: 5/0 gives positive
            // infinity and 5%0 gives NaN, and both are turned into text like any other value.
            double result;
            if (CJl.Add == op)
            {
                result = leftValue + rightValue;
            }
            else if (CJl.Subtract == op)
            {
                result = leftValue - rightValue;
            }
            else if (CJl.Modulo == op)
            {
                result = leftValue % rightValue;
            }
            else if (CJl.Multiply == op)
            {
                result = leftValue * rightValue;
            }
            else if (CJl.Divide == op)
            {
                result = leftValue / rightValue;
            }
            else
            {
                // Concat and any other unlisted operator fall through to 0, so text concatenation
                // is not computed by this method.
                result = 0;
            }
            // double.ToString() formats with the current culture, so the decimal separator in the
            // returned text follows the thread's culture.
            return new CmA(Cmd.Double, result.ToString());
        }

        public Cov Eo()
        {
            return left;
        }

        public Cov Ep()
        {
            return right;
        }

        public override object pG()
        {
            // The clone reuses the same op, left and right references, so the operand trees are
            // shared with the original.
            return new CJT(op, left, right);
        }

        /// <summary>
        /// The empty body means nothing the base pz would copy is applied to a CJT.
        /// </summary>
        protected override void pz(Cov source)
        {
        }
    }
    /// <summary>
    /// Pairs an expression with a CIZ kind and two flags; CJS keeps lists of these through En and
    /// Ek.
    /// </summary>
    internal class CJr : CIT
    {
        private readonly Cov expression;
        private readonly CIZ kind;
        private readonly bool firstFlag;
        private readonly bool secondFlag;

        public CJr(Cov expression, CIZ kind, bool firstFlag, bool secondFlag)
        {
            this.expression = expression;
            this.kind = kind;
            this.firstFlag = firstFlag;
            this.secondFlag = secondFlag;
        }

        /// <summary>
        /// A Con yields its D(), and a Cmp yields its value through m(""). Any other expression
        /// type, or a null expression, yields null.
        /// </summary>
        public string m()
        {
            if (expression is Con)
            {
                return ((Con)expression).D();
            }
            else if (expression is Cmp)
            {
                return ((Cmp)expression).pB().m("");
            }
            else
            {
                return null;
            }
        }

        public CIZ b()
        {
            return kind;
        }

        public Cov S()
        {
            return expression;
        }

        public bool U()
        {
            return firstFlag;
        }

        public bool N()
        {
            return secondFlag;
        }

        public object pG()
        {
            // Shallow copy: the new instance shares the same expression object.
            return new CJr(expression, kind, firstFlag, secondFlag);
        }
    }
    /// <summary>
    /// Result of parsing one statement: its source text, the parsed CoC, its CmK kind, and U, a
    /// public exception slot.
    /// </summary>
    internal sealed class CJH : CIT
    {
        private static CCJ defaultContext;
        private string text;
        private CoC statement;
        /// <summary>
        /// Public and mutable; l() returns it, pG copies the reference, and v stops parsing further
        /// statements once a result has it set.
        /// </summary>
        public Exception U = null;
        private CmK statementType;

        public CJH(string text, CoC statement, CmK statementType)
        {
            this.statement = statement;
            this.text = text;
            this.statementType = statementType;
        }

        public static CCJ v()
        {
            return defaultContext;
        }

        public CoC D()
        {
            return statement;
        }

        public string S()
        {
            return text;
        }

        public CmK g()
        {
            return statementType;
        }

        public bool I()
        {
            // Only Update, Insert and Delete give true; every other CmK gives false.
            return statementType == CmK.Update || statementType == CmK.Insert || statementType == CmK.Delete;
        }

        public Exception l()
        {
            return U;
        }

        public CJS P()
        {
            // Each typed accessor from here on is an as-cast of the same statement, so it returns
            // null when statement is null or of another type.
            return statement as CJS;
        }

        public Cmy t()
        {
            return statement as Cmy;
        }

        public CJy K()
        {
            return statement as CJy;
        }

        public Col e()
        {
            return statement as Col;
        }

        public CJE N()
        {
            return statement as CJE;
        }

        public CJC q()
        {
            return statement as CJC;
        }

        public CJp x()
        {
            return statement as CJp;
        }

        public Cmm F()
        {
            return statement as Cmm;
        }

        public CmJ R()
        {
            return statement as CmJ;
        }

        public Com W()
        {
            return statement as Com;
        }

        public CJX Z()
        {
            return statement as CJX;
        }

        public CJB ov()
        {
            return statement as CJB;
        }

        public CJm oD()
        {
            return statement as CJm;
        }

        public CJF oS()
        {
            return statement as CJF;
        }

        public CJU og()
        {
            return statement as CJU;
        }

        public CoA oI()
        {
            return statement as CoA;
        }

        public CJn ol()
        {
            return statement as CJn;
        }

        public CJv oP()
        {
            return statement as CJv;
        }

        public CJQ ot()
        {
            return statement as CJQ;
        }

        public CJW oK()
        {
            return statement as CJW;
        }

        public CmQ oe()
        {
            return statement as CmQ;
        }

        public CoE oN()
        {
            return statement as CoE;
        }

        public object pG()
        {
            // The statement is deep-copied through its own pG when present, while U is copied by
            // reference.
            return new CJH(text, statement == null ? null : (CoC)statement.pG(), statementType)
            {
                U = U
            };
        }

        public static bool I(string sql)
        {
            // A null sql throws NullReferenceException at Trim. Leading whitespace and letter case
            // are ignored, so "  SELECT 1" gives true, and only the prefix is checked, so
            // "selection" also gives true.
            return sql.Trim().ToLower().StartsWith("select");
        }

        public void O(CIW source)
        {
            Cml rewriter = new Cml();
            // statement is replaced before the error check, so when rewriter.c() is non-null the
            // rewritten statement stays in place and the error is thrown afterwards.
            statement = rewriter.D(source, statement);
            if (rewriter.c() != null)
            {
                throw rewriter.c();
            }
        }

        public static CJH j(string sql)
        {
            return K(sql, defaultContext);
        }

        public static CJH K(string sql, CCJ context)
        {
            // A null from CmG.x sends the text through a new CAE and CmG.F, whose result is
            // returned as is and may be null.
            CJH result = CmG.x(sql, context);
            if (result != null)
            {
                return result;
            }
            CAE tokenizer = new CAE(sql);
            result = CmG.F(tokenizer, context);
            return result;
        }

        public static CJH[] Y(string sql)
        {
            return v(sql, defaultContext);
        }

        /// <summary>
        /// When CmG.x handles the whole text, its result is the only element. Otherwise statements
        /// are read one after another from a single shared tokenizer.
        /// </summary>
        public static CJH[] v(string sql, CCJ context)
        {
            CGr<CJH> statements = new CGr<CJH>();
            CJH result = CmG.x(sql, context);
            if (result != null)
            {
                statements.Add(result);
            }
            else
            {
                CAE tokenizer = new CAE(sql);
                while (!tokenizer.Bm())
                {
                    CAC token = tokenizer.S();
                    // A token whose b() is true is stepped past with tokenizer.g() before the next
                    // parse, unless Bm() already reports true, which ends the loop.
                    if (token.b())
                    {
                        if (tokenizer.Bm())
                        {
                            break;
                        }
                        tokenizer.g();
                    }

                    result = CmG.F(tokenizer, context);
                    if (result != null)
                    {
                        statements.Add(result);

                        // The first result carrying an exception is kept, but it ends the loop, so
                        // any text after it is not parsed.
                        if (result.l() != null)
                        {
                            break;
                        }
                    }
                }

                // Reachable only on the tokenizer path; collecting no statements throws the "Empty
                // statement." error instead of returning an empty array.
                if (statements.O() == 0)
                {
                    throw tokenizer.v(CmT.l("Empty statement.", new object[0]));
                }
            }
            return statements.e(typeof(CJH));
        }
    }
    /// <summary>
    /// Same shape as CJn: one name string set from the tokenizer, an empty visitor hook, and
    /// copying through the private constructor and pV.
    /// </summary>
    internal class CJW : CoC
    {
        private string name;

        public CJW(CAE tokenizer, CCJ context) : base(context)
        {
            tokenizer.g();
            name = tokenizer.O();
            CmG.W(this, tokenizer);
        }

        private CJW(CCJ context) : base(context)
        {
        }

        public override void pX(WZ visitor)
        {
        }

        public string g()
        {
            return name;
        }

        public override object pG()
        {
            CJW copy = new CJW(null);
            copy.pV(this);
            return copy;
        }

        protected override void pV(CoC source)
        {
            base.pV(source);
            CJW other = (CJW)source;
            name = other.name;
        }
    }
}
