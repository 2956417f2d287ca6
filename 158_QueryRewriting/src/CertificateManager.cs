/*
 * Holds the settings for creating, issuing, importing, exporting, listing and deleting
 * certificates and keys, and runs those operations against the store chosen by storeType and
 * storeData. Callers set values through the Set methods or through ProcessConfigSetting, which
 * reads or writes one named setting per call and passes unknown names to the base class. The
 * current certificate field is the hub: SetCertificate also refreshes the extension list, and
 * saving, exporting, issuing, CSR signing and chain checks all work from it. Create and issue
 * build PFX bytes with CertEncoder, place them according to storeType, then reload them as the
 * current certificate. Each listing method first replaces the shared output writer; the listing
 * Log helpers forward every line to the optional LogSink and append it to that writer, whose text
 * the listing method returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Win32;

namespace QueryRewriting
{
//===========================================================================
// API: CertificateManager.cs
//===========================================================================


//===========================================================================
// CertificateManager
//===========================================================================
internal sealed class CertificateManager : EmptyArrays, ICertificateLogger
{
	/// <summary>
	/// Delegate wrapping OnSystemStoreEnumerated, handed to NativeMethods.P by the store-listing
	/// methods; held in a field, it stays reachable for the life of this instance while native code
	/// may call it. The constructor creates it only when z is false and EmptyArrays.B() is true.
	/// </summary>
	private NativeMethods.wad storeEnumCallback;

	//===========================================================================
	// IsTpmAvailable()
	//===========================================================================
	internal bool IsTpmAvailable()
	{
		// True only when EmptyArrays.B() and EmptyArrays.X both hold and useInternalSecurityApi is
		// false, so setting useInternalSecurityApi sends every caller down its managed branch; the
		// ternary adds nothing beyond the boolean itself.
		return (((EmptyArrays.B() && EmptyArrays.X) && !this.useInternalSecurityApi) ? true : false);
	}

	//===========================================================================
	private void InitializeStoreCallback()
	{
		// Binding to the instance method means each store name the native enumerator reports is
		// written into this object's output writer.
		this.storeEnumCallback = new NativeMethods.wad(this.OnSystemStoreEnumerated);
	} // InitializeStoreCallback()

	//===========================================================================
	// CertificateManager
	//===========================================================================
	internal CertificateManager(object b, object y) : this(b, y, false)
	{		
	} // CertificateManager(object, object)

	//===========================================================================
	// Private members
	//===========================================================================
	private CertificateFingerprint certificate = new CertificateFingerprint();
	/// <summary>
	/// Mirrors the current certificate's extensions: SetCertificate replaces it with b.fW() for a
	/// non-null certificate, while a null certificate leaves the previous list in place. CreateCsr
	/// copies every entry into the request.
	/// </summary>
	private AssertionList extensions = new AssertionList();
	/// <summary>
	/// Filled by the CertUsage, CertUsageFlags, SubjectAltNames, CertExtendedKeyUsage,
	/// BasicConstraints and CertCustomExtension settings when no certificate is set; once it holds
	/// an entry, CreateCertificate and IssueCertificate use it instead of GetExtensions().
	/// </summary>
	private AssertionList customExtensions = new AssertionList();

	//===========================================================================
	// Local copy of the Certificate interface properties
	//===========================================================================
	private int keyLength = 2048;
	/// <summary>
	/// Import action passed to WindowsCertStore during import and named in the log by
	/// GetImportActionName; the default 3 is logged as CERT_STORE_ADD_REPLACE_EXISTING.
	/// </summary>
	private int importCertAction = 3;
	/// <summary>
	/// 99 marks the ImportCertStoreType setting as unset; ImportCertificate skips
	/// ValidateImportStoreType while it stays 99.
	/// </summary>
	private int importCertStoreType = 99;
	/// <summary>
	/// InitializeDefaults, run by the constructor, replaces this 0 with 1, and SetKeyType
	/// afterwards accepts only 1 or 2. The value goes to native key persistence in GenerateKey and
	/// to certStore.Ob in ImportSignedCsr.
	/// </summary>
	private int keyType = 0;
	private int publicExponent = 0;
	/// <summary>
	/// Selects the store for every operation: 0 and 1 are the Windows user and machine stores in
	/// the log text, 2 and 6 write a file named by the text in storeData, 3 and 7 keep the result
	/// in storeData itself, and 20 or 23 list through PKCS#11.
	/// </summary>
	private int storeType = 0;
	/// <summary>
	/// Validity time and offset are passed unchanged to CertEncoder.E when creating or issuing and
	/// to both CSR signing calls; this class applies no range check to either.
	/// </summary>
	private int validityTime = 365;
	private int validityOffset = 0;
	private string certComment = "";
	private string auxiliaryText = "";
	/// <summary>
	/// Written only through SetEncodedPassword, which runs the text through StringHelper.h(8, …);
	/// InitializeDefaults seeds it from the current tick count.
	/// </summary>
	private string encodedPassword = "";
	private string signatureAlgorithm = "SHA256";
	private string publicKeyAlgorithm = "";
	private string storePassword = "";
	private string cspName = "Microsoft Base Cryptographic Provider v1.0";
	private string kspName = "Microsoft Software Key Storage Provider";
	private bool replaceKey = false;
	/// <summary>
	/// Meaning depends on storeType: the store name for the system stores, the file name text for
	/// types 2 and 6, or the whole store blob for 3 and 7, which CreateCertificate and
	/// IssueCertificate overwrite. It starts from the text "MY", and InitializeDefaults restores
	/// that.
	/// </summary>
	private byte[] storeData = StringHelper.qL("MY");
	/// <summary>
	/// Bytes produced by SaveCertificate or ExportCertificate; the ExportedCert and SavedCert
	/// settings return them as text.
	/// </summary>
	private byte[] exportedData = EmptyArrays.edg;
	private bool encodeExportedCert = false;
	/// <summary>
	/// May hold a PBES name or an OID; ResolveEncryptionAlgorithm turns names into OIDs at each
	/// use. This default is the OID that table gives for PBES2-AES-256-CBC, and InitializeDefaults
	/// may replace it.
	/// </summary>
	private string pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42"; 
	private string pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
	/// <summary>
	/// Semicolon-separated CA bundle paths handed to CrlChecker.A for CRL and OCSP checks and to
	/// CertEncoder.r for chain building in ListCertificateDetails.
	/// </summary>
	private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
	/// <summary>
	/// Replaced by each listing method before it runs; LogLine, LogKeyEntry, LogCertificateEntry
	/// and LogCertificateFlag append to it, and the listing method returns its text.
	/// </summary>
	private System.IO.StringWriter output = null;
	/// <summary>
	/// Set by the constructor only when its first argument is a LogSink; every Log helper checks it
	/// for null before forwarding.
	/// </summary>
	private LogSink logSink = null;
	/// <summary>
	/// The three Request fields feed CreateCsr only: names, usage bits and extended usage become
	/// extensions of the signing request, and empty text or a flag value of zero or below adds
	/// nothing.
	/// </summary>
	private string requestSubjectAltNames = "";
	private int requestUsageFlags = 0;
	private string requestExtendedKeyUsage = "";

	// Whether to use internal security api instead of MSCAPI even on Windows. (Testing purpose)
	// (allows certificate creation by issuing .NET security API)
	public bool useInternalSecurityApi = false;
	/// <summary>
	/// Writing the ExportFormat setting also sets exportPrivateKey back to true.
	/// </summary>
	private string exportFormat = "PFX";
	/// <summary>
	/// Format used by SaveCertificate after GetCertOutputFormat renames "OpenSSHPublicKey" to
	/// "OpenSSH".
	/// </summary>
	private string certOutputFormat = "PEM";
	private bool exportPrivateKey = true;
	private bool jwkExportX5c = false;
	/// <summary>
	/// Holds keys made by GenerateKey and the key set through the CSRKey setting, which CreateCsr
	/// prefers over any other key.
	/// </summary>
	private CsrKeyStore keyStore = new CsrKeyStore(); // for Internal API(create the next cert using the given key)
	/// <summary>
	/// LogAtLevel drops any message whose level is above this value; certificate content dumps need
	/// 3 or more.
	/// </summary>
	private int logLevel = 1; // logging verbosity level
	private bool maskSensitiveData = true;

	/// <summary>
	/// Passed to CertEncoder.r when ListCertificateDetails builds the chain.
	/// </summary>
	private bool searchMachineStore = true;
	/// <summary>
	/// Time point text passed to the per-certificate time check in ListCertificateDetails and to
	/// the CRL and OCSP checks; empty by default.
	/// </summary>
	private string validateTimePoint = "";
	/// <summary>
	/// Created on first use of the PKCS11DllPath setting; PKCS11ListSlots returns empty text until
	/// then, and InitializeDefaults calls its o() method when it exists.
	/// </summary>
	private Pkcs11Helper pkcs11Helper = null;
	private string pkcs11SlotId = "";
	/// <summary>
	/// When 1, ListStoreCertificates hands this instance to the PKCS#11 helper as its listener; the
	/// value is also sent to the helper as "ListMode=&lt;value&gt;".
	/// </summary>
	private int pkcs11ListMode = 0;
	/// <summary>
	/// Passed with the TPM provider when importing and generating keys, and must be non-empty
	/// before ExportCertificate takes its migration branch.
	/// </summary>
	private string tpmMigrationPassword = "";
	/// <summary>
	/// Passed to WindowsCertStore.C by ExportPfxFromStore.
	/// </summary>
	private bool exportCertChain = false;

	// When this instance is created by .NET interface CCertificate, the Certificate
	// events are redirected or passed to the CCertificate instance.
	private ICertificateLogger certificateListener = null;

	//===========================================================================
	// CertificateManager
	//===========================================================================
	internal CertificateManager(object b, object y, bool z) : base(y)
	{
		// Any other object type for b leaves logSink null, which turns sink forwarding off without
		// error.
		if(b is LogSink)
			this.logSink = (LogSink)b;

		// z presets useInternalSecurityApi, which IsTpmAvailable reads; CreateCertificate and
		// IssueCertificate may change it for one call but restore it.
		this.useInternalSecurityApi = z;

		//-------------------------------------
		// Initialize the local Certificate interface
		// properties if not created by .NET CCertificate class.
		//-------------------------------------
		if(!(z || !EmptyArrays.B()))
			this.InitializeStoreCallback();

		// Runs after the field initializers, so its values win: keyType becomes 1, the PFX
		// algorithms may change and encodedPassword is seeded.
		this.InitializeDefaults();
	} // CertificateManager(object, object, bool)

	//===========================================================================
	internal AssertionList GetExtensions()
	{
		// Returns the live list rather than a copy, so changes made through it reach CreateCsr and
		// certificate creation.
		return(this.extensions);
	} // GetExtensions()

	//===========================================================================
	internal CertificateFingerprint GetCertificate()
	{
		return(this.certificate);
	} // GetCertificate()

	//===========================================================================
	internal void SetCertificate(CertificateFingerprint b)
	{
		// Assigning first means a null argument still clears the certificate, while the extension
		// refresh below runs only for a non-null one.
		this.certificate = b;
		if(b != null)
		{
			this.extensions = b.fW();
		}
	} // SetCertificate(CertificateFingerprint)

	//===========================================================================
	internal void SetStoreType(int b)
	{
		this.storeType = b;
	} // SetStoreType(int)

	//===========================================================================
	internal int GetStoreType()
	{
		return(this.storeType);
	} // GetStoreType()

	//===========================================================================
	internal void SetCertificateBytes(byte[] b)
	{
		// Passes the whole array as the range 0 to b.Length; a null array throws
		// NullReferenceException here before the range call.
		this.SetCertificateDataRange(b,0,b.Length);
	} // SetCertificateBytes(byte[])

	//===========================================================================
	internal void SetCertificateDataRange(byte[] b, int y, int z)
	{
		// The previous store data is replaced, not merged; storeType decides how later operations
		// read these bytes.
		this.storeData = StringHelper.L(b,y,z);
	} // SetCertificateDataRange(byte[], int, int)

	//===========================================================================
	internal byte[] GetCertificateData()
	{
		return(this.storeData);
	} // GetCertificateData()

	//===========================================================================
	internal void SetStorePassword(string b)
	{
		this.storePassword = b;
	} // SetStorePassword(string)

	//===========================================================================
	internal string GetStorePassword()
	{
		return(this.storePassword);
	} // GetStorePassword()

	//===========================================================================
	internal int GetValidityTime()
	{
		return this.validityTime;
	} // GetValidityTime()

	//===========================================================================
	internal void SetValidityTime(int b)
	{
		this.validityTime = b;
	} // SetValidityTime(int)

	//===========================================================================
	internal int GetKeyLength()
	{
		return this.keyLength;
	} // GetKeyLength()

	//===========================================================================
	internal void SetKeyLength(int b)
	{
		this.keyLength = b;
	} // SetKeyLength(int)

	//===========================================================================
	internal int GetKeyType()
	{
		return this.keyType;
	} // GetKeyType()

	//===========================================================================
	internal void SetKeyType(int b)
	{
		// Only 1 and 2 pass; any other value, including the initial 0, raises error 202 and leaves
		// keyType unchanged.
		if(!(b == 2 || b == 1))
		{
			throw new As4Exception(202, "KeyType must be either 1 or 2.");
		}
		this.keyType = b;
	} // SetKeyType(int)

	//===========================================================================
	internal string GetCsp()
	{
		return this.cspName;
	} // GetCsp()

	//===========================================================================
	internal void SetCsp(string b)
	{
		this.cspName = b;
	} // SetCsp(string)

	//===========================================================================
	internal string GetKsp()
	{
		return this.kspName;
	} // GetKsp()

	//===========================================================================
	internal void SetKsp(string b)
	{
		this.kspName = b;
	} // SetKsp(string)

	//===========================================================================
	internal void SetEncodedPassword(string b)
	{
		// A null password is treated as empty text, so StringHelper.h receives a string in every
		// case.
		if(b == null)
		{
			b = "";
		}
		this.encodedPassword = StringHelper.h(8,b);
	} // SetEncodedPassword(string)

	//===========================================================================
	internal void SetSignatureAlgorithm(string b)
	{
		// Null becomes empty text, so GetSignatureAlgorithm does not return null after this call.
		this.signatureAlgorithm = (b != null ? b : "");
	} // SetSignatureAlgorithm(string)

	//===========================================================================
	internal string GetSignatureAlgorithm()
	{
		return this.signatureAlgorithm;
	} // GetSignatureAlgorithm()

	//===========================================================================
	internal void SetPublicKeyAlgorithm(string b)
	{
		// As with the signature algorithm, null becomes empty text; empty text later means RSA in
		// GenerateKey and CreateCsr.
		this.publicKeyAlgorithm = (b != null ? b : "");
	} // SetPublicKeyAlgorithm(string)

	//===========================================================================
	internal string GetPublicKeyAlgorithm()
	{
		return this.publicKeyAlgorithm;
	} // GetPublicKeyAlgorithm()

	//===========================================================================
	internal string GetExportFormat()
	{
		return this.exportFormat;
	} // GetExportFormat()

	//===========================================================================
	internal void SetExportFormat(string b)
	{
		// No validation here; an unsupported name surfaces only when CertEncoder.M receives it.
		// Unlike the ExportFormat setting, this setter leaves exportPrivateKey as it is.
		this.exportFormat = b;
	} // SetExportFormat(string)

	//===========================================================================
	internal bool GetExportPrivateKey()
	{
		return exportPrivateKey;
	} // GetExportPrivateKey()

	//===========================================================================
	internal void SetExportPrivateKey(bool b)
	{
		exportPrivateKey = b;
	} // SetExportPrivateKey(bool)

	//===========================================================================
	internal byte[] GetExportedData()
	{
		return(this.exportedData);
	} // GetExportedData()

	//===========================================================================
	internal string GetCertOutputFormat()
	{
		string b;
		// When StringHelper.St matches "OpenSSHPublicKey" the name becomes "OpenSSH"; other values
		// such as "PEM" are returned as stored.
		if(StringHelper.St(certOutputFormat,"OpenSSHPublicKey"))
			b = "OpenSSH";
		else
			b = certOutputFormat;
		return b;
	} // GetCertOutputFormat()

	//===========================================================================
	internal void SetMaskSensitiveData(bool b)
	{
		maskSensitiveData = b;
	} // SetMaskSensitiveData(bool)

	//===========================================================================
	internal bool GetMaskSensitiveData()
	{
		return maskSensitiveData;
	} // GetMaskSensitiveData()

	//===========================================================================
	protected internal override string ProcessConfigSetting(ConfigReader2 b)
	{
		// Each branch tests a setting name with b.k(name); when b.q() is true the current value
		// comes back as text, otherwise the new value is taken from b.E(), b.k(), b.P() or b.W()
		// and result stays empty. Names not matched here go to the base class.
		string result = "";
		if((b.k("CertValidityTime")))
		{
			if(b.q())
				result = "" + this.GetValidityTime();
			else
				this.SetValidityTime(b.E());

			// These first branches return at once; the later ones fall through to the single
			// return at the end.
			return(result);
		} // CertValidityTime
		else if((b.k("CertValidityOffset")))
		{
			if(b.q())
				result = "" + this.validityOffset;
			else
				this.validityOffset = b.E();

			return(result);
		} // CertValidityOffset
		else if((b.k("CertKeyLength")))
		{
			if(b.q())
				result = "" + this.GetKeyLength();
			else
				this.SetKeyLength(b.E());

			return(result);
		} // CertKeyLength
		else if((b.k("CertIssuerCertURL")) && b.q())
		{
			string url;
			// CertIssuerCertURL matches only when b.q() is true; otherwise the name passes the
			// remaining tests and reaches the base class.
			if(this.GetCertificate() == null)
			{
				return("");
			}
			// The access description list is read in pairs, an access method OID at even index i
			// and its GeneralName at i+1. The loop returns the first 1.3.6.1.5.5.7.48.2 location
			// with a non-null URI; for [m1, n1, 1.3.6.1.5.5.7.48.2, n2] it skips index 0 and
			// returns the URI of n2.
			AssertionList accessDescriptions = this.GetCertificate().fk();
			int size = accessDescriptions.k();
			for(int i = 0; i < size; i+=2)
			{
				if(accessDescriptions.Y(i).Equals("1.3.6.1.5.5.7.48.2"))
				{
					GeneralName location = (GeneralName)accessDescriptions.Y(i+1);
					url = location.UniformResourceId;
					if(url != null)
						return(url);
				}
			}
			// No matching entry, or only entries without a URI, yields empty text.
			return("");
		} // CertIssuerCertURL
		else if((b.k("CSP")))
		{
			if(b.q())
				result = this.GetCsp();
			else
				this.SetCsp(b.k());

			return(result);
		} // CSP
		else if((b.k("KSP")))
		{
			if(b.q())
				result = this.GetKsp();
			else
				this.SetKsp(b.k());

			return(result);
		} // KSP
		else if((b.k("CertKeyType")))
		{
			if(b.q())
				result = "" + this.GetKeyType();
			else
				this.SetKeyType(b.E());

			return(result);
		} // CertKeyType
		else if((b.k("CertFriendlyName")))
		{
			// With no certificate, or when b.q() is false, this branch leaves result empty and
			// changes nothing.
			if((b.q()) && this.certificate != null)
				result = this.certificate.NN();
		} // CertFriendlyName
		else if((b.k("CertificateOutputFormat")))
		{
			if(b.q())
				result = this.certOutputFormat;
			else
				this.certOutputFormat = b.P();
		} // CertificateOutputFormat
		else if((b.k("ExportFormat")))
		{
			if(b.q())
				result = this.exportFormat;
			else
			{
				// The private key flag is reset on every write, even when the same format is
				// written again.
				this.exportFormat = b.P();
				this.exportPrivateKey = true;
			}
		} // ExportFormat
		else if((b.k("CertComment")))
		{
			if(b.q())
				result = this.certComment;
			else
				this.certComment = b.k();
		} // CertComment
		else if((b.k("ImportCertAction")))
		{
			if(b.q())
				result = "" + this.importCertAction;
			else
				this.importCertAction = b.E();
		} // ImportCertAction
		else if((b.k("CertSignatureAlgorithm")))
		{
			if(b.q())
				result = this.GetSignatureAlgorithm();
			else
				this.SetSignatureAlgorithm(b.k());
		} // CertSignatureAlgorithm
		else if((b.k("CertPublicKeyAlgorithm")))
		{
			if(b.q())
				result = this.GetPublicKeyAlgorithm();
			else
				this.SetPublicKeyAlgorithm(b.k());
		} // CertPublicKeyAlgorithm
		else if((b.k("ReplaceKey")))
		{
			if(b.q())
				result = "" + this.replaceKey;
			else
				this.replaceKey = b.W();
		} // ReplaceKey
		else if((b.k("KeyFormat")))
		{
			// CertEncoder.fug is static, so this setting changes the key format for every instance
			// in the process, not just this one.
			if(b.q())
				result = "" + CertEncoder.fug;
			else
				CertEncoder.fug = b.E();
		} // KeyFormat
		else if((b.k("RequestSubjectAltNames")))
		{
			if(b.q())
				result = this.requestSubjectAltNames;
			else
				this.requestSubjectAltNames = b.P();
		} // RequestSubjectAltNames
		else if((b.k("RequestUsageFlags")))
		{
			if(b.q())
				result = "" + this.requestUsageFlags;
			else
				this.requestUsageFlags = b.E();
		} // RequestUsageFlags
		else if((b.k("RequestExtendedKeyUsage")))
		{
			if(b.q())
				result = this.requestExtendedKeyUsage;
			else
				this.requestExtendedKeyUsage = b.P();
		} // RequestExtendedKeyUsage
		else if((b.k("CertUsageFlags")))
		{
			if(b.q())
			{
				// With a certificate the extension bytes come from it; otherwise from the custom
				// list, where FindCustomExtensionValue returns null when no entry exists, and
				// CertEncoder.qZ receives that null.
				byte[] extensionData = (this.certificate != null) ? this.certificate.B("2.5.29.15") : FindCustomExtensionValue("2.5.29.15");
				result = "" + CertEncoder.qZ(extensionData);
			}
			else
			{
				if(this.certificate != null)
				{
					// The flag read by this.certificate.W() is forced to true for the update and
					// put back in finally, so it is restored even when tW throws.
					bool previous = this.certificate.W();
					try
					{
						this.certificate.W(true);
						this.certificate.tW(b.E());
					}
					finally
					{
						this.certificate.W(previous);
					}
				}
				else
				{
					byte[] data = null;
					// Zero leaves data null, and SetCustomExtension then removes any stored entry;
					// a nonzero value is encoded through AsnEncoder with StringHelper.k(value, 2).
					if(b.E() != 0)
					{
						AsnEncoder encoder = new AsnEncoder();
						encoder.K = StringHelper.k(b.E(), 2);
						data = encoder.L();
					}
					this.SetCustomExtension("2.5.29.15", data);
				}
			}
		} // CertUsageFlags
		else if((b.k("CertUsage")))
		{
			if(b.q())
			{
				byte[] extensionData = (this.certificate != null) ? this.certificate.B("2.5.29.15") : FindCustomExtensionValue("2.5.29.15");
				result = CertEncoder.Xq(CertEncoder.qZ(extensionData));
			}
			else
			{
				if(this.certificate != null)
				{
					bool previous = this.certificate.W();
					try
					{
						this.certificate.W(true);
						this.certificate.Y(b.k());
					}
					finally
					{
						this.certificate.W(previous);
					}
				}
				else
				{
					// Data stays null for empty text, which makes SetCustomExtension remove any
					// stored usage entry instead of adding one.
					byte[] data = null;
					// The value is read as text, like the certificate path above, and encoded
					// through a temporary certificate.
					if(!StringHelper.qE(b.k()))
					{
						CertificateFingerprint usageCertificate = new CertificateFingerprint();
						usageCertificate.W(true);
						usageCertificate.Y(b.k());
						data = usageCertificate.B("2.5.29.15");
					}
					this.SetCustomExtension("2.5.29.15", data);
				}
			}
		} // CertUsage
		else if((b.k("SubjectAltNames")) || (b.k("CertSubjectAltNames")))
		{
			// Both SubjectAltNames and CertSubjectAltNames reach this branch; a missing extension
			// reads back as empty text.
			if(b.q())
			{
				byte[] extensionData = (this.certificate != null) ? this.certificate.B("2.5.29.17") : FindCustomExtensionValue("2.5.29.17");
				result = (extensionData == null) ? "" : CertEncoder.qL(extensionData);
			}
			else
			{
				if(this.certificate != null)
				{
					bool previous = this.certificate.W(); 
					try
					{
						this.certificate.W(true);
						this.certificate.G(b.k());
					}
					finally
					{
						this.certificate.W(previous);
					}
				}
				else
				{
					// Empty text removes the stored entry; other text is parsed by CertEncoder.qW
					// and encoded with its L() method.
					byte[] data = StringHelper.qE(b.k()) ? null : CertEncoder.qW(b.k()).L();
					this.SetCustomExtension("2.5.29.17", data);
				}
			}
		} // SubjectAltNames
		else if((b.k("CertExtendedKeyUsage")))
		{
			if(b.q())
			{
				byte[] extensionData = (this.certificate != null) ? this.certificate.B("2.5.29.37") : FindCustomExtensionValue("2.5.29.37");
				// The extended key usage bytes, null when the extension is absent, are turned into
				// text by CertEncoder.qA.
				result = CertEncoder.qA(extensionData);
			}
			else
			{
				if(this.certificate != null)
				{
					bool previous = this.certificate.W(); 
					try
					{
						this.certificate.W(true);
						this.certificate.F(b.k());
					}
					finally
					{
						this.certificate.W(previous);
					}
				}
				else
				{
					// Same rule as the other extension settings: empty text removes the entry,
					// other text is encoded by CertEncoder.qE.
					byte[] data = StringHelper.qE(b.k()) ? null : CertEncoder.qE(b.k());
					this.SetCustomExtension("2.5.29.37", data);
				}
			}
		} // CertExtendedKeyUsage
		else if((b.k("BasicConstraints")))
		{
			if(b.q())
			{
				byte[] extensionData = (this.certificate != null) ? this.certificate.B("2.5.29.19") : FindCustomExtensionValue("2.5.29.19");
				// Raw basic constraints bytes become text through StringHelper.qM; writing takes
				// text back through StringHelper.qf and stores the resulting bytes without parsing
				// them.
				result = (extensionData != null) ? StringHelper.qM(extensionData) + "" : "";
			}
			else
			{
				if(this.certificate != null)
				{
					bool previous = this.certificate.W(); 
					try
					{
						this.certificate.W(true);
						this.certificate.v("2.5.29.19", StringHelper.qf(b.P()));	// stores as byte[]
					}
					finally
					{
						this.certificate.W(previous);
					}
				}
				else
				{	
					byte[] data = StringHelper.qf(b.P());
					this.SetCustomExtension("2.5.29.19", data);
				}
			}
		} // BasicConstraints
		else if((b.k("CertIsGenerated")) && (b.q()))
		{
			// Without a certificate the answer is the text of false, "False".
			result = (this.certificate != null) ? "" + this.certificate.vY() : "" + false;
		} // CertIsGenerated
		else if((b.k("ExportedCert")))
		{
			// ExportedCert returns the text for reads and writes alike, so assigning it changes
			// nothing; SavedCert is matched only on reads. Bytes accepted by StringHelper.qt first
			// pass through StringHelper.W(8, …).
			result = StringHelper.qp(StringHelper.qt(this.exportedData) ? StringHelper.W(8, this.exportedData) : this.exportedData);
		} // ExportedCert
		else if((b.k("SavedCert")) && (b.q()))
		{
			result = StringHelper.qp(StringHelper.qt(this.exportedData) ? StringHelper.W(8, this.exportedData) : this.exportedData);
		} // SavedCert
		else if((b.k("JWKAlgorithm")))
		{
			if(b.q())
			{
				// The four JWK settings live in the certificate's attribute table under keys such
				// as "JWK_2_alg", which SaveCertificate and ExportCertificate pass to the encoder
				// for JWK output. Writing needs a certificate and otherwise raises error 202.
				result = this.certificate == null ? "" : (string)DictionaryHelper.D(this.certificate.Y(), "JWK_2_alg");
			}
			else
			{
				if(this.certificate == null)
					throw new As4Exception(202, "Cert must be set before attempting to set this configuration setting.");
				DictionaryHelper.i(this.certificate.Y(), "JWK_2_alg", b.P());
			}
		} // JWKAlgorithm
		else if((b.k("JWKKeyId")))
		{
			if(b.q())
			{
				result = this.certificate == null ? "" : (string)DictionaryHelper.D(this.certificate.Y(), "JWK_2_kid");
			}
			else
			{
				if(this.certificate == null)
					throw new As4Exception(202, "Cert must be set before attempting to set this configuration setting.");
				DictionaryHelper.i(this.certificate.Y(), "JWK_2_kid", b.P());
			}
		} // JWKKeyId
		else if((b.k("JWKKeyOps")))
		{
			if(b.q())
			{
				result = this.certificate == null ? "" : (string)DictionaryHelper.D(this.certificate.Y(), "JWK_1_key_ops");
			}
			else
			{
				if(this.certificate == null)
					throw new As4Exception(202, "Cert must be set before attempting to set this configuration setting.");
				DictionaryHelper.i(this.certificate.Y(), "JWK_1_key_ops", b.P());
			}
		} // JWKKeyOps
		else if((b.k("JWKUse")))
		{
			if(b.q())
			{
				result = this.certificate == null ? "" : (string)DictionaryHelper.D(this.certificate.Y(), "JWK_2_use");
			}
			else
			{
				if(this.certificate == null)
					throw new As4Exception(202, "Cert must be set before attempting to set this configuration setting.");
				DictionaryHelper.i(this.certificate.Y(), "JWK_2_use", b.P());
			}
		} // JWKUse
		else if((b.k("JWKExportX5C")))
		{
			if(b.q())
			{
				result = "" + this.jwkExportX5c;
			}
			else
			{
				this.jwkExportX5c = b.W();
			}
		} // JWKExportX5C
		else if((b.k("CACertFilePaths")))
		{
			if(b.q())
				result = "" + this.caCertFilePaths;
			else
				this.caCertFilePaths = b.P();
		} // CACertFilePaths
		else if((b.k("ImportCertFormat")) && (b.q()))
		{
			// Reads as fixed empty text; since the match also requires b.q(), a write falls
			// through to the base class.
			result = "";
		} // ImportCertFormat
		else if((b.k("CSRKey")))
		{
			if(b.q())
			{
				// A read gives the stored key as text through CertEncoder.XA, or empty text when
				// nothing is stored under the label "CSRKey".
				AsymmetricKeyHolder key = this.keyStore.s("CSRKey");
				result = (key == null) ? "" : CertEncoder.XA(key);
			}
			else
			{
				AsymmetricKeyHolder key = new AsymmetricKeyHolder();
				try
				{
					// Any parse failure is wrapped as error 202 with the inner message, and a key
					// for which key.N() is false is refused, so only keys passing that test reach
					// the store.
					CertEncoder.NS(key, b.P());
				}
				catch(Exception ex)
				{
					throw new As4Exception(202, "Invalid key: " + As4Exception.t(ex));
				}
				if(!key.N())
				{
					throw new As4Exception(202, "Invalid key. Private key is required.");
				}
				// keyStore.N("CSRKey") runs before the new key takes the same label through key.N
				// and is added with keyStore.C.
				this.keyStore.N("CSRKey");
				key.N("CSRKey");
				this.keyStore.C(key);
			}
		} // CSRKey
		else if((b.k("CreatedKey")))
		{
			// Read and write both return key text: a read passes empty text to CertEncoder.Si, a
			// write passes the written value instead, and the answer is that text, "\r\n", then
			// CertEncoder.XE output. When keyStore.sW() is false the answer is empty.
			if(!this.keyStore.sW())
				result = "";
			else if((b.q()))
				result = CertEncoder.Si(this.keyStore.sQ(), "") + "\r\n" + CertEncoder.XE(this.keyStore.sQ());
			else
				result = CertEncoder.Si(this.keyStore.sQ(), b.P()) + "\r\n" + CertEncoder.XE(this.keyStore.sQ());
		} // CreatedKey
		else if((b.k("LogLevel")))
		{
			if(b.q())
				result = "" + this.logLevel;
			else
				this.logLevel = b.E();
		} // LogLevel
		else if((b.k("EncodeExportedCert")))
		{
			if(b.q())
				result = "" + this.encodeExportedCert;
			else
				this.encodeExportedCert = b.W();
		} // EncodeExportedCert
		else if((b.k("ImportCertStoreType")))
		{
			if((b.q()))
				result = "" + this.importCertStoreType;
			else
				this.importCertStoreType = b.E();
		} // ImportCertStoreType
		else if((b.k("CertCustomExtensionCount")))
		{
			if(b.q())
				result = "" + this.customExtensions.k();
			else
			{
				// Writing a count discards every custom extension, including those added by the
				// usage and name settings, and adds that many blank CertExtension entries; writing
				// 3 leaves exactly three blank entries.
				customExtensions.Clear();
				for(int i = 0; i < b.E(); i++)
					customExtensions.Add(new CertExtension());
			}
		}
		else if((b.k("CertCustomExtensionCritical")))
		{
			// An index from b.o() equal to or greater than the count raises error 202 before the
			// entry is read or written.
			if (b.o() >= customExtensions.k())
				throw new As4Exception(202, "Index out of Extensions boundary");
			CertExtension ext = (CertExtension)customExtensions.Y(b.o());
			if(b.q())
				result = "" + ext.u();
			else
				ext.t(b.W());
		}
		else if((b.k("CertCustomExtensionOID")))
		{
			if (b.o() >= customExtensions.k())
				throw new As4Exception(202, "Index out of Extensions boundary");
			CertExtension ext = (CertExtension)customExtensions.Y(b.o());
			if(b.q())
				result = "" + ext.j();
			else
				ext.E(b.P());
		}
		else if((b.k("CertCustomExtensionValue")))
		{
			if (b.o() >= customExtensions.k())
				throw new As4Exception(202, "Index out of Extensions boundary");
			CertExtension ext = (CertExtension)customExtensions.Y(b.o());
			if(b.q())
				result = "" + StringHelper.qM(ext.N());
			else
			{
				// The value text becomes bytes through StringHelper.qf, the same conversion
				// BasicConstraints uses.
				byte[] data = StringHelper.qf(b.P());
				ext.v(data);
			}
		}
		else if((b.k("X509Algorithm")) && (b.q()))
		{
			// Both X509 settings are read-only and give empty text when no certificate is set.
			if(this.certificate != null)
				result = this.certificate.vW();
		} // X509Algorithm
		else if((b.k("X509SignatureAlgorithm")) && (b.q()))
		{
			if(this.certificate != null)
				result = this.certificate.vt();
		} // X509SignatureAlgorithm
		else if((b.k("SearchMachineStore")))
		{
			if(b.q())
				result = "" + this.searchMachineStore;
			else
				this.searchMachineStore = b.W();
		}
		else if(EmptyArrays.B() && (b.k("PKCS11DllPath")))
		{
			// The PKCS#11 settings are considered only when EmptyArrays.B() holds; otherwise their
			// names reach the base class. The helper is created here on first use and kept for
			// later settings.
			if(this.pkcs11Helper == null)
				this.pkcs11Helper = new Pkcs11Helper(null, this.edu);
			if(b.q())
				result = "" + this.pkcs11Helper.t();
			else
				this.pkcs11Helper.G(b.P());
		} // PKCS11DllPath
		else if(EmptyArrays.B() && (b.k("PKCS11ListSlots")))
		{
			// Returns empty text when PKCS11DllPath never created the helper; each slot becomes
			// one line of seven ';'-separated fields ending in "\r\n".
			if(this.pkcs11Helper == null)
				return("");
			this.pkcs11Helper.A();
			string ret = "";
			var slots = this.pkcs11Helper.u();
			for(int i = 0; i < slots.Count; i++)
			{
				var slot = slots[i];
				ret = ret + slot.I + ";" + slot.n + ";" + slot.M + ";" + slot.huq + ";" + slot.k + ";" + slot.u + ";" + slot.V + "\r\n";
			}
			result = ret;
		}
		else if(EmptyArrays.B() && (b.k("PKCS11ParseStore")))
		{
			// Expects "<dll path>;<store label>"; a temporary certificate of store type 20 built
			// from the two parts exposes the resolved path and slot id, returned as "path;id".
			string dllPathAndStoreLabel = b.P();
			string[] parsed = StringHelper.Sv(dllPathAndStoreLabel, ";");
			var tempStore = new CertificateFingerprint(20, StringHelper.qf(parsed[0]), parsed[1], "*");
			string path = (string)DictionaryHelper.D(tempStore.Y(), "PKCS11_DLL_PATH");
			int id = (int)DictionaryHelper.D(tempStore.Y(), "PKCS11_SLOT_ID");
			result = path + ";" + id;
		}
		else if(EmptyArrays.B() && (b.k("PKCS11SlotId")))
		{
			if(b.q())
				result = "" + this.pkcs11SlotId;
			else
				this.pkcs11SlotId = b.P();
		} // PKCS11SlotId
		else if(EmptyArrays.B() && (b.k("PKCS11ListMode")))
		{
			if(b.q())
				result = "" + this.pkcs11ListMode;
			else
				this.pkcs11ListMode = b.E();
		} // PKCS11ListMode
		else if((b.k("HasOCSP")) && b.q())
		{
			// ret starts as certificate == null, so with no certificate the answer is "True";
			// otherwise it is true only when the authority information access extension
			// (1.3.6.1.5.5.7.1.1) exists and is non-empty.
			bool ret = (this.certificate == null);
			if(this.certificate != null)
			{
				byte[] ext = this.certificate.B("1.3.6.1.5.5.7.1.1");
				ret = (ext != null && ext.Length > 0);
			}
			result = "" + ret;
		}
		else if((b.k("HasCRL")) && b.q())
		{
			// Same pattern for the CRL distribution points extension, 2.5.29.31.
			bool ret = (this.certificate == null);
			if(this.certificate != null)
			{
				byte[] ext = this.certificate.B("2.5.29.31");
				ret = (ext != null && ext.Length > 0);
			}
			result = "" + ret;
		}
		else if(b.k("CheckOCSP"))
		{
			// CheckOCSP and CheckCRL run their check whether b.q() is true or not, and return
			// empty text.
			this.CheckOcsp();
		}
		else if(b.k("CheckCRL"))
		{
			this.CheckCrl();
		}
		else if(b.k("CertValidateTimePoint"))
		{
			if(b.q())
				result = this.validateTimePoint;
			else
				this.validateTimePoint = b.P();
		} // CertValidateTimePoint
		else if((b.k("PFXKeyEncryptionAlgorithm")))
		{
			// A read returns at once. A write in FIPS mode is refused with error 9999 when the
			// name or OID resolves to one of the PBES1 OIDs; an accepted value is stored as given
			// and resolved at each use.
			if(b.q())
				return "" + this.pfxKeyEncryptionAlgorithm;
			if(EmptyArrays.isFipsEnabled && this.IsPbes1Algorithm(b.P()))
				throw new As4Exception(9999, "PBES1 Algorithm " + b.P() + " is not supported in FIPS mode.");
			this.pfxKeyEncryptionAlgorithm = b.P();
		} // PFXKeyEncryptionAlgorithm
		else if((b.k("PFXCertEncryptionAlgorithm")))
		{
			if(b.q())
				return "" + this.pfxCertEncryptionAlgorithm;
			if(EmptyArrays.isFipsEnabled && this.IsPbes1Algorithm(b.P()))
				throw new As4Exception(9999, "PBES1 Algorithm " + b.P() + " is not supported in FIPS mode.");
			this.pfxCertEncryptionAlgorithm = b.P();
		} // PFXCertEncryptionAlgorithm
		else if((b.k("TPMMigrationPassword")))
		{
			if(b.q())
				return "" + this.tpmMigrationPassword;
			this.tpmMigrationPassword = b.P();
		} // TPMMigrationPassword
		else if(b.k("MaskSensitive") || b.k("MaskSensitiveData"))
		{
			// MaskSensitive and MaskSensitiveData are two names for the same flag.
			if(b.q())
				result = "" + this.GetMaskSensitiveData();
			else
				this.SetMaskSensitiveData(b.W());
		} // MaskSensitive
		else if((b.k("ExportCertChain")))
		{
			if((b.q()))
				return "" + this.exportCertChain;
			else
				this.exportCertChain = b.W();
		}

		else
			return base.ProcessConfigSetting(b);	// delegate to this
		return result;
	} // ProcessConfigSetting(ConfigReader2)
	
	internal void SetCertificateFromString(string b)
	{
		// The text goes to the CertificateFingerprint constructor, and SetCertificate then
		// refreshes the extension list from the result.
		this.SetCertificate(new CertificateFingerprint(b));
	} // SetCertificateFromString(string)

	//===========================================================================
	internal void SaveCertificate(string b)
	{
		// Error 272 when no certificate is set; nothing is written and exportedData keeps its old
		// value.
		if(this.certificate == null)
		{
			string message = "A certificate must be specified prior to this operation.";
			throw new As4Exception(272, message);
		}
		string format = GetCertOutputFormat();
		Hashtable hashtable = new Hashtable();
		// For JWK the certificate's attribute table travels under "CertAttrs", and a non-empty
		// comment under "Comment", as in ExportCertificate.
		if (StringHelper.St("JWK", format))
			DictionaryHelper.i(hashtable, "CertAttrs", this.certificate.Y());
		if (certComment.Length > 0)
			DictionaryHelper.i(hashtable, "Comment", certComment);

		try 
		{
			// P7B skips CertEncoder.M and takes the certificate's fN() bytes directly.
			if (StringHelper.St("P7B", format)) 
			{
				// Special case
				exportedData = this.certificate.fN();
			}
			else
			{
				// The third argument, which ExportCertificate fills from exportPrivateKey, is
				// false here, and the password is empty.
				exportedData = CertEncoder.M(this.certificate.h(), format, false, "", hashtable, this.ResolveEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), this.ResolveEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
			}
		}
		catch(As4Exception ex)
		{
			// Error 292 from the encoder is reported as error 202 naming the configured format;
			// other As4Exceptions pass through unchanged.
			if (ex.N() == 292)
			{
				string s = string.Format("CertificateOutputFormat \"{0}\" not supported.", certOutputFormat);
				throw new As4Exception(202, s);
			}
			else
				throw ex;
		}

		// An empty path ends here, leaving the result only in exportedData for the SavedCert
		// setting.
		if(StringHelper.qE(b))
			return;
		CertFileWriter writer = null;
		try 
		{
			writer = new CertFileWriter(b);
			writer.VOw(exportedData);
		} catch(As4Exception) 
		{
			// A null writer means the constructor failed, reported as 303; a failure after it
			// opened is reported as 305. Only As4Exception is translated here.
			if (writer == null) 
			{
				throw new As4Exception(303, "Cannot open certificate file.");
			}
			else 
			{
				throw new As4Exception(305, "Cannot read from certificate file.");
			}
		} finally 
		{
			if (writer != null) 
			{
				// Once opened, the writer is released through VKd on every path.
				writer.VKd();
			}
		}
	} // SaveCertificate(string)

	//===========================================================================
	internal void CreateCertificate(string b, int y)
	{
		// The flag is saved so the switch below can be undone in finally, whatever happens in
		// between.
		bool previousUseInternal = this.useInternalSecurityApi;
		// Upper-casing makes the check case-insensitive: "ecdsa_p256" or "Ed25519" both force the
		// internal API.
		string keyAlgorithm = this.publicKeyAlgorithm.ToUpper();
		// With the TPM provider name the call is refused with error 702 when IsTpmAvailable is
		// false, before anything is created.
		if(this.kspName.Equals("Microsoft Platform Crypto Provider"))
		{
			if(!this.IsTpmAvailable())
				throw new As4Exception(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
		}
		else if(keyAlgorithm.Equals("ED25519") || keyAlgorithm.Equals("ED448") || keyAlgorithm.StartsWith("ECDSA_", System.StringComparison.Ordinal))
		{
			// Use the .NET security API as other key algorithms are not supported by Windows API.
			this.useInternalSecurityApi = true;
		}

		try
		{
			// Records the flag value in effect for this call, which the CertificateFingerprint
			// constructors below receive.
			string extraDetail = "UseInternalSecurityAPI=" + useInternalSecurityApi;
			this.LogInfo("Creating certificate:" +
					"\n\tSubject: " + b +
					"\n\tSerial Number: " + y +
					"\n\tValidity Offset: " + this.validityOffset +
					"\n\tValidity Time: " + this.validityTime +
					"\n\tIssuer: null" +
					"\n\tCSP: " + this.cspName +
					"\n\tKSP: " + this.kspName +
					"\n\tKey Length: " + this.keyLength +
					"\n\tSignature Algorithm: " + this.signatureAlgorithm +
					"\n\tPublic Key Algorithm: " + this.publicKeyAlgorithm);
			// Only store types 0, 1, 2, 3, 6 and 7 are handled; any other type raises error 702
			// after the log entry.
			if(this.storeType == 0 || this.storeType == 1 || this.storeType == 2 || this.storeType == 3 || this.storeType == 6 || this.storeType == 7)
			{
				this.LogInfo("Creating PFX certificate and setting it to the Certificate property.");
				// Builds PFX bytes protected by storePassword with a null issuer; a non-empty
				// custom extension list replaces the certificate's extensions, and the PFX
				// encryption settings are resolved to OIDs.
				byte[] pfx = CertEncoder.E(b, y, this.storePassword, this.validityOffset, this.validityTime,
														null, this.certificate == null ? null :this.certificate.D(),
														this.customExtensions.k() > 0 ? this.customExtensions : this.GetExtensions(),
														this.keyLength, this.signatureAlgorithm, this.publicKeyAlgorithm, this.ResolveEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), this.ResolveEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
				// Types 0 and 1 load the PFX into a temporary CsrKeyStore and import it with the
				// current KSP and migration password; the destination is opened from storeType and
				// storeData.
				if(this.storeType == 1 || this.storeType == 0) 
				{
					this.LogInfo("Adding newly created certificate into Windows " + (this.storeType == 1 ? "machine" : "user") + " store.");
					CsrKeyStore importStore = new CsrKeyStore();
					importStore.W(pfx,false,this.storePassword);
					this.ImportIntoSystemStore(importStore, this.storePassword, b, this.kspName, this.tpmMigrationPassword);
				}
				else if(this.storeType == 2)
				{
					// Type 2 writes the PFX to the file named by storeData; storeData keeps that
					// name, so the reload below reads the file.
					CertFileWriter writer = new CertFileWriter(StringHelper.qW(this.storeData));
					writer.VOw(pfx);
					writer.VKd();
				}
				else if(this.storeType == 3)
				{
					// Type 3 replaces storeData with the PFX blob, so the reload below reads from
					// memory.
					this.storeData = StringHelper.u(pfx);
				}
				else
				{
					// Types 6 and 7 reopen the PFX, encode the certificate as X509 and the key as
					// PKCS1 when sQ().B() or sQ().v() is true, else PKCS8, and join both as text;
					// type 6 writes that to the file named by storeData and type 7 keeps the bytes
					// in storeData.
					CertificateFingerprint created = new CertificateFingerprint(3, pfx, this.storePassword, "*", extraDetail);
					CsrKeyStore pfxStore = created.h();
					byte[] der = CertEncoder.M(pfxStore, "X509", false, "", new System.Collections.Hashtable(), this.ResolveEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), this.ResolveEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
					byte[] key = CertEncoder.M(pfxStore, pfxStore.sQ().B() || pfxStore.sQ().v() ? "PKCS1" : "PKCS8", true, "", new System.Collections.Hashtable(), this.ResolveEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), this.ResolveEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
					string pem = StringHelper.qp(der) + StringHelper.qp(key);
					if(this.storeType == 6)
					{
						CertFileWriter writer = new CertFileWriter(StringHelper.qW(this.storeData));
						writer.VOw(StringHelper.qr(pem));
						writer.VKd();
					}
					else
					{
						this.storeData = StringHelper.qr(pem);
					}
				}		
			}
			else
				throw new As4Exception(702, "Functionality not available");

			this.LogInfo("Successfully created certificate, setting it to the Certificate property.");
			// Logged only at level 3 or above; for the file types the name in storeData lets
			// LogCertificateContent log the file's content.
			this.LogCertificateContent(this.storeData, "Created certificate content");
			// The new certificate is reloaded from the store just written, with the subject as
			// selector, and SetCertificate refreshes the extension list.
			this.SetCertificate(new CertificateFingerprint(this.storeType, this.storeData, this.storePassword, b, extraDetail));
		}
		finally
		{
			useInternalSecurityApi = previousUseInternal;
		}
	} // CreateCertificate(string, int)

	//===========================================================================
	internal void IssueCertificate(string b, int y)
	{
		//---------------------------------------
		// Process input
		//---------------------------------------
		if(!(this.storeType == 0 || this.storeType == 1 || this.storeType == 2 || this.storeType == 3 || this.storeType == 6 || this.storeType == 7))
			throw new As4Exception(702, "Functionality not available");

		// The store type is checked before the flag is saved, so an unsupported type fails with
		// 702 without touching useInternalSecurityApi. Unlike CreateCertificate, there is no TPM
		// provider check here.
		var previousUseInternal = this.useInternalSecurityApi;
		string keyAlgorithm = this.publicKeyAlgorithm.ToUpper();
		if(keyAlgorithm.Equals("ED25519") || keyAlgorithm.Equals("ED448") || keyAlgorithm.StartsWith("ECDSA_", System.StringComparison.Ordinal))
		{
			// Use the .NET security API as other key algorithms are not supported by Windows API.
			this.useInternalSecurityApi = true;
		}

		try
		{
			string extraDetail = "UseInternalSecurityAPI=" + useInternalSecurityApi;

			// The current certificate is the issuer: its NI() value is logged and it and its D()
			// value go to CertEncoder.E, so a certificate must be set first.
			this.LogInfo("Issuing a certificate:" +
					"\n\tSubject: " + b +
					"\n\tSerial Number: " + y +
					"\n\tValidity Offset: " + this.validityOffset +
					"\n\tValidity Time: " + this.validityTime +
					"\n\tIssuer Subject: " + this.certificate.NI() +
					"\n\tCSP: " + this.cspName +
					"\n\tKey Length: " + this.keyLength +
					"\n\tSignature Algorithm: " + this.signatureAlgorithm);

			this.LogInfo("Issuing certificate and setting it to the Certificate property.");
			byte[] data = CertEncoder.E(b, y, this.storePassword, this.validityOffset, this.validityTime,
						this.certificate, this.certificate.D(), this.customExtensions.k() > 0 ? this.customExtensions : this.GetExtensions(),
						this.keyLength, this.signatureAlgorithm, this.publicKeyAlgorithm, this.ResolveEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), this.ResolveEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
			if(this.storeType == 0 || this.storeType == 1)
			{
				this.LogInfo("Adding newly issued certificate into Windows " + (this.storeType == 1 ? "machine" : "user") + " store.");
				CsrKeyStore importStore = new CsrKeyStore();
				importStore.W(data, false, this.storePassword);
				// Issued certificates are imported with the fixed "Microsoft Software Key Storage
				// Provider" and an empty migration password, not with kspName.
				this.ImportIntoSystemStore(importStore, this.storePassword, b, "Microsoft Software Key Storage Provider", "");
			}
			else if(this.storeType == 2)
			{
				// Handling of store types 2, 3, 6 and 7 matches CreateCertificate.
				CertFileWriter writer = new CertFileWriter(StringHelper.qW(this.storeData));
				writer.VOw(data);
				writer.VKd();
			}
			else if(this.storeType == 3)
			{
				this.storeData = StringHelper.u(data);
			}
			else
			{
				var issued = new CertificateFingerprint(3, data, this.storePassword, "*", extraDetail);
				var pfxStore = issued.h();
				byte[] der = CertEncoder.M(pfxStore, "X509", false, "", new System.Collections.Hashtable(), this.ResolveEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), this.ResolveEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
				byte[] key = CertEncoder.M(pfxStore, pfxStore.sQ().B() || pfxStore.sQ().v() ? "PKCS1" : "PKCS8", true, "", new System.Collections.Hashtable(), this.ResolveEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), this.ResolveEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
				string pem = StringHelper.qp(der) + StringHelper.qp(key);
				if(this.storeType == 6)
				{
					CertFileWriter writer = new CertFileWriter(StringHelper.qW(this.storeData));
					writer.VOw(StringHelper.qr(pem));
					writer.VKd();
				}
				else
				{
					this.storeData = StringHelper.qr(pem);
				}
			}
			
			this.LogInfo("Issued the certificate successfully, setting it to the Certificate property.");
			// Replaces the issuer with the newly issued certificate, so a second IssueCertificate
			// call signs with the new one.
			this.SetCertificate(new CertificateFingerprint(this.storeType, this.storeData, this.storePassword, b, extraDetail));
		}
		finally
		{
			useInternalSecurityApi = previousUseInternal;
		}
	} // IssueCertificate(string, int)

	//===========================================================================
	internal void DeleteCertificate()
	{
		// Error 272 when no certificate is set.
		if(this.certificate == null)
		{
			string message = "A certificate must be specified prior to this operation.";
			throw new As4Exception(272, message);
		}
		// certificate.u() acts on the certificate before the field is cleared;
		// SetCertificate(null) leaves the extension list unchanged.
		certificate.u();
		this.SetCertificate(null);
	} // DeleteCertificate()

	//===========================================================================
	internal void ImportCertificate(string b, string y, string z)
	{
		// b is the certificate data text, y its password and z the subject selector.
		if(this.kspName.Equals("Microsoft Platform Crypto Provider") && !this.IsTpmAvailable())
		{
			throw new As4Exception(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
		}

		// The password is masked unless MaskSensitiveData is false; the data argument is not
		// logged.
		this.LogInfo("Parsing the input certificate. (password: " + (this.GetMaskSensitiveData() ? "******" : y) + ", subject: " + z + ")");
		// At log level 3 or above the input content itself is logged through
		// LogCertificateContent, after conversion by StringHelper.qI.
		this.LogCertificateContent(StringHelper.qI(b), "Input certificate");

		CsrKeyStore inputStore = new CsrKeyStore();
		try 
		{
			// The finally logs inputStore.sb() even when parsing or subject selection throws, so
			// the store details reach the log before the exception leaves.
			inputStore.W(StringHelper.qI(b), true, y);
			inputStore.M(z);
		} 
		finally 
		{
			this.LogInfo(inputStore.sb());
		}

		//--------------------------------------------------
		// When destination store is explicitly specified
		//--------------------------------------------------
		if(this.importCertStoreType != 99)
		{
			// Only when ImportCertStoreType was set must the parsed kind from inputStore.L() match
			// it.
			this.ValidateImportStoreType(this.importCertStoreType, inputStore.L());
		}
		// The destination is this manager's own store, so storeType must be 0 or 1 or the import
		// fails with error 282.
		this.ImportIntoSystemStore(inputStore, y, z, this.kspName, this.tpmMigrationPassword);
	} // ImportCertificate(string, string, string)

	//===========================================================================
	private void ValidateImportStoreType(int b, int y)
	{
		// Expected types 0 and 1 accept any input kind; values outside the listed cases, such as 4
		// or 20, also pass without a check.
		if(b == 0 || b == 1)
			return;
		// The error is built up front and thrown only on a mismatch; its text names both types
		// through CertEncoder.SW.
		As4Exception z = new As4Exception(271, "Cannot open certificate store: invalid CertStoreType(expected: " + CertEncoder.SW(b) + ", actual: " + CertEncoder.SW(y) + ")");
		switch(b)
		{
		case 2:
			if(y != 2)
				throw z;
			else
				break;
		case 3:
			if(y != 3)
				throw z;
			else
				break;
		// 6, 8 and 13 accept one another, so expected 8 with actual 6 passes, while expected 2
		// with actual 3 throws.
		case 6:
		case 8:
		case 13:
			if(y != 8 && y != 6 && y != 13)
				throw z;
			break;
		// 7, 9 and 10 form the second interchangeable group.
		case 7:
		case 9:
		case 10:
			if(y != 9 && y != 7 && y != 10)
				throw z;
			break;
		// Each remaining listed type needs an exact match.
		case 11:
			if(y != 11)
				throw z;
			else
				break;
		case 12:
			if(y != 12)
				throw z;
			else
				break;
		case 14:
			if(y != 14)
				throw z;
			else
				break;
		case 15:
			if(y != 15)
				throw z;
			else
				break;
		case 16:
			if(y != 16)
				throw z;
			else
				break;
		case 17:
			if(y != 17)
				throw z;
			else
				break;
		case 18:
			if(y != 18)
				throw z;
			else
				break;
		case 19:
			if(y != 19)
				throw z;
			else
				break;
		}
	} // ValidateImportStoreType(int, int)

	//===========================================================================
	private void ImportIntoSystemStore(CsrKeyStore sourceStore, string b, string y, string z, string aa)
	{
		// b is the password, y the subject, z the provider name and aa the migration password.
		string message;
		// Only store types 0 and 1 can receive an import; anything else raises error 282 naming
		// the type.
		if(storeType != 1 && storeType != 0)
		{
			message = "Cannot import certificates into a " + CertEncoder.SW(storeType) + " store.";
			throw new As4Exception(282, message);
		}
		this.LogInfo("Importing the certificate into Windows " + (this.storeType == 1 ? "machine" : "user") + " store.");

		this.LogInfo("Import Certificate Action: " + this.importCertAction + " (" + this.GetImportActionName(this.importCertAction) + ")");
		if(IsTpmAvailable())
		{
			// The destination is opened from this manager's storeType, storeData and
			// storePassword, not from the source, and closed by VOO in finally.
			WindowsCertStore target = new WindowsCertStore();
			target.pc(this.storeType,storeData,storePassword);

			try
			{
				// The TPM provider path comes first and hands over the key from sQ() with the
				// migration password; otherwise the source kind decides the call, tested in the
				// order i(), G(), D().
				if(z.Equals("Microsoft Platform Crypto Provider"))
				{
					target.F(sourceStore.sQ(), sourceStore.s().q(), importCertAction, aa);
				}
				else if(sourceStore.i())
				{
					// Argument order differs between branches: here the subject precedes the
					// password, while ManagedCertStore.D receives the password first.
					target.q(sourceStore.W(), y, b, this.importCertAction);
				}
				else if(sourceStore.G())
				{
					target.r(sourceStore.h(), y, this.importCertAction);
				}
				else if(sourceStore.D())
				{
					target.x(sourceStore.Y(), this.importCertAction);
				}
				else
					throw new As4Exception(271, "Cannot import certificate of type (" + CertEncoder.SW(sourceStore.L()) + ") to the Windows certificate store.");
			}
			finally 
			{
				target.VOO();
			}
		}
		else
		{
			// Without IsTpmAvailable the managed store imports either sourceStore.h() or
			// sourceStore.Y(); other source kinds raise error 271.
			ManagedCertStore target = new ManagedCertStore();
			target.pc(this.storeType, this.storeData, this.storePassword);
			try
			{
				if(sourceStore.i())
				{
					target.D(sourceStore.h(), b, y);
				}
				else if(sourceStore.G() || sourceStore.D())
				{
					target.D(sourceStore.Y(), b, y);
				}
				else
					throw new As4Exception(271, "Cannot import certificate of type (" + CertEncoder.SW(sourceStore.L()) + ") to the Windows certificate store.");
			}
			finally 
			{
				target.VOO();
			}
		}
	} // ImportIntoSystemStore(CsrKeyStore, string, string, string, string)

	//===========================================================================
	internal void ExportCertificate(string b, string y)
	{
		// Error 272 when no certificate is set. b is the output file path and y the export
		// password.
		if(this.certificate == null)
		{
			string message = "A certificate must be specified prior to this operation.";
			throw new As4Exception(272, message);
		}

		string format = this.exportFormat;
		bool includePrivateKey = this.exportPrivateKey;
		CsrKeyStore sourceStore = this.certificate.h();

		// In FIPS mode, with a private key and a non-empty password, PKCS1 and PEM of a key where
		// sQ().B() or sQ().v() is true are refused with error 288; an empty password skips this
		// check.
		if(EmptyArrays.isFipsEnabled && includePrivateKey && y.Length > 0 && (StringHelper.St(format, "PKCS1") || (StringHelper.St(format, "PEM") && (sourceStore.sQ().B() || sourceStore.sQ().v()))))
		{
			throw new As4Exception(288, "Cannot export certificate: PKCS1 format is not supported in FIPS compliant mode.");
		}

		object[] obj = new object[10];
		// The password is masked in the log unless MaskSensitiveData is false.
		obj[0] = "Exporting certificate: " +
				"\n\tExport Format: "+ format +
				"\n\tExport Private Key: "+ includePrivateKey +
				"\n\tPFXFile: " + b + 
				"\n\tPassword: "+ (this.GetMaskSensitiveData() ? "******" : y) +
				"\n\tCurrent Certificate Type: " + CertEncoder.SW(sourceStore.L());
		this.LogInfo(string.Concat(obj));
		bool storeHasKey = false;
		// Migration export needs EmptyArrays.B(), a key reference from sourceStore.s(),
		// certificate.k() of 0 or 1, a wanted private key with sourceStore.sW() false, and a
		// migration password. Only a WindowsCertStore rebuilds sourceStore, but storeHasKey turns
		// true whenever this outer test passes.
		if(EmptyArrays.B() && sourceStore.s() != null && (this.certificate.k() == 0 || this.certificate.k() == 1) && (includePrivateKey && !sourceStore.sW()) && this.tpmMigrationPassword.Length > 0)
		{
			CertStore certStore = this.certificate.L();
			if(certStore is WindowsCertStore)
			{
				sourceStore = ((WindowsCertStore)certStore).i(sourceStore.s().T.B, y, CertEncoder.dM(this.certificate.NO()), this.tpmMigrationPassword, this.ResolveEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), this.ResolveEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
			}	
			storeHasKey = true;
		}

		// A PFX or PKCS12 export with the private key from a source where i() is true goes to the
		// store's own exporter, unless the migration branch above already supplied the key.
		if(sourceStore.i() && includePrivateKey && (StringHelper.St("PFX", format) || StringHelper.St("PKCS12", format)) && storeHasKey == false)
		{
			exportedData = this.ExportPfxFromStore(y);
		}
		else
		{
			Hashtable attributes = new Hashtable();
			if (StringHelper.St("JWK", format))
			{
				// With JWKExportX5C, each chain certificate's fD() bytes pass through
				// StringHelper.N(…, false) and qp and are quoted into a JSON-style array stored as
				// "JWK_6_x5c"; two certificates give ["A", "B"]. The entry stays in the
				// certificate's table after the export.
				if(this.jwkExportX5c)
				{
					var chain = this.certificate.B();

					if(chain != null && chain.Length > 0)
					{
						string arr = "[";
						for(int i = 0; i < chain.Length; i++)
						{
							if (i > 0)
								arr += ", ";
							string encoded = StringHelper.qp(StringHelper.N(chain[i].fD(), false));
							arr += "\"" + encoded + "\"";
						}

						arr += "]";
						DictionaryHelper.i(this.certificate.Y(), "JWK_6_x5c", arr);
					}
				}

				string str = "";

				// gather x5c property and etc.
				System.Collections.IEnumerator enumerator = DictionaryHelper.j(this.certificate.Y());
				while(enumerator.MoveNext())
				{
					// Keys are logged with their first six characters removed, so "JWK_2_alg"
					// appears as "alg" and "JWK_1_key_ops" as "key_ops".
					string text = ((string)enumerator.Current).Substring(6);
					str += "\n\t" + text + ": " + DictionaryHelper.D(this.certificate.Y(), enumerator.Current);
				}
				if(str.Length > 0)
					this.LogInfo(str);
				DictionaryHelper.i(attributes, "CertAttrs", this.certificate.Y());
			}
			
			if (certComment.Length > 0)
			{
				this.LogInfo("\n\tComment: " + certComment);
				DictionaryHelper.i(attributes, "Comment", certComment);
			}
			if(StringHelper.St("PFX", format) || StringHelper.St("PKCS12", format))
			{
				// PFX and PKCS12 exports carry the certificate's NI() value under
				// "FakeCertSubject" for the encoder.
				DictionaryHelper.i(attributes, "FakeCertSubject", this.certificate.NI());
			}
			// Encodes with the chosen format, key flag, password and attributes, using the
			// resolved PFX encryption OIDs.
			exportedData = CertEncoder.M(sourceStore, format, includePrivateKey, y, attributes, this.ResolveEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), this.ResolveEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
		}
		this.LogInfo("Successfully exported certificate.");
		this.LogCertificateContent(exportedData, "Exported certificate content");

		// certificate file encoded in base64?
		if(this.encodeExportedCert)
		{
			// With EncodeExportedCert only P7B, PFX and PKCS12 output changes: P7B is wrapped with
			// the "PKCS7" label through StringHelper.t, PFX and PKCS12 go through StringHelper.j,
			// and other formats stay as exported.
			if(StringHelper.St(format, "P7B") || StringHelper.St(format, "PKCS12") || StringHelper.St(format, "PFX"))
			{
				this.LogInfo("Encoding the exported certificate data in Base64 format.");
			}
			if(StringHelper.St(format, "P7B"))
				exportedData = StringHelper.t(exportedData, "PKCS7");
			else if(StringHelper.St(format, "PFX") || StringHelper.St(format, "PKCS12"))
			{
				exportedData = StringHelper.j(exportedData);
			}
		}

		try
		{
			// An empty path keeps the data only in exportedData; any write exception, not just
			// As4Exception, becomes error 288 with the inner message.
			if(!StringHelper.qE(b))
			{
				this.LogInfo("Writing exported certificate data to file: " + b + ".");
				System.IO.File.WriteAllBytes(b,exportedData);
			}
		}
		catch(System.Exception ex)
		{
			string message = "Cannot export certificate: " + As4Exception.t(ex);
			throw new As4Exception(288, message);	
		}
	} // ExportCertificate(string, string)

	//===========================================================================
	internal void GenerateKey(string b)
	{
		// b names the key. When EmptyArrays.B() holds and a key of that name already exists in
		// kspName, error 221 is raised unless ReplaceKey is set; this check is outside the try, so
		// it keeps its code.
		if(EmptyArrays.B() && NativeMethods.u(b, kspName) && !replaceKey)
		{
			throw new As4Exception(221, "Could not generate key: A key with that name already exists.");
		}
		
		if(this.kspName.Equals("Microsoft Platform Crypto Provider") && !this.IsTpmAvailable())
		{
			throw new As4Exception(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
		}

		// keyStore.si() runs before the key is generated, whether or not generation then succeeds.
		this.keyStore.si(); // may reset (CSRKey holding property)

		// here must always use internal API because the key will be used 
		// for the certificate signing request
		try 
		{
			// An empty public key algorithm means RSA, and a CSP name containing "DSS" forces DSA
			// regardless of that setting; keyLength is passed as given.
			string algo = StringHelper.qE(this.publicKeyAlgorithm) ? "RSA" : this.publicKeyAlgorithm;
			AsymmetricKeyHolder key = CertEncoder.NR(cspName.Contains("DSS") ? "DSA" : algo, this.keyLength);

			// On EmptyArrays.B(), a key for which key.u() is false is also persisted natively
			// under name b; either way it is labelled b and added to keyStore for later CSR use.
			if(EmptyArrays.B() && !key.u())
			{
				if(this.kspName.Equals("Microsoft Platform Crypto Provider"))
				{
					byte[] keyBlob = 
						CertEncoder.dq(key);
					// The option bits combine 128 for ReplaceKey and 32 for store type 1; both set
					// gives 160, neither gives 0.
					uint opts = (uint)(
						(replaceKey ? 128 : 0) |
						(storeType == 1 ? 32 : 0)
						);

					NativeMethods.s(b, keyBlob, opts, 
						 this.keyType, this.kspName, 
						 CertEncoder.dM(key.fux), 
						 this.tpmMigrationPassword);
				}
				else
				{
					// Other providers receive the key text from CertEncoder.Si passed through
					// CertEncoder.Nk with the "PRIVATE KEY" label.
					string exported = CertEncoder.Si(key,"");
					uint opts = (uint)(
						(replaceKey ? 128 : 0) |
						(storeType == 1 ? 32 : 0)
						);

					NativeMethods.s(b, CertEncoder.Nk(exported, "PRIVATE KEY"), opts, 
						this.keyType, this.kspName, 
						"PKCS8_PRIVATEKEY", "");
				}
			}

			key.N(b);

			this.keyStore.C(key);
		}
		catch(Exception ex)
		{
			// Every exception inside the try, As4Exception included, is rewrapped as error 202
			// with its text.
			throw new As4Exception(202, "Key creation failed: " + As4Exception.t(ex));
		}
	} // GenerateKey(string)

	//===========================================================================
	internal void DeleteKeySet(string b)
	{
		// Needs EmptyArrays.B(); otherwise error 702 names the platform.
		if(!EmptyArrays.B())
		{
			throw new As4Exception(702, "Functionality not available on " + PlatformInfo.t() + ".");
		}

		string providerName = this.cspName;
		// KeyHandle.W returns the provider type and takes the provider name by reference, so it
		// may adjust the name used below.
		uint providerType = KeyHandle.W(ref providerName);

		if(IsTpmAvailable())
		{
			IntPtr providerHandle = IntPtr.Zero;

			try
			{
				// If NativeMethods.hsz fails, deletion falls back to NativeMethods.F against
				// kspName, with 32 for store type 1; success returns, and an exception from it is
				// swallowed so the caller sees error 221 instead.
				if(!(NativeMethods.hsz(ref providerHandle,b,providerName,providerType,16u)))
				{
					try
					{
						NativeMethods.F(b, (uint)(storeType == 1 ? 32 : 0), kspName);
						return;
					}
					catch(Exception){}

					throw new As4Exception(221, "Could not delete keyset.");
				}
			}
			finally
			{
				// The provider handle is released only when hsz filled it.
				if(providerHandle != IntPtr.Zero)
					NativeMethods.T(providerHandle, 0u);
			}
		}
		else
		{
			// The managed path opens the named container with RSACryptoServiceProvider; clearing
			// PersistKeyInCsp and then calling Clear removes the container.
			CspParameters rsaParams = new CspParameters((int)providerType, providerName, b);
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(rsaParams);
			rsa.PersistKeyInCsp = false;
			rsa.Clear();
		}
	} // DeleteKeySet(string)

	//===========================================================================
	internal string CreateCsr(string b, string y)
	{
		//-----------------------------------------
		// Process subjectAltNames, usage flags and extended usage OIDs
		//-----------------------------------------
		try
		{
			// b is the subject and y a key name looked up in the native key provider.
			AssertionList attributes = new AssertionList();
			ExtensionBuilder requestedExtensions = null;
			// Every extension of the current certificate is copied first, then the request names,
			// usage flags and extended usage from the Request settings, in that order.
			for(int i=0; i<extensions.k(); i++)
			{
				CertExtension extension = (CertExtension)extensions[i];
				ExtensionBuilder entry = new ExtensionBuilder();
				entry.VKZ();
				entry.VUT(extension.j());
				entry.VOc(extension.N());
				// The container is created lazily, so a request with no extensions carries no
				// extension attribute at all.
				if(requestedExtensions == null)
				{
					requestedExtensions = new ExtensionBuilder();
					requestedExtensions.VKZ();
				}
				requestedExtensions.VUd(entry);
			}

			if(this.requestSubjectAltNames != null && this.requestSubjectAltNames.Length > 0)
			{
				RaU altNames = CertEncoder.qW(this.requestSubjectAltNames);
				ExtensionBuilder entry = new ExtensionBuilder();
				entry.VKZ();
				entry.VUT("2.5.29.17");
				entry.VOc(altNames.L());
				if(requestedExtensions == null)
				{
					requestedExtensions = new ExtensionBuilder();
					requestedExtensions.VKZ();
				}
				requestedExtensions.VUd(entry);
			}
			// Usage flags are encoded as in CertUsageFlags, through AsnEncoder with
			// StringHelper.k(flags, 2).
			if(this.requestUsageFlags>0)
			{
				AsnEncoder usageBits = new AsnEncoder();
				usageBits.K = StringHelper.k(this.requestUsageFlags,2);
				ExtensionBuilder entry = new ExtensionBuilder();
				entry.VKZ();
				entry.VUT("2.5.29.15");
				entry.VOc(usageBits.L());
				if(requestedExtensions == null)
				{
					requestedExtensions = new ExtensionBuilder();
					requestedExtensions.VKZ();
				}
				requestedExtensions.VUd(entry);
			}
			if(this.requestExtendedKeyUsage != null && this.requestExtendedKeyUsage.Length > 0)
			{
				ExtensionBuilder entry = new ExtensionBuilder();
				entry.VKZ();
				entry.VUT("2.5.29.37");
				entry.VOc(CertEncoder.qE(this.requestExtendedKeyUsage));
				if(requestedExtensions == null)
				{
					requestedExtensions = new ExtensionBuilder();
					requestedExtensions.VKZ();
				}
				requestedExtensions.VUd(entry);
			}
			if(requestedExtensions != null)
			{
				CsrAttribute attribute = new CsrAttribute();
				AttributeSet2 values = new AttributeSet2();

				values.k(requestedExtensions.VdV());

				// 1.2.840.113549.1.9.14 is the PKCS#9 extension request attribute that carries the
				// collected extensions.
				attribute.I.u = "1.2.840.113549.1.9.14";
				attribute.c.u(values);
				attributes.Add(attribute);
			}

			// Key choice order: the CSRKey setting, then an existing "Microsoft Software Key
			// Storage Provider" key named y when EmptyArrays.B() holds, then a freshly generated
			// key.
			AsymmetricKeyHolder key = this.keyStore.s("CSRKey");
			if(key != null)
			{
				this.LogInfo("Using private key specified by the CSRKey setting.");
			}
			if(key == null)
			{
				if(EmptyArrays.B() && NativeMethods.u(y, "Microsoft Software Key Storage Provider"))
				{
					key = new AsymmetricKeyHolder();
					byte[] keyBlob = NativeMethods.W(y);
					CertEncoder.E(key, keyBlob, false, false, "");
				}
				else
				{
					string algo = StringHelper.qE(this.publicKeyAlgorithm) ? "RSA" : this.publicKeyAlgorithm;
					// The generated key follows the same RSA default and DSS rule as GenerateKey
					// but is not added to keyStore.
					key = CertEncoder.NR(cspName.Contains("DSS") ? "DSA" : algo, this.keyLength);
				}
			}

			var request = CertEncoder.j(key, b, signatureAlgorithm, attributes);

			// The request bytes are wrapped with the "CERTIFICATE REQUEST" label and returned as
			// text.
			return(StringHelper.qp(StringHelper.t(request.L(), "CERTIFICATE REQUEST")));
		}
		catch(Exception ex)
		{
			// Any failure becomes error 285 carrying the original exception and its message.
			throw new As4Exception(ex, 285, ex.Message);
		}
	} // CreateCsr(string, string)

	//===========================================================================
	internal string SignCsr(byte[] b, int y)
	{
		string signed = "";
		// Signing uses the current certificate and its store; b is the request bytes, and y goes
		// to both signing calls.
		CertStore certStore = this.certificate.L();

		try
		{
			// The store's own signer is tried first and a non-empty result returns at once; an
			// empty result or an exception falls back to CertEncoder.E, and that exception is only
			// logged.
			signed = certStore.Kc(b, y, this.validityOffset, this.validityTime, signatureAlgorithm);

			if (!StringHelper.qE(signed)) return signed;
		}
		catch (Exception ex)
		{
			this.LogInfo("CSR signing via Windows API failed: " + As4Exception.t(ex));
		}

		try
		{
			signed = CertEncoder.E(b, y, this.validityOffset, this.validityTime, this.certificate, signatureAlgorithm);
		}
		catch(Exception ex)
		{
			// Only a failure of the fallback reaches the caller, as error 202.
			throw new As4Exception(202, "CSR signing failed: " + As4Exception.t(ex));
		}
		return signed;
	} // SignCsr(byte[], int)

	//===========================================================================
	internal string ParseCertificateSubject(string b)
	{
		// The one-element array lets CertEncoder.SD hand back the subject alongside the
		// certificate it returns into the field.
		string[] subjectHolder = new string[1];
		certificate = CertEncoder.SD(b, subjectHolder);
		string subject = subjectHolder[0];
		return subject;
	} // ParseCertificateSubject(string)

	//===========================================================================
	internal void ImportSignedCsr(byte[] b, string y)
	{
		if(!EmptyArrays.B())
		{
			throw new As4Exception(702, "Functionality not available on " + PlatformInfo.t() + ".");
		}

		// The store is opened from storeType and storeData before decoding and closed by VOO after
		// the import.
		CertStore certStore = this.OpenCertificateStore();
		// When BufferUtils.P matches the PKCS7 armour text, the data is unpacked through a
		// PkcsCertStore opened with type 12, and its N() bytes are imported instead.
		if(BufferUtils.P(b, StringHelper.qr("-----BEGIN PKCS7-----"))) 
		{
			this.LogInfo("Decoding signed CSR from PKCS#7 format.");
			PkcsCertStore pkcs7Store = new PkcsCertStore();
			pkcs7Store.pc(12,b,"");
			b = pkcs7Store.N();
		}
		try 
		{
			this.LogInfo("Importing signed CSR into current certificate store.");
			// cspName and keyType go to the store with the certificate bytes and y.
			certStore.Ob(b, y, cspName, keyType);
		}
		finally 
		{
			certStore.VOO();
		}
		this.LogInfo("Successfully imported signed CSR into current certificate store.");
	} // ImportSignedCsr(byte[], string)

	//===========================================================================
	internal string ListCryptoProviders()
	{
		if(IsTpmAvailable())
		{
			// Container enumeration asks for the first entry with flag 1 and later ones with 0;
			// the length is reset before each call because it is passed by reference and the call
			// may change it.
			uint contextFlags = 0xF0000000u;
			uint enumFlags = 1;
			byte[] nameBuffer = new byte[1000];
			int bufferLength = nameBuffer.Length - 1;

			this.output = new System.IO.StringWriter();
			KeyHandle providerHandle = new KeyHandle();
			providerHandle.M(cspName, null, contextFlags);
			string containerName = "";

			while(NativeMethods.htb.Invoke(providerHandle.h(), 2u, nameBuffer, ref bufferLength, enumFlags))
			{
				this.Y();
				enumFlags = 0;
				bufferLength = nameBuffer.Length - 1;
				// Each container name is read from the shared buffer before the next native call
				// overwrites it.
				containerName = ReadContainerName(nameBuffer);

				KeyHandle containerHandle = new KeyHandle();
				try
				{
					// Each container is opened by name and key specs 1 and 2 are listed; a
					// container that cannot be opened is still listed with zero values and empty
					// algorithm text.
					containerHandle.M(cspName, containerName, 0u);
					this.DumpKeyInfo(containerHandle,1,containerName);
					this.DumpKeyInfo(containerHandle,2,containerName);
				}
				catch
				{
					this.LogKeyEntry(containerName, 0, "", 0);
				}
			}

			// Keys of the configured KSP are appended after the CSP containers in the same output.
			this.EnumerateKeys(this.kspName);

			return(this.output.ToString());
		}
		else
		{
			throw new As4Exception(702, "Functionality not available on " + PlatformInfo.t() + ".");
		}
	} // ListCryptoProviders()

	//===========================================================================
	private string ReadContainerName(byte[] b)
	{
		byte[] q = b;
		// The length comes from BufferUtils.u with a one-byte array holding zero, and that many
		// leading bytes become the name.
		int length = BufferUtils.u(q, new byte[1]);
		string name = StringHelper.LL(b, 0, length);

		return name;
	} // ReadContainerName(byte[])

	//===========================================================================
	internal void EnumerateKeys(string b)
	{
		IntPtr providerHandle = IntPtr.Zero;
		IntPtr enumState = IntPtr.Zero;
		try
		{
			//-------------------------------------
			// Emumerate system certificates
			//-------------------------------------
			providerHandle = NativeMethods.k(b);
			string keyName = "", keyInfo = "";
			int keyValue = 0, keyFlags = 0;
			while(NativeMethods.E(providerHandle, ref enumState, 0u, ref keyName, ref keyInfo, ref keyValue, ref keyFlags))
			{
				this.LogKeyEntry(keyName, keyFlags, keyInfo, keyValue);
			}
		}
		finally 
		{
			if(providerHandle != IntPtr.Zero)
				NativeMethods.Y(providerHandle);
		}
	} // EnumerateKeys(string)

	//===========================================================================
	internal void DumpKeyInfo(KeyHandle b, int y, string z)
	{
		int keyFlags;
		byte[] buffer = new byte[1000];
		int bufferLength = buffer.Length;
		string algorithm = "";

		// Nothing is logged unless b.G(y) succeeds and b.B() yields a non-zero handle.
		if(b.G(y) && b.B() != IntPtr.Zero)
		{
			keyFlags = 0;

			// Query 7 fills the algorithm text through NativeMethods.q and M; query 9 gives the
			// flags from the buffer's first four bytes via BitConverter.ToInt32. A failed query
			// leaves empty text or 0.
			if(NativeMethods.hta(b.B(),7u,buffer,ref bufferLength, 0u))
			{
				algorithm = NativeMethods.M(NativeMethods.q(3u,buffer,0));
			}

			if(NativeMethods.hta(b.B(),9u, buffer, ref bufferLength, 0u))
			{
				keyFlags = BitConverter.ToInt32(buffer, 0);
			}

			this.LogKeyEntry(z, y, algorithm, keyFlags);
		}
	} // DumpKeyInfo(KeyHandle, int, string)

	//===========================================================================
	internal void ResetState()
	{
		// Restores only the fields InitializeDefaults touches; key length, formats, log level and
		// the other settings keep their values.
		this.InitializeDefaults();
	} // ResetState()

	//===========================================================================
	private void InitializeDefaults()
	{
		// 0x10001 is 65537.
		this.publicExponent = 0x10001;
		this.keyType = 1;
		// Clears the certificate, while the extension list keeps its last contents because
		// SetCertificate skips the refresh for null.
		this.SetCertificate(null);
		this.storeType = 0;
		this.storeData = StringHelper.qL("MY");
		this.storePassword = "";
		
		// When EmptyArrays.B() holds and EmptyArrays.t() does not, the PFX algorithms become
		// 1.2.840.113549.1.12.1.6, the OID ResolveEncryptionAlgorithm gives for PBES1-RC2-40-CBC;
		// otherwise the AES-256 default is set.
		var b = EmptyArrays.B() && !EmptyArrays.t();
		if (!b)
		{
			this.pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
			this.pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
		}
		else
		{
			this.pfxKeyEncryptionAlgorithm = "1.2.840.113549.1.12.1.6";
			this.pfxCertEncryptionAlgorithm = "1.2.840.113549.1.12.1.6";
		}
		this.auxiliaryText = "";
		// The encoded password is seeded from the current tick count, so separate resets give
		// different values.
		this.SetEncodedPassword("" + System.DateTime.Now.Ticks);
		if(this.pkcs11Helper != null)
		{
			// An existing PKCS#11 helper gets its o() call; the helper object itself is kept.
			this.pkcs11Helper.o();
		}
	} // InitializeDefaults()

	//===========================================================================
	internal string ListCurrentUserStores()
	{
		// Requires EmptyArrays.B(), else error 702. With IsTpmAvailable the native enumerator
		// calls storeEnumCallback per store; otherwise the registry subkeys of SystemCertificates
		// are listed.
		if(!EmptyArrays.B())
		{
			throw new As4Exception(702, "Functionality not available on " + PlatformInfo.t() + ".");
		}

		this.output = new System.IO.StringWriter();
		if(IsTpmAvailable())
		{
			// A false return from NativeMethods.P raises error 279 with the NativeMethods.u()
			// text, after this.Y() runs.
			if(!NativeMethods.P(65536, System.IntPtr.Zero, System.IntPtr.Zero, this.storeEnumCallback))
			{
				this.Y();
				string message = "Error enumerating certificate stores: " + NativeMethods.u();
				throw new As4Exception(279, message);
			}
		}
		else
		{
			ListRegistryStores(Microsoft.Win32.Registry.CurrentUser);
		}

		return(this.output.ToString());
	} // ListCurrentUserStores()

	//===========================================================================
	internal string ListLocalMachineStores()
	{
		// Same as ListCurrentUserStores but passes 131072 instead of 65536 and the LocalMachine
		// hive.
		if(!EmptyArrays.B())
		{
			throw new As4Exception(702, "Functionality not available on " + PlatformInfo.t() + ".");
		}

		this.output = new System.IO.StringWriter();
		if(IsTpmAvailable())
		{
			if(!NativeMethods.P(131072, System.IntPtr.Zero, System.IntPtr.Zero, this.storeEnumCallback))
			{
				this.Y();
				string message = "Error enumerating certificate stores: " + NativeMethods.u();
				throw new As4Exception(279, message);
			}
		}
		else
		{
			this.ListRegistryStores(Microsoft.Win32.Registry.LocalMachine);
		}

		return(this.output.ToString());
	} // ListLocalMachineStores()

	//===========================================================================
	private void ListRegistryStores(Microsoft.Win32.RegistryKey b)
	{
		// A missing SystemCertificates key lists nothing and leaves the output empty.
		Microsoft.Win32.RegistryKey storesKey = b.OpenSubKey("Software\\Microsoft\\SystemCertificates");
		if(storesKey == null)
			return;
		string[] s = storesKey.GetSubKeyNames();
		for(int i = 0; i < s.Length; i++) 
		{
			// Each subkey name goes through StringHelper.qX before it is written.
			string storeName = StringHelper.qX(s[i]);
			this.LogLine(storeName);
		}
	} // ListRegistryStores(RegistryKey)

	//===========================================================================
	internal string ListStoreCertificates()
	{
		this.output = new System.IO.StringWriter();
		// Types 20 and 23 list through a temporary Pkcs11Helper opened with the storeData text,
		// pkcs11SlotId and storePassword; each certificate found is written by LogCertificateFlag,
		// and o() closes the helper in finally.
		if(this.storeType == 20 || this.storeType == 23)
		{
			AssertionList certificates;
			ICertificateLogger listener = pkcs11ListMode == 1 ? this : null;
			Pkcs11Helper helper = new Pkcs11Helper(listener, new object());
			try
			{
				helper.VVU("ListMode=" + pkcs11ListMode);
				helper.N(StringHelper.qW(storeData), pkcs11SlotId, storePassword);
				certificates = helper.q();
				for(int i = 0; i<certificates.k(); i++)
				{
					CertificateFingerprint cert = (CertificateFingerprint)certificates.Y(i);
					LogCertificateFlag(cert.t(), cert.NI(), cert.NL(), cert.NX(), cert.Nt());
				}			
			}
			finally
			{
				helper.o();
			}
			return(this.output.ToString());
		}
		// Every other type goes through OpenCertificateStore, and Vpf(this) lets the store report
		// its certificates back into this instance; VOO closes it even on failure.
		CertStore certStore = this.OpenCertificateStore();
		try 
		{
			certStore.Vpf(this);
		}
		finally 
		{
			certStore.VOO();
		}
		return(this.output.ToString());
	} // ListStoreCertificates()

	//===========================================================================
	private CertStore OpenCertificateStore()
	{
		// The password is masked in this log unless MaskSensitiveData is false.
		this.LogInfo("Opening certificate store: \nStore Type: " + CertEncoder.SW(this.storeType) + "\nPassword: " + (this.GetMaskSensitiveData() ? "******" : this.storePassword));
		this.LogCertificateContent(storeData, "Store content");

		CertStore certStore = null;
		// Test order matters: 11 and 12 get a PkcsCertStore; any other type gets a
		// WindowsCertStore when IsTpmAvailable is true; otherwise 0 and 1 get ManagedCertStore, 6
		// and above PfxCertStore, 2 and 3 FileCertStore, and the rest error 271. Type 7, for
		// example, opens a WindowsCertStore, or a PfxCertStore without IsTpmAvailable.
		if(this.storeType == 11 || this.storeType == 12)
		{
			certStore = new PkcsCertStore();
		}
		else if(IsTpmAvailable())
		{
			certStore = new WindowsCertStore();
		}
		else if(this.storeType == 0 || this.storeType == 1)
		{
			certStore = new ManagedCertStore();
		}
		else if(this.storeType >= 6)
		{
			certStore = new PfxCertStore();
		}
		else if(this.storeType == 3 || this.storeType == 2)
		{
			certStore = new FileCertStore();
		}
		else
		{
			throw new As4Exception(271, "Store type not supported.");
		}

		// Every store is initialised the same way from storeType, storeData and storePassword; the
		// caller closes it with VOO.
		certStore.pc(this.storeType,storeData,this.storePassword);

		this.LogInfo("Successfully opened certificate store.");
		return(certStore);
	} // OpenCertificateStore()

	//===========================================================================
	internal string ListCertificateDetails()
	{
		// Error 272 when no certificate is set or when its chain from B() is empty.
		if(this.certificate == null)
		{
			string message = "A certificate must be specified prior to this operation.";
			throw new As4Exception(272, message);
		}

		this.output = new System.IO.StringWriter();
		// y and z are one-element result holders for CertEncoder.r; y[0] may already carry bit 1
		// from the time check when it is passed in.
		int[] y = new int[1];
		int[] z = new int[1];

		CertificateFingerprint[] chain = certificate.B();
		if(chain == null || chain.Length == 0)
		{
			string message = "A certificate must be specified prior to this operation.";
			throw new As4Exception(272, message);
		}
		// On EmptyArrays.B() without IsTpmAvailable, each chain certificate is checked against
		// validateTimePoint and any non-zero result sets bit 1 of y[0].
		if(EmptyArrays.B() && !IsTpmAvailable())
		{
			for(int i = 0; i < chain.Length; i++)
			{
				if(chain[i].M(validateTimePoint) != 0)
				{
					y[0] |= 1;
				}
			}
		}
		// Chain building receives EmptyArrays.X combined with the internal API flag, the machine
		// store option and the CA bundle paths.
		CertEncoder.r(chain, EmptyArrays.X && !this.useInternalSecurityApi, this.searchMachineStore, this.caCertFilePaths, y, z);

		foreach(CertificateFingerprint b in chain)
		{
			// Each chain entry is logged with the same chain-wide y[0] and z[0].
			LogCertificateEntry(b.fr(), b.NI(), b.NL(), b.NX(), y[0], z[0]);
		}
		return(this.output.ToString());
	} // ListCertificateDetails()

	//===========================================================================
	internal void CheckCrl()
	{
		// CRL and OCSP checks share this setup, the CA bundle paths and then the chain from
		// checker.D(certificate); they differ only in calling j or s, each with true and
		// validateTimePoint.
		CrlChecker checker = new CrlChecker();
		checker.A(this.caCertFilePaths);
		List<CertificateFingerprint> b = checker.D(this.certificate);
		checker.j(b, true, this.validateTimePoint);
	} // CheckCrl()

	//===========================================================================
	internal void CheckOcsp()
	{
		CrlChecker checker = new CrlChecker();
		checker.A(this.caCertFilePaths);
		List<CertificateFingerprint> b = checker.D(this.certificate);
		checker.s(b, true, this.validateTimePoint);
	} // CheckOcsp()

	//===========================================================================
	private byte[] ExportPfxFromStore(string b)
	{
		byte[] exported;
		// Chooses the exporter by the class of the current certificate's store: WindowsCertStore
		// exports with exportCertChain, ManagedCertStore uses its Vpa, FileCertStore re-encodes
		// with exportFormat and exportPrivateKey, and any other store raises error 288.
		CertStore certStore = this.certificate.L();
		if(certStore is WindowsCertStore)
		{
			exported = ((WindowsCertStore)certStore).C(b, this.exportCertChain);
		}
		else if(certStore is ManagedCertStore)
		{
			exported = certStore.Vpa(b);
		}
		else if(certStore is FileCertStore)
		{
			exported = CertEncoder.M(this.certificate.h(), this.exportFormat, this.exportPrivateKey, b, new System.Collections.Hashtable(), this.ResolveEncryptionAlgorithm(pfxKeyEncryptionAlgorithm), this.ResolveEncryptionAlgorithm(pfxCertEncryptionAlgorithm));
		}
		else
		{
			throw new As4Exception(288, "Cannot export certificate to PFX.");
		}

		return exported;
	} // ExportPfxFromStore(string)

	//===========================================================================
	private bool OnSystemStoreEnumerated(IntPtr b, uint y, IntPtr z, IntPtr ab, IntPtr ad)
	{
		string storeName = System.Runtime.InteropServices.Marshal.PtrToStringUni(b);
		this.LogLine(storeName);
		// Each store name is read as a UTF-16 string and written as a line; the return value, true
		// while this.n is null, goes back to the native enumerator.
		return this.n == null;
	} // OnSystemStoreEnumerated(IntPtr, uint, IntPtr, IntPtr, IntPtr)

	//===========================================================================
	internal void LogCertificateEntry(byte[] b, string y, string z, string ab, int ad, int ah)
	{
		// The raw bytes in b go only to the sink; the output line holds the three text fields and
		// then ad and ah in hex, so ad 10 and ah 255 print as a and ff.
		if (this.logSink != null)
			this.logSink.f(b, y, z, ab, ad, ah);
		this.output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", y, z, ab, ad, ah);
	} // LogCertificateEntry(byte[], string, string, string, int, int)

	//===========================================================================
	internal void LogCertificateFlag(byte[] b, string y, string z, string ab, bool ad)
	{
		// Like LogCertificateEntry, but the last field is a bool printed as True or False.
		if (this.logSink != null)
			this.logSink.KH(b, y, z, ab, ad);
		this.output.WriteLine("{0}\t{1}\t{2}\t{3}", y, z, ab, ad);
	} // LogCertificateFlag(byte[], string, string, string, bool)

	//===========================================================================
	internal void LogKeyEntry(string b, int y, string z, int ab)
	{
		// Key listings write the spec and flags in decimal.
		if (this.logSink != null)
			this.logSink.Oa(b, y, z, ab);
		this.output.WriteLine("{0}\t{1}\t{2}\t{3}", b, y, z, ab);
	} // LogKeyEntry(string, int, string, int)

	//===========================================================================
	public override void LogEvent(int b, string y)
	{
		// Events reach only the sink, never the output writer.
		if (this.logSink != null)
			this.logSink.RS(b,y);
	} // LogEvent(int, string)

	//===========================================================================
	internal void LogLine(string b)
	{
		// The output writer must already exist, which each listing method ensures by creating it
		// first.
		if (this.logSink != null)
			this.logSink.Vne(b);
		this.output.WriteLine(b);
	} // LogLine(string)

	//===========================================================================
	internal void LogWithLevel(int b, string y, string z)
	{
		// Level and category go only to the sink.
		if (this.logSink != null)
			this.logSink.nT(b,y,z);
	} // LogWithLevel(int, string, string)

	//===========================================================================
	public void LogCertificateContent(byte[] b, string y)
	{
		// Dropped below level 3. When the text of b names an existing file, that file's content
		// from CertEncoder.XM is logged instead, and bytes accepted by StringHelper.qt pass
		// through StringHelper.W(1, …) first.
		if(this.logLevel < 3)
			return;
		if (System.IO.File.Exists(StringHelper.qW(b)))
			b = CertEncoder.XM(StringHelper.qW(b));
		if (StringHelper.qt(b))
			b = StringHelper.W(1, b);
		this.LogAtLevel(3, y + ": \n" + StringHelper.qp(b), "Certificate Store");
	} // LogCertificateContent(byte[], string)

	public void LogInfo(string b)
	{
		// Level 1 under category "Info", so the default logLevel of 1 lets these through.
		this.LogAtLevel(1, b, "Info");
	} // LogInfo(string)

	//===========================================================================
	public void LogAtLevel(int b, string y, string z)
	{
		// Drops a message whose level exceeds logLevel; with logLevel 2, levels 1 and 2 pass and 3
		// is dropped. One trailing "\r\n" is trimmed, so "done\r\n\r\n" becomes "done\r\n".
		if(b > this.logLevel)
			return;
		if (y.EndsWith("\r\n", System.StringComparison.Ordinal))
			y = y.Substring(0, y.Length-2);
		this.LogWithLevel(b, y, z);
	} // LogAtLevel(int, string, string)

	//===========================================================================
	private string GetImportActionName(int b)
	{
		// Used only for logging; values 1 to 7 map to names and anything else gets a fixed text.
		switch (b) 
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
		}
		return "Unknown import certificate action value.";
	} // GetImportActionName(int)

	//===========================================================================
	void ICertificateLogger.e(byte[] b, string y, byte[] z, string aa, int ab, int ad)
	{
		// Each explicit ICertificateLogger member forwards to certificateListener with the same
		// arguments and does nothing while it is null.
		if (this.certificateListener != null)
			this.certificateListener.e(b, y, z, aa, ab, ad);
	} // ICertificateLogger.e(byte[], string, byte[], string, int, int)

	//===========================================================================
	void ICertificateLogger.i(byte[] b, string y, byte[] z, int aa, System.Collections.Hashtable ab, ref byte[] ad)
	{
		// The ref argument lets the listener replace the caller's buffer.
		if (this.certificateListener != null)
			this.certificateListener.i(b, y, z, aa, ab, ref ad);
	} // ICertificateLogger.i(byte[], string, byte[], int, System.Collections.Hashtable, ref byte[])

	//===========================================================================
	void ICertificateLogger.l(int b, string y)
	{
		if (this.certificateListener != null)
			this.certificateListener.l(b,y);
	} // ICertificateLogger.l(int, string)

	//===========================================================================				
	void ICertificateLogger.n(int b, int y)
	{
		if (this.certificateListener != null)
			this.certificateListener.n(b, y);
	} // ICertificateLogger.n(int, int)

	//===========================================================================
	void ICertificateLogger.e(int b, string y, string z, bool aa, string ab, string ad, string ah)
	{
		if (this.certificateListener != null)
			this.certificateListener.e(b, y, z, aa, ab, ad, ah);
	} // ICertificateLogger.e(int, string, string, bool, string, string, string)

	//===========================================================================
	private string ResolveEncryptionAlgorithm(string b)
	{
		// Friendly PBES names map to OIDs by exact, case-sensitive match; anything else, an OID
		// included, is returned unchanged, so "pbes2-aes-256-cbc" passes through as typed.
		switch(b) 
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
			return b;
		}
	} // ResolveEncryptionAlgorithm(string)

	//===========================================================================
	private bool IsPbes1Algorithm(string b)
	{
		// Resolving first lets names and OIDs both be tested; the six OIDs are the PBES1 entries
		// of the table above.
		string oid = this.ResolveEncryptionAlgorithm(b);
		if(oid.Equals("1.2.840.113549.1.12.1.1") || oid.Equals("1.2.840.113549.1.12.1.2") || oid.Equals("1.2.840.113549.1.12.1.3") || oid.Equals("1.2.840.113549.1.12.1.4") || oid.Equals("1.2.840.113549.1.12.1.5") || oid.Equals("1.2.840.113549.1.12.1.6"))
			return true;
		return false;
	} // IsPbes1Algorithm(string)

	//===========================================================================
	private void SetCustomExtension(string b, byte[] y)
	{
		// Acts on the first entry whose OID matches b: null or empty data removes it, other data
		// replaces its value. Without a match, non-empty data is appended as a new CertExtension
		// with false as its third argument, and empty data does nothing.
		for (int i = 0; i < customExtensions.k(); i++)
		{
			CertExtension extension = (CertExtension)customExtensions.D(i);
			if(b.Equals(extension.j()))
			{
				// When the OID is not yet in the list, null or empty data adds nothing below.
				if(y == null || y.Length == 0)
				{
					customExtensions.VOQ(i);
				}
				else
				{
					((CertExtension)customExtensions.Y(i)).v(y);
				}
				return;
			}
		}

		if(y == null || y.Length == 0)
			return;
		customExtensions.Add(new CertExtension(b, y, false));
	} // SetCustomExtension(string, byte[])

	//===========================================================================
	private byte[] FindCustomExtensionValue(string b)
	{
		// Returns the value of the first entry whose OID matches b, or null when none does.
		for (int i = 0; i < customExtensions.k(); i++)
		{
			CertExtension extension = (CertExtension)customExtensions.Y(i);
			if(b.Equals(extension.j()))
			{
				return extension.N();
			}
		}

		return null;
	} // FindCustomExtensionValue(string)

} // CertificateManager
//===========================================================================
} // namespace
