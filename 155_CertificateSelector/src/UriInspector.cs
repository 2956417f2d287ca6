/*
 * Wraps one parsed System.Uri and returns its host, paths, port, scheme and default-port flag on
 * request.
 */
using System;

namespace CertificateSelector
{
    internal class UriInspector {
        private Uri uri;

        public UriInspector(string uriString) {
            // Relative or malformed strings throw here, so every getter works on an absolute URI.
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
