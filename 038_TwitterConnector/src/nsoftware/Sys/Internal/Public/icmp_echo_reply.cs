/*
 * Mirrors a native ICMP echo reply with sender address, status, round-trip time, payload size and
 * pointer, and embedded IP options, in sequential layout.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
          
namespace nsoftware.Sys.Internal.Public
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct icmp_echo_reply
    {
        public int Address;
        public int Status;
        public int RoundTripTime;
        public short DataSize;
        public short Reserved;
        public IntPtr Data;
        public ip_option_information Options;
    }
}
