/*
 * Renames output columns of select statements. A compound CMY node is split and each side is
 * handled in turn. A plain select is first visited with a CnB, and then each CwL item is replaced
 * by a copy named c1, c2 and so on. The column list is written back only when at least one item
 * was renamed.
 */
using System;
using System.Collections.Generic;

namespace dds220b {
    internal sealed class CxB : CxC {

        public CxB(CxC parent, IList<Exception> errors)
            : base(parent, errors) {
        }

        public override void Gr(CGd node, Cxv context) {
            if (!(node is CMf)) return;

            if (node is CMY) {
                CMY compound = (CMY)node;

                Gr(compound.D(), context);
                Gr(compound.M(), context);
            }
            else {

                CnB visitor = new CnB(this, S, context);
                node.rL(visitor);

                CMP select = (CMP)node;

                CsH<CsG> columns = new CsH<CsG>();
                // Only CwL items advance this counter, so items (x, CwL, y, CwL) give c1 and c2.
                int renamed = 0;

                CsR<CsG> items = select.kI().t();
                try {
                    while (items.MoveNext()) {
                        CsG item = items.Current;

                        // Items for which nn() is true are kept as they are, even when they are
                        // CwL, and take no number.
                        if (item.nn()) {
                            columns.Add(item);

                            continue;
                        }

                        if (item is CwL) {
                            renamed++;

                            columns.Add(new CwL(item.y(), "c" + renamed, ((CwL)item).y(), ((CwL)item).i()));

                            continue;
                        }
                        columns.Add(item);
                    }
                }
                finally {
                    if (items != null) {
                        ((IDisposable)items).Dispose();
                    }
                }

                if (renamed > 0) {
                    select.rA(columns);
                }
            }
        }
    }
}
