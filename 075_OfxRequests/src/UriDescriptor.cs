using System;

namespace OfxRequests {
    internal class UriDescriptor {
        private Uri uri;
        /// <summary>
        /// Never assigned here; stays null until set elsewhere.
        /// </summary>
        internal static char[] PathSeparators;

        /// <summary>
        /// Parses eagerly, so a null string throws ArgumentNullException and a relative or
        /// malformed address throws UriFormatException here rather than in later getters.
        /// </summary>
        public UriDescriptor(string uriString) {
            uri = new Uri(uriString);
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

        /// <summary>
        /// Returns the scheme's default port when none is written, e.g. 443 for https.
        /// </summary>
        public int GetPort() {
            int port = uri.Port;
            return port;
        }

        public string GetScheme() {
            string scheme = uri.Scheme;
            return scheme;
        }

        public bool IsDefaultPort() {
            bool isDefaultPort = uri.IsDefaultPort;
            return isDefaultPort;
        }
    }
}
