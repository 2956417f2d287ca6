/*
 * Adds nothing to CEm; passes both constructor arguments to its base.
 */
namespace ljo230d {
    internal class CHY : CEm {
        public CHY(CHC b, CQa<CQx> c)
            : base(b, c) {
        }
    }
}
