/*
 * Holds the settings for building, importing and exporting a certificate, and answers named
 * setting queries and writes through ApplyConfig, which passes any name it does not handle to the
 * base class. The store methods do three jobs: they list system store names from the native
 * enumeration or the registry, they list a store's certificates through an IDataStore chosen by
 * OpenStore or through a PKCS#11 provider, and they check the trust of a chain. Each listing or
 * check first recreates the shared output writer. The Write* helpers then append tab-separated
 * rows to it and also forward each row to the optional ICertLogger, so the returned text covers
 * only the latest call. Extension settings go to the current certificate when one is set, and to
 * the custom extension list otherwise. CA bundle stores loaded for the Unix trust check are cached
 * in a static table that all instances share.
 */
namespace QueryEngine {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Creates, inspects and enumerates certificates and certificate stores.
	/// Stores may live in the system registry, in a file or in memory, or on a PKCS#11 token.
	/// </summary>
		internal sealed class CertificateConfig : SessionBase
		{
			#region Constructor

			/// <summary>
			/// Location flags passed to CertEnumSystemStore, choosing either the current user's
			/// stores or the local machine's stores.
			/// </summary>
			private const int CERT_SYSTEM_STORE_CURRENT_USER = 65536;
			private const int CERT_SYSTEM_STORE_LOCAL_MACHINE = 131072;
			/// <summary>
			/// Bits of the trust flags that ValidateCertificateChain reports. NotInRootFlag starts
			/// set on the non-native paths and is cleared once a root is found. SelfSignedFlag is
			/// or-ed in when any chain certificate has a nonzero validity status.
			/// </summary>
			private const int SelfSignedFlag = 1;
			private const int NotInRootFlag = 32;

			/// <summary>
			/// Built only in the constructor, and only when not delegated on Windows. These are two
			/// of the three conditions CanUseStore checks before any enumeration passes this
			/// callback to native code.
			/// </summary>
			private NativeCrypt.EnumCallback enumCallback;

			/// <summary>
			/// True only on Windows with the platform security API enabled and without delegation.
			/// This choice decides between native calls and the registry or managed fallbacks in
			/// the enumeration methods, OpenStore and the trust check.
			/// </summary>
			internal bool CanUseStore()
            {
                bool flag = IsWindowsPlatform() && UsePlatformSecurityApi && !isDelegated;
                return flag;
            }

			/// <summary>
			/// Binds OnSystemStore, so each store name the native enumeration reports is written as
			/// one line.
			/// </summary>
			private void InitEnumCallback()
			{
				enumCallback = new NativeCrypt.EnumCallback(OnSystemStore);
			}

			/// <summary>
			/// Same as the three-argument constructor with delegation turned off.
			/// </summary>
			internal CertificateConfig(object logger, object owner) : this(logger, owner, false)
			{
			}

	/// <summary>
	/// The certificate being configured.
	/// </summary>
	private Certificate certificate = new Certificate();

	/// <summary>
	/// The extensions of the certificate being configured.
	/// </summary>
	private ExtensionList certificateExtensions = new ExtensionList();

	/// <summary>
	/// A list of custom extension entries.
	/// </summary>
	private ExtensionList customExtensions = new ExtensionList();

	/// <summary>
	/// The key length for the certificate. The default is 2048.
	/// </summary>
	private int keyLength = 2048;

	/// <summary>
	/// The action that will be conducted when importing a certificate. Default is 3.
	/// </summary>
	private int importCertAction = 3;

	/// <summary>
	/// The store type used when importing a certificate.
	/// </summary>
	private int importCertStoreType = 99;

	/// <summary>
	/// The type of key.
	/// </summary>
	private int keyType = 0;

	/// <summary>
	/// The exponent for the certificate.
	/// </summary>
	private int exponent = 0;

	/// <summary>
	/// The type of store to be opened.
	/// </summary>
	private int storeType = 0;

	/// <summary>
	/// The number of days the certificate is valid.
	/// </summary>
	private int validityTime = 365;

	/// <summary>
	/// The offset from which the certificate will be valid.
	/// </summary>
	private int validityOffset = 0;

	/// <summary>
	/// A comment to be associated with the certificate.
	/// </summary>
	private string comment = "";

	private string legacyValue = "";

	/// <summary>
	/// The key container name.
	/// </summary>
	private string keyContainer = "";

	/// <summary>
	/// The signature algorithm.
	/// </summary>
	private string signatureAlgorithm = "SHA256";

	/// <summary>
	/// The public key algorithm.
	/// </summary>
	private string publicKeyAlgorithm = "";

	/// <summary>
	/// The password for the certificate store.
	/// </summary>
	private string storePassword = "";

	/// <summary>
	/// The provider name.
	/// </summary>
	private string cryptoProvider = "Microsoft Base Cryptographic Provider v1.0";

	/// <summary>
	/// Whether the key should be replaced.
	/// </summary>
	private bool replaceKey = false;

	/// <summary>
	/// The name or content of the certificate store in binary.
	/// </summary>
	private byte[] storeName = ByteStringHelper.ToBytes("MY");

	/// <summary>
	/// The exported certificate.
	/// </summary>
	private byte[] exportedCert = EmptyBytes;

	/// <summary>
	/// Encode exported certificates.
	/// </summary>
	private bool encodeExportedCert = false;

	/// <summary>
	/// Contains semicolon-separated file paths that contain CA certificates.
	/// </summary>
	private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

	/// <summary>
	/// Outputs.
	/// </summary>
	private System.IO.StringWriter output = null;
	/// <summary>
	/// Set only when the logger passed to the constructor implements ICertLogger. While it is null,
	/// the Write* helpers write to output only and the log helpers do nothing.
	/// </summary>
	private ICertLogger logger = null;

	/// <summary>
	/// Subject Alt Names
	/// </summary>
	private string requestSubjectAltNames = "";

	/// <summary>
	/// Requested flags for an issuer to include in a certificate when signing the CSR.
	/// </summary>
	private int requestUsageFlags = 0;

	/// <summary>
	/// Requested extended flags for an issuer to include in a certificate when signing the CSR.
	/// </summary>
	private string requestExtendedKeyUsage = "";

	/// <summary>
	/// If true, the system store enumeration is not used.
	/// </summary>
	public bool isDelegated = false;

	/// <summary>
	/// The key export format.
	/// </summary>
	private string exportFormat = "PFX";

	/// <summary>
	/// The certificate output format.
	/// </summary>
	private string certificateOutputFormat = "PEM";

	/// <summary>
	/// Whether to export key information with the exported certificate.
	/// </summary>
	private bool exportKey = true;

	/// <summary>
	/// Whether the certificate chain is included in exported JWKs.
	/// </summary>
	private bool jwkExportX5C = false;

	/// <summary>
	/// Holds the key used for certificate signing requests.
	/// </summary>
	private CertificateStore csrStore = new CertificateStore();

	/// <summary>
	/// The logging level
	/// </summary>
	private int logLevel = 1;

	/// <summary>
	/// Whether the machine store is searched for trusted roots.
	/// </summary>
	private bool searchMachineStore = true;

	/// <summary>
	/// The PKCS#11 provider.
	/// </summary>
	private Pkcs11Provider pkcs11 = null;

