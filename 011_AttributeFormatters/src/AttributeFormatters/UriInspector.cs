/*
 * Parses a URI string once at construction and answers questions about its parts by reading the
 * stored System.Uri.
 */
using System;

namespace AttributeFormatters
{
    class UriInspector
    {
        private System.Uri uri;

        public UriInspector(string uriString)
        {
            // Throws on null or unparseable input, so every instance holds a parsed URI.
            this.uri = new System.Uri(uriString);
        }
        public string GetHost()
        {
            return this.uri.Host;
        }
        public string GetAbsolutePath()
        {
            return this.uri.AbsolutePath;
        }
        public string GetLocalPath()
        {
            return this.uri.LocalPath;
        }
        public int GetPort()
        {
            // With no explicit port, Uri reports the scheme's default, such as 443 for https.
            return this.uri.Port;
        }
        public string GetScheme()
        {
            return this.uri.Scheme;
        }
        public bool HasDefaultPort()
        {
            return this.uri.IsDefaultPort;
        }
    }
}
