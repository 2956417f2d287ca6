using System;
namespace rno150J {
    class UriParts {
        Uri uri;
        /// <summary>
        /// The System.Uri constructor throws on null or on a relative or malformed address, so a
        /// UriParts object always wraps a parsed absolute address.
        /// </summary>
        public UriParts(string url)
        {
            this.uri = new Uri(url);
        }
        public string GetHost()
        {
            string r = this.uri.Host;
            return r;
        }
        public string GetAbsolutePath()
        {
            string r = this.uri.AbsolutePath;
            return r;

        }
        public string GetLocalPath()
        {
            string r = this.uri.LocalPath;
            return r;
        }
        /// <summary>
        /// Returns the scheme's default port when none is written, or -1 if the scheme has none.
        /// </summary>
        public int GetPort()
        {
            int r = this.uri.Port;
            return r;
        }
        public string GetScheme()
        {
            string r = this.uri.Scheme;
            return r;
        }
        public bool IsDefaultPort()
        {
            bool r = this.uri.IsDefaultPort;
            return r;
        }
            }
 }
