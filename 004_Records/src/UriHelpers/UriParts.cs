/*
 * Parses a URL string once into a System.Uri and exposes its host, paths, port, scheme and
 * default-port flag through getters.
 */
using System;

namespace UriHelpers
{
    class UriParts
    {
        Uri uri;
        public UriParts(String url)
        {
            // A malformed, relative or null string throws here, so no instance ever holds a null
            // uri.
            uri = new Uri(url);
        }



        public String GetHost()
        {
            return uri.Host;
        }
        public String GetAbsolutePath()
        {
            return uri.AbsolutePath;
        }
        public String GetLocalPath()
        {
            return uri.LocalPath;
        }

        public int GetPort()
        {
            return uri.Port;
        }
        public String GetScheme()
        {
            return uri.Scheme;
        }
        public bool IsDefaultPort()
        {
            return uri.IsDefaultPort;
        }
    }
}
