/*
 * Variant of the CoC JSON writer that always writes collection output typed '<l>.<c>Output'. When
 * fnl is present, it replaces the column map with fnl's entries. RG writes a body only when fnl
 * has entries, rows were written or a is set; otherwise it sets status 204. Nc sets status 400
 * when its flag is true and 200 otherwise.
 */
namespace rvp220H {
    using System;

    internal sealed class CoI : CoC {
        public override void RB(IlQ f) {
            base.RB(f);
            this.fno = false;
            this.fnn = "Collection(" + ((Col)this).l + "." + ((Col)this).c + "Output)";

            if (this.fnl != null) {
                // Each entry maps its lowercased D to an rE of U, or of D when U is empty,
                // together with s.
                this.c.Clear();

                for (int g = 0; g < this.fnl.p.l(); g++) {
                    Ctv p = (Ctv)this.fnl.p.I(g);
                    String w = p.D;
                    String z = p.U;

                    if (ShP.wL(z)) {
                        z = p.D;
                    }

                    String ac = p.s;
                    this.c.l(w.ToLower(), new Coe.rE(z, ac));
                }
            }
        }

        public override void RG(IlQ f) {
            if (this.a || this.fnl == null || (this.fnl.p != null && this.fnl.p.l() != 0) ||
                this.fnr > 0) {
                base.RG(f);
            } else {
                CZM g = f.V("_response");

                if (g != null) {
                    g.ck("statuscode", "" + 204);
                }
            }
        }

        protected internal override void Nc(IlQ f, bool g) {
            CZM p = f.V("_response");

            if (p != null) {
                if (g) {
                    p.ck("statuscode", "400");
                } else {
                    p.ck("statuscode", "200");
                }
            }
        }
    }
}
