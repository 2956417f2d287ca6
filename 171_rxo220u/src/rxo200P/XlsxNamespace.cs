/*
 * Holds an XML namespace as a URI and a prefix, and renders it as attribute text. Equality with a
 * string compares that string with the URI. ToString writes ":prefix" unless the prefix is
 * "xmlns", then the quoted URI. For example, prefix "x" and URI "u" give :x="u", while prefix
 * "xmlns" gives ="u". The hash code comes from the base class.
 */
using System;

namespace rxo200P
{
    internal class XlsxNamespace : XlsxWorkbookElement
    {
        private string uri;

        private string prefix;

        public XlsxNamespace()
          : this("", "")
        {
        }

        public XlsxNamespace(string uri, string prefix)
        {
            this.uri = uri;
            this.prefix = prefix;
        }

        public override bool Equals(object obj)
        {
            if (obj is string)
            {
                string text = (string)obj;
                if (text.IndexOf(":") > 0)
                {
                    // Both sides get the same prefix and colon added, so this still compares the
                    // text with the URI.
                    return ((this.prefix + ":") + text).Equals((this.prefix + ":") + this.uri);
                }
                return text.Equals(this.uri);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            iPT builder = new iPT();
            builder.bz("");
            if (!this.prefix.Equals("xmlns"))
            {
                builder.bz(":" + this.prefix);
            }
            builder.bz("=\"" + this.uri + "\"");
            return builder.ToString();
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
