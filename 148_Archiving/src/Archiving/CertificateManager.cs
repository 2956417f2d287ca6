/*
 * Manages one current certificate together with the settings used to create, issue, import, export
 * and validate certificates, key pairs and certificate requests. Settings arrive either through
 * the typed Get/Set accessors or through ApplyConfigurationSetting. That method matches a setting
 * name and either returns the current value as text or stores a new one, handing unknown names to
 * the base class. The operations read the shared fields storeType, certificateData and password to
 * pick a store class or an output target, and several of them throw EdiException 272 when no
 * certificate is set. Listing and validation methods first replace the output writer; the Log
 * methods then append tab-separated lines to it and forward each event to the optional
 * EventLogger, and the caller receives the collected text. PEM bundle stores read during chain
 * validation are cached in a static table shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace Archiving
{
	/// <summary>
	/// Holds all configuration as instance fields, so one instance keeps its settings across calls
	/// until ResetConfiguration restores the subset handled by ResetFields.
	/// </summary>
	internal sealed class CertificateManager : AuthenticatorBase
	{
		/// <summary>
		/// Keeping the delegate in a field keeps it reachable while native code holds a pointer to
		/// it during store enumeration. It stays null unless the constructor ran
		/// InitializeCallback, which happens only in managed mode when b() is true.
		/// </summary>
		private DomainLocator.pB storeEnumCallback;

		/// <summary>
		/// Selects the native code path in AddToWindowsStore, DeleteKeyset, ListCryptoProviders,
		/// the store listings, OpenCertificateStore and ValidateChain. It is true only when both
		/// base checks pass and UseInternalSecurityApi is false, so setting that public field at
		/// any time switches later calls to the managed paths.
		/// </summary>
		internal Boolean CanUseNativeApi()
		{
			bool ret = AuthenticatorBase.b() && AuthenticatorBase.J && !UseInternalSecurityApi;
			return ret;
		}

		#region Constructors

		private void InitializeCallback()
		{
			storeEnumCallback = new DomainLocator.pB(OnSystemStore);
		}

		/// <summary>
		/// Defaults to managed mode, so the native callback can be prepared when b() is true.
		/// </summary>
		internal CertificateManager(Object containerObject, Object ownerObject)
			: this(containerObject, ownerObject, false)
		{
		}

		/// <summary>
		/// The current certificate, or null when none is set. Configuration readers fall back to
		/// customExtensions while it is null, and several operations throw 272 in that case.
		/// </summary>
		private KeyMaterial certificate = new KeyMaterial();
		/// <summary>
		/// Replaced by the certificate's own extension list whenever SetCertificate receives a
		/// non-null value. CreateCertificateRequest copies every entry into the request, and
		/// certificate creation uses it when customExtensions is empty.
		/// </summary>
		private ObjectList certificateExtensions = new ObjectList();
		/// <summary>
		/// Extensions built through configuration while no certificate is set, or through the
		/// CertCustomExtension* settings. When non-empty, this list takes precedence over the
		/// certificate's list in CreateCertificate and IssueCertificate.
		/// </summary>
		private ObjectList customExtensions = new ObjectList();
		private int keyLength = 2048;
		/// <summary>
		/// Passed to the native store import and logged by name; with the default 3,
		/// GetImportActionName gives CERT_STORE_ADD_REPLACE_EXISTING.
		/// </summary>
		private int importCertAction = 3;
		/// <summary>
		/// The value 99 makes ParseCertificate skip CheckStoreType, so any parsed type is accepted.
		/// </summary>
		private int importCertStoreType = 99;
		private int keyType = 0;
		private int publicExponent = 0;
		/// <summary>
		/// Chooses where certificates go and which store class opens certificateData. The log text
		/// names 0 the user store and 1 the machine store.
		/// </summary>
		private int storeType = 0;
		private int validityTime = 365;
		private int validityOffset = 0;
		private String certComment = "";
		private String extraData = "";
		private String protectedPassword = "";
		private String signatureAlgorithm = "SHA256";
		private String publicKeyAlgorithm = "";
		private String password = "";
		private String cryptoProvider = "Microsoft Base Cryptographic Provider v1.0";
		private Boolean replaceKey = false;
		/// <summary>
		/// Its meaning follows storeType: CreateCertificate treats it as a file path for types 2
		/// and 6 and overwrites it with raw certificate bytes for types 3 and 7. ResetFields
		/// restores the initial value.
		/// </summary>
		private Byte[] certificateData = ByteConverter.sQ("MY");
		/// <summary>
		/// Holds the result of the last SaveCertificateFile or ExportCertificate call, whether or
		/// not a file was written; the ExportedCert and SavedCert settings read it back.
		/// </summary>
		private Byte[] exportedData = AuthenticatorBase.d;
		private Boolean encodeExportedCert = false;
		/// <summary>
		/// A semicolon-separated list read by ValidateChain on Unix when CoreFoundation is
		/// unavailable; files that do not exist are skipped.
		/// </summary>
		private String caCertFilePaths = "/etc/ssl/ca-bundle.pem;" +
										 "/etc/pki/tls/certs/ca-bundle.crt;" +
										 "/etc/ssl/certs/ca-certificates.crt;" +
										 "/etc/pki/tls/cacert.pem";
		/// <summary>
		/// Collects the text returned by the listing and validation methods. Each of those methods
		/// assigns a new writer before logging, and the Log* methods that write to it expect it to
		/// be non-null.
		/// </summary>
		private StringWriter output = null;
		private EventLogger logger = null;
		private String requestSubjectAltNames = "";
		private int requestUsageFlags = 0;
		private String requestExtendedKeyUsage = "";
		/// <summary>
		/// CreateCertificate forces this to true for Ed25519, Ed448 and ECDSA_ algorithms and
		/// restores the previous value in a finally block.
		/// </summary>
		public Boolean UseInternalSecurityApi = false;
		private String exportFormat = "PFX";
		private String certificateOutputFormat = "PEM";
		private Boolean exportPrivateKey = true;
		private Boolean jwkExportX5C = false;
		/// <summary>
		/// Holds keys produced by CreateKeyPair and the key set through the CSRKey setting.
		/// CreateCertificateRequest prefers the entry named "CSRKey".
		/// </summary>
		private CertificateEntry createdKeys = new CertificateEntry();
		/// <summary>
		/// LogAtLevel passes only messages whose level is at or below this value. The default 1
		/// lets LogInfo through, and LogCertificateContent needs 3 or more.
		/// </summary>
		private int logLevel = 1;
		private Boolean searchMachineStore = true;
		/// <summary>
		/// Passed to the time check on each chain certificate and to the OCSP and CRL checks; it is
		/// set only through the CertValidateTimePoint setting.
		/// </summary>
		private String validateTimePoint = "";
		/// <summary>
		/// Created on first use by the PKCS11DllPath setting; the other PKCS11 readers return ""
		/// while it is null.
		/// </summary>
		private Pkcs11Session pkcs11Session = null;
		private String pkcs11SlotId = "";

		/// <summary>
		/// The logger is taken only when containerObject is an EventLogger; otherwise all events go
		/// only to output. ResetFields runs last, so its values replace the field initializers, for
		/// example keyType changes from 0 to 1.
		/// </summary>
		internal CertificateManager(Object containerObject, Object ownerObject, Boolean unmanaged)
			: base(ownerObject)
		{
			if (containerObject is EventLogger)
			{
				logger = (EventLogger)containerObject;
			}

			UseInternalSecurityApi = unmanaged;

			if (!unmanaged && AuthenticatorBase.b())
			{
				InitializeCallback();
			}

			ResetFields();
		}
		#endregion

		#region InternalAccessors
		internal ObjectList GetChainCertificates()
		{
			ObjectList ret = certificateExtensions;
			return ret;
		}

		internal KeyMaterial GetCertificate()
		{
			KeyMaterial ret = certificate;
			return ret;
		}
		/// <summary>
		/// A null value clears the certificate but leaves certificateExtensions holding the
		/// previous certificate's list.
		/// </summary>
		internal void SetCertificate(KeyMaterial value)
		{
			certificate = value;
			if (value != null)
			{
				certificateExtensions = value.ddp();
			}
		}

		internal void SetStoreType(int value)
		{
			storeType = value;
		}
		internal int GetStoreType()
		{
			int ret = storeType;
			return ret;
		}

		/// <summary>
		/// Stores the whole array through SetCertificateDataRange, starting at 0 with the array's
		/// length.
		/// </summary>
		internal void SetCertificateBytes(Byte[] value)
		{
			SetCertificateDataRange(value, 0, value.Length);
		}

		internal void SetCertificateDataRange(Byte[] value, int start, int length)
		{
			certificateData = ByteConverter.BQ(value, start, length);
		}

		internal Byte[] GetCertificateData()
		{
			Byte[] ret = certificateData;
			return ret;
		}

		internal void SetPassword(String value)
		{
			password = value;
		}
		internal String GetPassword()
		{
			String ret = password;
			return ret;
		}

		internal int GetValidityTime()
		{
			int ret = validityTime;
			return ret;
		}
		internal void SetValidityTime(int value)
		{
			validityTime = value;
		}

		internal int GetKeyLength()
		{
			int ret = keyLength;
			return ret;
		}
		internal void SetKeyLength(int value)
		{
			keyLength = value;
		}

		internal int GetKeyType()
		{
			int ret = keyType;
			return ret;
		}
		/// <summary>
		/// Only 1 and 2 are accepted; any other value throws 202 and the stored key type stays
		/// unchanged.
		/// </summary>
		internal void SetKeyType(int value)
		{
			Boolean valid = value == 2 || value == 1;
			if (!valid)
			{
				throw new EdiException(202, "KeyType must be either 1 or 2.");
			}
			keyType = value;
		}

		internal String GetCryptoProvider()
		{
			String ret = cryptoProvider;
			return ret;
		}
		internal void SetCryptoProvider(String value)
		{
			cryptoProvider = value;
		}

		/// <summary>
		/// Null is treated as an empty string, and the text is passed through ByteConverter.ai
		/// before it is stored, so the field never holds the raw value.
		/// </summary>
		internal void SetProtectedPassword(String value)
		{
			if (value == null)
			{
				value = "";
			}
			protectedPassword = ByteConverter.ai(8, value);
		}
		internal void SetSignatureAlgorithm(String value)
		{
			signatureAlgorithm = (value != null) ? value : "";
		}
		internal String GetSignatureAlgorithm()
		{
			String ret = signatureAlgorithm;
			return ret;
		}
		internal void SetPublicKeyAlgorithm(String value)
		{
			publicKeyAlgorithm = (value != null) ? value : "";
		}
		internal String GetPublicKeyAlgorithm()
		{
			String ret = publicKeyAlgorithm;
			return ret;
		}

		internal void SetCaCertFilePaths(String value)
		{
			caCertFilePaths = value;
		}

		internal String GetExportFormat()
		{
			String ret = exportFormat;
			return ret;
		}
		internal void SetExportFormat(String value)
		{
			exportFormat = value;
		}

		internal Boolean GetExportPrivateKey()
		{
			Boolean ret = exportPrivateKey;
			return ret;
		}
		internal void SetExportPrivateKey(Boolean value)
		{
			exportPrivateKey = value;
		}

		internal Byte[] GetExportedData()
		{
			Byte[] ret = exportedData;
			return ret;
		}

		/// <summary>
		/// The stored value "OpenSSHPublicKey" is reported as "OpenSSH", which SaveCertificateFile
		/// then passes to KeyDecoder.ExportKey. Every other value is returned unchanged, while the
		/// CertificateOutputFormat setting still reads back the raw stored value.
		/// </summary>
		internal String GetCertificateOutputFormat()
		{
			String ret;
			if (ByteConverter.av(certificateOutputFormat, "OpenSSHPublicKey"))
			{
				ret = "OpenSSH";
			}
			else
			{
				ret = certificateOutputFormat;
			}
			return ret;
		}
		#endregion

		#region Configuration
		/// <summary>
		/// Each branch matches one setting name with dCh. When dlz() is true the branch returns the
		/// current value as text; otherwise it stores the value from dSg, dSd, dSW or dSi and
		/// execution falls through to the final return of "". Names matched by no branch go to the
		/// base class.
		/// </summary>
		protected internal override string ApplyConfigurationSetting(ConfigItem setting)
		{
			byte[] extensionValue;
			bool wasEditable;
			byte[] encoded;
			AsnInteger usage;

			if (setting.dCh("CertValidityTime"))
			{
				if (setting.dlz())
					return GetValidityTime().ToString();
				SetValidityTime(setting.dSg());
			}
			else if (setting.dCh("CertValidityOffset"))
			{
				if (setting.dlz())
					return validityOffset.ToString();
				validityOffset = setting.dSg();
			}
			else if (setting.dCh("CertKeyLength"))
			{
				if (setting.dlz())
					return GetKeyLength().ToString();
				SetKeyLength(setting.dSg());
			}
			else if (setting.dCh("CSP"))
			{
				if (setting.dlz())
					return GetCryptoProvider();
				SetCryptoProvider(setting.dSd());
			}
			else if (setting.dCh("CertKeyType"))
			{
				if (setting.dlz())
					return GetKeyType().ToString();
				SetKeyType(setting.dSg());
			}
			else if (setting.dCh("CertFriendlyName"))
			{
				// Read-only: reading it without a certificate, or writing it, does nothing and
				// returns "".
				if (setting.dlz() && certificate != null)
					return certificate.dWd();
			}
			else if (setting.dCh("CertificateOutputFormat"))
			{
				if (setting.dlz())
					return certificateOutputFormat;
				certificateOutputFormat = setting.dSW();
			}
			else if (setting.dCh("ExportFormat"))
			{
				if (setting.dlz())
					return exportFormat;
				exportFormat = setting.dSW();
				// Choosing any export format also turns private key export back on, so a caller
				// who wants it off must set that after the format.
				exportPrivateKey = true;
			}
			else if (setting.dCh("CertComment"))
			{
				if (setting.dlz())
					return certComment;
				certComment = setting.dSd();
			}
			else if (setting.dCh("ImportCertAction"))
			{
				if (setting.dlz())
					return importCertAction.ToString();
				importCertAction = setting.dSg();
			}
			else if (setting.dCh("CertSignatureAlgorithm"))
			{
				if (setting.dlz())
					return GetSignatureAlgorithm();
				SetSignatureAlgorithm(setting.dSd());
			}
			else if (setting.dCh("CertPublicKeyAlgorithm"))
			{
				if (setting.dlz())
					return GetPublicKeyAlgorithm();
				SetPublicKeyAlgorithm(setting.dSd());
			}
			else if (setting.dCh("ReplaceKey"))
			{
				if (setting.dlz())
					return replaceKey.ToString();
				replaceKey = setting.dSi();
			}
			else if (setting.dCh("KeyFormat"))
			{
				// KeyFormat is a static member of KeyDecoder, so writing it affects every
				// instance, not only this one.
				if (setting.dlz())
					return KeyDecoder.PendingCount.ToString();
				KeyDecoder.PendingCount = setting.dSg();
			}
			else if (setting.dCh("RequestSubjectAltNames"))
			{
				if (setting.dlz())
					return requestSubjectAltNames;
				requestSubjectAltNames = setting.dSW();
			}
			else if (setting.dCh("RequestUsageFlags"))
			{
				if (setting.dlz())
					return requestUsageFlags.ToString();
				requestUsageFlags = setting.dSg();
			}
			else if (setting.dCh("RequestExtendedKeyUsage"))
			{
				if (setting.dlz())
					return requestExtendedKeyUsage;
				requestExtendedKeyUsage = setting.dSW();
			}
			else if (setting.dCh("CertUsageFlags"))
			{
				if (setting.dlz())
				{
					extensionValue = certificate != null ? certificate.P("2.5.29.15") : GetExtensionValue("2.5.29.15");
					return KeyDecoder.GetKeyUsageByte(extensionValue).ToString();
				}
				if (certificate != null)
				{
					// The certificate's editable flag is saved, forced on for the change and
					// restored in finally, so a failing write does not leave the certificate
					// editable.
					wasEditable = certificate.ddl();
					try
					{
						certificate.V(true);
						certificate.nV(setting.dSg());
					}
					finally
					{
						certificate.V(wasEditable);
					}
				}
				else
				{
					// With no certificate, a value of 0 leaves encoded null, which makes
					// SetExtension remove any stored key usage entry instead of writing a zero
					// value.
					encoded = null;
					if (setting.dSg() != 0)
					{
						usage = new AsnInteger();
						usage.flf = ByteConverter.aR(setting.dSg(), 2);
						encoded = usage.M();
					}
					SetExtension("2.5.29.15", encoded);
				}
			}
			else if (setting.dCh("CertUsage"))
			{
				if (setting.dlz())
				{
					extensionValue = certificate != null ? certificate.P("2.5.29.15") : GetExtensionValue("2.5.29.15");
					return KeyDecoder.FormatKeyUsage(KeyDecoder.GetKeyUsageByte(extensionValue));
				}
				if (certificate != null)
				{
					wasEditable = certificate.ddl();
					try
					{
						certificate.V(true);
						certificate.b(setting.dSd());
					}
					finally
					{
						certificate.V(wasEditable);
					}
				}
				else
				{
					encoded = null;
					// The text usage value is parsed into flags here too, as the certificate does
					// when one is set.
					if (KeyDecoder.ParseKeyUsage(setting.dSd()) != 0)
					{
						usage = new AsnInteger();
						usage.flf = ByteConverter.aR(KeyDecoder.ParseKeyUsage(setting.dSd()), 2);
						encoded = usage.M();
					}
					SetExtension("2.5.29.15", encoded);
				}
			}
			else if (setting.dCh("SubjectAltNames") || setting.dCh("CertSubjectAltNames"))
			{
				if (setting.dlz())
				{
					extensionValue = certificate != null ? certificate.P("2.5.29.17") : GetExtensionValue("2.5.29.17");
					return extensionValue == null ? "" : KeyDecoder.FormatSubjectAltNames(extensionValue);
				}
				if (certificate != null)
				{
					wasEditable = certificate.ddl();
					try
					{
						certificate.V(true);
						certificate.w(setting.dSd());
					}
					finally
					{
						certificate.V(wasEditable);
					}
				}
				else
				{
					// Empty text gives null, which removes the stored entry through SetExtension;
					// other text is parsed and encoded.
					encoded = ByteConverter.wM(setting.dSd()) ? null : KeyDecoder.ParseSubjectAltNames(setting.dSd()).M();
					SetExtension("2.5.29.17", encoded);
				}
			}
			else if (setting.dCh("CertExtendedKeyUsage"))
			{
				if (setting.dlz())
				{
					extensionValue = certificate != null ? certificate.P("2.5.29.37") : GetExtensionValue("2.5.29.37");
					return KeyDecoder.FormatKeyPurposes(extensionValue);
				}
				if (certificate != null)
				{
					wasEditable = certificate.ddl();
					try
					{
						certificate.V(true);
						certificate.y(setting.dSd());
					}
					finally
					{
						certificate.V(wasEditable);
					}
				}
				else
				{
					encoded = ByteConverter.wM(setting.dSd()) ? null : KeyDecoder.EncodeKeyPurposes(setting.dSd());
					SetExtension("2.5.29.37", encoded);
				}
			}
			else if (setting.dCh("BasicConstraints"))
			{
				if (setting.dlz())
				{
					extensionValue = certificate != null ? certificate.P("2.5.29.19") : GetExtensionValue("2.5.29.19");
					if (extensionValue != null)
					{
						return ByteConverter.sD(extensionValue) ?? "";
					}
					return "";
				}
				if (certificate != null)
				{
					wasEditable = certificate.ddl();
					try
					{
						certificate.V(true);
						// The text is converted with sH and stored as the raw extension value, so
						// it must use the form that sD produces when reading.
						certificate.K("2.5.29.19", ByteConverter.sH(setting.dSW()));
					}
					finally
					{
						certificate.V(wasEditable);
					}
				}
				else
				{
					encoded = ByteConverter.sH(setting.dSW());
					SetExtension("2.5.29.19", encoded);
				}
			}
			else
			{
				if (setting.dCh("CertIsGenerated") && setting.dlz())
				{
					// Reports False when no certificate is set.
					return (certificate != null && certificate.diT()).ToString();
				}
				if (setting.dCh("ExportedCert"))
				{
					// ExportedCert returns its value whether dlz() is true or not; the bytes go
					// through ak first only when sB reports true for them.
					return ByteConverter.sk(ByteConverter.sB(exportedData) ? ByteConverter.ak(8, exportedData) : exportedData);
				}
				if (setting.dCh("SavedCert") && setting.dlz())
				{
					return ByteConverter.sk(ByteConverter.sB(exportedData) ? ByteConverter.ak(8, exportedData) : exportedData);
				}

				if (setting.dCh("JWKAlgorithm"))
				{
					// The JWK settings live in the certificate's attribute table under prefixed
					// keys, so they are lost when the certificate is replaced. Writing any of them
					// without a certificate throws 202.
					if (setting.dlz())
						return certificate == null ? "" : (string)CollectionUtil.s(certificate.ddT(), "JWK_2_alg");
					if (certificate == null)
						throw new EdiException(202, "Cert must be set before attempting to set this configuration setting.");
					CollectionUtil.D(certificate.ddT(), "JWK_2_alg", setting.dSW());
				}
				else if (setting.dCh("JWKKeyId"))
				{
					if (setting.dlz())
						return certificate == null ? "" : (string)CollectionUtil.s(certificate.ddT(), "JWK_2_kid");
					if (certificate == null)
						throw new EdiException(202, "Cert must be set before attempting to set this configuration setting.");
					CollectionUtil.D(certificate.ddT(), "JWK_2_kid", setting.dSW());
				}
				else if (setting.dCh("JWKKeyOps"))
				{
					if (setting.dlz())
						return certificate == null ? "" : (string)CollectionUtil.s(certificate.ddT(), "JWK_1_key_ops");
					if (certificate == null)
						throw new EdiException(202, "Cert must be set before attempting to set this configuration setting.");
					CollectionUtil.D(certificate.ddT(), "JWK_1_key_ops", setting.dSW());
				}
				else if (setting.dCh("JWKUse"))
				{
					if (setting.dlz())
						return certificate == null ? "" : (string)CollectionUtil.s(certificate.ddT(), "JWK_2_use");
					if (certificate == null)
						throw new EdiException(202, "Cert must be set before attempting to set this configuration setting.");
					CollectionUtil.D(certificate.ddT(), "JWK_2_use", setting.dSW());
				}
				else if (setting.dCh("JWKExportX5C"))
				{
					// Only read by ExportCertificate for the JWK format.
					if (setting.dlz())
						return jwkExportX5C.ToString();
					jwkExportX5C = setting.dSi();
				}
				else if (setting.dCh("CACertFilePaths"))
				{
					if (setting.dlz())
						return caCertFilePaths;
					// Replaces the whole semicolon-separated list, so callers who want to keep the
					// defaults must repeat them.
					caCertFilePaths = setting.dSW();
				}
				else
				{
					if (setting.dCh("ImportCertFormat") && setting.dlz())
					{
						// Always reads back as "". The write path is not matched here and
						// continues to the later branches.
						return "";
					}

					if (setting.dCh("CSRKey"))
					{
						if (setting.dlz())
						{
							// Reading returns "" when no CSRKey has been stored, otherwise its
							// PKCS#8 text.
							KeyContainer csrKey = createdKeys.O("CSRKey");
							return csrKey == null ? "" : KeyDecoder.ExportPkcs8Text(csrKey);
						}
						KeyContainer newKey = new KeyContainer();
						try
						{
							// Parse errors are rewrapped as 202 with the cause's message, and a
							// key without private material is rejected next, so only complete
							// private keys replace the stored one.
							KeyDecoder.YQ(newKey, setting.dSW());
						}
						catch (Exception exc)
						{
							throw new EdiException(202, "Invalid key: " + EdiException.j(exc));
						}
						if (!newKey.D())
						{
							throw new EdiException(202, "Invalid key. Private key is required.");
						}
						// Any earlier CSRKey entry is removed before the new key is named and
						// added, so at most one CSRKey entry exists at a time.
						createdKeys.y("CSRKey");
						newKey.c("CSRKey");
						createdKeys.b(newKey);
					}
					else
					{
						if (setting.dCh("CreatedKey") && setting.dlz())
						{
							if (!createdKeys.xf())
							{
								return "";
							}
							// Returns the encrypted PKCS#8 export and the Base64 export of the
							// same key joined by CRLF, or "" when xf reports no keys.
							return KeyDecoder.ExportPkcs8Encrypted(createdKeys.Gp(), "") + "\r\n" + KeyDecoder.ExportPkcs8Base64(createdKeys.Gp());
						}

						if (setting.dCh("LogLevel"))
						{
							if (setting.dlz())
								return logLevel.ToString();
							logLevel = setting.dSg();
						}
						else if (setting.dCh("EncodeExportedCert"))
						{
							if (setting.dlz())
								return encodeExportedCert.ToString();
							encodeExportedCert = setting.dSi();
						}
						else if (setting.dCh("ImportCertStoreType"))
						{
							if (setting.dlz())
								return importCertStoreType.ToString();
							importCertStoreType = setting.dSg();
						}
						else if (setting.dCh("CertCustomExtensionCount"))
						{
							if (setting.dlz())
								return customExtensions.Size().ToString();
							// Writing a count discards every existing entry, including those added
							// by CertUsage or SubjectAltNames without a certificate. It then adds
							// that many blank extensions for the indexed settings to fill; a count
							// of 3 gives entries at indexes 0, 1 and 2.
							customExtensions.Clear();
							for (int index = 0; index < setting.dSg(); index++)
							{
								customExtensions.Add(new CertificateExtension());
							}
						}
						else if (setting.dCh("CertCustomExtensionCritical"))
						{
							// The index comes from dlp(); a value greater than the current count
							// throws 202 before the entry is read.
							if (setting.dlp() > customExtensions.Size())
								throw new EdiException(202, "Index out of Extensions boundary");
							CertificateExtension extension = (CertificateExtension)customExtensions.ItemAt(setting.dlp());
							if (setting.dlz())
								return extension.q().ToString();
							extension.n(setting.dSi());
						}
						else if (setting.dCh("CertCustomExtensionOID"))
						{
							if (setting.dlp() > customExtensions.Size())
								throw new EdiException(202, "Index out of Extensions boundary");
							CertificateExtension extension = (CertificateExtension)customExtensions.ItemAt(setting.dlp());
							if (setting.dlz())
								return extension.e();
							extension.H(setting.dSW());
						}
						else if (setting.dCh("CertCustomExtensionValue"))
						{
							if (setting.dlp() > customExtensions.Size())
								throw new EdiException(202, "Index out of Extensions boundary");
							CertificateExtension extension = (CertificateExtension)customExtensions.ItemAt(setting.dlp());
							if (setting.dlz())
								return ByteConverter.sD(extension.b());
							// The value text is converted with sH to raw bytes, matching the sD
							// conversion used when reading.
							extension.V(ByteConverter.sH(setting.dSW()));
						}
						else if (setting.dCh("X509Algorithm") && setting.dlz())
						{
							// Read-only; without a certificate it returns "" through the final
							// return.
							if (certificate != null)
								return certificate.dil();
						}
						else if (setting.dCh("X509SignatureAlgorithm") && setting.dlz())
						{
							if (certificate != null)
								return certificate.diS();
						}
						else if (setting.dCh("SearchMachineStore"))
						{
							if (setting.dlz())
								return searchMachineStore.ToString();
							searchMachineStore = setting.dSi();
						}
						else if (AuthenticatorBase.b() && setting.dCh("PKCS11DllPath"))
						{
							if (pkcs11Session == null)
							{
								pkcs11Session = new Pkcs11Session(null, eeo);
							}
							if (setting.dlz())
								return pkcs11Session.j();
							pkcs11Session.M(setting.dSW());
						}
						else
						{
							// Reading this before PKCS11DllPath has created a session returns "".
							if (AuthenticatorBase.b() && setting.dCh("PKCS11CheckSlotEvent"))
							{
								if (pkcs11Session == null)
								{
									return "";
								}
								return pkcs11Session.n().ToString();
							}
							if (AuthenticatorBase.b() && setting.dCh("PKCS11ListSlots"))
							{
								if (pkcs11Session == null)
								{
									return "";
								}
								// H() is called before the slots are read. Each slot then becomes
								// one CRLF-terminated line of seven semicolon-separated fields.
								pkcs11Session.H();
								String slotList = "";
								List<Pkcs11SlotInfo> slots = pkcs11Session.r();
								for (int index = 0; index < slots.Count; index++)
								{
									Pkcs11SlotInfo slot = slots[index];
									slotList = slotList + slot.H + ";" + slot.s + ";" + slot.h + ";" + slot.U + ";" + slot.B + ";" + slot.C + ";" + slot.P + "\r\n";
								}
								return slotList;
							}
							if (AuthenticatorBase.b() && setting.dCh("PKCS11ParseStore"))
							{
								// The value must contain at least two parts separated by ';'. The
								// first is converted with sH and the second goes in the position
								// other constructor calls use for the password; the result is the
								// DLL path and slot ID joined by ';'.
								String storeValue = setting.dSW();
								String[] parts = ByteConverter.aC(storeValue, ";");
								KeyMaterial store = new KeyMaterial(20, ByteConverter.sH(parts[0]), parts[1], "*");
								String dllPath = (string)CollectionUtil.s(store.ddT(), "PKCS11_DLL_PATH");
								int slotId = (int)CollectionUtil.s(store.ddT(), "PKCS11_SLOT_ID");
								return dllPath + ";" + slotId;
							}
							if (AuthenticatorBase.b() && setting.dCh("PKCS11SlotId"))
							{
								if (setting.dlz())
									return pkcs11SlotId;
								pkcs11SlotId = setting.dSW();
							}
							else
							{
								if (setting.dCh("HasOCSP") && setting.dlz())
								{
									// With no certificate this reports True; otherwise it is True
									// only when the authority information access extension (OID
									// 1.3.6.1.5.5.7.1.1) is present and non-empty.
									bool hasOcsp = certificate == null;
									if (certificate != null)
									{
										encoded = certificate.P("1.3.6.1.5.5.7.1.1");
										hasOcsp = encoded != null && encoded.Length > 0;
									}
									return hasOcsp.ToString();
								}
								if (setting.dCh("HasCRL") && setting.dlz())
								{
									bool hasCrl = certificate == null;
									if (certificate != null)
									{
										encoded = certificate.P("2.5.29.31");
										hasCrl = encoded != null && encoded.Length > 0;
									}
									return hasCrl.ToString();
								}

								if (setting.dCh("CheckOCSP"))
								{
									// Errors while reading the chain are swallowed, so the check
									// runs with whatever certificates were collected, possibly
									// none. The check fires for any access to this name and
									// returns "" unless it throws.
									ObjectList chain = new ObjectList();
									try
									{
										KeyMaterial[] chainCerts = certificate.ddE();
										for (int index = 0; chainCerts != null && index < chainCerts.Length; index++)
										{
											chain.Add(chainCerts[index]);
										}
									}
									catch (Exception)
									{
									}
									KeyDecoder.b(certificate, certificate, chain, "", true, validateTimePoint);
								}
								else if (setting.dCh("CheckCRL"))
								{
									ObjectList chain = new ObjectList();
									try
									{
										KeyMaterial[] chainCerts = certificate.ddE();
										for (int index = 0; chainCerts != null && index < chainCerts.Length; index++)
										{
											chain.Add(chainCerts[index]);
										}
									}
									catch (Exception)
									{
									}
									// Runs the same way as CheckOCSP but through KeyDecoder.C,
									// with the collected chain and validateTimePoint.
									KeyDecoder.C(certificate, 0, certificate, chain, "", true, validateTimePoint);
								}
								else if (setting.dCh("CertValidateTimePoint"))
								{
									if (setting.dlz())
										return validateTimePoint;
									validateTimePoint = setting.dSW();
								}
								else
								{
									return base.ApplyConfigurationSetting(setting);
								}
							}
						}
					}
				}
			}
			return "";
		}
		#endregion

		#region PublicMethods

		/// <summary>
		/// Goes through SetCertificate, so certificateExtensions is refreshed from the parsed
		/// certificate.
		/// </summary>
		internal void ImportCertificate(String value)
		{
			SetCertificate(new KeyMaterial(value));
		}

		internal void SaveCertificateFile(String filePath)
		{
			String errMsg;
			if (certificate == null)
			{
				errMsg = "A certificate must be specified prior to this operation.";
				throw new EdiException(272, errMsg);
			}

			// Uses the mapped output format, so "OpenSSHPublicKey" is exported as "OpenSSH". For
			// JWK the certificate's attribute table is passed along so the stored JWK values
			// appear in the output.
			String outputFormat = GetCertificateOutputFormat();
			Hashtable attributes = new Hashtable();
			if (ByteConverter.av("JWK", outputFormat))
			{
				CollectionUtil.D(attributes, "CertAttrs", certificate.ddT());
			}
			if (certComment.Length > 0)
			{
				CollectionUtil.D(attributes, "Comment", certComment);
			}

			try
			{
				// P7B output comes straight from the certificate; every other format goes through
				// ExportKey without the private key.
				if (ByteConverter.av("P7B", outputFormat))
				{
					exportedData = certificate.ddJ();
				}
				else
				{
					exportedData = KeyDecoder.ExportKey(certificate.ddQ(), outputFormat, false, "", attributes);
				}
			}
			catch (EdiException exc)
			{
				// Error 292 from the exporter is reported as 202 naming the configured format; any
				// other EdiException is rethrown unchanged.
				if (exc.G() == 292)
				{
					errMsg = string.Format("CertificateOutputFormat \"{0}\" not supported.", certificateOutputFormat);
					throw new EdiException(202, errMsg);
				}
				throw exc;
			}

			// exportedData is already set at this point, so an empty path still leaves the result
			// readable through the ExportedCert setting.
			if (!ByteConverter.wM(filePath))
			{
				EdiWriter writer = null;
				try
				{
					try
					{
						writer = new EdiWriter(filePath);
						writer.dgJ(exportedData);
					}
					catch (EdiException)
					{
						// A null writer means the constructor failed (303); otherwise the write
						// failed (305). The finally block closes a writer that was opened either
						// way.
						if (writer == null)
						{
							throw new EdiException(303, "Cannot open certificate file.");
						}
						throw new EdiException(305, "Cannot read from certificate file.");
					}
				}
				finally
				{
					if (writer != null)
					{
						writer.ddm();
					}
				}
			}
		}

		/// <summary>
		///   Creates a self-signed certificate for the specified subject and places it in the current store.
		/// </summary>
		/// <param name="subject">Distinguished name of the certificate.</param>
		/// <param name="serialNumber">Serial number of the certificate.</param>
		internal void CreateCertificate(String subject, int serialNumber)
		{
			// The flag is saved before any change so the finally block can restore it even if
			// creation throws.
			bool prevInternal = UseInternalSecurityApi;
			String algorithm = publicKeyAlgorithm.ToUpper();
			// Ed25519, Ed448 and ECDSA_ algorithms are compared in upper case and always use the
			// internal API for this call.
			if (algorithm.Equals("ED25519") || algorithm.Equals("ED448") || algorithm.StartsWith("ECDSA_", StringComparison.Ordinal))
			{
				UseInternalSecurityApi = true;
			}
			try
			{
				LogInfo("Creating certificate:\n\tSubject: " + subject + "\n\tSerial Number: " + serialNumber + "\n\tValidity Offset: " + validityOffset + "\n\tValidity Time: " + validityTime + "\n\tIssuer: null\n\tCSP: " + cryptoProvider + "\n\tKey Length: " + keyLength + "\n\tSignature Algorithm: " + signatureAlgorithm + "\n\tPublic Key Algorithm: " + publicKeyAlgorithm);

				// Store types 0 and 1 go to the system store, 2 writes a PFX file named by
				// certificateData, 3 keeps PFX bytes in certificateData, 6 writes a PEM file and 7
				// keeps PEM text in memory. Any other type throws 702.
				if (storeType == 0 || storeType == 1 || storeType == 2 || storeType == 3 || storeType == 6 || storeType == 7)
				{
					LogInfo("Creating PFX certificate and setting it to the Certificate property.");
					// The null issuer argument marks a self-signed certificate; the current
					// certificate, if any, only supplies the value from ddh().
					Byte[] pfxCert = KeyDecoder.x(subject, serialNumber, password, validityOffset, validityTime, null,
												  certificate == null ? null : certificate.ddh(), customExtensions.Size() > 0 ? customExtensions : GetChainCertificates(), keyLength, signatureAlgorithm, publicKeyAlgorithm);

					if (storeType == 1 || storeType == 0)
					{
						LogInfo("Adding newly created certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
						CertificateEntry certStore = new CertificateEntry();
						certStore.G(pfxCert, false, password);
						AddToWindowsStore(certStore, password, subject);
					}
					else if (storeType == 2)
					{
						EdiWriter writer = new EdiWriter(ByteConverter.su(certificateData));
						writer.dgJ(pfxCert);
						writer.ddm();
					}
					else if (storeType == 3)
					{
						// certificateData now holds the PFX itself, so the KeyMaterial built at
						// the end loads it from memory.
						certificateData = ByteConverter.L(pfxCert);
					}
					else
					{
						KeyMaterial created = new KeyMaterial(3, pfxCert, "", "*");
						CertificateEntry entry = created.ddQ();
						Byte[] certPem = KeyDecoder.ExportKey(entry, "X509", false, "", new Hashtable());
						// The private key is exported as PKCS1 when the key reports U() or w(),
						// otherwise as PKCS8, and is appended after the certificate PEM so one
						// text holds both.
						Byte[] keyPem = KeyDecoder.ExportKey(entry, entry.Gp().U() || entry.Gp().w() ? "PKCS1" : "PKCS8", true, "", new Hashtable());
						String combined = ByteConverter.sk(certPem) + ByteConverter.sk(keyPem);
						if (storeType == 6)
						{
							EdiWriter writer = new EdiWriter(ByteConverter.su(certificateData));
							writer.dgJ(ByteConverter.sP(combined));
							writer.ddm();
						}
						else
						{
							certificateData = ByteConverter.sP(combined);
						}
					}
				}
				else
				{
					throw new EdiException(702, "Functionality not available");
				}

				LogInfo("Successfully created certificate, setting it to the Certificate property.");
				LogCertificateContent(certificateData, "Created certificate content");

				// Built while the forced flag is still in effect, so the new KeyMaterial sees the
				// value used during creation.
				String useInternalSecurityAPIConfig = "UseInternalSecurityAPI=" + UseInternalSecurityApi;

				// certificateData is a store name or path for types 0, 1, 2 and 6, and the new
				// bytes for types 3 and 7.
				SetCertificate(new KeyMaterial(storeType, certificateData, password, subject, useInternalSecurityAPIConfig));
			}
			finally
			{
				UseInternalSecurityApi = prevInternal;
			}
		}

		/// <summary>
		///   Issues a certificate for the specified subject, signed with the current certificate.
		/// </summary>
		/// <param name="subject">Distinguished name of the certificate.</param>
		/// <param name="serialNumber">Serial number of the certificate.</param>
		internal void IssueCertificate(String subject, int serialNumber)
		{
			// A certificate must be set, since its subject is logged and it signs the new
			// certificate.
			LogInfo("Issuing a certificate:\n\tSubject: " + subject + "\n\tSerial Number: " + serialNumber + "\n\tValidity Offset: "
					+ validityOffset + "\n\tValidity Time: " + validityTime + "\n\tIssuer Subject: " + certificate.dWh() + "\n\tCSP: " + cryptoProvider
					+ "\n\tKey Length: " + keyLength + "\n\tSignature Algorithm: " + signatureAlgorithm);

			// Only store types 0 and 1 are accepted; every other type throws 702.
			if (storeType == 0 || storeType == 1)
			{
				LogInfo("Issuing certificate and setting it to the Certificate property.");
				Byte[] pfxCert = KeyDecoder.x(subject, serialNumber, password, validityOffset, validityTime, certificate,
											  certificate.ddh(), customExtensions.Size() > 0 ? customExtensions : GetChainCertificates(), keyLength, signatureAlgorithm, publicKeyAlgorithm);

				LogInfo("Adding newly issued certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
				CertificateEntry certStore = new CertificateEntry();
				certStore.G(pfxCert, false, password);
				AddToWindowsStore(certStore, password, subject);
			}
			else
			{
				throw new EdiException(702, "Functionality not available");
			}

			LogInfo("Issued the certificate successfully, setting it to the Certificate property.");

			// Reloads from the same store settings through SetCertificate, so
			// certificateExtensions follows the newly loaded certificate.
			SetCertificate(new KeyMaterial(storeType, certificateData, password, subject));
		}

		internal void ClearCertificate()
		{
			String errMsg;
			if (certificate == null)
			{
				errMsg = "A certificate must be specified prior to this operation.";
				throw new EdiException(272, errMsg);
			}

			// ddk is called on the old certificate before the reference is dropped;
			// certificateExtensions keeps the old list.
			certificate.ddk();
			SetCertificate(null);
		}

		/// <summary>
		///   Parses certificate data and imports it into the current store.
		/// </summary>
		/// <param name="data">certificate data</param>
		/// <param name="certPassword">password for the certificate data</param>
		/// <param name="subject">subject of the cert</param>
		internal void ParseCertificate(String data, String certPassword, String subject)
		{
			// The certificate password is masked in the log, and only its presence is shown.
			LogInfo("Parsing the input certificate. (password: " + (String.IsNullOrEmpty(certPassword) ? "" : "********") + ", subject: " + subject + ")");
			LogCertificateContent(ByteConverter.sg(data), "Input certificate");

			CertificateEntry certStore = new CertificateEntry();
			try
			{
				// The password is logged above, masked; the
				// parse log is written even when the parse throws.
				certStore.G(ByteConverter.sg(data), true, certPassword);
				certStore.U(subject);
			}
			finally
			{
				LogInfo(certStore.Gr());
			}

			// With the default 99 any parsed type is accepted; otherwise the parsed type must
			// match the configured one.
			if (importCertStoreType != 99)
			{
				CheckStoreType(importCertStoreType, certStore.O());
			}

			// The target store is chosen by storeType, so this throws 282 unless storeType is 0 or
			// 1.
			AddToWindowsStore(certStore, certPassword, subject);
		}

		/// <summary>
		/// Expected types 0 and 1, and any value not listed in the switch, accept every actual
		/// type. Types 6, 8 and 13 accept one another, as do 7, 9 and 10, and the rest must match
		/// exactly. For example, expected 8 with actual 6 passes, while expected 2 with actual 3
		/// throws 271.
		/// </summary>
		private void CheckStoreType(int expType, int actType)
		{
			if (expType == 0 || expType == 1)
			{
				return;
			}

			String exceptMsg = "Cannot open certificate store: invalid CertStoreType(expected: " + KeyDecoder.bn(expType) + ", actual: " + KeyDecoder.bn(actType) + ")";
			EdiException exception = new EdiException(271, exceptMsg);
			switch (expType)
			{
				case 2:
					if (actType != 2) throw exception;
					break;
				case 3:
					if (actType != 3) throw exception;
					break;
				case 6:
				case 8:
				case 13:
					if (!(actType == 8 || actType == 6 || actType == 13)) throw exception;
					break;
				case 7:
				case 9:
				case 10:
					if (!(actType == 9 || actType == 7 || actType == 10)) throw exception;
					break;
				case 11:
					if (actType != 11) throw exception;
					break;
				case 12:
					if (actType != 12) throw exception;
					break;
				case 14:
					if (actType != 14) throw exception;
					break;
				case 15:
					if (actType != 15) throw exception;
					break;
				case 16:
					if (actType != 16) throw exception;
					break;
				case 17:
					if (actType != 17) throw exception;
					break;
				case 18:
					if (actType != 18) throw exception;
					break;
				case 19:
					if (actType != 19) throw exception;
					break;
			}
		}

		/// <summary>
		/// The destination is the system store named by certificateData and opened with the
		/// manager's password field; certPassword is used only for the data being imported.
		/// </summary>
		private void AddToWindowsStore(CertificateEntry certStore, String certPassword, String subject)
		{
			String exceptMsg;
			if (!(storeType == 1 || storeType == 0))
			{
				exceptMsg = "Cannot import certificates into a " + KeyDecoder.bn(storeType) + " store.";
				throw new EdiException(282, exceptMsg);
			}

			LogInfo("Importing the certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");

			LogInfo("Import Certificate Action: " + importCertAction + " (" + GetImportActionName(importCertAction) + ")");
			if (CanUseNativeApi())
			{
				WinCertStore storeNative = new WinCertStore();
				storeNative.RR(storeType, certificateData, password);
				try
				{
					// The order matters: the first of t(), K() and Z() that holds decides which
					// store method gets the data.
					if (certStore.t())
					{
						storeNative.hS(certStore.M(), subject, certPassword, importCertAction);
					}
					else if (certStore.K())
					{
						storeNative.V(certStore.V(), subject, importCertAction);
					}
					else if (certStore.Z())
					{
						storeNative.U(certStore.D(), importCertAction);
					}
					else
					{
						throw new EdiException(271, "Cannot import certificate of type (" + KeyDecoder.bn(certStore.O()) + ") to the Windows certificate store.");
					}
				}
				finally
				{
					// dim closes the store even when the import throws.
					storeNative.dim();
				}
			}
			else
			{
				WinSystemCertStore storeWin32 = new WinSystemCertStore();
				storeWin32.RR(storeType, certificateData, password);
				try
				{
					if (certStore.t())
					{
						// In the managed path, data for which t() holds is added with its
						// password, and K() or Z() data is added through D().
						storeWin32.A(certStore.V(), certPassword, subject);
					}
					else if (certStore.K() || certStore.Z())
					{
						storeWin32.A(certStore.D(), certPassword, subject);
					}
					else
					{
						throw new EdiException(271, "Cannot import certificate of type (" + KeyDecoder.bn(certStore.O()) + ") to the Windows certificate store.");
					}
				}
				finally
				{
					storeWin32.dim();
				}
			}
		}

		/// <summary>
		///   Exports the current certificate in the configured export format.
		/// </summary>
		/// <param name="filePath">file path for the exported certificate</param>
		/// <param name="pfxPassword">password for the exported data</param>
		internal void ExportCertificate(String filePath, String pfxPassword)
		{
			// The format and private key flag are copied first so the whole export uses one
			// consistent pair.
			if (certificate == null)
			{
				String errMsg = "A certificate must be specified prior to this operation.";
				throw new EdiException(272, errMsg);
			}

			String format = exportFormat;
			bool exportPriv = exportPrivateKey;

			CertificateEntry certStore = certificate.ddQ();

			LogInfo("Exporting certificate: \n\tExport Format: " + format +
					"\n\tExport Private Key: " + exportPriv + "\n\tPFXFile: " + filePath + "\n\tPassword: " + (String.IsNullOrEmpty(pfxPassword) ? "" : "********") +
					"\n\tCurrent Certificate Type: " + KeyDecoder.bn(certStore.O()));

			// A PFX or PKCS12 export with the private key goes through the certificate's own store
			// when t() holds; other combinations use KeyDecoder.ExportKey.
			if (certStore.t() && exportPriv && (ByteConverter.av("PFX", format) || ByteConverter.av("PKCS12", format)))
			{
				exportedData = ExportPfx(pfxPassword);
			}
			else
			{
				Hashtable attributes = new Hashtable();
				if (ByteConverter.av("JWK", format))
				{
					if (jwkExportX5C)
					{
						// The x5c value is built from all chain certificates as a bracketed,
						// comma-separated list of quoted strings. It is written into the
						// certificate's attribute table, so it stays there after this call.
						KeyMaterial[] chain = certificate.ddE();
						if (chain != null && chain.Length > 0)
						{
							string exportX5CVal = "[";
							for (int i = 0; i < chain.Length; i++)
							{
								if (i > 0)
									exportX5CVal += ", ";
								string certVal = ByteConverter.sk(ByteConverter.Yz(chain[i].ddY(), false));
								exportX5CVal = exportX5CVal + "\"" + certVal + "\"";
							}
							exportX5CVal += "]";
							CollectionUtil.D(certificate.ddT(), "JWK_6_x5c", exportX5CVal);
						}
					}

					string jwksDebug = "";
					IEnumerator propNames = CollectionUtil.H(certificate.ddT());
					while (propNames.MoveNext())
					{
						// Attribute keys carry a six-character prefix, so "JWK_2_alg" is logged as
						// "alg" and "JWK_1_key_ops" as "key_ops".
						string jwkName = ((string)propNames.Current).Substring(6);
						jwksDebug = jwksDebug + "\n\t" + jwkName + ": " + CollectionUtil.s(certificate.ddT(), propNames.Current);
					}
					if (jwksDebug.Length > 0)
					{
						LogInfo(jwksDebug);
					}

					CollectionUtil.D(attributes, "CertAttrs", certificate.ddT());
				}

				if (certComment.Length > 0)
				{
					LogInfo("\n\tComment: " + certComment);
					CollectionUtil.D(attributes, "Comment", certComment);
				}

				if (ByteConverter.av("PFX", format) || ByteConverter.av("PKCS12", format))
				{
					// PFX and PKCS12 exports through ExportKey also receive the certificate's
					// subject under this attribute key.
					CollectionUtil.D(attributes, "FakeCertSubject", certificate.dWh());
				}

				exportedData = KeyDecoder.ExportKey(certStore, format, exportPriv, pfxPassword, attributes);
			}

			LogInfo("Successfully exported certificate.");
			LogCertificateContent(exportedData, "Exported certificate content");

			// P7B output gets a PKCS7 label through al, and PFX or PKCS12 output goes through H.
			// Other formats are left unchanged even when the flag is set.
			if (encodeExportedCert)
			{
				if (ByteConverter.av(format, "P7B") || ByteConverter.av(format, "PKCS12") || ByteConverter.av(format, "PFX"))
				{
					LogInfo("Encoding the exported certificate data in Base64 format.");
				}
				if (ByteConverter.av(format, "P7B"))
				{
					exportedData = ByteConverter.al(exportedData, "PKCS7");
				}
				else if (ByteConverter.av(format, "PFX") || ByteConverter.av(format, "PKCS12"))
				{
					exportedData = ByteConverter.H(exportedData);
				}
			}

			try
			{
				if (!ByteConverter.wM(filePath))
				{
					LogInfo("Writing exported certificate data to file: " + filePath + ".");
					// Any failure while writing, including a bad path, is reported as 288 with the
					// cause's message.
					File.WriteAllBytes(filePath, exportedData);
				}
			}
			catch (Exception exc)
			{
				String errMsg = "Cannot export certificate: " + EdiException.j(exc);
				throw new EdiException(288, errMsg);
			}
		}

		/// <summary>
		///   Creates a key and stores it in the named key container where supported.
		/// </summary>
		/// <param name="keyset">name of key container</param>
		internal void CreateKeyPair(String keyset)
		{
			// When b() is true and the named keyset already exists, generation is refused unless
			// ReplaceKey is set.
			if (AuthenticatorBase.b() && DomainLocator.O(keyset) && !replaceKey)
			{
				throw new EdiException(221, "Could not generate key: A key with that name already exists.");
			}

			// Gx() runs on the key list before generation, so it runs even when generation later
			// fails.
			createdKeys.Gx();
			try
			{
				String useKeyAlgorithm = ByteConverter.wM(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
				// An empty public key algorithm means RSA, but a provider name containing "DSS"
				// always selects DSA. The defaults give a 2048-bit RSA key.
				KeyContainer key = KeyDecoder.ob(cryptoProvider.Contains("DSS") ? "DSA" : useKeyAlgorithm, keyLength);
				if (AuthenticatorBase.b() && !key.s())
				{
					String keyText = KeyDecoder.ExportPkcs8Encrypted(key, "");
					// Flag 128 is added when replacing and 32 for store type 1, so replacing into
					// the machine store passes 160.
					uint flags = (uint)((replaceKey ? 128 : 0) | (storeType == 1 ? 32 : 0));

					DomainLocator.q(keyset, KeyDecoder.ox(keyText, "PRIVATE KEY"), flags, keyType);
				}

				// The key is named after the keyset and kept in createdKeys, where the CreatedKey
				// setting can read it.
				key.c(keyset);
				createdKeys.b(key);
			}
			catch (Exception exc)
			{
				// Every failure, including the ones above, is rewrapped as 202 with the cause's
				// message.
				throw new EdiException(202, "Key creation failed: " + EdiException.j(exc));
			}
		}

		///<summary>
		/// Deletes the indicated key container.
		/// </summary>
		/// <param name="keyset">Name of keyset to delete</param>
		internal void DeleteKeyset(String keyset)
		{
			if (!AuthenticatorBase.b())
			{
				throw new EdiException(702, "Functionality not available on " + NewLine2.zg() + ".");
			}

			String provName = cryptoProvider;
			// H may change provName while returning the provider type, so both values are passed
			// on.
			uint provType = NativeStoreHandle.H(ref provName);
			if (CanUseNativeApi())
			{
				IntPtr phHandle = IntPtr.Zero;
				try
				{
					// If the call with flag 16 fails, the keyset is removed through f instead.
					// Only when that also throws is 221 raised.
					if (!DomainLocator.l.Invoke(ref phHandle, keyset, provName, provType, 16u))
					{
						try
						{
							DomainLocator.f(keyset, (uint)(storeType == 1 ? 32 : 0));
							return;
						}
						catch (Exception)
						{
						}
						throw new EdiException(221, "Could not delete keyset.");
					}
				}
				finally
				{
					if (phHandle != IntPtr.Zero)
					{
						// The handle is released only if the first call returned one.
						DomainLocator.hez.Invoke(phHandle, 0u);
					}
				}
			}
			else
			{
				RSACryptoServiceProvider provider = new RSACryptoServiceProvider(new CspParameters((int)provType, provName, keyset));
				// With persistence turned off, Clear removes the key from the named container.
				provider.PersistKeyInCsp = false;

				provider.Clear();
			}
		}

		/// <summary>
		///   Constructs a new signed certificate request suitable for sending to a CA.
		/// </summary>
		/// <param name="subject">subject of new CSR</param>
		/// <param name="keyset">keyset name pointing to an existing key to use</param>
		/// <returns>CSR data</returns>
		internal string CreateCertificateRequest(String subject, String keyset)
		{
			string result;
			try
			{
				ObjectList attributes = new ObjectList();

				BerEncoder extensionsEncoder = null;

				// Extensions come from the current certificate's list, not from customExtensions.
				// Each becomes an OID and value entry added to one encoder that is created lazily.
				for (int i = 0; i < certificateExtensions.Size(); i++)
				{
					CertificateExtension customExtension = (CertificateExtension)certificateExtensions[i];
					BerEncoder entry = new BerEncoder();
					entry.ddo();
					entry.dhi(customExtension.e());
					entry.dgz(customExtension.b());

					if (extensionsEncoder == null)
					{
						extensionsEncoder = new BerEncoder();
						extensionsEncoder.ddo();
					}
					extensionsEncoder.dhk(entry);
				}

				// The request-specific settings add subject alternative names, key usage and
				// extended key usage after the certificate's own extensions.
				if (!ByteConverter.wM(requestSubjectAltNames))
				{
					AltNameEncoder altNames = KeyDecoder.ParseSubjectAltNames(requestSubjectAltNames);
					BerEncoder entry = new BerEncoder();
					entry.ddo();
					entry.dhi("2.5.29.17");
					entry.dgz(altNames.M());

					if (extensionsEncoder == null)
					{
						extensionsEncoder = new BerEncoder();
						extensionsEncoder.ddo();
					}
					extensionsEncoder.dhk(entry);
				}

				if (requestUsageFlags > 0)
				{
					AsnInteger usage = new AsnInteger();
					usage.flf = ByteConverter.aR(requestUsageFlags, 2);
					BerEncoder entry = new BerEncoder();
					entry.ddo();
					entry.dhi("2.5.29.15");
					entry.dgz(usage.M());

					if (extensionsEncoder == null)
					{
						extensionsEncoder = new BerEncoder();
						extensionsEncoder.ddo();
					}
					extensionsEncoder.dhk(entry);
				}

				if (!ByteConverter.wM(requestExtendedKeyUsage))
				{
					BerEncoder entry = new BerEncoder();
					entry.ddo();
					entry.dhi("2.5.29.37");
					entry.dgz(KeyDecoder.EncodeKeyPurposes(requestExtendedKeyUsage));

					if (extensionsEncoder == null)
					{
						extensionsEncoder = new BerEncoder();
						extensionsEncoder.ddo();
					}
					extensionsEncoder.dhk(entry);
				}

				// The extensions become a single PKCS#9 extensionRequest attribute (OID
				// 1.2.840.113549.1.9.14), which is left out when no extension was gathered.
				if (extensionsEncoder != null)
				{
					Attribute attrBlock = new Attribute();
					AsnSet extsBlock = new AsnSet();
					extsBlock.L(extensionsEncoder.ddv());
					attrBlock.g.e = "1.2.840.113549.1.9.14";
					attrBlock.s.dgQ(extsBlock);
					attributes.Add(attrBlock);
				}

				// Prefer the key given by the CSRKey setting if present
				KeyContainer key = createdKeys.O("CSRKey");
				if (key != null)
				{
					LogInfo("Using private key specified by the CSRKey setting.");
				}

				// Without a CSRKey, an existing keyset is loaded when b() is true. Otherwise a new
				// key is generated with the same algorithm rule as CreateKeyPair and is not stored
				// anywhere after signing.
				if (key == null)
				{
					if (AuthenticatorBase.b() && DomainLocator.O(keyset))
					{
						key = new KeyContainer();
						byte[] keyData = DomainLocator.K(keyset);
						KeyDecoder.V(key, keyData, false, false, "");
					}
					else
					{
						String useKeyAlgorithm = ByteConverter.wM(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
						key = KeyDecoder.ob(cryptoProvider.Contains("DSS") ? "DSA" : useKeyAlgorithm, keyLength);
					}
				}

				CertificationRequest request = KeyDecoder.G(key, subject, signatureAlgorithm, attributes);
				// The encoded request is wrapped with the "CERTIFICATE REQUEST" label and returned
				// as text.
				result = ByteConverter.sk(ByteConverter.al(request.M(), "CERTIFICATE REQUEST"));
			}
			catch (Exception exc)
			{
				// Any failure becomes 285 carrying the original exception and its message.
				throw new EdiException(exc, 285, exc.Message);
			}
			return result;
		}

		/// <summary>
		///   Signs a certificate request with the current certificate.
		/// </summary>
		/// <param name="csrData">certificate request data</param>
		/// <param name="serialNumber">serial number of the issued certificate</param>
		/// <returns>the signed certificate</returns>
		internal string SignCsr(Byte[] csrData, int serialNumber)
		{
			String encMsg = "";
			// The certificate's own store signs first. A failure is only logged, and an empty
			// result also falls through to KeyDecoder.A.
			CertStoreBase store = certificate.ddR();
			try
			{
				encMsg = store.WJ(csrData, serialNumber, validityOffset, validityTime, signatureAlgorithm);
				if (!ByteConverter.wM(encMsg))
				{
					return encMsg;
				}
			}
			catch (Exception exc)
			{
				LogInfo("CSR signing via Windows API failed: " + EdiException.j(exc));
			}
			try
			{
				encMsg = KeyDecoder.A(csrData, serialNumber, validityOffset, validityTime, certificate, signatureAlgorithm);
			}
			catch (Exception exc)
			{
				throw new EdiException(202, "CSR signing failed: " + EdiException.j(exc));
			}
			return encMsg;
		}

		/// <summary>
		///   Loads the current certificate from the given path.
		/// </summary>
		/// <param name="pathToCert">file path for certificate data</param>
		/// <returns></returns>
		internal String ExtractCertificateFromBundle(String pathToCert)
		{
			String[] resultMsg = new String[1];
			// Assigns the field directly, bypassing SetCertificate, so certificateExtensions still
			// holds the previous certificate's list.
			certificate = KeyDecoder.ParseCertificateRequest(pathToCert, resultMsg);
			String ret = resultMsg[0];
			return ret;
		}

		/// <summary>
		///   Imports a signed certificate request back into the keyset certificate store.
		/// </summary>
		/// <param name="certData">signed CSR data</param>
		/// <param name="keyset">keyset name pointing to an existing key</param>
		internal void ImportSignedCsr(Byte[] certData, String keyset)
		{
			if (!AuthenticatorBase.b())
			{
				throw new EdiException(702, "Functionality not available on " + NewLine2.zg() + ".");
			}

			// The store is chosen from storeType, certificateData and password, as in
			// OpenCertificateStore.
			CertStoreBase store = OpenCertificateStore();
			// Data matching the PEM PKCS7 begin marker is first unpacked through a Pkcs7Builder,
			// so the store receives the contained certificate data.
			if (ArrayComparer.V(certData, ByteConverter.sP("-----BEGIN PKCS7-----")))
			{
				LogInfo("Decoding signed CSR from PKCS#7 format.");
				Pkcs7Builder pkcs7 = new Pkcs7Builder();
				pkcs7.RR(12, certData, "");
				certData = pkcs7.c();
			}

			try
			{
				LogInfo("Importing signed CSR into current certificate store.");
				// The keyset, provider and key type tie the imported certificate to an existing
				// key; the store is closed in finally whether or not this succeeds.
				store.gJ(certData, keyset, cryptoProvider, keyType);
			}
			finally
			{
				store.dim();
			}
			LogInfo("Successfully imported signed CSR into current certificate store.");
		}

		internal String ListCryptoProviders()
		{
			String ret;
			if (CanUseNativeApi())
			{
				uint openFlags = 4026531840u;
				uint enumFlags = 1u;

				byte[] nameBuffer = new byte[1000];
				// One byte is held back from the 1000-byte buffer so a name always ends in a zero
				// byte that ReadNullTerminatedString can find.
				int nameLength = nameBuffer.Length - 1;

				output = new StringWriter();

				NativeStoreHandle providerHandle = new NativeStoreHandle();
				providerHandle.H(cryptoProvider, null, openFlags);

				String keyName = "";
				// enumFlags starts as 1 and is set to 0 after the first item, so the first call
				// starts the enumeration and later calls continue it. nameLength is reset
				// between calls.
				while (DomainLocator.hey.Invoke(providerHandle.V(), 2u, nameBuffer, ref nameLength, enumFlags))
				{
					j();
					enumFlags = 0u;
					nameLength = nameBuffer.Length - 1;

					keyName = ReadNullTerminatedString(nameBuffer);
					NativeStoreHandle keyHandle = new NativeStoreHandle();
					try
					{
						// Any failure opening or querying a key is logged as an entry with key
						// spec 0 and no provider, and enumeration continues.
						keyHandle.H(cryptoProvider, keyName, 0u);

						// Key specs 1 and 2 are each queried, so one name can produce up to two
						// lines.
						WriteProviderInfo(keyHandle, 1, keyName);
						WriteProviderInfo(keyHandle, 2, keyName);
					}
					catch
					{
						LogStoreEntry(keyName, 0, "", 0);
					}
				}

				// Appends the entries found by the second enumeration to the same output.
				EnumerateCertificates();
				ret = output.ToString();
			}
			else
			{
				throw new EdiException(702, "Functionality not available on " + NewLine2.zg() + ".");
			}
			return ret;
		}

		private String ReadNullTerminatedString(Byte[] buffer)
		{
			// G finds the first zero byte, so only the bytes before it are decoded.
			int length = ArrayComparer.G(buffer, new byte[1]);

			string value = ByteConverter.NW(buffer, 0, length);

			return value;
		}

		internal void EnumerateCertificates()
		{
			IntPtr hContext = IntPtr.Zero;
			IntPtr hEnum = IntPtr.Zero;
			try
			{
				hContext = DomainLocator.M();
				string keyName = "";
				string providerName = "";
				int legacyType = 0;
				int keySpec = 0;
				// Each call advances hEnum and fills the ref values, which are then logged as one
				// entry.
				while (DomainLocator.I(hContext, ref hEnum, 0u, ref keyName, ref providerName, ref legacyType, ref keySpec))
				{
					LogStoreEntry(keyName, keySpec, providerName, legacyType);
				}
			}
			finally
			{
				if (hContext != IntPtr.Zero)
					DomainLocator.X(hContext);
			}
		}

		internal void WriteProviderInfo(NativeStoreHandle handle, int keySpec, String keyName)
		{
			// Nothing is logged unless the key spec is available and a non-zero handle is present.
			if (handle.r(keySpec) && handle.n() != IntPtr.Zero)
			{
				int legacyType = 0;

				byte[] val = new byte[1000];
				int valLength = val.Length;

				String provName = "";
				if (DomainLocator.k.Invoke(handle.n(), 7u, val, ref valLength, 0u))
				{
					// Property 7 supplies the provider name and property 9 the provider type, read
					// from the first four bytes of the buffer.
					provName = DomainLocator.H(DomainLocator.c(3u, val, 0));
				}
				if (DomainLocator.k.Invoke(handle.n(), 9u, val, ref valLength, 0u))
				{
					legacyType = BitConverter.ToInt32(val, 0);
				}
				LogStoreEntry(keyName, keySpec, provName, legacyType);
			}
		}

		internal void ResetConfiguration()
		{
			ResetFields();
		}

		/// <summary>
		/// Only these fields return to defaults; others such as keyLength, validity, formats,
		/// customExtensions and logLevel keep their values. The protected password is derived from
		/// the current tick count, and an open PKCS11 session is closed through G but kept for
		/// reuse.
		/// </summary>
		private void ResetFields()
		{
			publicExponent = 65537;
			keyType = 1;
			SetCertificate(null);
			storeType = 0;
			certificateData = ByteConverter.sQ("MY");
			password = "";
			extraData = "";
			SetProtectedPassword(DateTime.Now.Ticks.ToString());
			if (pkcs11Session != null)
			{
				pkcs11Session.G();
			}
		}

		internal String ListCurrentUserStores()
		{
			String errMsg;
			if (!AuthenticatorBase.b())
			{
				throw new EdiException(702, "Functionality not available on " + NewLine2.zg() + ".");
			}
			output = new StringWriter();
			if (CanUseNativeApi())
			{
				// The native enumeration calls OnSystemStore for each store, which writes its name
				// to output. A false return becomes 279 with the error text from DomainLocator.A.
				if (!DomainLocator.G(65536, IntPtr.Zero, IntPtr.Zero, storeEnumCallback))
				{
					j();
					errMsg = string.Format("Error enumerating certificate stores: {0}", DomainLocator.A());
					throw new EdiException(279, errMsg);
				}
			}
			else
			{
				// In managed mode the store names are the subkey names under SystemCertificates in
				// the user registry hive.
				ListRegistryStores(Registry.CurrentUser);
			}
			String ret = output.ToString();
			return ret;
		}

		internal String ListLocalMachineStores()
		{
			String errMsg;
			if (!AuthenticatorBase.b())
			{
				throw new EdiException(702, "Functionality not available on " + NewLine2.zg() + ".");
			}
			output = new StringWriter();
			if (CanUseNativeApi())
			{
				// Uses the same callback as the user listing; only the flag passed to the
				// enumeration differs.
				if (!DomainLocator.G(131072, IntPtr.Zero, IntPtr.Zero, storeEnumCallback))
				{
					j();
					errMsg = string.Format("Error enumerating certificate stores: {0}", DomainLocator.A());
					throw new EdiException(279, errMsg);
				}
			}
			else
			{
				ListRegistryStores(Registry.LocalMachine);
			}
			String ret = output.ToString();
			return ret;
		}

		private void ListRegistryStores(RegistryKey root)
		{
			// A missing key leaves output empty rather than throwing.
			RegistryKey storesKey = root.OpenSubKey("Software\\Microsoft\\SystemCertificates");
			if (storesKey != null)
			{
				String[] names = storesKey.GetSubKeyNames();
				for (int i = 0; i < names.Length; i++)
				{
					String storeName = ByteConverter.st(names[i]);
					LogStoreName(storeName);
				}
			}
		}

		internal String ListCertificateContents()
		{
			output = new StringWriter();
			String ret;
			// Store types 20 and 23 are read through a new PKCS11 session that uses
			// certificateData as the library path, together with the configured slot and password.
			// The session is closed in finally.
			if (storeType == 20 || storeType == 23)
			{
				if (AuthenticatorBase.b())
				{
					Pkcs11Session session = new Pkcs11Session(null, new object());
					try
					{
						session.A(ByteConverter.su(certificateData), pkcs11SlotId, password);
						ObjectList certs = session.w();
						for (int i = 0; i < certs.Size(); i++)
						{
							KeyMaterial cert = (KeyMaterial)certs.ItemAt(i);
							LogCertificateEvent(cert.ddS(), cert.dWh(), cert.dWR(), cert.dWa(), cert.dWS());
						}
					}
					finally
					{
						session.G();
					}
					ret = output.ToString();
				}
				else
				{
					throw new EdiException(702, "PKCS11 is not supported in no-Windows platform.");
				}
			}
			else
			{
				CertStoreBase store = OpenCertificateStore();
				try
				{
					// The store receives this manager and is closed afterwards; output collects
					// whatever the Log methods write meanwhile.
					store.dkp(this);
				}
				finally
				{
					store.dim();
				}
				ret = output.ToString();
			}
			return ret;
		}

		private CertStoreBase OpenCertificateStore()
		{
			LogInfo("Opening certificate store: \nStore Type: " + KeyDecoder.bn(storeType) + "\nPassword: " + (String.IsNullOrEmpty(password) ? "" : "********"));
			LogCertificateContent(certificateData, "Store content");
			CertStoreBase store = null;
			// Types 11 and 12 use the PKCS#7 store even on the native path. Otherwise native mode
			// opens any type natively, 0 and 1 use the system store, 6 and above the PEM store,
			// and 2 or 3 the PKCS store. Anything else, such as 4 or 5, throws 271.
			if (storeType == 11 || storeType == 12)
			{
				store = new Pkcs7Builder();
			}
			else if (CanUseNativeApi())
			{
				store = new WinCertStore();
			}
			else if (storeType == 0 || storeType == 1)
			{
				store = new WinSystemCertStore();
			}
			else if (storeType >= 6)
			{
				store = new PemCertStore();
			}
			else if (storeType == 3 || storeType == 2)
			{
				store = new PkcsStore();
			}
			else
			{
				throw new EdiException(271, "Store type not supported.");
			}
			// The returned store is open, and each caller must close it with dim.
			store.RR(storeType, certificateData, password);
			LogInfo("Successfully opened certificate store.");
			return store;
		}

		internal void GetKeyHandleInfo(ref int status, ref int info)
		{
			IntPtr chainContext = IntPtr.Zero;
			// Only a certificate with a non-zero native handle is checked; otherwise status and
			// info keep the caller's values.
			IntPtr certHandle = certificate.dig();
			if (certHandle != IntPtr.Zero)
			{
				try
				{
					chainContext = DomainLocator.M(certHandle);
					DomainLocator.pC chainStatus = DomainLocator.Z(chainContext);
					status = chainStatus.n;
					info = chainStatus.Y;
				}
				finally
				{
					if (chainContext != IntPtr.Zero)
					{
						// The chain context is freed even if reading the status throws.
						DomainLocator.G(chainContext);
					}
				}
			}
		}

		internal int EvaluateClientTrust(Byte[][] certs)
		{
			int ret = nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(certs);
			return ret;
		}

		internal Boolean IsCoreFoundationAvailable()
		{
			Boolean ret = nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
			return ret;
		}

		internal String ValidateChain()
		{
			String errMsg;
			if (certificate == null)
			{
				errMsg = "A certificate must be specified prior to this operation.";
				throw new EdiException(272, errMsg);
			}
			output = new StringWriter();
			int status = 0;
			int info = 0;
			KeyMaterial[] chain = certificate.ddE();
			if (CanUseNativeApi())
			{
				GetKeyHandleInfo(ref status, ref info);
			}
			else
			{
				// Status starts at 32, which is cleared only when a trust anchor is found. The
				// managed Windows branch also sets bit 1 for any certificate that fails the time
				// check, so an expired chain with an anchor ends as 1.
				status = 32;
				if (!AuthenticatorBase.b())
				{
					if (IsCoreFoundationAvailable())
					{
						Byte[][] certBytes = new Byte[chain.Length][];
						for (int i = 0; i < chain.Length; i++)
						{
							certBytes[i] = chain[i].ddY();
						}
						int trustResult = EvaluateClientTrust(certBytes);
						// A CoreFoundation trust result of 1 or 4 counts as trusted (status 0);
						// any other result is reported as the status.
						status = (trustResult == 1 || trustResult == 4) ? 0 : trustResult;
					}
					else if (Environment.OSVersion.Platform == PlatformID.Unix && caCertFilePaths != null)
					{
						String[] bundlePaths = caCertFilePaths.Split(';');
						for (int pathIndex = 0; pathIndex < bundlePaths.Length; pathIndex++)
						{
							String bundlePath = bundlePaths[pathIndex];
							FileHelper bundleFile = new FileHelper(bundlePath);
							if (!bundleFile.G())
							{
								continue;
							}

							PemCertStore bundleStore = null;
							// The cache is shared by all instances, so it is locked. A cached
							// store is reused only while the file's hash matches the stored one;
							// otherwise the file is reloaded and the entry replaced.
							lock (storeCache)
							{
								if (storeCache.ContainsKey(bundlePath))
								{
									StoreCacheEntry cached = (StoreCacheEntry)storeCache[bundlePath];
									if (cached.Hash == bundleFile.M())
									{
										bundleStore = cached.Store;
									}
								}
								if (bundleStore == null)
								{
									bundleStore = new PemCertStore();
									bundleStore.RR(6, ByteConverter.sg(bundlePath), null);
									StoreCacheEntry newEntry = new StoreCacheEntry();
									newEntry.Store = bundleStore;
									newEntry.Hash = bundleFile.M();
									if (storeCache.ContainsKey(bundlePath))
									{
										storeCache[bundlePath] = newEntry;
									}
									else
									{
										storeCache.Add(bundlePath, newEntry);
									}
								}
							}

							// Chain certificates are tried from the last one back to the first. A
							// certificate counts as anchored if a bundle entry with its subject
							// has identical bytes, or if an entry matching its issuer verifies it
							// through Yb.
							for (int index = chain.Length - 1; index >= 0; index--)
							{
								KeyMaterial chainCert = chain[index];
								CertValidationResult subjectMatch = null;
								try
								{
									subjectMatch = bundleStore.NJ(chainCert.dWh(), AuthenticatorBase.d);
								}
								catch
								{
								}
								if (subjectMatch != null && !string.IsNullOrEmpty(subjectMatch.lq()) && ArrayComparer.A(chainCert.ddY(), subjectMatch.H()))
								{
									status = 0;
									break;
								}
								CertValidationResult issuerMatch = null;
								try
								{
									issuerMatch = bundleStore.NJ(chainCert.dWR(), AuthenticatorBase.d);
								}
								catch
								{
								}
								if (issuerMatch != null && !string.IsNullOrEmpty(issuerMatch.lq()) && KeyDecoder.Yb(chainCert.ddY(), issuerMatch.H()))
								{
									status = 0;
									break;
								}
							}
							// The first bundle that anchors the chain ends the search; the
							// remaining paths are not opened.
							if (status == 0)
							{
								break;
							}
						}
					}
				}
				else
				{
					KeyMaterial topCert = chain[chain.Length - 1];
					WinSystemCertStore systemStore = new WinSystemCertStore();
					String[] storeNames;
					if (AuthenticatorBase.q())
					{
						// Only the Root store is searched when q() is true; otherwise CA is
						// searched as well.
						storeNames = new String[] { "Root" };
					}
					else
					{
						storeNames = new String[] { "Root", "CA" };
					}
					for (int i = 0; i < chain.Length; i++)
					{
						if (chain[i].f(validateTimePoint) != 0)
						{
							status |= 1;
						}
					}
					// Store type 0 is always searched, and 1 only when SearchMachineStore is on.
					// The first store that anchors the top certificate stops the search.
					int[] storeTypes = searchMachineStore ? new int[] { 0, 1 } : new int[] { 0 };
					for (int typeIndex = 0; typeIndex < storeTypes.Length; typeIndex++)
					{
						int currentStoreType = storeTypes[typeIndex];
						bool found = false;
						for (int nameIndex = 0; nameIndex < storeNames.Length; nameIndex++)
						{
							systemStore.RR(currentStoreType, ByteConverter.sg(storeNames[nameIndex]), string.Empty);
							try
							{
								try
								{
									CertValidationResult subjectMatch = systemStore.NJ(topCert.dWh(), AuthenticatorBase.d);
									if (subjectMatch != null && !string.IsNullOrEmpty(subjectMatch.lq()) && ArrayComparer.A(topCert.ddY(), subjectMatch.H()))
									{
										// Clearing bit 32 keeps other bits, so a status of 33
										// becomes 1.
										status &= -33;
										found = true;
										break;
									}
									CertValidationResult issuerMatch = systemStore.NJ(topCert.dWR(), AuthenticatorBase.d);
									if (issuerMatch != null && !string.IsNullOrEmpty(issuerMatch.lq()) && KeyDecoder.Yb(topCert.ddY(), issuerMatch.H()))
									{
										status &= -33;
										found = true;
										break;
									}
								}
								catch
								{
								}
							}
							finally
							{
								systemStore.dim();
							}
						}
						if (found)
						{
							break;
						}
					}
				}
			}

			// Each chain certificate is logged with the same status and info, which output shows
			// in hexadecimal.
			foreach (KeyMaterial chainCert in chain)
			{
				LogCertificateDetails(chainCert.ddC(), chainCert.dWh(), chainCert.dWR(), chainCert.dWa(), status, info);
			}
			String ret = output.ToString();
			return ret;
		}

		private Byte[] ExportPfx(String pfxPassword)
		{
			CertStoreBase store = certificate.ddR();
			Byte[] ret;
			// Only the two system store types can produce PFX bytes with the private key; any
			// other store throws 288.
			if (store is WinCertStore)
			{
				ret = store.dRm(pfxPassword);
			}
			else if (store is WinSystemCertStore)
			{
				ret = store.dRm(pfxPassword);
			}
			else
			{
				throw new EdiException(288, "Cannot export certificate to PFX.");
			}
			return ret;
		}

		private Boolean OnSystemStore(IntPtr storeName, UInt32 flags, IntPtr storeInfo, IntPtr reserved, IntPtr arg)
		{
			LogStoreName(Marshal.PtrToStringUni(storeName));
			// The return value decides whether enumeration goes on, and it stays true only while
			// eel is null.
			Boolean ret = eel == null;
			return ret;
		}
		#endregion

		#region Logging
		internal void LogCertificateDetails(Byte[] encoded, String subject, String issuer, String serialNumber, int status, int info)
		{
			if (logger != null)
			{
				logger.C(encoded, subject, issuer, serialNumber, status, info);
			}
			// Writes to output even without a logger, so output must have been assigned by the
			// calling listing method.
			output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, issuer, serialNumber, status, info);
		}

		internal void LogCertificateEvent(Byte[] encoded, String subject, String issuer, String serialNumber, Boolean hasPrivateKey)
		{
			if (logger != null)
			{
				logger.WE(encoded, subject, issuer, serialNumber, hasPrivateKey);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3}", subject, issuer, serialNumber, hasPrivateKey);
		}

		internal void LogStoreEntry(String keyName, int keySpec, String providerName, int providerType)
		{
			if (logger != null)
			{
				logger.gB(keyName, keySpec, providerName, providerType);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3}", keyName, keySpec, providerName, providerType);
		}

		public override void WriteLogMessage(int level, String message)
		{
			if (logger != null)
			{
				logger.Nd(level, message);
			}
		}

		internal void LogStoreName(String storeName)
		{
			if (logger != null)
			{
				logger.dgp(storeName);
			}
			output.WriteLine(storeName);
		}

		internal void LogEvent(int level, String message, String category)
		{
			if (logger != null)
			{
				logger.kJ(level, message, category);
			}
		}

		/// <summary>
		/// Runs only at log level 3 or above. When the data names an existing file, that file's
		/// bytes are logged instead, and data for which sB holds is passed through ak first.
		/// </summary>
		public void LogCertificateContent(Byte[] data, String label)
		{
			if (logLevel >= 3)
			{
				if (File.Exists(ByteConverter.su(data)))
				{
					data = KeyDecoder.ReadFileBytes(ByteConverter.su(data));
				}
				if (ByteConverter.sB(data))
				{
					data = ByteConverter.ak(1, data);
				}
				LogAtLevel(3, label + ": \n" + ByteConverter.sk(data), "Certificate Store");
			}
		}

		public void LogInfo(String message)
		{
			LogAtLevel(1, message, "Info");
		}

		/// <summary>
		/// Messages above the configured level are dropped. One trailing CRLF is removed before the
		/// message goes to the logger.
		/// </summary>
		public void LogAtLevel(int level, String message, String category)
		{
			if (level <= logLevel)
			{
				if (message.EndsWith("\r\n", StringComparison.Ordinal))
				{
					message = message.Substring(0, message.Length - 2);
				}
				LogEvent(level, message, category);
			}
		}

		/// <summary>
		/// Maps import actions 1 to 7 to their store action names for the log; any other value
		/// gives a fixed message.
		/// </summary>
		private String GetImportActionName(int action)
		{
			String ret;
			switch (action)
			{
				case 1:
					ret = "CERT_STORE_ADD_NEW";
					break;
				case 2:
					ret = "CERT_STORE_ADD_USE_EXISTING ";
					break;
				case 3:
					ret = "CERT_STORE_ADD_REPLACE_EXISTING";
					break;
				case 4:
					ret = "CERT_STORE_ADD_ALWAYS";
					break;
				case 5:
					ret = "CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES";
					break;
				case 6:
					ret = "CERT_STORE_ADD_NEWER";
					break;
				case 7:
					ret = "CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES";
					break;
				default:
					ret = "Unknown import certificate action value.";
					break;
			}
			return ret;
		}
		#endregion

		#region Extensions
		/// <summary>
		/// Used by ApplyConfigurationSetting while no certificate is set, so these entries feed
		/// later certificate creation.
		/// </summary>
		private void SetExtension(String oid, Byte[] value)
		{
			// Setting an existing OID replaces its value, a null or empty value removes it, and an
			// unknown OID is appended as a non-critical extension. An empty value for an unknown
			// OID adds nothing.
			for (int i = 0; i < customExtensions.Size(); i++)
			{
				CertificateExtension extension = (CertificateExtension)customExtensions.GetItem(i);
				if (oid.Equals(extension.e()))
				{
					if (value == null || value.Length == 0)
					{
						customExtensions.RemoveItemAt(i);
					}
					else
					{
						((CertificateExtension)customExtensions.ItemAt(i)).V(value);
					}
					return;
				}
			}
			if (value == null || value.Length == 0)
			{
				return;
			}
			customExtensions.Add(new CertificateExtension(oid, value, false));
		}

		/// <summary>
		/// Returns the value of the first entry with the OID, or null when none matches.
		/// </summary>
		private Byte[] GetExtensionValue(String oid)
		{
			for (int i = 0; i < customExtensions.Size(); i++)
			{
				CertificateExtension extension = (CertificateExtension)customExtensions.ItemAt(i);
				if (oid.Equals(extension.e()))
				{
					return extension.b();
				}
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Static, so every instance shares it; ValidateChain locks it while reading or replacing
		/// entries.
		/// </summary>
		private static Hashtable storeCache = new Hashtable();

		/// <summary>
		/// Pairs a loaded PEM bundle with the file hash seen at load time, so a change to the file
		/// forces a reload.
		/// </summary>
		private sealed class StoreCacheEntry
		{
			public PemCertStore Store;
			public long Hash;
		}
	}
}
