/*
 * IP header options: time to live, type of service, flags, and OptionsSize bytes of option data at
 * OptionsData.
 */
namespace nsoftware.Sys.Internal.Public {
    using System;

    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct ip_option_information {
        
        public byte Ttl;
        
        public byte Tos;
        
        public byte Flags;
        
        public byte OptionsSize;

        public IntPtr OptionsData;
    }
}
