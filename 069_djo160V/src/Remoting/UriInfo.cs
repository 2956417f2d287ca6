namespace Remoting
{
    using System;

    /// <summary>
    /// Wraps one System.Uri parsed once at construction; every getter reads that instance, so
    /// results never change after the constructor returns.
    /// </summary>
    internal class UriInfo
    {
        private Uri uri;

        public UriInfo(string uriString)
        {
            // Throws on null (ArgumentNullException) or text that is not a valid absolute URI
            // (UriFormatException), so no instance exists with an unparsed address.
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
            // For an address without an explicit port this is the scheme's default, e.g. 80 for
            // http.
            int port = this.uri.Port;
            return port;
        }

        public string GetScheme()
        {
            string scheme = this.uri.Scheme;
            return scheme;
        }

        public bool IsDefaultPort()
        {
            bool isDefaultPort = this.uri.IsDefaultPort;
            return isDefaultPort;
        }
    }
}
