/*
 * tv gathers the outer statement's clauses into one QueryParts object, lets CreateTempTableSource
 * merge into it the clauses of the source subquery and of each joined subquery, and then hands
 * every part back to the statement. CBx rewrites outer references to a subquery's projections, and
 * CBo rewrites the subquery's own column references; both run through CBG.K.
 * CheckNormalizationSupported gates each merge. For the source subquery its exception leaves tv;
 * for a joined subquery the exception is added to cpf and that join is left alone. Nested queries
 * reach this same normalizer through the CBt given to kp at the start of tv.
 */
using System;
using System.Collections.Generic;

namespace ljo230d
{
    // Normalizer that rewrites a query selecting from a subquery, or joining subqueries,
    // so that each level selects from a temporary table built from one subquery.
    // Throws when the outer query and the subquery cannot be combined this way.
    internal sealed class CBE : CHJ
    {
        // Helper class to temporarily hold projections, filters, having, group bys,
        // order bys, top and offset of a query.
        private sealed class QueryParts
        {
            // Projection.
            public CQa<CQx> Projections;

            // Filter.
            public CQz Filter;

            // Having.
            public CQz Having;

            // Group by.
            public CQa<CQt> GroupBys;

            // An ordered list of Order Bys.
            public CQa<Cxt> OrderBys;

            // TopSpec.
            public CQt Top;

            // Offset.
            public CQt Offset;

            // Creates a QueryParts instance from the parts of the given query.
            public static QueryParts From(CoI query)
            {
                // Only the references returned by the accessors are stored, so From makes no
                // copies. The later edits made with w and Add in CreateTempTableSource act on
                // those same objects.
                QueryParts parts = new QueryParts();

                parts.Projections = query.WD();
                parts.GroupBys = query.XX();
                parts.OrderBys = query.Xl();
                parts.Filter = query.Wb();
                parts.Having = query.g();
                parts.Top = query.s();
                parts.Offset = query.r();
                return parts;
            }
        }

        public CBE(CHJ parent, IList<Exception> errors) : base(parent, errors)
        {
        }

