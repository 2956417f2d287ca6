namespace App.Records {
    using System;
    
    /// <summary>
    /// Wrapper for the .NET <see cref="System.Uri"/> class.
    /// </summary>
    internal class UriAnalyzer {
        
        private System.Uri uri;
        
        /// <summary>
        /// Creates an instance of the uri class.
        /// </summary>
        /// <param name="uriString">The URI to parse.</param>
        public UriAnalyzer(string uriString) {
            // Parsing happens once, here; a null string throws ArgumentNullException and a
            // malformed or relative one throws UriFormatException, so every getter can rely on a
            // parsed absolute URI.
            this.uri = new System.Uri(uriString);
        }
        
        /// <summary>
        /// Gets the <see cref="System.Uri.Host"/> name of the current instance.
        /// </summary>
        /// <returns>
        /// The Host of the current instance.
        /// </returns>
        public string GetHost() {
            return this.uri.Host;
        }
        
        /// <summary>
        /// Gets the absolute path of the current URI.
        /// </summary>
        /// <returns>
        /// The absolute path of this URI.
        /// </returns>
        public string GetAbsolutePath() {
            return this.uri.AbsolutePath;
        }
        
        /// <summary>
        /// Gets a local operating-system representation of a file name.
        /// </summary>
        /// <returns>
        /// A string holding a local operating-system file name.
        /// </returns>
        public string GetLocalPath() {
            // Only file URIs are unescaped into an operating-system path; for any other scheme
            // this gives the same text as the absolute path.
            return this.uri.LocalPath;
        }
        
        /// <summary>
        /// Gets the port number of this URI.
        /// </summary>
        /// <returns>
        /// The port number for this URI.
        /// </returns>
        public int GetPort() {
            // When the text names no port, this is the scheme's default, such as 443 for https, or
            // -1 if the scheme has none.
            return this.uri.Port;
        }
        
        /// <summary>
        /// Gets the scheme name for this URI.
        /// </summary>
        /// <returns>
        /// The scheme for this URI.
        /// </returns>
        public string GetScheme() {
            return this.uri.Scheme;
        }
        
        /// <summary>
        /// Gets whether the scheme-specific port for the current URI is the default port.
        /// </summary>
        /// <returns>
        /// true if the scheme-specific port for this URI is the default port; otherwise, false.
        /// </returns>
        public bool IsDefaultPort() {
            return this.uri.IsDefaultPort;
        }
    }
}
