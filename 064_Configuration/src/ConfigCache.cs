/*
 * Keeps per-instance string settings and one static, string-keyed map of such maps.
 */
namespace Configuration
{
    internal partial class ConfigCache
    {
        private static KeyValueMap<string, KeyValueMap<string, string>> sectionCache;
        private KeyValueMap<string, string> settings = new KeyValueMap<string, string>();
        /// <summary>
        /// Private, so instances can only be created from within this class.
        /// </summary>
        private ConfigCache()
        {
        }
    }
}
