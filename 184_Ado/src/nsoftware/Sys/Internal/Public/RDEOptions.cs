/*
 * Windows RAS dial option flags, each a distinct power of two from 1 to 8192, combined with
 * bitwise OR into one value.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal enum RDEOptions {
        
        RDEOPT_UsePrefixSuffix = 1,
        
        RDEOPT_PausedStates = 2,
        
        /// <summary>
        /// Ignore and Set options come in adjacent pairs: 4 and 8 for the modem speaker, and 16 and
        /// 32 for software compression.
        /// </summary>
        RDEOPT_IgnoreModemSpeaker = 4,
        
        RDEOPT_SetModemSpeaker = 8,
        
        RDEOPT_IgnoreSoftwareCompression = 16,
        
        RDEOPT_SetSoftwareCompression = 32,
        
        RDEOPT_DisableConnectedUI = 64,
        
        RDEOPT_DisableReconnectUI = 128,
        
        RDEOPT_DisableReconnect = 256,
        
        RDEOPT_NoUser = 512,
        
        RDEOPT_PauseOnScript = 1024,
        
        RDEOPT_Router = 2048,
        
        RDEOPT_CustomDial = 4096,
        
        RDEOPT_UseCustomScripting = 8192,
    }
}
