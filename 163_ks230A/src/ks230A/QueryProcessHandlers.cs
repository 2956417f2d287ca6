/*
 * Holds statement handlers that rewrite a select in place, three PoM subclasses that each return a
 * fixed name string and a fresh copy of themselves, and two expression rewriters. Each Pwb
 * handler's rM handles both sides of a compound PdS by recursion and then works on a Pdu. Most
 * handlers first pass a Pet visitor through JB before their own change. Pwz turns chains of bT
 * binary nodes into one CONCAT call and is driven from Pwr through Peo.t. PeP moves parts of join
 * conditions into the WHERE filter, and Pei builds explicit bEb joins from filter comparisons.
 */
using System;
using System.Collections.Generic;
using Cst;
using ppD;

namespace ks230A
{
    internal sealed class Pww : PoM
    {
        public Pww()
            : base(null)
        {
            // The base argument and the uX value are the only things that differ between the three
            // PoM subclasses here.
            this.uX(PoX.byf.n());
        }

        public override string Ah()
        {
            return "Sqlite";
        }

        /// <summary>
        /// Returns a new instance rather than this, so callers get an object they can change on its
        /// own.
        /// </summary>
        public override PoM Ap()
        {
            return new Pww();
        }

    }

    internal sealed class Pwe : PoM
    {
        public Pwe()
            : base(new Pbe())
        {
            this.uX(PoX.Y.n());
        }

        public override string Ah()
        {
            return "MySQL";
        }

        public override PoM Ap()
        {
            return new Pwe();
        }

    }

    internal sealed class Pwt : PoM
    {
        public Pwt()
            : base(new Pbz())
        {
            this.uX(PoX.I.n());
        }

        public override string Ah()
        {
            return "Oracle";
        }

        public override PoM Ap()
        {
            return new Pwt();
        }

    }

    internal sealed class Pwr : Pwb
    {
        /// <summary>
        /// One rewriter instance serves every call. Pwz keeps no fields, so sharing it carries no
        /// state between statements.
        /// </summary>
        private readonly Pwz concatRewriter = new Pwz();

        public Pwr(Pwb parent, IList<Exception> errors)
            : base(parent, errors)
        {
        }

        public override void rM(PoS statement, gy context)
        {
            if (!(statement is PdC))
            {
                return;
            }

            if (statement is PdS)
            {
                this.rM(((PdS)statement).U(), context);
                this.rM(((PdS)statement).a(), context);

                return;
            }

            // Each column goes through Peo.t with the CONCAT rewriter. Only columns that come back
            // as a different object are written into the list, and the list is then set back on
            // the statement.
            PoN<Por> columns = statement.AN();

            for (int index = 0; index < columns.y(); index++)
            {
                Por column = statement.AN().v(index);
                Por rewritten = (Por)Peo.t(column, null, concatRewriter);
                if (column != rewritten)
                {
                    columns.H(index, rewritten);
                }
            }

            statement.IL(columns);
        }
    }

    internal sealed class Pwz : Pwg
    {
        public bool rG(Pot expression, Pot parent)
        {
            // True when the expression, or the PNw wrapped by a PNd, is a chain built only from bT
            // nodes. Passing null operands makes this a test that collects nothing.
            return CollectOperands(expression, null);
        }

        /// <summary>
        /// Descends into left y() and right g() while they are PNw, and adds any other operand to
        /// operands in left-to-right order. Example: (a bT b) bT c gives [a, b, c]. A nested PNw
        /// with any other operator returns false for the whole chain, though operands gathered
        /// before that point stay in the list.
        /// </summary>
        private bool CollectOperands(Pot expression, PoN<Pot> operands)
        {
            PNw binary = null;
            if (expression is PNd && ((PNd)expression).Tx() is PNw)
            {
                binary = (PNw)((PNd)expression).Tx();
            }
            else if (expression is PNw)
            {
                binary = (PNw)expression;
            }
            else
            {
                return false;
            }

            if (binary.X() != PNe.bT)
            {
                return false;
            }

            bool leftResult = true;
            if (binary.y() is PNw)
            {
                leftResult = CollectOperands(binary.y(), operands);
            }
            else if (operands != null)
            {
                operands.Add(binary.y());
            }

            bool rightResult = true;
            if (binary.g() is PNw)
            {
                rightResult = CollectOperands(binary.g(), operands);
            }
            else if (operands != null)
            {
                operands.Add(binary.g());
            }

            return leftResult && rightResult;
        }

