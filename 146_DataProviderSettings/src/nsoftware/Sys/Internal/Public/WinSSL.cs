/*
 * Collects named flag and identifier values for certificate, key, secure-channel and
 * data-protection calls, along with delegate types that describe those call signatures and static
 * entry points that pass each call to a member of DataProviderSettings.ADD. A static constructor
 * runs before any static member is first used. It reads Environment.OSVersion.Platform once and
 * binds the delegate fields to different ADD members for WinCE, for Win32Windows and for all other
 * platforms. The static wrapper methods need no setup: each passes its arguments through,
 * sometimes after casting a handle to a CERT_CONTEXT pointer or adding a fixed null or zero
 * argument, and returns ADD's result unchanged. The class holds no instance state.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// EditorBrowsable(Never) hides the class from IntelliSense, and internal limits it to this
	/// assembly, so only code compiled alongside it can reach these members.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class WinSSL
	{
		#region API Constants

		/// <summary>
		/// Each ASC_REQ_ value is a distinct single bit, from 0x1 up to 0x20000, so they combine
		/// with OR; for example, CONFIDENTIALITY | STREAM gives 0x10010.
		/// </summary>
		public const int ASC_REQ_DELEGATE = 0x00000001;
		public const int ASC_REQ_MUTUAL_AUTH = 0x00000002;
		public const int ASC_REQ_REPLAY_DETECT = 0x00000004;
		public const int ASC_REQ_SEQUENCE_DETECT = 0x00000008;
		public const int ASC_REQ_CONFIDENTIALITY = 0x00000010;
		public const int ASC_REQ_USE_SESSION_KEY = 0x00000020;
		public const int ASC_REQ_ALLOCATE_MEMORY = 0x00000100;
		public const int ASC_REQ_USE_DCE_STYLE = 0x00000200;
		public const int ASC_REQ_DATAGRAM = 0x00000400;
		public const int ASC_REQ_CONNECTION = 0x00000800;
		public const int ASC_REQ_EXTENDED_ERROR = 0x00008000;
		public const int ASC_REQ_STREAM = 0x00010000;
		public const int ASC_REQ_INTEGRITY = 0x00020000;
		
		/// <summary>
		/// These are two distinct small values rather than bits, so compare them with equality
		/// instead of masking.
		/// </summary>
		public const int AT_KEYEXCHANGE = 1;
		public const int AT_SIGNATURE = 2;

		/// <summary>
		/// The shift moves a comparison code into the upper 16 bits, which leaves the low bits free
		/// for an info flag in the CERT_FIND_ values below.
		/// </summary>
		public const int CERT_COMPARE_SHIFT = 16;
		public const int CERT_COMPARE_ANY = 0x0000;
		public const int CERT_COMPARE_NAME = 0x0002;
		public const int CERT_COMPARE_NAME_STR_A = 0x0007;
		public const int CERT_COMPARE_NAME_STR_W = 0x0008;
		public const int CERT_FIND_ANY = CERT_COMPARE_ANY;
		/// <summary>
		/// Worked value: (2 &lt;&lt; 16) | 7 = 0x20007. The C# compiler resolves
		/// CERT_INFO_SUBJECT_FLAG even though it is declared further down, because constant order
		/// does not matter when there is no cycle.
		/// </summary>
		public const int CERT_FIND_SUBJECT_NAME = (CERT_COMPARE_NAME << CERT_COMPARE_SHIFT) | CERT_INFO_SUBJECT_FLAG;
		/// <summary>
		/// (7 &lt;&lt; 16) | 7 = 0x70007; the W variant on the next line is (8 &lt;&lt; 16) | 7 =
		/// 0x80007.
		/// </summary>
		public const int CERT_FIND_SUBJECT_STR_A = (CERT_COMPARE_NAME_STR_A << CERT_COMPARE_SHIFT) | CERT_INFO_SUBJECT_FLAG;
		public const int CERT_FIND_SUBJECT_STR_W = (CERT_COMPARE_NAME_STR_W << CERT_COMPARE_SHIFT) | CERT_INFO_SUBJECT_FLAG;

		public const int CERT_COMPARE_SHA1_HASH = 1;
		public const int CERT_COMPARE_MD5_HASH = 4;
		/// <summary>
		/// The hash find types carry no info flag: SHA1 is 1 &lt;&lt; 16 = 0x10000 and MD5 is 4
		/// &lt;&lt; 16 = 0x40000.
		/// </summary>
		public const int CERT_FIND_SHA1_HASH = CERT_COMPARE_SHA1_HASH << CERT_COMPARE_SHIFT;
		public const int CERT_FIND_MD5_HASH = CERT_COMPARE_MD5_HASH << CERT_COMPARE_SHIFT;

		public const int CERT_INFO_SUBJECT_FLAG = 7;
		public const int CERT_KEY_PROV_INFO_PROP_ID = 2;
		public const int CERT_KEY_SPEC_PROP_ID = 6;
		public const int CERT_FRIENDLY_NAME_PROP_ID = 11;

		/// <summary>
		/// The add dispositions run from 1 to 7 as plain enumerated values, not bits, so only one
		/// can be passed as dwAddDisposition to CertAddCertificateContextToStore.
		/// </summary>
		public const int CERT_STORE_ADD_NEW = 1;
		public const int CERT_STORE_ADD_USE_EXISTING = 2;
		public const int CERT_STORE_ADD_REPLACE_EXISTING = 3;
		public const int CERT_STORE_ADD_ALWAYS = 4;
		public const int CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES = 5;
		public const int CERT_STORE_ADD_NEWER = 6;
		public const int CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES = 7;
		/// <summary>
		/// The store provider numbers are passed as the int lpszStoreProvider argument of either
		/// CertOpenStore overload.
		/// </summary>
		public const int CERT_STORE_PROV_MSG = 1;
		public const int CERT_STORE_PROV_MEMORY = 2;
		public const int CERT_STORE_PROV_FILE = 3;
		public const int CERT_STORE_PROV_REG = 4;
		public const int CERT_STORE_PROV_PKCS7 = 5;

		/// <summary>
		/// Version numbers are zero-based, so CERT_V3 is stored as 2.
		/// </summary>
		public const int CERT_V1 = 0;
		public const int CERT_V2 = 1;
		public const int CERT_V3 = 2;

		public const int CRYPT_ACQUIRE_CACHE_FLAG = 0x00000001;
		public const int CRYPT_ACQUIRE_USE_PROV_INFO_FLAG = 0x00000002;
		public const int CRYPT_ACQUIRE_COMPARE_KEY_FLAG = 0x00000004;
		public const int CRYPT_ACQUIRE_NO_HEALING = 0x00000008;
		public const int CRYPT_ACQUIRE_SILENT_FLAG = 0x00000040;
		public const int CRYPT_ACQUIRE_WINDOW_HANDLE_FLAG = 0x00000080;
		/// <summary>
		/// The mask 0x70000 covers exactly the three NCRYPT key flags that follow (0x10000, 0x20000
		/// and 0x40000), so ANDing with it isolates them from the other acquire flags.
		/// </summary>
		public const int CRYPT_ACQUIRE_NCRYPT_KEY_FLAGS_MASK = 0x00070000;
		public const int CRYPT_ACQUIRE_ALLOW_NCRYPT_KEY_FLAG = 0x00010000;
		public const int CRYPT_ACQUIRE_PREFER_NCRYPT_KEY_FLAG = 0x00020000;
		public const int CRYPT_ACQUIRE_ONLY_NCRYPT_KEY_FLAG = 0x00040000;
		/// <summary>
		/// 0xFFFFFFFF is outside the int range, so the unchecked cast is needed for this to
		/// compile; the stored value is -1.
		/// </summary>
		public const int CERT_NCRYPT_KEY_SPEC = unchecked((int)0xFFFFFFFF);

		public const int NCRYPT_ALLOW_EXPORT_FLAG = 1;
		public const int NCRYPT_ALLOW_PLAINTEXT_EXPORT_FLAG = 2;
		public const int NCRYPT_ALLOW_ARCHIVING_FLAG = 4;
		public const int NCRYPT_ALLOW_PLAINTEXT_ARCHIVING_FLAG = 8;

		/// <summary>
		/// These are declared uint because NCRYPT_PERSIST_FLAG, 0x80000000, does not fit in a
		/// positive int.
		/// </summary>
		public const uint NCRYPT_MACHINE_KEY_FLAG = 0x00000020;
		public const uint NCRYPT_DO_NOT_FINALIZE_FLAG = 0x00000400;
		public const uint NCRYPT_PERSIST_FLAG = 0x80000000;
		public const uint NCRYPT_OVERWRITE_KEY_FLAG = 0x00000080;

		public const uint NCRYPTBUFFER_PKCS_KEY_NAME = 45;

		/// <summary>
		/// These strings are passed by name as provider, blob-type or property arguments, for
		/// example pszProviderName of NCryptOpenStorageProvider or pszProperty of
		/// NCryptGetProperty.
		/// </summary>
		public const string MS_KEY_STORAGE_PROVIDER = "Microsoft Software Key Storage Provider";
		public const string NCRYPT_PKCS8_PRIVATE_KEY_BLOB = "PKCS8_PRIVATEKEY";
		public const string NCRYPT_EXPORT_POLICY_PROPERTY = "Export Policy";
		public const string NCRYPT_KEY_USAGE_PROPERTY = "Key Usage";
		public const string NCRYPT_LENGTH_PROPERTY = "Length";

		// Certificate encoding/decoding
		public const int CRYPT_ENCODE_DECODE_NONE = 0;
		/// <summary>
		/// These small integers identify structure types and go into the int lpszStructType
		/// parameter of CryptDecodeObject.
		/// </summary>
		public const int X509_CERT = 1;
		public const int X509_CERT_TO_BE_SIGNED = 2;
		public const int X509_CERT_CRL_TO_BE_SIGNED = 3;
		public const int X509_CERT_REQUEST_TO_BE_SIGNED = 4;
		public const int X509_EXTENSIONS = 5;
		public const int X509_NAME_VALUE = 6;
		public const int X509_NAME = 7;
		public const int X509_PUBLIC_KEY_INFO = 8;

		/// <summary>
		/// Key-generation flags are single bits; CryptGenKey takes them OR-ed into its uint
		/// dwFlags.
		/// </summary>
		public const int CRYPT_EXPORTABLE = 0x00000001;
		public const int CRYPT_USER_PROTECTED = 0x00000002;
		public const int CRYPT_CREATE_SALT = 0x00000004;
		public const int CRYPT_UPDATE_KEY = 0x00000008;
		public const int CRYPT_NO_SALT = 0x00000010;
        public const int CRYPT_PREGEN = 0x00000040;

		public const int CRYPT_RECIPIENT = 0x00000010;
		public const int CRYPT_INITIATOR = 0x00000040;
		public const int CRYPT_ONLINE = 0x00000080;
		public const int CRYPT_SF = 0x00000100;
		public const int CRYPT_CREATE_IV = 0x00000200;
		public const int CRYPT_KEK = 0x00000400;
		public const int CRYPT_DATA_KEY = 0x00000800;
		public const int CRYPT_VOLATILE = 0x00001000;
		public const int CRYPT_SGCKEY = 0x00002000;
		public const int CRYPT_USER_KEYSET = 0x00001000;

		public const int PKCS12_PREFER_CNG_KSP = 0x100;
		public const int PKCS12_ALWAYS_CNG_KSP = 0x200;
		public const int PKCS12_ALLOW_OVERWRITE_KEY = 0x00004000;
		public const int PKCS12_NO_PERSIST_KEY = 0x00008000;

		/// <summary>
		/// This group is uint because 0xF0000000 exceeds int's positive range; it matches the uint
		/// dwFlags of CryptAcquireContextDelegate.
		/// </summary>
		public const uint CRYPT_VERIFYCONTEXT = 0xF0000000;
		public const uint CRYPT_NEWKEYSET = 0x00000008;
		public const uint CRYPT_DELETEKEYSET = 0x00000010;
		public const uint CRYPT_MACHINE_KEYSET = 0x00000020;
		public const uint CRYPT_SILENT = 0x00000040;

		/// <summary>
		/// Note that the ISC_ bit positions differ from the ASC_ ones for the same idea:
		/// ISC_REQ_STREAM is 0x8000, while ASC_REQ_STREAM is 0x10000.
		/// </summary>
		public const int ISC_REQ_REPLAY_DETECT = 0x00000004;
		public const int ISC_REQ_SEQUENCE_DETECT = 0x00000008;
		public const int ISC_REQ_CONFIDENTIALITY = 0x00000010;
		public const int ISC_REQ_ALLOCATE_MEMORY = 0x00000100;
		public const int ISC_RET_EXTENDED_ERROR = 0x00004000;
		public const int ISC_REQ_STREAM = 0x00008000;

		/// <summary>
		/// These are three enumerated values (0, 1 and 2), not bits.
		/// </summary>
		public const int SCHANNEL_RENEGOTIATE = 0;
		public const int SCHANNEL_SHUTDOWN = 1;
		public const int SCHANNEL_ALERT = 2;

		public const uint TLS1_ALERT_WARNING = 1;
		public const uint TLS1_ALERT_FATAL = 2;
		/// <summary>
		/// MY_ENCODING = 1 | 65536 = 65537 (0x10001). It is the combined encoding type to pass
		/// where both encodings are accepted.
		/// </summary>
		public const int X509_ASN_ENCODING = 1;
		public const int PKCS_7_ASN_ENCODING = 65536;
		public const int MY_ENCODING = (X509_ASN_ENCODING | PKCS_7_ASN_ENCODING);
		/// <summary>
		/// 4 &lt;&lt; 13 is 0x8000 (32768), so CALG_MD5 = 0x8003 (32771), and CALG_SHA1 is an alias
		/// with the same value as CALG_SHA, 0x8004.
		/// </summary>
		public const int CALG_MD2 = (4 << 13) | 1;
		public const int CALG_MD4 = (4 << 13) | 2;
		public const int CALG_MD5 = (4 << 13) | 3;
		public const int CALG_SHA = (4 << 13) | 4;
		public const int CALG_SHA1 = CALG_SHA;
		public const int CALG_MAC = (4 << 13) | 5;
		#endregion

		#region API Delegates

        /// <summary>
        /// The descriptor is passed by ref, so the marshaller hands the callee a reference to the
        /// caller's struct rather than to a copy.
        /// </summary>
        public delegate int ApplyControlTokenDelegate(
			/*PCtxtHandle*/ SecHandle PCtxtHandle,
			/*PSecBufferDesc*/ref SecBufferDesc PSecBufferDesc);
        
		/// <summary>
		/// The provider handle comes back through ref phProv, which overwrites the caller's
		/// variable.
		/// </summary>
		public delegate bool CryptAcquireContextDelegate(
			/*out var*/ref IntPtr phProv,
			/*string*/string pszContainer,
			/*string*/string pszProvider,
			/*DWORD*/uint dwProvType,
			/*DWORD*/uint dwFlags);
		
        public delegate bool CryptDestroyKeyDelegate(
			/*in var*/IntPtr phKey);
		
        /// <summary>
        /// pdwDataLen is in/out: it goes in as the buffer size and comes back as the length the
        /// callee reports.
        /// </summary>
        public delegate bool CryptExportKeyDelegate(
			/*in var*/IntPtr hKey,
			/*in var*/IntPtr hExpKey,
			/*DWORD*/int dwBlobType,
			/*DWORD*/int dwFlags,
			/*BYTE[] ready for pin*/byte[] pbData,
			/*out DWORD*/ref int pdwDataLen);
		
        /// <summary>
        /// The new key handle is returned through ref phKey, in the same way as the provider handle
        /// in CryptAcquireContextDelegate.
        /// </summary>
        public delegate bool CryptGenKeyDelegate(
			/*in var*/IntPtr hProv,
			/*DWORD*/int Algid,
			/*DWORD*/uint dwFlags,
			/*out var*/ref IntPtr phKey);
		
        public delegate bool CryptGetKeyParamDelegate(
			/*var*/IntPtr hProv,
			/*DWORD*/uint dwParam,
			/*BYTE[] ready for pin*/byte[] pbData,
			/*DWORD*/ref int dwDataLen,
			/*DWORD*/uint dwFlags);
		
        public delegate bool CryptGetProvParamDelegate(
			/*var*/IntPtr hProv,
			/*DWORD*/uint dwParam,
			/*BYTE[] ready for pin*/byte[] pbData,
			/*DWORD*/ref int dwDataLen,
			/*DWORD*/uint dwFlags);
		
        public delegate bool CryptGetUserKeyDelegate(
			/*in var*/IntPtr hProv,
			/*DWORD*/int dwKeySpec,
			/*out var*/ref IntPtr phUserKey);
		
        public delegate bool CryptImportKeyDelegate(
			/*in var*/IntPtr hProv,
			/*BYTE[]*/byte[] pbData,
			/*DWORD*/int dwDataLen,
			/*in var*/IntPtr hPubKey,
			/*DWORD*/uint dwFlags,
			/*out var*/ref IntPtr phKey);
		
        public delegate bool CryptReleaseContextDelegate(
			/*in var*/IntPtr phProv,
			/*DWORD*/uint dwFlags);
		
        /// <summary>
        /// pMessage is a raw pointer, so the caller must keep the message descriptor and its
        /// buffers fixed in memory for the whole call. Declaring the delegate unsafe means it can
        /// only be invoked from an unsafe context.
        /// </summary>
        public unsafe delegate int DecryptMessageDelegate(
			/*PCtxtHandle*/ SecHandle phContext,
			/*PSecBufferDesc*/void* pMessage,
			/*ULONG*/uint MessageSeqNo,
			/*PULONG*/int* pfQOP);
		
        public delegate int DeleteSecurityContextDelegate(
			/*PCtxtHandle*/ SecHandle handle);
		
        /// <summary>
        /// The argument order differs from DecryptMessageDelegate: here the QOP value comes before
        /// the message pointer and is passed by value, not through a pointer.
        /// </summary>
        public unsafe delegate int EncryptMessageDelegate(
			/*PCtxtHandle*/ SecHandle phContext,
			/*ULONG*/uint pfQOP,
			/*PSecBufferDesc*/void* pMessage,
			/*ULONG*/uint MessageSeqNo);
		
        /// <summary>
        /// pcbResult is out, so it is always assigned; cbOutput only tells the callee how large
        /// pbOutput is.
        /// </summary>
        public delegate uint NCryptExportKeyDelegate(IntPtr hKey, IntPtr hExportKey, string pszBlobType, IntPtr pParameterList, byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);
		
        public delegate uint NCryptSetPropertyDelegate(IntPtr hObject, string pszProperty, byte[] pbInput, int cbInput, uint dwFlags);
		
        /// <summary>
        /// UnmanagedFunctionPointer(Winapi) lets an instance be marshalled as a native function
        /// pointer using the platform's default calling convention. The instance must stay
        /// referenced for as long as native code may call it, or the garbage collector can reclaim
        /// it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
		public delegate uint PFNCryptStreamOutputCallbackDelegate(IntPtr pvCallbackCtxt,
																  IntPtr pbData,
																  uint cbData,
																  bool fFinal);
		
        /// <summary>
        /// This callback shape is what CertEnumSystemStore takes as pfnEnum, and the same
        /// keep-alive rule applies while enumeration runs.
        /// </summary>
        public delegate bool StoreEnumCallbackDelegate(IntPtr pvSystemStore, uint dwFlags, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pArg);
		#endregion

		#region API Methods

        /// <summary>
        /// Static field initializers run before the static constructor body, so this null is always
        /// replaced; every branch below assigns all four SSPI fields.
        /// </summary>
        public static DeleteSecurityContextDelegate DeleteSecurityContext = null;
        
        public static DecryptMessageDelegate DecryptMessage = null;
        
        public static EncryptMessageDelegate EncryptMessage = null;
        
        public static ApplyControlTokenDelegate ApplyControlToken = null;

		/// <summary>
		/// If any delegate binding here throws, the runtime raises a TypeInitializationException,
		/// and every later access to the class fails the same way.
		/// </summary>
		static unsafe WinSSL()
		{
			// The platform is read once, and the same value drives both selection chains, so the
			// two groups of bindings always agree.
			PlatformID OsVersion = System.Environment.OSVersion.Platform;
			if (OsVersion == PlatformID.WinCE)
			{
				// The same ADD member name is bound to two delegate types here, which only
				// compiles if ADD has an overload matching each signature; the compiler picks the
				// overload from the delegate type.
				DeleteSecurityContext = new DeleteSecurityContextDelegate(DataProviderSettings.ADD.k);
				DecryptMessage = new DecryptMessageDelegate(DataProviderSettings.ADD.k);
				EncryptMessage = new EncryptMessageDelegate(DataProviderSettings.ADD.c);
				ApplyControlToken = new ApplyControlTokenDelegate(DataProviderSettings.ADD.y);
			}
			else if (OsVersion == PlatformID.Win32Windows)
			{
				// Win32Windows gets its own SSPI bindings but, in the second chain below, shares
				// the non-WinCE CryptoAPI bindings.
				DeleteSecurityContext = new DeleteSecurityContextDelegate(DataProviderSettings.ADD.A);
				DecryptMessage = new DecryptMessageDelegate(DataProviderSettings.ADD.A);
				EncryptMessage = new EncryptMessageDelegate(DataProviderSettings.ADD.S);
				ApplyControlToken = new ApplyControlTokenDelegate(DataProviderSettings.ADD.E);
			}
			else
			{
				// This branch covers every platform value other than WinCE and Win32Windows,
				// including Win32NT.
				DeleteSecurityContext = new DeleteSecurityContextDelegate(DataProviderSettings.ADD.v);
				DecryptMessage = new DecryptMessageDelegate(DataProviderSettings.ADD.v);
				EncryptMessage = new EncryptMessageDelegate(DataProviderSettings.ADD.J);
				ApplyControlToken = new ApplyControlTokenDelegate(DataProviderSettings.ADD.L);
			}

			// The second chain only distinguishes WinCE from the rest.
			if (OsVersion == PlatformID.WinCE)
			{
				// The WinCE branch never assigns NCryptExportKey or NCryptSetProperty, so on WinCE
				// they stay null, and invoking them throws NullReferenceException.
				CryptAcquireContext = new CryptAcquireContextDelegate(DataProviderSettings.ADD.h);
				CryptReleaseContext = new CryptReleaseContextDelegate(DataProviderSettings.ADD.v);
				CryptGenKey = new CryptGenKeyDelegate(DataProviderSettings.ADD.L);
				CryptDestroyKey = new CryptDestroyKeyDelegate(DataProviderSettings.ADD.c);
				CryptGetProvParam = new CryptGetProvParamDelegate(DataProviderSettings.ADD.f);
				CryptGetKeyParam = new CryptGetKeyParamDelegate(DataProviderSettings.ADD.u);
				CryptGetUserKey = new CryptGetUserKeyDelegate(DataProviderSettings.ADD.n);
				CryptExportKey = new CryptExportKeyDelegate(DataProviderSettings.ADD.m);
				CryptImportKey = new CryptImportKeyDelegate(DataProviderSettings.ADD.Q);
			}
			else
			{
				CryptAcquireContext = new CryptAcquireContextDelegate(DataProviderSettings.ADD.d);
				CryptReleaseContext = new CryptReleaseContextDelegate(DataProviderSettings.ADD.J);
				CryptGenKey = new CryptGenKeyDelegate(DataProviderSettings.ADD.u);
				CryptDestroyKey = new CryptDestroyKeyDelegate(DataProviderSettings.ADD.J);
				CryptGetProvParam = new CryptGetProvParamDelegate(DataProviderSettings.ADD.R);
				CryptGetKeyParam = new CryptGetKeyParamDelegate(DataProviderSettings.ADD.X);
				CryptGetUserKey = new CryptGetUserKeyDelegate(DataProviderSettings.ADD.S);
				CryptExportKey = new CryptExportKeyDelegate(DataProviderSettings.ADD.n);
				CryptImportKey = new CryptImportKeyDelegate(DataProviderSettings.ADD.T);
				// Both CNG delegate fields are assigned only in this non-WinCE branch.
				NCryptExportKey = new NCryptExportKeyDelegate(DataProviderSettings.ADD.V);
				NCryptSetProperty = new NCryptSetPropertyDelegate(DataProviderSettings.ADD.J);
			}
		}

		/// <summary>
		/// Like the wrappers that follow, this one is a direct pass-through: it adds no checks and
		/// returns ADD's result as is.
		/// </summary>
		public static bool CertCloseStore(IntPtr hCertStore, int dwFlags)
		{
			return DataProviderSettings.ADD.X(hCertStore, dwFlags);
		}
		public static IntPtr CertCreateCertificateContext(
			int dwCertEncodingType,
			byte[] pbCertEncoded,
			int cbCertEncoded)
		{
			return DataProviderSettings.ADD.R(dwCertEncodingType, pbCertEncoded, cbCertEncoded);
		}
		/// <summary>
		/// lpszStructType is already an int, so the cast in the call has no effect; X509_
		/// identifiers are passed here as numbers.
		/// </summary>
		public static bool CryptDecodeObject(int dwCertEncodingType,
			int lpszStructType,
			byte[] pbEncoded,
			int cbEncoded,
			int dwFlags,
			byte[] pvStructInfo,
			ref int pcbStructInfo)
		{
			return DataProviderSettings.ADD.g(
				dwCertEncodingType,
				(int)lpszStructType,
				pbEncoded,
				cbEncoded,
				dwFlags,
				pvStructInfo,
				ref pcbStructInfo);
		}
		/// <summary>
		/// The IntPtr is reinterpreted as a CERT_CONTEXT pointer (IntPtr.Zero becomes a null
		/// pointer), and the fixed null fourth argument is not exposed to callers.
		/// </summary>
		public static unsafe bool CertAddCertificateContextToStore(IntPtr hCertStore, IntPtr /*CERT_CONTEXT*/ pCertContext, int dwAddDisposition)
		{
			return DataProviderSettings.ADD.h(hCertStore, (CERT_CONTEXT*)pCertContext, dwAddDisposition, null);
		}

		public static bool CertDeleteCertificateFromStore(IntPtr CertContext)
		{
			return DataProviderSettings.ADD.M(CertContext);
		}

		/// <summary>
		/// The returned pointer is converted back to IntPtr, so callers only ever handle opaque
		/// handles.
		/// </summary>
		public static unsafe IntPtr CertDuplicateCertificateContext(IntPtr certContext)
		{
			return (IntPtr)DataProviderSettings.ADD.f((CERT_CONTEXT*)certContext);
		}

		public static bool CertEnumSystemStore(int dwFlags, IntPtr pvSystemStoreLocationPara, IntPtr pvArg, StoreEnumCallbackDelegate pfnEnum)
		{
			return DataProviderSettings.ADD.W(dwFlags, pvSystemStoreLocationPara, pvArg, pfnEnum);
		}

		/// <summary>
		/// pPrevCertContext is cast the same way; IntPtr.Zero turns into a null pointer for the
		/// first call in a search.
		/// </summary>
		public static unsafe IntPtr CertFindCertificateInStore(IntPtr hCertStore, int dwCertEncodingType, int dwFindFlags, int dwFindType, IntPtr pvFindPara, IntPtr /*CERT_CONTEXT*/ pPrevCertContext)
		{
			return (IntPtr)DataProviderSettings.ADD.L(hCertStore, dwCertEncodingType, dwFindFlags, dwFindType, pvFindPara, (CERT_CONTEXT*)pPrevCertContext);
		}
		public static void CertFreeCertificateChain(IntPtr pChainContext)
		{
			DataProviderSettings.ADD.W(pChainContext);
		}

        public static unsafe int CertFreeCertificateContext(IntPtr certContext)
		{
            return DataProviderSettings.ADD.n((CERT_CONTEXT*)certContext);
		}

		/// <summary>
		/// pcbData is in/out, with pvData as a raw address; the caller owns that memory and must
		/// keep it valid during the call.
		/// </summary>
		public static unsafe bool CertGetCertificateContextProperty(IntPtr pCertContext, int dwPropId, IntPtr pvData, ref int pcbData)
		{
			return DataProviderSettings.ADD.b((CERT_CONTEXT*)pCertContext, dwPropId, pvData, ref pcbData);
		}
        
		public static IntPtr CertOpenStore(int lpszStoreProvider, int dwEncodingType, IntPtr hCryptProv, int dwFlags, string pvPara)
		{
			return DataProviderSettings.ADD.W((int)lpszStoreProvider, (int)dwEncodingType, (IntPtr)hCryptProv, (int)dwFlags, (string)pvPara);
		}
		/// <summary>
		/// &amp;pvPara points at this method's own by-value copy of the blob, so the pointer is
		/// valid only for the duration of this call, and any writes to the struct's own fields stay
		/// in that copy.
		/// </summary>
		public static unsafe IntPtr CertOpenStore(int lpszStoreProvider, int dwEncodingType, IntPtr hCryptProv, int dwFlags, CRYPT_BLOB pvPara)
		{
			return DataProviderSettings.ADD.y(lpszStoreProvider, (int)dwEncodingType, (IntPtr)hCryptProv, (int)dwFlags, (void*)&pvPara);
		}

		public static bool CertSetCertificateContextProperty(IntPtr storeCertificate, uint provType, uint keyFlags, char[] wszContainer)
		{
			return DataProviderSettings.ADD.vo(storeCertificate, provType, keyFlags, wszContainer);
		}

		/// <summary>
		/// The third ADD argument is fixed to null, and the three ref parameters carry the results
		/// back into the caller's variables.
		/// </summary>
		public static unsafe bool CryptAcquireCertificatePrivateKey(IntPtr pCert, int dwFlags, ref IntPtr hCryptProv, ref int pdwKeySpec, ref bool pfCallerFreeProv)
		{
			return DataProviderSettings.ADD.c((CERT_CONTEXT*)pCert, dwFlags, null, ref hCryptProv, ref pdwKeySpec, ref pfCallerFreeProv);
		}
		public static string CryptFindOIDInfoReturnString(uint dwKeyType, byte[] pvKey, int dwGroupId)
		{
			return DataProviderSettings.ADD.i(dwKeyType, pvKey, dwGroupId);
		}
		
		/// <summary>
		/// As in the CRYPT_BLOB overload of CertOpenStore, &amp;blob addresses a local copy, so
		/// changes to the blob's own fields are not seen by the caller; only memory its fields
		/// point to is shared.
		/// </summary>
		public static unsafe bool PFXExportCertStore(IntPtr hCertStore, CRYPT_BLOB blob, string password, uint flags)
		{
			return DataProviderSettings.ADD.q(hCertStore, &blob, password, null, flags);
		}

		/// <summary>
		/// The trailing argument is fixed to 0, so callers cannot pass flags through this wrapper.
		/// </summary>
		public static uint NCryptOpenStorageProvider(
			ref IntPtr hProvider, 
			string pszProviderName)
		{
			return DataProviderSettings.ADD.M(ref hProvider, pszProviderName, 0);
		}

		public static uint NCryptOpenKey(
			IntPtr hProvider, 
			ref IntPtr hKey, 
			string pszKeyName, 
			int dwLegacyKeySpec, 
			int dwFlags)
		{
			return DataProviderSettings.ADD.L(hProvider, ref hKey, pszKeyName, dwLegacyKeySpec, dwFlags);
		}

		public static uint NCryptFreeObject(
			 IntPtr hObject)
		{
			return DataProviderSettings.ADD.S(hObject);
		}

		/// <summary>
		/// pParameterList is a raw pointer, so the caller must build and pin the descriptor before
		/// calling and keep it fixed until the call returns.
		/// </summary>
		public static unsafe uint NCryptImportKey(
			IntPtr hProvider, 
			IntPtr hImportKey, 
			string pszBlobType, 
			NCryptBufferDesc* pParameterList, 
			ref IntPtr hKey, 
			byte[] pbData, 
			int cbData, 
			int dwFlags)
		{
			return DataProviderSettings.ADD.j(hProvider, hImportKey, pszBlobType, pParameterList, ref hKey, pbData, cbData, dwFlags);
		}

		public static uint NCryptFinalizeKey(
			IntPtr hKey, 
			int dwFlags)
		{
			return DataProviderSettings.ADD.G(hKey, dwFlags);
		}

		public static uint NCryptDeleteKey(
			IntPtr hKey,
			int dwFlags)
		{
			return DataProviderSettings.ADD.i(hKey, dwFlags);
		}

		public static uint NCryptEnumKeys(IntPtr hProvider, 
			ref IntPtr ppKeyName, 
			ref IntPtr pEnumState, 
			int dwFlags )
		{
			// The (string)null cast selects the ADD.p overload whose second parameter is a string;
			// a bare null could match more than one overload. ppKeyName and pEnumState are carried
			// across repeated calls through ref.
			return DataProviderSettings.ADD.p(hProvider, (string)null, ref ppKeyName, ref pEnumState, dwFlags);
		}

		public static uint NCryptGetProperty(
			IntPtr hObject, 
			string pszProperty, 
			byte[] pbOutput, 
			int cbOutput, 
			ref int pcbResult, 
			int dwFlags)
		{
			return DataProviderSettings.ADD.S(hObject, pszProperty, pbOutput, cbOutput, ref pcbResult, dwFlags);
		}

		public static uint NCryptCloseProtectionDescriptor(
			IntPtr hDescriptor)
		{
			return DataProviderSettings.ADD.u(hDescriptor);
		}

		/// <summary>
		/// The descriptor handle comes back through out, which is assigned even when the returned
		/// uint reports failure.
		/// </summary>
		public static uint NCryptCreateProtectionDescriptor(
			string pwszDescriptorString,
			uint dwFlags,
			out IntPtr phDescriptor)
		{
			return DataProviderSettings.ADD.h(pwszDescriptorString, dwFlags, out phDescriptor);
		}

		public static uint NCryptGetProtectionDescriptorInfo(
			IntPtr hDescriptor,
			IntPtr pMemPara,
			uint dwInfoType,
			out string ppvInfo)
		{
			return DataProviderSettings.ADD.f(hDescriptor, pMemPara, dwInfoType, out ppvInfo);
		}

		/// <summary>
		/// Both protected-blob results are out parameters, so the caller's variables are
		/// overwritten whatever status code comes back.
		/// </summary>
		public static uint NCryptProtectSecret(
			IntPtr hDescriptor,
			uint dwFlags,
			byte[] pbData,
			uint cbData,
			IntPtr pMemPara,
			IntPtr hWnd,
			out IntPtr ppbProtectedBlob,
			out uint pcbProtectedBlob)
		{
			return DataProviderSettings.ADD.C(hDescriptor, dwFlags, pbData, cbData, pMemPara, hWnd, out ppbProtectedBlob, out pcbProtectedBlob);
		}

		public static uint NCryptStreamClose(
			IntPtr hStream)
		{
			return DataProviderSettings.ADD.L(hStream);
		}

		/// <summary>
		/// pStreamInfo is passed by ref, so the callee works on the caller's struct rather than a
		/// copy.
		/// </summary>
		public static uint NCryptStreamOpenToProtect(
			IntPtr hDescriptor,
			uint dwFlags,
			IntPtr hWnd,
			ref NCRYPT_PROTECT_STREAM_INFO pStreamInfo,
			ref IntPtr phStream)
		{
			return DataProviderSettings.ADD.b(hDescriptor, dwFlags, hWnd, ref pStreamInfo, ref phStream);
		}

		public static uint NCryptStreamOpenToUnprotect(
			ref NCRYPT_PROTECT_STREAM_INFO pStreamInfo,
			uint dwFlags,
			IntPtr hWnd,
			out IntPtr phStream)
		{
			return DataProviderSettings.ADD.n(ref pStreamInfo, dwFlags, hWnd, out phStream);
		}

		public static uint NCryptStreamUpdate(
			IntPtr hStream,
			byte[] pbData,
			uint cbData,
			bool fFinal)
		{
			return DataProviderSettings.ADD.M(hStream, pbData, cbData, fFinal);
		}

		/// <summary>
		/// The descriptor, data pointer and length all come back through out parameters.
		/// </summary>
		public static uint NCryptUnprotectSecret(
			out IntPtr phDescriptor,
			uint dwFlags,
			byte[] pbProtectedBlob,
			uint cbProtectedBlob,
			IntPtr pMemPara,
			IntPtr hWnd,
			out IntPtr ppbData,
			out uint pcbData)
		{
			return DataProviderSettings.ADD.I(out phDescriptor, dwFlags, pbProtectedBlob, cbProtectedBlob, pMemPara, hWnd, out ppbData, out pcbData);
		}

		/// <summary>
		/// These fields have no initializer, so they hold null until the static constructor runs,
		/// which happens before any outside code can read them.
		/// </summary>
		public static NCryptExportKeyDelegate NCryptExportKey;
		public static NCryptSetPropertyDelegate NCryptSetProperty;

		/// <summary>
		/// Each CryptoAPI delegate field below is assigned in both branches of the second platform
		/// chain, so none of them is left null on any platform.
		/// </summary>
		public static CryptAcquireContextDelegate CryptAcquireContext;
		public static CryptReleaseContextDelegate CryptReleaseContext;
		public static CryptGenKeyDelegate CryptGenKey;
		public static CryptDestroyKeyDelegate CryptDestroyKey;
		public static CryptGetProvParamDelegate CryptGetProvParam;
		public static CryptGetKeyParamDelegate CryptGetKeyParam;
		public static CryptGetUserKeyDelegate CryptGetUserKey;
		public static CryptExportKeyDelegate CryptExportKey;
		public static CryptImportKeyDelegate CryptImportKey;

		#endregion
	}
}
