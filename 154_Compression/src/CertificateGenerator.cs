/*
 * Keeps the settings used to create certificates and signing requests, lists certificate stores
 * and checks whether the current certificate's chain is trusted. GetConfigurationSetting is the
 * single entry for most named settings: it matches a name, then either returns the current value
 * as text or stores a new one, and hands unknown names to the base class. The listing, export and
 * validation methods each start a fresh StringWriter in output and return its text. LogLine,
 * LogCertificateRecord and LogCertificateInfo append to that writer and pass each entry to the
 * optional event sink. Parsed CA bundle files are shared across all instances through a static
 * cache.
 */
using System;
using System.Collections;

namespace Compression {

    /// <summary>
    /// Holds certificate creation settings, enumerates certificate stores and validates certificate chains.
    /// </summary>
    internal sealed class CertificateGenerator : ByteDefaults
    {
        /// <summary>
        /// Created by InitStoreCallback and passed to DomainLocator.G by both store-listing
        /// methods. It is kept in a field so the delegate object stays referenced while native
        /// enumeration calls back into OnStoreEnumerated.
        /// </summary>
        private DomainLocator.EnumStoresCallback storeEnumCallback;

        /// <summary>
        /// All three conditions must hold for the native paths to be taken in the listing methods,
        /// OpenStore and ValidateCertificate. For example, with SkipNativeStore set to true the
        /// result is false, so store listing reads the registry and OpenStore chooses a store class
        /// by storeType instead.
        /// </summary>
        internal bool CanUseNativeCrypto()
        {
            bool result = ByteDefaults.a() && ByteDefaults.ekl && !SkipNativeStore;
            return result;
        }

        /// <summary>
        /// The constructor calls this only when skipNativeStore is false and ByteDefaults.a() is
        /// true. In every other case the callback field stays null.
        /// </summary>
        private void InitStoreCallback()
        {
            storeEnumCallback = new DomainLocator.EnumStoresCallback(OnStoreEnumerated);
        }

        // properties
        private Certificate certificate = new Certificate();

        /// <summary>
        /// Replaced by SetCertificate with the list returned by the new certificate's wv(). Setting
        /// a null certificate leaves the previous list in place.
        /// </summary>
        private HeaderCollection caCertificates = new HeaderCollection();

        /// <summary>
        /// Ordered list of CustomExtension entries. The indexed CertCustomExtension* settings
        /// address entries by position. When no certificate is set, the usage, alternative-name,
        /// extended-usage and basic-constraints settings also store their encoded values here,
        /// keyed by OID through SetExtension and GetExtension.
        /// </summary>
        private HeaderCollection extensions = new HeaderCollection();

        /// <summary>
        /// Default length for generated keys. SetKeyLength and the CertKeyLength setting store any
        /// integer without checking it, and Initialize does not reset it.
        /// </summary>
        private int keyLength = 2048;

        private int importCertAction = 3;

        private int importCertStoreType = 99;

        private int keyType = 0;

        /// <summary>
        /// This field starts at 0, but Initialize sets it to 65537, and Initialize runs at the end
        /// of every constructor.
        /// </summary>
        private int keyExponent = 0;

        private int storeType = 0;

        /// <summary>
        /// Read and written through CertValidityTime. Like validityOffset below, it is not reset by
        /// Reset.
        /// </summary>
        private int validityDays = 365;

        private int validityOffset = 0;

        private string comment = "";
        private string subjectName = "";
        private string serialNumber = "";
        /// <summary>
        /// Defaults to "SHA256". SetSignatureAlgorithm turns null into an empty string, so this
        /// field is never null after a set.
        /// </summary>
        private string signatureAlgorithm = "SHA256";
        private string publicKeyAlgorithm = "";
        private string storePassword = "";

        /// <summary>
        /// Returned and replaced through the CSP setting. Reset does not restore it.
        /// </summary>
        private string csp = "Microsoft Base Cryptographic Provider v1.0";

        private bool replaceKey = false;
        /// <summary>
        /// Store name kept as bytes. OpenStore passes it to the chosen store, and
        /// ExportStoreContents converts it with iH for PKCS#11 stores. Initialize sets it back to
        /// the "MY" value.
        /// </summary>
        private byte[] storeName = ArrayUtilities.iX("MY");

        /// <summary>
        /// Returned by the ExportedCert and SavedCert settings after the iL test and optional
        /// conversion with f(8, …).
        /// </summary>
        private byte[] exportedCert = ByteDefaults.ekh;

        private bool encodeExportedCert = false;

        /// <summary>
        /// Semicolon-separated list of bundle files. ValidateCertificate tries them in order on
        /// Unix, and only when no native or system trust call is used. A null value skips the
        /// bundle check entirely, which leaves the status at 32.
        /// </summary>
        private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

        /// <summary>
        /// Replaced by each listing, export and validation method before it writes, so results
        /// never accumulate across calls. The Log* writers require that one of those methods has
        /// created it first.
        /// </summary>
        private System.IO.StringWriter output = null;
        /// <summary>
        /// Set only when the constructor's sink implements ICertificateEventSink. While it is null,
        /// the log methods write just to output, or do nothing at all for the message-only ones.
        /// </summary>
        private ICertificateEventSink eventSink = null;
        private string requestSubjectAltNames = "";
        private int requestUsageFlags = 0;

        private string requestExtendedKeyUsage = "";

        /// <summary>
        /// Copied from the constructor argument and checked by CanUseNativeCrypto on every call.
        /// </summary>
        public bool SkipNativeStore = false;
        private string exportFormat = "PFX";
        private string certificateOutputFormat = "PEM";
        private bool useExportFormat = true;

        private bool jwkExportX5C = false;

        private KeyContainer keys = new KeyContainer();
        /// <summary>
        /// Threshold used by LogMessage: messages whose level is above this value are dropped. The
        /// default of 1 lets LogInfo messages through and blocks LogStoreData, which needs 3.
        /// </summary>
        private int logLevel = 1;

        /// <summary>
        /// When false, ValidateCertificate searches system stores of type 0 only, instead of types
        /// 0 and 1.
        /// </summary>
        private bool searchMachineStore = true;

        /// <summary>
        /// Passed to each chain certificate's k() check in ValidateCertificate and to the OCSP and
        /// CRL checks. The empty default is passed through unchanged.
        /// </summary>
        private string validateTimePoint = "";

        // END OF PROPERTIES

        private Pkcs11Manager pkcs11Manager = null;
        /// <summary>
        /// Slot text set through PKCS11SlotId and used when ExportStoreContents opens a PKCS#11
        /// store.
        /// </summary>
        private string pkcs11SlotId = "";

        // static members
        private static System.Collections.Hashtable providerCache = new System.Collections.Hashtable();

        /// <summary>
        /// Shorthand for the main constructor with native store use allowed.
        /// </summary>
        internal CertificateGenerator(object sink, object owner) : this(sink, owner, false) {}
        internal CertificateGenerator(object sink, object owner, bool skipNativeStore) : base(owner)
        {

            // Any other sink type is ignored, so eventSink stays null and all logging goes only to
            // output.
            if (sink is ICertificateEventSink)
            {
                eventSink = (ICertificateEventSink)sink;
            }

            SkipNativeStore = skipNativeStore;

            // The condition reduces to "skipNativeStore is false and ByteDefaults.a() is true".
            // For example, skipNativeStore = true leaves storeEnumCallback null.
            if (!(skipNativeStore || !ByteDefaults.a()))
            {
                InitStoreCallback();
            }

            // Runs last, so the defaults set by Initialize override the field initializers above,
            // such as keyType 0 becoming 1.
            Initialize();
        }

