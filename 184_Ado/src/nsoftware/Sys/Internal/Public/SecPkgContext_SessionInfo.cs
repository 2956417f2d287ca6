/*
 * Schannel session info: flags, plus cbSessionId bytes of session identifier reached through
 * rgbSessionid.
 */
namespace nsoftware.Sys.Internal.Public {
    using System;

    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct SecPkgContext_SessionInfo {
        
        public uint dwFlags;
        
        public uint cbSessionId;
        
        public IntPtr rgbSessionid;
    }
}
