/*
 * Holds the catalog's string-keyed lookup caches and string-array row lists, both as static shared
 * copies and per instance.
 */
namespace ConnectionProperties {
    internal partial class ApiTableCatalog {
        private static KeyedCache<string, KeyedCache<string, string>> sharedIndex;
        private static KeyedCache<string, System.Collections.Generic.List<string[]>> sharedRows;
        private KeyedCache<string, string> index = new KeyedCache<string, string>();
        private System.Collections.Generic.List<string[]> rows = new ItemList2<string[]>();
        /// <summary>
        /// Private, so only code within this class can create instances.
        /// </summary>
        private ApiTableCatalog() { }
    }
}
