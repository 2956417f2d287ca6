/*
 * Manages X.509 certificates and keys for one owner. It holds a current certificate plus settings,
 * and its operations create, issue, import, export, list and validate certificates kept in files,
 * in memory, on PKCS#11 tokens or in the Windows system stores. Most operations branch on the
 * integer storeType together with storeData and storePassword, and on whether the native Windows
 * API path is available or the internal managed path is forced. ApplyConfigurationSetting is the
 * text interface that reads or writes these settings by name and passes unknown names to the base
 * class. Listing methods start a fresh StringWriter in output, write tab-separated rows through
 * the Write* helpers (which also copy each row to the owner when it is an IStampWriter), and
 * return the collected text.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace QueryRewriting
{
	/// <summary>
	/// Inherits setting handling from CryptoSettings and implements IBufferCodec only to forward
	/// codec callbacks to bufferCodec. ListCertificateStores passes this instance as the codec for
	/// PKCS#11 listing when pkcs11ListMode is 1.
	/// </summary>
	internal sealed class CertificateManager : CryptoSettings, IBufferCodec
	{
		/// <summary>
		/// True only on Windows, with the native API enabled globally and not switched off for this
		/// instance. CreateSelfSignedCertificate can flip useInternalApi for the length of the
		/// call, so the answer can change inside that call.
		/// </summary>
		internal bool IsNativeApiAvailable()
		{
			return IsWindows() && CryptoSettings.NativeApiEnabled && !useInternalApi;
		}

		/// <summary>
		/// Called from the constructor only when the native path is possible;
		/// EnumerateUserCertificateStores and EnumerateMachineCertificateStores hand this delegate
		/// to the native store enumeration.
		/// </summary>
		private void InitializeStoreEnumCallback()
		{
			storeEnumCallback = new NativeCertApi.StoreEnumCallback(OnSystemStoreEnumerated);
		}

		/// <summary>
		/// Keeping the delegate in a field keeps it reachable while native code may call it; it
		/// stays null when the instance was built for the internal API or off Windows.
		/// </summary>
		private NativeCertApi.StoreEnumCallback storeEnumCallback;

		/// <summary>
		/// Defaults to the native path where the platform allows it.
		/// </summary>
		internal CertificateManager(object owner, object settings)
			: this(owner, settings, false)
		{
		}

		/// <summary>
		/// Current certificate, meant to be changed through SetCertificateObject so that extensions
		/// follows it. The constructor's ResetDefaults sets it to null, so this initial object does
		/// not survive construction.
		/// </summary>
		private Certificate certificate = new Certificate();

		/// <summary>
		/// Extension list of the current certificate, refreshed only when a non-null certificate is
		/// set. It feeds certificate requests and is the fallback extension list for created or
		/// issued certificates when customExtensions is empty.
		/// </summary>
		private ObjectList2 extensions = new ObjectList2();

		/// <summary>
		/// Pending extensions edited by the CertCustomExtension*, CertUsage, SubjectAltNames,
		/// CertExtendedKeyUsage and BasicConstraints settings while no certificate is loaded; when
		/// non-empty they take precedence over extensions in CreateSelfSignedCertificate and
		/// IssueCertificate.
		/// </summary>
		private ObjectList2 customExtensions = new ObjectList2();

		private int keyLength = 2048;

		/// <summary>
		/// Import action code handed to the store on import; 3 appears as
		/// CERT_STORE_ADD_REPLACE_EXISTING in the import log.
		/// </summary>
		private int importCertAction = 3;

		/// <summary>
		/// 99 means no format check on import; any other value is compared with the loaded store's
		/// version by ValidateImportStoreType.
		/// </summary>
		private int importCertStoreType = 99;

		/// <summary>
		/// SetKeyType accepts only 1 or 2, and ResetDefaults sets 1.
		/// </summary>
		private int keyType = 0;

		private int publicExponent = 0;

		/// <summary>
		/// Selects where certificates live: 0 and 1 are the Windows user and machine stores, 2 and
		/// 6 use the file named by storeData, 3 and 7 keep the bytes in storeData, 11 and 12 use
		/// the PFX store class, and 20 and 23 go through PKCS#11.
		/// </summary>
		private int storeType = 0;

		private int validityTime = 365;

		private int validityOffset = 0;

		/// <summary>
		/// Added under the Comment key to saved or exported output when non-empty.
		/// </summary>
		private string certComment = "";

		private string issuerSubject = "";

		private string serialNumberSeed = "";

		private string signatureAlgorithm = "SHA256";

		private string publicKeyAlgorithm = "";

		/// <summary>
		/// Password for the store described by storeType and storeData; SetCertificateComment and
		/// GetCertificateComment also read and write this field.
		/// </summary>
		private string storePassword = "";

		private string cspProvider = "Microsoft Base Cryptographic Provider v1.0";

		private string kspProvider = "Microsoft Software Key Storage Provider";

		/// <summary>
		/// When true, GenerateKeyPair may overwrite an existing key of the same name and adds 128
		/// to the native import flags.
		/// </summary>
		private bool replaceKey = false;

		/// <summary>
		/// Holds a store name, a file path or raw store bytes, depending on storeType; the default
		/// names the store MY.
		/// </summary>
		private byte[] storeData = StringHelper2.GetBytes("MY");

		/// <summary>
		/// Last result of SaveCertificateToFile or ExportCertificate, readable through the
		/// ExportedCert and SavedCert settings.
		/// </summary>
		private byte[] exportedCert = CryptoSettings.EmptyBytes;

		private bool encodeExportedCert = false;

		/// <summary>
		/// PFX encryption choices given as friendly names or OIDs; MapEncryptionAlgorithm turns
		/// names into OIDs at the point of use, and ResetDefaults sets both fields again depending
		/// on platform support.
		/// </summary>
		private string pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";

		private string pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";

		/// <summary>
		/// Semicolon-separated CA bundle paths handed to chain validation and to the CRL and OCSP
		/// checks.
		/// </summary>
		private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

		/// <summary>
		/// Buffer for the current listing. Each listing method replaces it, and the Write* helpers
		/// assume it is already set.
		/// </summary>
		private StringWriter output = null;

		/// <summary>
		/// Owner's sink for rows and log entries. It is null when the owner is not an IStampWriter;
		/// rows then go only to output and log entries are dropped.
		/// </summary>
		private IStampWriter stampWriter = null;

		private string requestSubjectAltNames = "";

		private int requestUsageFlags = 0;

		private string requestExtendedKeyUsage = "";

		/// <summary>
		/// Forces the managed path when true; it is public and is also changed temporarily by
		/// CreateSelfSignedCertificate.
		/// </summary>
		public bool useInternalApi = false;

		private string exportFormat = "PFX";

		/// <summary>
		/// Format used by SaveCertificateToFile; OpenSSHPublicKey is reported as OpenSSH by
		/// GetOutputFormatName.
		/// </summary>
		private string certificateOutputFormat = "PEM";

		private bool exportPrivateKey = true;

		private bool jwkExportX5c = false;

		/// <summary>
		/// Holds keys made by GenerateKeyPair and the key set through the CSRKey setting, stored
		/// under that name.
		/// </summary>
		private CertificateKeyStore keyStore = new CertificateKeyStore();

		/// <summary>
		/// Messages with a level above this are dropped: 1 lets LogInfo through, and 3 or more also
		/// lets the content dumps of ReportCertificateFile through.
		/// </summary>
		private int logLevel = 1;

		/// <summary>
		/// When true, passwords in log lines are replaced with six asterisks.
		/// </summary>
		private bool maskSensitiveData = true;

		private bool searchMachineStore = true;

		/// <summary>
		/// Time point handed to the validity, CRL and OCSP checks; empty by default.
		/// </summary>
		private string certValidateTimePoint = "";

		/// <summary>
		/// Created lazily by the PKCS11DllPath setting; ListCertificateStores uses its own separate
		/// session instead.
		/// </summary>
		private Pkcs11Session pkcs11Session = null;

		private string pkcs11SlotId = "";

		/// <summary>
		/// When 1, ListCertificateStores passes this manager as the codec to its PKCS#11 session.
		/// </summary>
		private int pkcs11ListMode = 0;

		/// <summary>
		/// Sent along with TPM key imports; when non-empty, ExportCertificate uses it to take the
		/// migration export path.
		/// </summary>
		private string tpmMigrationPassword = "";

		/// <summary>
		/// Passed to the CAPI PFX export to decide whether the chain is included.
		/// </summary>
		private bool exportCertChain = false;

		/// <summary>
		/// Target of the IBufferCodec forwarding; calls are ignored while it is null.
		/// </summary>
		private IBufferCodec bufferCodec = null;

		/// <summary>
		/// Sets useInternalApi before the callback is created, so the callback exists only when the
		/// native path is possible. ResetDefaults runs last and replaces the current certificate
		/// with null, store type 0 and the MY store name.
		/// </summary>
		internal CertificateManager(object owner, object settings, bool useInternal)
			: base(settings)
		{
			if (owner is IStampWriter)
			{
				stampWriter = (IStampWriter)owner;
			}
			useInternalApi = useInternal;
			if (!useInternal && IsWindows())
			{
				InitializeStoreEnumCallback();
			}
			ResetDefaults();
		}

		/// <summary>
		/// Returns extensions, the list taken from the certificate, not customExtensions.
		/// </summary>
		internal ObjectList2 GetCustomExtensions()
		{
			return extensions;
		}

		internal Certificate GetCertificateObject()
		{
			return certificate;
		}

		/// <summary>
		/// A null value keeps the previous extension list; a certificate replaces it with that
		/// certificate's own list.
		/// </summary>
		internal void SetCertificateObject(Certificate value)
		{
			certificate = value;
			if (value != null)
			{
				extensions = value.GetExtensions();
			}
		}

		internal void SetCertificateStoreType(int value)
		{
			storeType = value;
		}

		internal int GetCertificateStoreType()
		{
			return storeType;
		}

		internal void SetCertificateData(byte[] data)
		{
			// A null array throws here, because data.Length is read before anything else.
			SetCertificateDataRange(data, 0, data.Length);
		}

		internal void SetCertificateDataRange(byte[] data, int offset, int count)
		{
			storeData = StringHelper2.CopyRange(data, offset, count);
		}

		internal byte[] GetCertificateData()
		{
			return storeData;
		}

		/// <summary>
		/// Writes storePassword, the same value used to open, create and import stores.
		/// </summary>
		internal void SetCertificateComment(string value)
		{
			storePassword = value;
		}

		internal string GetCertificateComment()
		{
			return storePassword;
		}

		internal int GetValidityTime()
		{
			return validityTime;
		}

		internal void SetValidityTime(int value)
		{
			validityTime = value;
		}

		internal int GetKeyLength()
		{
			return keyLength;
		}

		internal void SetKeyLength(int value)
		{
			keyLength = value;
		}

		internal int GetKeyType()
		{
			return keyType;
		}

		/// <summary>
		/// Any value other than 1 or 2 throws code 202 and leaves keyType unchanged.
		/// </summary>
		internal void SetKeyType(int value)
		{
			if (value != 2 && value != 1)
			{
				throw new PgpException(202, "KeyType must be either 1 or 2.");
			}
			keyType = value;
		}

		internal string GetCspProvider()
		{
			return cspProvider;
		}

		internal void SetCspProvider(string value)
		{
			cspProvider = value;
		}

		internal string GetKspProvider()
		{
			return kspProvider;
		}

		internal void SetKspProvider(string value)
		{
			kspProvider = value;
		}

		internal void SetSerialNumberSeed(string value)
		{
			// Null becomes empty before conversion; ResetDefaults seeds this value from the
			// current tick count.
			if (value == null)
			{
				value = "";
			}
			serialNumberSeed = StringHelper2.ConvertEncoding(8, value);
		}

		internal void SetSignatureAlgorithm(string value)
		{
			// Null is stored as empty, so readers never see null.
			signatureAlgorithm = ((value != null) ? (value) : (""));
		}

		internal string GetSignatureAlgorithm()
		{
			return signatureAlgorithm;
		}

		internal void SetPublicKeyAlgorithm(string value)
		{
			publicKeyAlgorithm = ((value != null) ? (value) : (""));
		}

		internal string GetPublicKeyAlgorithm()
		{
			return publicKeyAlgorithm;
		}

		internal string GetExportFormat()
		{
			return exportFormat;
		}

		internal void SetExportFormat(string value)
		{
			exportFormat = value;
		}

		internal bool GetExportPrivateKey()
		{
			return exportPrivateKey;
		}

		internal void SetExportPrivateKey(bool value)
		{
			exportPrivateKey = value;
		}

		internal byte[] GetExportedCertBytes()
		{
			return exportedCert;
		}

		/// <summary>
		/// Maps OpenSSHPublicKey, in any letter case, to OpenSSH; every other value passes through
		/// as it was set.
		/// </summary>
		internal string GetOutputFormatName()
		{
			string result;
			if (StringHelper2.EqualsIgnoreCase(certificateOutputFormat, "OpenSSHPublicKey"))
			{
				result = "OpenSSH";
			}
			else
			{
				result = certificateOutputFormat;
			}
			return result;
		}

		internal void SetMaskSensitiveData(bool value)
		{
			maskSensitiveData = value;
		}

		internal bool GetMaskSensitiveData()
		{
			return maskSensitiveData;
		}

		/// <summary>
		/// Handles one named setting: a query returns the current value as text, and a set stores
		/// the value and returns empty. Branches tested together with IsQuery() only answer
		/// queries, so setting such a name falls through the remaining tests and ends in the base
		/// class. Names not matched here are passed to base.ApplyConfigurationSetting.
		/// </summary>
		protected internal override string ApplyConfigurationSetting(ConfigReader setting)
		{
			ObjectList2 accessInfo;
			int index;
			byte[] value;
			bool editable;
			byte[] encoded;
			Asn1BitString bits;
			AsymmetricKey csrKey;
			AsymmetricKey newKey;
			CertificateExtension extension;
			List<SlotEntry> slots;
			SlotEntry slot;
			string slotList;
			string[] parts;
			Certificate storeCert;
			if (setting.IsSetting("CertValidityTime"))
			{
				if (setting.IsQuery())
				{
					return GetValidityTime().ToString();
				}
				SetValidityTime(setting.GetInt());
			}
			else if (setting.IsSetting("CertValidityOffset"))
			{
				if (setting.IsQuery())
				{
					return validityOffset.ToString();
				}
				validityOffset = setting.GetInt();
			}
			else if (setting.IsSetting("CertKeyLength"))
			{
				if (setting.IsQuery())
				{
					return GetKeyLength().ToString();
				}
				SetKeyLength(setting.GetInt());
			}
			else if (setting.IsSetting("CertIssuerCertURL") && setting.IsQuery())
			{
				if (GetCertificateObject() == null)
				{
					return "";
				}
				// Authority info access comes back as a flat list of OID and GeneralName pairs, so
				// the loop steps by two and returns the name that follows the first matching OID.
				// For [oidA, nameA, 1.3.6.1.5.5.7.48.2, nameB] it returns nameB's Value; with no
				// match it returns empty.
				accessInfo = GetCertificateObject().GetAuthorityInfoAccess();
				index = 0;
				while (index < accessInfo.Count())
				{
					if (accessInfo.Get(index).Equals("1.3.6.1.5.5.7.48.2"))
					{
						return ((GeneralName)accessInfo.Get(index + 1)).Value;
					}
					index += 2;
				}
				return "";
			}
			else if (setting.IsSetting("CSP"))
			{
				if (setting.IsQuery())
				{
					return GetCspProvider();
				}
				SetCspProvider(setting.GetText());
			}
			else if (setting.IsSetting("KSP"))
			{
				if (setting.IsQuery())
				{
					return GetKspProvider();
				}
				SetKspProvider(setting.GetText());
			}
			else if (setting.IsSetting("CertKeyType"))
			{
				if (setting.IsQuery())
				{
					return GetKeyType().ToString();
				}
				SetKeyType(setting.GetInt());
			}
			else if (setting.IsSetting("CertFriendlyName"))
			{
				// Read-only; setting this name, or querying it without a certificate, returns
				// empty.
				if (setting.IsQuery() && certificate != null)
				{
					return certificate.GetFriendlyName();
				}
			}
			else if (setting.IsSetting("CertificateOutputFormat"))
			{
				if (setting.IsQuery())
				{
					return certificateOutputFormat;
				}
				certificateOutputFormat = setting.GetValue();
			}
			else if (setting.IsSetting("ExportFormat"))
			{
				if (setting.IsQuery())
				{
					return exportFormat;
				}
				exportFormat = setting.GetValue();
				// Choosing an export format also turns private-key export back on.
				exportPrivateKey = true;
			}
			else if (setting.IsSetting("CertComment"))
			{
				if (setting.IsQuery())
				{
					return certComment;
				}
				certComment = setting.GetText();
			}
			else if (setting.IsSetting("ImportCertAction"))
			{
				if (setting.IsQuery())
				{
					return importCertAction.ToString();
				}
				importCertAction = setting.GetInt();
			}
			else if (setting.IsSetting("CertSignatureAlgorithm"))
			{
				if (setting.IsQuery())
				{
					return GetSignatureAlgorithm();
				}
				SetSignatureAlgorithm(setting.GetText());
			}
			else if (setting.IsSetting("CertPublicKeyAlgorithm"))
			{
				if (setting.IsQuery())
				{
					return GetPublicKeyAlgorithm();
				}
				SetPublicKeyAlgorithm(setting.GetText());
			}
			else if (setting.IsSetting("ReplaceKey"))
			{
				if (setting.IsQuery())
				{
					return replaceKey.ToString();
				}
				replaceKey = setting.GetBool();
			}
			else if (setting.IsSetting("KeyFormat"))
			{
				if (setting.IsQuery())
				{
					// DefaultChainIndex belongs to KeyFormatter rather than to this instance, so
					// setting it affects every user of KeyFormatter.
					return KeyFormatter.DefaultChainIndex.ToString();
				}
				KeyFormatter.DefaultChainIndex = setting.GetInt();
			}
			else if (setting.IsSetting("RequestSubjectAltNames"))
			{
				if (setting.IsQuery())
				{
					return requestSubjectAltNames;
				}
				requestSubjectAltNames = setting.GetValue();
			}
			else if (setting.IsSetting("RequestUsageFlags"))
			{
				if (setting.IsQuery())
				{
					return requestUsageFlags.ToString();
				}
				requestUsageFlags = setting.GetInt();
			}
			else if (setting.IsSetting("RequestExtendedKeyUsage"))
			{
				if (setting.IsQuery())
				{
					return requestExtendedKeyUsage;
				}
				requestExtendedKeyUsage = setting.GetValue();
			}
			else if (setting.IsSetting("CertUsageFlags"))
			{
				if (setting.IsQuery())
				{
					// Reads from the loaded certificate when there is one, otherwise from the
					// pending custom extensions, and renders the key usage bits as a number.
					value = ((certificate != null) ? certificate.GetExtensionValue("2.5.29.15") : GetCustomExtensionValue("2.5.29.15"));
					return KeyFormatter.GetKeyUsageFlags(value).ToString();
				}
				if (certificate != null)
				{
					// The certificate is made editable only for the setter, and the finally block
					// restores the previous flag even when the setter throws; the same pattern
					// repeats in the branches below.
					editable = certificate.IsEditable();
					try
					{
						certificate.SetEditable(true);
						certificate.SetKeyUsageFlags(setting.GetInt());
					}
					finally
					{
						certificate.SetEditable(editable);
					}
				}
				else
				{
					// Without a certificate, 0 encodes nothing, so SetCustomExtension removes the
					// pending key usage entry; any other value becomes a two-byte bit string.
					encoded = null;
					if (setting.GetInt() != 0)
					{
						bits = new Asn1BitString();
						bits.Content = StringHelper2.ToBytes(setting.GetInt(), 2);
						encoded = bits.GetEncoded();
					}
					SetCustomExtension("2.5.29.15", encoded);
				}
			}
			else if (setting.IsSetting("CertUsage"))
			{
				if (setting.IsQuery())
				{
					value = ((certificate != null) ? certificate.GetExtensionValue("2.5.29.15") : GetCustomExtensionValue("2.5.29.15"));
					return KeyFormatter.FormatKeyUsage(KeyFormatter.GetKeyUsageFlags(value));
				}
				if (certificate != null)
				{
					editable = certificate.IsEditable();
					try
					{
						certificate.SetEditable(true);
						certificate.SetKeyUsage(setting.GetText());
					}
					finally
					{
						certificate.SetEditable(editable);
					}
				}
				else
				{
					encoded = null;
					// CertUsage text is read as text here too and encoded through a temporary
					// certificate; an empty value removes the extension.
					if (!string.IsNullOrEmpty(setting.GetText()))
					{
						Certificate usageCertificate = new Certificate();
						usageCertificate.SetEditable(true);
						usageCertificate.SetKeyUsage(setting.GetText());
						encoded = usageCertificate.GetExtensionValue("2.5.29.15");
					}
					SetCustomExtension("2.5.29.15", encoded);
				}
			}
			else if (setting.IsSetting("SubjectAltNames") || setting.IsSetting("CertSubjectAltNames"))
			{
				if (setting.IsQuery())
				{
					value = ((certificate != null) ? certificate.GetExtensionValue("2.5.29.17") : GetCustomExtensionValue("2.5.29.17"));
					// A missing extension is returned as empty text instead of being passed to the
					// formatter.
					return (value == null) ? "" : KeyFormatter.FormatSubjectAltNames(value);
				}
				if (certificate != null)
				{
					editable = certificate.IsEditable();
					try
					{
						certificate.SetEditable(true);
						certificate.SetSubjectAltNames(setting.GetText());
					}
					finally
					{
						certificate.SetEditable(editable);
					}
				}
				else
				{
					// Empty text removes the pending entry; other text is parsed and encoded
					// first.
					encoded = (StringHelper2.IsNullOrEmpty(setting.GetText()) ? null : KeyFormatter.ParseSubjectAltNames(setting.GetText()).GetEncoded());
					SetCustomExtension("2.5.29.17", encoded);
				}
			}
			else if (setting.IsSetting("CertExtendedKeyUsage"))
			{
				if (setting.IsQuery())
				{
					value = ((certificate != null) ? certificate.GetExtensionValue("2.5.29.37") : GetCustomExtensionValue("2.5.29.37"));
					return KeyFormatter.FormatExtendedKeyUsage(value);
				}
				if (certificate != null)
				{
					editable = certificate.IsEditable();
					try
					{
						certificate.SetEditable(true);
						certificate.SetExtendedKeyUsage(setting.GetText());
					}
					finally
					{
						certificate.SetEditable(editable);
					}
				}
				else
				{
					encoded = (StringHelper2.IsNullOrEmpty(setting.GetText()) ? null : KeyFormatter.EncodeExtendedKeyUsage(setting.GetText()));
					SetCustomExtension("2.5.29.37", encoded);
				}
			}
			else if (setting.IsSetting("BasicConstraints"))
			{
				if (setting.IsQuery())
				{
					value = ((certificate != null) ? certificate.GetExtensionValue("2.5.29.19") : GetCustomExtensionValue("2.5.29.19"));
					// Returns the raw extension bytes as hex, or empty when the extension is
					// absent.
					return (value != null) ? (StringHelper2.ToHex(value) ?? "") : "";
				}
				if (certificate != null)
				{
					editable = certificate.IsEditable();
					try
					{
						certificate.SetEditable(true);
						// The value is the hex of the extension contents and is stored without
						// parsing.
						certificate.SetExtension("2.5.29.19", StringHelper2.FromHex(setting.GetValue()));
					}
					finally
					{
						certificate.SetEditable(editable);
					}
				}
				else
				{
					encoded = StringHelper2.FromHex(setting.GetValue());
					SetCustomExtension("2.5.29.19", encoded);
				}
			}
			else if (setting.IsSetting("CertIsGenerated") && setting.IsQuery())
			{
				// False when no certificate is loaded.
				return (certificate != null && certificate.IsGenerated()).ToString();
			}
			else if (setting.IsSetting("ExportedCert"))
			{
				// Answers whether or not this is a query; binary export bytes come back as wrapped
				// Base64 text, and text formats come back as they are.
				return StringHelper2.ToUtf8String(StringHelper2.IsBinary(exportedCert) ? StringHelper2.EncodeBase64Wrapped(8, exportedCert) : exportedCert);
			}
			else if (setting.IsSetting("SavedCert") && setting.IsQuery())
			{
				return StringHelper2.ToUtf8String(StringHelper2.IsBinary(exportedCert) ? StringHelper2.EncodeBase64Wrapped(8, exportedCert) : exportedCert);
			}
			else if (setting.IsSetting("JWKAlgorithm"))
			{
				if (setting.IsQuery())
				{
					// JWK fields live in the certificate's attribute table under prefixed keys.
					// Queries return empty without a certificate, but setting any of them without
					// a certificate throws code 202.
					return (certificate == null) ? "" : ((string)DictionaryHelper.Get(certificate.GetAttributes(), "JWK_2_alg"));
				}
				if (certificate == null)
				{
					throw new PgpException(202, "Cert must be set before attempting to set this configuration setting.");
				}
				DictionaryHelper.Set(certificate.GetAttributes(), "JWK_2_alg", setting.GetValue());
			}
			else if (setting.IsSetting("JWKKeyId"))
			{
				if (setting.IsQuery())
				{
					return (certificate == null) ? "" : ((string)DictionaryHelper.Get(certificate.GetAttributes(), "JWK_2_kid"));
				}
				if (certificate == null)
				{
					throw new PgpException(202, "Cert must be set before attempting to set this configuration setting.");
				}
				DictionaryHelper.Set(certificate.GetAttributes(), "JWK_2_kid", setting.GetValue());
			}
			else if (setting.IsSetting("JWKKeyOps"))
			{
				if (setting.IsQuery())
				{
					return (certificate == null) ? "" : ((string)DictionaryHelper.Get(certificate.GetAttributes(), "JWK_1_key_ops"));
				}
				if (certificate == null)
				{
					throw new PgpException(202, "Cert must be set before attempting to set this configuration setting.");
				}
				DictionaryHelper.Set(certificate.GetAttributes(), "JWK_1_key_ops", setting.GetValue());
			}
			else if (setting.IsSetting("JWKUse"))
			{
				if (setting.IsQuery())
				{
					return (certificate == null) ? "" : ((string)DictionaryHelper.Get(certificate.GetAttributes(), "JWK_2_use"));
				}
				if (certificate == null)
				{
					throw new PgpException(202, "Cert must be set before attempting to set this configuration setting.");
				}
				DictionaryHelper.Set(certificate.GetAttributes(), "JWK_2_use", setting.GetValue());
			}
			else if (setting.IsSetting("JWKExportX5C"))
			{
				if (setting.IsQuery())
				{
					return jwkExportX5c.ToString();
				}
				jwkExportX5c = setting.GetBool();
			}
			else if (setting.IsSetting("CACertFilePaths"))
			{
				if (setting.IsQuery())
				{
					return caCertFilePaths;
				}
				caCertFilePaths = setting.GetValue();
			}
			else if (setting.IsSetting("ImportCertFormat") && setting.IsQuery())
			{
				return "";
			}
			else
			{
				if (setting.IsSetting("CSRKey"))
				{
					if (setting.IsQuery())
					{
						// Exports the stored CSRKey as PKCS#8, or returns empty when none has been
						// set.
						csrKey = keyStore.FindKeyByName("CSRKey");
						return (csrKey == null) ? "" : KeyFormatter.ExportPkcs8(csrKey);
					}
					// The PEM value is parsed into a new key, and parse errors become code 202. A
					// key without a private part is rejected before the old CSRKey is removed, so
					// a failed set keeps the previous key.
					newKey = new AsymmetricKey();
					try
					{
						KeyFormatter.LoadPemKey(newKey, setting.GetValue());
					}
					catch (Exception ex)
					{
						throw new PgpException(202, "Invalid key: " + PgpException.GetMessage(ex));
					}
					if (!newKey.HasPrivateKey())
					{
						throw new PgpException(202, "Invalid key. Private key is required.");
					}
					keyStore.RemoveKeyByName("CSRKey");
					newKey.SetName("CSRKey");
					keyStore.AddKey(newKey);
				}
				else if (setting.IsSetting("CreatedKey"))
				{
					// Returns empty when keyStore reports no generated key. A query exports with
					// an empty password, while a set uses the given value as the password and also
					// returns text; both return the encrypted and unencrypted PKCS#8 forms joined
					// by CRLF.
					if (!keyStore.HasOtherKey())
					{
						return "";
					}
					if (setting.IsQuery())
					{
						return KeyFormatter.ExportPkcs8Encrypted(keyStore.GetActiveKey(), "") + "\r\n" + KeyFormatter.ExportPkcs8Unencrypted(keyStore.GetActiveKey());
					}
					return KeyFormatter.ExportPkcs8Encrypted(keyStore.GetActiveKey(), setting.GetValue()) + "\r\n" + KeyFormatter.ExportPkcs8Unencrypted(keyStore.GetActiveKey());
				}
				else if (setting.IsSetting("LogLevel"))
				{
					if (setting.IsQuery())
					{
						return logLevel.ToString();
					}
					logLevel = setting.GetInt();
				}
				else if (setting.IsSetting("EncodeExportedCert"))
				{
					if (setting.IsQuery())
					{
						return encodeExportedCert.ToString();
					}
					encodeExportedCert = setting.GetBool();
				}
				else if (setting.IsSetting("ImportCertStoreType"))
				{
					if (setting.IsQuery())
					{
						return importCertStoreType.ToString();
					}
					importCertStoreType = setting.GetInt();
				}
				else if (setting.IsSetting("CertCustomExtensionCount"))
				{
					if (setting.IsQuery())
					{
						return customExtensions.Count().ToString();
					}
					// Setting a count discards every existing custom extension and creates that
					// many blank ones, which the indexed settings below then fill in.
					customExtensions.Clear();
					for (index = 0; index < setting.GetInt(); index++)
					{
						customExtensions.Add(new CertificateExtension());
					}
				}
				else if (setting.IsSetting("CertCustomExtensionCritical"))
				{
					// An index at or past the current count throws code 202; the OID and value
					// settings below check the same bound.
					if (setting.GetIndex() >= customExtensions.Count())
					{
						throw new PgpException(202, "Index out of Extensions boundary");
					}
					extension = (CertificateExtension)customExtensions.Get(setting.GetIndex());
					if (setting.IsQuery())
					{
						return extension.IsCritical().ToString();
					}
					extension.SetCritical(setting.GetBool());
				}
				else if (setting.IsSetting("CertCustomExtensionOID"))
				{
					if (setting.GetIndex() >= customExtensions.Count())
					{
						throw new PgpException(202, "Index out of Extensions boundary");
					}
					extension = (CertificateExtension)customExtensions.Get(setting.GetIndex());
					if (setting.IsQuery())
					{
						return extension.GetOid();
					}
					extension.SetOid(setting.GetValue());
				}
				else if (setting.IsSetting("CertCustomExtensionValue"))
				{
					if (setting.GetIndex() >= customExtensions.Count())
					{
						throw new PgpException(202, "Index out of Extensions boundary");
					}
					extension = (CertificateExtension)customExtensions.Get(setting.GetIndex());
					if (setting.IsQuery())
					{
						return StringHelper2.ToHex(extension.GetValue());
					}
					// The extension value is given and returned as hex.
					extension.SetValue(StringHelper2.FromHex(setting.GetValue()));
				}
				else if (setting.IsSetting("X509Algorithm") && setting.IsQuery())
				{
					// Without a certificate, these two queries fall through to the final empty
					// return.
					if (certificate != null)
					{
						return certificate.GetKeyAlgorithmName();
					}
				}
				else if (setting.IsSetting("X509SignatureAlgorithm") && setting.IsQuery())
				{
					if (certificate != null)
					{
						return certificate.GetSignatureAlgorithmName();
					}
				}
				else if (setting.IsSetting("SearchMachineStore"))
				{
					if (setting.IsQuery())
					{
						return searchMachineStore.ToString();
					}
					searchMachineStore = setting.GetBool();
				}
				else if (IsWindows() && setting.IsSetting("PKCS11DllPath"))
				{
					// Creates the session on first use, even when the call is only a query.
					if (pkcs11Session == null)
					{
						pkcs11Session = new Pkcs11Session(null, base.SyncObject);
					}
					if (setting.IsQuery())
					{
						return pkcs11Session.GetDllPath();
					}
					pkcs11Session.SetDllPath(setting.GetValue());
				}
				else if (IsWindows() && setting.IsSetting("PKCS11ListSlots"))
				{
					// With no earlier PKCS11DllPath there is no session, and the list is empty.
					// Each slot becomes one CRLF-terminated line of seven semicolon-separated
					// fields.
					if (pkcs11Session == null)
					{
						return "";
					}
					pkcs11Session.LoadSlotList();
					slotList = "";
					slots = pkcs11Session.GetSlots();
					for (index = 0; index < slots.Count; index++)
					{
						slot = slots[index];
						slotList = slotList + slot.SlotId + ";" + slot.Description + ";" + slot.ManufacturerId + ";" + slot.TokenLabel + ";" + slot.TokenManufacturer + ";" + slot.TokenModel + ";" + slot.TokenSerialNumber + "\r\n";
					}
					return slotList;
				}
				else if (IsWindows() && setting.IsSetting("PKCS11ParseStore"))
				{
					string storeText = setting.GetValue();
					// Expects at least two semicolon-separated parts, the first in hex. The
					// certificate built from them with store type 20 carries the library path and
					// slot id as attributes, which are returned as path;slot.
					parts = StringHelper2.Split(storeText, ";");
					storeCert = new Certificate(20, StringHelper2.FromHex(parts[0]), parts[1], "*");
					string dllPath = (string)DictionaryHelper.Get(storeCert.GetAttributes(), "PKCS11_DLL_PATH");
					int slotId = (int)DictionaryHelper.Get(storeCert.GetAttributes(), "PKCS11_SLOT_ID");
					return dllPath + ";" + slotId;
				}
				else if (IsWindows() && setting.IsSetting("PKCS11SlotId"))
				{
					if (setting.IsQuery())
					{
						return pkcs11SlotId;
					}
					pkcs11SlotId = setting.GetValue();
				}
				else if (IsWindows() && setting.IsSetting("PKCS11ListMode"))
				{
					if (setting.IsQuery())
					{
						return pkcs11ListMode.ToString();
					}
					pkcs11ListMode = setting.GetInt();
				}
				else if (setting.IsSetting("HasOCSP") && setting.IsQuery())
				{
					// With no certificate the answer is True; with one it is True only when the
					// extension is present and non-empty. HasCRL below works the same way.
					bool hasOcsp = certificate == null;
					if (certificate != null)
					{
						encoded = certificate.GetExtensionValue("1.3.6.1.5.5.7.1.1");
						hasOcsp = (encoded != null && encoded.Length > 0);
					}
					return hasOcsp.ToString();
				}
				else if (setting.IsSetting("HasCRL") && setting.IsQuery())
				{
					bool hasCrl = certificate == null;
					if (certificate != null)
					{
						encoded = certificate.GetExtensionValue("2.5.29.31");
						hasCrl = (encoded != null && encoded.Length > 0);
					}
					return hasCrl.ToString();
				}
				else
				{
					if (setting.IsSetting("CheckOCSP"))
					{
						// CheckOCSP and CheckCRL run their check whether they are queried or set,
						// and return empty.
						CheckCertificateOcsp();
						return "";
					}
					if (setting.IsSetting("CheckCRL"))
					{
						CheckCertificateCrl();
						return "";
					}
					if (setting.IsSetting("CertValidateTimePoint"))
					{
						if (setting.IsQuery())
						{
							return certValidateTimePoint;
						}
						certValidateTimePoint = setting.GetValue();
					}
					else if (setting.IsSetting("PFXKeyEncryptionAlgorithm"))
					{
						if (setting.IsQuery())
						{
							return pfxKeyEncryptionAlgorithm;
						}
						// In FIPS mode any name or OID that maps to a PBES1 scheme is refused with
						// code 9999, and the previous value stays.
						if (CryptoSettings.FipsMode && IsPbes1Algorithm(setting.GetValue()))
						{
							throw new PgpException(9999, "PBES1 Algorithm " + setting.GetValue() + " is not supported in FIPS mode.");
						}
						pfxKeyEncryptionAlgorithm = setting.GetValue();
					}
					else if (setting.IsSetting("PFXCertEncryptionAlgorithm"))
					{
						if (setting.IsQuery())
						{
							return pfxCertEncryptionAlgorithm;
						}
						if (CryptoSettings.FipsMode && IsPbes1Algorithm(setting.GetValue()))
						{
							throw new PgpException(9999, "PBES1 Algorithm " + setting.GetValue() + " is not supported in FIPS mode.");
						}
						pfxCertEncryptionAlgorithm = setting.GetValue();
					}
					else if (setting.IsSetting("TPMMigrationPassword"))
					{
						if (setting.IsQuery())
						{
							return tpmMigrationPassword;
						}
						tpmMigrationPassword = setting.GetValue();
					}
					else if (setting.IsSetting("MaskSensitiveData") || setting.IsSetting("MaskSensitive"))
					{
						if (setting.IsQuery())
						{
							return GetMaskSensitiveData().ToString();
						}
						SetMaskSensitiveData(setting.GetBool());
					}
					else
					{
						// ExportCertChain is the last name tested here; every other name goes to
						// the base class.
						if (!setting.IsSetting("ExportCertChain"))
						{
							return base.ApplyConfigurationSetting(setting);
						}
						if (setting.IsQuery())
						{
							return exportCertChain.ToString();
						}
						exportCertChain = setting.GetBool();
					}
				}
			}
			// Set operations and unanswered read-only names end here with empty text.
			return "";
		}

		internal void LoadCertificateFromData(string data)
		{
			// Parses the data into a new certificate and makes it current, so extensions follows
			// it.
			SetCertificateObject(new Certificate(data));
		}

		/// <summary>
		/// Encodes the current certificate in certificateOutputFormat and stores the result in
		/// exportedCert, then writes it to fileName when one is given. With no file name the bytes
		/// are kept only for the ExportedCert setting.
		/// </summary>
		internal void SaveCertificateToFile(string fileName)
		{
			if (certificate == null)
			{
				throw new PgpException(272, "A certificate must be specified prior to this operation.");
			}
			string format = GetOutputFormatName();
			Hashtable hashtable = new Hashtable();
			// JWK output needs the certificate attributes; the comment is added for any format
			// when it is set.
			if (StringHelper2.EqualsIgnoreCase("JWK", format))
			{
				DictionaryHelper.Set(hashtable, "CertAttrs", certificate.GetAttributes());
			}
			if (certComment.Length > 0)
			{
				DictionaryHelper.Set(hashtable, "Comment", certComment);
			}
			try
			{
				if (StringHelper2.EqualsIgnoreCase("P7B", format))
				{
					exportedCert = certificate.GetPkcs7Bytes();
				}
				else
				{
					// Exports without the private key and with an empty password.
					exportedCert = KeyFormatter.ExportKey(certificate.GetKeyStore(), format, false, "", hashtable, MapEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), MapEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
				}
			}
			catch (PgpException ex)
			{
				// Code 292 is reported again as code 202 naming the unsupported format; other
				// errors pass through unchanged.
				if (ex.GetCode() == 292)
				{
					throw new PgpException(202, $"CertificateOutputFormat \"{certificateOutputFormat}\" not supported.");
				}
				throw ex;
			}
			if (StringHelper2.IsNullOrEmpty(fileName))
			{
				return;
			}
			CertificateFileWriter writer = null;
			try
			{
				writer = new CertificateFileWriter(fileName);
				writer.Write(exportedCert);
			}
			catch (PgpException)
			{
				// A failure before the writer exists is reported as an open error (303); a failure
				// after it exists becomes code 305.
				if (writer == null)
				{
					throw new PgpException(303, "Cannot open certificate file.");
				}
				throw new PgpException(305, "Cannot read from certificate file.");
			}
			finally
			{
				writer?.Close();
			}
		}

		/// <summary>
		/// Builds a self-signed certificate, placing it according to storeType, then reloads it
		/// from storeData as the current certificate. Store types 0, 1, 2, 3, 6 and 7 are handled;
		/// any other type throws code 702.
		/// </summary>
		internal void CreateSelfSignedCertificate(string subject, int serialNumber)
		{
			bool previousUseInternalApi = useInternalApi;
			string upperAlgorithm = publicKeyAlgorithm.ToUpper();
			// The TPM-backed provider requires the native path. Ed25519, Ed448 and ECDSA_
			// algorithms instead force the internal path for this call only, and the finally block
			// restores the previous flag.
			if (kspProvider.Equals("Microsoft Platform Crypto Provider"))
			{
				if (!IsNativeApiAvailable())
				{
					throw new PgpException(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
				}
			}
			else if (upperAlgorithm.Equals("ED25519") || upperAlgorithm.Equals("ED448") || upperAlgorithm.StartsWith("ECDSA_", StringComparison.Ordinal))
			{
				useInternalApi = true;
			}
			try
			{
				// Passed to the Certificate constructors so they load with the API choice made
				// above.
				string text = "UseInternalSecurityAPI=" + useInternalApi;
				LogInfo("Creating certificate:\n\tSubject: " + subject + "\n\tSerial Number: " + serialNumber + "\n\tValidity Offset: " + validityOffset + "\n\tValidity Time: " + validityTime + "\n\tIssuer: null\n\tCSP: " + cspProvider + "\n\tKSP: " + kspProvider + "\n\tKey Length: " + keyLength + "\n\tSignature Algorithm: " + signatureAlgorithm + "\n\tPublic Key Algorithm: " + publicKeyAlgorithm);
				if (storeType == 0 || storeType == 1 || storeType == 2 || storeType == 3 || storeType == 6 || storeType == 7)
				{
					LogInfo("Creating PFX certificate and setting it to the Certificate property.");
					// Reuses the current certificate's key data when a certificate is loaded;
					// custom extensions win over the certificate's own list when any exist.
					byte[] array = KeyFormatter.BuildPrivateKeyBytes(subject, serialNumber, storePassword, validityOffset, validityTime, null, (certificate == null) ? null : certificate.GetKeyData(), (customExtensions.Count() > 0) ? customExtensions : GetCustomExtensions(), keyLength, signatureAlgorithm, publicKeyAlgorithm, MapEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), MapEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
					// Types 0 and 1 import the PFX into the system store, and storeData keeps the
					// store name.
					if (storeType == 1 || storeType == 0)
					{
						LogInfo("Adding newly created certificate into Windows " + ((storeType == 1) ? "machine" : "user") + " store.");
						CertificateKeyStore createdStore = new CertificateKeyStore();
						createdStore.LoadFromBytes(array, false, storePassword);
						ImportIntoSystemStore(createdStore, storePassword, subject, kspProvider, tpmMigrationPassword);
					}
					else if (storeType == 2)
					{
						// Type 2 treats storeData as a file path and writes the PFX bytes there.
						CertificateFileWriter writer = new CertificateFileWriter(StringHelper2.GetString(storeData));
						writer.Write(array);
						writer.Close();
					}
					else if (storeType == 3)
					{
						// Type 3 replaces storeData with the PFX bytes.
						storeData = StringHelper2.Copy(array);
					}
					else
					{
						// Types 6 and 7 reload the PFX and re-export it as PEM: the certificate
						// first, then the private key, as PKCS1 for RSA and DSA keys and as PKCS8
						// otherwise. Type 6 writes this text to the file named by storeData; type
						// 7 keeps it in storeData.
						Certificate created = new Certificate(3, array, storePassword, "*", text);
						CertificateKeyStore createdKeys = created.GetKeyStore();
						byte[] array2 = KeyFormatter.ExportKey(createdKeys, "X509", false, "", new Hashtable(), MapEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), MapEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
						byte[] array3 = KeyFormatter.ExportKey(createdKeys, (createdKeys.GetActiveKey().IsRsa() || createdKeys.GetActiveKey().IsDsa()) ? "PKCS1" : "PKCS8", true, "", new Hashtable(), MapEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), MapEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
						string s = StringHelper2.ToUtf8String(array2) + StringHelper2.ToUtf8String(array3);
						if (storeType == 6)
						{
							CertificateFileWriter pemWriter = new CertificateFileWriter(StringHelper2.GetString(storeData));
							pemWriter.Write(StringHelper2.ToUtf8Bytes(s));
							pemWriter.Close();
						}
						else
						{
							storeData = StringHelper2.ToUtf8Bytes(s);
						}
					}
				}
				else
				{
					throw new PgpException(702, "Functionality not available");
				}
				LogInfo("Successfully created certificate, setting it to the Certificate property.");
				ReportCertificateFile(storeData, "Created certificate content");
				// Reloading from storeData is what makes the new certificate current, so storeData
				// must describe the new location by this point.
				SetCertificateObject(new Certificate(storeType, storeData, storePassword, subject, text));
			}
			finally
			{
				useInternalApi = previousUseInternalApi;
			}
		}

		/// <summary>
		/// Uses the current certificate as the issuer, and its key data for signing, to make a new
		/// certificate that is imported into the user or machine store and then reloaded by
		/// subject. Only store types 0 and 1 are handled; other types throw code 702.
		/// </summary>
		internal void IssueCertificate(string subject, int serialNumber)
		{
			// Needs a current certificate, because its subject is read for this log line.
			LogInfo("Issuing a certificate:\n\tSubject: " + subject + "\n\tSerial Number: " + serialNumber + "\n\tValidity Offset: " + validityOffset + "\n\tValidity Time: " + validityTime + "\n\tIssuer Subject: " + certificate.GetSubject() + "\n\tCSP: " + cspProvider + "\n\tKey Length: " + keyLength + "\n\tSignature Algorithm: " + signatureAlgorithm);
			if (storeType == 0 || storeType == 1)
			{
				LogInfo("Issuing certificate and setting it to the Certificate property.");
				byte[] array = KeyFormatter.BuildPrivateKeyBytes(subject, serialNumber, storePassword, validityOffset, validityTime, certificate, certificate.GetKeyData(), (customExtensions.Count() > 0) ? customExtensions : GetCustomExtensions(), keyLength, signatureAlgorithm, publicKeyAlgorithm, MapEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), MapEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
				LogInfo("Adding newly issued certificate into Windows " + ((storeType == 1) ? "machine" : "user") + " store.");
				CertificateKeyStore issuedStore = new CertificateKeyStore();
				issuedStore.LoadFromBytes(array, false, storePassword);
				// Always imports with the software key storage provider and no migration password,
				// whereas CreateSelfSignedCertificate uses kspProvider.
				ImportIntoSystemStore(issuedStore, storePassword, subject, "Microsoft Software Key Storage Provider", "");
			}
			else
			{
				throw new PgpException(702, "Functionality not available");
			}
			LogInfo("Issued the certificate successfully, setting it to the Certificate property.");
			SetCertificateObject(new Certificate(storeType, storeData, storePassword, subject));
		}

		internal void ClearCertificate()
		{
			if (certificate == null)
			{
				throw new PgpException(272, "A certificate must be specified prior to this operation.");
			}
			// Releases the certificate before dropping it. The extension list keeps its last
			// contents, because SetCertificateObject leaves it alone on null.
			certificate.Release();
			SetCertificateObject(null);
		}

		/// <summary>
		/// Parses the data, selects the entry that matches subject, optionally checks its format
		/// against importCertStoreType, and imports it into the system store.
		/// </summary>
		internal void ImportCertificateFromFile(string data, string password, string subject)
		{
			if (kspProvider.Equals("Microsoft Platform Crypto Provider") && !IsNativeApiAvailable())
			{
				throw new PgpException(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
			}
			// The password is logged only when masking is off.
			LogInfo("Parsing the input certificate. (password: " + (GetMaskSensitiveData() ? "******" : password) + ", subject: " + subject + ")");
			ReportCertificateFile(StringHelper2.ParseData(data), "Input certificate");
			CertificateKeyStore inputStore = new CertificateKeyStore();
			try
			{
				inputStore.LoadFromBytes(StringHelper2.ParseData(data), true, password);
				inputStore.SelectBySubject(subject);
			}
			finally
			{
				// The store's comment is logged even when loading or selection throws.
				LogInfo(inputStore.GetComment());
			}
			// 99 turns the format check off.
			if (importCertStoreType != 99)
			{
				ValidateImportStoreType(importCertStoreType, inputStore.GetVersion());
			}
			ImportIntoSystemStore(inputStore, password, subject, kspProvider, tpmMigrationPassword);
		}

		/// <summary>
		/// Store types 0 and 1 accept any input. Types 6, 8 and 13 accept each other, as do 7, 9
		/// and 10; the other listed types must match exactly, and any unlisted type passes
		/// unchecked. For example, expected 8 with actual 13 passes, while expected 2 with actual 3
		/// throws code 271.
		/// </summary>
		private void ValidateImportStoreType(int expected, int actual)
		{
			if (expected == 0 || expected == 1)
			{
				return;
			}
			// Built up front so every failing case throws the same message.
			PgpException ex = new PgpException(271, "Cannot open certificate store: invalid CertStoreType(expected: " + KeyFormatter.GetFormatName(expected) + ", actual: " + KeyFormatter.GetFormatName(actual) + ")");
			switch (expected)
			{
			case 6:
			case 8:
			case 13:
				if (actual != 8 && actual != 6 && actual != 13)
				{
					throw ex;
				}
				break;
			case 7:
			case 9:
			case 10:
				if (actual != 9 && actual != 7 && actual != 10)
				{
					throw ex;
				}
				break;
			case 2:
			case 3:
			case 11:
			case 12:
			case 14:
			case 15:
			case 16:
			case 17:
			case 18:
			case 19:
				if (actual != expected)
				{
					throw ex;
				}
				break;
			}
		}

		/// <summary>
		/// Only store types 0 and 1 can receive imports; any other type throws code 282. On the
		/// native path the import is chosen by content: a TPM key when the TPM-backed provider is
		/// named, then a PFX, then a lone private key, then a bare certificate, and anything else
		/// throws code 271.
		/// </summary>
		private void ImportIntoSystemStore(CertificateKeyStore keys, string password, string subject, string provider, string migrationPassword)
		{
			if (storeType != 1 && storeType != 0)
			{
				throw new PgpException(282, "Cannot import certificates into a " + KeyFormatter.GetFormatName(storeType) + " store.");
			}
			LogInfo("Importing the certificate into Windows " + ((storeType == 1) ? "machine" : "user") + " store.");
			LogInfo("Import Certificate Action: " + importCertAction + " (" + GetImportActionName(importCertAction) + ")");
			if (IsNativeApiAvailable())
			{
				CapiStoreAccess capiStore = new CapiStoreAccess();
				capiStore.WriteChunk(storeType, storeData, storePassword);
				try
				{
					if (provider.Equals("Microsoft Platform Crypto Provider"))
					{
						capiStore.ImportTpmKey(keys.GetActiveKey(), keys.GetCertificate().IsEditable(), importCertAction, migrationPassword);
					}
					else if (keys.HasPrimaryKey())
					{
						capiStore.ImportPfx(keys.GetPublicKeyBytes(), subject, password, importCertAction);
					}
					else if (keys.HasLeafEntry())
					{
						capiStore.ImportPrivateKey(keys.GetRawData(), subject, importCertAction);
					}
					else
					{
						if (!keys.HasCertificateEntry())
						{
							throw new PgpException(271, "Cannot import certificate of type (" + KeyFormatter.GetFormatName(keys.GetVersion()) + ") to the Windows certificate store.");
						}
						capiStore.ImportCertificate(keys.GetCertificateBytes(), importCertAction);
					}
				}
				finally
				{
					// Finish runs even when the import throws.
					capiStore.Finish();
				}
			}
			else
			{
				if (IsNativeApiAvailable())
				{
					throw new PgpException(282, "Cannot import certificate to System Certificate Store: IPWSSL_UNMANAGED is not defined.");
				}
				// The managed path imports the raw data when there is a primary key, and the
				// certificate bytes when there is a leaf or certificate entry.
				CngStoreAccess cngStore = new CngStoreAccess();
				cngStore.WriteChunk(storeType, storeData, storePassword);
				try
				{
					if (keys.HasPrimaryKey())
					{
						cngStore.ImportEntry(keys.GetRawData(), password, subject);
					}
					else
					{
						if (!keys.HasLeafEntry() && !keys.HasCertificateEntry())
						{
							throw new PgpException(271, "Cannot import certificate of type (" + KeyFormatter.GetFormatName(keys.GetVersion()) + ") to the Windows certificate store.");
						}
						cngStore.ImportEntry(keys.GetCertificateBytes(), password, subject);
					}
				}
				finally
				{
					cngStore.Finish();
				}
			}
		}

		/// <summary>
		/// Exports the current certificate in exportFormat, with or without the private key, keeps
		/// the result in exportedCert and optionally writes it to fileName. Requires a current
		/// certificate and a non-null password.
		/// </summary>
		internal void ExportCertificate(string fileName, string password)
		{
			if (certificate == null)
			{
				throw new PgpException(272, "A certificate must be specified prior to this operation.");
			}
			string format = exportFormat;
			bool exportKey = exportPrivateKey;
			CertificateKeyStore certKeys = certificate.GetKeyStore();
			// In FIPS mode, a password-protected private-key export as PKCS1, or as PEM for an RSA
			// or DSA key, is refused with code 288.
			if (CryptoSettings.FipsMode && exportKey && password.Length > 0 && (StringHelper2.EqualsIgnoreCase(format, "PKCS1") || (StringHelper2.EqualsIgnoreCase(format, "PEM") && (certKeys.GetActiveKey().IsRsa() || certKeys.GetActiveKey().IsDsa()))))
			{
				throw new PgpException(288, "Cannot export certificate: PKCS1 format is not supported in FIPS compliant mode.");
			}
			LogInfo("Exporting certificate: \n\tExport Format: " + format + "\n\tExport Private Key: " + exportKey + "\n\tPFXFile: " + fileName + "\n\tPassword: " + (GetMaskSensitiveData() ? "******" : password) + "\n\tCurrent Certificate Type: " + KeyFormatter.GetFormatName(certKeys.GetVersion()));
			bool migrated = false;
			// For a system-store certificate on Windows, with no generated key and a migration
			// password set, the key store is re-exported through the CAPI store using that
			// password. migrated is set even when the store is not CAPI, and that skips the direct
			// PFX export below.
			if (CryptoSettings.IsWindows() && certKeys.GetCertificate() != null && (certificate.GetStoreType() == 0 || certificate.GetStoreType() == 1) && exportKey && !certKeys.HasOtherKey() && tpmMigrationPassword.Length > 0)
			{
				CertificateStoreBase2 store = certificate.GetStore();
				if (store is CapiStoreAccess capiStore)
				{
					certKeys = capiStore.ExportWithMigration(certKeys.GetCertificate().KeyInfo.ContainerName, password, KeyFormatter.GetPublicKeyOid(certificate.GetKeyAlgorithm()), tpmMigrationPassword, MapEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), MapEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
				}
				migrated = true;
			}
			// The store's own PFX export is used for PFX or PKCS12 with a private key, unless
			// migration has already replaced the key store.
			if (certKeys.HasPrimaryKey() && exportKey && (StringHelper2.EqualsIgnoreCase("PFX", format) || StringHelper2.EqualsIgnoreCase("PKCS12", format)) && !migrated)
			{
				exportedCert = ExportPfxData(password);
			}
			else
			{
				Hashtable hashtable = new Hashtable();
				if (StringHelper2.EqualsIgnoreCase("JWK", format))
				{
					if (jwkExportX5c)
					{
						// Builds a JSON array of Base64 DER certificates from the chain, so two
						// certificates give ["A", "B"] with their Base64 text in place of A and B,
						// and stores it as the x5c attribute.
						Certificate[] chain = certificate.GetChain();
						if (chain != null && chain.Length > 0)
						{
							string text = "[";
							for (int index = 0; index < chain.Length; index++)
							{
								if (index > 0)
								{
									text += ", ";
								}
								string encodedCert = StringHelper2.ToUtf8String(StringHelper2.EncodeBase64(chain[index].GetDerBytes(), false));
								text = text + "\"" + encodedCert + "\"";
							}
							text += "]";
							DictionaryHelper.Set(certificate.GetAttributes(), "JWK_6_x5c", text);
						}
					}
					string attributeText = "";
					IEnumerator attributeNames = DictionaryHelper.GetKeys(certificate.GetAttributes());
					while (attributeNames.MoveNext())
					{
						// Attribute keys carry a six-character prefix that is cut off for the log:
						// JWK_2_alg is logged as alg and JWK_6_x5c as x5c.
						string attributeName = ((string)attributeNames.Current).Substring(6);
						attributeText = attributeText + "\n\t" + attributeName + ": " + DictionaryHelper.Get(certificate.GetAttributes(), attributeNames.Current);
					}
					if (attributeText.Length > 0)
					{
						LogInfo(attributeText);
					}
					DictionaryHelper.Set(hashtable, "CertAttrs", certificate.GetAttributes());
				}
				if (certComment.Length > 0)
				{
					LogInfo("\n\tComment: " + certComment);
					DictionaryHelper.Set(hashtable, "Comment", certComment);
				}
				if (StringHelper2.EqualsIgnoreCase("PFX", format) || StringHelper2.EqualsIgnoreCase("PKCS12", format))
				{
					// PFX exports through KeyFormatter get the certificate subject under the
					// FakeCertSubject key.
					DictionaryHelper.Set(hashtable, "FakeCertSubject", certificate.GetSubject());
				}
				exportedCert = KeyFormatter.ExportKey(certKeys, format, exportKey, password, hashtable, MapEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), MapEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
			}
			LogInfo("Successfully exported certificate.");
			ReportCertificateFile(exportedCert, "Exported certificate content");
			// Base64 encoding applies only to P7B, which is wrapped as PEM with the PKCS7 label,
			// and to PFX or PKCS12; other formats are left as exported.
			if (encodeExportedCert)
			{
				if (StringHelper2.EqualsIgnoreCase(format, "P7B") || StringHelper2.EqualsIgnoreCase(format, "PKCS12") || StringHelper2.EqualsIgnoreCase(format, "PFX"))
				{
					LogInfo("Encoding the exported certificate data in Base64 format.");
				}
				if (StringHelper2.EqualsIgnoreCase(format, "P7B"))
				{
					exportedCert = StringHelper2.ToPem(exportedCert, "PKCS7");
				}
				else if (StringHelper2.EqualsIgnoreCase(format, "PFX") || StringHelper2.EqualsIgnoreCase(format, "PKCS12"))
				{
					exportedCert = StringHelper2.ToBase64(exportedCert);
				}
			}
			try
			{
				if (!StringHelper2.IsNullOrEmpty(fileName))
				{
					LogInfo("Writing exported certificate data to file: " + fileName + ".");
					// Any write error becomes code 288 carrying the underlying message.
					File.WriteAllBytes(fileName, exportedCert);
				}
			}
			catch (Exception ex)
			{
				string message = "Cannot export certificate: " + PgpException.GetMessage(ex);
				throw new PgpException(288, message);
			}
		}

		/// <summary>
		/// Creates a key pair with the configured algorithm and length, imports it into the named
		/// native key container on Windows when the key allows it, and adds it to keyStore under
		/// keyName. An existing key of that name throws code 221 unless replaceKey is set.
		/// </summary>
		internal void GenerateKeyPair(string keyName)
		{
			if (CryptoSettings.IsWindows() && NativeCertApi.KeyExists(keyName, kspProvider) && !replaceKey)
			{
				throw new PgpException(221, "Could not generate key: A key with that name already exists.");
			}
			if (kspProvider.Equals("Microsoft Platform Crypto Provider") && !IsNativeApiAvailable())
			{
				throw new PgpException(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
			}
			// Reset happens before the try, so it takes effect even when generation then fails.
			keyStore.Reset();
			try
			{
				string algorithm = StringHelper2.IsNullOrEmpty(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
				// A CSP name containing DSS forces DSA; otherwise an empty publicKeyAlgorithm
				// means RSA.
				AsymmetricKey key = KeyFormatter.BuildKeyFromAlgorithm(cspProvider.Contains("DSS") ? "DSA" : algorithm, keyLength);
				if (CryptoSettings.IsWindows() && !key.RequiresInternalApi())
				{
					if (kspProvider.Equals("Microsoft Platform Crypto Provider"))
					{
						byte[] blob = KeyFormatter.ExportPrivateKeyBlob(key);
						// Flags add 128 for replaceKey and 32 for store type 1; with both set they
						// are 160.
						uint flags = (replaceKey ? 128u : 0u) | ((storeType == 1) ? 32u : 0u);
						NativeCertApi.ImportKey(keyName, blob, flags, keyType, kspProvider, KeyFormatter.GetPublicKeyOid(key.Algorithm), tpmMigrationPassword);
					}
					else
					{
						// Other providers receive the key as PKCS#8, exported with an empty
						// password and cut down to the PRIVATE KEY block.
						string pem = KeyFormatter.ExportPkcs8Encrypted(key, "");
						uint flags2 = (replaceKey ? 128u : 0u) | ((storeType == 1) ? 32u : 0u);
						NativeCertApi.ImportKey(keyName, KeyFormatter.GetTaggedBlock(pem, "PRIVATE KEY"), flags2, keyType, kspProvider, "PKCS8_PRIVATEKEY", "");
					}
				}
				key.SetName(keyName);
				keyStore.AddKey(key);
			}
			catch (Exception ex)
			{
				// Every failure inside the try, native import errors included, becomes code 202.
				throw new PgpException(202, "Key creation failed: " + PgpException.GetMessage(ex));
			}
		}

		/// <summary>
		/// Windows only. On the native path it asks the CSP to delete the container; if that fails
		/// it tries deleting the key through kspProvider, and only when both fail does it throw
		/// code 221. Otherwise it opens the container through RSACryptoServiceProvider with
		/// persistence off, so Clear removes it.
		/// </summary>
		internal void DeleteKeySet(string keySetName)
		{
			if (!IsWindows())
			{
				throw new PgpException(702, "Functionality not available on " + Argon2Constants.GetPlatformName() + ".");
			}
			string provider = cspProvider;
			// The provider name is passed by reference and may be adjusted along with the returned
			// type.
			uint providerType = NativeStoreHandle.GetProviderType(ref provider);
			if (IsNativeApiAvailable())
			{
				IntPtr phContext = IntPtr.Zero;
				try
				{
					if (!NativeCertApi.AcquireContext(ref phContext, keySetName, provider, providerType, 16u))
					{
						try
						{
							NativeCertApi.DeleteKey(keySetName, (uint)((storeType == 1) ? 32 : 0), kspProvider);
							// A successful KSP delete returns here; its exception is swallowed so
							// the generic code 221 is thrown instead.
							return;
						}
						catch (Exception)
						{
						}
						throw new PgpException(221, "Could not delete keyset.");
					}
					return;
				}
				finally
				{
					// A context is released only when one was actually acquired.
					if (phContext != IntPtr.Zero)
					{
						NativeCertApi.ReleaseContext(phContext, 0u);
					}
				}
			}
			using (RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider(new CspParameters((int)providerType, provider, keySetName)))
			{
				rSACryptoServiceProvider.PersistKeyInCsp = false;
				rSACryptoServiceProvider.Clear();
			}
		}

		/// <summary>
		/// Builds a PEM certificate request for subject. Extensions from the current certificate,
		/// the request subject alt names, the usage flags and the extended key usage go into one
		/// extension sequence, which is wrapped as a single request attribute. Any error becomes
		/// code 285 with the original exception attached.
		/// </summary>
		internal string CreateCertificateRequest(string subject, string keyName)
		{
			try
			{
				ObjectList2 attributes = new ObjectList2();
				Asn1Validator extensionSequence = null;
				for (int index = 0; index < extensions.Count(); index++)
				{
					CertificateExtension extension = (CertificateExtension)extensions[index];
					Asn1Validator entry = new Asn1Validator();
					entry.BeginSequence();
					entry.AddOid(extension.GetOid());
					entry.AddOctetString(extension.GetValue());
					// The outer sequence is created on first use, so with nothing to add no
					// attribute is emitted; each block below repeats this.
					if (extensionSequence == null)
					{
						extensionSequence = new Asn1Validator();
						extensionSequence.BeginSequence();
					}
					extensionSequence.AddElement(entry);
				}
				if (!StringHelper2.IsNullOrEmpty(requestSubjectAltNames))
				{
					CertificateRequestBuilder altNames = KeyFormatter.ParseSubjectAltNames(requestSubjectAltNames);
					Asn1Validator altNamesEntry = new Asn1Validator();
					altNamesEntry.BeginSequence();
					altNamesEntry.AddOid("2.5.29.17");
					altNamesEntry.AddOctetString(altNames.GetEncoded());
					if (extensionSequence == null)
					{
						extensionSequence = new Asn1Validator();
						extensionSequence.BeginSequence();
					}
					extensionSequence.AddElement(altNamesEntry);
				}
				// Zero or negative flags add no key usage.
				if (requestUsageFlags > 0)
				{
					Asn1BitString bits = new Asn1BitString();
					bits.Content = StringHelper2.ToBytes(requestUsageFlags, 2);
					Asn1Validator usageEntry = new Asn1Validator();
					usageEntry.BeginSequence();
					usageEntry.AddOid("2.5.29.15");
					usageEntry.AddOctetString(bits.GetEncoded());
					if (extensionSequence == null)
					{
						extensionSequence = new Asn1Validator();
						extensionSequence.BeginSequence();
					}
					extensionSequence.AddElement(usageEntry);
				}
				if (!StringHelper2.IsNullOrEmpty(requestExtendedKeyUsage))
				{
					Asn1Validator extendedUsageEntry = new Asn1Validator();
					extendedUsageEntry.BeginSequence();
					extendedUsageEntry.AddOid("2.5.29.37");
					extendedUsageEntry.AddOctetString(KeyFormatter.EncodeExtendedKeyUsage(requestExtendedKeyUsage));
					if (extensionSequence == null)
					{
						extensionSequence = new Asn1Validator();
						extensionSequence.BeginSequence();
					}
					extensionSequence.AddElement(extendedUsageEntry);
				}
				if (extensionSequence != null)
				{
					CertificateRequestData requestData = new CertificateRequestData();
					Asn1ExplicitTag tag = new Asn1ExplicitTag();
					tag.SetContent(extensionSequence.GetEncoded());
					// Attribute type under which the extension sequence is sent.
					requestData.AttributeType.Value = "1.2.840.113549.1.9.14";
					requestData.AttributeValues.AddElement(tag);
					attributes.Add(requestData);
				}
				// Key choice: the CSRKey setting first, then an existing key named keyName in the
				// software key storage provider (public part only), and otherwise a new key with
				// the configured algorithm and length.
				AsymmetricKey key = keyStore.FindKeyByName("CSRKey");
				if (key != null)
				{
					LogInfo("Using private key specified by the CSRKey setting.");
				}
				if (key == null)
				{
					if (CryptoSettings.IsWindows() && NativeCertApi.KeyExists(keyName, "Microsoft Software Key Storage Provider"))
					{
						key = new AsymmetricKey();
						byte[] rgbPublicKey = NativeCertApi.ExportPublicKey(keyName);
						KeyFormatter.ImportPublicKey(key, rgbPublicKey, false, false, "");
					}
					else
					{
						string algorithm = StringHelper2.IsNullOrEmpty(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
						key = KeyFormatter.BuildKeyFromAlgorithm(cspProvider.Contains("DSS") ? "DSA" : algorithm, keyLength);
					}
				}
				CsrSignResult request = KeyFormatter.CreateCertificationRequest(key, subject, signatureAlgorithm, attributes);
				return StringHelper2.ToUtf8String(StringHelper2.ToPem(request.GetEncoded(), "CERTIFICATE REQUEST"));
			}
			catch (Exception ex)
			{
				throw new PgpException(ex, 285, ex.Message);
			}
		}

		/// <summary>
		/// Tries the current certificate's store first and returns its result when non-empty; an
		/// error there is only logged. Otherwise it signs with KeyFormatter using the current
		/// certificate as issuer, and wraps that failure as code 202. Requires a current
		/// certificate.
		/// </summary>
		internal string SignCertificateRequest(byte[] request, int serialNumber)
		{
			string text = "";
			CertificateStoreBase2 store = certificate.GetStore();
			try
			{
				text = store.Compute(request, serialNumber, validityOffset, validityTime, signatureAlgorithm);
				if (!StringHelper2.IsNullOrEmpty(text))
				{
					return text;
				}
			}
			catch (Exception ex)
			{
				LogInfo("CSR signing via Windows API failed: " + PgpException.GetMessage(ex));
			}
			try
			{
				text = KeyFormatter.SignCertificationRequest(request, serialNumber, validityOffset, validityTime, certificate, signatureAlgorithm);
				return text;
			}
			catch (Exception ex2)
			{
				throw new PgpException(202, "CSR signing failed: " + PgpException.GetMessage(ex2));
			}
		}

		internal string LoadCertificateFromStore(string specification)
		{
			string[] array = new string[1];
			// Finds a certificate by specification and makes it current; the one-element array
			// receives a text result from the lookup, and that text is returned.
			certificate = KeyFormatter.FindCertificateInStore(specification, array);
			return array[0];
		}

		/// <summary>
		/// Windows only. Opens the configured store, converts PEM PKCS#7 input to decoded bytes
		/// first, and writes the result under keyName with the CSP name and key type; the store is
		/// finished even when the write fails.
		/// </summary>
		internal void ImportSignedRequest(byte[] data, string keyName)
		{
			if (!IsWindows())
			{
				throw new PgpException(702, "Functionality not available on " + Argon2Constants.GetPlatformName() + ".");
			}
			CertificateStoreBase2 store = OpenCertificateStore();
			// Detection relies on the exact PEM header at the start; DER input and other PEM
			// labels are passed on unchanged.
			if (ByteBuffer2.StartsWith(data, StringHelper2.ToUtf8Bytes("-----BEGIN PKCS7-----")))
			{
				LogInfo("Decoding signed CSR from PKCS#7 format.");
				PfxStoreAccess pkcs7Store = new PfxStoreAccess();
				pkcs7Store.WriteChunk(12, data, "");
				data = pkcs7Store.GetDecodedBytes();
			}
			try
			{
				LogInfo("Importing signed CSR into current certificate store.");
				store.WriteRaw(data, keyName, cspProvider, keyType);
			}
			finally
			{
				store.Finish();
			}
			LogInfo("Successfully imported signed CSR into current certificate store.");
		}

		/// <summary>
		/// Works only on the native path and throws code 702 otherwise. Lists each CSP container
		/// with its two key specs, then appends the containers of kspProvider, all as tab-separated
		/// rows in output.
		/// </summary>
		internal string EnumerateCertificateStoresText()
		{
			if (IsNativeApiAvailable())
			{
				uint contextFlags = 4026531840u;
				// The first call asks for the first container, and later calls, with 0, ask for
				// the next one.
				uint enumFlags = 1u;
				byte[] array = new byte[1000];
				// One byte is kept out of the reported size so the buffer always ends in a zero
				// byte, which ReadNullTerminatedString relies on. The size is reset each round
				// because the native call overwrites it.
				int size = array.Length - 1;
				output = new StringWriter();
				NativeStoreHandle provider = new NativeStoreHandle();
				provider.Open(cspProvider, null, contextFlags);
				string containerName = "";
				while (NativeCertApi.GetProviderParam(provider.GetHandle(), 2u, array, ref size, enumFlags))
				{
					ThrowPendingError();
					enumFlags = 0u;
					size = array.Length - 1;
					containerName = ReadNullTerminatedString(array);
					NativeStoreHandle container = new NativeStoreHandle();
					try
					{
						container.Open(cspProvider, containerName, 0u);
						// Key specs 1 and 2 are written separately, and a key spec that does not
						// load writes nothing.
						WriteCertificateProperty(container, 1, containerName);
						WriteCertificateProperty(container, 2, containerName);
					}
					catch
					{
						// A container that cannot be opened still gets a row, with zeros and an
						// empty algorithm.
						WriteStoreEntry(containerName, 0, "", 0);
					}
				}
				EnumerateCertificateContainers(kspProvider);
				return output.ToString();
			}
			throw new PgpException(702, "Functionality not available on " + Argon2Constants.GetPlatformName() + ".");
		}

		private string ReadNullTerminatedString(byte[] data)
		{
			byte[] terminator = new byte[1];
			// Reads the bytes up to the first zero byte.
			int size = ByteBuffer2.IndexOf(data, terminator);
			return StringHelper2.GetString(data, 0, size);
		}

		/// <summary>
		/// Writes one row for each key the storage provider reports; the provider handle is freed
		/// even when enumeration throws.
		/// </summary>
		internal void EnumerateCertificateContainers(string providerName)
		{
			IntPtr intPtr = IntPtr.Zero;
			IntPtr pProviderInfo = IntPtr.Zero;
			try
			{
				intPtr = NativeCertApi.OpenStorageProvider(providerName);
				string pwszContainerName = "";
				string pwszProvName = "";
				int dwLegacyKeySpec = 0;
				int dwProvType = 0;
				while (NativeCertApi.EnumKeys(intPtr, ref pProviderInfo, 0u, ref pwszContainerName, ref pwszProvName, ref dwLegacyKeySpec, ref dwProvType))
				{
					WriteStoreEntry(pwszContainerName, dwProvType, pwszProvName, dwLegacyKeySpec);
				}
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					NativeCertApi.FreeObject(intPtr);
				}
			}
		}

		/// <summary>
		/// Writes a row only when the key spec loads. The first key query is turned into an
		/// algorithm name through the OID info lookup, and the first four bytes of the second are
		/// read as the key length; each stays empty or zero when its query fails.
		/// </summary>
		internal void WriteCertificateProperty(NativeStoreHandle handle, int keySpec, string containerName)
		{
			if (handle.LoadUserKey(keySpec) && handle.GetKeyHandle() != IntPtr.Zero)
			{
				int cbData = 0;
				byte[] array = new byte[1000];
				int pdwDataLen = array.Length;
				string text = "";
				if (NativeCertApi.GetKeyParam(handle.GetKeyHandle(), 7u, array, ref pdwDataLen, 0u))
				{
					text = NativeCertApi.GetOidInfoName(NativeCertApi.FindOidInfo(3u, array, 0));
				}
				if (NativeCertApi.GetKeyParam(handle.GetKeyHandle(), 9u, array, ref pdwDataLen, 0u))
				{
					cbData = BitConverter.ToInt32(array, 0);
				}
				WriteStoreEntry(containerName, keySpec, text, cbData);
			}
		}

		internal void ResetConfiguration()
		{
			// Restores the defaults, which also clears the current certificate.
			ResetDefaults();
		}

		/// <summary>
		/// Returns the store settings to type 0 with the name MY and no password, drops the current
		/// certificate, and picks the PFX encryption: the PBES1-RC2-40-CBC OID on Windows without
		/// AES PFX support, otherwise the PBES2-AES-256-CBC OID. Fields not set here, such as
		/// keyLength or logLevel, keep their values.
		/// </summary>
		private void ResetDefaults()
		{
			publicExponent = 65537;
			keyType = 1;
			SetCertificateObject(null);
			storeType = 0;
			storeData = StringHelper2.GetBytes("MY");
			storePassword = "";
			if (CryptoSettings.IsWindows() && !CryptoSettings.SupportsAesPfxEncryption())
			{
				pfxKeyEncryptionAlgorithm = "1.2.840.113549.1.12.1.6";
				pfxCertEncryptionAlgorithm = "1.2.840.113549.1.12.1.6";
			}
			else
			{
				pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
				pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
			}
			issuerSubject = "";
			// Seeds the serial number from the current tick count, so two resets give different
			// seeds unless they fall within the same tick.
			SetSerialNumberSeed(string.Concat(DateTime.Now.Ticks));
			if (pkcs11Session != null)
			{
				pkcs11Session.Reset();
			}
		}

		/// <summary>
		/// Windows only; lists user store names, one per line. The native path enumerates through
		/// storeEnumCallback, and the managed path reads the subkey names under the current user's
		/// SystemCertificates registry key.
		/// </summary>
		internal string EnumerateUserCertificateStores()
		{
			if (!IsWindows())
			{
				throw new PgpException(702, "Functionality not available on " + Argon2Constants.GetPlatformName() + ".");
			}
			output = new StringWriter();
			if (IsNativeApiAvailable())
			{
				// This value is the only difference from the machine variant below, which passes
				// 131072.
				if (!NativeCertApi.EnumSystemStores(65536, IntPtr.Zero, IntPtr.Zero, storeEnumCallback))
				{
					// An error raised inside the callback is rethrown first; otherwise code 279
					// carries the last native error text.
					ThrowPendingError();
					string message = $"Error enumerating certificate stores: {NativeCertApi.GetLastErrorMessage()}";
					throw new PgpException(279, message);
				}
			}
			else
			{
				EnumerateRegistryStores(Registry.CurrentUser);
			}
			return output.ToString();
		}

		internal string EnumerateMachineCertificateStores()
		{
			if (!IsWindows())
			{
				throw new PgpException(702, "Functionality not available on " + Argon2Constants.GetPlatformName() + ".");
			}
			output = new StringWriter();
			if (IsNativeApiAvailable())
			{
				if (!NativeCertApi.EnumSystemStores(131072, IntPtr.Zero, IntPtr.Zero, storeEnumCallback))
				{
					ThrowPendingError();
					string message = $"Error enumerating certificate stores: {NativeCertApi.GetLastErrorMessage()}";
					throw new PgpException(279, message);
				}
			}
			else
			{
				EnumerateRegistryStores(Registry.LocalMachine);
			}
			return output.ToString();
		}

		private void EnumerateRegistryStores(RegistryKey root)
		{
			// A missing key writes nothing; each subkey name is decoded before it is written.
			RegistryKey registryKey = root.OpenSubKey("Software\\Microsoft\\SystemCertificates");
			if (registryKey != null)
			{
				string[] subKeyNames = registryKey.GetSubKeyNames();
				for (int index = 0; index < subKeyNames.Length; index++)
				{
					string storeName = StringHelper2.DecodeStoreName(subKeyNames[index]);
					WriteLine(storeName);
				}
			}
		}

		/// <summary>
		/// Store types 20 and 23 list token certificates through a private PKCS#11 session that is
		/// reset afterwards, one row per object with its private-key flag. Other types open the
		/// store through OpenCertificateStore and hand it this manager, returning whatever has been
		/// written to output by then.
		/// </summary>
		internal string ListCertificateStores()
		{
			output = new StringWriter();
			if (storeType == 20 || storeType == 23)
			{
				// List mode 1 routes the session's codec callbacks through this manager, which
				// forwards them to bufferCodec.
				IBufferCodec codec = ((pkcs11ListMode == 1) ? this : null);
				Pkcs11Session session = new Pkcs11Session(codec, new object());
				try
				{
					session.ApplyConfigurationSetting("ListMode=" + pkcs11ListMode);
					// storeData is passed as text together with the slot id and storePassword.
					session.LoadSlotCertificates(StringHelper2.GetString(storeData), pkcs11SlotId, storePassword);
					ObjectList2 keyObjects = session.GetKeyObjects();
					for (int index = 0; index < keyObjects.Count(); index++)
					{
						Certificate tokenCert = (Certificate)keyObjects.Get(index);
						WriteCertificateDetail(tokenCert.GetRawBytes(), tokenCert.GetSubject(), tokenCert.GetIssuer(), tokenCert.GetSerialNumber(), tokenCert.HasPrivateKey());
					}
				}
				finally
				{
					session.Reset();
				}
				return output.ToString();
			}
			CertificateStoreBase2 store = OpenCertificateStore();
			try
			{
				store.AddItem(this);
			}
			finally
			{
				store.Finish();
			}
			return output.ToString();
		}

		/// <summary>
		/// Chooses the store class in order: types 11 and 12 always use PfxStoreAccess; otherwise
		/// the CAPI store whenever the native API is available; then CNG for 0 and 1, the base
		/// store for 6 and above, Pkcs12Store for 2 and 3, and code 271 for anything else. For
		/// example, type 7 without the native API gets CertificateStoreBase, while type 4 throws.
		/// Callers must call Finish on the result.
		/// </summary>
		private CertificateStoreBase2 OpenCertificateStore()
		{
			LogInfo("Opening certificate store: \nStore Type: " + KeyFormatter.GetFormatName(storeType) + "\nPassword: " + (GetMaskSensitiveData() ? "******" : storePassword));
			ReportCertificateFile(storeData, "Store content");
			CertificateStoreBase2 store = null;
			if (storeType == 11 || storeType == 12)
			{
				store = new PfxStoreAccess();
			}
			else if (IsNativeApiAvailable())
			{
				store = new CapiStoreAccess();
			}
			else if (storeType == 0 || storeType == 1)
			{
				store = new CngStoreAccess();
			}
			else if (storeType >= 6)
			{
				store = new CertificateStoreBase();
			}
			else
			{
				if (storeType != 3 && storeType != 2)
				{
					throw new PgpException(271, "Store type not supported.");
				}
				store = new Pkcs12Store();
			}
			// Loads storeData with storePassword before the store is returned.
			store.WriteChunk(storeType, storeData, storePassword);
			LogInfo("Successfully opened certificate store.");
			return store;
		}

		/// <summary>
		/// Validates the current certificate's chain and writes one row per chain member, all with
		/// the same flags and status. Requires a current certificate with a non-empty chain.
		/// </summary>
		internal string ListCertificateDetails()
		{
			if (certificate == null)
			{
				throw new PgpException(272, "A certificate must be specified prior to this operation.");
			}
			output = new StringWriter();
			int[] validationFlags = new int[1];
			int[] chainStatus = new int[1];
			Certificate[] chain = certificate.GetChain();
			if (chain == null || chain.Length == 0)
			{
				throw new PgpException(272, "A certificate must be specified prior to this operation.");
			}
			// On Windows without the native API, validity is checked here, and bit 1 is set when
			// any member's check returns 0.
			if (CryptoSettings.IsWindows() && !IsNativeApiAvailable())
			{
				for (int index = 0; index < chain.Length; index++)
				{
					if (chain[index].CheckValidity(certValidateTimePoint) == 0)
					{
						validationFlags[0] |= 1;
					}
				}
			}
			// Fills the one-element flag and status arrays; the native chain engine is used when
			// it is enabled for this instance.
			KeyFormatter.ValidateCertificateChain(chain, CryptoSettings.NativeApiEnabled && !useInternalApi, searchMachineStore, caCertFilePaths, validationFlags, chainStatus);
			Certificate[] entries = chain;
			foreach (Certificate entry in entries)
			{
				WriteCertificateEntry(entry.GetEncodedBytes(), entry.GetSubject(), entry.GetIssuer(), entry.GetSerialNumber(), validationFlags[0], chainStatus[0]);
			}
			return output.ToString();
		}

		/// <summary>
		/// Builds the chain for the current certificate using caCertFilePaths, then checks
		/// revocation through CRLs at certValidateTimePoint.
		/// </summary>
		internal void CheckCertificateCrl()
		{
			CertificateChainValidator validator = new CertificateChainValidator();
			validator.SetSystemStorePath(caCertFilePaths);
			List<Certificate> chain = validator.BuildChain(certificate);
			validator.CheckCrl(chain, true, certValidateTimePoint);
		}

		/// <summary>
		/// Works like CheckCertificateCrl but checks revocation through OCSP.
		/// </summary>
		internal void CheckCertificateOcsp()
		{
			CertificateChainValidator validator = new CertificateChainValidator();
			validator.SetSystemStorePath(caCertFilePaths);
			List<Certificate> chain = validator.BuildChain(certificate);
			validator.CheckOcsp(chain, true, certValidateTimePoint);
		}

		/// <summary>
		/// Exports a PFX from whichever store holds the current certificate: CAPI (optionally with
		/// the chain), CNG, or Pkcs12Store through KeyFormatter; any other store throws code 288.
		/// </summary>
		private byte[] ExportPfxData(string password)
		{
			CertificateStoreBase2 store = certificate.GetStore();
			byte[] result;
			if (store is CapiStoreAccess capiStore)
			{
				result = capiStore.ExportPfx(password, exportCertChain);
			}
			else if (store is CngStoreAccess cngStore)
			{
				result = cngStore.ReadItem(password);
			}
			else
			{
				if (!(store is Pkcs12Store))
				{
					throw new PgpException(288, "Cannot export certificate to PFX.");
				}
				result = KeyFormatter.ExportKey(certificate.GetKeyStore(), exportFormat, exportPrivateKey, password, new Hashtable(), MapEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), MapEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
			}
			return result;
		}

		/// <summary>
		/// Called by native enumeration for each store; once the base class holds a pending error
		/// it returns false, which stops the enumeration.
		/// </summary>
		private bool OnSystemStoreEnumerated(IntPtr storeName, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr argument)
		{
			WriteLine(Marshal.PtrToStringUni(storeName));
			return base.PendingError == null;
		}

		/// <summary>
		/// Flags and status are printed in lowercase hex, so 26 appears as 1a.
		/// </summary>
		internal void WriteCertificateEntry(byte[] data, string subject, string issuer, string serialNumber, int flags, int status)
		{
			if (stampWriter != null)
			{
				stampWriter.WriteStampBlock(data, subject, issuer, serialNumber, flags, status);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", new object[5]
			{
				subject,
				issuer,
				serialNumber,
				flags,
				status
			});
		}

		/// <summary>
		/// Rows are tab-separated: subject, issuer, serial and the private-key flag as True or
		/// False.
		/// </summary>
		internal void WriteCertificateDetail(byte[] data, string subject, string issuer, string serialNumber, bool hasPrivateKey)
		{
			if (stampWriter != null)
			{
				stampWriter.WriteStampFlagged(data, subject, issuer, serialNumber, hasPrivateKey);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3}", new object[4]
			{
				subject,
				issuer,
				serialNumber,
				hasPrivateKey
			});
		}

		/// <summary>
		/// Row holding the container name, key spec, algorithm and key length.
		/// </summary>
		internal void WriteStoreEntry(string containerName, int keySpec, string algorithm, int keyLength)
		{
			if (stampWriter != null)
			{
				stampWriter.WriteStampPair(containerName, keySpec, algorithm, keyLength);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3}", new object[4]
			{
				containerName,
				keySpec,
				algorithm,
				keyLength
			});
		}

		/// <summary>
		/// Overrides the base class hook and sends tag codes only to the stamp writer; the explicit
		/// IBufferCodec version below sends them to bufferCodec instead.
		/// </summary>
		public override void SetBufferTag(int code, string text)
		{
			if (stampWriter != null)
			{
				stampWriter.WriteStampCode(code, text);
			}
		}

		/// <summary>
		/// Requires output to have been set by the calling list method.
		/// </summary>
		internal void WriteLine(string text)
		{
			if (stampWriter != null)
			{
				stampWriter.WriteStampName(text);
			}
			output.WriteLine(text);
		}

		/// <summary>
		/// Log entries reach only the stamp writer; without one they are discarded.
		/// </summary>
		internal void WriteLogEntry(int level, string message, string category)
		{
			if (stampWriter != null)
			{
				stampWriter.WriteStampTriple(level, message, category);
			}
		}

		/// <summary>
		/// Runs only at log level 3 or higher. When the bytes name an existing file, that file's
		/// contents are logged instead, and binary content is Base64-wrapped first.
		/// </summary>
		public void ReportCertificateFile(byte[] data, string label)
		{
			if (logLevel < 3)
			{
				return;
			}
			if (File.Exists(StringHelper2.GetString(data)))
			{
				data = KeyFormatter.ReadFileBytes(StringHelper2.GetString(data));
			}
			if (StringHelper2.IsBinary(data))
			{
				data = StringHelper2.EncodeBase64Wrapped(1, data);
			}
			LogWithLevel(3, label + ": \n" + StringHelper2.ToUtf8String(data), "Certificate Store");
		}

		public void LogInfo(string message)
		{
			LogWithLevel(1, message, "Info");
		}

		/// <summary>
		/// Drops messages above logLevel and removes one trailing CRLF, so a message that already
		/// ends a line does not produce an empty one.
		/// </summary>
		public void LogWithLevel(int level, string message, string category)
		{
			if (level > logLevel)
			{
				return;
			}
			if (message.EndsWith("\r\n", StringComparison.Ordinal))
			{
				message = message.Substring(0, message.Length - 2);
			}
			WriteLogEntry(level, message, category);
		}

		/// <summary>
		/// Names used only in the import log; an unknown code gets a fixed message.
		/// </summary>
		private string GetImportActionName(int action)
		{
			switch (action)
			{
			case 1:
				return "CERT_STORE_ADD_NEW";
			case 2:
				return "CERT_STORE_ADD_USE_EXISTING ";
			case 3:
				return "CERT_STORE_ADD_REPLACE_EXISTING";
			case 4:
				return "CERT_STORE_ADD_ALWAYS";
			case 5:
				return "CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES";
			case 6:
				return "CERT_STORE_ADD_NEWER";
			case 7:
				return "CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES";
			default:
				return "Unknown import certificate action value.";
			}
		}

		/// <summary>
		/// Each IBufferCodec member forwards to bufferCodec and does nothing while it is null.
		/// </summary>
		void IBufferCodec.EncodeBufferBlock(byte[] data, string name, byte[] id, string label, int type, int flags)
		{
			if (bufferCodec != null)
			{
				bufferCodec.EncodeBufferBlock(data, name, id, label, type, flags);
			}
		}

		void IBufferCodec.DecodeBufferBlock(byte[] data, string name, byte[] id, int type, Hashtable attributes, ref byte[] result)
		{
			if (bufferCodec != null)
			{
				bufferCodec.DecodeBufferBlock(data, name, id, type, attributes, ref result);
			}
		}

		void IBufferCodec.SetBufferTag(int code, string text)
		{
			if (bufferCodec != null)
			{
				bufferCodec.SetBufferTag(code, text);
			}
		}

		void IBufferCodec.SetBufferCount(int current, int total)
		{
			if (bufferCodec != null)
			{
				bufferCodec.SetBufferCount(current, total);
			}
		}

		void IBufferCodec.EncodeBufferRecord(int slotId, string description, string label, bool present, string manufacturer, string model, string serialNumber)
		{
			if (bufferCodec != null)
			{
				bufferCodec.EncodeBufferRecord(slotId, description, label, present, manufacturer, model, serialNumber);
			}
		}

		/// <summary>
		/// Maps friendly names to OIDs, and anything else, an OID included, is returned unchanged.
		/// For example, PBES2-AES-128-CBC becomes 2.16.840.1.101.3.4.1.2, while
		/// 1.2.840.113549.1.12.1.6 stays as it is.
		/// </summary>
		private string MapEncryptionAlgorithm(string algorithm)
		{
			switch (algorithm)
			{
			case "PBES2-AES-256-CBC":
				return "2.16.840.1.101.3.4.1.42";
			case "PBES2-AES-128-CBC":
				return "2.16.840.1.101.3.4.1.2";
			case "PBES2-DES-EDE3-CBC":
				return "1.2.840.113549.3.7";
			case "PBES1-RC4-128":
				return "1.2.840.113549.1.12.1.1";
			case "PBES1-RC4-40":
				return "1.2.840.113549.1.12.1.2";
			case "PBES1-3-KeyTripleDES-CBC":
				return "1.2.840.113549.1.12.1.3";
			case "PBES1-2-KeyTripleDES-CBC":
				return "1.2.840.113549.1.12.1.4";
			case "PBES1-RC2-128-CBC":
				return "1.2.840.113549.1.12.1.5";
			case "PBES1-RC2-40-CBC":
				return "1.2.840.113549.1.12.1.6";
			default:
				return algorithm;
			}
		}

		/// <summary>
		/// Normalizes through MapEncryptionAlgorithm, so names and OIDs both work: PBES1-RC4-40 and
		/// its OID give true, and PBES2-AES-256-CBC gives false. A null argument maps to null, and
		/// calling Equals on it throws.
		/// </summary>
		private bool IsPbes1Algorithm(string algorithm)
		{
			string oid = MapEncryptionAlgorithm(algorithm);
			if (oid.Equals("1.2.840.113549.1.12.1.1") || oid.Equals("1.2.840.113549.1.12.1.2") || oid.Equals("1.2.840.113549.1.12.1.3") || oid.Equals("1.2.840.113549.1.12.1.4") || oid.Equals("1.2.840.113549.1.12.1.5") || oid.Equals("1.2.840.113549.1.12.1.6"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Upserts one extension by OID. A null or empty value removes the existing entry, and when
		/// no entry matches it adds nothing.
		/// </summary>
		private void SetCustomExtension(string oid, byte[] value)
		{
			int index = 0;
			while (index < customExtensions.Count())
			{
				if (oid.Equals(((CertificateExtension)customExtensions.ItemAt(index)).GetOid()))
				{
					if (value == null || value.Length == 0)
					{
						customExtensions.RemoveItem(index);
					}
					else
					{
						((CertificateExtension)customExtensions.Get(index)).SetValue(value);
					}
					return;
				}
				index++;
			}
			// Reached only when nothing matched; a non-empty value is then appended as a
			// non-critical extension.
			if (value == null || value.Length == 0)
			{
				return;
			}
			customExtensions.Add(new CertificateExtension(oid, value, false));
		}

		/// <summary>
		/// Returns the value of the first matching entry, or null, which callers treat as absent.
		/// </summary>
		private byte[] GetCustomExtensionValue(string oid)
		{
			for (int index = 0; index < customExtensions.Count(); index++)
			{
				CertificateExtension extension = (CertificateExtension)customExtensions.Get(index);
				if (oid.Equals(extension.GetOid()))
				{
					return extension.GetValue();
				}
			}
			return null;
		}

		private static Hashtable sharedState = new Hashtable();
	}
}
