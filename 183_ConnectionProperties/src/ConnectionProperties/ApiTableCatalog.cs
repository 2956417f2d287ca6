/*
 * Keeps two static tables keyed by upper-cased name, one of name-to-value entries and one of
 * string-array rows, and gives out instances that each view one name's part of them. Open attaches
 * a name's entries and rows to a new instance. Lookup, HasValue and Values read those entries, and
 * GetRows returns the rows. RegisterSalesCloud adds and fills a row list for one fixed name.
 */
namespace ConnectionProperties {
    
    internal partial class ApiTableCatalog { 
    
        /// <summary>
        /// The outer key is the upper-cased catalog name, and Open reads the inner cache for that
        /// name into entries.
        /// </summary>
        private static KeyedCache<string, KeyedCache<string, string>> registry;
        
        private static KeyedCache<string, System.Collections.Generic.List<string[]>> rowsByName;
        
        /// <summary>
        /// Stays null when Open was given an unregistered name, which is why Lookup and Values
        /// check it.
        /// </summary>
        private KeyedCache<string, string> entries;
        
        private System.Collections.Generic.List<string[]> rows;
        
        /// <summary>
        /// Looks up the value stored for the given name (case-insensitive).
        /// </summary>
        /// <returns>The stored value, or null if the name is empty or unknown.</returns>
        public string Lookup(string name) {
            string value = null;
            string key;
            string result;
            bool hasName = !(string.IsNullOrEmpty(name));
            if (!hasName) {
                result = value;
                return result;
            }
            // Upper-casing makes the lookup case-insensitive, so "region" and "Region" both become
            // "REGION".
            key = name.ToUpper();
            // hasName is reused here and is false only when entries exist and contain the key, so
            // a null cache or a missing key leaves value null.
            hasName = entries == null || !(entries.ContainsKey(key));
            if (!hasName) {
                value = entries.g(key);
            }
            result = value;
            return result;
        }
        
        public System.Collections.Generic.List<string[]> GetRows() {
            System.Collections.Generic.List<string[]> result;
            result = rows;
            return result;
        }
        
        public bool HasValue(string name) {
            bool result;
            // An empty name or an unknown key gives false.
            result = !(this.Lookup(name) == null);
            return result;
        }
        
        /// <summary>
        /// Retrieves all values stored for the current entry.
        /// </summary>
        public string[] Values() {
            ChildIterator iterator;
            string[] values;
            int index;
            if (entries == null) {
                return null;
            }
            iterator = entries.E();
            values = new string[entries.j()];
            index = 0;
            while (iterator.Xm()) {
                values[index++] = ((string)(iterator.oz()));
            }
            return values;
        }
        
        public static ApiTableCatalog LoadSalesCloud() {
            ApiTableCatalog result;
            result = Open("OracleSalesCloud");
            return result;
        }
        
        /// <summary>
        /// Indicates if an entry is registered for the given name.
        /// </summary>
        public static bool IsRegistered(string name) {
            string key;
            bool result;
            // name must not be null, because ToUpper is called on it directly.
            key = name.ToUpper();
            result = registry.ContainsKey(key);
            return result;
        }
        
        /// <summary>
        /// Retrieves the entry for the given name.
        /// </summary>
        public static ApiTableCatalog Open(string name) {
            string key;
            ApiTableCatalog result;
            key = name.ToUpper();
            // A new instance is returned even for an unregistered name, and its entries and rows
            // then stay null.
            result = new ApiTableCatalog();
            if (registry.ContainsKey(key)) {
                result.entries = registry.g(key);
                result.rows = rowsByName.g(key);
            }
            return result;
        }
        
        private static void RegisterSalesCloud() {
            System.Collections.Generic.List<string[]> tableRows;
            string key;
            tableRows = new ItemList2<string[]>();
            // This matches the key Open builds, "ORACLESALESCLOUD", but Open reads these rows only
            // when registry also holds that key.
            key = "OracleSalesCloud".ToUpper();
            rowsByName.w(key, tableRows);
            FillTableDescriptors(tableRows);
        }
    }
}
