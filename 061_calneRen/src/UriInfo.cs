using System;

namespace calneRen {
    /// <summary>
    /// Wraps one System.Uri parsed at construction; it is never replaced, so every getter reads the
    /// same parsed address.
    /// </summary>
    class UriInfo {
        Uri uri;
        /// <summary>
        /// A null, relative or malformed url throws here, so an instance always holds an absolute
        /// Uri.
        /// </summary>
        public UriInfo(string url) { uri = new Uri(url); }
        public string GetHost() { var r = uri.Host; return r; }
        public string GetAbsolutePath() { var r = uri.AbsolutePath; return r; }
        public string GetLocalPath() { var r = uri.LocalPath; return r; }
        public int GetPort() { var r = uri.Port; return r; }
        public string GetScheme() { var r = uri.Scheme; return r; }
        public bool IsDefaultPort() { var r = uri.IsDefaultPort; return r; }
    }
}
