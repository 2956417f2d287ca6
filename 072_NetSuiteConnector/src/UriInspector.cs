using System;

namespace NetSuiteConnector
{
    /// <summary>
    /// Wraps one System.Uri parsed once at construction; every getter reads that same instance, so
    /// results never change after construction.
    /// </summary>
    class UriInspector
    {
        // Constructors

        public UriInspector(string uriString)
        {
            // Throws UriFormatException for relative or malformed text and ArgumentNullException
            // for null, so no inspector exists without an absolute address.
            uri = new System.Uri(uriString);
        }


        // Accessors

        public string GetHost() // Host
        {
            var host = uri.Host; return host;
        }

        public string GetAbsolutePath() // AbsolutePath
        {
            var absolutePath = uri.AbsolutePath; return absolutePath;
        }

        /// <summary>
        /// For file addresses this is the platform path form; for http it matches the unescaped
        /// path.
        /// </summary>
        public string GetLocalPath() // LocalPath
        {
            var localPath = uri.LocalPath; return localPath;
        }

        /// <summary>
        /// Returns the scheme's default port when none is written, e.g. 443 for https.
        /// </summary>
        public int GetPort() // Port
        {
            int port = uri.Port; return port;
        }

        public string GetScheme() // Scheme
        {
            var scheme = uri.Scheme; return scheme;
        }

        public bool IsDefaultPort() // IsDefaultPort
        {
            bool isDefaultPort = uri.IsDefaultPort; return isDefaultPort;
        }


        // Private Fields

        private System.Uri uri;
    }
}
