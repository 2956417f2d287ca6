/*
 * Parses a URL string once into a System.Uri and reads its host, paths, port and scheme from that
 * stored instance.
 */
namespace App.Reporting
{
    using System;
    using System.Web;
    using System.Xml.XPath;
    internal class UriInspector
    {
        private Uri uri;
        /// <summary>
        /// The Uri constructor throws on null, relative or malformed strings, so every getter works
        /// on a parsed absolute URI.
        /// </summary>
        public UriInspector(string url) { uri = new Uri(url); }
        public string GetHost() { return uri.Host; }
        public string GetAbsolutePath() { return uri.AbsolutePath; }
        public string GetLocalPath() { return uri.LocalPath; }
        public int GetPort() { return uri.Port; }
        public string GetScheme() { return uri.Scheme; }
        public bool IsDefaultPort() { return uri.IsDefaultPort; }
    };
}
