using System;

#nullable enable
namespace App.Faults
{
    /// <summary>
    /// Thin wrapper over System.Uri; every getter reads the Uri parsed once in the constructor, so
    /// results never change after construction.
    /// </summary>
    internal class UriParts
    {
        private Uri uri;
        public UriParts(string uriString)
        {
            // Throws UriFormatException for a relative or malformed string and
            // ArgumentNullException for null, so no instance exists without a valid absolute Uri.
            this.uri = new Uri(uriString);
        }
        public string GetHost()
        {
            string host = this.uri.Host;
            return host;
        }

        public string GetAbsolutePath()
        {
            string absolutePath = this.uri.AbsolutePath;
            return absolutePath;
        }

        public string GetLocalPath()
        {
            string localPath = this.uri.LocalPath;
            return localPath;
        }

        public int GetPort()
        {
            // When the string gives no port, this is the scheme's default.
            int port = this.uri.Port;
            return port;
        }
        public string GetScheme()
        {
            string scheme = this.uri.Scheme;
            return scheme;
        }

        public bool HasDefaultPort()
        {
            bool isDefaultPort = this.uri.IsDefaultPort;
            return isDefaultPort;
        }
    }
}
