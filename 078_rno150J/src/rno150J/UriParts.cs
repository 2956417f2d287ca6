/*
 * Parses a URL string once into a System.Uri and exposes its host, paths, port, scheme and
 * default-port flag through getters that read that stored instance.
 */
using System;
namespace rno150J {
    class UriParts {
        Uri uri;
        public UriParts(string url)
        {
            // A relative, malformed or null string makes this constructor throw, so no object is
            // created.
            this.uri = new Uri(url);
        }
        public string GetHost()
        {
            return this.uri.Host;
        }
        public string GetAbsolutePath()
        {
            return this.uri.AbsolutePath;

        }
        public string GetLocalPath()
        {
            return this.uri.LocalPath;
        }
        public int GetPort()
        {
            return this.uri.Port;
        }
        public string GetScheme()
        {
            return this.uri.Scheme;
        }
        public bool IsDefaultPort()
        {
            return this.uri.IsDefaultPort;
        }
            }
 }
