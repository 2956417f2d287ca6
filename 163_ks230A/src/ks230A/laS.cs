/*
 * Handles HTTP client errors. A host-lookup error on status 0 becomes a uu error with code 500. An
 * invalid-JSON error on status 200 is ignored, and any other exception is rethrown.
 */
using System.Runtime.CompilerServices;


namespace ks230A {
    /// <summary>
    /// Default HTTP Client Response Handler.
    /// </summary>
    internal class laS : ljQ {
        public virtual void xO(int statusCode, byte[] data, uu ex) {
            if (ex != null && statusCode == 0 && SH.Dr(SH.Un(ex), "UnknownHostException", true))
                throw new uu("500", SH.Un(ex));
            if (ex != null && statusCode == 200 && SH.Dr(SH.Un(ex), "Invalid JSON markup.", true))
                return;
            // Use error.
            if (ex != null)
                throw ex;
        }

        public void ND(string message) {}
    }
}
