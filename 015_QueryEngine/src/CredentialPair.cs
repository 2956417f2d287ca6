/*
 * Holds a named value with an enabled flag. The name and flag are fixed at construction, and only
 * the value can change, through SetValue. The parameterless constructor gives an empty name and
 * value, and the two-argument constructor enables the pair.
 */
namespace QueryEngine
{
    internal class CredentialPair
    {

        private string name;

        private string value;

        private bool enabled;

        public CredentialPair() : this("", "", true)
        {

        }

        public CredentialPair(string name, string value) : this(name, value, true)
        {

        }

        public CredentialPair(string name, string value, bool enabled)
        {
            this.name = name;
            this.value = value;
            this.enabled = enabled;
        }

        public string GetName()
        {
            return this.name;
        }

        public string GetValue()
        {
            return value;
        }

        public bool IsEnabled()
        {
            return enabled;
        }

        public void SetValue(string newValue)
        {
            value = newValue;
        }
    }
}
