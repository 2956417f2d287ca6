namespace SelneVio.Twitter
{
    using System;

    /// <summary>
    /// Parses the address once in the constructor; every getter reads that single Uri, so the
    /// values always describe the same address.
    /// </summary>
    internal class ParsedUri
    {
        private Uri uri;

        public ParsedUri(string url)
        {
            // Throws on a null, relative or malformed string, so no instance ever holds an
            // unparsed address.
            this.uri = new Uri(url);
        }

        public bool IsDefaultPort()
        {
            bool isDefaultPort = this.uri.IsDefaultPort;
            return isDefaultPort;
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
            // Unlike AbsolutePath, this gives an unescaped path, and for file addresses a local
            // file system path.
            string localPath = this.uri.LocalPath;
            return localPath;
        }
    }
}
