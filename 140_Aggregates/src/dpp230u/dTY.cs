/*
 * Splits a single-table select into an outer dXI over a derived table that holds an inner dXI,
 * passing aggregateMap so outer aggregates are chosen from inner ones. ue runs Split once with
 * mapping. It runs Split again without mapping when the original statement has an X() condition or
 * PG entries, then keeps only outer columns with a fixed name prefix. Split rewrites columns with
 * dTW.Y, PG entries with dTl.x and the condition with dTK.i, all against the same derived table
 * and column lists. Hint kind 4 decides whether this path runs or the dTa base step handles the
 * query.
 */
using System;
namespace dpp230u {
    internal class dTY : dTa {
        /// <summary>
        /// Maps an inner aggregate name to the one passed for the outer query: COUNT becomes SUM,
        /// and SUM, MIN and MAX keep their names. Names such as AVG have no entry.
        /// </summary>
        private static dna<string, string> aggregateMap;
        static dTY() {
            aggregateMap = new dna<string, string>();
            aggregateMap.H("COUNT", "SUM");
            aggregateMap.H("SUM", "SUM");
            aggregateMap.H("MIN", "MIN");
            aggregateMap.H("MAX", "MAX");
        }
        public dTY(dTB b) : base(b) {
        }
        /// <summary>
        /// Always reports false for this step.
        /// </summary>
        public override bool MN() {
            bool result = false;
            return result;
        }
        /// <summary>
        /// Returns null when dTW.Y fails to map the columns. useFirstMode selects dXI mode 0
        /// instead of 2 for the inner query. mapAggregates decides whether aggregateMap is passed
        /// and whether the Po entries are rebuilt on the outer query.
        /// </summary>
        private static dXI Split(dTB query, GXd statement, bool mapAggregates, bool useFirstMode) {
            // The condition is read before the inner and outer copies are cleared of it.
            GOJ condition = statement.X();
            dXI outer = new dXI(statement, false, (dXI.fI)2);
            dXI inner = new dXI(statement, false, useFirstMode ? ((dXI.fI)0) : ((dXI.fI)2));
            ((GTz)inner).g(null);
            inner.c(null);
            inner.X((GOJ)null);
            outer.yv(null);
            outer.X((GOJ)null);
            // The derived table uses the statement's H() as alias and its source's R() as name.
            string alias = ((GOU)statement).H();
            string name = statement.oM().R();
            GXr derived = new GXr((GTz)inner, alias, name);
            outer.Db(derived);
            // The inner query's original columns are captured before yh installs the empty
            // innerSelect, which dTW.Y then fills along with outerColumns.
            GOn<GOT> innerColumns = inner.oS();
            GOn<GOT> outerColumns = new GOn<GOT>();
            outer.yh(outerColumns);
            GOn<GOT> innerSelect = new GOn<GOT>();
            inner.yh(innerSelect);
            dXI result;
            if (!dTW.Y(query, innerColumns, derived, outerColumns, innerSelect, mapAggregates ? aggregateMap : null, outer.V())) {
                result = null;
            } else {
                // dTl.x empties inner.PG() after building the rewritten list, so the inner query
                // no longer holds those entries.
                GOn<GTF> ordering = dTl.x(query, inner.PG(), derived, outerColumns, innerSelect, mapAggregates ? aggregateMap : null, outer.V());
                outer.DK(ordering);
                if (mapAggregates) {
                    // Each GOT group entry is matched against innerSelect by comparing W() with
                    // its i(). An unmatched entry is cloned into innerSelect, unless some entry
                    // has i() "*", and the outer query groups on a GFF of its W(). Matched entries
                    // and non-GOT entries are kept as they are.
                    GOn<GOF> grouping = inner.Po();
                    GOn<GOF> newGrouping = new GOn<GOF>();
                    GOE<GOF> groupEnumerator = grouping.T();
                    try {
                        while (groupEnumerator.MoveNext()) {
                            GOF current = groupEnumerator.Current;
                            if (current is GOT) {
                                bool found = false;
                                bool hasStar = false;
                                GOT column = (GOT)current;
                                GOE<GOT> columnEnumerator = innerSelect.T();
                                try {
                                    while (columnEnumerator.MoveNext()) {
                                        GOT selected = columnEnumerator.Current;
                                        if (!found && dhW.ut(selected.W(), column.i())) {
                                            found = true;
                                        }
                                        if (!hasStar && dhW.ut(selected.i(), "*")) {
                                            hasStar = true;
                                        }
                                    }
                                } finally {
                                    ((IDisposable)columnEnumerator).Dispose();
                                }
                                if (!found) {
                                    if (!hasStar) {
                                        innerSelect.Add((GOT)column.oN());
                                    }
                                    newGrouping.Add(new GFF(column.W()));
                                } else {
                                    newGrouping.Add(column);
                                }
                            } else {
                                newGrouping.Add(current);
                            }
                        }
                    } finally {
                        ((IDisposable)groupEnumerator).Dispose();
                    }
                    outer.i(newGrouping, inner.PP());
                } else {
                    // Without mapping, the outer query gets no i() entries and the flag false.
                    outer.i(new GOn<GOF>(), false);
                }
                if (condition == null) {
                    result = outer;
                } else {
                    // The condition is rewritten against the derived table. With mapping it goes
                    // to X(); otherwise it goes to yv.
                    GOJ rewritten = dTK.i(query, condition, derived, outerColumns, innerSelect, mapAggregates ? aggregateMap : null, outer.V());
                    if (mapAggregates) {
                        outer.X(rewritten);
                    } else {
                        outer.yv(rewritten);
                    }
                    result = outer;
                }
            }
            return result;
        }
        protected override GTz ue(dTB query, dEF context) {
            GOU statement = query.V();
            GTz result;
            // Returns null for non-GXd statements and for a dXI, the type Split produces, so a
            // split result is not split again.
            if (!(statement is GXd)) {
                result = null;
            } else if (statement is dXI) {
                result = null;
            } else {
                // Any kind-4 hint other than GBT.bqj hands the query to the base step. With no
                // kind-4 hints at all, the base step also runs.
                Gnn<object> hints = query.p((GzX)4);
                if (hints != null && hints.oP() != 0) {
                    BdT<object> hintEnumerator = hints.q();
                    try {
                        while (hintEnumerator.MoveNext()) {
                            if (hintEnumerator.Current != GBT.bqj) {
                                GTz fallback = base.ue(query, context);
                                return fallback;
                            }
                        }
                    } finally {
                        ((IDisposable)hintEnumerator).Dispose();
                    }
                    GOn<GXr> tableList = ((GXd)statement).J();
                    GXr first = (tableList == null || tableList.B() <= 0) ? null : tableList.c(0);
                    // Only a single source whose Gq() is false is split; otherwise the method
                    // returns null.
                    if (first != null && tableList.B() <= 1 && !first.Gq()) {
                        dXI split = Split(query, (GXd)statement, true, true);
                        if (split == null) {
                            result = null;
                        } else {
                            // A second, unmapped split runs on the first result when the original
                            // statement has X() or PG entries, which adds another level. If either
                            // split fails, the method returns null.
                            if (((GXd)statement).X() != null || ((GXd)statement).PG().B() > 0) {
                                split = Split(query, split, false, false);
                                if (split == null) {
                                    result = null;
                                    return result;
                                }
                            }
                            // Only outer columns whose W() starts with the fixed prefix are kept,
                            // and columns with a null W() are dropped. V() is then cleared and
                            // refilled from the kept list.
                            GOn<GOT> kept = new GOn<GOT>();
                            GOE<GOT> columnEnumerator = split.V().T();
                            try {
                                while (columnEnumerator.MoveNext()) {
                                    GOT current = columnEnumerator.Current;
                                    if (current.W() != null && current.W().StartsWith("HPC0123456789")) {
                                        kept.Add(current);
                                    }
                                }
                            } finally {
                                ((IDisposable)columnEnumerator).Dispose();
                            }
                            split.V().Clear();
                            split.V().V(kept);
                            result = split;
                        }
                    } else {
                        result = null;
                    }
                } else {
                    result = base.ue(query, context);
                }
            }
            return result;
        }
    }
}
