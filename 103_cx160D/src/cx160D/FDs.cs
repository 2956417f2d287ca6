/*
 * Subtype of FDN that can be built from a code, a message, or both, each passed on to FDN.
 */
namespace cx160D {
    internal class FDs : FDN {
        /// <summary>
        /// With no arguments, FDN receives the code 0.
        /// </summary>
        public FDs() : base(0) {
        }

        public FDs(int code, string message) : base(code, message) {
        }

        public FDs(string message) : base(message) {
        }
    }
}
