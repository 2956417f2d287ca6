using System;
using System.Windows.Forms;
using System.Runtime.Versioning;  
using Microsoft.VisualBasic;

namespace AddInUtilities
{
    internal class UriInfo
    {
        private Uri uri;
        public UriInfo(string url)
        {
            // Throws on a null or malformed string; a relative address is rejected because this
            // constructor expects an absolute URI, so every getter below can assume a parsed
            // absolute address.
            uri = new Uri(url);
        }
        public string GetHost()
        {
            string value = uri.Host;
            return value;
        }
        public string GetAbsolutePath()
        {
            string value = uri.AbsolutePath;
            return value;
        }
        public string GetLocalPath()
        {
            // Unlike AbsolutePath, this is unescaped, so "%20" comes back as a space.
            string value = uri.LocalPath;
            return value;
        }
        public int GetPort()
        {
            // Returns the scheme's default port when the address names none, so 443 appears for a
            // plain https address.
            int value = uri.Port;
            return value;
        }
        public string GetScheme()
        {
            string value = uri.Scheme;
            return value;
        }
        public bool IsDefaultPort()
        {
            bool value = uri.IsDefaultPort;
            return value;
        }
    }
}
