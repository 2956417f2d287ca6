/*
 * Parses a URI string once, at construction, and exposes its host, paths, port and scheme through
 * getters that read the same System.Uri.
 */
using System;

namespace EvdeFen.ODBC.Common
{
    internal class UriInfo
    {
        private Uri _uri;

        public UriInfo(string uriString)
        {
            // A null or malformed string throws here, so no instance exists without a parsed URI.
            _uri = new Uri(uriString);
        }

        public string GetHost()
        {
            return _uri.Host;
        }

        public string GetAbsolutePath()
        {
            return _uri.AbsolutePath;
        }

        public string GetLocalPath()
        {
            return _uri.LocalPath;
        }

        public int GetPort()
        {
            return _uri.Port;
        }

        public string GetScheme()
        {
            return _uri.Scheme;
        }

        public bool IsDefaultPort()
        {
            return _uri.IsDefaultPort;
        }
    }
}
