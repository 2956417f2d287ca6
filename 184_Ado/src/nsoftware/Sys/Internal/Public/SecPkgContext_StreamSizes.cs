/*
 * Schannel stream sizes: a message of up to cbMaximumMessage bytes needs cbHeader before it and
 * cbTrailer after it, so a 5-byte header, 100 bytes of data and a 36-byte trailer take 141 bytes.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct SecPkgContext_StreamSizes {
        
        public int cbHeader;
        
        public int cbTrailer;
        
        public int cbMaximumMessage;
        
        public int cBuffers;
        
        public int cbBlockSize;
    }
}
