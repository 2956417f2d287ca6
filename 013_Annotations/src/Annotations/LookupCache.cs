/*
 * Keeps one static table of string-keyed tables shared by all instances, plus a per-instance
 * string table.
 */
using Microsoft.VisualBasic;

namespace Annotations {
    internal partial class LookupCache {
        private static NestedLookupTable<string, NestedLookupTable<string, string>> tables;
        private NestedLookupTable<string, string> entries = new NestedLookupTable<string, string>();
        
        /// <summary>
        /// Private, so only code within this class can create instances.
        /// </summary>
        private LookupCache() { }

    }
}