        /// <summary>
        /// A PNd is handled by rewriting its Tx(), which is cast to PNw. If nothing changed, the
        /// original column is returned. A column with Tr() true whose rewrite is a PQw gets a new
        /// PQw that keeps the column's k() value.
        /// </summary>
        public Pot rV(Pot expression, Pot parent)
        {
            if (expression is PNd)
            {
                Por column = (Por)expression;
                PNw inner = (PNw)column.Tx();
                Pot rewritten = this.rV(inner, column);
                if (rewritten == inner)
                {
                    return column;
                }
                else
                {
                    if (column.Tr() == true && rewritten is PQw)
                    {
                        return new PQw(((Por)(PQw)rewritten).X(), column.k(), ((PQw)rewritten).X());
                    }
                    else
                    {
                        return rewritten;
                    }
                }
            }
            else
            {
                PoN<Pot> operands = new PoN<Pot>();
                // Each collected operand is passed through Peo.t with this rewriter, so bT chains
                // nested inside an operand also become CONCAT calls before the outer CONCAT is
                // built.
                if (CollectOperands(expression, operands) == true)
                {
                    int i;
                    for (i = 0; i < operands.y(); i++)
                    {
                        Pot operand = operands.v(i);
                        Pot replaced = Peo.t(operand, expression, this);
                        if (operand != replaced)
                        {
                            operands.H(i, replaced);
                        }
                    }

                    return new PQw("CONCAT", operands);
                }
                else
                {
                    return expression;
                }
            }
        }

    }

    internal sealed class PeF : Pwb
    {
        public PeF(Pwb parent, IList<Exception> errors)
            : base(parent, errors)
        {
        }

        public override void rM(PoS statement, gy context)
        {
            if (!(statement is PdC))
            {
                return;
            }

            if (statement is PdS)
            {
                this.rM(((PdS)statement).U(), context);
                this.rM(((PdS)statement).a(), context);

                return;
            }

            Pdu select = (Pdu)statement;
            Pet visitor = new Pet(this, a, context);

            select.JB(visitor);

            // Runs only when PgS.R accepts the column list. A column is replaced only when it is a
            // PQw named COUNT (compared with SH.EH) whose first argument is itself a PQw named
            // DISTINCT. The new COUNT_DISTINCT keeps the count's k() value and takes the DISTINCT
            // node's arguments.
            if (PgS.R(select.AN()) == true)
            {
                for (int index = 0; index < select.AN().y(); index++)
                {
                    Por column = select.AN().v(index);
                    if (!(column is PQw))
                    {
                        continue;
                    }

                    if (SH.EH("COUNT", column.X()) == false)
                    {
                        continue;
                    }

                    PQw count = (PQw)column;
                    Pot argument = count.X().v(0);
                    if (!(argument is PQw))
                    {
                        continue;
                    }

                    PQw distinct = (PQw)argument;
                    if (SH.EH("DISTINCT", ((Por)distinct).X()) == true)
                    {
                        PQw countDistinct = new PQw("COUNT_DISTINCT", ((Por)count).k(), distinct.X());
                        select.AN().H(index, countDistinct);
                    }
                }
            }
        }

    }

    internal sealed class PeP : Pwb
    {
        /// <summary>
        /// Receives a fresh alias PdM through v on every rM call, before the columns are rewritten
        /// with it.
        /// </summary>
        private Pgg tableRewriter = new Pgg();

