/*
 * Parses a URL once into a System.Uri and exposes its host, paths, port and scheme through getters
 * reading that single parsed instance.
 */
using System;

namespace Util
{
    internal class UriParts
    {
        private System.Uri uri;

        public UriParts(string url)
        {
            // A null, relative or malformed string throws here, so no instance ever holds an
            // unparsed URL.
            this.uri = new System.Uri(url);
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
