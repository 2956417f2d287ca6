/*
 * Holds column and row data per instance, with static string-keyed caches of both.
 */
namespace QueryRewriting {
    internal partial class SecurityContext {
        private static KeyValueMap<string, KeyValueMap<string, string>> columnCache;
        private static KeyValueMap<string, System.Collections.Generic.List<string[]>> rowCache;
        private KeyValueMap<string, string> columns = new KeyValueMap<string, string>();
        private System.Collections.Generic.List<string[]> rows = (System.Collections.Generic.List<string[]>)new RowList<string[]>();
        /// <summary>
        /// Private constructor, so instances can only be created from within this class.
        /// </summary>
        private SecurityContext() {
        }
    }
}