	/// <summary>
	/// Stores the logger and the delegation flag and builds the enumeration callback where it can
	/// be used. It then calls ResetDefaults, so a new instance starts with key type 1, exponent
	/// 65537, store "MY" and a fresh key container name.
	/// </summary>
	internal CertificateConfig(object logger, object owner, bool delegated) : base(owner)
	{
		// An object of any other type is ignored and the logger stays null.
		if (logger is ICertLogger)
		{
			this.logger = (ICertLogger) logger;
		}
       isDelegated = delegated;
       if (!isDelegated && IsWindowsPlatform())
       {
            InitEnumCallback();
       }
		ResetDefaults();
	}

	internal Certificate GetCertificate()
	{
		return certificate;
	}

	/// <summary>
	/// A null certificate clears the current one but leaves certificateExtensions as they were. A
	/// non-null one also replaces them with that certificate's own extensions.
	/// </summary>
	internal void SetCertificate(Certificate cert)
	{
		certificate = cert;
		if (cert != null)
		{
			certificateExtensions = cert.GetExtensions();
		}
	}

	internal void SetStoreType(int type)
	{
		this.storeType = type;
	}

	internal void SetStoreName(byte[] name)
	{
		// A null array throws here when its length is read.
		SetStoreNameSegment(name, 0, name.Length);
	}

	/// <summary>
	/// Replaces the store name with length bytes starting at offset. ExportStore and
	/// ReportCertificate later read these bytes back as a string.
	/// </summary>
	internal void SetStoreNameSegment(byte[] data, int offset, int length)
	{
		storeName = ByteStringHelper.CopyRange(data, offset, length);
	}

	internal void SetStorePassword(string password)
	{
		storePassword = password;
	}

	/// <summary>
	/// Returns the validity time in days, which is the value the CertValidityTime query reports.
	/// </summary>
	internal int GetLabel()
	{
		return validityTime;
	}

	internal void SetCertValidityTime(int days)
	{
		validityTime = days;
	}

	internal int GetKeyLength()
	{
		return keyLength;
	}

	internal void SetKeyLength(int length)
	{
		keyLength = length;
	}

	/// <summary>
	/// Returns the key type: 1 after ResetDefaults, otherwise whatever SetKeyType last accepted.
	/// </summary>
	internal int ThrowPendingErrors()
	{
		return keyType;
	}

	internal void SetKeyType(int type)
	{
		// Only 1 and 2 are accepted. Anything else, including 0, raises error 202 and keeps the
		// old value.
		if (!(type == 2 || type == 1))
		{
			throw new CertificateException(202, "KeyType must be either 1 or 2.");
		}
		keyType = type;
	}

	/// <summary>
	/// Returns the cryptographic provider name that the CSP setting reports.
	/// </summary>
	internal string GetValueText()
	{
		return cryptoProvider;
	}

	internal void SetCryptoProvider(string provider)
	{
		cryptoProvider = provider;
	}

	/// <summary>
	/// Null becomes the empty string before ByteStringHelper.EncodeText converts it. ResetDefaults
	/// passes the current tick count here, so each reset produces a new container name.
	/// </summary>
	internal void SetKeyContainer(string container)
	{
		if (container == null)
		{
			container = "";
		}
		keyContainer = ByteStringHelper.EncodeText(8, container);
	}

	/// <summary>
	/// Null is stored as the empty string, so the getter never returns null.
	/// </summary>
	internal void SetSignatureAlgorithm(string r)
	{
		signatureAlgorithm = r != null ? r : "";
	}

	internal string GetSignatureAlgorithm()
	{
		return signatureAlgorithm;
	}

	internal void SetPublicKeyAlgorithm(string s)
	{
		publicKeyAlgorithm = s != null ? s : "";
	}

	internal string GetPublicKeyAlgorithm()
	{
		return publicKeyAlgorithm;
	}

	/// <summary>
	/// Replaces the semicolon-separated list of CA bundle paths that the Unix trust check reads.
	/// </summary>
	internal void ParseLeadingInt(string s)
	{
		caCertFilePaths = s;
	}

	internal void SetExportFormat(string s)
	{
		exportFormat = s;
	}

	/// <summary>
	/// Sets exportKey, the same flag that an ExportFormat write turns back on.
	/// </summary>
	internal void SetPlatformSecurityApi(bool t)
	{
		exportKey = t;
	}


