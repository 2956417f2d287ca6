/*
 * Parses an address string once into a System.Uri and exposes its host, paths, port, scheme and
 * default-port flag through read-only getters.
 */
namespace UriSupport {
    using System;
    using System.Security.Authentication;

    internal class UriParts {
        private Uri uri;

        public UriParts(string address) {
            // Throws UriFormatException for a malformed or relative address, so construction fails
            // rather than leaving the wrapper without a Uri.
            uri = new Uri(address);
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

        public int GetPort() {
            // When the address gives no port, the scheme's default is returned, such as 80 for
            // http.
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
