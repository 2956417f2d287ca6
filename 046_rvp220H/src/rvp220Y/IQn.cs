/*
 * Runs an InQ visitor over IRw nodes and renames their flagged IGP columns to generated names c1,
 * c2 and so on. IRX nodes are split into their t() and E() parts, and each part is handled
 * recursively; nodes that are not IRw are left untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

namespace rvp220Y {
    internal sealed class IQn : IQR {
        public IQn (IQR parent, System.Collections.Generic.IList<System.Exception> errors) : base (parent, errors) {
        }
        public override void YB (Iee node, IPQ context) {
            InQ visitor;
            IRt query;
            IdF<Idj> columns;
            int counter;
            Idj column;
            bool condition = (node is IRw);
            // The flag is reused with inverted sense, so each "if (!condition)" branch runs when
            // the tested case holds.
            if (!condition) {
            } else {
                condition = ! (node is IRX);
                if (!condition) {
                    YB ( ( (IRX)node).t(), context);
                    YB ( ( (IRX)node).E(), context);
                } else {
                    visitor = new InQ (this, m, context);
                    node.fl (visitor);
                    query = (IRt)node;
                    columns = new IdF<Idj>();
                    counter = 0;
                    using (IdS<Idj> enumerator = query.sc().sR())
                        while (enumerator.MoveNext()) {
                            column = enumerator.Current;
                            condition = ! (column.sf());
                            if (!condition) {
                                columns.Add (column);
                            } else {
                                condition = ! (column is IGP);
                                if (!condition) {
                                    // Numbering starts at 1, so the first flagged IGP becomes c1
                                    // and the third becomes c3, while flagged columns of other
                                    // types keep their place unchanged.
                                    counter++;
                                    columns.Add (new IGP (column.F(), string.Concat ("c", counter), ( (IGP)column).p(), ( (IGP)column).d()));
                                } else {
                                    columns.Add (column);
                                }
                            }
                        }
                    // The column list is replaced only when at least one column was renamed.
                    condition = counter <= 0;
                    if (!condition) {
                        query.fV (columns);
                    }
                }
            }
        }
    }
}