	/// <summary>
	/// Each block tests one name. For a query it returns the current value as text; for a write it
	/// stores the value and returns "". Blocks are tried in order and the first match returns.
	/// Unknown names, and the PKCS#11 names on non-Windows platforms, fall through to
	/// base.ApplyConfig. For example, querying CertKeyLength on a fresh instance returns "2048".
	/// </summary>
	protected internal override string ApplyConfig(AttributeSource m)
	{
		byte[] extValue;
		byte[] encoded;
		KeyUsageEncoder encoder;
		KeyMaterial csrKey;
		KeyMaterial newKey;
		Exception ex;
		int i;
		ExtensionEntry extension;
		string slots;
		List<DeviceInfo> certList;
		DeviceInfo cert;
		string value;
		string[] values;
		Certificate cert2;
		string algorithm;
		int type;
		bool ok;
		bool ok2;
		ExtensionList exts;
		Certificate[] certs;
		if (m.Matches("CertValidityTime") && m.IsQuery())
		{
			return GetLabel().ToString();
		}
		else if (m.Matches("CertValidityTime"))
		{
			SetCertValidityTime(m.GetInt());
			return "";
		}
		if (m.Matches("CertValidityOffset") && m.IsQuery())
		{
			return validityOffset.ToString();
		}
		else if (m.Matches("CertValidityOffset"))
		{
			validityOffset = m.GetInt();
			return "";
		}
		if (m.Matches("CertKeyLength") && m.IsQuery())
		{
			return GetKeyLength().ToString();
		}
		else if (m.Matches("CertKeyLength"))
		{
			SetKeyLength(m.GetInt());
			return "";
		}
		if (m.Matches("CSP") && m.IsQuery())
		{
			return GetValueText();
		}
		else if (m.Matches("CSP"))
		{
			SetCryptoProvider(m.GetValue());
			return "";
		}
		if (m.Matches("CertKeyType") && m.IsQuery())
		{
			return ThrowPendingErrors().ToString();
		}
		else if (m.Matches("CertKeyType"))
		{
			SetKeyType(m.GetInt());
			return "";
		}
		// A query returns the certificate's issuer name, or "" when no certificate is set. A write
		// is accepted and returns "" without storing anything.
		if (m.Matches("CertFriendlyName"))
		{
			return m.IsQuery() && certificate != null ? certificate.GetIssuerName() : "";
		}
		if (m.Matches("CertificateOutputFormat") && m.IsQuery())
		{
			return certificateOutputFormat;
		}
		else if (m.Matches("CertificateOutputFormat"))
		{
			certificateOutputFormat = m.GetText();
			return "";
		}
		if (m.Matches("ExportFormat") && m.IsQuery())
		{
			return exportFormat;
		}
		else if (m.Matches("ExportFormat"))
		{
			// Setting an export format also turns key export back on, undoing an earlier
			// SetPlatformSecurityApi(false).
			exportFormat = m.GetText();
			exportKey = true;
			return "";
		}
		if (m.Matches("CertComment") && m.IsQuery())
		{
			return comment;
		}
		else if (m.Matches("CertComment"))
		{
			comment = m.GetValue();
			return "";
		}
		if (m.Matches("ImportCertAction") && m.IsQuery())
		{
			return this.importCertAction.ToString();
		}
		else if (m.Matches("ImportCertAction"))
		{
			importCertAction = m.GetInt();
			return "";
		}
		if (m.Matches("CertSignatureAlgorithm") && m.IsQuery())
		{
			return GetSignatureAlgorithm();
		}
		else if (m.Matches("CertSignatureAlgorithm"))
		{
			SetSignatureAlgorithm(m.GetValue());
			return "";
		}
		if (m.Matches("CertPublicKeyAlgorithm") && m.IsQuery())
		{
			return GetPublicKeyAlgorithm();
		}
		else if (m.Matches("CertPublicKeyAlgorithm"))
		{
			SetPublicKeyAlgorithm(m.GetValue());
			return "";
		}
		if (m.Matches("ReplaceKey") && m.IsQuery())
		{
			return replaceKey.ToString();
		}
		else if (m.Matches("ReplaceKey"))
		{
			replaceKey = m.GetBool();
			return "";
		}
		if (m.Matches("KeyFormat") && m.IsQuery())
		{
			// ChainValidator.Counter is reached through the type, so this setting is shared by
			// every instance rather than kept per configuration.
			return ChainValidator.Counter.ToString();
		}
		else if (m.Matches("KeyFormat"))
		{
			ChainValidator.Counter = m.GetInt();
			return "";
		}
		if (m.Matches("RequestSubjectAltNames") && m.IsQuery())
		{
			return requestSubjectAltNames;
		}
		else if (m.Matches("RequestSubjectAltNames"))
		{
			requestSubjectAltNames = m.GetText();
			return "";
		}
		if (m.Matches("RequestUsageFlags") && m.IsQuery())
		{
			return requestUsageFlags.ToString();
		}
		else if (m.Matches("RequestUsageFlags"))
		{
			requestUsageFlags = m.GetInt();
			return "";
		}
		if (m.Matches("RequestExtendedKeyUsage") && m.IsQuery())
		{
			return requestExtendedKeyUsage;
		}
		else if (m.Matches("RequestExtendedKeyUsage"))
		{
			requestExtendedKeyUsage = m.GetText();
			return "";
		}
		if (m.Matches("CertUsageFlags") && m.IsQuery())
		{
			extValue = certificate != null ? certificate.GetExtensionValue("2.5.29.15") : GetCustomExtension("2.5.29.15");
			return ChainValidator.DecodeKeyUsage(extValue).ToString();
		}
		else if (m.Matches("CertUsageFlags"))
		{
			if (certificate != null)
			{
				// Editing is enabled only for this call. The certificate's own edit flag is
				// restored in finally even if SetKeyUsage throws, and the same pattern repeats for
				// the other extension writes below.
				bool canEdit = certificate.CanEdit();
				try
				{
					certificate.SetCanEdit(true);
					certificate.SetKeyUsage(m.GetInt());
				}
				finally
				{
					certificate.SetCanEdit(canEdit);
				}
			}
			else
			{
				encoded = null;
				// A value of 0 leaves encoded null, which makes SetCustomExtension remove any
				// existing key usage entry instead of storing one.
				if (m.GetInt() != 0)
				{
					encoder = new KeyUsageEncoder();
					// The integer is written into two bytes before it is encoded.
					encoder.Data = ByteStringHelper.IntToBytes(m.GetInt(), 2);
					encoded = encoder.Encode();
				}
				SetCustomExtension("2.5.29.15", encoded);
			}
			return "";
		}
		if (m.Matches("CertUsage") && m.IsQuery())
		{
			extValue = certificate != null ? certificate.GetExtensionValue("2.5.29.15") : GetCustomExtension("2.5.29.15");
			return ChainValidator.KeyUsageToText(ChainValidator.DecodeKeyUsage(extValue));
		}
		else if (m.Matches("CertUsage"))
		{
			if (certificate != null)
			{
				bool canEdit = certificate.CanEdit();
				try
				{
					certificate.SetCanEdit(true);
					certificate.SetKeyUsageFromText(m.GetValue());
				}
				finally
				{
					certificate.SetCanEdit(canEdit);
				}
			}
			else
			{
				encoded = null;
				// The unset-certificate path reads the value as text, like the certificate path
				// above, and encodes it through a temporary certificate.
				if (!ByteStringHelper.IsEmpty(m.GetValue()))
				{
					Certificate usageCert = new Certificate();
					usageCert.SetCanEdit(true);
					usageCert.SetKeyUsageFromText(m.GetValue());
					encoded = usageCert.GetExtensionValue("2.5.29.15");
				}
				SetCustomExtension("2.5.29.15", encoded);
			}
			return "";
		}
		if ((m.Matches("SubjectAltNames") || m.Matches("CertSubjectAltNames")) && m.IsQuery())
		{
			extValue = certificate != null ? certificate.GetExtensionValue("2.5.29.17") : GetCustomExtension("2.5.29.17");
			if (extValue == null)
			{
				return "";
			}
			else
			{
				return ChainValidator.DecodeAltNames(extValue);
			}
		}
		else if (m.Matches("SubjectAltNames") || m.Matches("CertSubjectAltNames"))
		{
			if (certificate != null)
			{
				bool canEdit = certificate.CanEdit();
				try
				{
					certificate.SetCanEdit(true);
					certificate.SetAlternativeNames(m.GetValue());
				}
				finally
				{
					certificate.SetCanEdit(canEdit);
				}
			}
			else
			{
				// An empty value clears the custom entry; otherwise the names are encoded through
				// ChainValidator.EncodeAltNames.
				encoded = ByteStringHelper.IsEmpty(m.GetValue()) ? null : ChainValidator.EncodeAltNames(m.GetValue()).Encode();
				SetCustomExtension("2.5.29.17", encoded);
			}
			return "";
		}
		if (m.Matches("CertExtendedKeyUsage") && m.IsQuery())
		{
			extValue = certificate != null ? certificate.GetExtensionValue("2.5.29.37") : GetCustomExtension("2.5.29.37");
			return ChainValidator.DecodeExtendedKeyUsage(extValue);
		}
		else if (m.Matches("CertExtendedKeyUsage"))
		{
			if (certificate != null)
			{
				bool canEdit = certificate.CanEdit();
				try
				{
					certificate.SetCanEdit(true);
					certificate.SetExtendedKeyUsage(m.GetValue());
				}
				finally
				{
					certificate.SetCanEdit(canEdit);
				}
			}
			else
			{
				encoded = ByteStringHelper.IsEmpty(m.GetValue()) ? null : ChainValidator.EncodeExtendedKeyUsage(m.GetValue());
				SetCustomExtension("2.5.29.37", encoded);
			}
			return "";
		}
		if (m.Matches("BasicConstraints") && m.IsQuery())
		{
			extValue = certificate != null ? certificate.GetExtensionValue("2.5.29.19") : GetCustomExtension("2.5.29.19");
			return extValue == null ? "" : ByteStringHelper.ToHex(extValue) ?? "";
		}
		else if (m.Matches("BasicConstraints"))
		{
			if (certificate != null)
			{
				bool canEdit = certificate.CanEdit();
				try
				{
					certificate.SetCanEdit(true);
					certificate.SetExtension("2.5.29.19", ByteStringHelper.FromHex(m.GetText()));
				}
				finally
				{
					certificate.SetCanEdit(canEdit);
				}
			}
			else
			{
				encoded = ByteStringHelper.FromHex(m.GetText());
				SetCustomExtension("2.5.29.19", encoded);
			}
			return "";
		}
		if (m.Matches("CertIsGenerated") && m.IsQuery())
		{
			// True only when a certificate is set and reports itself exportable.
			return (certificate != null && certificate.IsExportable()).ToString();
		}
		if (m.Matches("ExportedCert"))
		{
			// Handled the same way for queries and writes: both return the exported certificate as
			// text. Binary bytes are first encoded with ByteStringHelper.Encode(8, ...).
			return ByteStringHelper.ToText(ByteStringHelper.IsBinary(exportedCert) ? ByteStringHelper.Encode(8, exportedCert) : exportedCert);
		}
		if (m.Matches("SavedCert") && m.IsQuery())
		{
			return ByteStringHelper.ToText(ByteStringHelper.IsBinary(exportedCert) ? ByteStringHelper.Encode(8, exportedCert) : exportedCert);
		}
		if (m.Matches("JWKAlgorithm") && m.IsQuery())
		{
			// JWK properties live in the certificate's attribute table under fixed keys. A query
			// without a certificate returns "", while a write without one raises error 202.
			return certificate == null ? "" : (string) SystemUtils.SyncGet(certificate.GetAttributes(), "JWK_2_alg");
		}
		else if (m.Matches("JWKAlgorithm"))
		{
			if (certificate == null)
			{
				throw new CertificateException(202, "Cert must be set before attempting to set this configuration setting.");
			}
			SystemUtils.SyncSet(certificate.GetAttributes(), "JWK_2_alg", m.GetText());
			return "";
		}
		if (m.Matches("JWKKeyId") && m.IsQuery())
		{
			return certificate == null ? "" : (string) SystemUtils.SyncGet(certificate.GetAttributes(), "JWK_2_kid");
		}
		else if (m.Matches("JWKKeyId"))
		{
			if (certificate == null)
			{
				throw new CertificateException(202, "Cert must be set before attempting to set this configuration setting.");
			}
			SystemUtils.SyncSet(certificate.GetAttributes(), "JWK_2_kid", m.GetText());
			return "";
		}
		if (m.Matches("JWKKeyOps") && m.IsQuery())
		{
			return certificate == null ? "" : (string) SystemUtils.SyncGet(certificate.GetAttributes(), "JWK_1_key_ops");
		}
		else if (m.Matches("JWKKeyOps"))
		{
			if (certificate == null)
			{
				throw new CertificateException(202, "Cert must be set before attempting to set this configuration setting.");
			}
			SystemUtils.SyncSet(certificate.GetAttributes(), "JWK_1_key_ops", m.GetText());
			return "";
		}
		if (m.Matches("JWKUse") && m.IsQuery())
		{
			return certificate == null ? "" : (string) SystemUtils.SyncGet(certificate.GetAttributes(), "JWK_2_use");
		}
		else if (m.Matches("JWKUse"))
		{
			if (certificate == null)
			{
				throw new CertificateException(202, "Cert must be set before attempting to set this configuration setting.");
			}
			SystemUtils.SyncSet(certificate.GetAttributes(), "JWK_2_use", m.GetText());
			return "";
		}
		if (m.Matches("JWKExportX5C") && m.IsQuery())
		{
			return jwkExportX5C.ToString();
		}
		else if (m.Matches("JWKExportX5C"))
		{
			jwkExportX5C = m.GetBool();
			return "";
		}
		if (m.Matches("CACertFilePaths") && m.IsQuery())
		{
			return this.caCertFilePaths;
		}
		else if (m.Matches("CACertFilePaths"))
		{
			this.caCertFilePaths = m.GetText();
			return "";
		}
		if (m.Matches("ImportCertFormat") && m.IsQuery())
		{
			return "";
		}
		if (m.Matches("CSRKey") && m.IsQuery())
		{
			// The CSR key is kept in csrStore under the id "CSRKey". A query exports it, or
			// returns "" when no key is stored.
			csrKey = csrStore.FindKeyById("CSRKey");
			return csrKey == null ? "" : ChainValidator.ExportKey(csrKey);
		}
		else if (m.Matches("CSRKey"))
		{
			newKey = new KeyMaterial();
			try
			{
				// Parse failures are rethrown as error 202 carrying the inner message, so callers
				// see one error code for bad key text.
				ChainValidator.ImportKey(newKey, m.GetText());
			}
			catch (Exception keyEx)
			{
				ex = keyEx;
				throw new CertificateException(202, "Invalid key: " + CertificateException.GetMessage(ex));
			}
			// A key without a private part is rejected with error 202, and nothing in csrStore
			// changes.
			if (!newKey.HasPrivateKey())
			{
				throw new CertificateException(202, "Invalid key. Private key is required.");
			}
			// The previous CSR key is removed before the new one is tagged and added, so a second
			// write replaces the first instead of sitting beside it.
			csrStore.RemoveKeyById("CSRKey");
			newKey.SetId("CSRKey");
			csrStore.AddKey(newKey);
			return "";
		}
		if (m.Matches("CreatedKey") && m.IsQuery())
		{
			// Returns "" unless csrStore reports a symmetric key. Otherwise it returns the private
			// key text and the public key text joined by CRLF.
			if (!csrStore.HasSymmetricKey())
			{
				return "";
			}
			return ChainValidator.FormatPrivateKey(csrStore.GetKeyMaterial(), "") + "\r\n" + ChainValidator.FormatPublicKey(csrStore.GetKeyMaterial());
		}
		if (m.Matches("LogLevel") && m.IsQuery())
		{
			return logLevel.ToString();
		}
		else if (m.Matches("LogLevel"))
		{
			logLevel = m.GetInt();
			return "";
		}
		if (m.Matches("EncodeExportedCert") && m.IsQuery())
		{
			return this.encodeExportedCert.ToString();
		}
		else if (m.Matches("EncodeExportedCert"))
		{
			encodeExportedCert = m.GetBool();
			return "";
		}
		if (m.Matches("ImportCertStoreType") && m.IsQuery())
		{
			return importCertStoreType.ToString();
		}
		else if (m.Matches("ImportCertStoreType"))
		{
			importCertStoreType = m.GetInt();
			return "";
		}
		if (m.Matches("CertCustomExtensionCount") && m.IsQuery())
		{
			return customExtensions.GetCount() + "";
		}
		else if (m.Matches("CertCustomExtensionCount"))
		{
			// Writing the count discards every custom extension, including those added by the key
			// usage and alternative name settings, then adds that many empty entries. A count of 0
			// or less leaves the list empty.
			customExtensions.Clear();
			for (i = 0; i < m.GetInt(); i++)
			{
				customExtensions.Add(new ExtensionEntry());
			}
			return "";
		}
		if (m.Matches("CertCustomExtensionCritical") && m.IsQuery())
		{
			// Each indexed custom extension setting needs an index below the current count,
			// otherwise it raises error 202, so set the count first. For example, after setting
			// the count to 2, indexes 0 and 1 work and index 2 fails.
			if (m.GetIndex() >= customExtensions.GetCount())
			{
				throw new CertificateException(202, "Index out of Extensions boundary");
			}
			extension = (ExtensionEntry) customExtensions.GetItem(m.GetIndex());
			return extension.IsCritical().ToString();
		}
		else if (m.Matches("CertCustomExtensionCritical"))
		{
			if (m.GetIndex() >= customExtensions.GetCount())
			{
				throw new CertificateException(202, "Index out of Extensions boundary");
			}
			extension = (ExtensionEntry) customExtensions.GetItem(m.GetIndex());
			extension.SetCritical(m.GetBool());
			return "";
		}
		if (m.Matches("CertCustomExtensionOID") && m.IsQuery())
		{
			if (m.GetIndex() >= customExtensions.GetCount())
			{
				throw new CertificateException(202, "Index out of Extensions boundary");
			}
			extension = (ExtensionEntry) customExtensions.GetItem(m.GetIndex());
			return extension.GetOid();
		}
		else if (m.Matches("CertCustomExtensionOID"))
		{
			if (m.GetIndex() >= customExtensions.GetCount())
			{
				throw new CertificateException(202, "Index out of Extensions boundary");
			}
			extension = (ExtensionEntry) customExtensions.GetItem(m.GetIndex());
			extension.SetOid(m.GetText());
			return "";
		}
		if (m.Matches("CertCustomExtensionValue") && m.IsQuery())
		{
			if (m.GetIndex() >= customExtensions.GetCount())
			{
				throw new CertificateException(202, "Index out of Extensions boundary");
			}
			extension = (ExtensionEntry) customExtensions.GetItem(m.GetIndex());
			// The value is both shown and set as hex text.
			return ByteStringHelper.ToHex(extension.GetValue());
		}
		else if (m.Matches("CertCustomExtensionValue"))
		{
			if (m.GetIndex() >= customExtensions.GetCount())
			{
				throw new CertificateException(202, "Index out of Extensions boundary");
			}
			extension = (ExtensionEntry) customExtensions.GetItem(m.GetIndex());
			extension.SetValue(ByteStringHelper.FromHex(m.GetText()));
			return "";
		}
		if (m.Matches("X509Algorithm") && m.IsQuery())
		{
			if (certificate != null)
			{
				// Returns the certificate's common name, or "" when no certificate is set.
				return certificate.GetCommonName();
			}
			return "";
		}
		if (m.Matches("X509SignatureAlgorithm") && m.IsQuery())
		{
			if (certificate != null)
			{
				// Returns the certificate's organization name, or "" when no certificate is set.
				return certificate.GetOrganizationName();
			}
			return "";
		}
		if (m.Matches("SearchMachineStore") && m.IsQuery())
		{
			return searchMachineStore.ToString();
		}
		else if (m.Matches("SearchMachineStore"))
		{
			searchMachineStore = m.GetBool();
			return "";
		}
		// Handled only on Windows; elsewhere the name falls through to base.ApplyConfig. The first
		// query or write creates the provider, tied to SyncRoot.
		if (IsWindowsPlatform() && m.Matches("PKCS11DllPath"))
		{
			if (pkcs11 == null)
			{
				pkcs11 = new Pkcs11Provider(null, SyncRoot);
			}
			if (m.IsQuery())
			{
				return pkcs11.GetLibraryPath();
			}
			pkcs11.SetLibraryPath(m.GetText());
			return "";
		}
		if (IsWindowsPlatform() && m.Matches("PKCS11CheckSlotEvent"))
		{
			// The slot event and slot list queries return "" until the provider has been created
			// through PKCS11DllPath.
			if (pkcs11 == null)
			{
				return "";
			}
			return pkcs11.FindEventSlotIndex().ToString();
		}
		if (IsWindowsPlatform() && m.Matches("PKCS11ListSlots"))
		{
			if (pkcs11 == null)
			{
				return "";
			}
			// GetLabel is called on the provider before the slot list is read from UpdateDeadline.
			pkcs11.GetLabel();
			slots = "";
			certList = pkcs11.UpdateDeadline();
			for (i = 0; i < certList.Count; i++)
			{
				cert = certList[i];
				// Each slot becomes one CRLF-terminated line of seven semicolon-separated fields:
				// index, path, description, presence, model, port and serial number.
				slots = slots + cert.Index + ";" + cert.Path + ";" + cert.Description + ";" + cert.IsPresent + ";" + cert.Model + ";" + cert.Port + ";" + cert.SerialNumber + "\r\n";
			}
			return slots;
		}
		if (IsWindowsPlatform() && m.Matches("PKCS11ParseStore"))
		{
			value = m.GetText();
			// The text must have at least two semicolon-separated parts, otherwise values[1]
			// throws. The first part is hex and is decoded before the Certificate is built with
			// type 20. The reply joins the PKCS11_DLL_PATH and PKCS11_SLOT_ID attributes with a
			// semicolon.
			values = ByteStringHelper.Split(value, ";");
			cert2 = new Certificate(20, ByteStringHelper.FromHex(values[0]), values[1], "*");
			algorithm = (string) SystemUtils.SyncGet(cert2.GetAttributes(), "PKCS11_DLL_PATH");
			type = (int) SystemUtils.SyncGet(cert2.GetAttributes(), "PKCS11_SLOT_ID");
			return (algorithm + ";" + type);
		}
		if (m.Matches("HasOCSP") && m.IsQuery())
		{
			// With no certificate this reports True. With one, it is true only when the authority
			// information access extension (1.3.6.1.5.5.7.1.1) is present and non-empty.
			ok = (certificate == null);
			if (certificate != null)
			{
				extValue = certificate.GetExtensionValue("1.3.6.1.5.5.7.1.1");
				ok = extValue != null && extValue.Length > 0;
			}
			return ok.ToString();
		}
		if (m.Matches("HasCRL") && m.IsQuery())
		{
			ok2 = (certificate == null);
			if (certificate != null)
			{
				extValue = certificate.GetExtensionValue("2.5.29.31");
				ok2 = extValue != null && extValue.Length > 0;
			}
			return ok2.ToString();
		}
		if (m.Matches("CheckOCSP"))
		{
			// The stored chain is gathered into a list. If GetStoreChain throws, the exception is
			// kept and the check still runs with whatever was added, possibly nothing. The
			// certificate is passed as both the first and second argument.
			exts = new ExtensionList();
			try
			{
				certs = certificate.GetStoreChain();
				for (i = 0; certs != null && i < certs.Length; i++)
					exts.Add(certs[i]);
			}
			catch (Exception ocspEx)
			{
				ex = ocspEx;
			}
			ChainValidator.CheckOcspStatus(certificate, certificate, exts, "", true);
			return "";
		}
		if (m.Matches("CheckCRL"))
		{
			// Same chain gathering as CheckOCSP, followed by the revocation list check.
			exts = new ExtensionList();
			try
			{
				certs = certificate.GetStoreChain();
				for (i = 0; certs != null && i < certs.Length; i++)
					exts.Add(certs[i]);
			}
			catch (Exception crlEx)
			{
				ex = crlEx;
			}
			ChainValidator.CheckRevocationList(certificate, 0, certificate, exts, "", true);
			return "";
		}
		return base.ApplyConfig(m);
	}

