/*
 * Sets the static members h, Q and l, reached through cR, to 0, 1 and 2 when gW is first used.
 */
namespace rro150h {
    internal sealed class gW : cR {
        static gW() {
            h = 0;
            Q = 1;
            l = 2;
        }
    }
}
