/*
 * Parses a URI string once and exposes its parts through getters on the stored Uri.
 */
namespace Remoting
{
    using System;

    internal class UriInfo
    {
        private Uri uri;

        public UriInfo(string uriString)
        {
            // The Uri constructor throws on null, malformed or relative strings, so each instance
            // holds a parsed absolute URI.
            this.uri = new Uri(uriString);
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
            // Unlike AbsolutePath, this is unescaped, so "/a%20b" becomes "/a b".
            return this.uri.LocalPath;
        }

        public int GetPort()
        {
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
