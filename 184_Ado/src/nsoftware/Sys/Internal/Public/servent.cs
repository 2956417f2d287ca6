/*
 * Mirrors the Winsock servent: service name, aliases, port in network byte order, and protocol
 * name.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct servent {
        
        public string name;
        
        public int aliases;
        
        public short port;
        
        public string protocol;
    }
}
