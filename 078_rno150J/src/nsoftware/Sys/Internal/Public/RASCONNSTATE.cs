/*
 * Connection states: ordinary progress states count up from 0 to 23, paused states start at 0x1000
 * and final states at 0x2000.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
  internal enum RASCONNSTATE
  {
    RASCS_OpenPort = 0,    
    RASCS_PortOpened,
    RASCS_ConnectDevice,
    RASCS_DeviceConnected,
    RASCS_AllDevicesConnected,
    RASCS_Authenticate,
    RASCS_AuthNotify,
    RASCS_AuthRetry,
    RASCS_AuthCallback,
    RASCS_AuthChangePassword,
    RASCS_AuthProject,
    RASCS_AuthLinkSpeed,
    RASCS_AuthAck,
    RASCS_ReAuthenticate,
    RASCS_Authenticated,
    RASCS_PrepareForCallback,
    RASCS_WaitForModemReset,
    RASCS_WaitForCallback,
    RASCS_Projected,
    RASCS_StartAuthentication,
    RASCS_CallbackComplete,
    RASCS_LogonNetwork,
    RASCS_SubEntryConnected,
    RASCS_SubEntryDisconnected,
    /// <summary>
    /// Aliases RASCS_PAUSED, so this and the next three members are 0x1000 to 0x1003; C# allows
    /// this forward reference in an enum.
    /// </summary>
    RASCS_Interactive = RASCS_PAUSED,
    RASCS_RetryAuthentication,
    RASCS_CallbackSetByCaller,
    RASCS_PasswordExpired,
    /// <summary>
    /// Aliases RASCS_DONE, so Connected is 0x2000 and Disconnected follows as 0x2001.
    /// </summary>
    RASCS_Connected = RASCS_DONE,
    RASCS_Disconnected,
    RASCS_PAUSED = 0x1000,
    RASCS_DONE = 0x2000
  }
}