        /// <summary>
        /// Replaces the subquery the query selects from, and the subqueries it joins,
        /// with temporary tables whose columns are the subquery projections. The
        /// parts of the outer query are rewritten to reference those tables.
        /// </summary>
        /// <param name="query">Query object to be normalized.</param>
        /// <param name="context">The context.</param>
        public override void tv(CQS query, zI context)
        {
            if (!(query is CoN))
            {
                return;
            }

            // A CoS is not merged itself. Both of its sides, K() and e(), are normalized
            // recursively, and the method returns before the CoI cast further down.
            if (query is CoS)
            {
                // Row constructors.
                this.tv(((CoS)query).K(), context);
                this.tv(((CoS)query).e(), context);
                return;
            }

            CoN statement = (CoN)query;
            // Passing a CBt built with this normalizer, cpf and context to kp means any nested
            // query that CBt reaches is normalized by tv first. Its exceptions are recorded in cpf
            // rather than thrown.
            statement.kp(new CBt(this, cpf, context));
            Col table = statement.Wn();
            // With no Wn(), or with ee() set, the method returns before QueryParts is built, so
            // nothing is handed back to the statement.
            if (table == null || table.ee() != null)
            {
                return;
            }

            // The outer clauses are captured once, and every CreateTempTableSource call below
            // merges into this same object. As a result, a joined subquery's order bys and group
            // bys are appended after those of the source subquery.
            QueryParts parts = QueryParts.From((CoI)statement);
            if (table.ey())
            {
                // Unlike in the join loop below, a failed check here is not caught. The exception
                // leaves tv, and the statement keeps its original clauses.
                CheckNormalizationSupported(statement, table.B());
                // CreateTempTableSource reads e(), g() and U() from the subquery's Wn(), so a
                // subquery without one is first given a placeholder Col.
                if (table.B().Wn() == null)
                {
                    table.B().kq(new Col("NO_TABLE_QUERY_TABLE"));
                }

                // The source query is a select. Create the temporary table to be selected from.
                Col tempTable = this.CreateTempTableSource(parts, table.B(), table.J());
                // When the subquery source has joins, tempTable takes over the first join's parts.
                // Every join condition in the chain is then passed through a CBx over the subquery
                // and its alias, so references to the subquery's projections are rewritten.
                if (table.eo())
                {
                    // Join conditions must reference the temporary table instead of the subquery.
                    CBx replacer = new CBx(new Col(table.B(), table.J()));
                    table = CBG.P(tempTable, table.o().e(), table.o().P(), table.o().g(), table.o().d(), table.o().r());
                    Col joinedTable = table;
                    // Each pass rebuilds the join with the rewritten condition and moves on to
                    // join.e(), until a table with eo() false ends the chain.
                    while (joinedTable.eo())
                    {
                        Ctz join = joinedTable.o();
                        CQz condition = (CQz)CBG.K((CQt)join.r(), (CQt)null, replacer);
                        table = CBG.P(table, join, new Ctz(join.P(), join.e(), condition, join.d(), join.g()));
                        joinedTable = join.e();
                    }
                }
                else
                {
                    table = tempTable;
                }
            }

            // This second walk follows the join chain of the possibly rebuilt table and merges
            // each joined table whose ey() is true into the same parts.
            Col current = table;
            while (current.eo())
            {
                Ctz join = current.o();
                current = join.e();

                if (!current.ey())
                {
                    continue;
                }

                // A joined subquery with WG() true or with any Wb() stays as it is and is not
                // merged.
                if (join.e().B().WG() || join.e().B().Wb() != null)
                {
                    continue;
                }

                // A joined subquery that fails the check is recorded in cpf and left in place, and
                // the remaining joins are still processed.
                try
                {
                    CheckNormalizationSupported(statement, join.e().B());
                }
                catch (Exception error)
                {
                    cpf.Add(error);
                    continue;
                }

                // Here current and join.e() are the same Col, so the merge uses that table's
                // subquery and alias.
                Col source = this.CreateTempTableSource(parts, current.B(), join.e().J());
                // This table had an SQL query associated with it. Keep its joins on the temporary table.
                if (current.eo())
                {
                    source = CBG.P(source, current.o().e(), current.o().P(), current.o().g(), current.o().d(), current.o().r());
                }
                // The join condition is rewritten against the joined subquery's projections before
                // the join is rebuilt around the new source.
                CQz condition = (CQz)CBG.K((CQt)join.r(), (CQt)null, new CBx(new Col(current.B(), current.J())));
                table = CBG.P(table, join, new Ctz(join.P(), source, condition, join.d(), join.g()));
            }

            // Parts are handed back only here, after every merge. Values merged from subqueries,
            // including a subquery's Top and Offset, therefore reach the statement together. Group
            // bys go through the CoI tv overload along with XM().
            statement.kq(table);
            statement.kE(parts.Projections);
            ((CoI)statement).e(parts.Having);
            statement.kt(parts.Filter);
            statement.kW(parts.OrderBys);
            ((CoI)statement).tv(parts.GroupBys, statement.XM());
            statement.B(parts.Top);
            statement.e(parts.Offset);
        }

