/*
 * Decides whether two PcF values match: true when either is null, otherwise true when either one's
 * D() equals the other's o() under Ga.uQ.
 */
namespace dgp230B {
    internal sealed class PZG : PZy {
        public bool HT(PcF first, PcF second) {
            bool result;

            if (!(first != null && second != null)) {
                result = true;
            } else {
                bool firstMatches = Ga.uQ(first.D(), second.o());
                bool secondMatches = Ga.uQ(second.D(), first.o());
                result = firstMatches || secondMatches;
            }

            return result;
        }
    }
}
