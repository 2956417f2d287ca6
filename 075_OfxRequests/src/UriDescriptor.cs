/*
 * Parses a URI string once at construction and hands out its host, paths, port and scheme through
 * read-only getters over the stored System.Uri.
 */
using System;

namespace OfxRequests {
    internal class UriDescriptor {
        private Uri uri;
        internal static char[] PathSeparators;

        /// <summary>
        /// A null, relative or malformed string makes the Uri constructor throw, so no half-built
        /// descriptor exists.
        /// </summary>
        public UriDescriptor(string uriString) {
            uri = new Uri(uriString);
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
