namespace App.Reporting
{
    using System;
    using System.Web;
    using System.Xml.XPath;
    internal class UriInspector
    {
        private Uri uri;
        /// <summary>
        /// Throws UriFormatException for a relative or malformed address, and ArgumentNullException
        /// for null, so every getter can assume an absolute Uri.
        /// </summary>
        public UriInspector(string url) { uri = new Uri(url); }
        public string GetHost() { string host = uri.Host; return host ; }
        public string GetAbsolutePath() { string path = uri.AbsolutePath; return path ; }
        public string GetLocalPath() { string path = uri.LocalPath; return path ; }
        public int GetPort() { int port = uri.Port; return port ; }
        public string GetScheme() { string scheme = uri.Scheme; return scheme ; }
        /// <summary>
        /// Port is -1 when the scheme has no known default and none is given.
        /// </summary>
        public bool IsDefaultPort() { bool isDefault = uri.IsDefaultPort; return isDefault ; }
    };
}
