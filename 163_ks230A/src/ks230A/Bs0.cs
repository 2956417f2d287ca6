/*
 * Rewrites parsed query expressions through optimizer steps and two visitors. Pra, Prb, Pro, PrQ
 * and PrN each pass a Pbg value, the protocol and a shared exception list to PtC. Each uses Iw to
 * accept an expression when PtC.H holds (Pra and Prb also accept on PtC.X) and, in IT, hands the
 * expression to its own visitor or rewriter. Prd qualifies unqualified column names in the select
 * list, join conditions, WHERE, GROUP BY, HAVING and ordering clauses by matching them against the
 * query's sources through its nested ColumnQualifier, which keeps the first lookup error for the
 * end of rM. Prw walks queries and subqueries, finds key columns through the protocol's schema
 * lookup, and drops DISTINCT or clears GROUP BY when those keys are fully covered.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security;

namespace ks230A
{
    /// <summary>
    /// Optimizer step registered under UDAdLeftJoinToStandardizeLeftJoin; the rewrite itself is
    /// done by PtF.
    /// </summary>
    internal sealed class Pra : PtC
    {
        public Pra(gy protocol, IList<Exception> exceptions)
            : base(Pbg.UDAdLeftJoinToStandardizeLeftJoin,
                protocol, exceptions)
        {
        }

        protected internal override void IT(PoS expression)
        {
            // The visitor gets a null first argument and the shared exception list C, the same
            // list Pro appends its caught exceptions to.
            PtF dset = new PtF(null, C);
            dset.R(expression, r);
        }

        // Summary:
        //     Determines if an expression should be optimized
        //
        // Parameters:
        //   expression:
        //     The expression to evaluate
        //
        // Returns:
        //     true if the expression can be optimized according to this optimizer; otherwise,
        //     false
        protected internal override bool Iw(PoS expression)
        {
            // An expression qualifies when either base check holds; Prb uses the same pair, while
            // Pro, PrQ and PrN rely on PtC.H alone.
            bool result = PtC.H(expression)
                || PtC.X(expression);
            return result;
        }
    }

    /// <summary>
    /// Counterpart of Pra registered under the right-join value: same acceptance test, but IT runs
    /// Pwo instead of PtF.
    /// </summary>
    internal sealed class Prb : PtC
    {
        public Prb(gy protocol, IList<Exception> exceptions)
            : base(Pbg.UDAdRightJoinToStandardizeRightJoin,
                protocol, exceptions)
        {
        }

        protected internal override void IT(PoS expression)
        {
            Pwo dset = new Pwo(null, C);
            dset.R(expression, r);
        }

        // Summary:
        //     Determines if an expression should be optimized
        //
        // Parameters:
        //   expression:
        //     The expression to evaluate
        //
        // Returns:
        //     true if the expression can be optimized according to this optimizer; otherwise,
        //     false
        protected internal override bool Iw(PoS expression)
        {
            bool result = PtC.H(expression)
                || PtC.X(expression);
            return result;
        }
    }

    internal sealed class Pro : PtC
    {
        public Pro(gy protocol, IList<Exception> exceptions)
            : base(Pbg.UDAdGroupConditions,
            protocol, exceptions)
        {
        }

        protected internal override void IT(PoS expression)
        {
            // Exceptions from Prz are caught and appended to C instead of propagating out of IT.
            try
            {
                new Prz().xL(new PNz(expression));
            }
            catch (Exception ex)
            {
                C.Add(ex);
            }
        }

        protected internal override bool Iw(PoS expression)
        {
            bool result = PtC.H(expression);
            return result;
        }
    }

    internal sealed class PrQ : PtC
    {
        public PrQ(gy protocol, IList<Exception> exceptions)
            : base(Pbg.UDAdMoveConditionsToWhereClause,
                protocol, exceptions)
        {
        }

        protected internal override void IT(PoS expression)
        {
            // Pre follows the same construction pattern as the other visitors here: null first
            // argument, exception list C.
            Pre expr = new Pre(null, C);
            expr.R(expression, r);
        }

        protected internal override bool Iw(PoS expression)
        {
            bool result = PtC.H(expression);
            return result;
        }
    }

    internal sealed class PrN : PtC
    {
        public PrN(
            gy protocol,
            IList<Exception> exceptions)
            : base(Pbg.UDAdOrderByElementsToOrdinalNoInSelect,
                protocol, exceptions)
        {
        }

        protected internal override void IT(PoS expression)
        {
            // Peu performs this step's rewrite, built and run the same way as PtF, Pwo and Pre.
            Peu dset = new Peu(null, C);
            dset.R(expression, r);
        }

        protected internal override bool Iw(PoS expression)
        {
            bool result = PtC.H(expression);
            return result;
        }
    }

    // Summary:
    //     Implements a visitor that qualifies column references with the source
    //     they belong to
    //
    internal sealed class Prd : Pwb
    {
        /// <summary>
        /// Both arguments go straight to Pwb; the base member a is later passed with this instance
        /// to each Pet visitor.
        /// </summary>
        public Prd(Pwb referenceVisitor,
            IList<Exception> exceptions)
            : base(referenceVisitor, exceptions)
        {
        }

        /// <summary>
        /// Applies rM to a source satisfying Ay() by wrapping its inner source E() in a throw-away
        /// Pdu with an empty select list, so the qualification runs over that inner source as if it
        /// were a query. If rM replaced the inner source, a new PdM is built from sub's y(), g()
        /// and U() around the changed value; otherwise sub itself is returned, letting callers
        /// detect change by reference comparison.
        /// </summary>
        private PdM RemoveSubqueryLiterals(PdM sub, gy protocol)
        {
            if (!sub.Ay())
                return sub;

            PdM changed;
            var op = new Pdu((oF)null);
            op.IL(new PoN<Por>());
            op.Ix(sub.E());
            rM(op, protocol);
            changed = op.Af();

            if (changed != sub.E())
                return new PdM(
                    (string)null, (string)null, sub.y(), sub.g(), sub.U(), changed,
                    (PdC)null, (Pda)null, (PQa)null, (PdP)null);
            return sub;
        }

        /// <summary>
        /// Qualifies one query's column references in place: collects its sources, rewrites each
        /// clause through one shared ColumnQualifier whose clause setting is switched before every
        /// section, and throws the first recorded lookup error at the end when AK() holds. Unions
        /// recurse into both sides; anything that is not a PdC is ignored.
        /// </summary>
        public override void rM(PoS expression, gy protocol)
        {
            Pet visitor;
            PoN<PdM> items;
            Pdu criteria;
            PoN<Por> nvals;
            PoN<Por> columns;
            ColumnQualifier qualifier;
            int selectIndex, selectCount;
            Por col;
            int ni;
            PdM item;
            PdM sub;
            int count;
            PoN<Pot> groupings;
            Por newcol;
            PNl join;
            PQl condition;
            PdM x;
            PdM su;
            PNl no;
            Pot grp, ugrp;
            PoN<PNt> sl;
            PNt sot;
            Pot pGrp;

            if (!(expression is PdC))
                return;

            if (expression is PdS) // it's a union
            {
                rM(((PdS)expression).U(), protocol);
                rM(((PdS)expression).a(), protocol);
                return;
            }

            // Pet runs over the whole expression first; only then are the sources collected with
            // SubqueryFilter.
            visitor = new Pet(this, a, protocol);
            expression.JB(visitor);
            items = Pde.b(expression, SubqueryFilter);
            // With no sources there is nothing to qualify against, so the query is left untouched.
            if (items.y() == 0)
                return;

            // Any PdC that is not a PdS is treated as a Pdu here; the cast throws
            // InvalidCastException otherwise.
            criteria = (Pdu)expression;
            columns = criteria.AN();
            // nvals gathers the select columns whose Tr() is true; it reaches the qualifier only
            // after the select loop, so select-list qualification runs with no columns set.
            nvals = new PoN<Por>();

            qualifier = new ColumnQualifier();
            qualifier.SetClause(PbH.eD);
            qualifier.SetProtocol(protocol);
            qualifier.SetSources(items);

            selectIndex = 0;
            selectCount = criteria.AN().y();
            while (selectIndex < selectCount)
            {
                col = columns.v(selectIndex);

                // Collected before the TL() check, so a column that already has TL() and is
                // skipped below still counts.
                if (col.Tr())
                    nvals.Add(col);

                if (col.TL() != null)
                {
                    selectIndex++;
                    continue;
                }

                // A PwX entry is expanded into one PwX per source. Example with columns [A, PwX,
                // B] and sources s1, s2 at selectIndex 1: W puts PwX(s1) at 1 and PwX(s2) at 2,
                // leaving the original at 3, which RemoveAt(1 + 2) removes; the list becomes [A,
                // PwX(s1), PwX(s2), B], selectCount goes from 3 to 4 and selectIndex jumps to 3,
                // landing on B.
                if (col is PwX)
                {
                    ni = 0;
                    while (ni < items.y())
                    {
                        sub = items.v(ni);
                        // Each new entry gets a fresh PdM built from the source's g() value, not
                        // the source object itself.
                        item = new PdM(sub.g());
                        columns.W(selectIndex + ni, new PwX(item));
                        ni++;
                    }
                    count = items.y();
                    columns.RemoveAt(selectIndex + count);
                    selectCount--;
                    selectIndex += count;
                    selectCount += count;
                    continue;
                }
                // Peo.t rewrites through the qualifier; H replaces the entry only when a different
                // object came back, so an unchanged column keeps its identity.
                newcol = (Por)Peo.t(col, null, qualifier);
                if (col != newcol)
                    columns.H(selectIndex, newcol);
                selectIndex++;
            }

            // From here on, rG in the eD and WHERE clauses refuses names equal to a k() of a Tr()
            // column, so those are not looked up in the sources.
            qualifier.SetColumns(nvals);
            criteria.IL(columns);

            // The FROM source is handled before the join chain because the chain is read from the
            // possibly rewritten su.
            su = criteria.Af();
            if (su.Ay())
                su = RemoveSubqueryLiterals(su, protocol);

            join = su.U();
            // Each PNl's right side a() is rewritten if needed and its condition i() qualified
            // with the clause still eD; the link is rebuilt and spliced into su by Peo.s only when
            // either changed. The next link comes from the new right side x, so the walk follows
            // the rewritten chain.
            while (join != null)
            {
                x = join.a();
                if (x.Ay())
                    x = RemoveSubqueryLiterals(x, protocol);

                condition = (PQl)Peo.t(join.i(), null, qualifier);
                if (condition != join.i() || x != join.a())
                {
                    no = new PNl(
                        join.W(), x, condition, join.l(), join.X());
                    su = Peo.s(su, join, no);
                }
                join = x.U();
            }
            // The source is stored back only when rewriting produced a new object.
            if (su != criteria.Af())
                criteria.Ix(su);

            if (criteria.AY() != null)
            {
                // WHERE keeps the Tr()-column exclusion; the GROUP BY, HAVING and ordering
                // sections below qualify every unqualified column.
                qualifier.SetClause(PbH.Where);
                criteria.Ic((PQl)Peo.t(criteria.AY(), null, qualifier));
            }

            groupings = criteria.TA();
            if (groupings != null && groupings.y() > 0)
            {
                qualifier.SetClause(PbH.fS);
                selectIndex = 0;
                while (selectIndex < groupings.y())
                {
                    grp = groupings.v(selectIndex);
                    ugrp = Peo.t(grp, null, qualifier);
                    if (grp != ugrp)
                    {
                        groupings.H(selectIndex, ugrp);
                    }
                    selectIndex++;
                }
                // The rewritten list goes back together with the existing TT() value.
                criteria.g(groupings, criteria.TT());
            }

            if (criteria.s() != null)
            {
                qualifier.SetClause(PbH.Having);
                criteria.b((PQl)Peo.t(criteria.s(), null, qualifier));
            }

            sl = criteria.TV();
            if (sl != null && sl.y() > 0)
            {
                qualifier.SetClause(PbH.iY);
                selectIndex = 0;
                while (selectIndex < sl.y())
                {
                    sot = sl.v(selectIndex);
                    pGrp = sot.P();
                    grp = Peo.t(pGrp, null, qualifier);
                    if (pGrp != grp)
                    {
                        // PNt is rebuilt around the qualified expression, carrying over E(), W()
                        // and U() of the original entry.
                        sl.H(selectIndex, 
                            new PNt(grp, sot.E(), sot.W(), sot.U()));
                    }
                    selectIndex++;
                }
                criteria.IG(sl);
            }

            // The recorded error is raised only when AK() holds; otherwise rM returns quietly, and
            // any ambiguous or unknown column simply stays unqualified.
            if (!(criteria.AK()))
                return;

            if (qualifier.GetError() != null)
                throw qualifier.GetError();
        }

        /// <summary>
        /// Shared filter for Pde.b, used both here and by ColumnQualifier.FindSource to collect
        /// sources.
        /// </summary>
        private static readonly Pez SubqueryFilter = new Pez(true);

        /// <summary>
        /// Callback pair for Peo.t: rG decides whether a node is rewritten and rV produces its
        /// replacement. State is set through the setters and persists across clauses, so one
        /// instance collects errors for a whole query.
        /// </summary>
        internal sealed class ColumnQualifier : Pwg
        {
            private PoN<PdM> sources;
            private PoN<Por> columns;
            private gy protocol;
            private PbH clause = PbH.eD;
            /// <summary>
            /// Holds only the first ambiguity or unknown-column error; later ones are dropped.
            /// </summary>
            private Exception error = null;

            public void SetClause(PbH b)
            {
                clause = b;
            }
            public void SetProtocol(gy b)
            {
                protocol = b;
            }
            public void SetSources(PoN<PdM> b)
            {
                sources = b;
            }
            public void SetColumns(PoN<Por> b)
            {
                columns = b;
            }

            /// <summary>
            /// Returns true only for a PQt without TL(), after first refusing a PwX that has an
            /// original. In eD and WHERE a column whose X() matches a k() of a registered column is
            /// also refused; other clauses, and an unset or empty column list, accept.
            /// </summary>
            public bool rG(Pot current, Pot original)
            {
                PQt col;

                if (current is PwX && original != null)
                    return false;

                if (!(current is PQt))
                    return false;

                col = (PQt)current;

                if (col.TL() != null)
                    return false;

                if (clause != PbH.eD && clause != PbH.Where)
                    return true;

                if (columns == null || columns.y() == 0)
                    return true;

                foreach (Por item in columns)
                {
                    if (SH.EH(item.k(), col.X()))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Counts the sources that FindSource says can supply the column. Example: a name found
            /// in two joined tables gives two matches and records the ambiguity error unless an
            /// earlier error is already held.
            /// </summary>
            public Pot rV(Pot current, Pot original)
            {
                PQt f = (PQt)current;
                PoN<PdM> node = new PoN<PdM>();

                int k = 0;
                // sources may be unset, in which case nothing matches and the unknown-column error
                // is recorded.
                while (sources != null && k < sources.y())
                {
                    PdM pdm = sources.v(k);
                    PdM reference = FindSource(pdm, f, protocol);
                    if (reference != null)
                    {
                        node.Add(reference);
                    }
                    k++;
                }

                if ((node.y() > 1))
                {
                    if (error == null)
                        error = PgP.b("Column Ambiguous Exception", "Column '{0}' is ambiguous.", new object[] {f.X()});
                }
                else if (node.y() == 0)
                {
                    if (error == null)
                        error = PgP.b("Column Ambiguous Exception", "Unknown column '{0}'.", new object[] { f.X() });
                }

                // Without exactly one match the column is returned unchanged, so node.v(0) is
                // reached only when exactly one match exists.
                if (node.y() != 1)
                    return current;

                return QualifyColumn(f, node.v(0));
            }

            /// <summary>
            /// Returns current when it can supply the column, otherwise null. A source with its own
            /// query (Ak) matches on any PwX or a select column whose k() equals the name; an Ay
            /// source is searched by collecting its inner sources and recursing, returning the
            /// outer source on a hit; an AU source is checked against the protocol's schema lookup,
            /// skipped when protocol is null.
            /// </summary>
            private PdM FindSource(PdM current, PQt column, gy protocol)
            {
                PdM result = null;
                Pdu op;
                PoN<PdM> newitems;

                if (current.Ak())
                {
                    foreach (Por item1 in current.b().AN())
                    {
                        if (item1 is PwX || SH.EH(item1.k(), column.X()))
                        {
                            result = current;
                            break;
                        }
                    }
                }
                else if (current.Ay())
                {
                    // The throw-away Pdu exists only so Pde.b can collect the sources beneath
                    // current.E().
                    op = new Pdu((oF)null);
                    op.IL(new PoN<Por>());
                    op.Ix(current.E());
                    newitems = null;
                    try
                    {
                        newitems = Pde.b(op, SubqueryFilter);
                    }
                    catch (Exception) {
                        throw;
                    }
                    foreach (PdM item1 in newitems)
                    {
                        if (null != FindSource(item1, column, protocol))
                        {
                            result = current;
                            break;
                        }
                    }
                }
                else if (current.AU() && protocol != null)
                {
                    // The lookup is keyed by the source's X(), k() and y(); each returned entry's
                    // i() is compared with the column name.
                    Pzi[] schema = null;
                    try {
                        schema = protocol.uf(
                            current.X(), current.k(), current.y());
                    }
                    catch (Exception){
                        throw;
                    }

                    foreach (Pzi item1 in schema)
                    {
                        if (SH.EH(item1.i(), column.X()))
                        {
                            result = current;
                            break;
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Builds a fresh PQt pointing at a new PdM made from the source's g(); k() is copied
            /// only when Tr() is true, the two constructors differing just in that argument.
            /// </summary>
            private PQt QualifyColumn(PQt b, PdM pdm)
            {
                PQt result;

                if (b.Tr())
                {
                    result = new PQt(
                        new PdM(pdm.g()),
                        b.X(), b.k());
                }
                else
                {
                    result = new PQt(
                        new PdM(pdm.g()),
                        b.X());
                }

                return result;
            }

            public Exception GetError()
            {
                Exception b = error;
                return b;
            }
        }
    }

    // Summary:
    //     Implements a visitor that removes DISTINCT and GROUP BY when the
    //     selected or grouped columns cover all key columns of the source table
    //
    internal sealed class Prw : Pbd
    {
        /// <summary>
        /// Passed to every nested Prw and used for the schema lookup; when null, the key list stays
        /// empty and nothing is removed.
        /// </summary>
        private gy protocol;

        public Prw(gy a)
        {
            protocol = a;
        }

        /// <summary>
        /// A nested query (Ak) gets its own Prw with any exception swallowed, an Ay source recurses
        /// into E(), and a joined source (Ab) recurses into the join's right side a(), whose own
        /// joins are reached by the same recursion.
        /// </summary>
        public void JZ(PdM a)
        {
            PdC source;
            PdM nested;
            PNl join;

            if (a.Ak())
            {
                source = a.b();
                try
                {
                    source.JB(new Prw(protocol));
                }
                catch (Exception)
                {
                }
            }

            if (a.Ay())
            {
                nested = a.E();
                JZ(nested);
            }

            if (a.Ab())
            {
                join = a.U();
                JZ(join.a());
            }
        }

        /// <summary>
        /// Core rewrite for one Pdu reading a single table without joins. DISTINCT is dropped when
        /// the selected key columns or the grouped columns cover the query; GROUP BY is cleared
        /// when the grouping columns cover every key and there is no HAVING.
        /// </summary>
        public void JZ(PoS a)
        {
            Pdu query;
            PdM source;
            Pzi[] schema;
            PjN<Pzi> keys;
            Pli<Por> matcher;
            PoN<Por> matched;
            int covered;
            bool found;
            Por groupColumn;
            PoN<Por> groupColumns;
            int i;
            Pot grouping;
            PQt column;

            if (!(a is Pdu))
                return;

            query = (Pdu)a;
            // Nothing to remove when neither b() nor any grouping is present.
            if (!query.b() && query.TA().y() == 0)
                return;

            // A true PgS.R result for the select list stops the rewrite.
            if (PgS.R(query.AN()))
                return;

            source = query.Af();
            // Only a plain AU source without joins has a single schema to compare against.
            if (!source.AU() || source.Ab())
                return;

            // Starts empty, so a null protocol or a failed lookup leaves keys empty and the
            // keys.AT() > 0 checks below prevent any change.
            schema = new Pzi[0];
            if (protocol != null)
            {
                try
                {
                    schema = protocol.uf(source.X(), source.k(), source.y());
                }
                catch (Exception)
                {
                }
            }

            // Only entries flagged XQ() become keys.
            keys = new PjN<Pzi>();
            foreach (Pzi info in schema)
            {
                if (info.XQ())
                    keys.Add(info);
            }

            matcher = new KeyColumnMatcher<Por>(keys);
            matched = new PoN<Por>();
            Pde.W<Por>(query.AN(), matched, matcher);
            // The matcher admits only key columns, so the distinct-name count equals the key count
            // only when every key is selected. Example: keys id and region with select id, region,
            // name gives 2 = 2 and DISTINCT goes; select id, id gives 1 and it stays.
            if (CountDistinctNames(matched) == keys.AT() && keys.AT() > 0)
                query.t(false);

            // When every grouped column also appears in the select list, grouping already makes
            // rows distinct, so DISTINCT is dropped. A non-column grouping keeps DISTINCT.
            if (query.b() && query.TA().y() > 0)
            {
                covered = 0;
                foreach (Pot item in query.TA())
                {
                    if (!(item is Por))
                    {
                        break;
                    }

                    found = false;
                    groupColumn = (Por)item;
                    foreach (Por col in query.AN())
                    {
                        // Grouped and selected columns are compared by k(), not by X().
                        if (SH.EH(groupColumn.k(), col.k()))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        break;
                    covered++;
                }

                if (covered == query.TA().y())
                    query.t(false);
            }

            // Gathers the PQt groupings, substituting the select column with the same k() so that
            // entry is what gets matched against the keys; groupings of other kinds are left out
            // of this list.
            groupColumns = new PoN<Por>();
            i = 0;
            while (i < query.TA().y())
            {
                grouping = query.TA().v(i);
                if (grouping is PQt)
                {
                    column = (PQt)grouping;
                    foreach (Por col in query.AN())
                    {
                        if (col is PwX || !(col is PQt))
                            continue;

                        if (SH.EH(col.k(), column.k()))
                        {
                            column = (PQt)col;
                            break;
                        }
                    }
                    groupColumns.Add(column);
                }
                i++;
            }

            // matched is reused, so it is emptied before collecting key columns from the
            // groupings.
            matched.Clear();
            Pde.W<Por>(groupColumns, matched, matcher);
            // With every key covered and s() null, the whole grouping list is cleared in place
            // through TA().
            if (CountDistinctNames(matched) == keys.AT() && keys.AT() > 0 && query.s() == null)
                query.TA().Clear();
        }

        /// <summary>
        /// Plain columns hold nothing to visit.
        /// </summary>
        public void JZ(Por a)
        {
        }

        /// <summary>
        /// Counts names by X() with SH.EH as the comparison, so repeated names count once; an empty
        /// list gives 0.
        /// </summary>
        private static int CountDistinctNames(PoN<Por> columns)
        {
            List<string> names = new List<string>();
            foreach (Por col in columns)
            {
                if (!names.Exists(name => SH.EH(name, col.X())))
                    names.Add(col.X());
            }
            return names.Count;
        }

        /// <summary>
        /// A subquery held by a condition, reached through E() for PQv or t() for PQu, gets its own
        /// Prw; exceptions are swallowed so a failure does not stop the outer visit.
        /// </summary>
        public void JZ(PQl a)
        {
            PdC source = null;

            if (a is PQv)
                source = ((PQv)a).E();

            if (a is PQu)
                source = ((PQu)a).t();

            if (source != null)
            {
                try
                {
                    source.JB(new Prw(protocol));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Wraps R() and l() in a new PdM so the source overload handles it.
        /// </summary>
        public void JZ(PQX a)
        {
            JZ(new PdM(a.R(), a.l()));
        }

        /// <summary>
        /// Pli passed to Pde.W to pick key columns out of a column list by name.
        /// </summary>
        internal sealed class KeyColumnMatcher<TColumn> : Pli<TColumn> where TColumn : Por
        {
            private readonly PjN<Pzi> keyColumns;

            public KeyColumnMatcher(PjN<Pzi> a)
            {
                keyColumns = a;
            }

            /// <summary>
            /// Returns 0 for a PQt whose X() names a key column with XQ() set and -1 otherwise;
            /// since keys are built only from XQ() entries, a found key always yields 0.
            /// </summary>
            public int GZ(TColumn a)
            {
                Pzi info;

                if (!(a is PQt))
                    return -1;

                info = FindColumn(a.X());
                if (info == null)
                    return -1;

                return info.XQ() ? 0 : -1;
            }

            /// <summary>
            /// Returns the first key whose i() equals the name under SH.EH, or null when none does.
            /// </summary>
            private Pzi FindColumn(string name)
            {
                foreach (Pzi info in keyColumns)
                {
                    if (SH.EH(name, info.i()))
                        return info;
                }
                return null;
            }
        }
    }
}