        // BEGIN PROPERTIES

        /// <summary>
        /// The current certificate.
        /// </summary>
        internal Certificate GetCertificate()
        {
            Certificate result = certificate;
            return (result);
        }
        /// <summary>
        /// Besides storing the certificate, a non-null value replaces caCertificates with the
        /// certificate's own wv() list.
        /// </summary>
        internal void SetCertificate(Certificate value)
        {
            certificate = value;
            // Passing null clears the certificate but keeps whatever CA list was loaded before.
            if (value != null)
            {
                caCertificates = value.wv();
            }
        }

        /// <summary>
        /// Certificate Store type.
        /// </summary>
        internal void SetStoreType(int value)
        {
            storeType = value;
        }

        /// <summary>
        /// Certificate store name.
        /// </summary>
        internal void SetStoreName(byte[] value)
        {
            // The value must not be null, because its Length is read before SetStoreBytes is
            // called.
            SetStoreBytes(value, 0, value.Length);
        }

        /// <summary>
        /// Set the certificate store name with part of an array of bytes.
        /// </summary>
        /// <remarks>
        /// <p>The length represents the number of bytes to retrieve starting with the one at index.</p>
        /// </remarks>
        internal void SetStoreBytes(byte[] value, int offset, int length)
        {
            storeName = ArrayUtilities.Q(value, offset, length);
        }

        /// <summary>
        /// Certificate store password.
        /// </summary>
        internal void SetStorePassword(string value)
        {
            storePassword = value;
        }

        /// <summary>
        /// The number of days the certificate being created will be valid.
        /// </summary>
        internal int GetValidityDays()
        {
            int result = validityDays;
            return (result);
        }
        internal void SetValidityDays(int value)
        {
            validityDays = value;
        }

        /// <summary>
        /// The length of the key to be generated in the CSR or self-signed certificate.
        /// </summary>
        internal int GetKeyLength()
        {
            int result = keyLength;
            return (result);
        }
        internal void SetKeyLength(int value)
        {
            keyLength = value;
        }

        /// <summary>
        /// Encryption algorithm of the key associated with the generated CSR or self-signed certificate.
        /// </summary>
        internal int GetKeyType()
        {
            int result = keyType;
            return (result);
        }
        /// <summary>
        /// Encryption algorithm of the key associated with the generated CSR or self-signed certificate.
        /// </summary>
        internal void SetKeyType(int value)
        {
            // Only 1 and 2 are accepted. For example, a value of 3 throws PgpException 202 and
            // leaves keyType unchanged.
            if (value != 2 && value != 1)
            {
                throw new PgpException(202, "KeyType must be either 1 or 2.");
            }
            keyType = value;
        }

        /// <summary>
        /// Cryptographic service provider used to generate the CSR.
        /// </summary>
        internal string GetCsp()
        {
            string result = csp;
            return (result);
        }
        internal void SetCsp(string value)
        {
            csp = value;
        }

        /// <summary>
        /// Initialize calls this with the current tick count, so each construction or Reset derives
        /// a new serialNumber through ArrayUtilities.o(8, seed). A null seed is treated as an empty
        /// string.
        /// </summary>
        internal void SetSerialSeed(string seed)
        {
            if (seed == null)
                seed = "";
            serialNumber = ArrayUtilities.o(8, seed);
        }

        /// <summary>
        /// The Signature Algorithm that will be used within the certificate.
        /// </summary>
        /// <remarks>
        /// <p>The default is SHA256.</p>
        /// </remarks>
        internal void SetSignatureAlgorithm(string value)
        {
            // A null value is stored as "". GetSignatureAlgorithm and the CertSignatureAlgorithm
            // setting therefore return an empty string rather than null.
            signatureAlgorithm = (value == null) ? "" : value;
        }
        internal string GetSignatureAlgorithm()
        {
            string result = signatureAlgorithm;
            return (result);
        }
        internal void SetPublicKeyAlgorithm(string value)
        {
            publicKeyAlgorithm = (value == null) ? "" : value;
        }
        internal string GetPublicKeyAlgorithm()
        {
            string result = publicKeyAlgorithm;
            return (result);
        }
        /// <summary>
        /// CA certificates file paths.
        /// </summary>
        /// <remarks>
        /// Separate all file paths with semicolon (;).
        /// </remarks>
        internal void SetCaCertFilePaths(string value)
        {
            // No splitting or checking happens here; ValidateCertificate splits the string on ';'
            // when it needs the paths.
            caCertFilePaths = value;
        }

        internal void SetExportFormat(string value)
        {
            exportFormat = value;
        }

        internal void SetUseExportFormat(bool value)
        {
            useExportFormat = value;
        }

