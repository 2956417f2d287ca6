namespace UriHelpers {
    internal class UriInfo {
        private System.Uri uri;
        public UriInfo(string address) {
            // The string must be an absolute URI; a null, relative or malformed one makes the
            // constructor throw.
            uri = new System.Uri(address);
        }
        public string GetHost() {
            return uri.Host;
        }
        public string GetAbsolutePath() {
            // The path stays percent-escaped here, unlike GetLocalPath, which unescapes it and
            // gives an operating-system path for file URIs.
            return uri.AbsolutePath;
        }
        public string GetLocalPath() {
            return uri.LocalPath;
        }
        public int GetPort() {
            // With no explicit port, this gives the scheme's default, e.g. 443 for https.
            return uri.Port;
        }
        public string GetScheme() {
            return uri.Scheme;
        }
        public bool IsDefaultPort() {
            return uri.IsDefaultPort;
        }
    }
}
