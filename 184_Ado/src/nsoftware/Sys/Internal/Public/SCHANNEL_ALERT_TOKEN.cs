/*
 * Mirrors the Schannel alert token (token type, TLS alert type and alert number), which Windows
 * passes through ApplyControlToken.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct SCHANNEL_ALERT_TOKEN {
        
        public uint dwTokenType;
        
        public uint dwAlertType;
        
        public uint dwAlertNumber;
    }
}