        /// <summary>
        /// Each branch matches the setting name with setting.a. When setting.X() is true, the
        /// branch returns the current value as text; otherwise it stores a value read from the
        /// setting through e(), m(), o() or a(). Branches that only store fall through to the final
        /// return of "". Names that match no branch go to the base class. A few branches also
        /// require X() in their condition, so a store attempt for those names keeps moving down the
        /// chain and ends in the base class.
        /// </summary>
        protected internal override string GetConfigurationSetting(ConfigReader setting)
        {

            // Numbers are returned by concatenating with an empty string. For example, a validity
            // of 365 days comes back as "365".
            if (setting.a("CertValidityTime"))
            {
                if (setting.X())
                    return "" + GetValidityDays();
                // No range check is made, so zero or negative day counts are stored as given.
                SetValidityDays(setting.e());
            }
            else if (setting.a("CertValidityOffset"))
            {
                if (setting.X())
                    return "" + validityOffset;
                validityOffset = setting.e();
            }
            else if (setting.a("CertKeyLength"))
            {
                if (setting.X())
                    return "" + GetKeyLength();
                SetKeyLength(setting.e());
            }
            else if (setting.a("CSP"))
            {
                if (setting.X())
                    return GetCsp();
                SetCsp(setting.m());
            }
            else if (setting.a("CertKeyType"))
            {
                if (setting.X())
                    return "" + GetKeyType();
                // Goes through SetKeyType, so a value other than 1 or 2 throws PgpException 202
                // from inside this method.
                SetKeyType(setting.e());
            }
            else if (setting.a("CertFriendlyName"))
            {
                // Only the read side is implemented. Setting CertFriendlyName stores nothing and
                // returns "". Reading it with no certificate also returns "".
                if (setting.X() && certificate != null)
                    return certificate.wP();
            }
            else if (setting.a("CertificateOutputFormat"))
            {
                if (setting.X())
                    return certificateOutputFormat;
                certificateOutputFormat = setting.o();
            }
            else if (setting.a("ExportFormat"))
            {
                if (setting.X())
                    return exportFormat;
                exportFormat = setting.o();
                // Setting ExportFormat also turns useExportFormat back on, even if
                // SetUseExportFormat(false) was called earlier.
                useExportFormat = true;
            }
            else if (setting.a("CertComment"))
            {
                if (setting.X())
                    return comment;
                comment = setting.m();
            }
            else if (setting.a("ImportCertAction"))
            {
                if (setting.X())
                    return "" + importCertAction;
                importCertAction = setting.e();
            }
            else if (setting.a("CertSignatureAlgorithm"))
            {
                if (setting.X())
                    return GetSignatureAlgorithm();
                SetSignatureAlgorithm(setting.m());
            }
            else if (setting.a("CertPublicKeyAlgorithm"))
            {
                if (setting.X())
                    return GetPublicKeyAlgorithm();
                SetPublicKeyAlgorithm(setting.m());
            }
            else if (setting.a("ReplaceKey"))
            {
                if (setting.X())
                    return "" + replaceKey;
                replaceKey = setting.a();
            }
            else if (setting.a("KeyFormat"))
            {
                // The KeyFormat value lives in a static field of CertificateChainValidator.
                // Changing it here therefore affects every instance, not just this one.
                if (setting.X())
                    return "" + CertificateChainValidator.fwe;
                CertificateChainValidator.fwe = setting.e();
            }
            else if (setting.a("RequestSubjectAltNames"))
            {
                if (setting.X())
                    return requestSubjectAltNames;
                requestSubjectAltNames = setting.o();
            }
            else if (setting.a("RequestUsageFlags"))
            {
                if (setting.X())
                    return "" + requestUsageFlags;
                requestUsageFlags = setting.e();
            }
            else if (setting.a("RequestExtendedKeyUsage"))
            {
                if (setting.X())
                    return requestExtendedKeyUsage;
                requestExtendedKeyUsage = setting.o();
            }
            else if (setting.a("CertUsageFlags"))
            {
                if (setting.X())
                {
                    byte[] extension;
                    extension = certificate != null ? certificate.o("2.5.29.15") : GetExtension("2.5.29.15");
                    return "" + CertificateChainValidator.mO(extension);
                }
                else
                {
                    if (certificate != null)
                    {
                        // The certificate's h() state is saved and then forced on with e(true)
                        // while the new value is applied. The finally block restores it, so an
                        // exception from r() does not leave the flag changed.
                        bool previousState;
                        previousState = certificate.h();
                        try
                        {
                            certificate.e(true);
                            certificate.r(setting.e());
                        }
                        finally
                        {
                            certificate.e(previousState);
                        }
                    }
                    else
                    {
                        // Without a certificate, a value of 0 leaves encoded null. SetExtension
                        // then removes any stored key-usage entry instead of writing an empty one.
                        byte[] encoded;
                        encoded = null;
                        if (setting.e() != 0)
                        {
                            KeyUsageEncoder encoder;
                            encoder = new KeyUsageEncoder();
                            // The encoder's d field receives ArrayUtilities.k(value, 2), and c()
                            // produces the bytes stored under the key-usage OID. setting.e() is
                            // read again here rather than reused from the check above.
                            encoder.d = ArrayUtilities.k(setting.e(), 2);
                            encoded = encoder.c();
                        }
                        SetExtension("2.5.29.15", encoded);
                    }
                }
            }
            else if (setting.a("CertUsage"))
            {
                if (setting.X())
                {
                    byte[] extension;
                    extension = certificate != null ? certificate.o("2.5.29.15") : GetExtension("2.5.29.15");
                    // Uses the same extension lookup as CertUsageFlags, but passes mO's result
                    // through ml so the value is returned as text instead of a number.
                    return CertificateChainValidator.ml(CertificateChainValidator.mO(extension));
                }
                else
                {
                    if (certificate != null)
                    {
                        // Same save, force on and restore pattern as in CertUsageFlags, with the
                        // text value applied through T().
                        bool previousState;
                        previousState = certificate.h();
                        try
                        {
                            certificate.e(true);
                            certificate.T(setting.m());
                        }
                        finally
                        {
                            certificate.e(previousState);
                        }
                    }
                    else
                    {
                        byte[] encoded;
                        encoded = null;
                        // The value is read as text, like the branch with a certificate, and
                        // encoded through a temporary certificate.
                        if (!ArrayUtilities.iV(setting.m()))
                        {
                            Certificate usageCertificate;
                            usageCertificate = new Certificate();
                            usageCertificate.e(true);
                            usageCertificate.T(setting.m());
                            encoded = usageCertificate.o("2.5.29.15");
                        }
                        SetExtension("2.5.29.15", encoded);
                    }
                }
            }
            else if (setting.a("SubjectAltNames") || setting.a("CertSubjectAltNames"))
            {
                if (setting.X())
                {
                    byte[] extension;
                    extension = certificate != null ? certificate.o("2.5.29.17") : GetExtension("2.5.29.17");
                    // When no extension is found, the result is an empty string rather than mm's
                    // handling of null.
                    return extension == null ? "" : CertificateChainValidator.mm(extension);
                }
                else
                {
                    if (certificate != null)
                    {
                        bool previousState;
                        previousState = certificate.h();
                        try
                        {
                            certificate.e(true);
                            certificate.B(setting.m());
                        }
                        finally
                        {
                            certificate.e(previousState);
                        }
                    }
                    else
                    {
                        byte[] encoded;
                        // Empty text stores null, which makes SetExtension remove the entry. Other
                        // text is built with mt and encoded with c().
                        encoded = ArrayUtilities.iV(setting.m()) ? null : CertificateChainValidator.mt(setting.m()).c();
                        SetExtension("2.5.29.17", encoded);
                    }
                }
            }
            else if (setting.a("CertExtendedKeyUsage"))
            {
                if (setting.X())
                {
                    byte[] extension;
                    extension = certificate != null ? certificate.o("2.5.29.37") : GetExtension("2.5.29.37");
                    return CertificateChainValidator.mU(extension);
                }
                else
                {
                    if (certificate != null)
                    {
                        bool previousState;
                        previousState = certificate.h();
                        try
                        {
                            certificate.e(true);
                            certificate.i(setting.m());
                        }
                        finally
                        {
                            certificate.e(previousState);
                        }
                    }
                    else
                    {
                        byte[] encoded;
                        // Empty text removes the stored extended-usage entry. Any other text is
                        // encoded by md.
                        encoded = ArrayUtilities.iV(setting.m()) ? null : CertificateChainValidator.md(setting.m());
                        SetExtension("2.5.29.37", encoded);
                    }
                }
            }
            else if (setting.a("BasicConstraints"))
            {
                if (setting.X())
                {
                    byte[] extension;
                    extension = certificate != null ? certificate.o("2.5.29.19") : GetExtension("2.5.29.19");
                    return extension == null ? "" : ("" + ArrayUtilities.ib(extension));
                }
                else
                {
                    if (certificate != null)
                    {
                        bool previousState;
                        previousState = certificate.h();
                        try
                        {
                            certificate.e(true);
                            // The setting text is passed through iC before it is written to the
                            // certificate. The no-certificate branch below applies the same
                            // conversion before storing.
                            certificate.G("2.5.29.19", ArrayUtilities.iC(setting.o()));
                        }
                        finally
                        {
                            certificate.e(previousState);
                        }
                    }
                    else
                    {
                        byte[] encoded;
                        encoded = ArrayUtilities.iC(setting.o());
                        SetExtension("2.5.29.19", encoded);
                    }
                }
            }
            else if (setting.a("CertIsGenerated") && setting.X())
            {
                // Returns "True" only when a certificate is set and its Dh() is true. Bool values
                // concatenated with a string come out as "True" or "False".
                return "" + (certificate != null && certificate.Dh());
            }
            else if (setting.a("ExportedCert"))
            {
                // This branch does not test X(), so a store attempt also just returns the current
                // value, and the supplied value is ignored.
                return "" + ArrayUtilities.ip(ArrayUtilities.iL(exportedCert) ? ArrayUtilities.f(8, exportedCert) : exportedCert);
            }
            else if (setting.a("SavedCert") && setting.X())
            {
                return "" + ArrayUtilities.ip(ArrayUtilities.iL(exportedCert) ? ArrayUtilities.f(8, exportedCert) : exportedCert);
            }
            else if (setting.a("JWKAlgorithm"))
            {
                if (setting.X())
                {
                    // Each JWK value is kept in the certificate's v() table under a fixed key,
                    // here "JWK_2_alg". The cast requires that whatever is stored under that key
                    // is a string.
                    return certificate == null ? "" : (string)EdiHashLookup.a(certificate.v(), "JWK_2_alg");
                }
                else
                {
                    // Writing any JWK value needs a certificate, because the value is stored on
                    // the certificate. Without one, PgpException 202 is thrown before anything
                    // changes.
                    if (certificate == null)
                        throw new PgpException(202, "Cert must be set before attempting to set this configuration setting.");
                    EdiHashLookup.P(certificate.v(), "JWK_2_alg", setting.o());
                }
            }
            else if (setting.a("JWKKeyId"))
            {
                if (setting.X())
                {
                    return certificate == null ? "" : (string)EdiHashLookup.a(certificate.v(), "JWK_2_kid");
                }
                else
                {
                    if (certificate == null)
                        throw new PgpException(202, "Cert must be set before attempting to set this configuration setting.");
                    EdiHashLookup.P(certificate.v(), "JWK_2_kid", setting.o());
                }
            }
            else if (setting.a("JWKKeyOps"))
            {
                if (setting.X())
                {
                    return certificate == null ? "" : (string)EdiHashLookup.a(certificate.v(), "JWK_1_key_ops");
                }
                else
                {
                    if (certificate == null)
                        throw new PgpException(202, "Cert must be set before attempting to set this configuration setting.");
                    EdiHashLookup.P(certificate.v(), "JWK_1_key_ops", setting.o());
                }
            }
            else if (setting.a("JWKUse"))
            {
                if (setting.X())
                {
                    return certificate == null ? "" : (string)EdiHashLookup.a(certificate.v(), "JWK_2_use");
                }
                else
                {
                    if (certificate == null)
                        throw new PgpException(202, "Cert must be set before attempting to set this configuration setting.");
                    EdiHashLookup.P(certificate.v(), "JWK_2_use", setting.o());
                }
            }
            else if (setting.a("JWKExportX5C"))
            {
                if (setting.X())
                {
                    // Only the flag is kept here. Its value is stored and returned as given.
                    return "" + jwkExportX5C;
                }
                else
                {
                    jwkExportX5C = setting.a();
                }
            }
            else if (setting.a("CACertFilePaths"))
            {
                if (setting.X())
                {
                    return caCertFilePaths;
                }
                else
                {
                    caCertFilePaths = setting.o();
                }
            }
            else if (setting.a("ImportCertFormat") && setting.X())
            {
                // Reading always yields "". Setting this name falls through to the base class.
                return "";
            }
            else if (setting.a("CSRKey"))
            {
                if (setting.X())
                {
                    CryptoKey key;
                    // Returns "" when keys holds no entry named "CSRKey"; otherwise the key's text
                    // form from mY.
                    key = keys.l("CSRKey");
                    return key == null ? "" : CertificateChainValidator.mY(key);
                }
                else
                {
                    CryptoKey newKey;
                    newKey = new CryptoKey();
                    // The text is parsed into a fresh CryptoKey. Any parse exception becomes
                    // PgpException 202 carrying the original message, and keys has not been
                    // touched yet, so the previous CSRKey stays in place.
                    try
                    {
                        CertificateChainValidator.tl(newKey, setting.o());
                    }
                    catch (System.Exception ex)
                    {
                        throw new PgpException(202, "Invalid key: " + PgpException.o(ex));
                    }
                    // The parsed key must pass newKey.a(); otherwise it is rejected with the
                    // "Private key is required" message.
                    if (!newKey.a())
                    {
                        throw new PgpException(202, "Invalid key. Private key is required.");
                    }
                    // keys.P is called with the name, then the new key is tagged with "CSRKey" and
                    // added through v. The stored key is therefore replaced only after both checks
                    // have passed.
                    keys.P("CSRKey");
                    newKey.T("CSRKey");
                    keys.v(newKey);
                }
            }
            else if (setting.a("CreatedKey") && setting.X())
            {
                // With no generated key, keys.z() is false and an empty string is returned.
                // Otherwise two text forms of keys.tG() are joined by a CRLF.
                if (!keys.z())
                    return "";
                return CertificateChainValidator.td(keys.tG(), "") + "\r\n" + CertificateChainValidator.mA(keys.tG());
            }
            else if (setting.a("LogLevel"))
            {
                if (setting.X())
                {
                    return "" + logLevel;
                }
                else
                {
                    logLevel = setting.e();
                }
            }
            else if (setting.a("EncodeExportedCert"))
            {
                if (setting.X())
                {
                    return "" + encodeExportedCert;
                }
                else
                {
                    encodeExportedCert = setting.a();
                }
            }
            else if (setting.a("ImportCertStoreType"))
            {
                if (setting.X())
                {
                    return "" + importCertStoreType;
                }
                else
                {
                    importCertStoreType = setting.e();
                }
            }
            else if (setting.a("CertCustomExtensionCount"))
            {
                if (setting.X())
                {
                    // Returns the number of custom extension entries currently held.
                    return "" + extensions.j();
                }
                else
                {
                    // Setting a count discards every existing entry first. That includes values
                    // stored by the usage and alternative-name settings while no certificate was
                    // set. For example, a count of 3 leaves three fresh CustomExtension objects.
                    extensions.Clear();
                    for (int index = 0; index < setting.e(); index++)
                    {
                        extensions.Add(new CustomExtension());
                    }
                }
            }
            else if (setting.a("CertCustomExtensionCritical"))
            {
                // The index from setting.i() is compared with the entry count before use. This
                // same check and fetch appear in the OID and Value branches.
                if (setting.i() > extensions.j())
                {
                    throw new PgpException(202, "Index out of Extensions boundary");
                }
                CustomExtension extension = (CustomExtension)extensions.m(setting.i());
                if (setting.X())
                {
                    return "" + extension.qOK();
                }
                else
                {
                    // Sets the entry's critical flag from the setting's boolean value.
                    extension.f(setting.a());
                }
            }
            else if (setting.a("CertCustomExtensionOID"))
            {
                if (setting.i() > extensions.j())
                {
                    throw new PgpException(202, "Index out of Extensions boundary");
                }
                CustomExtension extension = (CustomExtension)extensions.m(setting.i());
                if (setting.X())
                {
                    return extension.qOO();
                }
                else
                {
                    // The OID text is stored on the entry. SetExtension and GetExtension later
                    // match entries by comparing against qOO().
                    extension.y(setting.o());
                }
            }
            else if (setting.a("CertCustomExtensionValue"))
            {
                if (setting.i() > extensions.j())
                {
                    throw new PgpException(202, "Index out of Extensions boundary");
                }
                CustomExtension extension = (CustomExtension)extensions.m(setting.i());
                if (setting.X())
                {
                    return ArrayUtilities.ib(extension.qOq());
                }
                else
                {
                    // Value text is passed through iC before storing. On read, the bytes are
                    // returned through ib.
                    extension.i(ArrayUtilities.iC(setting.o()));
                }
            }
            else if (setting.a("X509Algorithm") && setting.X())
            {
                // With no certificate this branch returns the final "", not a base-class value.
                // Setting this name falls through to the base class.
                if (certificate != null)
                {
                    return certificate.DC();
                }
            }
            else if (setting.a("X509SignatureAlgorithm") && setting.X())
            {
                if (certificate != null)
                {
                    return certificate.DP();
                }
            }
            else if (setting.a("SearchMachineStore"))
            {
                if (setting.X())
                {
                    return "" + searchMachineStore;
                }
                else
                {
                    searchMachineStore = setting.a();
                }
            }
            // PKCS11 Properties
            else if (ByteDefaults.a() && setting.a("PKCS11DllPath"))
            {
                // Every PKCS#11 branch is considered only while ByteDefaults.a() is true;
                // otherwise these names go to the base class. This branch creates pkcs11Manager on
                // first use with ekt, and both reading and writing go through that one shared
                // manager.
                if (pkcs11Manager == null)
                {
                    pkcs11Manager = new Pkcs11Manager(null, ekt);
                }
                if (setting.X())
                {
                    return pkcs11Manager.o();
                }
                else
                {
                    pkcs11Manager.G(setting.o());
                }
            }
            else if (ByteDefaults.a() && setting.a("PKCS11CheckSlotEvent"))
            {
                // Without a manager, which is created only by PKCS11DllPath, the result is "".
                if (pkcs11Manager == null)
                {
                    return "";
                }
                return "" + pkcs11Manager.a();
            }
            else if (ByteDefaults.a() && setting.a("PKCS11ListSlots"))
            {
                if (pkcs11Manager == null)
                {
                    return "";
                }
                // pkcs11Manager.v() is called before the slot list is read with B(). The list is
                // rebuilt each time this setting is read.
                pkcs11Manager.v();
                String slotList;
                slotList = "";
                Pkcs11SlotInfo slot;
                System.Collections.Generic.List<Pkcs11SlotInfo> slots;
                slots = pkcs11Manager.B();
                for (int index = 0; index < slots.Count; index++)
                {
                    slot = slots[index];
                    // Each slot produces one line of seven ';'-separated fields ending in CRLF.
                    // For example, two slots give two lines, and no slots give "".
                    slotList = slotList + slot.X + ";" + slot.U + ";" + slot.T + ";" + slot.E + ";" + slot.hum + ";" + slot.v + ";" + slot.s + "\r\n";
                }
                return slotList;
            }
            else if (ByteDefaults.a() && setting.a("PKCS11ParseStore"))
            {
                String storeText;
                // The setting text is split on ';'. The first part is passed through iC and the
                // second is passed as the third constructor argument of a type-20 Certificate.
                // Input with fewer than two parts cannot reach the constructor.
                storeText = setting.o();
                String[] parts = ArrayUtilities.VX(storeText, ";");
                Certificate parsed;
                parsed = new Certificate(20, ArrayUtilities.iC(parts[0]), parts[1], "*");
                String dllPath = (string)EdiHashLookup.a(parsed.v(), "PKCS11_DLL_PATH");
                // The slot id is unboxed from the certificate's v() table, so the stored object
                // must be an int. The result has the form "<dll path>;<slot id>".
                int slotId = (int)EdiHashLookup.a(parsed.v(), "PKCS11_SLOT_ID");
                return dllPath + ";" + slotId;
            }
            else if (ByteDefaults.a() && setting.a("PKCS11SlotId"))
            {
                if (setting.X())
                {
                    // The stored text is not checked here; it is used as given when
                    // ExportStoreContents opens a PKCS#11 store.
                    return pkcs11SlotId;
                }
                else
                {
                    pkcs11SlotId = setting.o();
                }
            }
            else if (setting.a("HasOCSP") && setting.X())
            {
                bool hasOcsp;
                byte[] extension;
                // With a certificate, the result is true only when extension 1.3.6.1.5.5.7.1.1
                // exists and is non-empty.
                hasOcsp = certificate == null;
                if (certificate != null) {
                    extension = certificate.o("1.3.6.1.5.5.7.1.1");
                    hasOcsp = extension != null && extension.Length > 0;
                }
                return "" + hasOcsp;
            }//HasOCSP
            else if (setting.a("HasCRL") && setting.X())
            {
                bool hasCrl;
                byte[] extension;
                // Same test as HasOCSP, using extension 2.5.29.31.
                hasCrl = certificate == null;
                if (certificate != null) {
                    extension = certificate.o("2.5.29.31");
                    hasCrl = extension != null && extension.Length > 0;
                }
                return "" + hasCrl;
            }//HasCRL
            else if (setting.a("CheckOCSP"))
            {
                HeaderCollection chainList = new HeaderCollection();
                // The chain comes from certificate.k(). Any exception while reading it is ignored,
                // so the list may be empty or partly filled.
                try { Certificate[] chain = certificate.k(); for (int index = 0; chain != null && index < chain.Length; index++) chainList.Add(chain[index]); } catch (Exception) { }
                // Runs the OCSP check for the certificate using validateTimePoint and returns "".
                // Whatever the check reports must come through exceptions or logging, not through
                // the return value.
                CertificateChainValidator.CheckOcsp(certificate, certificate, chainList, "", true, validateTimePoint);

            }
            else if (setting.a("CheckCRL"))
            {
                HeaderCollection chainList = new HeaderCollection();
                // Builds the chain list the same way as CheckOCSP before calling CheckCrl.
                try { Certificate[] chain = certificate.k(); for (int index = 0; chain != null && index < chain.Length; index++) chainList.Add(chain[index]); } catch (Exception) { }
                CertificateChainValidator.CheckCrl(certificate, 0, certificate, chainList, "", true, validateTimePoint);
            }
            else if (setting.a("CertValidateTimePoint"))
            {
                if (setting.X())
                {
                    return validateTimePoint;
                }
                else
                {
                    validateTimePoint = setting.o();
                }
            }
            else
            {
                // Unknown names, and names whose branch condition failed, are resolved by the base
                // class.
                return base.GetConfigurationSetting(setting);
            }
            // Every branch that stores a value, and every matched branch with nothing to report,
            // ends here.
            return "";
        }


