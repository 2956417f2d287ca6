using System;

namespace cso150l
{

    /// <summary>
    /// The object that represents a single prefix/namespace uri pair
    /// </summary>
    internal sealed class XmlNamespacePair : rbr {
        /// <summary>
        /// The namespace URI
        /// </summary>
        private string namespaceUri;

        /// <summary>
        /// The namespace prefix
        /// </summary>
        private string prefix;

        public XmlNamespacePair()
            : this("", "") {
        }

        /// <summary>
        /// Constructs a namespace object
        /// </summary>
        /// <param name="ns">The namespace URI</param>
        /// <param name="nsPrefix">The prefix for the namespace URI</param>
        public XmlNamespacePair(string ns, string nsPrefix)
            : base() {
            this.namespaceUri = ns;
            this.prefix = nsPrefix;
        }

        /// <summary>The Uri associated with this namespace</summary>
        public string GetUri() {
            string a = this.namespaceUri;
            return @a;
        }

        /// <summary>The prefix associated with this namespace</summary>
        public string GetPrefix() {
            string a = this.prefix;
            return @a;
        }

        /// <summary>
        /// Determines if this namespace matches the supplied namespace object
        /// </summary>
        public override bool Equals(object p_obj) {
            string loc_symname;
            bool u;
            bool notString = !(p_obj is string);
            if (!notString) {
            loc_symname = (string)p_obj;
            if (loc_symname.IndexOf(':') > 0) {
                u = (this.prefix + ":" + loc_symname).Equals(this.prefix + ":" + this.namespaceUri);
            } else {
                u = loc_symname.Equals(this.namespaceUri);
            }
            } else u = base.Equals(p_obj);
            return u;
        }

        public override int GetHashCode() {
            int tt_res = base.GetHashCode();
            return tt_res;
        }
        public override string ToString() {
            rKj voff_stringbuilder = new rKj();
            voff_stringbuilder.fR("");
            string tt_res;
            bool isDefaultPrefix = this.prefix.Equals("xmlns");
            if (!isDefaultPrefix) {
            voff_stringbuilder.fR(":" + this.prefix);
            }
            voff_stringbuilder.fR("=\"" + this.namespaceUri + "\"");
            tt_res = voff_stringbuilder.ToString();
            return tt_res;
        }

        /// <summary>
        /// Returns a new namespace object equivalent to this instance
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }

}
