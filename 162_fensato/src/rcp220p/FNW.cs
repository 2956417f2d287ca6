/*
 * Decides which parts of a parsed query can run on the server. Whenever a part cannot, it calls
 * Q(Wbc.ClientSide) and P(a) to hand that node to client-side processing and returns false. nX
 * records the target table that nE and nK later read, so it has to run before them. nE checks each
 * comparison against the table's column metadata and tracks two sets: key columns not yet
 * constrained and columns that need client filtering. c reports whether either set still holds
 * entries. Exceptions caught during lookups are kept in errors rather than thrown.
 */
using rcp220p;

namespace rcp220p {
    internal class FNW : WOS {
        private WKX table;
        private Wjh<WaS> keyColumns;
        /// <summary>
        /// This overload accepts no expression on the server side; every expression passed to it is
        /// handed to the client and false is returned.
        /// </summary>
        protected internal override bool nn(Wmj a) {
            this.Q(Wbc.ClientSide);
            this.P(a);
            return false;
        }
        /// <summary>
        /// Support requires an existing query criteria, a name from a.i(), and a table column with
        /// that name that carries the FRe.O property; in every other case the node goes
        /// client-side.
        /// </summary>
        protected internal override bool nK(WKP a) {
            bool supported = false;
            Wmc criteria = null;
            if (bid != null && bid.v() != null) {
                WgX query = bid.v().c();
                if (query != null) {
                    criteria = query.qU();
                }
            }
            string name = a.i();
            if (criteria != null && name != null) {
                WaS[] columns = new WaS[0];
                try {
                    // If the metadata lookup fails, the column list stays empty, so no column
                    // matches and the node is handled client-side.
                    columns = bic.lj(null, null, this.table.z());
                } catch (System.Exception) {
                }
                foreach (WaS column in columns) {
                    // The search stops at the first matching name whether or not that column
                    // carries FRe.O.
                    if (Pg.OT(column.x(), name)) {
                        if (column.pO(FRe.O) != null) {
                            supported = true;
                        }
                        break;
                    }
                }
            }
            if (!supported) {
                this.Q(Wbc.ClientSide);
                this.P(a);
            }
            return supported;
        }
        /// <summary>
        /// For comparisons, the checks run in order: a function on the left whose name is not in
        /// supportedFunctions, a WKb on either side, or LIKE each send the comparison to the
        /// client. After that the column's metadata decides the outcome.
        /// </summary>
        protected internal override bool nE(Wmj a) {
            gO settings = nn();
            if (a is WmL) {
                WmL comparison = (WmL)a;
                string name = comparison.IB();
                bool notSupportedFunction = true;
                foreach (string function in supportedFunctions) {
                    if (Pg.Om(function, name)) {
                        notSupportedFunction = false;
                        break;
                    }
                }
                // The function check compares names through Pg.Om; for example, a left-hand
                // TOKEN(...) passes this step, while any other function name is sent client-side.
                if (comparison.IS() is Wey && notSupportedFunction) {
                    this.Q(Wbc.ClientSide);
                    this.P(a);
                    return false;
                }
                if (comparison.IV() is WKb || comparison.IS() is WKb) {
                    this.Q(Wbc.ClientSide);
                    this.P(a);
                    return false;
                }
                if (comparison.Ia() == WNz.Like) {
                    this.Q(Wbc.ClientSide);
                    this.P(a);
                    return false;
                }
                WmN column = (WmN)comparison.IS();
                WKX columnTable = column.IX() != null ? column.IX() : this.table;
                US lookup = new US();
                // When no table is known, the comparison is accepted without any metadata checks.
                if (columnTable == null) {
                    return true;
                }
                WaS[] columns = new WaS[0];
                try {
                    // A table with c() is looked up by c() and W() through ST.L, and otherwise by
                    // z() through ST.f. A failure is recorded in errors and lookup is not filled.
                    if (columnTable.c() != null) {
                        columns = ST.L(settings, (string)null, columnTable.c(), columnTable.W());
                    } else {
                        columns = ST.f(settings, columnTable.z());
                    }
                    lookup.r(columns);
                } catch (System.Exception ex) {
                    errors.Add(ex);
                }
                // keyColumns is built once, from the first comparison that reaches this point: it
                // holds the columns where st() is true and FRe.O is absent.
                if (keyColumns == null) {
                    keyColumns = new Wjh<WaS>();
                    foreach (WaS key in columns) {
                        if (key.st() && key.pO(FRe.O) == null) {
                            keyColumns.Add(key);
                        }
                    }
                }
                WaS match = null;
                try {
                    match = lookup.i(name);
                } catch (yN ex) {
                    errors.Add(ex);
                }
                // Columns that are missing from the metadata are accepted as they are.
                if (null == match) {
                    return true;
                }
                // NOT EQUAL on a known column always goes client-side, whatever kind of column it
                // is.
                if (comparison.Ia() == WNz.NotEqual) {
                    this.Q(Wbc.ClientSide);
                    this.P(a);
                    return false;
                }
                // A column that carries FRe.W is accepted here but is also listed for client
                // filtering.
                if (match.pO(FRe.W) != null) {
                    clientFilteredColumns.Add(column);
                    return true;
                }
                if (match.st()) {
                    // Any comparison on a key column removes it from keyColumns before the
                    // operator is checked. Only Equal and In then stay on the server; for example,
                    // a key compared with > is removed yet still handed to the client.
                    if (match.pO(FRe.O) == null) {
                        keyColumns.Remove(match);
                    }
                    if (WNz.Equal != comparison.Ia() && WNz.In != comparison.Ia()) {
                        this.Q(Wbc.ClientSide);
                        this.P(a);
                        return false;
                    }
                } else {
                    // A non-key column is always listed for client filtering. It stays on the
                    // server only if the FhQ.o setting parses as true; a missing setting or a read
                    // error leaves it false.
                    bool allowFiltering = false;
                    try {
                        if (nn() != null) {
                            allowFiltering = Pg.OY(nn().MS(FhQ.o), false);
                        }
                    } catch (System.Exception) {
                    }
                    clientFilteredColumns.Add(column);
                    if (!allowFiltering) {
                        this.Q(Wbc.ClientSide);
                        this.P(a);
                        return false;
                    }
                }
                return true;
            }
            // Logical nodes other than AND go client-side. AND and all other node types fall
            // through to the base check.
            if (a is WmS) {
                WmS logical = (WmS)a;
                if (WeL.And != logical.m()) {
                    this.Q(Wbc.ClientSide);
                    this.P(a);
                    return false;
                }
            }
            return base.nE(a);
        }
        /// <summary>
        /// The table is stored first so that nE and nK can use it. When the FhQ.j setting equals
        /// "Relational", the object must resolve through Fjc.y to FjS.Table; the catalog falls back
        /// to the connection's "database" setting when a.c() is null.
        /// </summary>
        protected internal override bool nX(WKX a) {
            this.table = a;
            if (bic != null && Pg.Om("Relational", bic.MS(FhQ.j))) {
                Fjc tableInfo = Fjc.y(bic, a.c() != null ? a.c() : bic.MS("database"), a.W());
                if (FjS.Table != tableInfo.W()) {
                    return false;
                }
            }
            return base.nX(a);
        }
        /// <summary>
        /// Non-function columns go to the base check. A function that WcV.J flags stays on the
        /// server only if the FhQ.L setting, which defaults to true, allows it and
        /// IsAggregateFunction accepts its name. A yN thrown while reading the setting keeps the
        /// default.
        /// </summary>
        protected internal override bool nM(WmN a) {
            if (!(a is Wey)) {
                return base.nM(a);
            }
            Wey function = (Wey)a;
            bool supportAggregates = true;
            try {
                if (bic != null) {
                    supportAggregates = Pg.OY(bic.MS(FhQ.L), true);
                }
            } catch (yN) {
            }
            if (WcV.J(function.v())) {
                if (!(supportAggregates && IsAggregateFunction(function.v()))) {
                    this.Q(Wbc.ClientSide);
                    this.P(a);
                    return false;
                }
            }
            // A function with exactly one argument that is itself a function named DISTINCT, as
            // Pg.Om compares it, goes client-side.
            if (1 == function.IS().m()) {
                Wmj argument = function.IS().W(0);
                if (argument is Wey) {
                    Wey inner = (Wey)argument;
                    if (Pg.Om("DISTINCT", inner.v())) {
                        this.Q(Wbc.ClientSide);
                        this.P(a);
                        return false;
                    }
                }
            }
            return true;
        }
        protected internal override WOL nY(WKK a) {
            WOL b = base.nY(a);
            return b;
        }
        /// <summary>
        /// Returns true when any column awaits client filtering or any key column from keyColumns
        /// was never constrained; for example, a table with two keys where only one was compared
        /// gives true.
        /// </summary>
        protected internal bool c() {
            bool a = clientFilteredColumns.qB() > 0 || keyColumns != null && keyColumns.qB() > 0;
            return a;
        }
        /// <summary>
        /// Compares the name through TQP.N against five fixed aggregate names; a null name returns
        /// false.
        /// </summary>
        private bool IsAggregateFunction(string name) {
            string[] aggregates = new string[] { "AVG", "SUM", "MIN", "MAX", "COUNT" };
            if (name == null) {
                return false;
            }
            foreach (string aggregate in aggregates) {
                if (TQP.N(aggregate, name)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Columns that still need filtering on the client after the server query; c reads this
        /// list.
        /// </summary>
        private Wjh<WmN> clientFilteredColumns = new Wjh<WmN>();
        private Wjh<System.Exception> errors = new Wjh<System.Exception>();
        /// <summary>
        /// The only function names allowed on the left of a comparison on the server; nE compares
        /// against them through Pg.Om.
        /// </summary>
        private static string[] supportedFunctions = new string[]{"TOKEN"};
    }
}
