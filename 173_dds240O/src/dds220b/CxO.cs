/*
 * Prefixes table names with ANONYMOUSALIAS__ when the table meets Id() or IC() and fails CnR.F.
 * This applies to the table from kX() of each select and to every table reached through its CwM
 * join chain. Compound CMY nodes are handled by recursion on both sides, and the rebuilt chain is
 * stored with rO.
 */
using System;
using System.Collections.Generic;

namespace dds220b {
    internal sealed class CxO : CxC {
        public CxO(CxC parent, IList<Exception> errors)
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
                CnB visitor = new CnB(this, base.S, context);
                node.rL(visitor);

                CMP select = (CMP)node;

                if (select.kX() == null) return;

                CMd from = AliasAnonymous(select.kX());
                CwM join = from.h();

                while (join != null) {
                    CMd original = join.i();
                    CMd aliased = AliasAnonymous(original);

                    // AliasAnonymous returns the same reference when nothing changed, so a join is
                    // rebuilt and swapped in only for renamed tables.
                    if ((object)original != (object)aliased) {
                        CwM replacement = new CwM(join.y(), aliased, join.o(), join.e(), join.U());

                        from = CxT.j(from, join, replacement);
                    }

                    // The copy keeps h() of the original, so the walk follows the same join chain.
                    join = aliased.h();
                }

                select.rO(from);
            }
        }

        private CMd AliasAnonymous(CMd table) {
            // A table named T becomes ANONYMOUSALIAS__T. The IC() test below runs on whatever
            // table this step leaves.
            if (table.Id() && !CnR.F(table.N()))
                table = new CMd(null, null, table.y(), AnonymousAliasPrefix + table.N(), table.h(), null, table.B(), null, null, null);
            if (table.IC() && !CnR.F(table.N()))
                table = new CMd(null, null, table.y(), AnonymousAliasPrefix + table.N(), table.h(), table.R(), null, null, null, null);

            return table;
        }

        private static readonly string AnonymousAliasPrefix = "ANONYMOUSALIAS__";
    }
}
