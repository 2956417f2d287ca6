/*
 * Keeps string-to-string entries per instance, plus one static, shared table of such nested
 * tables.
 */
namespace App.Naming {
    internal partial class LookupRegistry
    {
        private static LookupTable<string, LookupTable<string, string>> tables;

        private LookupTable<string, string> entries = new LookupTable<string, string>();

        /// <summary>
        /// Private, so only code inside this class can create instances.
        /// </summary>
        private LookupRegistry() { }
    }
}
