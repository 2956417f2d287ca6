/*
 * Holds one static map of string maps plus a per-instance string map.
 */
namespace Caching {
    internal partial class NestedCache {
        private static KeyValueMap<string, KeyValueMap<string, string>> cache;
        private KeyValueMap<string, string> values = new KeyValueMap<string, string>();
        /// <summary>
        /// Private, so only this class can create instances.
        /// </summary>
        private NestedCache() {
        }
    }
}