        public PeP(Pwb parent, IList<Exception> errors)
            : base(parent, errors)
        {
        }

        public override void rM(PoS statement, gy context)
        {
            if (!(statement is PdC))
            {
                return;
            }

            if (statement is PdS)
            {
                this.rM(((PdS)statement).U(), context);
                this.rM(((PdS)statement).a(), context);

                return;
            }

            Pdu select = (Pdu)statement;
            Pet visitor = new Pet(this, a, context);
            select.JB(visitor);

            PoN<Por> columns = select.AN();
            PQl filter = select.AY();
            PdM table = select.Af();
            PoN<PNl> joins = select.TI();

            // Any join whose W() is not bEb stops the rewrite, so it applies only when every join
            // is bEb or there are no joins.
            bool innerOnly = true;
            if (joins != null)
            {
                using (Pow<PNl> enumerator = joins.F())
                {
                    while (enumerator.MoveNext() == true)
                    {
                        PNl join = enumerator.Current;

                        if (join.W() != Pbw.bEb)
                        {
                            innerOnly = false;
                            break;
                        }
                    }
                }
            }

            if (innerOnly == false)
            {
                return;
            }

            // No rewrite happens without a main table, or when PgS.P accepts the table's U()
            // value.
            if (table == null || PgS.P(table.U()) == true)
            {
                return;
            }

            // Single-element arrays let MoveJoinFilters hand back both a new table and a new
            // filter.
            PdM[] tables = new PdM[1] { table };
            PQl[] conditions = new PQl[1] { filter };

            MoveJoinFilters(tables, conditions);

            // The alias is built from table.g() of the original table, read before tables[0] is
            // replaced.
            PdM alias = new PdM(table.g());
            this.tableRewriter.v(alias);

            for (int index = 0; index < columns.y(); index++)
            {
                Por column = columns.v(index);
                Por rewritten = (Por)Peo.t(column, null, tableRewriter);
                if (column != rewritten)
                {
                    columns.H(index, rewritten);
                }
            }

            select.IL(columns);
            // The filter, the table chain and the columns are written back only after every column
            // has been passed through tableRewriter.
            select.Ic(conditions[0]);
            select.Ix(tables[0]);
        }

        /// <summary>
        /// Walks the chain of tables linked by U() and a(). Every join condition that Peo.t rejects
        /// is split by SplitCondition, and the rejected comparisons collect in conditions[0], which
        /// starts as null. Each table is then rebuilt with its possibly trimmed join.
        /// </summary>
        private static void MoveJoinFilters(PdM[] tables, PQl[] conditions)
        {
            PdM first = tables[0];
            PdM result = tables[0];

            PQl original = conditions[0];
            // The original filter is put aside so that conditions[0] gathers only the parts taken
            // out of joins, and it is merged back at the end.
            conditions[0] = null;

            PdM current = first;
            lXa<PdM> rebuilt = new lXa<PdM>();
            PNl join = current.U();
            while (join != null)
            {
                PQl joinCondition = join.i();
                bool isPlainJoin = Peo.t(joinCondition);
                if (isPlainJoin == false)
                {
                    PQl[] parts = new PQl[1] { joinCondition };
                    SplitCondition(parts, conditions);
                    join = new PNl(join.W(), join.a(), parts[0], join.l(), join.X());
                }

                // The rebuilt table still points through its join to the original next table,
                // which is why the chain is linked again from the end below.
                current = new PdM(current.X(), current.k(), current.y(), current.g(), join, current.E(), current.b(), current.d(), current.z(), current.AX());
                rebuilt.Add(current);

                current = join.a();
                join = current.U();
            }

            if (rebuilt.P() > 0)
            {
                result = rebuilt.i(0);
                PdM right = rebuilt.i(rebuilt.P() - 1);

                // Links from the end. For rebuilt [A', B'], A' is rebuilt once more with a join to
                // B' that keeps the join's type, condition and flags. When nothing was rebuilt,
                // tables[0] stays the original table.
                for (int index = rebuilt.P() - 1; index >= 1; index--)
                {
                    PdM left = rebuilt.i(index - 1);

                    PNl leftJoin = left.U();
                    left = new PdM(left.X(), left.k(), left.y(), left.g(), new PNl(leftJoin.W(), right, leftJoin.i(), leftJoin.l(), leftJoin.X()), left.E(), left.b(), left.d(), left.z(), left.AX());

                    result = left;
                    right = left;
                }
            }

            tables[0] = result;

            if (original != null)
            {
                if (conditions[0] != null)
                {
                    // Example: with filter F and extracted comparison E, the result is F ben E.
                    // With no filter, E alone is kept, and with nothing extracted F is kept.
                    conditions[0] = new PQC(original, PNy.ben, conditions[0]);
                }
                else
                {
                    conditions[0] = original;
                }
            }
        }