        /// <summary>
        /// Merges the parts of the subquery into the outer query parts and returns the
        /// temporary table that is selected from in place of the subquery.
        /// </summary>
        /// <param name="parts">Parts of the outer query.</param>
        /// <param name="subquery">The subquery being replaced.</param>
        /// <param name="alias">The alias of the subquery.</param>
        private Col CreateTempTableSource(QueryParts parts, CoN subquery, string alias)
        {
            // When CzS.s is true for the subquery's projections, the outer Filter is combined into
            // Having by CBG.P and then cleared before the rewrites below.
            if (CzS.s(subquery.WD()))
            {
                parts.Having = (CQz)CBG.P((CQt)parts.Having, (CQt)parts.Filter);
                parts.Filter = null;
            }

            // count is read once. The loop only replaces entries with w, so the length does not
            // change. outerReplacer is a CBx over the subquery under its alias and is used for
            // every outer clause.
            int count = parts.Projections.B();
            CBx outerReplacer = new CBx(new Col(subquery, alias));

            // Projections.
            for (int index = 0; index < count; index++)
            {
                CQx projection = parts.Projections.Q(index);
                if (projection is CoW)
                {
                    continue;
                }

                // CoW entries are skipped. Only projections with no Xf(), or whose Xf().J()
                // matches alias by vE.pb, are rewritten. For example, with alias "t", a projection
                // whose Xf().J() is "t" is rewritten, while one whose Xf().J() is "u" is kept.
                if (projection.Xf() == null || vE.pb(projection.Xf().J(), alias))
                {
                    // This is the column being pulled out of the subselect temp table.
                    parts.Projections.w(index, (CQx)CBG.K((CQt)projection, (CQt)null, outerReplacer));
                }
            }

            // Columns of the subquery's own clauses.
            CBo innerReplacer = new CBo(new Col(subquery, alias));

            // Filters.
            parts.Filter = (CQz)CBG.K((CQt)parts.Filter, (CQt)null, outerReplacer);
            // The outer filter is rewritten first with outerReplacer. The subquery's Wb() is then
            // rewritten with innerReplacer, and the two are passed to CBG.P, outer filter first.
            parts.Filter = (CQz)CBG.P((CQt)parts.Filter, CBG.K((CQt)subquery.Wb(), (CQt)null, innerReplacer));

            // HAVINGs.
            parts.Having = (CQz)CBG.K((CQt)parts.Having, (CQt)null, outerReplacer);
            // The subquery's HAVING is appended after the same inner rewrite applied to its
            // filter.
            parts.Having = (CQz)CBG.P((CQt)parts.Having, CBG.K((CQt)((CoI)subquery).g(), (CQt)null, innerReplacer));

            // ORDER BYs.
            for (int index = 0; index < parts.OrderBys.B(); index++)
            {
                Cxt orderBy = parts.OrderBys.Q(index);
                CQt expression = orderBy.r();
                // Only Ctt order-by expressions are rewritten. If outerReplacer returns the same
                // object, the entry is left untouched.
                if (!(expression is Ctt))
                {
                    continue;
                }

                CQx replaced = (CQx)CBG.K(expression, (CQt)null, outerReplacer);
                if (ReferenceEquals(replaced, expression))
                {
                    continue;
                }

                // A replaced expression with XR() true is rebuilt through CzD with its N() and
                // false. The new Cxt then keeps s(), B() and Y() from the original entry.
                if (replaced.XR())
                {
                    replaced = (CQx)new CzD().o(replaced).N(replaced.N(), false).e();
                }
                parts.OrderBys.w(index, new Cxt(replaced, orderBy.s(), orderBy.B(), orderBy.Y()));
            }

            // The ORDER BYs of the subquery follow, projected from the temporary table.
            for (int index = 0; index < subquery.Xl().B(); index++)
            {
                // The subquery's order bys are appended after the outer ones, each rewritten with
                // innerReplacer. An unchanged expression keeps its original Cxt object.
                Cxt orderBy = subquery.Xl().Q(index);
                CQt expression = CBG.K(orderBy.r(), (CQt)null, innerReplacer);
                if (!ReferenceEquals(expression, orderBy.r()))
                {
                    orderBy = new Cxt(expression, orderBy.s(), orderBy.B(), orderBy.Y());
                }
                parts.OrderBys.Add(orderBy);
            }

            // Group bys.
            for (int index = 0; index < parts.GroupBys.B(); index++)
            {
                CQt groupBy = parts.GroupBys.Q(index);
                CQt replaced = CBG.K(groupBy, (CQt)null, outerReplacer);
                // This is handled like order bys: an unchanged group by is kept, and a CQx result
                // with XR() true is rebuilt through CzD. Unlike with order bys, every expression
                // type is passed to the replacer.
                if (ReferenceEquals(replaced, groupBy))
                {
                    continue;
                }

                if (replaced is CQx && ((CQx)replaced).XR())
                {
                    parts.GroupBys.w(index, new CzD().o(replaced).N(((CQx)replaced).N(), false).e());
                }
                else
                {
                    parts.GroupBys.w(index, replaced);
                }
            }

            // The subquery's group bys are appended after the outer ones, each rewritten with
            // innerReplacer. The finally block disposes the enumerator even if a rewrite throws.
            CQE<CQt> groupBys = subquery.XX().K();
            try
            {
                while (groupBys.MoveNext())
                {
                    parts.GroupBys.Add(CBG.K(groupBys.Current, (CQt)null, innerReplacer));
                }
            }
            finally
            {
                if (groupBys != null)
                {
                    ((IDisposable)groupBys).Dispose();
                }
            }

            // TopSpec
            if (subquery.s() != null)
            {
                // A non-null Top or Offset from the subquery overwrites the value in parts. The
                // bothLimited test in CheckNormalizationSupported keeps this from replacing a
                // value set on the statement itself.
                parts.Top = subquery.s();
            }

            // offset
            if (subquery.r() != null)
            {
                parts.Offset = subquery.r();
            }

            // TableName
            if (subquery.XW().B() > 0)
            {
                // When the subquery has XW() entries, its Wn() is returned as is. CBo.tl makes the
                // same XW() test and then leaves expressions unchanged, while CBx.tl takes the
                // projection's Xf() as the source.
                return subquery.Wn();
            }

            Col source = subquery.Wn();
            // Otherwise a new Col is built from the subquery table's e(), g(), U(), N(), B(), i(),
            // ek() and ee(). It uses alias in the place of J() and has a null join.
            return new Col(source.e(), source.g(), source.U(), alias, (Ctz)null, source.N(), source.B(), source.i(), source.ek(), source.ee());
        }

