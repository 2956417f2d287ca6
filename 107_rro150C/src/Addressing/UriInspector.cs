using System;

namespace Addressing
{
    internal class UriInspector
    {
        Uri uri;

        public UriInspector(String uriString)
        {
            // Throws on a null, malformed or relative address, so an instance always wraps a valid
            // absolute Uri.
            uri = new Uri(uriString);
        }

        public string GetHost()
        {
            String value = uri.Host;
            return value;
        }

        public string GetAbsolutePath()
        {
            String value = uri.AbsolutePath;
            return value;
        }

        public string GetLocalPath()
        {
            // Unlike the absolute path, this is unescaped, and for file addresses it is an
            // operating-system path.
            String value = uri.LocalPath;
            return value;
        }

        public int GetPort()
        {
            int value = uri.Port;
            return value;
        }

        public string GetScheme()
        {
          String value = uri.Scheme;
          return value;
        }

        public bool IsDefaultPort()
        {
          bool value = uri.IsDefaultPort;
          return value;
        }

    }
}
