/*
 * Keeps a static table of named string maps, plus one string map per instance.
 */
namespace QbXmlRequests
{
    internal partial class StringRegistry
    {
        private static KeyValueMap<string, KeyValueMap<string, string>> registries;
        private KeyValueMap<string, string> entries = new KeyValueMap<string, string>();

        /// <summary>
        /// Private, so only this partial class's own code can create instances.
        /// </summary>
        private StringRegistry()
        {
        }
    }
}
