/*
 * Holds the XML declaration's version, encoding and standalone flag, which start as "1.0", "utf-8"
 * and true and return to those values on Reset. DocumentWriter reads them when it starts output.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class XmlDeclaration : AuthenticationBase2
    {
        private String fVersion = "1.0";
        private String fEncoding = "utf-8";
        private bool fStandalone = true;

        public XmlDeclaration()
        {
        }

        public void Reset()
        {
            fVersion = "1.0";
            fEncoding = "utf-8";
            fStandalone = true;
        }

        public String GetVersion()
        {
            String retval = fVersion;
            return retval;
        }

        public String GetEncoding()
        {
            String retval = fEncoding;
            return retval;
        }

        public bool IsStandalone()
        {
            bool retval = fStandalone;
            return retval;
        }

        /// <summary>
        /// An empty version string means no declaration; DocumentWriter then skips writing one.
        /// </summary>
        public bool HasNoVersion()
        {
            bool retval = fVersion.Length <= 0;
            return retval;
        }

        public override object Clone()
        {
            object retval = MemberwiseClone();
            return retval;
        }
    }
}
