/*
 * Runs the default branch of an rsb:select. The constructor rejects any other parent. Hl calls
 * a.i() and a.Va with the node's cbd value, then runs each child's handler in order, skipping
 * children that have none.
 */
using EvdeFen.ADO;
using System;
namespace dxo150O
{
    using dxo15620;
    internal sealed class LCU : Lxs
    {
        private Lkm node;
        public LCU(Lkm a)
        {
            this.node = a;
            LOq.R(node.w());
            bool valid = node.w().b().Equals("rsb:select");
            if (!valid)
            {
                throw new LVE("rsb:default", "rsb:default cannot be a child of " + node.w().b() + ".", node);
            }
        }
        public void Hl(LOW a)
        {
            a.i();
            a.Va(node.cbd);
            LGY children = node.Y();
            LGU enumerator = children.b();
            while (enumerator.He())
            {
                Lkm child = (Lkm)enumerator.HX();
                Lxs handler = (Lxs)child.u;
                bool skip = handler == null;
                if (!skip)
                {
                    handler.Hl(a);
                }
            }
        }
    }
}
