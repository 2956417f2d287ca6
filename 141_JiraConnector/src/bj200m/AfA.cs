/*
 * For custom columns, sG renames each row's field by matching its "Id" against the "other:urlname"
 * attribute of the Issues table columns loaded in sw; wC returns true only when the Custom flag is
 * off.
 */
using EvdeFen.Advanced;

namespace bj200m {
    internal class AfA : Amh {
        private Vf issuesTable = new Vf();
        private bool isCustom;

        public override void sw(Ucf dcParms) {
            issuesTable = yf.v(dcParms, "Issues");
        }

        public override void sC(UOy parms) {
            isCustom = tX.DG(parms.iU("Custom"), false);
        }

        public override bool wC() {
            return !isCustom;
        }

        public override void sG(UOy parms) {
            if (isCustom) {
                parms.rC("EvdeFenName", GetColumnName(parms));
            }
        }

        string GetColumnName(UOy parms) {
            foreach (gLA col in issuesTable.k()) {
                if (tX.Dm(parms.iU("Id"), col.fr("other:urlname"))) {
                    return col.M();
                }
            }
            // When nothing matches, null is returned, and sG still stores it as EvdeFenName.
            return null;
        }
    }
}