        /// <summary>
        /// Recursively divides a condition through its AND nodes; an OR node is kept whole. Comparisons that fail Peo.t
        /// are moved into extracted[0], ANDed together in the order they are met. What stays is written to
        /// parts[0], and this becomes null when nothing remains.
        /// </summary>
        private static void SplitCondition(PQl[] parts, PQl[] extracted)
        {
            PQl condition = parts[0];
            PQl remaining = parts[0];

            // Recursive calls update extracted[0] in place, so the value read back after them
            // already includes what the children moved out.
            PQl originalExtracted = extracted[0];
            PQl newExtracted = extracted[0];

            if (condition is PQC && ((PQC)condition).C() == PNy.ben)
            {
                PQC binary = (PQC)parts[0];

                PQl left = (PQl)binary.v();

                PQl[] leftParts = new PQl[1] { left };

                bool leftChanged = false, rightChanged = false;

                if (Peo.t(left) == false)
                {
                    // The left side is split first, so its extracted comparisons come earlier in
                    // the ANDed result than those from the right.
                    SplitCondition(leftParts, extracted);
                    leftChanged = true;
                }

                PQl right = (PQl)binary.q();

                PQl[] rightParts = new PQl[1] { right };
                if (Peo.t(right) == false)
                {
                    SplitCondition(rightParts, extracted);
                    rightChanged = true;
                }

                if (leftChanged == true || rightChanged == true)
                {
                    // Example: for p ben q where only p fails Peo.t, leftParts[0] becomes null and
                    // p moves to extracted, so remaining is q alone.
                    if (leftParts[0] != null && rightParts[0] != null)
                    {
                        remaining = new PQC(leftParts[0], binary.C(), rightParts[0]);
                        newExtracted = extracted[0];
                    }
                    else if (leftParts[0] != null)
                    {
                        remaining = leftParts[0];
                        newExtracted = extracted[0];
                    }
                    else if (rightParts[0] != null)
                    {
                        remaining = rightParts[0];
                        newExtracted = extracted[0];
                    }
                    else
                    {
                        remaining = null;
                        newExtracted = extracted[0];
                    }
                }
            }
            else if (condition is PQi)
            {
                PQi comparison = (PQi)condition;
                if (Peo.t((PQl)comparison) == false)
                {
                    remaining = null;
                    if (newExtracted != null)
                    {
                        // With an earlier extracted value X, this produces X ben comparison.
                        newExtracted = new PQC(originalExtracted, PNy.ben, comparison);
                    }
                    else
                    {
                        newExtracted = comparison;
                    }
                }
            }

            parts[0] = remaining;
            extracted[0] = newExtracted;
        }

    }

    /// <summary>
    /// Rewrites comparisons of the form literal op column as column op literal, changing some
    /// operators for others as listed in the switch; it recurses through logical nodes.
    /// </summary>
    internal sealed class PeX : ky
    {
        protected override PQl SZ(PQl condition)
        {
            PQl result = ReverseComparisons(condition);
            return result;
        }

