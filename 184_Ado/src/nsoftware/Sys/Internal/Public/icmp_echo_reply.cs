/*
 * Mirrors the Windows ICMP_ECHO_REPLY: IPv4 source address, a status where 0 means success,
 * round-trip milliseconds, DataSize bytes of reply data at Data, and IP options.
 */
namespace nsoftware.Sys.Internal.Public {
    using System;

    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct icmp_echo_reply {
        
        public int Address;
        
        public int Status;
        
        public int RoundTripTime;
        
        public short DataSize;
        
        public short Reserved;
        
        public IntPtr Data;
        
        public ip_option_information Options;
    }
}
