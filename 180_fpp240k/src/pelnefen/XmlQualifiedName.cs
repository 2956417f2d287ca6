/*
 * Holds an XML name's local part, prefix, namespace and qualified form as public strings, and lets
 * Matches test a given name against those forms and a namespace-joined form built by GetFullUri.
 */
using System;

namespace pelnefen
{
    sealed class XmlQualifiedName
    {
        public String LocalName;
        public String Prefix;
        public String NamespaceUri;
        public String QualifiedName;
        /// <summary>
        /// Every field starts empty rather than null, because GetFullUri reads NamespaceUri.Length.
        /// </summary>
        public XmlQualifiedName()
        {
            this.LocalName = "";
            this.Prefix = "";
            this.NamespaceUri = "";
            this.QualifiedName = "";
        }
        public XmlQualifiedName(String localName)
        {
            this.LocalName = localName;
            this.Prefix = "";
            this.NamespaceUri = "";
            this.QualifiedName = localName;
        }
        public XmlQualifiedName(string prefix, string luri, string uri, string szQName)
        {
            this.LocalName = luri;
            this.Prefix = prefix;
            this.NamespaceUri = uri;
            this.QualifiedName = szQName;
        }
        public String GetFullUri()
        {
            String szURI = this.LocalName;
            // Adds a slash only when the namespace is non-empty and lacks one: "ns" with "item"
            // gives "ns/item", and an empty namespace gives just "item".
            if (this.NamespaceUri.Length > 0 && !this.NamespaceUri.EndsWith("/"))
                szURI = "/" + szURI;
            szURI = this.NamespaceUri + szURI;
            return szURI;
        }

        public bool Matches(string szName)
        {
            // Tries the qualified name, then the local name, then the joined form, and returns
            // true at the first that FeQ.Q accepts.
            if (FeQ.Q(this.QualifiedName, szName) || FeQ.Q(this.LocalName, szName) || FeQ.Q(szName, this.GetFullUri()))
            {
                return true;
            }
            return false;
        }
    }
}