        private static PQl ReverseComparisons(PQl condition)
        {
            PQl result = condition;

            // A PQC is always rebuilt with the same operator from its reversed children, even when
            // neither child changed. Children that are not PQl are kept as they are.
            if (condition is PQC)
            {
                PQC binary = (PQC)condition;
                Pot left = binary.v();
                Pot right = binary.q();

                if (left is PQl)
                {
                    left = ReverseComparisons((PQl)left);
                }

                if (right is PQl)
                {
                    right = ReverseComparisons((PQl)right);
                }

                result = new PQC(left, binary.C(), right);
            }
            else if (condition is PQi)
            {
                PQi comparison = (PQi)condition;
                // Only comparisons with a literal on the left and a column on the right are
                // changed; they are rebuilt with the column on the left.
                if (comparison.k() is PQt && comparison.X() is PwF)
                {
                    // The new PQi keeps k() and X() in the same positions and only swaps
                    // operators: baw and bex trade places, as do bem and ben, while bax and bal
                    // stay the same. Any other operator leaves the original comparison object in
                    // place.
                    switch (comparison.b())
                    {
                        case Pbk.bax:
                            result = new PQi(comparison.k(), Pbk.bax, comparison.X());
                            break;

                        case Pbk.baw:
                            result = new PQi(comparison.k(), Pbk.bex, comparison.X());
                            break;

                        case Pbk.bem:
                            result = new PQi(comparison.k(), Pbk.ben, comparison.X());
                            break;

                        case Pbk.bex:
                            result = new PQi(comparison.k(), Pbk.baw, comparison.X());
                            break;

                        case Pbk.ben:
                            result = new PQi(comparison.k(), Pbk.bem, comparison.X());
                            break;

                        case Pbk.bal:
                            result = new PQi(comparison.k(), Pbk.bal, comparison.X());
                            break;

                        default:
                            break;
                    }
                }
            }

            return result;
        }

    }

    internal sealed class Pel : Pwb
    {
        public Pel(Pwb parent, IList<Exception> errors)
            : base(parent, errors)
        {
        }

        public override void rM(PoS statement, gy context)
        {
            if (statement is PdS)
            {
                this.rM(((PdS)statement).U(), context);
                this.rM(((PdS)statement).a(), context);

                return;
            }

            // Unlike most handlers here, this one visits and casts any statement to Pdu without
            // first checking for PdC.
            Pet visitor = new Pet(this, a, context);
            statement.JB(visitor);

            Pdu select = (Pdu)statement;

            if (select.Af() == null)
            {
                return;
            }

            // Only when b() is true and the single column is a PQS: the flag is cleared through
            // t(false), and the shared OneLiteral is passed to y.
            if (select.b() == true && select.AN().y() == 1)
            {
                if (select.AN().v(0) is PQS)
                {
                    select.t(false);
                    select.y(OneLiteral);
                }
            }
        }

        /// <summary>
        /// A single static instance, so every statement changed here receives the same object.
        /// </summary>
        private static readonly PwF OneLiteral = new PwF(new Pdz(PwP.bJZ, "1"));
    }

    internal sealed class PeC : Pwb
    {
        public PeC(Pwb parent, IList<Exception> errors)
            : base(parent, errors)
        {
        }

