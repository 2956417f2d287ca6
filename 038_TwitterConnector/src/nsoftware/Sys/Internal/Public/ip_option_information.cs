/*
 * Mirrors native IP options with time to live, type of service, flags and an options buffer given
 * by size and pointer.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
          
namespace nsoftware.Sys.Internal.Public
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct ip_option_information
    {
        public byte Ttl;
        public byte Tos;
        public byte Flags;
        public byte OptionsSize;
        public IntPtr OptionsData;
    }
}
