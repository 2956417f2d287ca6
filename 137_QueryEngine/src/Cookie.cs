/*
 * Holds one cookie's name, value and attributes, and builds one from a header string. Parse takes
 * the first pair from ParameterPair.ParseCookies as the name and value, and looks up expires,
 * domain and path by name. A parsed cookie is marked non-session, while the two-argument
 * constructor yields a session cookie with empty attributes. Equality and hashing use only name,
 * domain and path, so two cookies that differ only in value or expiry compare equal.
 */
using System;

namespace QueryEngine
{
    internal sealed class Cookie : CertificateBase
    {
        private string domain = null;
        private string expires = null;
        private string name = null;
        private string value = null;
        private bool secure = false;
        private string path = null;
        private bool session = false;

        /// <summary>
        /// Returns null when the string yields no pairs. Secure is also set by a direct segment
        /// test: in "id=7; Path=/; Secure" the segment " Secure" trims to a case-insensitive match,
        /// so secure is true whatever ParameterPair reports.
        /// </summary>
        public static Cookie Parse(string elb)
        {
            ExtensionList eml = ParameterPair.ParseCookies(elb);
            if (eml.Count > 0)
            {
                ParameterPair iml = (ParameterPair)eml[0];
                string s7 = iml.GetName();
                string s5 = iml.GetValue();
                string scl = ParameterPair.GetValueByName(eml, "expires");
                string s2 = ParameterPair.GetValueByName(eml, "domain");
                string sip = ParameterPair.GetValueByName(eml, "path");
                bool sky = ParameterPair.HasName(eml, "secure") || Array.Exists(elb.Split(';'),
                    s => string.Equals(s.Trim(), "secure", StringComparison.OrdinalIgnoreCase));
                return new Cookie(s7, s5, scl, s2, sip, sky, false);
            }
            return null;
        }

        public Cookie() : this("", "")
        {
        }

        public Cookie(string elb, string elb2) : this(elb, elb2, "", "", "", false, true)
        {
        }

        /// <summary>
        /// Arguments in order: name, value, expires, domain, path, secure, session.
        /// </summary>
        public Cookie(string elb, string elb2, string elb3, string elb4, string elb5, bool elb6, bool elb7)
        {
            name = elb;
            value = elb2;
            expires = elb3;
            domain = elb4;
            path = elb5;
            secure = elb6;
            session = elb7;
        }

        public string GetName()
        {
            string sra = name;
            return sra;
        }

        public string GetValue()
        {
            string rv = value;
            return rv;
        }

        public string GetExpires()
        {
            string fti = expires;
            return fti;
        }

        public string GetDomain()
        {
            string f8 = domain;
            return f8;
        }

        public string GetPath()
        {
            string fu = path;
            return fu;
        }

        public bool IsSecure()
        {
            bool fc = secure;
            return fc;
        }

        public bool IsSession()
        {
            bool fj = session;
            return fj;
        }

        /// <summary>
        /// A string argument is compared with the name alone, so cookie.Equals("id") holds for any
        /// cookie named id in any domain. A Cookie argument must also match domain and path.
        /// Anything else falls back to the base comparison.
        /// </summary>
        public override bool Equals(object elb)
        {
            bool fb;
            if (elb is string)
            {
                fb = name.Equals(elb);
            }
            else
            {
                if (elb is Cookie)
                {
                    Cookie ds = (Cookie)elb;
                    fb = name.Equals(ds.name) && domain.Equals(ds.domain) && path.Equals(ds.path);
                }
                else
                {
                    fb = base.Equals(elb);
                }
            }
            return fb;
        }

        public override int GetHashCode()
        {
            // The hash comes from the fields Equals compares.
            int x = unchecked(((name == null ? 0 : name.GetHashCode()) * 31 + (domain == null ? 0 : domain.GetHashCode())) * 31 + (path == null ? 0 : path.GetHashCode()));
            return x;
        }

        /// <summary>
        /// Gives only name=value; expiry, domain, path and flags are left out.
        /// </summary>
        public override string ToString()
        {
            string sra = name + "=" + value;
            return sra;
        }

        /// <summary>
        /// Shallow copy of every field, including those declared in the base class.
        /// </summary>
        public override object Clone()
        {
            object rgt = MemberwiseClone();
            return rgt;
        }
    }
}
