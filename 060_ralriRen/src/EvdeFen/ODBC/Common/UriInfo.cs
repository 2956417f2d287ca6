using System;

namespace EvdeFen.ODBC.Common
{
    internal class UriInfo
    {
        private Uri _uri;

        public UriInfo(string uriString)
        {
            // Throws on null or on text that is not an absolute URI, so every instance holds a
            // parsed address and the getters never see a null _uri.
            _uri = new Uri(uriString);
        }

        public string GetHost()
        {
            string host = _uri.Host;
            return host;
        }

        public string GetAbsolutePath()
        {
            string absolutePath = _uri.AbsolutePath;
            return absolutePath;
        }

        public string GetLocalPath()
        {
            string localPath = _uri.LocalPath;
            return localPath;
        }

        public int GetPort()
        {
            int port = _uri.Port;
            return port;
        }

        public string GetScheme()
        {
            string scheme = _uri.Scheme;
            return scheme;
        }

        public bool IsDefaultPort()
        {
            bool isDefaultPort = _uri.IsDefaultPort;
            return isDefaultPort;
        }
    }
}