        public override void rM(PoS statement, gy context)
        {
            if (statement is PdS)
            {
                this.rM(((PdS)statement).U(), context);
                this.rM(((PdS)statement).a(), context);

                return;
            }

            Pet visitor = new Pet(this, a, context);
            statement.JB(visitor);

            Pdu select = (Pdu)statement;

            if (select.Af() == null)
            {
                return;
            }

            // When PgS.R accepts the columns, the original select becomes an inner Pdu kept under
            // the main table's name. The outer select lists a PQt for each column's k() and groups
            // by those same column objects, with t(false) and no filter, since the inner select
            // keeps the original filter.
            if (select.b() == true && PgS.R(select.AN()) == true)
            {
                PoN<Por> outerColumns = new PoN<Por>();
                PoN<Por> innerColumns = new PoN<Por>();

                using (Pow<Por> enumerator = select.AN().F())
                {
                    while (enumerator.MoveNext() == true)
                    {
                        Por column = enumerator.Current;

                        innerColumns.Add(column);

                        outerColumns.Add(new PQt(column.k()));
                    }
                }

                PoN<Pot> groupBy = new PoN<Pot>();

                using (Pow<Por> enumerator = outerColumns.F())
                {
                    while (enumerator.MoveNext() == true)
                    {
                        Por column = enumerator.Current;

                        groupBy.Add(column);
                    }
                }

                // The inner select reuses the original column objects and clauses, with false
                // passed in place of a flag.
                Pdu inner = new Pdu(innerColumns, select.s(), select.AY(), select.TV(), select.TA(), select.TT(), select.Af(), ((PoS)select).g(), select.TJ(), select.g(), select.l(), false, select.i());
                PdM subquery = new PdM(inner, select.Af().g());
                select.IL(outerColumns);

                select.g(groupBy, select.TT());
                select.Ix(subquery);
                select.t(false);
                select.Ic(null);
            }
            else if (select.b() == true && select.TA().y() == 0 && PgS.j(select.AN()) == false)
            {
                // This is the select's own TA() list, filled in place and then passed back to g.
                PoN<Pot> groupBy = select.TA();

                using (Pow<Por> enumerator = select.AN().F())
                {
                    while (enumerator.MoveNext() == true)
                    {
                        Por column = enumerator.Current;

                        if (column.Tr() == true)
                        {
                            groupBy.Add(new PQt(column.k()));
                        }
                        else
                        {
                            groupBy.Add(column);
                        }
                    }
                }

                select.t(false);
                select.g(groupBy, select.TT());
            }
        }
    }

    internal sealed class Pev : Pwb
    {
        /// <summary>
        /// Used only as the name of a new PdM given to a select that has no main table.
        /// </summary>
        private static readonly string DummyTableName = "#DUMMY";
        public Pev(Pwb parent, IList<Exception> errors)
            : base(parent, errors)
        {
        }

        public override void rM(PoS statement, gy context)
        {
            if (!(statement is PdC))
            {
                return;
            }

            if (statement is PdS)
            {
                this.rM(((PdS)statement).U(), context);
                this.rM(((PdS)statement).a(), context);

                return;
            }

            Pet visitor = new Pet(this, a, context);
            statement.JB(visitor);

            Pdu select = (Pdu)statement;

            // Selects that already have a table from Af() keep it unchanged.
            if (select.Af() != null)
            {
                return;
            }

            select.Ix(new PdM(DummyTableName));
        }
    }

    internal sealed class Pei : Pwb
    {
        public Pei(Pwb parent, IList<Exception> errors)
            : base(parent, errors)
        {
        }