	/// <summary>
	/// This method resets all of the properties to their default value.
	/// </summary>
	internal void GetSyncRoot()
	{
		// Delegates to ResetDefaults, which decides which settings are restored.
		ResetDefaults();
	}

	/// <summary>
	/// Set all properties to their default values.
	/// </summary>
	private void ResetDefaults()
	{
		// Only the fields set here change; validity time, key length, custom extensions, log level
		// and the other settings keep their current values. 65537 is the common RSA public
		// exponent.
		exponent = 65537;
		keyType = 1;
		// Passing null clears the certificate, while certificateExtensions keep their last value.
		SetCertificate((Certificate) null);
		this.storeType = 0;
		storeName = ByteStringHelper.ToBytes("MY");
		storePassword = "";
		legacyValue = "";
		SetKeyContainer(System.DateTime.Now.Ticks + "");
		if (pkcs11 != null)
        {
            // GetThreadCulture is called on an existing PKCS#11 provider, and the field keeps that
            // same provider afterwards.
            pkcs11.GetThreadCulture();
        }


	   }

	#endregion

	/// <summary>
	/// Enumerates the certificate stores of the current user, one name per line.
	/// </summary>
	internal string GetValueSlot()
	{
		string str;
		// Non-Windows platforms get error 702, whose message names the platform.
		if (!IsWindowsPlatform())
        {
            throw new CertificateException(702, "Functionality not available on " + ByteHelpers.GetPlatformName() + ".");
        }

		// A fresh writer on each call means the result holds only the names written during this
		// enumeration, by OnSystemStore or ListRegistryStores.
		output = new StringWriter();

		if(CanUseStore())
        {
            // The callback writes one line per store. A false return leads to a call to
            // base.ThrowPendingErrors, then error 279 carrying the native error text.
            if(!NativeCrypt.CertEnumSystemStore(CERT_SYSTEM_STORE_CURRENT_USER, IntPtr.Zero, IntPtr.Zero, enumCallback))
            {
                base.ThrowPendingErrors();
                str = String.Format("Error enumerating certificate stores: {0}", NativeCrypt.GetLastErrorText());
                throw new CertificateException(279, str);
            }
        } else
        {
            // Without the native API, the store names are read from the registry instead.
            ListRegistryStores(Microsoft.Win32.Registry.CurrentUser);
        }


		return output.ToString();
	}

