/*
 * Mirrors the SSPI SEC_CHANNEL_BINDINGS header, which describes initiator, acceptor and
 * application data each by type, byte length and offset.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct SEC_CHANNEL_BINDINGS {
        
        public uint dwInitiatorAddrType;
        
        public uint cbInitiatorLength;
        
        /// <summary>
        /// Offsets count bytes from the start of this header, with the described data placed after
        /// it in the same block.
        /// </summary>
        public uint dwInitiatorOffset;
        
        public uint dwAcceptorAddrType;
        
        public uint cbAcceptorLength;
        
        public uint dwAcceptorOffset;
        
        public uint cbApplicationDataLength;
        
        public uint dwApplicationDataOffset;
    }
}
