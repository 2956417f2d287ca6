/*
 * Mirrors the Windows RAS_STATS counters for one connection: bytes and frames each way, error
 * counts, compression ratios, speed and duration.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct RasStats {
        
        /// <summary>
        /// Fifteen four-byte ints make 60 bytes, and Windows expects dwSize to hold the structure
        /// size before the call fills in the rest.
        /// </summary>
        public int dwSize;
        
        public int dwBytesXmited;
        
        public int dwBytesRcved;
        
        public int dwFramesXmited;
        
        public int dwFramesRcved;
        
        public int dwCrcErr;
        
        public int dwTimeoutErr;
        
        public int dwAlignmentErr;
        
        public int dwHardwareOverrunErr;
        
        public int dwFramingErr;
        
        public int dwBufferOverrunErr;
        
        public int dwCompressionRatioIn;
        
        public int dwCompressionRatioOut;
        
        public int dwBps;
        
        public int dwConnectDuration;
    }
}