        /// <summary>
        /// Resets only what Initialize touches. keyLength, validityDays, csp, logLevel, extensions
        /// and the other configured settings keep their current values.
        /// </summary>
        internal void Reset()
        {
            Initialize();
        }

        /// <summary>
        /// This method initializes the internal state of the configuration object.
        /// </summary>
        private void Initialize()
        {

            // defaults
            keyExponent = 65537;

            // keyType goes back to 1, which is one of the two values SetKeyType accepts.
            keyType = 1;
            // Clears the certificate through the setter. Because the value is null, caCertificates
            // keeps its earlier contents.
            SetCertificate(null);
            storeType = 0;

            storeName = ArrayUtilities.iX("MY");
            storePassword = "";

            subjectName = "";

            // Seeding from DateTime.Now.Ticks gives each reset a different serial seed.
            SetSerialSeed("" + System.DateTime.Now.Ticks);

            // An existing PKCS#11 manager receives h() but is kept, so a later PKCS11DllPath
            // setting reuses the same object.
            if (pkcs11Manager != null)
            {
                pkcs11Manager.h();
            }
        }

        /// <summary>
        /// This method enumerates certificate stores for the current user. 
        /// </summary>
        /// <remarks>Only relevant for Microsoft (TM) Windows (TM)</remarks>
        internal string ListCurrentUserStores()
        {
            // Throws PgpException 702 naming the platform from DefaultBytes.v() whenever
            // ByteDefaults.a() is false, before output is created.
            if (!ByteDefaults.a())
            {
                throw new PgpException(702, "Functionality not available on " + DefaultBytes.v() + ".");
            }
            output = new System.IO.StringWriter();
            if (CanUseNativeCrypto())
            {
                // Flag 65536 selects this listing. OnStoreEnumerated writes each store name as it
                // is reported. A false return calls base.l() and throws PgpException 279 with
                // DomainLocator.m() text, discarding what was written.
                if (!DomainLocator.G(65536, IntPtr.Zero, IntPtr.Zero, storeEnumCallback))
                {
                    base.l();
                    String message;
                    message = string.Format("Error enumerating certificate stores: {0}",
                              DomainLocator.m());
                    throw new PgpException(279, message);
                }
            }
            else
            {
                // When native use is off, the store names come from the registry under the
                // current-user hive instead.
                EnumerateRegistryStores(Microsoft.Win32.Registry.CurrentUser);
            }
            return output.ToString();
        }

