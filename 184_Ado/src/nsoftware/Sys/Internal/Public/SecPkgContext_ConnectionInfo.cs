/*
 * Schannel connection info: the protocol, then the cipher, hash and key exchange algorithm
 * identifiers, each followed by its strength in bits.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct SecPkgContext_ConnectionInfo {
        
        public uint dwProtocol;
        
        public ushort aiCipher;
        
        public uint dwCipherStrength;
        
        public ushort aiHash;
        
        public uint dwHashStrength;
        
        public ushort aiExch;
        
        public uint dwExchStrength;
    }
}
