using System.Runtime.CompilerServices;


namespace ks230A {
    /// <summary>
    /// Response handler using the default error handling.
    /// </summary>
    internal class laH : laS {
        /// <summary>
        /// Adds nothing to the base handling.
        /// </summary>
        public override void xO(int statusCode, byte[] data, uu ex) {
            base.xO(statusCode, data, ex);
        }
    }
}
