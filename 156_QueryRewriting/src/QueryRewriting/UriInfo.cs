using System;

namespace QueryRewriting {
    /// <summary> Represents an URI that is constructed by the driver on
    /// behalf of the client. It is not the same as the raw URI provided by
    /// the client.</summary>
    internal class UriInfo {
        /// <summary>Creates a new URI based on the given uri string.</summary>
        /// <param name="uri">The uri string this URI will be constructed from.</param>
        public UriInfo(string uri) {
            this.uri = new System.Uri(uri);
            this.baseurl = uri;
        }

        /// <summary>Gets the hostname of this URI.</summary> 
        public string GetHost() {
            return this.uri.Host;
        }

        /// <summary>Gets the abosolute path of this URI.</summary> 
        public string GetPath() {
            // AbsolutePath is escaped, so it is unescaped here; a bare "/" is then checked against
            // the raw string.
            return setPath(Uri.UnescapeDataString(this.uri.AbsolutePath));
        }

        /// <summary> Gets the local path of this URI.</summary>
        public string GetLocalPath() {
            return setPath(this.uri.LocalPath);
        }

        /// <summary> Gets the TCP port number of this URI.</summary> 
        public int GetPort() {
            return this.uri.Port;
        }

        /// <summary> Gets the scheme name of this URI.</summary> 
        public string GetScheme() {
            return this.uri.Scheme;
        }

        /// <summary> Gets whether the port is default for the coresponding scheme.</summary>
        public bool HasDefaultPort() {
            return this.uri.IsDefaultPort;
        }

        private string setPath(string path) {
            var URIbase = this.baseurl;
            string urPath;

            if (!path.Equals("/")) {
                return path;
            }

            string lowerCaseInput = URIbase.ToLower();
            string lowerCaseAuthority = this.uri.Authority.ToLower();
            
            // Case is lowered on both sides because Uri may change the case of the host.
            int index = lowerCaseInput.IndexOf(lowerCaseAuthority)
            + lowerCaseAuthority.Length;

            if (lowerCaseInput.Substring(index).StartsWith("/")) {
                urPath = "/";
            } else {
                urPath = "";
            }    
            return urPath;
        }

        public string BuildUrl() {
            var URI = string.Format(
                "{0}{1}{2}{3}",
                this.uri.Scheme,
                Uri.SchemeDelimiter,
                this.uri.Authority,
                this.uri.AbsolutePath);
            return URI;
        }

        /// <summary>
        /// Any parse failure yields an empty string instead of an exception.
        /// </summary>
        public static string SafeBuildUrl(string baseurl) {
            string aurl;
            try {
                aurl = new UriInfo(baseurl).BuildUrl();
            } catch (Exception) {
                aurl = "";
            }

            return aurl;
        }

        private Uri uri;

        private readonly string baseurl;
    }
}
