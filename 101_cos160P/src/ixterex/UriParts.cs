using System;

namespace ixterex
{
    class UriParts
    {
        public UriParts(string gt)
        {
            // Throws UriFormatException for a relative or malformed address and
            // ArgumentNullException for null, so an invalid string fails here rather than in the
            // getters.
            _gt = new Uri(gt);
        }

        Uri _gt;
        public string Host()
        {
            var a = _gt.Host;
            return a;
        }
        public string Path()
        {
            var a = _gt.AbsolutePath;
            return a;
        }
        public string local()
        {
            // For a file address this gives the operating system path.
            var a = _gt.LocalPath;
            return a;
        }
        public int port()
        {
            // Holds the scheme's default port when the address names none.
            var a = _gt.Port;
            return a;
        }
        public string GetProtocol()
        {
            var a = _gt.Scheme;
            return a;
        }
        public bool default0()
        {
            var a = _gt.IsDefaultPort;
            return a;
        }
    }
}