        /// <summary>
        /// Checks whether the projections, limits and filters of the subquery can be
        /// merged into the outer query.
        /// </summary>
        /// <param name="outer">Old compound query.</param>
        /// <param name="inner">The subquery.</param>
        /// <param name="outerIsPlain">True if the outer query neither aggregates nor groups.</param>
        private static bool IsCombinationSupported(CoN outer, CoN inner, bool outerIsPlain)
        {
            CoI innerQuery = (CoI)inner;
            bool hasSubqueryProjection = false;
            // The scan stops at the first CoY projection, and finally still disposes the
            // enumerator after the break.
            CQE<CQx> projections = innerQuery.WD().K();
            try
            {
                while (projections.MoveNext())
                {
                    if (projections.Current is CoY)
                    {
                        hasSubqueryProjection = true;
                        break;
                    }
                }
            }
            finally
            {
                if (projections != null)
                {
                    ((IDisposable)projections).Dispose();
                }
            }

            // groupsOverAlias holds when the subquery's projections refer to one of their own XR()
            // names while the outer query has group bys.
            bool groupsOverAlias = ReferencesAliasedProjection(innerQuery.WD()) && outer.XX().B() > 0;
            bool hasLimit = innerQuery.s() != null || innerQuery.r() != null;

            // A subquery with s() or r() set conflicts when the outer statement has WG() true or
            // is not plain. For example, an outer group by over a subquery with s() set makes this
            // method return false.
            bool limitConflicts = hasLimit && (outer.WG() || !outerIsPlain);
            // && binds tighter than || here. Filters pass when the outer XW() is empty, or when
            // the subquery has neither Wb() nor g().
            bool filtersAllowed = outer.XW().B() == 0 || innerQuery.Wb() == null && innerQuery.g() == null;

            return filtersAllowed && !limitConflicts && !hasSubqueryProjection && !groupsOverAlias;
        }

