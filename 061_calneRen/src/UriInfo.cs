/*
 * Parses a URL string once into a System.Uri and exposes its host, paths, port and scheme through
 * getter methods.
 */
using System;

namespace calneRen {
    class UriInfo {
        Uri uri;
        /// <summary>
        /// The Uri constructor throws on a null, relative or malformed string, so construction
        /// fails before any getter can run.
        /// </summary>
        public UriInfo(string url) { uri = new Uri(url); }
        public string GetHost() { return uri.Host; }
        public string GetAbsolutePath() { return uri.AbsolutePath; }
        public string GetLocalPath() { return uri.LocalPath; }
        public int GetPort() { return uri.Port; }
        public string GetScheme() { return uri.Scheme; }
        public bool IsDefaultPort() { return uri.IsDefaultPort; }
    }
}
