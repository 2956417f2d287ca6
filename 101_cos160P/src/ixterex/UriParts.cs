/*
 * Parses a URI string once at construction and exposes its host, paths, port, scheme and
 * default-port flag through read-only accessors.
 */
using System;

namespace ixterex
{
    class UriParts
    {
        public UriParts(string gt)
        {
            // Throws on null, relative or malformed input, so every instance holds a parsed
            // absolute URI.
            _gt = new Uri(gt);
        }

        Uri _gt;
        public string Host()
        {
            return _gt.Host;
        }
        public string Path()
        {
            return _gt.AbsolutePath;
        }
        public string local()
        {
            return _gt.LocalPath;
        }
        public int port()
        {
            return _gt.Port;
        }
        public string GetProtocol()
        {
            return _gt.Scheme;
        }
        public bool default0()
        {
            return _gt.IsDefaultPort;
        }
    }
}
