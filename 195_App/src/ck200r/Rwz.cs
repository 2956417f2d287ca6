namespace ck200r {
    internal sealed class Rwz {
        public System.String g;

        public System.String Q;

        public System.String M;

        public System.String h;

        public Rwz() {
            g = "";
            this.Q = "";
            M = "";
            this.h = "";
        }

        /// <summary>
        /// Sets g and h to the same value and leaves M empty, so k() then returns that value
        /// unchanged.
        /// </summary>
        public Rwz(System.String value) {
            g = value;
            this.Q = "";
            M = "";
            this.h = value;
        }

        public Rwz(System.String qValue, System.String gValue, System.String mValue, System.String hValue) {
            this.g = gValue;
            this.Q = qValue;
            this.M = mValue;
            this.h = hValue;
        }

        /// <summary>
        /// Joins M in front of g, adding one "/" only when M is non-empty and lacks a trailing
        /// slash: M "a", g "b" gives "a/b"; M "a/" gives "a/b" too.
        /// </summary>
        public System.String k() {
            System.String path = g;
            System.Boolean hasSeparator = M.Length <= 0 || M.EndsWith("/");
            if (!hasSeparator) {
                path = "/" + path;
            }
            path = M + path;
            return path;
        }

        public System.Boolean f(System.String value) {
            // Tries h, then g, then the joined path, stopping at the first RJX.s hit; value is
            // passed first only in the last call.
            System.Boolean isMatch = RJX.s(this.h, value) || RJX.s(g, value) || RJX.s(value, k());
            return isMatch;
        }
    }
}
