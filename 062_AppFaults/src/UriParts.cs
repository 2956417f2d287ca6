/*
 * Parses a URI string once in the constructor and exposes its host, paths, port and scheme through
 * read-only getters over that single parsed value.
 */
using System;

#nullable enable
namespace App.Faults
{
    internal class UriParts
    {
        private Uri uri;
        public UriParts(string uriString)
        {
            // Throws on null, relative or malformed input, so every instance holds an absolute
            // URI.
            this.uri = new Uri(uriString);
        }
        public string GetHost()
        {
            return this.uri.Host;
        }

        public string GetAbsolutePath()
        {
            return this.uri.AbsolutePath;
        }

        /// <summary>
        /// Unlike the absolute path, the local path is unescaped, so %20 becomes a space.
        /// </summary>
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

        public bool HasDefaultPort()
        {
            return this.uri.IsDefaultPort;
        }
    }
}
