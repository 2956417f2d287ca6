namespace CertificateHelpers {
    internal partial class NestedLookupIndex {
        /// <summary>
        /// Static: one map of maps shared across all instances.
        /// </summary>
        private static StringMap<string, StringMap<string, string>> sharedIndex;
        private StringMap<string, string> entries = new StringMap<string, string>();

        /// <summary>
        /// Private, so only this class can construct instances.
        /// </summary>
        private NestedLookupIndex() {
        }
    }
}
