/*
 * Holds one XML attribute as a name, namespace URI, prefix and value, all starting as empty
 * strings. Attributes can be compared with a qualified-name string or with another attribute, and
 * can be rendered as attribute text. Equality and the hash code both use only the namespace URI
 * and the name, so they stay consistent with each other.
 */
using System;

namespace rxo200P
{
    internal class XlsxAttribute : XlsxWorkbookElement
    {
        private string name;

        private string namespaceUri;

        private string prefix;

        private string value;

        public XlsxAttribute()
        {
            this.name = "";
            this.namespaceUri = "";
            this.prefix = "";
            this.value = "";
        }

        /// <summary>
        /// A colon after the first character means the text carries a prefix, so it must equal
        /// prefix, colon and name; for example, "x:id" matches prefix "x" and name "id". A leading
        /// colon, as in ":id", has index 0 and is compared with the bare name.
        /// </summary>
        public bool Matches(string qualifiedName)
        {
            if (qualifiedName.IndexOf(":") > 0)
            {
                return qualifiedName.Equals((this.prefix + ":") + this.name);
            }
            return qualifiedName.Equals(this.name);
        }

        /// <summary>
        /// A string argument goes through Matches. Two attributes are equal when their namespace
        /// URI and name match, whatever their prefix and value.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is string)
            {
                return this.Matches((string)obj);
            }
            if (obj is XlsxAttribute)
            {
                XlsxAttribute other = (XlsxAttribute)obj;
                return this.namespaceUri.Equals(other.namespaceUri) && this.name.Equals(other.name);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return (this.namespaceUri == null ? 0 : this.namespaceUri.GetHashCode()) * 31 + (this.name == null ? 0 : this.name.GetHashCode());
        }

        public override string ToString()
        {
            iPT builder = new iPT();
            if (this.prefix.Length > 0)
            {
                builder.bz(this.prefix + ":");
            }
            // The value is wrapped in single quotes when it contains a double quote, so a value of
            // a"b renders as 'a"b'.
            char quote = (this.value.IndexOf("\"") >= 0) ? '\'' : '"';
            object[] parts = new object[5];
            parts[0] = this.name;
            parts[1] = "=";
            parts[2] = quote;
            parts[3] = this.value;
            parts[4] = quote;
            builder.bz(string.Concat(parts));
            return builder.ToString();
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