        public override void rM(PoS statement, gy context)
        {
            // A non-PdS statement is treated as a Pdu. Selects without a main table are skipped
            // before the visitor runs.
            if (!(statement is PdS))
            {
                Pdu select = (Pdu)statement;

                if (select.Af() == null)
                {
                    return;
                }

                Pet visitor = new Pet(this, a, context);
                select.JB(visitor);

                bool convertible = true;
                PoN<PNl> joins = select.TI();

                PoN<PdM> tables = new PoN<PdM>();
                PdM first = select.Af();
                // Tables are copied with null in the join-related fifth and sixth arguments, so
                // each copy stands alone. joinConditions[i] is the condition of the join that
                // brings in tables[i + 1].
                tables.Add(new PdM(first.X(), first.k(), first.y(), first.g(), null, null, first.b(), first.d(), first.z(), first.AX()));

                PoN<PQl> joinConditions = new PoN<PQl>();
                using (Pow<PNl> enumerator = joins.F())
                {
                    while (enumerator.MoveNext() == true)
                    {
                        PNl join = enumerator.Current;
                        // Stops at the first join that is neither bEb nor bEd, or whose joined
                        // table reports Ay() true. The visitor has already run by then.
                        if ((join.W() != Pbw.bEb && join.W() != Pbw.bEd) || join.a().Ay() == true)
                        {
                            convertible = false;
                            break;
                        }

                        PdM joined = join.a();
                        tables.Add(new PdM(joined.X(), joined.k(), joined.y(), joined.g(), null, null, joined.b(), joined.d(), joined.z(), joined.AX()));
                        joinConditions.Add(join.i());
                    }
                }

                if (convertible == false)
                {
                    return;
                }

                PoN<PQi> comparisons = new PoN<PQi>();
                PoN<PQl> otherConditions = new PoN<PQl>();

                // Peo.i divides the filter into the comparisons available for join conditions and
                // all other conditions.
                Peo.i(statement.AY(), comparisons, otherConditions);

                if (tables.y() < 2 || comparisons.y() == 0)
                {
                    return;
                }

                PdM result = tables.v(0);

                for (int index = 0; index < tables.y() - 1; index++)
                {
                    PQl joinCondition = joinConditions.v(index);
                    // Each step joins tables[index + 1] with bEb, whatever its original join type.
                    // Its condition is combined through Peo.E with the first comparison linking it
                    // to any earlier table. Example: for tables A, B, C, step 0 looks for an A–B
                    // comparison, and step 1 looks for A–C first and then B–C.
                    PQl condition = (PQl)Peo.E(joinCondition, FindJoinCondition(comparisons, 0, index, index + 1, tables));

                    PdM next = tables.v(index + 1);

                    result = Peo.H(result, next, Pbw.bEb, false, false, condition);
                }

                PQl filter = null;

                using (Pow<PQi> enumerator = comparisons.F())
                {
                    while (enumerator.MoveNext() == true)
                    {
                        PQi comparison = enumerator.Current;
                        // Comparisons not consumed by joins are added after the other conditions,
                        // and the whole list is ANDed left-deep: ((c1 ben c2) ben c3). An empty
                        // list leaves the filter null.
                        otherConditions.Add(comparison);
                    }
                }

                using (Pow<PQl> enumerator = otherConditions.F())
                {
                    while (enumerator.MoveNext() == true)
                    {
                        PQl condition = enumerator.Current;
                        if (filter == null)
                        {
                            filter = condition;
                        }
                        else
                        {
                            filter = new PQC(filter, PNy.ben, condition);
                        }
                    }
                }

                statement.Ix(result);
                statement.Ic(filter);
            }
            else
            {
                this.rM(((PdS)statement).U(), context);
                this.rM(((PdS)statement).a(), context);
            }
        }

        /// <summary>
        /// Scans tables start through end in order and returns the first comparison that pairs one
        /// of them with the target table, or null when none does.
        /// </summary>
        private PQi FindJoinCondition(PoN<PQi> comparisons, int start, int end, int target, PoN<PdM> tables)
        {
            PdM targetTable = tables.v(target);

            for (int index = start; index <= end; index++)
            {
                PQi comparison = TakeCondition(comparisons, tables.v(index), targetTable);
                if (comparison != null)
                {
                    return comparison;
                }
            }

            return null;
        }

        /// <summary>
        /// Both sides of every comparison are cast to PQt, so a comparison with any other operand
        /// type throws an InvalidCastException. Tables match by SH.EH on g() in either orientation.
        /// The match is removed from the list, so each comparison serves at most one join.
        /// </summary>
        private PQi TakeCondition(PoN<PQi> comparisons, PdM firstTable, PdM secondTable)
        {
            int found = -1;

            for (int index = 0; index < comparisons.y(); index++)
            {
                PQt right = (PQt)comparisons.v(index).X();
                PdM rightTable = right.TL();

                PQt left = (PQt)(comparisons.v(index).k());
                PdM leftTable = left.TL();

                if (SH.EH(rightTable.g(), firstTable.g()) == true && SH.EH(leftTable.g(), secondTable.g()) == true)
                {
                    found = index;
                    break;
                }

                if (SH.EH(rightTable.g(), secondTable.g()) == true && SH.EH(leftTable.g(), firstTable.g()) == true)
                {
                    found = index;
                    break;
                }
            }

            PQi result = null;

            if (found != -1)
            {
                result = comparisons.v(found);
                comparisons.RemoveAt(found);
            }

            return result;
        }
    }