        /// <summary>
        /// Returns true as soon as one projection is a CtE whose d() is non-null, and returns false
        /// for an empty list.
        /// </summary>
        private static bool HasFunctionWithClause(CQa<CQx> projections)
        {
            CQE<CQx> items = projections.K();
            try
            {
                while (items.MoveNext())
                {
                    CQx item = items.Current;
                    if (item is CtE && ((CtE)item).d() != null)
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }

            return false;
        }

        /// <summary>
        /// Every flag is computed up front and combined at the end. The thrown error therefore
        /// names the outer statement without saying which test failed.
        /// </summary>
        private static void CheckNormalizationSupported(CoN outer, CoN inner)
        {
            bool innerIsSelect = inner is CoI;
            bool outerFilterSupported = outer.Wb() == null || outer.Wb() is CtC;
            bool innerHasNoExtras = 0 == inner.XW().B();
            bool outerHasNoJoin = !outer.Wn().eo();
            bool joinSupported = innerHasNoExtras || outerHasNoJoin;
            bool outerIsPlain = !CzS.s(outer.WD()) && 0 == outer.XX().B();
            bool innerIsPlain = !CzS.s(inner.WD()) && 0 == inner.XX().B();
            bool noFunctionClauses = !HasFunctionWithClause(inner.WD());
            // When inner.P() is true, WG() must be false and exactly one projection is allowed.
            // When P() is false, this test passes.
            bool projectionSupported = !inner.P() || inner.P() && !inner.WG() && inner.WD().B() == 1;
            bool aggregationSupported = false;
            bool singleSource = true;
            // bothLimited rejects pairs where the outer and the inner each set r() or s(). This
            // keeps the Top and Offset overwrite in CreateTempTableSource from discarding a value
            // taken from the statement.
            bool bothLimited = (outer.r() != null || outer.s() != null) && (inner.r() != null || inner.s() != null);
            bool innerMarked = inner.d();
            // A subquery without Wn() is accepted only under a plain outer query that has no join
            // and a supported filter. tv then gives it the placeholder table.
            bool sourceSupported = inner.Wn() != null || (outerHasNoJoin && outerIsPlain && outerFilterSupported);

            if (inner is CoI)
            {
                // A CoI subquery may have at most one o() entry.
                singleSource = ((CoI)inner).o().B() <= 1;
            }

            // If both sides are plain, aggregation is supported. With only the outer plain, it
            // also needs no outer join and a null or CtC filter. With only the inner plain, it
            // holds. When neither is plain, it stays false and the check throws; for example, an
            // outer group by over a grouped subquery fails.
            if (outerIsPlain && innerIsPlain)
            {
                aggregationSupported = true;
            }
            else if (outerIsPlain)
            {
                if (outerHasNoJoin && outerFilterSupported)
                {
                    aggregationSupported = true;
                }
            }
            else if (innerIsPlain)
            {
                aggregationSupported = true;
            }

            // Order bys may come from the outer statement or from the subquery, but not from both.
            // A null list counts as empty.
            bool orderingSupported = outer.Xl() == null || outer.Xl().B() == 0 || inner.Xl() == null || inner.Xl().B() == 0;

            bool supported = !(inner is CoS) && IsCombinationSupported(outer, inner, outerIsPlain) && innerIsSelect && joinSupported
                && aggregationSupported && !bothLimited && singleSource && !innerMarked && projectionSupported
                && sourceSupported && noFunctionClauses && orderingSupported;

            if (!supported)
            {
                string name = "Normalization No Support Exception";

                string message = "Normalization is not supported for the SQL statement '{0}'.";
                object[] arguments = new object[1];

                arguments[0] = outer.ToString();

                throw CWK.P(name, message, arguments);
            }
        }

        /// <summary>
        /// The method makes two passes over the same list. The first collects N() of every
        /// projection with XR() true. The second asks ReferencesAlias about each projection. For
        /// example, if one projection has XR() true and N() "b", and another is a CtE whose
        /// argument is a Ctt with XR() false and N() "b", the result is true.
        /// </summary>
        private static bool ReferencesAliasedProjection(CQa<CQx> projections)
        {
            Car<string> aliases = new Car<string>();
            CQE<CQx> items = projections.K();

            try
            {
                while (items.MoveNext())
                {
                    CQx item = items.Current;
                    if (item.XR())
                    {
                        aliases.Add(item.N());
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }

            items = projections.K();
            try
            {
                while (items.MoveNext())
                {
                    if (ReferencesAlias(aliases, items.Current))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }

            return false;
        }

        /// <summary>
        /// Walks CtE arguments and both sides of CtN and Ctu, and stops at Ctt leaves. Any other
        /// expression type returns false.
        /// </summary>
        private static bool ReferencesAlias(Car<string> aliases, CQt expression)
        {
            if (expression is CtE)
            {
                CQE<CQt> arguments = ((CtE)expression).U().K();

                try
                {
                    while (arguments.MoveNext())
                    {
                        if (ReferencesAlias(aliases, arguments.Current))
                        {
                            return true;
                        }
                    }
                }
                finally
                {
                    if (arguments != null)
                    {
                        ((IDisposable)arguments).Dispose();
                    }
                }
            }
            else if (expression is CtN)
            {
                if (ReferencesAlias(aliases, ((CtN)expression).L()))
                {
                    return true;
                }

                if (ReferencesAlias(aliases, ((CtN)expression).r()))
                {
                    return true;
                }
            }
            else if (expression is Ctu)
            {
                if (ReferencesAlias(aliases, ((Ctu)expression).P()))
                {
                    return true;
                }

                if (ReferencesAlias(aliases, ((Ctu)expression).K()))
                {
                    return true;
                }
            }
            else if (expression is Ctt)
            {
                Ctt column = (Ctt)expression;
                // A Ctt with XR() true never counts, so a projection that is itself such a Ctt
                // does not match its own name.
                if (column.XR())
                {
                    return false;
                }

                IIx<string> names = aliases.x();
                try
                {
                    while (names.MoveNext())
                    {
                        // Names are compared through vE.pb, and the first match ends the search.
                        if (vE.pb(names.Current, column.N()))
                        {
                            return true;
                        }
                    }
                }
                finally
                {
                    if (names != null)
                    {
                        ((IDisposable)names).Dispose();
                    }
                }
            }

            return false;
        }
    }
}
