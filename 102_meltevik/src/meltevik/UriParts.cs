/*
 * Parses a URI string once and serves its parts from that stored System.Uri.
 */
using System;

namespace meltevik
{
    class UriParts
    {
        Uri DataAccessURL;

        public UriParts(string szUri)
        {
            // A null string throws ArgumentNullException, and a malformed or relative one throws
            // UriFormatException, so every instance holds an absolute URI.
            this.DataAccessURL = new Uri(szUri);
        }

        public string GetHost()
        {
            return this.DataAccessURL.Host;
        }

        public string GetAbsolutePath()
        {
            return this.DataAccessURL.AbsolutePath;
        }

        public string GetLocalPath()
        {
            return this.DataAccessURL.LocalPath;
        }

        public int GetPort()
        {
            return this.DataAccessURL.Port;

        }

        public string GetScheme()
        {
            return this.DataAccessURL.Scheme;
        }

        public bool IsDefaultPort()
        {
            return this.DataAccessURL.IsDefaultPort;
        }
    }
}
