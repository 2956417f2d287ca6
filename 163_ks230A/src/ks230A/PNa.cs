/*
 * Parses and represents a statement of PwC.Merge kind (PNa), which reads an INTO target, a USING
 * source, an ON condition and a series of WHEN MATCHED / WHEN NOT MATCHED clauses, along with
 * several smaller statement, action and expression holders. PNz wraps one parsed statement with
 * its SQL text, a PwC kind taken from the statement's type, and an exception slot. Its static
 * entry points W and m try PtX.P first and otherwise tokenize with Pdo and parse through PtX.n.
 * PNz.P then replaces the statement with a PgC normalizer's output, and PNz.X runs that step while
 * turning most failures into logged warnings. Statements copy themselves through AD, which builds
 * an empty instance with null options and fills it through Ir. PNw evaluates binary arithmetic and
 * concatenation over Pdz values, and PNd exposes such an expression as a column.
 */
using System;

namespace ks230A
{
    /// <summary>
    /// The target table lives in the inherited byp/byq fields and the source and ON condition live
    /// here. Each WHEN clause becomes one PNH action, kept in the order written.
    /// </summary>
    public class PNa : PoS
    {

        /// <summary>
        /// USING table, rebuilt with the alias read by ReadAlias; set by the parsing constructor or
        /// by Ir on copies.
        /// </summary>
        private PdM source = null;

        /// <summary>
        /// ON condition as produced by ParseCondition.
        /// </summary>
        private PQl condition = null;

        /// <summary>
        /// Actions in clause order: PNb for WHEN MATCHED UPDATE, PNk for WHEN MATCHED DELETE, PNM
        /// for WHEN NOT MATCHED INSERT. It starts empty so that Ir can append copies to it.
        /// </summary>
        private PoN<PNH> actions = new PoN<PNH>();

        /// <summary>
        /// Builds an empty instance; AD calls it with null options before Ir fills in the fields.
        /// </summary>
        public PNa(oF options) : base(options)
        {
        }

		/// <summary>
		/// Parses in this order: one unchecked leading token, INTO target with an optional AS
		/// alias, USING source with an optional AS alias, ON condition, then the WHEN clauses. Each
		/// required keyword goes through tokens.m.
		/// </summary>
		public PNa(Pdo tokens, oF options)
			: base(options)
		{
			PdM target;
			// Nothing to parse, so the statement is rejected before any token is consumed.
			if (tokens.j())
			{
				throw tokens.E(PgP.P("Empty statement.", new object[] { tokens.j() }));
			}
			// Skips the first token without checking its text.
			tokens.n();
			tokens.m("INTO");
			// byp keeps the target's y() value, while byq rebuilds the target with the alias from
			// ReadAlias, which falls back to that same y() value.
			target = PtX.F(tokens, byn);
			byp = target.y();
			byq = new PdM(target.X(), target.k(), target.y(), ReadAlias(tokens, target.y()));
			// The check runs on y() of the rebuilt target, which is the same value passed as its
			// third argument.
			if (SH.PP(byq.y()))
			{
				throw tokens.E(PgP.P("Expected table name but statement ended prematurely.", new object[0]));
			}
			tokens.m("USING");
			// The source is read the same way as the target: a table reference, then an optional
			// AS alias that defaults to the table's y().
			PdM sourceTable = PtX.F(tokens, byn);
			source = new PdM(sourceTable.X(), sourceTable.k(), sourceTable.y(), ReadAlias(tokens, sourceTable.y()));
			if (SH.PP(source.y()))
			{
				throw tokens.E(PgP.P("Expected table name but statement ended prematurely.", new object[0]));
			}
			tokens.m("ON");
			// ParseCondition gets this statement so the expression parser can resolve names
			// against it; the WHEN clauses must follow immediately after the condition.
			condition = ParseCondition(tokens, this);
			ParseWhenClauses(tokens);
		}

        /// <summary>
        /// Replaces the action list wholesale. The list is not copied, so later changes the caller
        /// makes to it show through here.
        /// </summary>
        public void s(PoN<PNH> value)
        {
            this.actions = value;
        }

        public PdM R()
        {
            PdM result = this.source;
            return result;
        }

        public PQl l()
        {
            PQl result = this.condition;
            return result;
        }

        public PoN<PNH> X()
        {
            PoN<PNH> result = this.actions;
            return result;
        }

