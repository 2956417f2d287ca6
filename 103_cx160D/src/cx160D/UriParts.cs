namespace cx160D
{
    using System;

    /// <summary>
    /// Thin wrapper over System.Uri; the address is parsed once in the constructor, so every getter
    /// reads the same parsed result.
    /// </summary>
    internal class UriParts
    {
        private Uri uri;

        public UriParts(string address)
        {
            // Throws UriFormatException for a relative or malformed address and
            // ArgumentNullException for null, so no instance exists without a valid absolute URI.
            this.uri = new Uri(address);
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
            // Returns -1 when the scheme has no known default port and none is given.
            int port = this.uri.Port;
            return port;
        }

        public string GetScheme()
        {
            string scheme = this.uri.Scheme;
            return scheme;
        }

        public bool IsDefaultPort()
        {
            bool isDefaultPort = this.uri.IsDefaultPort;
            return isDefaultPort;
        }
    }
}
