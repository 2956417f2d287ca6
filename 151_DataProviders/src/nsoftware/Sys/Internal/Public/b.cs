/*
 * Declares managed mirrors of native Windows layouts for certificate and message cryptography, CNG
 * key handling, Remote Access Service dialing and identifiers, plus the enum values those native
 * calls exchange. Larger structs embed smaller ones by value, as CERT_INFO embeds CRYPT_BLOB,
 * CRYPT_ALGORITHM_IDENTIFIER and CERT_PUBLIC_KEY_INFO, so changing an inner struct shifts every
 * outer offset. The structs rely on C#'s default sequential layout, so field order is the memory
 * order that native code reads. Pointer and IntPtr fields hold raw addresses that are valid only
 * while the memory behind them lives.
 */
namespace nsoftware.Sys.Internal.Public {
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	/// <summary>
	/// EditorBrowsable(Never) only hides the type from IntelliSense. cbBuffer gives the byte length
	/// of the memory at pvBuffer, and NCryptBufferDesc points at an array of these entries.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct BCryptBuffer {
		public uint cbBuffer;
		public uint BufferType;
		public IntPtr pvBuffer;
	}
	/// <summary>
	/// Marshals as 1 + 1 + 2 + 4 = 8 bytes, and the int starts at offset 4 with no padding.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct BLOBHEADER {
		internal byte bType;
		internal byte bVersion;
		internal short reserved;
		internal int aiKeyAlg;
	}
	/// <summary>
	/// Under the Win32 convention, cbSize holds the struct's own size. Declaring the void* field
	/// requires compiling with unsafe code enabled.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_CHAIN_POLICY_STATUS {
		public int cbSize;
		public uint dwError;
		public uint lChainIndex;
		public uint lElementIndex;
		public unsafe void* pvExtraPolicyStatus;
	}
	/// <summary>
	/// pbCertEncoded points at cbCertEncoded bytes of encoded certificate, and pCertInfo points at
	/// its parsed fields. Dereferencing either one needs an unsafe context and is valid only while
	/// that memory lives.
	/// </summary>
	internal struct CERT_CONTEXT {
		public int dwCertEncodingType;
		public unsafe byte* pbCertEncoded;
		public uint cbCertEncoded;
		public unsafe CERT_INFO* pCertInfo;
		public unsafe void* hCertStore;
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_EXTENSION {
		public unsafe byte* pszObjId;
		public bool fCritical;
		public CRYPT_BLOB Value;
	}
	/// <summary>
	/// rgExtension points at cExtension consecutive CERT_EXTENSION entries, so with cExtension 3
	/// the valid elements are rgExtension[0] to rgExtension[2]. NotBefore and NotAfter are split
	/// 64-bit times, as described on MYFILETIME.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_INFO {
		public uint dwVersion;
		public CRYPT_BLOB SerialNumber;
		public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
		public CRYPT_BLOB Issuer;
		public MYFILETIME NotBefore;
		public MYFILETIME NotAfter;
		public CRYPT_BLOB Subject;
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		public CRYPT_BIT_BLOB IssuerUniqueId;
		public CRYPT_BIT_BLOB SubjectUniqueId;
		public uint cExtension;
		public unsafe CERT_EXTENSION* rgExtension;
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_PUBLIC_KEY_INFO {
		public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		public CRYPT_BIT_BLOB PublicKey;
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_REQUEST_INFO {
		public int dwVersion;
		public CRYPT_BLOB Subject;
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		public int cAttribute;
		public unsafe void* rgAttribute;
	}
	internal struct CERT_TRUST_STATUS {
		public int dwErrorStatus;
		public int dwInfoStatus;
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CRYPT_ALGORITHM_IDENTIFIER {
		public unsafe byte* pszObjId;
		public CRYPT_BLOB Parameters;
	}
	/// <summary>
	/// cUnusedBits counts the unused bits in the last byte. A 20-bit value needs cbData 3 with
	/// cUnusedBits 4, since 3 × 8 − 20 = 4.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CRYPT_BIT_BLOB {
		public int cbData;
		public unsafe byte* pbData;
		public int cUnusedBits;
	}
	/// <summary>
	/// Unlike CRYPT_BIT_BLOB, pbData here is an IntPtr, so reading the cbData bytes needs
	/// Marshal.Copy or a cast to byte*.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CRYPT_BLOB {
		public int cbData;
		public IntPtr pbData;
	}
	/// <summary>
	/// Each count pairs with the array after it: cMsgCert entries in MessageCerts, MessageCrlCount
	/// in MessageCrls, cAuthAttr in rgAuthAttr and cUnauthAttr in rgUnauthAttr.
	/// </summary>
	internal struct CRYPT_SIGN_MESSAGE_PARA {
		public int cbSize;
		public int dwMsgEncodingType;
		public unsafe CERT_CONTEXT* pSigningCert;
		public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
		public unsafe void* pvHashAuxInfo;
		public int cMsgCert;
		public unsafe CERT_CONTEXT** MessageCerts;
		public int MessageCrlCount;
		public unsafe void** MessageCrls;
		public int cAuthAttr;
		public unsafe void* rgAuthAttr;
		public int cUnauthAttr;
		public unsafe void* rgUnauthAttr;
		public int dwFlags;
		public int dwInnerContentType;
	}
	/// <summary>
	/// pfnGetSignerCertificate marshals as a native function pointer. The delegate instance must
	/// stay referenced for as long as native code may call it, or the garbage collector can reclaim
	/// it.
	/// </summary>
	internal struct CRYPT_VERIFY_MESSAGE_PARA {
		public int cbSize;
		public int dwMsgAndCertEncodingType;
		public IntPtr hCryptProv;
		public SystemCrypto.CryptGetSignerCertificateCallbackDelegate pfnGetSignerCertificate;
		public IntPtr pvGetArg;
	}
	/// <summary>
	/// Members take the implicit values 0 to 3, so ET_None is also default(EncryptionTypes).
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EncryptionTypes {
		ET_None,
		ET_Require,
		ET_RequireMax,
		ET_Optional
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryFramingProtocols {
		RASFP_Ppp = 1,
		RASFP_Slip = 2,
		RASFP_Ras = 4
	}
	/// <summary>
	/// Each member is one distinct bit, so options combine with bitwise OR: RASEO_SpecificIpAddr |
	/// RASEO_SpecificNameServers = 2 | 4 = 6. The highest member, 0x10000, is bit 16.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryOptions {
		RASEO_UseCountryAndAreaCodes = 1,
		RASEO_SpecificIpAddr = 2,
		RASEO_SpecificNameServers = 4,
		RASEO_IpHeaderCompression = 8,
		RASEO_RemoteDefaultGateway = 0x10,
		RASEO_DisableLcpExtensions = 0x20,
		RASEO_TerminalBeforeDial = 0x40,
		RASEO_TerminalAfterDial = 0x80,
		RASEO_ModemLights = 0x100,
		RASEO_SwCompression = 0x200,
		RASEO_RequireEncryptedPw = 0x400,
		RASEO_RequireMsEncryptedPw = 0x800,
		RASEO_RequireDataEncryption = 0x1000,
		RASEO_NetworkLogon = 0x2000,
		RASEO_UseLogonCredentials = 0x4000,
		RASEO_PromoteAlternates = 0x8000,
		RASEO_SecureLocalFiles = 0x10000
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryProtocols {
		RASNP_NetBEUI = 1,
		RASNP_Ipx = 2,
		RASNP_Ip = 4
	}
	/// <summary>
	/// Values 1 to 4 are consecutive, not single bits, so combining them gives misleading results:
	/// RASET_Phone | RASET_Vpn = 3, the same value as RASET_Direct.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryTypes {
		RASET_Phone = 1,
		RASET_Vpn = 2,
		RASET_Direct = 3,
		RASET_Internet = 4
	}
	/// <summary>
	/// Marshals as 4 + 2 + 2 + 8 = 16 bytes, with Data8 supplying the last eight bytes.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct GUID {
		public int Data1;
		public short Data2;
		public short Data3;
		public GUIDData Data8;
	}
	/// <summary>
	/// Eight separate byte fields give a fixed 8-byte run without an array, so no MarshalAs is
	/// needed and every field stays blittable.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct GUIDData {
		public byte head;
		public byte byte1;
		public byte byte2;
		public byte byte3;
		public byte byte4;
		public byte byte5;
		public byte byte6;
		public byte byte7;
	}
	/// <summary>
	/// Two private ints, 8 bytes in all. No members read or write them, so values arrive through
	/// marshaling or memory copies.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct LUID {
		private int LowPart;
		private int HighPart;
	}
	/// <summary>
	/// Splits a 64-bit value into two uint halves. The full value is ((ulong)dwHighDateTime
	/// &lt;&lt; 32) | dwLowDateTime, so a high half of 1 and a low half of 2 give 4294967298.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct MYFILETIME {
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}
	/// <summary>
	/// The three IntPtr fields are 4 bytes each in a 32-bit process and 8 bytes each in a 64-bit
	/// one, so the struct's size, and any dwSize set from it, differs by bitness.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct MY_RASDIALDLG {
		public int dwSize;
		public IntPtr hwndOwnder;
		public int dwFlags;
		public int DialogX;
		public int DialogY;
		public int dwSubEntry;
		public int dwError;
		public IntPtr reserved1;
		public IntPtr reserved2;
	}
	/// <summary>
	/// The pfnStreamOutput delegate follows the same lifetime rule as the delegate in
	/// CRYPT_VERIFY_MESSAGE_PARA.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct NCRYPT_PROTECT_STREAM_INFO {
		public WinSSL.PFNCryptStreamOutputCallbackDelegate pfnStreamOutput;
		public IntPtr pvCallbackCtxt;
	}
	/// <summary>
	/// pBuffers points at cBuffers consecutive BCryptBuffer entries.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct NCryptBufferDesc {
		public uint ulVersion;
		public uint cBuffers;
		public unsafe BCryptBuffer* pBuffers;
	}
	/// <summary>
	/// The two LPWStr strings make this struct non-blittable. When copying, the marshaler converts
	/// between .NET strings and null-terminated UTF-16 pointers.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct NCryptKeyName {
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszAlgid;
		public uint dwLegacyKeySpec;
		public uint dwFlags;
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum NodeTypes {
		BROADCAST_NODETYPE = 1,
		PEER_TO_PEER_NODETYPE = 2,
		MIXED_NODETYPE = 4,
		HYBRID_NODETYPE = 8
	}
	/// <summary>
	/// Members without explicit values count up from the previous one: RASCS_OpenPort is 0 and
	/// RASCS_SubEntryDisconnected is 23. RASCS_PAUSED and RASCS_DONE reuse 4096 and 8192, so
	/// Enum.ToString on those values may return either name.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASCONNSTATE {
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
		/// <summary>
		/// Counting restarts here: RASCS_RetryAuthentication, RASCS_CallbackSetByCaller and
		/// RASCS_PasswordExpired become 4097, 4098 and 4099, and RASCS_Disconnected becomes 8193.
		/// </summary>
		RASCS_Interactive = 4096,
		RASCS_RetryAuthentication,
		RASCS_CallbackSetByCaller,
		RASCS_PasswordExpired,
		RASCS_Connected = 8192,
		RASCS_Disconnected,
		RASCS_PAUSED = 4096,
		RASCS_DONE = 8192
	}
	/// <summary>
	/// These are bit flags, so RASCM_UserName | RASCM_Password = 3.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASCREDMASK {
		RASCM_UserName = 1,
		RASCM_Password = 2,
		RASCM_Domain = 4
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct RASIPADDR {
		public byte FirstOctet;
		public byte SecondOctet;
		public byte ThirdOctet;
		public byte FourthOctet;
	}
	/// <summary>
	/// RASCN_All is 0xF = 1 | 2 | 4 | 8, which is all four other members at once.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASNOTIFICATION {
		RASCN_Connection = 1,
		RASCN_Disconnection = 2,
		RASCN_BandwidthAdded = 4,
		RASCN_BandwidthRemoved = 8,
		RASCN_All = 0xF
	}
	/// <summary>
	/// Fourteen single-bit options from 0x1 to 0x2000, combined with bitwise OR.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RDEOptions {
		RDEOPT_UsePrefixSuffix = 1,
		RDEOPT_PausedStates = 2,
		RDEOPT_IgnoreModemSpeaker = 4,
		RDEOPT_SetModemSpeaker = 8,
		RDEOPT_IgnoreSoftwareCompression = 0x10,
		RDEOPT_SetSoftwareCompression = 0x20,
		RDEOPT_DisableConnectedUI = 0x40,
		RDEOPT_DisableReconnectUI = 0x80,
		RDEOPT_DisableReconnect = 0x100,
		RDEOPT_NoUser = 0x200,
		RDEOPT_PauseOnScript = 0x400,
		RDEOPT_Router = 0x800,
		RDEOPT_CustomDial = 0x1000,
		RDEOPT_UseCustomScripting = 0x2000
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct RSAPUBKEY {
		public int magic;
		public int bitlen;
		public int pubexp;
	}
	/// <summary>
	/// Matches the three-int RAS dial callback. An instance handed to native code needs the same
	/// lifetime care as the delegate fields above.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal delegate void RasDialFunc(int unMsg, int rasconnstate, int dwError);
}
