/*
 * Holds one configuration item in plain public fields: key, value, section, label and priority.
 */
namespace QueryRewriting
{
    internal class ConfigEntry
    {
        public string key;
        public string value;
        public string section;
        public string label;
        public int priority;
    }
}
