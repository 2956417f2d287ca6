/*
 * Entry option flags, each a distinct power of two from 0x1 to 0x10000, so a set of options is
 * held as one OR-ed int; without the Flags attribute, ToString on a combined value prints the
 * number.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryOptions
	{
		RASEO_UseCountryAndAreaCodes=0x00000001,
		RASEO_SpecificIpAddr=0x00000002,
		RASEO_SpecificNameServers=0x00000004,
		RASEO_IpHeaderCompression=0x00000008,
		RASEO_RemoteDefaultGateway=0x00000010,
		RASEO_DisableLcpExtensions=0x00000020,
		RASEO_TerminalBeforeDial=0x00000040,
		RASEO_TerminalAfterDial=0x00000080,
		RASEO_ModemLights=0x00000100,
		RASEO_SwCompression=0x00000200,
		RASEO_RequireEncryptedPw=0x00000400,
		RASEO_RequireMsEncryptedPw=0x00000800,
		RASEO_RequireDataEncryption=0x00001000,
		RASEO_NetworkLogon=0x00002000,
		RASEO_UseLogonCredentials=0x00004000,
		RASEO_PromoteAlternates=0x00008000,
		RASEO_SecureLocalFiles=0x00010000
	}
}
