/*
 * Prefixes the J() names of ey and eg tables with ANONYMOUSALIAS__, as one CHJ link. tv splits a
 * CoS into its two sides. For any other CoN it runs CBt and then passes the select's table and
 * each joined table through AliasAnonymous, rebuilding only those joins whose table changed.
 */
using System;
using System.Collections.Generic;

namespace ljo230d {
    internal sealed class CHr : CHJ {
        private static readonly string AnonymousAliasPrefix = "ANONYMOUSALIAS__";

        public CHr(CHJ b, IList<Exception> c)
            : base(b, c) {
        }

        public override void tv(CQS node, zI context) {
            if (!(node is CoN)) {
                return;
            }
            if (node is CoS) {
                this.tv(((CoS) node).K(), context);
                this.tv(((CoS) node).e(), context);
            }
            else {
                CBt visitor = new CBt(this, this.cpf, context);
                node.kp(visitor);
                CoI select = (CoI) node;
                if (select.Wn() == null) {
                    return;
                }
                Col table = this.AliasAnonymous(select.Wn());
                Ctz join = table.o();
                while (join != null) {
                    Col joined = join.e();
                    Col aliased = this.AliasAnonymous(joined);
                    if (!ReferenceEquals(joined, aliased)) {
                        Ctz replacement = new Ctz(join.P(), aliased, join.r(), join.d(), join.g());
                        table = CBG.P(table, join, replacement);
                    }
                    // The walk continues from the rewritten table's own join.
                    join = aliased.o();
                }
                select.kq(table);
            }
        }

        private Col AliasAnonymous(Col table) {
            // Example: an ey table with J() "t1" becomes "ANONYMOUSALIAS__t1". Only U(), o() and
            // B() are copied, so the first two constructor arguments become null.
            if (table.ey() && !CBW.w(table.J())) {
                table = new Col(null, null, table.U(), CHr.AnonymousAliasPrefix + table.J(), table.o(), null, table.B(), null, null, null);
            }
            if (table.eg() && !CBW.w(table.J())) {
                table = new Col(null, null, table.U(), CHr.AnonymousAliasPrefix + table.J(), table.o(), table.N(), null, null, null, null);
            }
            return table;
        }
    }
}
