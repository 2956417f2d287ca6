/*
 * Mirrors the Windows RAS connection states: values 0 to 23 with no gaps, a paused range starting
 * at 4096, and a done range starting at 8192.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal enum RASCONNSTATE {
        
        RASCS_OpenPort = 0,
        
        RASCS_PortOpened = 1,
        
        RASCS_ConnectDevice = 2,
        
        RASCS_DeviceConnected = 3,
        
        RASCS_AllDevicesConnected = 4,
        
        RASCS_Authenticate = 5,
        
        RASCS_AuthNotify = 6,
        
        RASCS_AuthRetry = 7,
        
        RASCS_AuthCallback = 8,
        
        RASCS_AuthChangePassword = 9,
        
        RASCS_AuthProject = 10,
        
        RASCS_AuthLinkSpeed = 11,
        
        RASCS_AuthAck = 12,
        
        RASCS_ReAuthenticate = 13,
        
        RASCS_Authenticated = 14,
        
        RASCS_PrepareForCallback = 15,
        
        RASCS_WaitForModemReset = 16,
        
        RASCS_WaitForCallback = 17,
        
        RASCS_Projected = 18,
        
        RASCS_StartAuthentication = 19,
        
        RASCS_CallbackComplete = 20,
        
        RASCS_LogonNetwork = 21,
        
        RASCS_SubEntryConnected = 22,
        
        RASCS_SubEntryDisconnected = 23,
        
        /// <summary>
        /// 4096 starts the paused range, and RASCS_PAUSED below has the same value, so converting
        /// 4096 to a name can yield either one.
        /// </summary>
        RASCS_Interactive = 4096,
        
        RASCS_RetryAuthentication = 4097,
        
        RASCS_CallbackSetByCaller = 4098,
        
        RASCS_PasswordExpired = 4099,
        
        /// <summary>
        /// 8192 starts the done range and equals RASCS_DONE; 8193 is the only other value in that
        /// range.
        /// </summary>
        RASCS_Connected = 8192,
        
        RASCS_Disconnected = 8193,
        
        /// <summary>
        /// An alias rather than a new state: with these values, 4096 to 4099 lie at or above it and
        /// below RASCS_DONE.
        /// </summary>
        RASCS_PAUSED = 4096,
        
        RASCS_DONE = 8192,
    }
}
