namespace UriHelpers {
    internal class UriInfo {
        private System.Uri uri;
        public UriInfo(string address) {
            // The address is parsed once here, so a null address throws ArgumentNullException and
            // a malformed or relative one throws UriFormatException; every getter then reads the
            // same parsed Uri.
            uri = new System.Uri(address);
        }
        public string GetHost() {
            string host = uri.Host;
            return host;
        }
        public string GetAbsolutePath() {
            string absolutePath = uri.AbsolutePath;
            return absolutePath;
        }
        public string GetLocalPath() {
            string localPath = uri.LocalPath;
            return localPath;
        }
        public int GetPort() {
            int port = uri.Port;
            return port;
        }
        public string GetScheme() {
            string scheme = uri.Scheme;
            return scheme;
        }
        /// <summary>
        /// True when no port was written or the written port equals the scheme's default, for
        /// example 443 for https.
        /// </summary>
        public bool IsDefaultPort() {
            bool isDefaultPort = uri.IsDefaultPort;
            return isDefaultPort;
        }
    }
}