	/// <summary>
	/// Enumerates the certificate stores of the local machine, one name per line.
	/// </summary>
	internal string ListLocalMachineStores()
	{
		string str;
		if (!IsWindowsPlatform())
        {
            throw new CertificateException(702, "Functionality not available on " + ByteHelpers.GetPlatformName() + ".");
        }

        output = new StringWriter();

        if(CanUseStore())
        {
            // Same as the current-user path, but with the local machine location flag.
            if(!NativeCrypt.CertEnumSystemStore(CERT_SYSTEM_STORE_LOCAL_MACHINE, IntPtr.Zero, IntPtr.Zero, enumCallback))
            {
                base.ThrowPendingErrors();
                str = String.Format("Error enumerating certificate stores: {0}", NativeCrypt.GetLastErrorText());
                throw new CertificateException(279, str);
            }
        } else
        {
            ListRegistryStores(Microsoft.Win32.Registry.LocalMachine);
        }

		return output.ToString();
	}

	private void ListRegistryStores(Microsoft.Win32.RegistryKey root)
	{
		// Store names are the subkey names under Software\Microsoft\SystemCertificates in the
		// given hive; a missing key leaves the output empty. Each name is decoded by
		// ByteStringHelper.DecodeName before WriteLine logs it and appends it.
		Microsoft.Win32.RegistryKey stores = root.OpenSubKey("Software\\Microsoft\\SystemCertificates");
		if (stores == null)
			return;
		string[] names = stores.GetSubKeyNames();
		for (int i = 0; i < names.Length; i++)
		{
			string value = ByteStringHelper.DecodeName(names[i]);
			WriteLine(value);
		}
	}