        /// <summary>
        /// Visits the source, then the condition, then every column of UPDATE (PNb.W) and INSERT
        /// (PNM.b) actions in action order. DELETE actions and any other action type carry no
        /// columns here and are passed over. The target table is not visited in this method.
        /// </summary>
        public override void JB(Pbd visitor)
        {
            this.source.JB(visitor);
            this.condition.JB(visitor);
            using (Pow<PNH> Enumerator = this.actions.F())
            {
                while (Enumerator.MoveNext())
                {
                    PNH current = Enumerator.Current;
                    PoN<Por> columns = null;
                    if (current is PNb)
                    {
                        columns = ((PNb)current).W();
                    }
                    else if (current is PNM)
                    {
                        columns = ((PNM)current).b();
                    }
                    if (columns != null)
                    {
                        using (Pow<Por> Enumerator2 = columns.F())
                        {
                            while (Enumerator2.MoveNext())
                            {
                                Por column = Enumerator2.Current;
                                column.JB(visitor);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clones in two steps. The null-options constructor yields empty fields, and Ir then
        /// deep-copies this instance into them.
        /// </summary>
        public override object AD()
        {
            PNa copy = new PNa(((oF)null));
            copy.Ir(this);
            object result = copy;
            return result;
        }

        /// <summary>
        /// Deep-copies the source, the condition and each action's column list through AD,
        /// rebuilding the action objects according to their a() kind. Actions are appended to
        /// this.actions, so a freshly built instance with an empty list ends up with the same
        /// actions in the same order.
        /// </summary>
        protected override void Ir(PoS other)
        {
            base.Ir(other);
            PNa original = (PNa)other;
            this.source = (PdM)original.source.AD();
            this.condition = (PQl)original.condition.AD();
            using (Pow<PNH> Enumerator = original.actions.F())
            {
                while (Enumerator.MoveNext())
                {
                    PNH current = Enumerator.Current;
                    PNH action = null;
                    // Each cast matches its kind: ParseWhenClauses creates Update actions as PNb
                    // and Insert actions as PNM.
                    if (current.a() == PNj.Update)
                    {
                        PoN<Por> setColumns = ((PNb)current).W();
                        action = new PNb((PoN<Por>)setColumns.AD());
                    }
                    else if (current.a() == PNj.Insert)
                    {
                        PoN<Por> insertColumns = ((PNM)current).b();
                        action = new PNM((PoN<Por>)insertColumns.AD());
                    }
                    else if (current.a() == PNj.Delete)
                    {
                        // A delete action holds no data, so a new PNk is enough.
                        action = new PNk();
                    }
                    this.actions.Add(action);
                }
            }
        }

        /// <summary>
        /// Resolves a table name for this statement. Both tables' g() values are tried before their
        /// y() values, with the source checked before the target at each step. So a g() match on
        /// either table wins over a y() match: if the target's g() and the source's y() both equal
        /// name, the target is returned. Names that match nothing go to the base lookup.
        /// </summary>
        public override PdM IS(string name)
        {
            PdM sourceTable = this.R();
            PdM targetTable = base.Af();
            PdM result;
            if (SH.EH(sourceTable.g(), name))
            {
                result = sourceTable;
            }
            else if (SH.EH(targetTable.g(), name))
            {
                result = targetTable;
            }
            else if (SH.EH(sourceTable.y(), name))
            {
                result = sourceTable;
            }
            else if (SH.EH(targetTable.y(), name))
            {
                result = targetTable;
            }
            else
            {
                result = base.IS(name);
            }
            return result;
        }

        /// <summary>
        /// Consumes WHEN clauses until the peeked token reports U(). Clauses may appear in any
        /// number and order, and each one appends exactly one action. Anything that is neither a
        /// WHEN MATCHED THEN nor a WHEN NOT MATCHED THEN prefix is a syntax error reported at
        /// tokens.i().
        /// </summary>
        private void ParseWhenClauses(Pdo tokens)
        {
            while (!tokens.X().U())
            {
                // The lookahead helpers restore the position, so the prefix tokens are consumed
                // explicitly below.
                if (PNa.IsWhenMatched(tokens))
                {
                    // Skips WHEN, MATCHED and THEN, which IsWhenMatched already verified.
                    tokens.n();
                    tokens.n();
                    tokens.n();
                    // The token after THEN picks the action. DELETE takes no further input, while
                    // UPDATE must be followed by SET and an assignment list.
                    Pdb token = tokens.n();
                    if (token.H("DELETE"))
                    {
                        this.actions.Add(new PNk());
                    }
                    else
                    {
                        if (!token.H("UPDATE"))
                        {
                            throw tokens.E(PgP.P("Syntax error near [{0}]", new object[]{tokens.i()}));
                        }
                        tokens.m("SET");
                        PoN<Por> list = PNa.ParseSetList(tokens, this);
                        this.actions.Add(new PNb(list));
                    }
                }
                else
                {
                    // WHEN NOT MATCHED fails the matched check at its second token, so the two
                    // prefix checks never both succeed.
                    if (!PNa.IsWhenNotMatched(tokens))
                    {
                        throw tokens.E(PgP.P("Syntax error near [{0}]", new object[]{tokens.i()}));
                    }
                    // Skips WHEN, NOT, MATCHED and THEN.
                    tokens.n();
                    tokens.n();
                    tokens.n();
                    tokens.n();
                    tokens.m("INSERT");
                    tokens.m("(");
                    // ParseValues later fills this column list from PtX.g in place, and that same
                    // list object becomes the PNM payload.
                    PoN<Por> columns = PtX.g(tokens, this);
                    tokens.m(")");
                    tokens.m("VALUES");
                    tokens.m("(");
                    PNa.ParseValues(tokens, columns, this);
                    tokens.m(")");
                    this.actions.Add(new PNM(columns));
                }
            }
        }

        /// <summary>
        /// If the next token is AS, consumes it and the token after it and returns that token's
        /// text; otherwise consumes nothing and returns defaultAlias. For example, USING t AS s
        /// gives s, and USING t gives t's y() value.
        /// </summary>
        private static string ReadAlias(Pdo tokens, string defaultAlias)
        {
            string result;
            if (tokens.X().H("AS"))
            {
                tokens.n();
                result = tokens.n().T;
            }
            else
            {
                result = defaultAlias;
            }
            return result;
        }

        /// <summary>
        /// Normalizes the ON expression into a PQl. A Boolean PwF literal whose P(true) is false
        /// becomes PQi(null, Pbk.False, null). Any other expression that is not already a PQl is
        /// wrapped in a PQi with Pbk.Is and a PwF built from Pdz.o() as its right side, so a bare
        /// expression can still serve as a condition.
        /// </summary>
        private static PQl ParseCondition(Pdo tokens, PoS statement)
        {
            Pot expression = PtX.E(tokens, statement);
            PQl result;
            if (expression is PwF && expression.AZ().l() == PwP.Boolean)
            {
                if (!expression.AZ().P(true))
                {
                    expression = new PQi(null, Pbk.False, null);
                }
            }
            else if (!(expression is PQl))
            {
                expression = new PQi(expression, Pbk.Is, "PREDICT TRUE", new PwF(Pdz.o()));
            }
            result = (PQl)expression;
            return result;
        }

        /// <summary>
        /// Parses comma-separated column = expression assignments. Each item is parsed as a whole
        /// expression and must come back as a PQi whose left side is a PQt and whose operator is
        /// Pbk.Equal. For each item a new PQt is built from the column's TL() and X() with the
        /// right side attached as its value. For example, SET a = 1, b = c yields two PQt entries,
        /// for a and b.
        /// </summary>
        private static PoN<Por> ParseSetList(Pdo tokens, PoS statement)
        {
            PoN<Por> columns = new PoN<Por>();
            while (true)
            {
                // The token is peeked before parsing so the error message quotes the item's first
                // token.
                Pdb token = tokens.X();
                Pot expression = PtX.E(tokens, statement);
                if (!(expression is PQi) || !(((PQi)expression).X() is PQt))
                {
                    throw tokens.E(PgP.P("Expected a column name or ','. Found '{0}' instead.", new object[]{token.T}));
                }
                if (((PQi)expression).b() != Pbk.Equal)
                {
                    throw tokens.E(PgP.P("Expected '=' but found '{0}'.", new object[]{((PQi)expression).j()}));
                }
                PQt column = (PQt)((PQi)expression).X();
                Pot value = ((PQi)expression).k();
                columns.Add(new PQt(column.TL(), column.X(), value));
                // A comma continues the list; any other token ends it and is left for the caller.
                if (!tokens.X().H(","))
                {
                    break;
                }
                tokens.n();
            }
            return columns;
        }

        /// <summary>
        /// Gives each VALUES expression to the column at the same index by replacing that list
        /// entry with a PQt carrying the value. For columns (a, b) and VALUES (1, 2): index 0 sets
        /// a to 1, index 1 sets b to 2, and with no comma after that the loop ends. With VALUES (1,
        /// 2, 3), the third pass finds index 2 &gt;= 2 and throws the mismatch error.
        /// </summary>
        private static void ParseValues(Pdo tokens, PoN<Por> columns, PoS statement)
        {
            int index = 0;
            while (true)
            {
                if (index >= columns.y())
                {
                    throw tokens.E(PgP.P("VALUES clause does not match with columns list.", new object[0]));
                }
                Pot value = PtX.E(tokens, statement);
                // A null expression means the input ran out before a value.
                if (value == null)
                {
                    throw tokens.E(PgP.P("Expected value but statement ended prematurely.", new object[0]));
                }
                if (columns.y() > 0)
                {
                    PQt column = (PQt)columns.v(index);
                    column = new PQt(column.TL(), column.X(), value);
                    columns.H(index, column);
                }
                index++;
                if (!tokens.X().H(","))
                {
                    break;
                }
                tokens.n();
            }
        }

        /// <summary>
        /// Pure lookahead. It remembers tokens.i(), reads up to three tokens, and restores the
        /// position with tokens.R whether or not they matched. The &amp;&amp; chain stops reading
        /// at the first mismatch. A null or exhausted token stream returns false without reading.
        /// </summary>
        private static bool IsWhenMatched(Pdo tokens)
        {
            bool result = false;
            if (tokens != null && !tokens.j())
            {
                int position = tokens.i();
                if (tokens.n().H("WHEN") && tokens.n().H("MATCHED") && tokens.n().H("THEN"))
                {
                    result = true;
                }
                tokens.R(position);
            }
            return result;
        }

        /// <summary>
        /// Same lookahead as IsWhenMatched, but for the four-token WHEN NOT MATCHED THEN prefix;
        /// the position is restored after the check.
        /// </summary>
        private static bool IsWhenNotMatched(Pdo tokens)
        {
            bool result = false;
            if (tokens != null && !tokens.j())
            {
                int position = tokens.i();
                if (tokens.n().H("WHEN") && tokens.n().H("NOT") && tokens.n().H("MATCHED") && tokens.n().H("THEN"))
                {
                    result = true;
                }
                tokens.R(position);
            }
            return result;
        }
    }
    /// <summary>
    /// UPDATE action for WHEN MATCHED: the PNj.Update kind plus the SET list, whose PQt entries
    /// carry the assigned values.
    /// </summary>
    internal class PNb : PNH
    {
        private PoN<Por> setColumns = null;
		
        public PNb(PoN<Por> columns)
            : base(PNj.Update)
        {
            this.setColumns = columns;
        }

        public PoN<Por> W()
        {
            PoN<Por> result = this.setColumns;
            return result;
        }
    }
    /// <summary>
    /// Statement of PwC.Use kind in PNz; it holds only a name.
    /// </summary>
    public class PNo : PoS
    {
        private string name = null;

        /// <summary>
        /// Skips the first token, takes the text of the next token as the name, then passes this
        /// statement and the remaining tokens to PtX.l.
        /// </summary>
        public PNo(Pdo tokens, oF options)
			: base(options)
        {
            tokens.n();
            name = tokens.n().T;
            PtX.l(this, tokens);
        }

        private PNo(oF options)
            : base(options)
        {
        }

        public string X()
        {
            string result = name;
            return result;
        }

        /// <summary>
        /// Holds no expressions, so there is nothing to visit.
        /// </summary>
        public override void JB(Pbd visitor)
        {
        }

        /// <summary>
        /// Copies through the private constructor and Ir, which copies the name reference.
        /// </summary>
        public override object AD()
        {
            PNo copy = new PNo(((oF)null));
            copy.Ir(this);
            object result = copy;
            return result;
        }

        protected override void Ir(PoS other)
        {
            base.Ir(other);
            PNo original = (PNo)other;
            name = original.name;
        }
    }
    /// <summary>
    /// Pairs a statement C with a PbH J; both fields are readonly and are set only by the
    /// constructor.
    /// </summary>
    internal class PNQ
    {
        public readonly PbH J;
        public readonly PoS C;
		
        public PNQ(PoS statement, PbH binding)
        {
            this.C = statement;
            this.J = binding;
        }
    }
    /// <summary>
    /// Holds a primary expression with its flag, plus a second expression and two more flags that
    /// are set later through m. The getters map as follows: X is the primary flag, g the primary
    /// expression, y the second expression, U its flag and k the extra flag. Until m is called, the
    /// second expression is null and both later flags are false.
    /// </summary>
    public sealed class PNN
    {
        private Pot expression;

        private bool primaryFlag = true;

        private Pot other = null;

        private bool otherFlag = false;

        private bool extraFlag = false;

        public PNN(Pot expression, bool primaryFlag)
        {
            this.expression = expression;
            this.primaryFlag = primaryFlag;
        }

        public void m(Pot other, bool otherFlag, bool extraFlag)
        {
            this.other = other;
            this.otherFlag = otherFlag;
            this.extraFlag = extraFlag;
        }

        public bool X()
        {
            bool result = this.primaryFlag;
            return result;
        }

        public bool k()
        {
            bool result = this.extraFlag;
            return result;
        }

        public Pot y()
        {
            Pot result = this.other;
            return result;
        }

        public Pot g()
        {
            Pot result = this.expression;
            return result;
        }

        public bool U()
        {
            bool result = this.otherFlag;
            return result;
        }
    }
	
    /// <summary>
    /// Column-like Por that stands for a computed PNw expression instead of a stored column; its
    /// value comes from evaluating that expression.
    /// </summary>
    internal sealed class PNd : Por, PbQ
    {
        private readonly PNw expression;
		
        /// <summary>
        /// The unnamed form passes null for both base arguments; the named form passes name for
        /// both.
        /// </summary>
        public PNd(PNw expression)
            : base(null, null)
        {
            this.expression = expression;
        }
		
        public PNd(string name, PNw expression)
            : base(name, name)
        {
            this.expression = expression;
        }

        public override Pot Tx()
        {
            PNw result = this.expression;
            return result;
        }

        /// <summary>
        /// Returns false for every name, so a lookup by name never finds this column.
        /// </summary>
        public override bool Equals(string name)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Ready only when the wrapped expression exists and its own AB() is true.
        /// </summary>
        public override bool AB()
        {
            bool result = this.expression != null && this.expression.AB();
            return result;
        }

        /// <summary>
        /// Evaluates the expression when AB() holds; otherwise returns Pdz.n() instead of a partial
        /// result.
        /// </summary>
        public override Pdz AZ()
        {
            Pdz result;
            if (this.AB())
            {
                result = this.expression.AZ();
            }
            else
            {
                result = Pdz.n();
            }
            return result;
        }

        /// <summary>
        /// The copy shares the same PNw instance, which is not cloned; IM copies the base Por
        /// state.
        /// </summary>
        public override object AD()
        {
            PNd copy = new PNd(this.X(), this.expression);
            copy.IM(this);
            object result = copy;
            return result;
        }

        /// <summary>
        /// True exactly when the inherited k() value is non-null.
        /// </summary>
        public override bool Tr()
        {
            bool result;
            if (this.k() != null)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
    }

    /// <summary>
    /// Binary expression over two Pot operands with a PNe operator, covering arithmetic,
    /// concatenation and bitwise AND.
    /// </summary>
    internal sealed class PNw : Pot
    {
        private readonly PNe op;

        private readonly Pot left;

        private readonly Pot right;

        public PNw(PNe op, Pot left, Pot right)
        {
            this.op = op;
            this.left = left;
            this.right = right;
        }

        public PNe X()
        {
            PNe result = this.op;
            return result;
        }

        /// <summary>
        /// Returns the SQL symbol for the operator, or null for any PNe value not listed.
        /// </summary>
        public string k()
        {
            string result;
            if (PNe.Add == this.op)
            {
                result = "+";
            }
            else if (PNe.Subtract == this.op)
            {
                result = "-";
            }
            else if (PNe.Multiply == this.op)
            {
                result = "*";
            }
            else if (PNe.Divide == this.op)
            {
                result = "/";
            }
            else if (PNe.Modulo == this.op)
            {
                result = "%";
            }
            else if (PNe.Concat == this.op)
            {
                result = "||";
            }
            else if (PNe.BitwiseAnd == this.op)
            {
                result = "&";
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Both operands must be present and each must report AB(); a missing side makes the whole
        /// expression not ready.
        /// </summary>
        public override bool AB()
        {
            bool result;
            if (this.left != null && this.right != null)
            {
                result = (this.left.AB() && this.right.AB());
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Applies op to two values. A null or Null-typed operand on either side yields Pdz.n().
        /// Concat, and Add when both sides are String, join the text forms. For example, Add of the
        /// strings 2 and 3 gives 23, while Add of a String 2 and a non-String 3 takes the numeric
        /// path and gives 5.0. Every numeric result is a double.
        /// </summary>
        public static Pdz W(PNe op, Pdz left, Pdz right)
        {
            Pdz result;
            if (left == null || PwP.Null == left.l())
            {
                result = Pdz.n();
            }
            else if (right == null || PwP.Null == right.l())
            {
                result = Pdz.n();
            }
            else
            {
                string text = left.a(null);
                string value = right.a(null);
                if (PNe.Concat == op)
                {
                    result = new Pdz(PwP.String, text + value);
                }
                else if (PNe.Add == op && left.l() == PwP.String && right.l() == PwP.String)
                {
                    result = new Pdz(PwP.String, text + value);
                }
                else
                {
                    // A conversion failure counts as 0.0, either through the SH.EC default or
                    // through the catch, so such an operand acts as zero.
                    double leftNumber = 0.0;
                    try
                    {
                        leftNumber = SH.EC(text, 0.0);
                    }
                    catch (Exception)
                    {
                        leftNumber = 0.0;
                    }
                    double rightNumber = 0.0;
                    try
                    {
                        rightNumber = SH.EC(value, 0.0);
                    }
                    catch (Exception)
                    {
                        rightNumber = 0.0;
                    }
                    double number;
                    if (PNe.Add == op)
                    {
                        number = leftNumber + rightNumber;
                    }
                    else if (PNe.Subtract == op)
                    {
                        number = leftNumber - rightNumber;
                    }
                    else if (PNe.Modulo == op)
                    {
                        number = leftNumber % rightNumber;
                    }
                    else if (PNe.Multiply == op)
                    {
                        number = leftNumber * rightNumber;
                    }
                    else if (PNe.Divide == op)
                    {
                        // Double division does not throw on zero: 5/0 gives positive infinity and
                        // 0/0 gives NaN, and the % branch likewise gives NaN for a zero divisor.
                        number = leftNumber / rightNumber;
                    }
                    else if (PNe.BitwiseAnd == op)
                    {
                        // Both sides are truncated to long before the AND. For example, 6.9 & 3.2
                        // becomes 6 & 3 = 2, returned as 2.0.
                        number = (double)((long)leftNumber & (long)rightNumber);
                    }
                    else
                    {
                        // An operator with no arithmetic meaning yields 0.0.
                        number = 0.0;
                    }
                    result = new Pdz(8, (object)number, (XFu)null);
                }
            }
            return result;
        }

        /// <summary>
        /// Evaluates both operands recursively and combines them through W; when AB() fails, the
        /// result is Pdz.n().
        /// </summary>
        public override Pdz AZ()
        {
            Pdz result;
            if (this.AB())
            {
                result = W(this.op, this.left.AZ(), this.right.AZ());
            }
            else
            {
                result = Pdz.n();
            }
            return result;
        }

        public Pot y()
        {
            Pot result = this.left;
            return result;
        }

        public Pot g()
        {
            Pot result = this.right;
            return result;
        }

        /// <summary>
        /// Shallow copy: the new PNw shares the same operand objects.
        /// </summary>
        public override object AD()
        {
            object result = new PNw(this.op, this.left, this.right);
            return result;
        }

        /// <summary>
        /// There is no state to copy beyond what the constructor sets.
        /// </summary>
        protected override void IM(Pot other)
        {
        }
    }
	
    /// <summary>
    /// Holds an expression with a Pou reference and two flags; all four fields are readonly.
    /// </summary>
    public class PNt : Pbo
    {
        private readonly Pot expression;

        private readonly Pou reference;

        private readonly bool primaryFlag;
		
        private readonly bool secondaryFlag;
        
        public PNt(Pot expression, Pou reference, bool primaryFlag, bool secondaryFlag)
        {
            this.expression = expression;
            this.reference = reference;
            this.primaryFlag = primaryFlag;
            this.secondaryFlag = secondaryFlag;
        }

        /// <summary>
        /// Derives a name. A Por expression gives its X(), a PwF literal gives its value as text
        /// with an empty-string fallback, and anything else gives null.
        /// </summary>
        public string m()
        {
            string result;
            if (this.expression is Por)
            {
                result = ((Por)this.expression).X();
            }
            else if (this.expression is PwF)
            {
                result = ((PwF)this.expression).AZ().a("");
            }
            else
            {
                result = null;
            }
            return result;
        }

        public Pou E()
        {
            Pou result = this.reference;
            return result;
        }

        public Pot P()
        {
            Pot result = this.expression;
            return result;
        }

        public bool W()
        {
            bool result = this.primaryFlag;
            return result;
        }

        public bool U()
        {
            bool result = this.secondaryFlag;
            return result;
        }

        /// <summary>
        /// Shallow copy that shares the expression and reference objects.
        /// </summary>
        public object AD()
        {
            object result = new PNt(this.expression, this.reference, this.primaryFlag, this.secondaryFlag);
            return result;
        }
    }

    /// <summary>
    /// Column list with an optional condition.
    /// </summary>
    public class PNr : Pbo
    {
        private readonly PoN<Por> columns;

        private Pot condition = null;
		
        public PNr(PoN<Por> columns)
            : this(columns, null)
        {
        }
		
        public PNr(PoN<Por> columns, Pot condition)
        {
            this.columns = columns;
            this.condition = condition;
        }

        public PoN<Por> F()
        {
            PoN<Por> result = this.columns;
            return result;
        }

        public Pot P()
        {
            Pot result = this.condition;
            return result;
        }

        /// <summary>
        /// Clones the column list through AD, and clones the condition only when it is present, so
        /// a null condition stays null in the copy.
        /// </summary>
        public object AD()
        {
            PNr copy = new PNr((PoN<Por>)this.columns.AD());
            object result;
            if (this.condition != null)
            {
                copy.condition = (Pot)this.condition.AD();
            }
            result = copy;
            return result;
        }
    }

    /// <summary>
    /// Holds a source PQe plus two lists filled from the constructor's arrays.
    /// </summary>
    public sealed class PNg
    {
        private PQe source = null;
        
        private PoN<PNt> items = new PoN<PNt>();

        private PoN<Pot> expressions = new PoN<Pot>();

        /// <summary>
        /// Copies the elements of both arrays, in order, into lists this object owns, so later
        /// changes to the arrays do not reach it. Both arrays must be non-null.
        /// </summary>
        public PNg(Pot[] expressions, PNt[] items, PQe source)
        {
            PNt[] itemArray = items;
            for (int i = 0; i < itemArray.Length; i++)
            {
                PNt item = itemArray[i];
                this.items.Add(item);
            }
            Pot[] expressionArray = expressions;
            for (int i = 0; i < expressionArray.Length; i++)
            {
                Pot expression = expressionArray[i];
                this.expressions.Add(expression);
            }
            this.source = source;
        }

        public PoN<PNt> U()
        {
            PoN<PNt> result = this.items;
            return result;
        }

        public PoN<Pot> k()
        {
            PoN<Pot> result = this.expressions;
            return result;
        }

        public PQe b()
        {
            PQe result = this.source;
            return result;
        }
    }
    /// <summary>
    /// Result of parsing one SQL statement: the text, the statement object, its PwC kind and an
    /// exception slot T.
    /// </summary>
    public sealed class PNz : Pbo
    {
        /// <summary>
        /// Private and never assigned in this class, so it stays null and the overloads without
        /// options pass null.
        /// </summary>
        private static oF defaultOptions = null;

        private string sql = null;

        private PoS statement = null;

        private PwC kind = PwC.None;
		
        /// <summary>
        /// Error recorded for this statement; m stops parsing further statements once one of them
        /// returns a non-null d().
        /// </summary>
        public System.Exception T = null;
        
        /// <summary>
        /// Takes the kind as given, without checking it against the statement's type.
        /// </summary>
        public PNz(string sql, PoS statement, PwC kind)
        {
            this.statement = statement;
            this.sql = sql;
            this.kind = kind;
        }
		
        /// <summary>
        /// Derives the kind from the statement's runtime type, tested in sequence with the first
        /// match winning. A null or unlisted statement gives PwC.Unknown, and the SQL text is left
        /// null.
        /// </summary>
        public PNz(PoS statement)
        {
            this.statement = statement;
            this.sql = null;
            if (statement is Pdy)
            {
                this.kind = PwC.Insert;
            }
            else if (statement is PdC)
            {
                this.kind = PwC.Select;
            }
            else if (statement is PQb)
            {
                this.kind = PwC.Update;
            }
            else if (statement is PQz)
            {
                this.kind = PwC.Delete;
            }
            else if (statement is Pdd)
            {
                this.kind = PwC.Upsert;
            }
            else if (statement is PdN)
            {
                this.kind = PwC.Execute;
            }
            else if (statement is PNa)
            {
                this.kind = PwC.Merge;
            }
            else if (statement is Pob)
            {
                this.kind = PwC.Cache;
            }
            else if (statement is PoQ)
            {
                this.kind = PwC.Replicate;
            }
            else if (statement is Pdv)
            {
                this.kind = PwC.CreateTable;
            }
            else if (statement is PNC)
            {
                this.kind = PwC.DropTable;
            }
            else if (statement is PQr)
            {
                this.kind = PwC.Commit;
            }
            else if (statement is PNo)
            {
                this.kind = PwC.Use;
            }
            else if (statement is PNu)
            {
                this.kind = PwC.Set;
            }
            else if (statement is Pdi)
            {
                this.kind = PwC.Describe;
            }
            else if (statement is PQN)
            {
                this.kind = PwC.Show;
            }
            else if (statement is Poo)
            {
                this.kind = PwC.List;
            }
            else if (statement is PQM)
            {
                this.kind = PwC.BeginTransaction;
            }
            else if (statement is PQj)
            {
                this.kind = PwC.Rollback;
            }
            else if (statement is PQQ)
            {
                this.kind = PwC.AlterTable;
            }
            else if (statement is PQP)
            {
                this.kind = PwC.CreateIndex;
            }
            else if (statement is Pwl)
            {
                this.kind = PwC.Call;
            }
            else if (statement is PoH)
            {
                this.kind = PwC.Passthrough;
            }
            else if (statement is Pdw)
            {
                this.kind = PwC.Truncate;
            }
            else if (statement is PQH)
            {
                this.kind = PwC.GetDeleted;
            }
            else
            {
                this.kind = PwC.Unknown;
            }
        }

        public static oF b()
        {
            oF result = PNz.defaultOptions;
            return result;
        }

        public PoS l()
        {
            PoS result = this.statement;
            return result;
        }

        public string g()
        {
            string result = this.sql;
            return result;
        }

        public PwC R()
        {
            PwC result = this.kind;
            return result;
        }

        /// <summary>
        /// True for the List, Show and Metadata kinds and false for every other kind.
        /// </summary>
        public bool P()
        {
            if (this.kind == PwC.List || this.kind == PwC.Show)
            {
                bool result = true;
                return result;
            }
            if (this.kind == PwC.Metadata)
            {
                bool result = true;
                return result;
            }
            bool result2 = false;
            return result2;
        }

        public System.Exception d()
        {
            System.Exception result = this.T;
            return result;
        }

        /// <summary>
        /// Each typed accessor casts with as, so it returns null when the statement is null or of
        /// another type.
        /// </summary>
        public PdC X()
        {
            PdC result = this.statement as PdC;
            return result;
        }

        public PQk F()
        {
            PQk result = this.statement as PQk;
            return result;
        }

        public PQo t()
        {
            PQo result = this.statement as PQo;
            return result;
        }

        public PQM v()
        {
            PQM result = this.statement as PQM;
            return result;
        }

        public PQj H()
        {
            PQj result = this.statement as PQj;
            return result;
        }

        public PQP s()
        {
            PQP result = this.statement as PQP;
            return result;
        }

        public PQQ i()
        {
            PQQ result = this.statement as PQQ;
            return result;
        }

        public PQb z()
        {
            PQb result = this.statement as PQb;
            return result;
        }

        public PQz lb()
        {
            PQz result = this.statement as PQz;
            return result;
        }

        public Pdd ll()
        {
            Pdd result = this.statement as Pdd;
            return result;
        }

        public PdN lg()
        {
            PdN result = this.statement as PdN;
            return result;
        }

        public PNa lR()
        {
            PNa result = this.statement as PNa;
            return result;
        }

        public Pob lP()
        {
            Pob result = this.statement as Pob;
            return result;
        }

        public Pdv lc()
        {
            Pdv result = this.statement as Pdv;
            return result;
        }

        public PNC lN()
        {
            PNC result = this.statement as PNC;
            return result;
        }

        public PQr lY()
        {
            PQr result = this.statement as PQr;
            return result;
        }

        public Pdi ld()
        {
            Pdi result = this.statement as Pdi;
            return result;
        }

        public PQN lA()
        {
            PQN result = this.statement as PQN;
            return result;
        }

        public Poo lX()
        {
            Poo result = this.statement as Poo;
            return result;
        }

        public PNo lF()
        {
            PNo result = this.statement as PNo;
            return result;
        }

        public PNS lw()
        {
            return this.statement as PNS;
        }

        public PNu lK()
        {
            PNu result = this.statement as PNu;
            return result;
        }

        public Pwl le()
        {
            Pwl result = this.statement as Pwl;
            return result;
        }

        public PoH lt()
        {
            PoH result = this.statement as PoH;
            return result;
        }

        public Pok lv()
        {
            return this.statement as Pok;
        }

        public PoQ lH()
        {
            PoQ result = this.statement as PoQ;
            return result;
        }

        public Pdw lu()
        {
            Pdw result = this.statement as Pdw;
            return result;
        }

        /// <summary>
        /// Clones the statement when there is one, but shares the exception object in T.
        /// </summary>
        public object AD()
        {
            PNz copy = new PNz(this.sql, (this.statement == null) ? null : ((PoS)this.statement.AD()), this.kind);
            copy.T = this.T;
            object result = copy;
            return result;
        }

        /// <summary>
        /// Runs normalization and turns failures into warnings. A uu whose y() equals the fatal
        /// normalization message is rethrown. Every other uu or exception is passed to the
        /// connection's xN() logger as a Warning message when both the connection and the logger
        /// exist, and is dropped otherwise. Since P stores its output before throwing, the
        /// statement may already be the normalized one when a warning is logged.
        /// </summary>
        public static void X(PNz parsed, bX connection, Pbt context)
        {
            try
            {
                parsed.P(context, connection);
            }
            catch (uu ex)
            {
                if (SH.EH("Fatal error on normalization", ex.y()))
                {
                    throw;
                }
                if (connection != null)
                {
                    uv logger = connection.xN();
                    if (logger != null)
                    {
                        logger.I(2, (yX)yl.t, PgP.P("Warning: {0}", new object[]
                                                {
                                                    SH.Un(ex)
                                                }), new object[0]);
                    }
                }
            }
            catch (Exception ex2)
            {
                if (connection != null)
                {
                    uv logger = connection.xN();
                    if (logger != null)
                    {
                        logger.I(2, (yX)yl.t, PgP.P("Warning: {0}", new object[]
                                                {
                                                    SH.Un(ex2)
                                                }), new object[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the normalizer's output first and only then throws any error the normalizer holds
        /// in v(). As a result, a failed normalization still leaves its output in place.
        /// </summary>
        public void P(Pbt context, bX connection)
        {
            PgC normalizer = new PgC();
            this.statement = normalizer.H(context, this.statement, connection);
            if (normalizer.v() != null)
            {
                throw normalizer.v();
            }
        }

        /// <summary>
        /// Shorthand for W with the class's default options.
        /// </summary>
        public static PNz s(string sql)
        {
            PNz result = PNz.W(sql, PNz.defaultOptions);
            return result;
        }

        /// <summary>
        /// Parses one statement. PtX.P gets the first try, and its non-null result is returned as
        /// is. Otherwise the text is tokenized, using options.R() when options are given, and PtX.n
        /// parses a single statement from the tokens; that result is returned even if it is null.
        /// </summary>
        public static PNz W(string sql, oF options)
        {
            PNz result;
            PNz parsed = PtX.P(sql, options);
            if (parsed != null)
            {
                result = parsed;
                return result;
            }
            Pdo tokens;
            if (options != null)
            {
                tokens = new Pdo(sql, options.R());
            }
            else
            {
                tokens = new Pdo(sql);
            }
            parsed = PtX.n(tokens, options);
            result = parsed;
            return result;
        }

        public static PNz[] H(string sql)
        {
            PNz[] result = PNz.m(sql, PNz.defaultOptions);
            return result;
        }

        /// <summary>
        /// Parses every statement in the text. The PtX.P fast path yields a one-element array.
        /// Otherwise the loop skips tokens whose U() holds, collects each non-null PtX.n result,
        /// and stops early after a statement that carries an error in d(). If nothing was
        /// collected, it throws the empty-statement error.
        /// </summary>
        public static PNz[] m(string sql, oF options)
        {
            PNz[] result;
            PjN<PNz> statements = new PjN<PNz>();
            PNz parsed = PtX.P(sql, options);
            if (parsed != null)
            {
                statements.Add(parsed);
            }
            else
            {
                Pdo tokens = null;
                if (options != null)
                {
                    tokens = new Pdo(sql, options.R());
                }
                else
                {
                    tokens = new Pdo(sql);
                }
                while (!tokens.j())
                {
                    if (tokens.X().U())
                    {
                        if (tokens.j())
                        {
                            break;
                        }
                        tokens.n();
                        continue;
                    }
                    parsed = PtX.n(tokens, options);
                    if (parsed == null)
                    {
                        continue;
                    }
                    statements.Add(parsed);
                    if (parsed.d() != null)
                    {
                        break;
                    }
                }
                // Reached only on the tokenized path; the fast path always adds one statement.
                if (statements.AT() == 0)
                {
                    throw tokens.E(PgP.P("Empty statement.", new object[0]));
                }
            }
            // Converts the collected list to a PNz[] through C.
            result = statements.C(typeof(PNz));
            return result;
        }
    }
    /// <summary>
    /// Statement that keeps the rest of the input as raw text instead of parsing it.
    /// </summary>
    internal class PdF : PoS
    {
        private string text = null;

        public PdF(oF options)
			: base(options)
        {
        }

        /// <summary>
        /// Takes tokens.E() from offset tokens.i() onward and trims it, then consumes every
        /// remaining token so the caller sees the input as finished.
        /// </summary>
        public PdF(Pdo tokens, oF options)
			: base(options)
        {
            string rest = tokens.E().Substring(tokens.i());
            this.text = rest.Trim();
            while (!tokens.j())
            {
                tokens.n();
            }
        }

        /// <summary>
        /// Raw text holds no expressions to visit.
        /// </summary>
        public override void JB(Pbd visitor)
        {
        }

        public override object AD()
        {
            PdF copy = new PdF(((oF)null));
            copy.Ir(this);
            object result = copy;
            return result;
        }

        protected override void Ir(PoS other)
        {
            base.Ir(other);
            PdF original = (PdF)other;
            this.text = original.text;
        }

        public string t()
        {
            string result = this.text;
            return result;
        }

        /// <summary>
        /// Replaces the stored text.
        /// </summary>
        public void a(string value)
        {
            this.text = value;
        }
    }
    /// <summary>
    /// Holder of a PoF target, two columns, an argument array and a name, with all fields readonly.
    /// R returns the array itself, so a caller that changes it changes this object's arguments.
    /// </summary>
    public class PdP
    {
        private readonly PoF target;

        private readonly Por leftColumn;
		
        private readonly Por rightColumn;

        private readonly Pot[] arguments;
        
        private readonly string name;
        
        public PdP(PoF target, Por leftColumn, Por rightColumn, Pot[] arguments, string name)
        {
            this.target = target;
            this.leftColumn = leftColumn;
            this.rightColumn = rightColumn;
            this.arguments = arguments;
            this.name = name;
        }

        public string H()
        {
            string result = this.name;
            return result;
        }

        public PoF X()
        {
            PoF result = this.target;
            return result;
        }

        public Por W()
        {
            Por result = this.leftColumn;
            return result;
        }

        public Por g()
        {
            Por result = this.rightColumn;
            return result;
        }

        public Pot[] R()
        {
            Pot[] result = this.arguments;
            return result;
        }
    }
}
