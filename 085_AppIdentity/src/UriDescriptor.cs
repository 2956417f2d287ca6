using System;

namespace App.Identity
{
    internal class UriDescriptor
    {
        private Uri uri;

        /// <summary>
        /// Only absolute URIs are accepted; null, relative or malformed strings make the Uri
        /// constructor throw.
        /// </summary>
        public UriDescriptor(string uriString)
        {
            this.uri = new Uri(uriString);
            return;
        }

        public string GetHost()
        {
            string result = this.uri.Host;
            return result;
        }

        public string GetAbsolutePath()
        {
            string result = this.uri.AbsolutePath;
            return result;
        }

        /// <summary>
        /// Unlike AbsolutePath, this is unescaped, and file URIs yield an operating-system path.
        /// </summary>
        public string GetLocalPath()
        {
            string result = this.uri.LocalPath;
            return result;
        }

        /// <summary>
        /// Returns -1 when no port is given and the scheme has no default.
        /// </summary>
        public int GetPort()
        {
            int result = this.uri.Port;
            return result;
        }

        public string GetScheme()
        {
            string result = this.uri.Scheme;
            return result;
        }

        public bool IsUsingDefaultPort()
        {
            bool result = this.uri.IsDefaultPort;
            return result;
        }
    }
}
