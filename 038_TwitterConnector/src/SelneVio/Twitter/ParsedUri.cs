/*
 * Parses a URL string once into a System.Uri and exposes its port, scheme, host and path parts
 * through getters.
 */
namespace SelneVio.Twitter
{
    using System;

    internal class ParsedUri
    {
        private Uri uri;

        public ParsedUri(string url)
        {
            // Throws for a null, malformed or relative string, so invalid input fails here rather
            // than in the getters.
            this.uri = new Uri(url);
        }

        public bool IsDefaultPort()
        {
            return this.uri.IsDefaultPort;
        }

        public int GetPort()
        {
            return this.uri.Port;
        }

        public string GetScheme()
        {
            return this.uri.Scheme;
        }

        public string GetHost()
        {
            return this.uri.Host;
        }

        public string GetAbsolutePath()
        {
            return this.uri.AbsolutePath;
        }

        /// <summary>
        /// Unlike AbsolutePath, this is unescaped, so "%20" becomes a space.
        /// </summary>
        public string GetLocalPath()
        {
            return this.uri.LocalPath;
        }
    }
}
