using System;

namespace meltevik
{
    class UriParts
    {
        Uri DataAccessURL;

        public UriParts(string szUri)
        {
            // new Uri throws on null or a relative string; the address must be absolute, so a
            // failed parse stops construction rather than leaving an object without a URL.
            this.DataAccessURL = new Uri(szUri);
        }

        public string GetHost()
        {
            string host = this.DataAccessURL.Host;
            return host;
        }

        public string GetAbsolutePath()
        {
            string szAbsolutePath = this.DataAccessURL.AbsolutePath;
            return szAbsolutePath;
        }

        /// <summary>
        /// LocalPath unescapes percent-encoding, unlike AbsolutePath.
        /// </summary>
        public string GetLocalPath()
        {
            string szLocalPath = this.DataAccessURL.LocalPath;
            return szLocalPath;
        }

        public int GetPort()
        {
            int port = this.DataAccessURL.Port;
            return port;

        }

        public string GetScheme()
        {
            string szScheme = this.DataAccessURL.Scheme;
            return szScheme;
        }

        public bool IsDefaultPort()
        {
            return this.DataAccessURL.IsDefaultPort;
        }
    }
}
