/*
 * Holds three read-only values as a colon-separated key. Q(true) sets h, the only mutable field,
 * and ToString then appends a CursorMode segment.
 */
namespace dgp220H {
    internal sealed class CursorKey {
        public bool h;
        public readonly long a;
        public readonly int E;
        public readonly int F;
        public CursorKey(long b, int c, int d) {
            h = false;
            this.a = b;
            E = c;
            F = d;
        }
        public void Q(bool b) {
            h = b;
        }
        public override string ToString() {
            // With a=7, E=1 and F=2 this returns 7:1:2:CursorMode when h is set, and 7:1:2
            // otherwise.
            if (h) {
                return this.a + ":" + E + ":" + F + ":" + CursorModeSuffix;
            }
            return this.a + ":" + E + ":" + F;
        }
        private static readonly string CursorModeSuffix = "CursorMode";
    }
}
