using System;

namespace App.Records
{
    /// <summary>
    /// Wrapper for the Uri object.
    /// </summary>
    class UriParts
    {
        /// <summary>
        /// Initializes a new instance of the UriParts class.
        /// </summary>
        public UriParts(string uriString)
        {
            // Throws ArgumentNullException for null and UriFormatException for malformed or
            // relative strings, so every instance holds an absolute URI.
            uri = new Uri(uriString);
        }

        /// <summary>
        /// Uri instance
        /// </summary>
        private Uri uri;

        /// <summary>
        /// A string that contains the host component of this instance.
        /// </summary>
        public string GetHost()
        {
            return uri.Host;
        }

        /// <summary>
        /// Gets the absolute path of the URI.
        /// </summary>
        public string GetAbsolutePath()
        {
            return uri.AbsolutePath;
        }

        /// <summary>
        /// Local operating-system representation of a file name.
        /// </summary>
        public string GetLocalPath()
        {
            return uri.LocalPath;
        }

        /// <summary>
        /// The port number of this instance.
        /// </summary>
        public int GetPort()
        {
            return uri.Port;
        }

        /// <summary>
        /// A string containing the scheme name for this URI.
        /// </summary>
        public string GetScheme()
        {
            return uri.Scheme;
        }

        /// <summary>
        /// Whether the port of this instance is the default one for its scheme.
        /// </summary>
        public bool IsDefaultPort()
        {
            return uri.IsDefaultPort;
        }
    }
}
