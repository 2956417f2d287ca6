/*
 * Parses a URL string once into a System.Uri and exposes read-only accessors for its parts.
 */
using System;
using Microsoft.Win32;

namespace rro150C {
    internal class UrlParts {
        private Uri uri;

        /// <summary>
        /// A null string or a malformed or relative URL throws here, so any built instance holds an
        /// absolute URI.
        /// </summary>
        public UrlParts(String url) {
            this.uri = new Uri(url);
        }

        public string GetHost() {
            return uri.Host;
        }

        public string GetAbsolutePath() {
            return uri.AbsolutePath;
        }

        public string GetLocalPath() {
            return uri.LocalPath;
        }

        /// <summary>
        /// With no explicit port, yields the scheme default, e.g. 443 for https.
        /// </summary>
        public int GetPort() {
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
