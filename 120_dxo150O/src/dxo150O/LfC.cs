/*
 * Represents an rsb:else element. The constructor rejects it unless node.w().u is an LfP, LOZ, LVf
 * or LCJ and it carries no attributes. Hl calls context.i() and context.Va(node.cbd), then runs
 * each child's handler with the same context.
 */
using System.Web;

namespace dxo150O {
	internal sealed class LfC : Lxs {
		private Lkm node;
		public LfC(Lkm element) {
			node = element;
			LOq.R(node.w());
			bool valid = (
				node.w().u is LfP ||
				node.w().u is LOZ ||
				node.w().u is LVf ||
				node.w().u is LCJ	
			);
			if(!valid) {
				throw new LVE("rsb:else", "rsb:else can not be used here.", node);
			}
			valid = element.cbb == null || element.cbb.R() == 0;
			if(!valid) {
				throw new LVE("rsb:else", "rsb:else should not have any attributes.", node);
			}
		}

		public void Hl(LOW context) {
			context.i();
			context.Va(node.cbd);
			LGY children = node.Y();
			LGU iterator = children.b();
			while(iterator.He()) {
				Lkm child = (Lkm)iterator.HX();
				// Children whose u is null are skipped; a non-null u that is not an Lxs makes this
				// cast throw.
				Lxs handler = (Lxs)child.u;
				bool hasHandler = (
					handler != null
				);
				if(hasHandler) {
					handler.Hl(context);
				}
			}
		}
	}
}