        /// <summary>
        /// This method enumerates certificate stores for the local machine, e.g. those
        /// available to all users.
        /// </summary>
        /// <remarks>Only relevant for Microsoft (TM) Windows (TM)</remarks>
        internal string ListLocalMachineStores()
        {
            if (!ByteDefaults.a())
            {
                throw new PgpException(702, "Functionality not available on " + DefaultBytes.v() + ".");
            }
            output = new System.IO.StringWriter();
            if (CanUseNativeCrypto())
            {
                // Identical to the current-user listing except for flag 131072 and the
                // local-machine registry fallback.
                if (!DomainLocator.G(131072, IntPtr.Zero, IntPtr.Zero, storeEnumCallback))
                {
                    base.l();
                    String message;
                    message = string.Format("Error enumerating certificate stores: {0}",
                              DomainLocator.m());
                    throw new PgpException(279, message);
                }
            }
            else
            {
                EnumerateRegistryStores(Microsoft.Win32.Registry.LocalMachine);
            }
            return output.ToString();
        }
        /// <summary>
        /// Writes one line for each subkey of Software\Microsoft\SystemCertificates, after passing
        /// its name through iS. If the key does not exist, nothing is written and the caller
        /// returns an empty string.
        /// </summary>
        private void EnumerateRegistryStores(Microsoft.Win32.RegistryKey root)
        {
            Microsoft.Win32.RegistryKey certificatesKey;
            certificatesKey = root.OpenSubKey("Software\\Microsoft\\SystemCertificates");
            if (certificatesKey == null)
            {
                return;
            }
            String[] subKeyNames;
            subKeyNames = certificatesKey.GetSubKeyNames();
            for (int index = 0; index < subKeyNames.Length; index++)
            {
                String name;
                name = ArrayUtilities.iS(subKeyNames[index]);
                LogLine(name);
            }
        }

