namespace nsoftware.Sys.Internal.Public
{
	using System;
#pragma warning disable 1591, 1573, 3021

#if NET45
	using Microsoft.Win32;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
#endif
#if MONO


	using System.Runtime.InteropServices;
#endif
#if (MONO || NET45)
	using System.Security.Permissions;
#endif


#if NET45
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal unsafe delegate void RasDialFunc(int unMsg, int rasconnstate, int dwError);

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum NodeTypes
	{
		BROADCAST_NODETYPE = 1,
		PEER_TO_PEER_NODETYPE = 2,
		MIXED_NODETYPE = 4,
		HYBRID_NODETYPE = 8,
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum RASNOTIFICATION
	{
		RASCN_Connection = 1,
		RASCN_Disconnection = 2,
		RASCN_BandwidthAdded = 4,
		RASCN_BandwidthRemoved = 8,
		RASCN_All = 15,
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum EntryProtocols
	{
		RASNP_NetBEUI = 1,
		RASNP_Ipx = 2,
		RASNP_Ip = 4,
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum EntryFramingProtocols
	{
		RASFP_Ppp = 1,
		RASFP_Slip = 2,
		RASFP_Ras = 4,
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum EntryTypes
	{
		RASET_Phone = 1,
		RASET_Vpn = 2,
		RASET_Direct = 3,
		RASET_Internet = 4,
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum EntryOptions
	{
		RASEO_UseCountryAndAreaCodes = 0x00000001,
		RASEO_SpecificIpAddr = 0x00000002,
		RASEO_SpecificNameServers = 0x00000004,
		RASEO_IpHeaderCompression = 0x00000008,
		RASEO_RemoteDefaultGateway = 0x00000010,
		RASEO_DisableLcpExtensions = 0x00000020,
		RASEO_TerminalBeforeDial = 0x00000040,
		RASEO_TerminalAfterDial = 0x00000080,
		RASEO_ModemLights = 0x00000100,
		RASEO_SwCompression = 0x00000200,
		RASEO_RequireEncryptedPw = 0x00000400,
		RASEO_RequireMsEncryptedPw = 0x00000800,
		RASEO_RequireDataEncryption = 0x00001000,
		RASEO_NetworkLogon = 0x00002000,
		RASEO_UseLogonCredentials = 0x00004000,
		RASEO_PromoteAlternates = 0x00008000,
		RASEO_SecureLocalFiles = 0x00010000,
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum EncryptionTypes
	{
		ET_None = 0,
		ET_Require = 1,
		ET_RequireMax = 2,
		ET_Optional = 3,
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct RASIPADDR
	{
		public byte FirstOctet;
		public byte SecondOctet;
		public byte ThirdOctet;
		public byte FourthOctet;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum RDEOptions
	{
		RDEOPT_UsePrefixSuffix = 1,
		RDEOPT_PausedStates = 2,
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

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum RASCREDMASK
	{
		RASCM_UserName = 1,
		RASCM_Password = 2,
		RASCM_Domain = 4,
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct MY_RASDIALDLG
	{
		public int dwSize;
		public IntPtr hwndOwnder;
		public int dwFlags;
		public int xDlg;
		public int yDlg;
		public int dwSubEntry;
		public int dwError;
		public IntPtr reserved1;
		public IntPtr reserved2;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal unsafe struct BLOBHEADER
	{
		internal byte bType;
		internal byte bVersion;
		internal short reserved;
		internal int aiKeyAlg;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal unsafe struct RSAPUBKEY
	{
		public int magic;
		public int bitlen;
		public int pubexp;
	}



	// certificate structures
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CRYPT_BLOB
	{
		public int cbData;
		public IntPtr pbData;
	}
	internal unsafe struct CERT_CONTEXT
	{
		public int dwCertEncodingType;
		public byte* pbCertEncoded;
		public uint cbCertEncoded;
		public CERT_INFO* pCertInfo;
		public void* hCertStore;
	}
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CERT_REQUEST_INFO
	{
		public int dwVersion;
		public CRYPT_BLOB Subject;
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		public int cAttribute;
		public unsafe void* rgAttribute;
	}
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal unsafe struct CERT_PUBLIC_KEY_INFO
	{
		public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		public CRYPT_BIT_BLOB PublicKey;
	}
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal unsafe struct CERT_CHAIN_POLICY_STATUS
	{
		public int cbSize;
		public uint dwError;
		public uint lChainIndex;
		public uint lElementIndex;
		public void* pvExtraPolicyStatus;
	}
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CERT_EXTENSION
	{
		public unsafe byte* pszObjId;
		public bool fCritical;
		public CRYPT_BLOB Value;
	}
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CERT_INFO
	{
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
	internal struct CRYPT_VERIFY_MESSAGE_PARA
	{
		public int cbSize;
		public int dwMsgAndCertEncodingType;
		public IntPtr hCryptProv;
		public SystemCrypto.CryptGetSignerCertificateCallbackDelegate pfnGetSignerCertificate;
		public IntPtr pvGetArg;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct GUID
	{
		public int Data1;
		public short Data2;
		public short Data3;
		public GUIDData Data8;
	}

	internal struct CERT_TRUST_STATUS
	{
		public int dwErrorStatus;
		public int dwInfoStatus;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal unsafe struct CRYPT_ALGORITHM_IDENTIFIER
	{
		public byte* pszObjId;
		public CRYPT_BLOB Parameters;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal unsafe struct CRYPT_BIT_BLOB
	{
		public int cbData;
		public byte* pbData;
		public int cUnusedBits;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct LUID
	{
		int LowPart;
		int HighPart;
	}


	internal struct CRYPT_SIGN_MESSAGE_PARA
	{
		public int cbSize;
		public int dwMsgEncodingType;
		public unsafe CERT_CONTEXT* pSigningCert;
		public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
		public unsafe void* pvHashAuxInfo;
		public int cMsgCert;
		public unsafe CERT_CONTEXT** rgpMsgCert;
		public int cMsgCrl;
		public unsafe void** rgpMsgCrl;
		public int cAuthAttr;
		public unsafe void* rgAuthAttr;
		public int cUnauthAttr;
		public unsafe void* rgUnauthAttr;
		public int dwFlags;
		public int dwInnerContentType;
	} ;


#endif
#if(!MONO)
#if (NET45)
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal struct MYFILETIME
	{
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}
#endif
#endif
}
