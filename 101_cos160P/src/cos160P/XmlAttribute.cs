/*
 * Represents one attribute of an element: its local name, namespace URI, prefix and value, held in
 * internal fields that callers may also set directly. Equality works in two ways. Against a string
 * it matches the written qualified name. Against another XmlAttribute it compares only the
 * namespace URI and local name, and GetHashCode follows this second way. XmlNode.HasAttribute
 * reads these objects through the getters.
 */
using cos160P;
using System;

namespace cos160P
{
    sealed internal class XmlAttribute : XmlItem
    {
        internal string LocalName;
        internal string NamespaceUri;
        internal string Prefix;
        internal string Value;

        public XmlAttribute(string localName, string uri, string prefix, string value)
        {
            this.LocalName = localName;
            this.NamespaceUri = uri;
            this.Prefix = prefix;
            this.Value = value;
        }

        /// <summary>
        /// Empty strings instead of null keep ToString and the string comparisons working on a
        /// default instance.
        /// </summary>
        public XmlAttribute()
        {
            this.LocalName = "";
            this.NamespaceUri = "";
            this.Prefix = "";
            this.Value = "";
        }

        public string GetLocalName()
        {
            string local = this.LocalName;
            return local;
        }

        public string GetPrefix()
        {
            string local = this.Prefix;
            return local;
        }

        public string GetValue()
        {
            string local = this.Value;
            return local;
        }

        public bool MatchesQualifiedName(string qualifiedName)
        {
            bool local;
            // Only a colon after the first character counts as a prefix separator. "x:id" matches
            // when Prefix is "x" and LocalName is "id". "id" matches LocalName alone, whatever the
            // prefix.
            bool flag = qualifiedName.IndexOf(':') <= 0;
            if (!flag)
            {
                local = qualifiedName.Equals(this.Prefix + ":" + this.LocalName);
            }
            else
            {
                local = qualifiedName.Equals(this.LocalName);
            }
            return local;
        }

        public override bool Equals(object obj)
        {
            XmlAttribute attribute;
            bool local;
            bool flag = !(obj is string);
            if (!flag)
            {
                local = this.MatchesQualifiedName((string)obj);
            }
            else
            {
                flag = !(obj is XmlAttribute);
                if (!flag)
                {
                    attribute = (XmlAttribute)obj;
                    // Prefix and Value are ignored, so two attributes that bind the same URI under
                    // different prefixes compare equal.
                    local = this.NamespaceUri.Equals(attribute.NamespaceUri) && this.LocalName.Equals(attribute.LocalName);
                }
                else
                {
                    local = base.Equals(obj);
                }
            }
            return local;
        }

        public override int GetHashCode()
        {
            // A null part counts as 0. The same two fields that Equals compares feed the hash, so
            // attributes that Equals treats as equal hash alike.
            int local = (this.NamespaceUri == null ? 0 : this.NamespaceUri.GetHashCode()) * 31 + (this.LocalName == null ? 0 : this.LocalName.GetHashCode());
            return local;
        }

        public override string ToString()
        {
            TextBuilder builder = new TextBuilder();
            char quote;
            bool flag = this.Prefix.Length <= 0;
            if (!flag)
            {
                builder.UC(this.Prefix + ":");
            }
            // Single quotes are chosen when Value holds a double quote after its first character:
            // a"b becomes id='a"b'. A double quote at index 0 keeps the double-quote delimiter.
            quote = this.Value.IndexOf('"') > 0 ? '\'' : '"';
            object[] obj = new object[5];
            obj[0] = this.LocalName;
            obj[1] = "=";
            obj[2] = quote;
            obj[3] = this.Value;
            obj[4] = quote;
            builder.UC(string.Concat(obj));
            string @string = builder.ToString();
            return @string;
        }

        public override object Clone()
        {
            object local = this.MemberwiseClone();
            return local;
        }
    }
}