        /// <summary>
        /// Lists the certificates in the configured store, one line each, and returns the text.
        /// Store types 20 and 23 are read through a PKCS#11 manager. All other types go through
        /// OpenStore.
        /// </summary>
        internal string ExportStoreContents()
        {
            output = new System.IO.StringWriter();
            if (storeType == 20 || storeType == 23)
            {
                if (ByteDefaults.a())
                {
                    Pkcs11Manager manager;
                    // A separate manager is created for each call, apart from the pkcs11Manager
                    // field, and the finally block releases it with h() even when reading fails.
                    manager = new Pkcs11Manager(null, new object());
                    try
                    {
                        // The store name bytes are converted with iH and passed together with
                        // pkcs11SlotId and storePassword.
                        manager.D(ArrayUtilities.iH(storeName), pkcs11SlotId, storePassword);
                        HeaderCollection certificates;
                        certificates = manager.r();
                        for (int index = 0; index < certificates.j(); index++)
                        {
                            Certificate item;
                            item = (Certificate)certificates.m(index);
                            // Each certificate is written through LogCertificateInfo, so the sink
                            // receives the same entries as the returned text.
                            LogCertificateInfo(item.P(), item.wJ(), item.wU(), item.wZ(), item.wB());
                        }
                    }
                    finally
                    {
                        manager.h();
                    }
                    return output.ToString();
                }
                else
                {
                    // When ByteDefaults.a() is false, these store types throw PgpException 702.
                    throw new PgpException(702, "PKCS11 is not supported in no-Windows platform.");
                }
            }
            else
            {
                // The store receives this object through qOV, and qqA runs in finally, so the
                // store is released even when qOV throws.
                CertStore store = OpenStore();
                try
                {
                    store.qOV(this);
                }
                finally
                {
                    store.qqA();
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// The checks run in order, so the first matching case wins. Types 11 and 12 always get a
        /// PfxCertStore; otherwise native use selects WindowsCertStore for any type. Without native
        /// use, 0 and 1 map to SystemCertStore, 6 and above to FileCertStore, and 2 and 3 to
        /// PemCertStore. For example, type 7 without native use gets a FileCertStore, while types 4
        /// and 5 throw PgpException 271.
        /// </summary>
        private CertStore OpenStore()
        {
            // A non-empty password is logged as "********" rather than as its text.
            LogInfo("Opening certificate store: \nStore Type: " + CertificateChainValidator.JB(storeType) + "\nPassword: " + (string.IsNullOrEmpty(storePassword) ? "" : "********"));
            // LogStoreData writes nothing unless logLevel is at least 3.
            LogStoreData(storeName, "Store content");
            CertStore store = null;
            if (storeType == 11 || storeType == 12)
            {
                store = new PfxCertStore();
            }
            else if (CanUseNativeCrypto())
            {
                store = new WindowsCertStore();
            }
            else if (storeType == 0 || storeType == 1)
            {
                store = new SystemCertStore();
            }
            else if (storeType >= 6)
            {
                store = new FileCertStore();
            }
            else if (storeType == 3 || storeType == 2)
            {
                store = new PemCertStore();
            }
            else
            {
                throw new PgpException(271, "Store type not supported.");
            }

            // The store is opened with CH before the success message. An exception from CH
            // therefore propagates without that message being logged.
            store.CH(storeType, storeName, storePassword);
            LogInfo("Successfully opened certificate store.");
            return store;
        }


        /// <summary>
        /// Builds a native chain for the certificate's context and copies the E and V status fields
        /// into the ref arguments. If Dv() returns IntPtr.Zero, both arguments keep the values the
        /// caller passed in.
        /// </summary>
        internal void GetKeyProperties(ref int errorStatus, ref int infoStatus)
        {
            IntPtr chainContext = IntPtr.Zero;
            IntPtr certContext = certificate.Dv();
            if (certContext != IntPtr.Zero)
            {
                try
                {
                    chainContext = DomainLocator.v(certContext);
                    DomainLocator.CertContextInfo info = DomainLocator.P(chainContext);
                    errorStatus = info.E;
                    infoStatus = info.V;
                }
                finally
                {
                    if (chainContext != IntPtr.Zero)
                    {
                        // The chain context is released in finally, and only when one was actually
                        // obtained.
                        DomainLocator.h(chainContext);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the encoded chain to the external trust call. ValidateCertificate treats
        /// results 1 and 4 as trusted.
        /// </summary>
        internal int EvaluateClientTrust(byte[][] encodedChain)
        {
            int result;
            result = nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(encodedChain);
            return result;
        }
        internal bool IsCryptoApiAvailable()
        {
            bool result;
            result = nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
            return result;
        }

        /// <summary>
        /// Evaluates the trust chain for the current certificate and writes the
        /// result for each certificate in the chain.
        /// </summary>
        internal string ValidateCertificate()
        {
            // Throws PgpException 272 when no certificate is set, before output is replaced.
            if (certificate == null)
            {
                String message;
                message = "A certificate must be specified prior to this operation.";
                throw new PgpException(272, message);
            }
            output = new System.IO.StringWriter();
            int errorStatus = 0;
            int infoStatus = 0;
            // This chain is used by every trust path and by the final loop that writes one line
            // for each certificate.
            Certificate[] chain = certificate.k();
            if (CanUseNativeCrypto())
            {
                GetKeyProperties(ref errorStatus, ref infoStatus);
            }
            else
            {
                // The non-native paths start from status 32 and clear it only when a trust source
                // accepts the chain. Status 32 is therefore the result when no source applies.
                errorStatus = 32;
                if (!ByteDefaults.a())
                {
                    if (IsCryptoApiAvailable())
                    {
                        byte[][] encodedChain;
                        encodedChain = new byte[chain.Length][];
                        for (int i = 0; i < chain.Length; i++)
                        {
                            encodedChain[i] = chain[i].wD();
                        }
                        int trustResult;
                        trustResult = EvaluateClientTrust(encodedChain);
                        // For example, a result of 4 gives status 0, while a result of 5 is stored
                        // unchanged as 5.
                        errorStatus = (trustResult == 1 || trustResult == 4) ? 0 : trustResult;
                    }
                    else if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        // validate against installed CA bundle
                        if (caCertFilePaths != null)
                        {
                            String[] paths;
                            // Paths are tried in list order. Paths whose file.Q() is false are
                            // skipped, and the loop stops at the first bundle that accepts the
                            // chain.
                            paths = caCertFilePaths.Split(new char[] { ';' });
                            for (int pathIndex = 0; pathIndex < paths.Length; pathIndex++)
                            {
                                String path;
                                path = paths[pathIndex];
                                FileHelper file;
                                file = new FileHelper(path);
                                if (!file.Q())
                                {
                                    continue;
                                }
                                FileCertStore bundle = null;
                                ProviderCacheEntry entry;
                                // providerCache is static, so the lock covers lookups and updates
                                // made by every instance and thread.
                                lock (providerCache)
                                {
                                    if (providerCache.ContainsKey(path))
                                    {
                                        entry = (ProviderCacheEntry)providerCache[path];
                                        // A cached bundle is reused only while the recorded SlotId
                                        // still equals file.P(). Otherwise the file is loaded
                                        // again below.
                                        if (entry.SlotId == file.P())
                                        {
                                            bundle = entry.Provider;
                                        }
                                    }
                                    if (bundle == null)
                                    {
                                        bundle = new FileCertStore();
                                        // The bundle file is opened as store type 6 with no
                                        // password. The new entry replaces any existing one for
                                        // the same path.
                                        bundle.CH(6, ArrayUtilities.iU(path), null);
                                        entry = new ProviderCacheEntry();
                                        entry.Provider = bundle;
                                        entry.SlotId = file.P();
                                        if (providerCache.ContainsKey(path))
                                        {
                                            providerCache[path] = entry;
                                        }
                                        else
                                        {
                                            providerCache.Add(path, entry);
                                        }
                                    }
                                }
                                // Walks the chain from its last element to its first. The first
                                // certificate accepted by the bundle sets status 0 and ends the
                                // walk.
                                for (int i = chain.Length - 1; i >= 0; i--)
                                {
                                    Certificate current;
                                    current = chain[i];
                                    AuthState subjectMatch = null;
                                    try
                                    {
                                        // Exceptions from the bundle lookup are ignored, so a
                                        // failing lookup simply counts as no match.
                                        subjectMatch = bundle.WA(current.wJ(), ByteDefaults.ekh);
                                    }
                                    catch { }
                                    // A subject match counts only when its Digest() is non-empty
                                    // and ResultBuffer.k accepts the certificate's encoding
                                    // against the match's Key(). Otherwise the wU() lookup is
                                    // tried with tJ as the check.
                                    if (subjectMatch != null && !String.IsNullOrEmpty(subjectMatch.Digest()) && ResultBuffer.k(current.wD(), subjectMatch.Key()))
                                    {
                                        errorStatus = 0;
                                        break;
                                    }
                                    AuthState issuerMatch = null;
                                    try
                                    {
                                        issuerMatch = bundle.WA(current.wU(), ByteDefaults.ekh);
                                    }
                                    catch { }
                                    if (issuerMatch != null && !String.IsNullOrEmpty(issuerMatch.Digest()) && CertificateChainValidator.tJ(current.wD(), issuerMatch.Key()))
                                    {
                                        errorStatus = 0;
                                        break;
                                    }
                                }
                                // Once any bundle accepts the chain, the remaining paths are not
                                // examined.
                                if (errorStatus == 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    Certificate root;
                    // This branch runs when ByteDefaults.a() is true but native use is off. Only
                    // the last chain element is looked up in the system stores.
                    root = chain[chain.Length - 1];
                    SystemCertStore systemStore = new SystemCertStore();
                    string[] storeNames;
                    // When ByteDefaults.P() is true, only "Root" is searched; otherwise "Root" and
                    // then "CA".
                    if (ByteDefaults.P())
                    {
                        storeNames = new String[] { "Root" };
                    }
                    else
                    {
                        storeNames = new String[] { "Root", "CA" };
                    }
                    // Any chain certificate whose k(validateTimePoint) is non-zero adds bit 1. For
                    // example, one failing certificate turns status 32 into 33.
                    for (int i = 0; i < chain.Length; i++)
                    {
                        if (chain[i].k(validateTimePoint) != 0)
                        {
                            errorStatus |= 1;
                        }
                    }
                    // Store type 0 is always searched first, and type 1 follows only while
                    // searchMachineStore is true.
                    int[] storeTypes = new int[] { 0, 1 };
                    if (!searchMachineStore)
                    {
                        storeTypes = new int[] { 0 };
                    }
                    foreach (int type in storeTypes)
                    {
                        bool found;
                        found = false;
                        for (int i = 0; i < storeNames.Length; i++)
                        {
                            // The shared SystemCertStore is reopened for each store name and
                            // closed by qqA in finally. Exceptions from the open or the lookups
                            // are ignored, and the search moves on to the next store.
                            systemStore.CH(type, ArrayUtilities.iU(storeNames[i]), string.Empty);
                            try
                            {
                                AuthState subjectMatch = systemStore.WA(root.wJ(), ByteDefaults.ekh);
                                if (subjectMatch != null && !String.IsNullOrEmpty(subjectMatch.Digest()) && ResultBuffer.k(root.wD(), subjectMatch.Key()))
                                {
                                    // Only bit 32 is cleared; other bits stay set. For example, 33
                                    // becomes 1, so a time-check failure is still reported after
                                    // the root is found.
                                    errorStatus &= ~32;
                                    found = true;
                                    break;
                                }
                                AuthState issuerMatch = systemStore.WA(root.wU(), ByteDefaults.ekh);
                                if (issuerMatch != null && !String.IsNullOrEmpty(issuerMatch.Digest()) && CertificateChainValidator.tJ(root.wD(), issuerMatch.Key()))
                                {
                                    errorStatus &= ~32;
                                    found = true;
                                    break;
                                }
                            }
                            catch { }
                            finally
                            {
                                systemStore.qqA();
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                }
            }
            // Every chain certificate is written with the same overall status values, not with a
            // per-certificate result.
            foreach (Certificate item in chain)
            {
                LogCertificateRecord(item.r(), item.wJ(), item.wU(), item.wZ(), errorStatus, infoStatus);
            }
            String result;
            result = output.ToString();
            return result;
        }
        /// <summary>
        /// Writes the store name reported by native enumeration. The return value is handed back to
        /// the enumerator and is true only while base.b is null.
        /// </summary>
        private bool OnStoreEnumerated(IntPtr name, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr argument)
        {
            LogLine(System.Runtime.InteropServices.Marshal.PtrToStringUni(name));
            return (base.b == null);
        }
        /// <summary>
        /// The two status values are written in hexadecimal. For example, errorStatus 33 appears as
        /// "21" and 32 as "20".
        /// </summary>
        internal void LogCertificateRecord(byte[] encoded, String subject, String issuer, String serial, int errorStatus, int infoStatus)
        {
            if (eventSink != null)
            {
                eventSink.x(encoded, subject, issuer, serial, errorStatus, infoStatus);
            }
            output.WriteLine(
                "{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, issuer, serial, errorStatus, infoStatus);
        }
        /// <summary>
        /// Writes one tab-separated line for each certificate during store export, after passing
        /// the same values to the sink.
        /// </summary>
        internal void LogCertificateInfo(byte[] encoded, String subject, String issuer, String serial, bool hasPrivateKey)
        {
            if (eventSink != null)
            {
                eventSink.qM(encoded, subject, issuer, serial, hasPrivateKey);
            }
            output.WriteLine(
                "{0}\t{1}\t{2}\t{3}", subject, issuer, serial, hasPrivateKey);
        }
        /// <summary>
        /// Sends the four values to the sink, if any, and then writes them as one tab-separated
        /// line to output.
        /// </summary>
        internal void LogCustomEntry(String name, int value, String text, int code)
        {
            if (eventSink != null)
            {
                eventSink.Vg(name, value, text, code);
            }
            output.WriteLine("{0}\t{1}\t{2}\t{3}", name, value, text, code);
        }
        /// <summary>
        /// Forwards base-class log messages to the sink without applying logLevel and without
        /// writing to output.
        /// </summary>
        public override void OnLogMessage(int level, string message)
        {
            if (eventSink != null)
            {
                eventSink.Wp(level, message);
            }
        }
        /// <summary>
        /// Used for store names. Each line goes to the sink first and is then written to output.
        /// </summary>
        internal void LogLine(string line)
        {
            if (eventSink != null)
            {
                eventSink.AV(line);
            }
            output.WriteLine(line);
        }
        /// <summary>
        /// Reaches only the sink. Messages sent here never appear in the returned text.
        /// </summary>
        internal void NotifyLog(int level, String message, String category)
        {
            if (eventSink != null)
            {
                eventSink.CF(level, message, category);
            }
        }

        // Debug Functions

        /// <summary>
        /// Logs binary store content, if the log level allows it.
        /// </summary>
        public void LogStoreData(byte[] data, string label)
        {
            // Returns at once when logLevel is below 3, so the default level of 1 never logs store
            // content.
            if (logLevel < 3)
            {
                return;
            }
            // When the bytes, read as text through iH, name an existing file, that path is passed
            // to mB and the result replaces the data before it is logged.
            if (System.IO.File.Exists(ArrayUtilities.iH(data)))
            {
                data = CertificateChainValidator.mB(ArrayUtilities.iH(data));
            }
            if (ArrayUtilities.iL(data))
            {
                // base 64 data
                data = ArrayUtilities.f(1, data);
            }
            // Logged at level 3 under the "Certificate Store" category, after converting the bytes
            // with ip.
            LogMessage(3, label + ": \n" + ArrayUtilities.ip(data), "Certificate Store");
        }

        /// <summary>
        /// Logs an informational message, if the log level allows it.
        /// </summary>
        public void LogInfo(String message)
        {
            // Level 1 passes every logLevel of 1 or more and is dropped only at 0 or below.
            LogMessage(1, message, "Info");
        }

        /// <summary>
        /// Passes a log message to the event sink, if the log level allows it.
        /// </summary>
        public void LogMessage(int level, String message, String category)
        {
            // Messages with a level above logLevel are dropped. For example, a level-3 message
            // with logLevel 1 never reaches the sink.
            if (level > logLevel)
            {
                return;
            }
            // One trailing CRLF is removed. For example, "done\r\n" becomes "done", while
            // "done\r\n\r\n" keeps one CRLF.
            if (message.EndsWith("\r\n", System.StringComparison.Ordinal))
            {
                message = message.Substring(0, message.Length - 2);
            }
            NotifyLog(level, message, category);
        }

        /// <summary>
        /// Updates the first entry whose OID equals oid. A null or empty value removes that entry
        /// instead of updating it. When no entry matches, a new non-critical entry is appended at
        /// the end.
        /// </summary>
        private void SetExtension(String oid, byte[] value)
        {
            for (int index = 0; index < extensions.j(); index++)
            {
                CustomExtension extension;
                extension = (CustomExtension)extensions.B(index);
                if (oid.Equals(extension.qOO()))
                {
                    if (value == null || value.Length == 0)
                    {
                        extensions.LS(index);
                    }
                    else
                    {
                        ((CustomExtension)extensions.m(index)).i(value);
                    }
                    return;
                }
            }
            extensions.Add(new CustomExtension(oid, value, false));
        }
        /// <summary>
        /// Returns the value of the first entry whose OID matches, or null when none does. The
        /// getters above rely on null to mean "no extension".
        /// </summary>
        private byte[] GetExtension(String oid)
        {
            for (int index = 0; index < extensions.j(); index++)
            {
                CustomExtension extension;
                extension = (CustomExtension)extensions.m(index);
                if (oid.Equals(extension.qOO()))
                {
                    return extension.qOq();
                }
            }
            return null;
        }

        /// <summary>
        /// Cache record for one CA bundle path. It holds the loaded store and the file.P() value
        /// seen when it was loaded, which is compared before the store is reused.
        /// </summary>
        private sealed class ProviderCacheEntry
        {
            public FileCertStore Provider;
            public long SlotId;
        }

    }

}