	/// <summary>
	/// Enumerates the certificates in the selected store.
	/// </summary>
	internal string ExportStore()
	{
		output = new StringWriter();

	   // Store types 20 and 23 are read through a PKCS#11 provider and work only on Windows,
	   // raising 702 elsewhere. The store name bytes are read as a string and passed to LoadTokens
	   // together with storePassword.
	   if (this.storeType == 20 || this.storeType == 23)
	   {
            if (IsWindowsPlatform())
            {
            	// This provider has its own lock object and is separate from the one built for the
            	// PKCS11DllPath setting. GetThreadCulture is called on it in finally, even when
            	// loading fails.
            	Pkcs11Provider provider = new Pkcs11Provider(null, new Object());
                try
                {
                    provider.LoadTokens(ByteStringHelper.GetString(storeName), storePassword);
                    ExtensionList objects = provider.GetObjects();
                    for (int i = 0; i < objects.GetCount(); ++i)
                    {
                        Certificate item = (Certificate) objects.GetItem(i);
                        // Writes one row per object returned by the provider, each object cast to
                        // Certificate.
                        WriteCertRow(item.GetStoreNameBytes(), item.GetSubjectName(), item.GetSerialNumber(), item.GetFriendlyName(), item.HasPrivateKey());
                    }
                }
                finally
                {
                    provider.GetThreadCulture();
                }
            }
            else
            {
                throw new CertificateException(702, "PKCS11 is not supported in no-Windows platform.");
            }
            return output.ToString();
        }

        // Every other store type goes through OpenStore, and Clear runs in finally even if Attach
        // throws.
        IDataStore store = OpenStore();
        try
        {
            store.Attach(this);
        }
        finally
        {
            store.Clear();
        }
            return output.ToString();
	}

	private IDataStore OpenStore()
	{
		// The password itself is never logged. A non-empty password shows as eight asterisks, and
		// an empty or null one shows as nothing.
		LogInfo("Opening certificate store: \nStore Type: " + ChainValidator.FormatName(this.storeType) + "\nPassword: " + (String.IsNullOrEmpty(storePassword) ? "" : "********"));
		// This only produces output at log level 3 or above.
		ReportCertificate(storeName, "Store content");

		IDataStore store = null;

		// The checks run in order: types 11 and 12 always use Pkcs7Store, and with the native API
		// every other type uses MachineStore. Without it, 0 and 1 use ExportableStore, 6 and above
		// use CertificateStoreBase, 2 and 3 use FileStore, and the rest raise error 271. For
		// example, type 6 gives MachineStore when CanUseStore is true and CertificateStoreBase
		// when it is false.
		if (this.storeType == 11 || this.storeType == 12)
		{
			store = new Pkcs7Store();
		}
		else if (CanUseStore())
		{
			store = new MachineStore();
		}
		else if (this.storeType == (int) 0 || this.storeType == (int) 1)
		{
			store = new ExportableStore();
		}
		else if (this.storeType >= (int) 6)
		{
			store = new CertificateStoreBase();
		}
		else if (this.storeType == 3 || this.storeType == (int) 2)
		{
			store = new FileStore();
		}

		else
		{
			throw new CertificateException(271, "Store type not supported.");
		}

		// The chosen store is opened with the type, the name bytes and the password before it is
		// returned.
		store.Store(this.storeType, storeName, storePassword);
		LogInfo("Successfully opened certificate store.");
		return store;
	}

