/*
 * Holds one namespace binding, a URI paired with a prefix, and never changes after construction.
 * XmlNode.LookupNamespace searches these objects by prefix or by URI. Equals also accepts a plain
 * string. ToString passes the declaration text to a TextBuilder piece by piece, and Clone returns
 * a shallow copy.
 */
using cos160P;
using System;

namespace cos160P
{
    sealed internal class NamespaceDeclaration : XmlItem
    {
        private string namespaceUri;
        private string prefix;

        /// <summary>
        /// Both fields start as empty strings, so the getters and ToString never see null on this
        /// path.
        /// </summary>
        public NamespaceDeclaration() : this("", "")
        {
        }

        public NamespaceDeclaration(string namespaceUri, string prefix)
        {
            this.namespaceUri = namespaceUri;
            this.prefix = prefix;
        }

        public string GetNamespaceUri()
        {
            string local = this.namespaceUri;
            return local;
        }

        public string GetPrefix()
        {
            string local = this.prefix;
            return local;
        }

        public override bool Equals(object obj)
        {
            string linePart;
            bool local;
            bool flag = !(obj is string);
            if (!flag)
            {
                linePart = (string)obj;
                flag = linePart.IndexOf(':') <= 0;
                // A string with a colon after its first character is compared as prefix + ":" +
                // string against prefix + ":" + namespaceUri. Both sides carry the same prefix, so
                // either branch returns true only when the string equals namespaceUri.
                local = !flag ? (this.prefix + ":" + linePart).Equals(this.prefix + ":" + this.namespaceUri) : linePart.Equals(this.namespaceUri);
            }
            else
            {
                local = base.Equals(obj);
            }
            return local;
        }

        public override int GetHashCode()
        {
            int local = base.GetHashCode();
            return local;
        }

        public override string ToString()
        {
            TextBuilder builder = new TextBuilder();
            builder.UC("");
            // When the prefix is exactly "xmlns", no ":" + prefix piece is passed to UC. Only the
            // quoted URI piece follows.
            if (!this.prefix.Equals("xmlns"))
            {
                builder.UC(":" + this.prefix);
            }
            builder.UC("=\"" + this.namespaceUri + "\"");
            return builder.ToString();
        }

        public override object Clone()
        {
            object local = this.MemberwiseClone();
            return local;
        }
    }
}
