/*
 * Matches two PTG elements. Their sw() tables must first pass PZG.HT, which is also true when
 * either is null; then either one's U() must equal the other's X().
 */
namespace dgp230B {
    internal sealed class PZX : PZb {
        public bool Hx(PTG first, PTG second) {
            bool result;

            if (!tableMatcher.HT(first.sw(), second.sw())) {
                result = false;
            } else {
                bool firstMatches = Ga.uQ(first.U(), second.X());
                bool secondMatches = Ga.uQ(second.U(), first.X());
                result = firstMatches || secondMatches;
            }

            return result;
        }

        private PZG tableMatcher = new PZG();
    }
}
