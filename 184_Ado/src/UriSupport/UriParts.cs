namespace UriSupport {
    using System;
    using System.Security.Authentication;

    /// <summary>
    /// Parses the address once in the constructor; every getter reads that same parsed Uri, so a
    /// malformed address fails here rather than on a later call.
    /// </summary>
    internal class UriParts {
        private Uri uri;

        public UriParts(string address) {
            // Throws on a null or malformed address, or on a relative one, since this constructor
            // expects an absolute URI.
            uri = new Uri(address);
        }

        public string GetHost() {
            string a = uri.Host;
            return a;
        }

        public string GetAbsolutePath() {
            string a = uri.AbsolutePath;
            return a;
        }

        public string GetLocalPath() {
            string a = uri.LocalPath;
            return a;
        }

        /// <summary>
        /// Returns the scheme's default port when none is written, for example 443 for https.
        /// </summary>
        public int GetPort() {
            int a = uri.Port;
            return a;
        }

        public string GetScheme() {
            string a = uri.Scheme;
            return a;
        }

        public bool IsDefaultPort() {
            bool a = uri.IsDefaultPort;
            return a;
        }
    }
}
