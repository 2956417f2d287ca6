/*
 * Parses an address string once into a System.Uri and exposes its host, paths, port, scheme and
 * default-port flag through read-only getters.
 */
namespace rro150h
{
    internal class UriInfo
    {
        private System.Uri uri;
        public UriInfo (string address) {
            // A null address throws ArgumentNullException, and a relative or malformed one throws
            // UriFormatException.
            uri = new System.Uri(address);
        }
        public string GetHost () {
            return uri.Host;
        }
        public string GetAbsolutePath () {
            return uri.AbsolutePath;
        }
        public string GetLocalPath () {
            return uri.LocalPath;
        }
        public int GetPort () {
            // When the address names no port, this is the scheme's default port.
            return uri.Port;
        }
        public string GetScheme () {
            return uri.Scheme;
        }
        public bool IsDefaultPort () {
            return uri.IsDefaultPort;
        }
    }
}
