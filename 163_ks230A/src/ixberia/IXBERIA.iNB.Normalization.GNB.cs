/*
 * Replaces each GZL with an "EXPR" GFX whose arguments are a string literal from S() followed by
 * its two converted operands. It also turns GZR wrappers into plain GFX calls and flattens an
 * "EXPR" call whose only argument is a GZL, when OG.YI holds for "EXPR" and the name.
 */
using System;

namespace ixberia {
  internal sealed class GNB : GNA {
		protected internal override GFF eI(GFF gFF) {
			GFF result;
			if (gFF is GZL)	{
				GZL gZL = (GZL)gFF;
				GFF gFF2 = gZL.i();
				GFF gFF3 = gZL.E();
				GBL<GFF> gBL = new GBL<GFF>();
				gBL.Add(new WsT(Wsc.String, gZL.S()));
				gBL.Add(this.eI(gFF2));
				gBL.Add(this.eI(gFF3));
				GFX gFX = new GFX("EXPR", gBL);
				result = gFX;
			} else {
				result = base.eI(gFF);
			}
			return result;
		}

		protected internal override GFB eI(GZR gZR) {
			GZL gZL = (GZL)gZR.JP();
			GFX gFX = (GFX)this.eI((GFF)gZL);
			GFB result;
			// u() is passed on only when Q() is true on the GZR.
			if (gZR.Q()) {
				result = new GFX(gFX.j(), gZR.u(), gFX.JU(), gFX.JD());
			} else {
				result = new GFX(gFX.j(), gFX.JU(), gFX.JD());
			}
			return result;
		}

		protected internal override GFB eI(GFX gFX) {
			if (OG.YI("EXPR", gFX.j()) && gFX.JU().F() == 1 && gFX.JU().H(0) is GZL) {
				GFX gFX2 = (GFX)this.eI(gFX.JU().H(0));
				GFB result = new GFX(gFX.j(), gFX.u(), gFX2.JU(), gFX.JD());
				return result;
			}
			return base.eI(gFX);
		}
	}
}
