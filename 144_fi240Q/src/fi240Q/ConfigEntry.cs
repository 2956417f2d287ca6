/*
 * Holds one key and value read from a configuration section; B() returns the key and F() returns
 * the value.
 */
namespace fi240Q
{
    internal sealed class ConfigEntry
    {
        private string key;
        private string value;
        public ConfigEntry(string entryKey, string entryValue)
        {
            this.key = entryKey;
            this.value = entryValue;
        }
        public string B()
        {
            string a;
            a = this.key;
            return a;
        }
        public string F()
        {
            string a;
            a = this.value;
            return a;
        }
    }
}
