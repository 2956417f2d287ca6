/*
 * Parses a URL once into a System.Uri, then returns its host, path, port and scheme parts from the
 * getters below.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Versioning;  
using Microsoft.VisualBasic;

namespace AddInUtilities
{
    internal class UriInfo
    {
        private Uri uri;
        public UriInfo(string url)
        {
            // Throws on null, relative or malformed input, so a constructed instance always holds
            // an absolute URI.
            uri = new Uri(url);
        }
        public string GetHost()
        {
            return uri.Host;
        }
        public string GetAbsolutePath()
        {
            return uri.AbsolutePath;
        }
        public string GetLocalPath()
        {
            return uri.LocalPath;
        }
        public int GetPort()
        {
            return uri.Port;
        }
        public string GetScheme()
        {
            return uri.Scheme;
        }
        public bool IsDefaultPort()
        {
            return uri.IsDefaultPort;
        }
    }
}
