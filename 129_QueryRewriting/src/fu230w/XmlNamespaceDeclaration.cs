/*
 * Stores a namespace URI with its prefix, compares itself against plain strings as well as
 * objects, and renders itself as attribute-style text through a wwv builder. Both values are fixed
 * at construction and only read afterwards.
 */
using fu230w;
namespace fu230w
{

    sealed internal class XmlNamespaceDeclaration : wYE
    {

        private string namespaceUri;
        private string prefix;

        /// <summary>
        /// Both the URI and the prefix start as empty strings.
        /// </summary>
        public XmlNamespaceDeclaration() : this("", "")
        {
        }

        public XmlNamespaceDeclaration(string uri, string namespacePrefix)
        {
            namespaceUri = uri;
            prefix = namespacePrefix;
        }

        public string GetNamespaceUri()
        {
            string result = namespaceUri;
            return result;
        }

        public string GetPrefix()
        {
            string result = prefix;
            return result;
        }

        public override bool Equals(object other)
        {

            string text;
            bool result;
            // A string argument is matched against the URI, and any other argument goes to the
            // base comparison.
            bool notString = !(other is string);
            if (!notString) {
                text = (string) other;
                notString = text.IndexOf(':') <= 0;
                if (!notString) {
                    // Both sides get the same prefix, so this matches exactly when text equals the
                    // URI.
                    result = (prefix + ":" + text).Equals(prefix + ":" + namespaceUri);
                }
                else {
                    result = text.Equals(namespaceUri);
                }
            }
            else {
                result = base.Equals(other);
            }
            return result;
        }

        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            return result;
        }

        public override string ToString()
        {
            wwv builder = new wwv();
            builder.lX("");
            string result;
            // A prefix of "xmlns" adds no suffix. For prefix "x" and URI "u", ":x" and then
            // "=\"u\"" are appended.
            bool isDefault = prefix.Equals("xmlns");
            if (!isDefault) {
                builder.lX(":" + prefix);
            }
            builder.lX("=\"" + namespaceUri + "\"");
            result = builder.ToString();
            return result;
        }

        public override object Clone()
        {
            // A shallow copy is enough because both fields are immutable strings.
            object result = MemberwiseClone();
            return result;
        }

    }
}