    internal sealed class Peu : Pwb
    {
        public Peu(Pwb parent, IList<Exception> errors)
            : base(parent, errors)
        {
        }

        public override void rM(PoS statement, gy context)
        {
            if (statement is PdS)
            {
                this.rM(((PdS)statement).U(), context);
                this.rM(((PdS)statement).a(), context);

                return;
            }

            Pdu select = (Pdu)statement;

            if (select.Af() == null)
            {
                return;
            }

            Pet visitor = new Pet(this, a, context);
            select.JB(visitor);

            // Only a select whose main table has Ab() true and whose first join is baB is
            // rewritten.
            if (select.Af().Ab() == false || select.Af().U().W() != Pbw.baB)
            {
                return;
            }

            PoN<PNl> joins = select.TI();
            // Joins of type baB are rebuilt with one join type, other joins keep their type; each
            // join keeps its condition and flags.
            PdM leftJoined = this.BuildJoinedTable(select.Af(), joins, Pbw.baz);
            // Both variants start from the same select.Af() and the same join list, so the two
            // copies differ only in the join type given to baB joins.
            PdM rightJoined = this.BuildJoinedTable(select.Af(), joins, Pbw.baA);

            PdS union = new PdS(this.CopySelect(leftJoined, select), statement.i());
            union.X(PwS.bgv);
            union.q(this.CopySelect(rightJoined, select));

            // Each call takes the next alias q0, q1 and so on from this handler instance's
            // counter.
            PdM subquery = new PdM(union, "q" + this.aliasCounter++);
            PwX allColumns = new PwX(new PdM(subquery.g()));
            PoN<Por> columns = new PoN<Por>();
            columns.Add(allColumns);

            select.IL(columns);
            select.Ix(subquery);
            // The outer query now only selects * from the union, so the filters and grouping that
            // the copies already carry are cleared here. Order, limit and offset stay here so they
            // apply once to the whole union.
            select.b(null);

            select.g(new PoN<Pot>(), false);
            select.Ic(null);
        }

        /// <summary>
        /// Starts from a new PdM built from the table's parts and folds each join on from left to
        /// right, so each later join wraps the result of the earlier ones.
        /// </summary>
        private PdM BuildJoinedTable(PdM table, PoN<PNl> joins, Pbw joinType)
        {
            PdM result = new PdM(table.R(), table.y(), table.g(), null, table.E(), table.b(), table.d(), table.z(), table.AX());

            using (Pow<PNl> enumerator = joins.F())
            {
                while (enumerator.MoveNext() == true)
                {
                    PNl join = enumerator.Current;

                    Pbw kind = join.W() == Pbw.baB ? joinType : join.W();
                    result = Peo.H(result, join.a(), kind, join.X(), join.l(), join.i());
                }
            }

            return result;
        }

        private Pdu CopySelect(PdM table, Pdu source)
        {
            // Each copy takes the source's columns, s() value, grouping and filter, while y and F
            // are set to null and an empty PNt list is given.
            Pdu copy = new Pdu(null);
            copy.IL(source.AN());
            copy.Ix(table);
            copy.b(source.s());
            copy.g(source.TA(), source.TT());
            copy.Ic(source.AY());
            copy.y(null);
            copy.F((Pot)null);
            copy.IG(new PoN<PNt>());

            return copy;
        }

        /// <summary>
        /// Per-instance counter. It is not reset, so aliases keep increasing across statements
        /// handled by the same instance.
        /// </summary>
        private int aliasCounter = 0;
    }
}
