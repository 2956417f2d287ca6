using System;
using Microsoft.Win32;

namespace rro150C {
    internal class UrlParts {
        private Uri uri;

        /// <summary>
        /// A null url throws ArgumentNullException; a relative or malformed one throws
        /// UriFormatException.
        /// </summary>
        public UrlParts(String url) {
            this.uri = new Uri(url);
        }

        public string GetHost() {
            string r = uri.Host;
            return r;
        }

        public string GetAbsolutePath() {
            string r = uri.AbsolutePath;
            return r;
        }

        /// <summary>
        /// Unlike AbsolutePath, this is unescaped: "/a%20b" becomes "/a b".
        /// </summary>
        public string GetLocalPath() {
            string r = uri.LocalPath;
            return r;
        }

        public int GetPort() {
            int r = uri.Port;
            return r;
        }

        public string GetScheme() {
            string r = uri.Scheme;
            return r;
        }

        public bool IsDefaultPort() {
            bool r = uri.IsDefaultPort;
            return r;
        }
    }
}
