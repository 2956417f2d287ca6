/*
 * Entry option bit flags, each a distinct power of two from 1 to 65536, so any combination can be
 * formed with bitwise OR and tested with AND.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryOptions
	{
		RASEO_UseCountryAndAreaCodes = 1,
		/// <summary>
		/// Takes 2 implicitly, one more than UseCountryAndAreaCodes; inserting a member before it
		/// would shift this value.
		/// </summary>
		RASEO_SpecificIpAddr,
		RASEO_SpecificNameServers = 4,
		RASEO_IpHeaderCompression = 8,
		RASEO_RemoteDefaultGateway = 16,
		RASEO_DisableLcpExtensions = 32,
		RASEO_TerminalBeforeDial = 64,
		RASEO_TerminalAfterDial = 128,
		RASEO_ModemLights = 256,
		RASEO_SwCompression = 512,
		RASEO_RequireEncryptedPw = 1024,
		RASEO_RequireMsEncryptedPw = 2048,
		RASEO_RequireDataEncryption = 4096,
		RASEO_NetworkLogon = 8192,
		RASEO_UseLogonCredentials = 16384,
		RASEO_PromoteAlternates = 32768,
		RASEO_SecureLocalFiles = 65536
	}
}
