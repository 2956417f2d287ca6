/*
 * Parses a URI string once and returns its host, paths, port and scheme from the parsed
 * System.Uri.
 */
using System;

namespace CertificateSelector
{
    class UriInfo
    {
        Uri uri;
        public UriInfo(string uriString)
        {
            // The Uri constructor throws on null, relative or malformed strings, so an instance
            // only exists for an absolute URI.
            uri = new Uri(uriString);
        }

        public string GetHost()
        {
            string host;
            host = uri.Host;
            return host;
        }
        public string GetAbsolutePath()
        {
            string absolutePath;
            absolutePath = uri.AbsolutePath;
            return absolutePath;
        }
        /// <summary>
        /// Unlike the absolute path, the local path is unescaped, so "/a%20b" is returned as "/a
        /// b".
        /// </summary>
        public string GetLocalPath()
        {
            string localPath;
            localPath = uri.LocalPath;
            return localPath;
        }
        /// <summary>
        /// With no explicit port, Uri supplies the scheme's default, such as 443 for https.
        /// </summary>
        public int GetPort()
        {
            int port;
            port = uri.Port;
            return port;
        }
        public string GetScheme()
        {
            string scheme;
            scheme = uri.Scheme;
            return scheme;
        }
        public bool IsUsingDefaultPort()
        {
            bool isDefaultPort;
            isDefaultPort = uri.IsDefaultPort;
            return isDefaultPort;
        }
    }
}
