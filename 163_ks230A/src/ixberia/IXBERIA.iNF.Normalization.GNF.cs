/*
 * Makes every operand of GBP and GBj a GBE by wrapping each non-GBE operand in a GBK "PREDICT
 * TRUE" comparison against a literal. Operands that already are GBE are recursed into, and other
 * kinds are left to the GNA rewrite.
 */
using System;

namespace ixberia {
  internal sealed class GNF : GNA {
		protected internal override GBE eI(GBE gBE) {
			GBE result;
			if (gBE is GBP)	{
				GBP gBP = (GBP)gBE;
				GFF gFF = gBP.x();
				if (gFF is GBE) {
					gFF = this.eI((GBE)gFF);
				} else {
					// The wrap always makes a new object, so any non-GBE side forces the GBP to be
					// rebuilt.
					gFF = new GBK(gFF, GAF.Is, "PREDICT TRUE", new WsT(WsU.G()));
				}
				GFF gFF2 = gBP.a();
				if (gFF2 is GBE) {
					gFF2 = this.eI((GBE)gFF2);
				} else {
					gFF2 = new GBK(gFF2, GAF.Is, "PREDICT TRUE", new WsT(WsU.G()));
				}
				if (gFF != gBP.x() || gFF2 != gBP.a()) {
					gBE = new GBP(gFF, gBP.d(), gFF2);
					result = gBE;
					return result;
				}
			} else {
				if (gBE is GBj) {
					GBj gBj = (GBj)gBE;
					GFF gFF3 = gBj.K();
					if (!(gFF3 is GBE)) {
						WsU wsU = new WsU(Wsc.Boolean, "TRUE");
						result = new GBj(new GBK(gFF3, GAF.Is, "PREDICT TRUE", new WsT(wsU)));
						return result;
					}
					GBE inner = this.eI((GBE)gFF3);
					if (inner != gFF3) {
						result = new GBj(inner);
						return result;
					}
				} else {
					result = base.eI(gBE);
					return result;
				}
			}
			result = gBE;
			return result;
		}
	}
}
