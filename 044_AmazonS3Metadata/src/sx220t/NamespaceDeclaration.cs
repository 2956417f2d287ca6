/*
 * Stores a namespace URI with its prefix, matches it against plain strings, and builds a text form
 * for the pair. Other objects are compared and hashed by the base class.
 */
namespace sx220t
{
    internal sealed class NamespaceDeclaration : uuL
    {
        private string namespaceUri;
        private string prefix;
        /// <summary>
        /// Empty strings rather than null, so ToString can call prefix.Equals without a null check.
        /// </summary>
        public NamespaceDeclaration() : this("", "")
        {
        }
        public NamespaceDeclaration(string uri, string namespacePrefix)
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
            bool equal;
            bool notString = !(other is string);
            if (!notString)
            {
                text = (string)other;
                // A colon at index 0 or no colon at all takes the else branch; both branches end
                // up comparing the whole string with the URI.
                bool noPrefix = text.IndexOf(':') <= 0;
                if (!noPrefix)
                {
                    equal = (prefix + ":" + text).Equals(prefix + ":" + namespaceUri);
                }
                else
                {
                    equal = text.Equals(namespaceUri);
                }
            }
            else
            {
                equal = base.Equals(other);
            }
            return equal;
        }
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            return hash;
        }
        public override string ToString()
        {
            uuI builder = new uuI();
            builder.Jg("");
            string result;
            // With prefix "xmlns" the colon segment is skipped; with prefix "a" and URI "u", ":a"
            // and then "=\"u\"" are passed to Jg.
            bool isDefault = prefix.Equals("xmlns");
            if (!isDefault)
            {
                builder.Jg(":" + prefix);
            }
            builder.Jg("=\"" + namespaceUri + "\"");
            result = builder.ToString();
            return result;
        }
        public override object Clone()
        {
            // Fields are immutable strings, so this shallow copy shares nothing mutable.
            object copy = MemberwiseClone();
            return copy;
        }
    }
}
