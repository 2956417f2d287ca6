using System;

namespace AttributeFormatters
{
    /// <summary>
    /// Wraps one absolute System.Uri parsed at construction; every getter reads that parsed
    /// instance, so an invalid string fails here rather than later.
    /// </summary>
    class UriInspector
    {
        private System.Uri uri;

        public UriInspector(string uriString)
        {
            // Throws on null, and on a relative or malformed string, because the single-argument
            // constructor requires an absolute URI.
            this.uri = new System.Uri(uriString);
        }
        public string GetHost()
        {
            string host = this.uri.Host;
            return host;
        }
        public string GetAbsolutePath()
        {
            string absolutePath = this.uri.AbsolutePath;
            return absolutePath;
        }
        public string GetLocalPath()
        {
            string localPath = this.uri.LocalPath;
            return localPath;
        }
        public int GetPort()
        {
            int port = this.uri.Port;
            return port;
        }
        public string GetScheme()
        {
            string scheme = this.uri.Scheme;
            return scheme;
        }
        /// <summary>
        /// True when the port was omitted or equals the scheme's default, e.g. 443 for https.
        /// </summary>
        public bool HasDefaultPort()
        {
            bool isDefaultPort = this.uri.IsDefaultPort;
            return isDefaultPort;
        }
    }
}
