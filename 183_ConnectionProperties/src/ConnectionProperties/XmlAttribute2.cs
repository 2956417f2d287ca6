/*
 * Holds one attribute's local name, namespace URI, prefix and value, as built by
 * BinaryDocumentReader. Equality has two meanings. Against a string it compares names. Against
 * another attribute it compares namespace URI and local name, ignoring prefix and value, and the
 * hash code follows that second rule, so equal attributes hash alike.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class XmlAttribute2 : AuthenticationBase2
    {
        internal String LocalName;
        internal String NamespaceUri;
        internal String Prefix;
        internal String Value;

        public XmlAttribute2(String localName, String namespaceUri, String prefix, String value)
        {
            LocalName = localName;
            NamespaceUri = namespaceUri;
            Prefix = prefix;
            Value = value;
        }

        /// <summary>
        /// Every field starts as an empty string rather than null.
        /// </summary>
        public XmlAttribute2()
        {
            LocalName = "";
            NamespaceUri = "";
            Prefix = "";
            Value = "";
        }

        public String GetLocalName()
        {
            String retval = LocalName;
            return retval;
        }

        public String GetNamespaceUri()
        {
            String retval = NamespaceUri;
            return retval;
        }

        public void SetNamespaceUri(String value)
        {
            NamespaceUri = value;
        }

        public String GetPrefix()
        {
            String retval = Prefix;
            return retval;
        }

        public String GetValue()
        {
            String retval = Value;
            return retval;
        }

        public bool MatchesQualifiedName(String name)
        {
            bool retval;
            // A colon after the first character makes the argument a qualified name, compared
            // against prefix plus local name; otherwise only the local name is compared, so "id"
            // also matches an attribute written as "x:id".
            if (name.IndexOf(":", StringComparison.Ordinal) > 0)
            {
                retval = name.Equals(Prefix + ":" + LocalName);
            }
            else
            {
                retval = name.Equals(LocalName);
            }
            return retval;
        }

        public override bool Equals(Object obj)
        {
            bool retval;
            if (obj is String)
            {
                retval = MatchesQualifiedName((String)obj);
            }
            else if (obj is XmlAttribute2)
            {
                XmlAttribute2 other = (XmlAttribute2)obj;
                retval = NamespaceUri.Equals(other.NamespaceUri) && LocalName.Equals(other.LocalName);
            }
            else
            {
                retval = base.Equals(obj);
            }
            return retval;
        }

        public override int GetHashCode()
        {
            int retval = (NamespaceUri == null ? 0 : NamespaceUri.GetHashCode()) * 31 + (LocalName == null ? 0 : LocalName.GetHashCode());
            return retval;
        }

        public override String ToString()
        {
            TextBuilder builder = new TextBuilder();
            if (Prefix.Length > 0)
            {
                builder.Append(Prefix + ":");
            }
            // Single quotes are chosen when the value holds a double quote; example: prefix "x",
            // name "id" and value a"b give x:id='a"b'.
            char quote = Value.IndexOf("\"", StringComparison.Ordinal) >= 0 ? '\'' : '"';
            builder.Append(String.Concat(new object[] { LocalName, "=", quote, Value, quote }));
            String retval = builder.GetText();
            return retval;
        }

        public override object Clone()
        {
            // Shallow copy; every field is a string.
            object retval = MemberwiseClone();
            return retval;
        }
    }
}
