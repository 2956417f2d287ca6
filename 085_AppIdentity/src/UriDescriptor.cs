/*
 * Parses a URI string once at construction and exposes its scheme, host, port and paths through
 * getters over the stored Uri.
 */
using System;

namespace App.Identity
{
    internal class UriDescriptor
    {
        private Uri uri;

        /// <summary>
        /// new Uri throws for a null, malformed or relative string, so every instance holds an
        /// absolute Uri.
        /// </summary>
        public UriDescriptor(string uriString)
        {
            this.uri = new Uri(uriString);
            return;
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

        /// <summary>
        /// True when the port matches the scheme's default, e.g. 80 for an http URI with no
        /// explicit port.
        /// </summary>
        public bool IsUsingDefaultPort()
        {
            return this.uri.IsDefaultPort;
        }
    }
}
