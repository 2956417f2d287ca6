/*
 * Connection states: the members up to RASCS_SubEntryDisconnected count up from 0 and end at 23,
 * and a second group starts at 4096, where RASCS_PAUSED sits, and a third at 8192, where
 * RASCS_DONE sits.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASCONNSTATE
	{
		RASCS_OpenPort,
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
		RASCS_Interactive = 4096,
		RASCS_RetryAuthentication = 4097,
		/// <summary>
		/// Implicitly 4098, with RASCS_PasswordExpired at 4099, continuing from
		/// RetryAuthentication.
		/// </summary>
		RASCS_CallbackSetByCaller,
		RASCS_PasswordExpired,
		RASCS_Connected = 8192,
		RASCS_Disconnected = 8193,
		/// <summary>
		/// These are aliases: RASCS_PAUSED equals RASCS_Interactive and RASCS_DONE equals
		/// RASCS_Connected, so a switch cannot list both names of a pair, and ToString may return
		/// either name.
		/// </summary>
		RASCS_PAUSED = 4096,
		RASCS_DONE = 8192
	}
}
