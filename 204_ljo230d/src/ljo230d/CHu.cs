/*
 * Collects the tables a statement refers to into a shared CQa<Col>. For each CHI position it asks
 * the Hr resolver whether a table is listed (Ch) and whether to descend into its nested query
 * (CS). kC(Col) handles table references and their first join, kC(CQz) descends into subqueries
 * inside expressions, and kC(CQW) rewrites entries that match an alias. Failures in nested visits
 * are rethrown wrapped in Fa.
 */
using System;

namespace ljo230d {
    internal sealed class CHu : CED {
        private readonly CQa<Col> tables;
        private readonly Hr resolver;

        public CHu(CQa<Col> b, Hr c) {
            this.tables = b;
            this.resolver = c;
        }

        public void kC(Col table) {
            if (table.ey()) {
                // CM supplies the entry that is actually stored, which may differ from the visited
                // table.
                if (resolver.Ch(table, CHI.IN_FROM_CLAUSE)) {
                    tables.Add(resolver.CM(table, CHI.IN_FROM_CLAUSE));
                }
                if (resolver.CS(table, CHI.IN_FROM_CLAUSE)) {
                    CoN subquery = table.B();
                    // The subquery is visited by a separate collector on its own list, whose
                    // results are then merged into this list with x.
                    CQa<Col> nested = new CQa<Col>();
                    CHu collector = new CHu(nested, resolver);
                    try {
                        subquery.kp(collector);
                    }
                    catch (Exception ex) {
                        throw new Fa("TableCollector", vE.nc(ex));
                    }
                    tables.x(nested);
                }
            }
            else if (table.eg()) {
                if (resolver.Ch(table, CHI.IN_USING_DELETE_FROM)) {
                    tables.Add(resolver.CM(table, CHI.IN_USING_DELETE_FROM));
                }
                if (resolver.CS(table, CHI.IN_USING_DELETE_FROM)) {
                    Col inner = table.N();
                    CQa<Col> nested = new CQa<Col>();
                    CHu collector = new CHu(nested, resolver);
                    try {
                        inner.kp(collector);
                    }
                    catch (Exception ex) {
                        throw new Fa("TableCollector", vE.nc(ex));
                    }
                    tables.x(nested);
                }
            }
            else {
                if (!table.eU() && resolver.Ch(table, CHI.IN_INSERT_UPDATE)) {
                    tables.Add(resolver.CM(table, CHI.IN_INSERT_UPDATE));
                }
                // eU chooses between the IN_INSERT_UPDATE and IN_SELECT_INTO checks, so at most
                // one of these two adds the table itself.
                if (table.eU() && resolver.Ch(table, CHI.IN_SELECT_INTO)) {
                    tables.Add(resolver.CM(table, CHI.IN_SELECT_INTO));
                }
                for (CtP item = table.ek(); item != null; item = item.K()) {
                    Col target = item.s();
                    if (resolver.Ch(target, CHI.IN_INSERT_UPDATE)) {
                        tables.Add(resolver.CM(target, CHI.IN_INSERT_UPDATE));
                    }
                }
            }
            // Only the first join is visited here; the kC call on the joined table follows the
            // next one.
            if (table.eo()) {
                Ctz join = table.o();
                Col joined = join.e();
                this.kC(joined);
            }
            CxK function = table.ee();
            // Stops when there is no function or vE.qq holds for its s(). Otherwise s() is wrapped
            // by Col.P and checked as IN_UDTF.
            if (function == null || vE.qq(function.s())) {
                return;
            }
            Col functionTable = Col.P(function.s());
            if (resolver.Ch(functionTable, CHI.IN_UDTF)) {
                tables.Add(resolver.CM(functionTable, CHI.IN_UDTF));
            }
        }

        public void kC(CQS node) {
        }

        public void kC(CQx column) {
        }

        public void kC(CQz node) {
            if (node is CtC) {
                CoN subquery = ((CtC) node).H();
                if (resolver.CS(new Col(subquery, (string) null), CHI.IN_FROM_CLAUSE)) {
                    try {
                        // Unlike kC(Col), expression subqueries are visited by this same
                        // collector, so their tables go straight into this list.
                        subquery.kp(this);
                    }
                    catch (Exception ex) {
                        throw new Fa("TableCollector", vE.nc(ex));
                    }
                }
            }
            else if (node is CtI) {
                CoN subquery = ((CtI) node).Xl();
                if (resolver.CS(new Col(subquery, (string) null), CHI.IN_FROM_CLAUSE)) {
                    try {
                        subquery.kp(this);
                    }
                    catch (Exception ex) {
                        throw new Fa("TableCollector", vE.nc(ex));
                    }
                }
            }
        }

        public void kC(CQW alias) {
            string name = alias.U();
            // Walking backwards keeps indices valid: a match is removed and its replacement is
            // appended beyond the starting index, so it is never revisited. Example: [a, b, a]
            // with name a ends as [b, a', a''].
            for (int i = tables.B() - 1; i >= 0; i--) {
                Col table = tables.Q(i);
                if (vE.pb(table.U(), name)) {
                    tables.RemoveAt(i);
                    tables.Add(new Col(alias.F(), table.U(), table.J()));
                }
            }
        }
    }
}
