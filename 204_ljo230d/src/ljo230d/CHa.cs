/*
 * Gives generated names to some select columns, as one CHJ link. tv splits a CoS into its two
 * sides and, for any other CoN, runs CBt and then rebuilds the column list.
 */
using System;
using System.Collections.Generic;

namespace ljo230d {
    internal sealed class CHa : CHJ {
        public CHa(CHJ b, IList<Exception> c)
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
                CQa<CQx> columns = new CQa<CQx>();
                // Numbering starts at 1. With columns x followed by two CtE columns for which XR()
                // is true, the list becomes x, c1, c2, and the original order is kept.
                int generated = 0;
                using (CQE<CQx> iterator = select.WD().K()) {
                    while (iterator.MoveNext()) {
                        CQx column = iterator.Current;
                        if (!column.XR()) {
                            columns.Add(column);
                        }
                        else if (column is CtE) {
                            generated++;
                            columns.Add(new CtE(column.L(), "c" + generated, ((CtE) column).U(), ((CtE) column).d()));
                        }
                        else {
                            columns.Add(column);
                        }
                    }
                }
                // The select's column list is replaced only when at least one column was renamed.
                if (generated > 0) {
                    select.kE(columns);
                }
            }
        }
    }
}
