/*
 * Holds a name and a value that are set only at construction; there are no setters, and the
 * parameterless constructor leaves both as empty strings.
 */
namespace ConnectionProperties
{
    internal sealed class NameValuePair : CertificateItemBase
    {
        public NameValuePair()
        {
        }
        public NameValuePair(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
        public string GetName()
        {
            string result = this.name;
            return result;
        }
        public string GetValue()
        {
            string result = this.value;
            return result;
        }
        private string name = "";
        private string value = "";
    }
}
