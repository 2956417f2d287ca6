/*
 * Parses a URI string once and answers host, path, port and scheme queries from that unchanging
 * parsed Uri.
 */
using System;

namespace Addressing
{
    internal class UriInspector
    {
        Uri uri;

        public UriInspector(String uriString)
        {
            // new Uri throws on null, relative or malformed strings, so every instance holds a
            // valid absolute URI.
            uri = new Uri(uriString);
        }

        public string GetHost()
        {
            return uri.Host;
        }

        public string GetAbsolutePath()
        {
            return uri.AbsolutePath;
        }

        public string GetLocalPath()
        {
            return uri.LocalPath;
        }

        public int GetPort()
        {
            return uri.Port;
        }

        public string GetScheme()
        {
          return uri.Scheme;
        }

        public bool IsDefaultPort()
        {
          return uri.IsDefaultPort;
        }

    }
}
