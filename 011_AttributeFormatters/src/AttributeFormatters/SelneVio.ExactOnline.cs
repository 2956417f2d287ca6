/*
 * Keeps a shared static table of string tables alongside one string table per instance.
 */
namespace AttributeFormatters
{
    internal partial class LookupCache
    {
        private static LookupTable<string, LookupTable<string, string>> cache;
        private LookupTable<string, string> entries = new LookupTable<string, string>();

        /// <summary>
        /// Private, so only this class's own code can create instances.
        /// </summary>
        private LookupCache()
        {
        }
    }
}
