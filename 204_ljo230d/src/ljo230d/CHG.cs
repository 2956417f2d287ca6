/*
 * Fills in missing catalog and schema names on table references from the defaults held in zI, as
 * one CHJ link. tv splits a CoS into its two sides, runs CBt over each CoI, and then qualifies
 * that select's table and the tables along its join chain. For Cto, Coa and CtJ nodes it qualifies
 * the node's own table and recurses into the nested query. Qualify does the per-table work and,
 * for eg tables, re-enters tv on a synthetic select that wraps the inner table.
 */
using System;
using System.Collections.Generic;

namespace ljo230d {
    internal sealed class CHG : CHJ {
        public CHG(CHJ b, IList<Exception> c)
            : base(b, c) {
        }

        public override void tv(CQS node, zI context) {
            if (node is CoN) {
                if (node is CoS) {
                    this.tv(((CoS) node).K(), context);
                    this.tv(((CoS) node).e(), context);
                }
                else {
                    CoI select = (CoI) node;
                    CBt visitor = new CBt(this, this.cpf, context);
                    node.kp(visitor);
                    // With no context there are no defaults to apply, so only the CBt visit takes
                    // place.
                    if (context == null) {
                        return;
                    }
                    Col table = select.Wn();
                    if (table == null) {
                        return;
                    }
                    if (table.eU()) {
                        return;
                    }
                    table = this.Qualify(table, context);
                    Ctz join = table.o();
                    while (join != null) {
                        Col joined = this.Qualify(join.e(), context);
                        // Only a join whose table actually changed is rebuilt; CBG.P returns the
                        // table with that join swapped for a copy that keeps the join's other
                        // values.
                        if (!ReferenceEquals(joined, join.e())) {
                            table = CBG.P(table, join, new Ctz(join.P(), joined, join.r(), join.d(), join.g()));
                        }
                        join = joined.o();
                    }
                    select.kq(table);
                }
            }
            else if (node is Cto || node is Coa || node is CtJ) {
                // Unlike the CoI branch, the nested query below is still visited when context is
                // null.
                if (context != null) {
                    node.kq(this.Qualify(node.Wn(), context));
                }
                CoN query;
                if (node is Cto) {
                    query = ((Cto) node).g();
                }
                else if (node is Coa) {
                    query = ((Coa) node).K();
                }
                else {
                    query = ((CtJ) node).x();
                }
                if (query != null) {
                    this.tv(query, context);
                }
            }
        }

        private Col Qualify(Col table, zI context) {
            if (table.eg()) {
                CoI select = new CoI((EF) null);
                select.kq(table.N());
                select.kE(new CQa<CQx>());
                this.tv(select, context);
                // If the inner table comes back as the same object, nothing was qualified, so the
                // original is returned instead of a copy.
                if (ReferenceEquals(table.N(), select.Wn())) {
                    return table;
                }
                table = new Col(null, null, null, table.J(), table.o(), select.Wn(), null, null);
                return table;
            }
            if (table.ey()) {
                return table;
            }
            if (table.e() != null && table.g() != null) {
                return table;
            }
            // Example: a table with schema s and no catalog gets catalog context.vn() and keeps
            // schema s; U(), J() and o() carry over into the new Col.
            string catalog = table.e();
            string schema = table.g();
            if (catalog == null) {
                catalog = context.vn();
            }
            if (schema == null) {
                schema = context.vD();
            }
            table = new Col(catalog, schema, table.U(), table.J(), table.o());
            return table;
        }
    }
}
