/*
 * Subtype of FDN whose only constructor hands a code and message to FDN.
 */
namespace cx160D {
    internal class FDb : FDN {
        public FDb(int code, string message) : base(code, message) {
        }
    }
}
