/*
 * Qualifies the column references throughout a parsed query with the table they belong to. `ly`
 * visits nested parts first, collects the query's tables, and builds one `ColumnResolver` that
 * `Qualify` applies in turn to the select list, each join in the chain, the `Pk()` condition,
 * `i()`, grouping items and ordering items. The resolver holds a clause setting that `M` changes
 * before the later steps, and `lo` re-enters `Qualify` for `EIm` subqueries. Exceptions from
 * nested join tables are added to the shared list `q` rather than thrown.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
    internal sealed class EyP : ElE
    {
        /// <summary>
        /// Filter used by `EqT.i` to pick the tables a column may be resolved against.
        /// </summary>
        private static readonly clI TableFilter = new Emf(true);

        public EyP(ElE a, IList<Exception> d)
            : base(a, d)
        {
        }

        public override void ly(EnZ a, cyb d)
        {
            if (!(a is ERR))
            {
                return;
            }

            if (a is ERV)
            {
                ly(((ERV)a).L(), d);
                ly(((ERV)a).w(), d);
                return;
            }

            var query = (ERm)a;
            var scope = new Emb(this, q, d);
            query.vn(scope);
            // A query without a table chain has nothing to resolve against, so it is left
            // unchanged.
            if (query.XG() == null)
            {
                return;
            }

            var tables = EqT.i((EnZ)query, TableFilter);
            var resolver = new ColumnResolver(tables, query.Xz(), this, d);
            Qualify(query, resolver, d);
        }

        /// <summary>
        /// Replaces the select list, join chain, conditions, grouping and ordering in place. Only
        /// items whose qualified form differs by reference are swapped.
        /// </summary>
        private void Qualify(ERm query, ColumnResolver resolver, cyb connection)
        {
            var columns = query.Xz();
            var qualifiedColumns = new EIT<EIJ>();
            for (var index = 0; index < columns.M(); index++)
            {
                var column = columns.w(index);
                // For an `ERy`, the column object itself is kept while the query inside it is
                // qualified, using the same resolver and its outer tables.
                if (column is ERy)
                {
                    var subquery = ((ERG)column.Pm()).i();
                    Qualify((ERm)subquery, resolver, connection);
                    qualifiedColumns.Add(column);
                }
                else
                {
                    var qualified = (EIJ)Ely.t(column, (EnZ)null, resolver);
                    qualifiedColumns.Add(qualified);
                }
            }

            query.vy(qualifiedColumns);
            var tableChain = query.XG();
            var join = tableChain.L();
            // Walks the join chain through each joined table's `L()`, replacing joins in
            // `tableChain` as it goes.
            while (join != null)
            {
                var joinCondition = join.s();
                var joined = join.R();
                // A joined table with `Z()` set carries its own table chain in `j()`. That chain
                // is wrapped in an empty query and run through `ly`, so it is qualified with its
                // own tables.
                if (joined.Z())
                {
                    var derived = new ERm((cIP)null);
                    derived.vy(new EIT<EIJ>());
                    derived.vC(joined.j());
                    try
                    {
                        // A failure here is recorded in `q` so that the remaining joins are still
                        // processed.
                        ly(derived, connection);
                    }
                    catch (Exception ex)
                    {
                        q.Add(ex);
                    }

                    if ((object)joined.j() != (object)derived.XG())
                    {
                        joined = new ERZ((string)null, (string)null, joined.x(), joined.i(), joined.L(), derived.XG(), (ERR)null, (Eqc)null, (EoE)null, (ERn)null);
                    }
                }

                // When the joined table was rebuilt, a replacement join is spliced into the chain.
                // `join` then points at that replacement so the condition step edits the current
                // node.
                if ((object)joined != (object)join.R())
                {
                    var replacement = new Eoo(join.g(), joined, join.s(), join.x(), join.U());
                    tableChain = Ely.i(tableChain, join, replacement);
                    join = replacement;
                }

                // `joinCondition` was read before any replacement, and the qualified condition is
                // attached to the current join's `R()`.
                var qualifiedCondition = (EIq)Ely.t(joinCondition, (EnZ)null, resolver);
                if ((object)joinCondition != (object)qualifiedCondition)
                {
                    tableChain = Ely.i(tableChain, join, new Eoo(join.g(), join.R(), qualifiedCondition, join.x(), join.U()));
                }

                join = joined.L();
            }

            query.vC(tableChain);
            // The `Pk()` condition is qualified with whatever clause the resolver currently holds.
            // On the first pass that is the default `EnK` value, because `M` has not yet been
            // called.
            if (query.Pk() != null)
            {
                query.vq((EIq)Ely.t(query.Pk(), (EnZ)null, resolver));
            }

            // From here `M` sets the resolver's clause to `EnK.Z`, then `EnK.K`, then `EnK.U`. The
            // setting persists for every later use, including `Qualify` calls made from `lo`.
            if (query.i() != null)
            {
                query.f((EIq)Ely.t(query.i(), (EnZ)null, resolver.M(EnK.Z)));
            }

            var groupBy = query.Ph();
            for (var index = 0; index < groupBy.M(); index++)
            {
                var item = groupBy.w(index);
                var qualified = Ely.t(item, (EnZ)null, resolver.M(EnK.K));
                if ((object)qualified != (object)item)
                {
                    groupBy.K(index, qualified);
                }
            }

            // Writes the edited grouping list back together with the query's existing `Pb()`
            // value.
            query.c(groupBy, query.Pb());
            var orderBy = query.Pv();
            for (var index = 0; index < orderBy.M(); index++)
            {
                var item = orderBy.w(index);
                // Only the expression inside each ordering item is qualified. A changed expression
                // is rewrapped with the item's other three values.
                var qualified = Ely.t(item.M(), (EnZ)null, resolver.M(EnK.U));
                if ((object)qualified != (object)item.M())
                {
                    orderBy.K(index, new ERw(qualified, item.U(), item.c(), item.Y()));
                }
            }

            query.vF(orderBy);
        }

        /// <summary>
        /// Resolver handed to `Ely.t`: `lq` picks which nodes to replace, and `lo` builds each
        /// replacement.
        /// </summary>
        internal sealed class ColumnResolver : ElS
        {
            private readonly EIT<ERZ> tables;
            private readonly EIT<EIJ> columns;
            private EyP owner;
            private cyb connection;
            /// <summary>
            /// Mutable clause setting changed by `M`. It decides whether select-list names are
            /// checked before qualifying.
            /// </summary>
            private EnK clause;

            public ColumnResolver(EIT<ERZ> a, EIT<EIJ> d, EyP e, cyb f)
            {
                tables = a;
                columns = d;
                owner = e;
                connection = f;
            }

            /// <summary>
            /// Changes the clause on this same instance and returns it, so a single resolver serves
            /// every step of `Qualify`.
            /// </summary>
            public ColumnResolver M(EnK a)
            {
                clause = a;
                return this;
            }

            /// <summary>
            /// Accepts every `EIm`, so `lo` can qualify its inner query. Other accepted nodes are
            /// `Eow` references with a table part whose `V()` and `e()` are both null.
            /// </summary>
            public bool lq(EID a, EID d)
            {
                if (a is EIm)
                {
                    return true;
                }

                if (!(a is Eow && ((Eow)a).PC() != null))
                {
                    return false;
                }

                var table = ((Eow)a).PC();
                if (!(table.V() == null && table.e() == null))
                {
                    return false;
                }

                // For `EnK.U`, `EnK.K` and `EnK.Z`, a reference whose `K()` equals the `V()` of a
                // select-list item with `PT()` set is declined. It is left as written rather than
                // bound to a table.
                if (clause == EnK.U || clause == EnK.K || clause == EnK.Z)
                {
                    var isAlias = false;
                    var column = (Eow)a;
                    var enumerator = columns.Q();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var item = enumerator.Current;
                            if (item.PT() && cwn.@is(item.V(), column.K()))
                            {
                                isAlias = true;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }

                    if (isAlias)
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// An `EIm` is qualified in place and returned as the same object, so `Ely.t` sees no
            /// change for it.
            /// </summary>
            public EID lo(EID a, EID d)
            {
                if (a is EIm)
                {
                    owner.Qualify((ERm)((EIm)a).g(), this, connection);
                    return a;
                }

                var column = (Eow)a;
                ERZ match = null;
                var enumerator = tables.Q();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        var table = enumerator.Current;
                        // Uses the first table whose `i()` matches the reference's table part
                        // according to `cwn.@is`.
                        if (cwn.@is(column.PC().i(), table.i()))
                        {
                            match = table;
                            break;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                // With no matching table, the same object is returned and the caller keeps the
                // original reference.
                if (match == null)
                {
                    return column;
                }

                // When `PT()` is set, the reference's `V()` is carried over to the rebuilt
                // reference.
                if (column.PT())
                {
                    return new EVZ().Q(column).O(match).t(column.V()).f();
                }

                return new EVZ().Q(column).O(match).f();
            }
        }
    }
}