	/// <summary>
	/// Gets the status flags of the certificate's chain from the system.
	/// </summary>
	internal void GetCertificateKeyInfo(ref int flags, ref int serviceFlags)
	{
		// Leaves flags and serviceFlags unchanged when the certificate has no native handle, and
		// the certificate must not be null. The chain is freed in finally, but only if it was
		// obtained.
		IntPtr chain = IntPtr.Zero;
		IntPtr handle = certificate.GetHandle();
		if (handle != IntPtr.Zero)
		{
			try
			{
				chain = NativeCrypt.GetChain(handle);
				NativeCrypt.CertContextInfo info = NativeCrypt.ReadTrustStatus(chain);
				flags = info.ErrorStatus;
				serviceFlags = info.InfoStatus;
			}
			finally
			{
				if (chain != IntPtr.Zero)
				{
					NativeCrypt.FreeChain(chain);
				}
			}
		}
	}

	/// <summary>
	/// Evaluate a certificate chain
	/// </summary>
	/// <param name="chain"></param>
	/// <returns></returns>
	internal int EvaluateClientTrust(byte[][] chain)
	{
		// Passes the DER chain to CFLib.ClientTrustEvaluate and returns its code;
		// ValidateCertificateChain maps codes 1 and 4 to flags 0.
		int retVal = nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(chain);
		return retVal;
	}

	internal bool IsCFAvailable()
	{
		// Checked by ValidateCertificateChain before EvaluateClientTrust is called.
		bool retVal = nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
		return retVal;
	}

	/// <summary>
	/// Checks the trust of the stored certificate chain.
	/// </summary>
	internal string ValidateCertificateChain()
	{
		// Raises error 272 when no certificate is set.
		if (certificate == null)
		{
			string me = "A certificate must be specified prior to this operation.";
			throw new CertificateException(272, me);
		}
		output = new StringWriter();

		// Get all the certificates in the chain.
		int flags = 0;
		int serviceFlags = 0;
		// The chain is read once and used by every trust path and by the final report.
		Certificate[] certs = certificate.GetStoreChain();
		if (CanUseStore())
		{
			// With the native API, both status words come from the system chain.
			GetCertificateKeyInfo(ref flags, ref serviceFlags);
		}
		else
		{
			// Each path below clears flags only when it finds a trust anchor, and serviceFlags
			// stay 0.
			flags = NotInRootFlag;
			// CF evaluation takes precedence over the Unix CA bundles when both are available.
			// Other platforms use the ExportableStore search further below.
			if (IsCFAvailable() || Environment.OSVersion.Platform == PlatformID.Unix)
			{
				if (IsCFAvailable())
				{
					// Create a contiguous array of DER certificates
					byte[][] der = new byte[certs.Length][];
					for (int i = 0; i < certs.Length; i++)
						der[i] = certs[i].GetEncodedKeyInfo();

					int trust = EvaluateClientTrust(der);
					// Codes 1 and 4 clear flags; any other code becomes the flags value itself, so
					// code 5 gives flags 5.
					switch (trust)
					{
						case 1:
						case 4:
							flags = 0;
							break;
						default:
							flags = trust;
							break;
					}
				}
				else if (Environment.OSVersion.Platform == PlatformID.Unix)
				{
					// Each listed bundle that exists is loaded or taken from the cache. The first
					// bundle that matches any chain certificate clears flags and ends the search;
					// if none matches, flags stays 32.
					if (this.caCertFilePaths != null)
					{
						foreach (string s in this.caCertFilePaths.Split(';'))
						{
							LocalFileUtil caFile = new LocalFileUtil(s);
							if (!caFile.Exists())
								continue;
							CertificateStoreBase caStore = null;
							bool lockTaken = false;
							try
							{
								// storeCache is static and shared, so it is locked. lockTaken
								// ensures Exit runs only if Enter succeeded.
								System.Threading.Monitor.Enter(storeCache, ref lockTaken);
								if (storeCache.ContainsKey(s))
								{
									SlotCacheEntry entry = (SlotCacheEntry)storeCache[s];
									// A cached store is reused only when the file's modification
									// ticks still match. Otherwise the bundle is reloaded as store
									// type 6 and its cache entry is replaced.
									if (entry.Timestamp == caFile.GetModifiedTicks())
										caStore = entry.Store;
								}
								if (caStore == null)
								{
									caStore = new CertificateStoreBase();
									caStore.Store(6, ByteStringHelper.GetBytes(s), null);
									SlotCacheEntry entry = new SlotCacheEntry();
									entry.Store = caStore;
									entry.Timestamp = caFile.GetModifiedTicks();
									if (storeCache.ContainsKey(s))
										storeCache[s] = entry;
									else
										storeCache.Add(s, entry);
								}
							}
							finally
							{
								if (lockTaken) System.Threading.Monitor.Exit(storeCache);
							}
							// The chain is walked from its last certificate toward the first. A
							// certificate matches if an entry found by its subject name has an
							// equal encoding, or if an entry found by its serial number verifies
							// its signature. Lookup exceptions are swallowed and count as not
							// found.
							for (int i = certs.Length - 1; i >= 0; i--)
							{
								Certificate cert = certs[i];
								CertificateInfo issuerCert = null;
								try
								{
									issuerCert = caStore.OpenWithBytes(cert.GetSubjectName(), EmptyBytes);
								}
								catch
								{
								}
								if (issuerCert != null && !String.IsNullOrEmpty(issuerCert.GetName()) && ByteBuffer.ContentEquals(cert.GetEncodedKeyInfo(), issuerCert.GetEncoded()))
								{
									flags = 0;
									break;
								}
								CertificateInfo subjectCert = null;
								try
								{
									subjectCert = caStore.OpenWithBytes(cert.GetSerialNumber(), EmptyBytes);
								}
								catch
								{
								}
								if (subjectCert != null && !String.IsNullOrEmpty(subjectCert.GetName()) && ChainValidator.VerifySignature(cert.GetEncodedKeyInfo(), subjectCert.GetEncoded()))
								{
									flags = 0;
									break;
								}
							}
							if (flags == 0)
								break;
						}
					}
				}
			}
			else
			{
				// Check the trust with the Win32 crypto api.
				Certificate rootCert = certs[certs.Length - 1];
				// Only the last chain certificate is looked up. On Mac only Root is searched;
				// elsewhere Root is searched first, then CA.
				ExportableStore so = new ExportableStore();

				string[] list = null;

				if (SessionBase.IsMacPlatform())
				{
					list = new string[] { "Root" };
				}
				else
				{
					list = new string[] { "Root", "CA" };
				}

				// A chain with a nonzero validity status and no root found reports 33, which is 32
				// plus 1.
				for (int i = 0; i < certs.Length; i++)
				{
					if (certs[i].GetValidityStatus() != 0)
						flags |= SelfSignedFlag;
				}

				// Store type 0 is searched first, then type 1 unless searchMachineStore is off.
				int[] storelist = new int[] { 0, 1 };

				if (!searchMachineStore)
				{
					storelist = new int[] { 0 };
				}

				foreach (int storeType in storelist)
				{
					bool hasRoot = false;
					for (int j = 0; j < list.Length; j++)
					{
						// The same ExportableStore object is reopened for each store and name and
						// cleared in finally before the next one. Lookup exceptions are swallowed,
						// so one failing store does not stop the search.
						so.Store(storeType, ByteStringHelper.GetBytes(list[j]), string.Empty);
						try
						{
							CertificateInfo foundRootCert = so.OpenWithBytes(rootCert.GetSubjectName(), EmptyBytes);
							// Uses the same two tests as the Unix path. A match clears
							// NotInRootFlag and stops both loops.
							if (foundRootCert != null && !String.IsNullOrEmpty(foundRootCert.GetName()) && ByteBuffer.ContentEquals(rootCert.GetEncodedKeyInfo(), foundRootCert.GetEncoded()))
							{
								flags &= ~NotInRootFlag;
								hasRoot = true;
								break;
							}
							foundRootCert = so.OpenWithBytes(rootCert.GetSerialNumber(), EmptyBytes);
							if (foundRootCert != null && !String.IsNullOrEmpty(foundRootCert.GetName()) && ChainValidator.VerifySignature(rootCert.GetEncodedKeyInfo(), foundRootCert.GetEncoded()))
							{
								flags &= ~NotInRootFlag;
								hasRoot = true;
								break;
							}
						}
						catch
						{
						}
						finally
						{
							so.Clear();
						}
					}

					if (hasRoot)
						break;
				}
			}
		}

		// Print the results.
		for (int i = 0; i < certs.Length; i++)
		{
			var m = certs[i];
			// Every chain certificate is reported with the same flags and serviceFlags.
			// WriteCertRecord prints them as hex, so flags 32 appears as "20".
			WriteCertRecord(m.GetRawData(), m.GetSubjectName(), m.GetSerialNumber(), m.GetFriendlyName(), flags, serviceFlags);
		}

		return output.ToString();
	}

