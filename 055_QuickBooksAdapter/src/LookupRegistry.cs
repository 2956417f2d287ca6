/*
 * Holds string lookup state: one static table shared by every instance, plus each instance's own
 * entries.
 */
using System.Security.Cryptography;
using System.Windows.Forms;

namespace QuickBooksAdapter
{
    internal partial class LookupRegistry
    {
        private static KeyValueMap<string, KeyValueMap<string, string>> tables;
        private KeyValueMap<string, string> entries = new KeyValueMap<string, string>();

        /// <summary>
        /// Private, so only code inside this class can create instances.
        /// </summary>
        private LookupRegistry() { }
    }
}
