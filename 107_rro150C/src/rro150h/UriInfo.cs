namespace rro150h
{
    /// <summary>
    /// Parses the address once in the constructor, so each getter only reads the stored System.Uri
    /// and cannot fail later.
    /// </summary>
    internal class UriInfo
    {
        private System.Uri uri;
        public UriInfo (string address) {
            // Throws UriFormatException on a relative or malformed address and
            // ArgumentNullException on null.
            uri = new System.Uri(address);
        }
        public string GetHost () {
            string host = uri.Host;
            return host;
        }
        public string GetAbsolutePath () {
            string path = uri.AbsolutePath;
            return path;
        }
        public string GetLocalPath () {
            string path = uri.LocalPath;
            return path;
        }
        public int GetPort () {
            int port = uri.Port;
            return port;
        }
        public string GetScheme () {
            string scheme = uri.Scheme;
            return scheme;
        }
        public bool IsDefaultPort () {
            bool isDefault = uri.IsDefaultPort;
            return isDefault;
        }
    }
}
