/*
 * Holds one attribute's local name, namespace URI, prefix and value, and defines how attributes
 * are compared, hashed and printed. Equality with another attribute uses namespace URI and local
 * name only. Equality with a string goes through MatchesName, so the prefix matters only when the
 * string itself has one.
 */
using System;

namespace DataProvider {
	   internal sealed class XmlAttribute : BaseComponent {
        internal string localName;

        internal string namespaceUri;

        internal string prefix;

        internal string value;

        public XmlAttribute(string localName, string namespaceUri, string prefix, string value) {
            this.localName = localName;
            this.namespaceUri = namespaceUri;
            this.prefix = prefix;
            this.value = value;
        }

        public XmlAttribute() {
            localName = "";
            namespaceUri = "";
            prefix = "";
            value = "";
        }

        public string GetLocalName() {
            return localName;
        }

        public string GetNamespaceUri() {
            return namespaceUri;
        }

        public void SetNamespaceUri(string uri) {
            namespaceUri = uri;
        }

        public string GetIsDirectory() {
            return prefix;
        }

        public string GetValue() {
            return value;
        }

        public bool MatchesName(string name) {
            // "x:id" matches only prefix "x" with local name "id", while a plain "id" matches that
            // local name under any prefix. A null name throws.
            if (name.IndexOf(":", StringComparison.Ordinal) > 0) {
                return name.Equals(prefix + ":" + localName);
            }

            return name.Equals(localName);
        }

        public override bool Equals(object other) {
            if (other is string) {
                return MatchesName((string)other);
            }

            if (other is XmlAttribute) {
                XmlAttribute attribute = (XmlAttribute)other;
                return namespaceUri.Equals(attribute.namespaceUri) && localName.Equals(attribute.localName);
            }

            return base.Equals(other);
        }

        public override int GetHashCode() {
            // Hashes the same two fields Equals compares for attributes, so attributes differing
            // only in prefix hash alike.
            return (namespaceUri == null ? 0 : namespaceUri.GetHashCode()) * 31 + (localName == null ? 0 : localName.GetHashCode());
        }

        public override string ToString() {
            TextBuilder2 builder = new TextBuilder2();
            if (prefix.Length > 0) {
                builder.byu(prefix + ":");
            }

            // A value containing a double quote is wrapped in single quotes instead. Local name
            // msg with value say "hi" prints msg='say "hi"'.
            char quote = value.IndexOf("\"", StringComparison.Ordinal) >= 0 ? '\'' : '"';
            object[] parts = new object[] {localName, "=", quote, value, quote};
            builder.byu(string.Concat(parts));
            return builder.d();
        }

        public override object Clone() {
            return MemberwiseClone();
        }
	}
}
