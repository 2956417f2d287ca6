using System;

namespace UriHelpers
{
    class UriParts
    {
        Uri uri;
        public UriParts(String url)
        {
            // The constructor throws UriFormatException on a malformed or relative address and
            // ArgumentNullException on null, so a usable instance always holds an absolute Uri.
            uri = new Uri(url);
        }



        public String GetHost()
        {
            String host = uri.Host;
            return host;
        }
        public String GetAbsolutePath()
        {
            String absolutePath = uri.AbsolutePath;
            return absolutePath;
        }
        public String GetLocalPath()
        {
            String localPath = uri.LocalPath;
            return localPath;
        }

        /// <summary>
        /// When the address gives no port, Port returns the scheme default, such as 80 for http and
        /// 443 for https.
        /// </summary>
        public int GetPort()
        {
            int port = uri.Port;
            return port;
        }
        public String GetScheme()
        {
            String scheme = uri.Scheme;
            return scheme;
        }
        public bool IsDefaultPort()
        {
            bool isDefaultPort = uri.IsDefaultPort;
            return isDefaultPort;
        }
    }
}
