/*
 * Parses an address once into a System.Uri and hands out selected parts of it.
 */
namespace cx160D
{
    using System;

    internal class UriParts
    {
        private Uri uri;

        public UriParts(string address)
        {
            // A malformed or relative address throws here, so each instance always holds a parsed
            // absolute URI.
            this.uri = new Uri(address);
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
            // Unlike AbsolutePath, escapes are decoded: "/a%20b" gives "/a b".
            return this.uri.LocalPath;
        }

        public int GetPort()
        {
            // With no explicit port this is the scheme's default, e.g. 80 for http.
            return this.uri.Port;
        }

        public string GetScheme()
        {
            return this.uri.Scheme;
        }

        public bool IsDefaultPort()
        {
            return this.uri.IsDefaultPort;
        }
    }
}
