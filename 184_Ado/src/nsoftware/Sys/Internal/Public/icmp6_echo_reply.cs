/*
 * ICMPv6 echo reply with one-byte packing: the source address, a status, and the round-trip time
 * in milliseconds.
 */
namespace nsoftware.Sys.Internal.Public {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Pack=1 removes all padding, so each field starts at the byte right after the previous one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct icmp6_echo_reply {
        
        public ipv6_address_ex Address;
        
        public uint Status;
        
        public uint RoundTripTime;
        
        public IntPtr Data;
    }
}
