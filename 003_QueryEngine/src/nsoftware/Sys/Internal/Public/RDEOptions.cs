/*
 * Dial option bit flags from 1 to 8192, each a single bit that can be combined with the others.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RDEOptions
	{
		RDEOPT_UsePrefixSuffix = 1,
		/// <summary>
		/// Takes 2 implicitly, following the explicit value 1.
		/// </summary>
		RDEOPT_PausedStates,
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
		RDEOPT_UseCustomScripting = 8192
	}
}