	/// <summary>
	/// Cache of loaded CA bundle stores keyed by file path, shared by all instances and guarded by
	/// locking the table itself.
	/// </summary>
	private static Hashtable storeCache = new Hashtable();

	/// <summary>
	/// Pairs a loaded store with the bundle file's modification ticks at load time.
	/// </summary>
	private sealed class SlotCacheEntry
	{
		public CertificateStoreBase Store;
		public long Timestamp;
	}

	/// <summary>
	/// Writes the Unicode store name, then returns true to continue while LastError is null, so a
	/// recorded error stops the enumeration.
	/// </summary>
	private bool OnSystemStore(nint storeName, uint flags, nint storeInfo, nint reserved, nint arg)
	{
		WriteLine(Marshal.PtrToStringUni(storeName));
		return LastError == null;
	}

	/// <summary>
	/// Forwards the chain entry to the logger if there is one, then appends subject, serial,
	/// friendly name and both status words as tab-separated fields, with the status words in
	/// lowercase hex.
	/// </summary>
	internal void WriteCertRecord(byte[] data, string subject, string serial, string friendlyName, int flags, int serviceFlags)
	{
		if (logger != null)
		{
			logger.OnChainCertificate(data, subject, serial, friendlyName, flags, serviceFlags);
		}
		output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, serial, friendlyName, flags, serviceFlags);
	}

	/// <summary>
	/// Same pattern for a store listing; the row ends with whether the certificate has a private
	/// key.
	/// </summary>
	internal void WriteCertRow(byte[] data, string subject, string serial, string friendlyName, bool hasPrivateKey)
	{
		if (logger != null)
		{
			logger.OnCertificateFound(data, subject, serial, friendlyName, hasPrivateKey);
		}
		output.WriteLine("{0}\t{1}\t{2}\t{3}", subject, serial, friendlyName, hasPrivateKey);
	}

	/// <summary>
	/// Same pattern for a key entry: name, size, usage and flags.
	/// </summary>
	internal void WriteEntryRow(string name, int size, string usage, int flags)
	{
		if (logger != null)
		{
			logger.OnKeyFound(name, size, usage, flags);
		}
		output.WriteLine("{0}\t{1}\t{2}\t{3}", name, size, usage, flags);
	}

	/// <summary>
	/// Results are only forwarded to the logger; nothing is written to output.
	/// </summary>
	public override void OnResult(int code, string message)
	{
		if (logger != null)
		{
			logger.OnError(code, message);
		}
	}

	/// <summary>
	/// Every name goes to both the logger and output, so the calling listing method must have
	/// created output first.
	/// </summary>
	internal void WriteLine(string m)
	{
		if (logger != null)
		{
			logger.OnStoreFound(m);
		}
		output.WriteLine(m);
	}

	/// <summary>
	/// Reaches the logger only; LogMessage has already applied the level filter.
	/// </summary>
	internal void WriteLog(int level, string message, string logType)
	{
		if (logger != null)
		{
			logger.OnLog(level, message, logType);
		}
	}

	/// <summary>
	/// Does nothing below log level 3. When the store name bytes name an existing file, that file's
	/// contents are logged instead of the name, and binary content is first encoded with
	/// ByteStringHelper.Encode(1, ...).
	/// </summary>
	public void ReportCertificate(byte[] r, string title)
	{
		if (logLevel < 3)
		{
			return;
		}

		if (File.Exists(ByteStringHelper.GetString(r)))
		{
			r = ChainValidator.ReadFile(ByteStringHelper.GetString(r));
		}

		if (ByteStringHelper.IsBinary(r))
		{
			r = ByteStringHelper.Encode(1, r);
		}

		LogMessage(3, title + ": \n" + ByteStringHelper.ToText(r), "Certificate Store");
	}

	public void LogInfo(String message)
	{
		LogMessage(1, message, "Info");
	}
	/// <summary>
	/// Messages above logLevel are dropped, so at the default level 1 LogInfo messages pass while
	/// level-3 store content does not. One trailing CRLF is trimmed before the message is
	/// forwarded.
	/// </summary>
	public void LogMessage(int level, string message, string logType)
	{
		if (level > logLevel)
		{
			return;
		}
		if (message.EndsWith("\r\n", StringComparison.Ordinal))
		{
			message = message.Substring(0, message.Length - 2);
		}
		WriteLog(level, message, logType);
	}

	/// <summary>
	/// The first entry with the OID gets the new value, or is removed when data is null or empty.
	/// When no entry has the OID, a new non-critical entry is appended.
	/// </summary>
	private void SetCustomExtension(string oid, byte[] data)
	{
		for (int index = 0; index < customExtensions.GetCount(); index++)
		{
			ExtensionEntry extension = (ExtensionEntry) customExtensions.GetEntry(index);
			if (oid.Equals(extension.GetOid()))
			{
				if (data == null || data.Length == 0)
				{
					customExtensions.RemoveItem(index);
				}
				else
				{
					((ExtensionEntry) customExtensions.GetItem(index)).SetValue(data);
				}
				return;
			}
		}

		customExtensions.Add(new ExtensionEntry(oid, data, false));
	}

	/// <summary>
	/// Returns the value of the first entry with the OID, or null when no entry has it.
	/// </summary>
	private byte[] GetCustomExtension(string oid)
	{
		for (int index = 0; index < customExtensions.GetCount(); index++)
		{
			ExtensionEntry extension = (ExtensionEntry) customExtensions.GetItem(index);
			if (oid.Equals(extension.GetOid()))
			{
				return extension.GetValue();
			}
		}
		return null;
	}
}
}
