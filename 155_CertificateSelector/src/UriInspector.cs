using System;

namespace CertificateSelector
{
    internal class UriInspector {
        private Uri uri;

        public UriInspector(string uriString) {
            // Throws ArgumentNullException on null and UriFormatException on a malformed or
            // relative string, so a bad address fails here rather than in a later getter.
            uri = new Uri(uriString);
        }
        
        public string GetHost() {
            string host = uri.Host;
            return host;
        }
        
        public string GetAbsolutePath() {
            string absolutePath = uri.AbsolutePath;
            return absolutePath;
        }
        
        /// <summary>
        /// Unlike the absolute path, this is unescaped.
        /// </summary>
        public string GetLocalPath() {
            string localPath = uri.LocalPath;
            return localPath;
        }
        
        /// <summary>
        /// Without an explicit port this yields the scheme's default, e.g. 443 for https.
        /// </summary>
        public int GetPort() {
            int port = uri.Port;
            return port;
        }
        
        public string GetScheme() {
            string scheme = uri.Scheme;
            return scheme;
        }
        
        public bool IsDefaultPort() {
            bool isDefaultPort = uri.IsDefaultPort;
            return isDefaultPort;
        }
   }
}
