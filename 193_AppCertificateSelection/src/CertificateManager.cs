/*
 * Manages one selected certificate and the certificate stores, key containers and listings around
 * it, mostly by handing work to store providers and native CryptoAPI wrappers. Many methods branch
 * on UsesManagedApi: when it is true they call CryptoAPI directly, otherwise they use the .NET CSP
 * classes, the registry, CoreFoundation or CA bundle files. The selected entry (select) and its
 * collection (sel) are shared by export, request, delete, setting and chain-validation code, and
 * SetCertificate keeps the two together. Listing methods first replace the shared output writer,
 * then the Write* methods append tab-separated rows to it and raise the matching event when an
 * event sink was supplied.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;
namespace App.CertificateSelection
{
    /// <summary>
    /// Retrieves and manages digital certificates in certificate stores.
    /// </summary>
    internal sealed class CertificateManager : CertificateStoreBase
    {
    #region Constructors and Destructor

        /// <summary>
        /// Registry path under HKCU or HKLM whose subkey names EnumerateCertStoresInRegistry
        /// reports as store names.
        /// </summary>
        private const string SYSTEM_CERTIFICATES_REGISTRY_KEY = @"Software\Microsoft\SystemCertificates";
        public const int DefaultBufferSize = 1024;

        // Enumeration callbacks.
        private nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate 
            storeEnumCallback = null;
        /// <summary>
        /// Thread-safe add/remove over storeEnumCallback, which holds the delegate handed to
        /// CertEnumSystemStore; holding it in a field keeps the delegate reachable while native
        /// code calls back into it.
        /// </summary>
        private event nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate StoreNameCallbackHandler {
            add {
                            // Lock-free add: sample the current delegate, combine, and publish
                            // with CompareExchange; if another thread changed the field in
                            // between, CompareExchange returns that newer value and the loop
                            // retries from it, so no concurrent add is lost.
                            nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate StoreNameCallbackHandlerWasSampled;
                            nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate StoreNameCallbackHandlerCurrentValue = storeEnumCallback;
                            do {
                                StoreNameCallbackHandlerWasSampled = StoreNameCallbackHandlerCurrentValue;
                                nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate StoreNameCallbackHandlerNewValue =
                                    (nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate)System.Delegate.Combine(StoreNameCallbackHandlerWasSampled, value);
                                StoreNameCallbackHandlerCurrentValue =
                                    System.Threading.Interlocked.CompareExchange(ref storeEnumCallback, StoreNameCallbackHandlerNewValue, StoreNameCallbackHandlerWasSampled);
                            } while (!Object.ReferenceEquals(StoreNameCallbackHandlerCurrentValue, StoreNameCallbackHandlerWasSampled));
                        }
            remove {
                            // Same compare-and-swap retry as add, but with Delegate.Remove, so a
                            // concurrent add or remove is never overwritten.
                            nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate StoreNameCallbackHandlerWasSampled;
                            nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate StoreNameCallbackHandlerCurrentValue = storeEnumCallback;
                            do {
                                StoreNameCallbackHandlerWasSampled = StoreNameCallbackHandlerCurrentValue;
                                nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate StoreNameCallbackHandlerNewValue =
                                    (nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate)System.Delegate.Remove(StoreNameCallbackHandlerWasSampled, value);
                                StoreNameCallbackHandlerCurrentValue =
                                    System.Threading.Interlocked.CompareExchange(ref storeEnumCallback, StoreNameCallbackHandlerNewValue, StoreNameCallbackHandlerWasSampled);
                            } while (!Object.ReferenceEquals(StoreNameCallbackHandlerCurrentValue, StoreNameCallbackHandlerWasSampled));
                        }
        }

        /// <summary>
        /// True only when the inherited flag CertificateStoreBase.r is set and this instance was
        /// not built with managed = true; true selects the native CryptoAPI branches throughout
        /// this class, false the .NET, registry or file-based ones.
        /// </summary>
        internal bool UsesManagedApi()
        {
            return CertificateStoreBase.r && !managedMode;
        }
        
        /// <summary>
        /// Plain assignment replaces any delegates already combined through the event; it runs only
        /// from the constructor.
        /// </summary>
        private void InitStoreCallback()
        {
            storeEnumCallback = StoreNameCallbackHandlerMethod;
        }

        internal CertificateManager(object events, object config)
            : this(events, config, false)
        {
        }

        /// <summary>
        /// Constructor; the events object is kept only if it implements ICertificateEvents,
        /// otherwise every Write* method just writes text to output.
        /// </summary>
        internal CertificateManager(object events, object config, bool managed)
            : base(config)
        {
            if(events is ICertificateEvents)
                certificateEvents = (ICertificateEvents)events;
            managedMode = managed;
            // The store enumeration callback is set up only for non-managed instances, and the
            // native enumeration that uses it runs only when UsesManagedApi is true, which in turn
            // needs managedMode false.
            if(!managed)
                InitStoreCallback();
            // Runs last so the defaults it writes (for example publicExponent 65537 and keyType 1)
            // replace the field initializers below.
            InitializeDefaults();
        }
    #endregion

        // The selected certificate.
        private CertificateEntry select = new CertificateEntry();
    
        // Managed type of current certificate.
        private CertificateCollection sel = new CertificateCollection();
    
        // Other members.
        private int keyLength = 1024;
        /// <summary>
        /// Passed unchanged to store.j by ImportCertificateWithAction; settable through the
        /// ImportCertAction setting.
        /// </summary>
        private int importCertAction = 3;
        /// <summary>
        /// Key spec passed to CryptGetUserKey, CryptGenKey and CspParameters.KeyNumber; SetKeyType
        /// only accepts 1 or 2, and InitializeDefaults sets 1.
        /// </summary>
        private int keyType = 0;
        /// <summary>
        /// Field initializer gives 0, but InitializeDefaults sets 65537 during construction and on
        /// Reset.
        /// </summary>
        private int publicExponent = 0;
        /// <summary>
        /// Chooses the store provider class in OpenStore and is copied into the CertificateEntry
        /// built by CreateCertificate and InstallCertificate.
        /// </summary>
        private int storeType = 0;
        /// <summary>
        /// Validity length handed to store calls; readable and writable as the CertValidityTime
        /// setting.
        /// </summary>
        private int validityDays = 365;
        /// <summary>
        /// Passed with validityDays to the create, install and decode calls; set through
        /// CertValidityOffset.
        /// </summary>
        private int validityOffset = 0;
        /// <summary>
        /// Appended after a space to OpenSSH public-key lines and handed to the SSH2 public-key
        /// wrapper; set through CertComment.
        /// </summary>
        private string comment = "";
        private string subject = "";
        /// <summary>
        /// Always written through SetEncryptedPassword, which runs the text through
        /// CryptoHelper.C(8, ...); InitializeDefaults seeds it from the current tick count.
        /// </summary>
        private string encryptedPassword = "";
        private string signatureAlgorithm = "SHA256";
        private string secret = "";
        private string reservedValue = "";
        private string reservedText = "";
        /// <summary>
        /// CSP name used for key containers and requests; CryptoProvider.ProviderTypeFromName may
        /// rewrite a local copy of it, never this field.
        /// </summary>
        private string providerName = @"Microsoft Base Cryptographic Provider v1.0";
        /// <summary>
        /// When true, CreateKeyContainer deletes an existing container before generating a key
        /// instead of throwing error 221.
        /// </summary>
        private bool replaceKey = false;
        /// <summary>
        /// Store name bytes passed to every store opened by OpenStore; SetKeyBlob and
        /// SetKeyBlobRange replace it and InitializeDefaults rebuilds it from "MY".
        /// </summary>
        private byte[] storeName = CryptoHelper.OF(
            "MY");
        /// <summary>
        /// Last result of ExportCertificate, returned by the ExportedCert setting.
        /// </summary>
        private byte[] exportedCert = CertificateStoreBase.vw;
        /// <summary>
        /// First element picks the format in ExportCertificateFile; for SSH2PUBLICKEY a second
        /// element, if present, is the column width.
        /// </summary>
        private string[] outputFormat = new string[] { "PEM" };
        /// <summary>
        /// First element, upper-cased, picks the private-key format in ExportCertificateBytes; an
        /// empty array or PFX/PKCS12 uses the store export.
        /// </summary>
        private string[] exportFormat = new string[] {"PFX"};
        /// <summary>
        /// Semicolon-separated CA bundle paths consulted in order by ValidateCertificateChain on
        /// Unix; paths whose file check fails are skipped.
        /// </summary>
        private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

        // StringWriter for enumeration methods.
        private StringWriter output = null;

        // Event sink.
        private ICertificateEvents certificateEvents = null;

        private string requestSubjectAltNames = "";
        /// <summary>
        /// Public and read by UsesManagedApi on every call; the constructor's managed argument sets
        /// it.
        /// </summary>
        public bool managedMode = false;

        // Certificate chain helpers.
        private readonly static Hashtable storeCache = new Hashtable();
        /// <summary>
        /// Cache value pairing a parsed CA store with the stamp caFile.d() returned when it was
        /// loaded; a different stamp forces a reload.
        /// </summary>
        private sealed class StoreCacheEntry
        {
            public eI Store;
            public long Ticks;
        }

    #region Methods

        /// <summary>
        /// Runs data through CryptoHelper.Q with 8, then CryptoHelper.OP, and returns the result.
        /// </summary>
        private string ToHex(byte[] data)
        {
            string hex = CryptoHelper.OP(CryptoHelper.Q(8, data));
            return hex;
        }

        /// <summary>
        /// Returns the collection object for the current certificate.
        /// </summary>
        internal CertificateCollection GetCertStore()
        {
            return sel;
        }

        /// <summary>
        /// Returns the current certificate.
        /// </summary>
        internal CertificateEntry GetCertificate()
        {
            return select;
        }

        /// <summary>
        /// Sets the certificate.
        /// </summary>
        internal void SetCertificate(CertificateEntry certificate)
        {
            // Passing null clears select but leaves sel as it was, so GetCertStore can still
            // return the previous collection.
            select = certificate;
            if(certificate != null)
                sel = certificate.Sq();
        }

        /// <summary>
        /// Sets the type of the target certificate store.
        /// </summary>
        internal void SetStoreType(int value)
        {
            storeType = value;
        }

        /// <summary>
        /// Gets the type of the target certificate store.
        /// </summary>
        internal int GetStoreType()
        {
            return storeType;
        }

        /// <summary>
        /// Sets the name of the target certificate store.
        /// </summary>
        internal void SetKeyBlob(byte[] value)
        {
            // Throws NullReferenceException for a null array because value.Length is read first.
            SetKeyBlobRange(value, 0, value.Length);
        }

        internal void SetKeyBlobRange(byte[] value, int offset, int count)
        {
            // Stores the result of CryptoHelper.o over the given range as storeName, which
            // OpenStore passes to each store it opens.
            storeName = CryptoHelper.o(value, offset, count);
        }

        internal byte[] GetKeyBlob()
        {
            return storeName;
        }

        internal void SetSecret(string value)
        {
            secret = value;
        }

        internal string GetSecret()
        {
            return secret;
        }

        internal int GetValidityDays()
        {
            return validityDays;
        }

        internal void SetValidityDays(int value)
        {
            validityDays = value;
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

        internal void SetKeyType(int value)
        {
            // Only 1 and 2 are accepted; anything else throws error 202 and leaves keyType
            // unchanged. The CertKeyType setting goes through here too.
            if (value != 2 && value != 1)
            {
                string message = "KeyType must be either 1 or 2.";
                throw new CertificateException(202, message);
            }
            keyType = value;
        }

        internal string GetProvider()
        {
            return providerName;
        }

        internal void SetProvider(string value)
        {
            providerName = value;
        }

        internal int GetPublicExponent()
        {
            return publicExponent;
        }

        internal void SetPublicExponent(int value)
        {
            publicExponent = value;
        }

        /// <summary>
        /// Sets the subject name used for new certificates.
        /// </summary>
        internal void SetSubject(string value)
        {
            // Null is stored as an empty string.
            subject = value == null ? "" : value;
        }

        internal void SetEncryptedPassword(string value)
        {
            // Null becomes an empty string before encoding.
            if(!(value != null))
                value = "";
            encryptedPassword = CryptoHelper.C(8,value);
        }

        /// <summary>
        /// Sets the signature algorithm used when generating a new certificate.
        /// </summary>
        internal void SetSignatureAlgorithm(string value)
        {
            // Null is stored as an empty string; the value is later mapped by Se.Qb to an
            // algorithm identifier and passed as the SignData algorithm name.
            signatureAlgorithm = value == null ? "" : value;
        }

        internal string GetSignatureAlgorithm()
        {
            return signatureAlgorithm;
        }

        internal string GetCaCertFilePaths()
        {
            return caCertFilePaths;
        }

        internal void SetCaCertFilePaths(string value)
        {
            caCertFilePaths = value;
        }

        /// <summary>
        /// Gets and sets the value of the specified config setting.
        /// </summary>
        protected internal override string GetOrSetSetting(ConfigRequest request)
        {
            // Dispatches on the setting name; in each branch, when request.e() is true the current
            // value is returned as text, otherwise the value from the request is stored and the
            // method falls through to return "". For example, a get of CertValidityTime with
            // default state returns "365". Names not matched here go to the base class.
            if(request.f("CertValidityTime"))
            {
                if(request.e())
                {
                    return validityDays
                        + "";
                }
                else
                {
                    validityDays = (int)request.l();
                }
            }
            else if(request.f("CertValidityOffset"))
            {
                if(request.e())
                {
                    return validityOffset
                        + "";
                }
                else
                {
                    validityOffset = (int)request.l();
                }
            }
            else if(request.f("CertKeyLength"))
            {
                if(request.e())
                {
                    return keyLength
                        + "";
                }
                else
                {
                    keyLength = (int)request.l();
                }
            }
            else if(request.f("CSP"))
            {
                if(request.e())
                {
                    return GetProvider();
                }
                else
                {
                    SetProvider(request.v());
                }
            }
            else if(request.f("CertKeyType"))
            {
                if(request.e())
                {
                    return keyType
                        + "";
                }
                else
                {
                    SetKeyType((int)request.l());
                }
            }
            else if(request.f("CertFriendlyName"))
            {
                // Only a get with a selected certificate returns a value; a set, or a get with no
                // certificate, falls through and returns "".
                if(request.e()
                    && (select != null))
                {
                    return select.Su();
                }
            }
            else if(request.f("CertificateOutputFormat"))
            {
                if(request.e())
                {
                    // The array is joined with "|" by CryptoHelper.Xe on get and rebuilt by
                    // CryptoHelper.r with "|" on set; ExportCertificateFile reads element 0 and,
                    // for SSH2, element 1.
                    return CryptoHelper.Xe(
                        outputFormat
                        , "|");
                }
                else
                {
                    outputFormat = CryptoHelper.r(
                        request.v()
                        , "|"
                        , true);
                }
            }
            else if(request.f("ExportFormat"))
            {
                if(request.e())
                {
                    return CryptoHelper.Xe(
                        exportFormat
                        , "|");
                }
                else
                {
                    exportFormat = CryptoHelper.r(
                        request.v()
                        , "|"
                        , true);
                }
            }
            else if(request.f("CertComment"))
            {
                if(request.e())
                {
                    return comment;
                }
                else
                {
                    comment = request.v();
                }
            }
            else if(request.f("ImportCertAction"))
            {
                if(request.e())
                {
                    return importCertAction
                        + "";
                }
                else
                {
                    importCertAction = (int)request.l();
                }
            }
            else if(request.f("CertSignatureAlgorithm"))
            {
                if(request.e())
                {
                    return GetSignatureAlgorithm();
                }
                else
                {
                    SetSignatureAlgorithm(request.v());
                }
            }
            else if(request.f("ReplaceKey"))
            {
                if(request.e())
                {
                    // bool + "" gives "True" or "False".
                    return replaceKey
                        + "";
                }
                else
                {
                    replaceKey = (bool)request.k();
                }
            }
            else if(request.f("KeyFormat"))
            {
                if(request.e())
                {
                    // The value lives on Se.WY, not on this instance, so a set is seen by every
                    // user of that member.
                    return Se.WY
                        + "";
                }
                else
                {
                    Se.WY = (int)request.l();
                }
            }
            else if(request.f("RequestSubjectAltNames"))
            {
                if(request.e())
                {
                    return requestSubjectAltNames;
                }
                else
                {
                    requestSubjectAltNames = request.C();
                }
            }
            else if(request.f("CertUsageFlags"))
            {
                // Returns "0" when no certificate is selected; a set with no certificate is
                // ignored.
                if(request.e())
                {
                    return (select == null ? "0" : select.JO()
                        + "");
                }
                else
                {
                    if(select != null)
                    {
                        // The state from select.a() is saved and given back to select.C in
                        // finally, so the entry returns to it even if the write throws. The same
                        // pattern is used for CertUsage and SubjectAltNames.
                        bool wasWritable = select.a();
                        try
                        {
                            select.C(true);
                            select.Z(request.l());
                        }
                        finally
                        {
                            select.C(wasWritable);
                        }
                    }
                }
            }
            else if(request.f("CertUsage"))
            {
                if(request.e())
                {
                    return select == null ? "" : select.Jq();
                }else{
                    if(select != null){
                        bool wasWritable = select.a();
                        try
                        {
                            select.C(true);
                            select.h(request.v());
                        }
                        finally
                        {
                            select.C(wasWritable);
                        }
                    }
                }
            }
            else if(request.f("SubjectAltNames"))
            {
                if(request.e())
                {
                    return select == null ? "" : select.Sg();
                }
                else
                {
                    if(select != null)
                    {
                        bool wasWritable = select.a();
                        try
                        {
                            select.C(true);
                            select.P(request.v());
                        }
                        finally
                        {
                            select.C(wasWritable);
                        }
                    }
                }
            }
            else if(request.f("CertIsGenerated")
                && request.e())
            {
                return (select != null && select.JC())
                    + "";
            }
            else if(request.f("ExportedCert"))
            {
                // Answers gets and sets alike with the last exported bytes; when
                // CryptoHelper.Ok(exportedCert) holds, the bytes go through CryptoHelper.Q(8, ...)
                // first.
                return
                    CryptoHelper.ON((CryptoHelper.Ok((exportedCert))
                            ? CryptoHelper.Q(8,(exportedCert)) : (exportedCert)));
            }
            else if(request.f("CACertFilePaths"))
            {
                if(request.e())
                {
                    return caCertFilePaths;
                }
                else
                {
                    caCertFilePaths = request.C();
                }
            }
            else 
            {
                // Names not handled here are passed to the base class, whose result is returned as
                // is.
                return base.GetOrSetSetting(request);
            }
            // Reached after every set handled above and after a get that found no value.
            return "";
        }

        internal void LoadCertificate(string certificate)
        {
            // Wraps the string in a new CertificateEntry and selects it through SetCertificate, so
            // sel is refreshed as well.
            SetCertificate(new CertificateEntry(certificate));
        }

        internal void ExportCertificateFile(string fileName)
        {
            if(select == null)
            {
                string message = @"A certificate must be specified prior to this operation.";
                throw new CertificateException(272, message);
            }

            string format = "";
            // Only the first element chooses the format, upper-cased, so "pem" and "PEM" behave
            // the same; an empty array gives "" and is treated like PEM.
            if(outputFormat.Length > 0)
                format = outputFormat[0].ToUpper();
            byte[] data = CertificateStoreBase.vw;

            switch (format)
            {
            case "OPENSSHPUBLICKEY":
            case "SSH2PUBLICKEY":
                tl keyWriter = new tl();
                // JV() 1 writes the "ssh-rsa" name and two key fields from the IRecordFilter cast;
                // 2 writes an empty name and four fields from the IRecordWriter cast. Any other
                // value writes nothing.
                if(select.JV() == 1)
                {
                    keyWriter.FR("ssh-rsa");
                    IRecordFilter rsaKey = (IRecordFilter) select.Jn();
                    keyWriter.FE(rsaKey.mI().ST());
                    keyWriter.FE(rsaKey.mL().ST());
                }
                else if(select.JV() == 2)
                {
                    keyWriter.FR("");
                    IRecordWriter dssKey = (IRecordWriter) select.Jn();
                    keyWriter.FE(dssKey.cK().mD().ST());
                    keyWriter.FE(dssKey.cK().mN().ST());
                    keyWriter.FE(dssKey.cK().mz().ST());
                    keyWriter.FE(dssKey.cF().ST());
                }

                if(format == "SSH2PUBLICKEY")
                {
                    // Column width defaults to 72; with outputFormat {"SSH2PUBLICKEY", "64"} it
                    // becomes 64, and a second element that is not a number makes int.Parse throw.
                    int cColsPerLine = 72;
                    if(outputFormat.Length > 1)
                        cColsPerLine = int.Parse(outputFormat[1]);
                    data = CryptoHelper.A(
                        keyWriter.o()
                        , "SSH2 PUBLIC KEY"
                        , 4
                        , cColsPerLine
                        , comment);
                }
                else
                {
                    // Builds one OpenSSH-style line: type prefix, then the encoded key with CRLF
                    // removed, then " " and the comment if one is set. With comment "ops" this
                    // gives "ssh-rsa <key> ops"; an unknown key type leaves the prefix empty.
                    string line = "";
                    if(select.JV() == 1)
                    {
                        line = "ssh-rsa ";
                    }
                    else if(select.JV() == 2)
                    {
                        line = "ssh-dsa ";
                    }

                    line += CryptoHelper.OP(CryptoHelper.q(keyWriter.o()
                    ))
                        .Replace("\r\n", "");

                    if(comment.Length > 0)
                    {
                        line = line + " " + comment;
                    }

                    data = CryptoHelper.OF(line);
                }
                break;
            case "XML":
                data = select.Sb();
                break;
            case "P7B":
                data = select.SW();
                break;
            case "PEM":
            case "":                
                data = select.Sp();
                break;
            default:
                // Unsupported formats throw error 202 before any file is opened.
                string message = string.Format(
                    "CertificateOutputFormat \"{0}\" not supported."
                    , format);
                throw new CertificateException(202, message);
            }

            df file = null;
            try
            {
                try
                {
                    file = new df(fileName);
                    file.xK(data);
                }
                catch(CertificateException)
                {
                    // A CertificateException thrown before file was assigned becomes 303; one
                    // thrown after the constructor succeeded becomes 305.
                    if(file == null)
                        throw new CertificateException(303,
                            "Can't open certificate file.");
                    throw new CertificateException(305,
                        "Can't read from certificate file.");
                }
            }
            finally
            {
                // file.H() runs whenever the constructor succeeded, even if the write threw.
                if(file != null)
                    file.H();
            }
        }

        internal void CreateCertificate(string subjectName, int serialNumber)
        {
            // The store is opened with the current storeType, storeName and secret; store.EB()
            // sits in finally so it runs even if K throws.
            IStoreProvider store = OpenStore();
            try
            {
                // select.y() is read before select is replaced below; with no selected certificate
                // null is passed.
                store.K(
                    subjectName
                    , serialNumber
                    , validityOffset
                    , validityDays
                    , null
                    , select == null ? null : select.y()
                    , GetCertStore()
                    , providerName
                    , keyLength
                    , signatureAlgorithm);
            } 
            finally
            {
                store.EB();
            }
            // After K succeeds, select points to a new entry built from the store settings and the
            // subject name rather than to anything K returns; sel is not refreshed.
            select = new CertificateEntry(
                storeType
                , storeName
                , secret
                , subjectName);
        }

        internal void InstallCertificate(string subjectName, int serialNumber)
        {
            IStoreProvider store = OpenStore();
            try
            {
                // Same sequence as CreateCertificate except the selected entry itself goes in the
                // fifth argument and null in the sixth.
                store.x(
                    subjectName
                    , serialNumber
                    , validityOffset
                    , validityDays
                    , select
                    , null
                    , GetCertStore()
                    , providerName
                    , keyLength
                    , signatureAlgorithm);
            } 
            finally
            {
                store.EB();
            }
            select = new CertificateEntry(
                storeType
                , storeName
                , secret
                , subjectName);
        }

        internal void DeleteCertificate()
        {
            // Requires a selected certificate; otherwise error 272.
            if(select == null)
            {
                string message = @"A certificate must be specified prior to this operation.";
                throw new CertificateException(272, message);
            }
            select.q();

            // Clears select only; because SetCertificate(null) skips the collection update, sel
            // still holds the deleted certificate's collection.
            SetCertificate(null);
        }

        internal void ImportCertificateWithAction(String certificate, String password, String subjectName)
        {
            // importCertAction from settings is the last argument; store.EB() runs in finally
            // whether or not j throws.
            IStoreProvider store = OpenStore();
            try
            {
                store.j(
                    certificate
                    , password
                    , subjectName
                    , importCertAction);
            }
            finally
            {
                store.EB();
            }
        }

        internal void ExportCertificate(String fileName, String password)
        {
            // exportedCert is updated before the file step, so the ExportedCert setting holds the
            // bytes even when no file is written.
            exportedCert = ExportCertificateBytes(password);
            try
            {
                // The file is written only when CryptoHelper.GO(fileName) is false; any write
                // failure is rethrown as error 288 with the inner message.
                if(!CryptoHelper.GO(fileName))
                    File.WriteAllBytes(fileName,exportedCert);
            }
            catch(Exception e)
            {
                string message = "Cannot export certificate: " + CertificateException.o(e);
                throw new CertificateException(288, message);
            }
        }

        internal void CreateKeyContainer(String containerName)
        {
            // ProviderTypeFromName may change the local cspName copy, which is then used for every
            // call below; providerName itself stays unchanged.
            string cspName = providerName;
            uint providerType = CryptoProvider.ProviderTypeFromName(ref cspName);
            if(UsesManagedApi())
            {
                IntPtr cpHnd = IntPtr.Zero;
                IntPtr keyHnd = IntPtr.Zero;
                // Native branch: open the keyset with flags 0, and if that fails retry with flag
                // 8, which creates it; a second failure throws 221 with the system error text.
                try
                {
                    // First, try to open the existing keyset.
                    if(!nsoftware.Sys.Internal.Public.WinSSL.CryptAcquireContext.Invoke(
                        ref cpHnd
                        , containerName
                        , cspName
                        , providerType
                        , 0u
                        ))
                    {
                        // If it doesn't exist, try to create it    
                        if(!nsoftware.Sys.Internal.Public.WinSSL.CryptAcquireContext.Invoke(
                            ref cpHnd
                            , containerName
                            , cspName
                            , providerType
                            , 8u
                            ))
                        {
                            string message = string.Format(
                                "Could not create new keyset: {0}"
                                , nsoftware.Sys.Internal.Public.NSSystem.FormatLastError());
                            throw new CertificateException(221, message);
                        }
                    }
                    // test for the existance of a key already...
                    if(nsoftware.Sys.Internal.Public.WinSSL.CryptGetUserKey.Invoke(
                        cpHnd
                        , keyType
                        ,
                        ref keyHnd
                        ))
                    {
                        // key already exists. delete the key if replace key is true
                        // and continue on... else return an exception
                        if(replaceKey)
                        {
                            // Deletes the whole container and carries on to CryptGenKey with the
                            // context acquired earlier.
                            DeleteKeyContainer(containerName);
                        }
                        else
                        {
                            string message = "Could not generate key: a key with that name already exists.";
                            throw new CertificateException(221, message);
                        }
                    }

                    // Flags put the key size in the high 16 bits and set bit 1 (exportable):
                    // keyLength 2048 gives 2048 << 16 | 1 = 0x08000001.
                    if(!nsoftware.Sys.Internal.Public.WinSSL.CryptGenKey.Invoke(
                        cpHnd
                        , keyType
                        , (uint)(keyLength << 16 | 1)
                        ,
                        ref keyHnd
                        ))
                    {
                        string message = nsoftware.Sys.Internal.Public.NSSystem.FormatLastError();
                        throw new CertificateException(222,
                            "Could not generate key: " + message);
                    }
                }
                finally
                {
                    // Context and key handles are released in finally on every path; each stays
                    // IntPtr.Zero if it was never obtained.
                    if(cpHnd != IntPtr.Zero)
                    {
                        nsoftware.Sys.Internal.Public.WinSSL.CryptReleaseContext.Invoke(
                            cpHnd
                            , 0u);
                    }
                    if(keyHnd != IntPtr.Zero)
                    {
                        nsoftware.Sys.Internal.Public.WinSSL.CryptDestroyKey.Invoke(keyHnd);
                    }
                }
            }
            else
            {
                // Create a new CSP object whith the given container name.
                CspKeyContainerInfo containerInfo = new CspKeyContainerInfo(
                    new CspParameters((int)providerType, cspName, containerName));

                // test for the existance of a key already...
                if(containerInfo.Accessible)
                {
                    // key already exists. delete the key if replace key is true
                    // and continue on... else return an exception
                    if(replaceKey)
                    {
                        DeleteKeyContainer(containerName);
                    }
                    else
                    {
                        string message = "Could not generate key: a key with that name already exists.";
                        throw new CertificateException(221, message);
                    }
                }

                CspParameters parameters = new CspParameters((int)providerType, cspName, containerName);
                parameters.KeyNumber = keyType;

                // Constructing the provider with a named container makes the CSP generate and
                // persist a keyLength-bit key of key spec keyType there; the object is not used
                // afterwards.
                RSACryptoServiceProvider csp = new RSACryptoServiceProvider(
                    keyLength
                    , parameters);
            }
        }

        internal void DeleteKeyContainer(String containerName)
        {
            string cspName = providerName;
            uint providerType = CryptoProvider.ProviderTypeFromName(ref cspName);
            if(UsesManagedApi())
            {
                IntPtr cpHnd = IntPtr.Zero;
                try
                {
                    // In CryptoAPI, acquiring a context with flag 16 deletes the named keyset;
                    // failure throws 221.
                    if(!nsoftware.Sys.Internal.Public.WinSSL.CryptAcquireContext.Invoke(
                        ref cpHnd
                        , containerName
                        , cspName
                        , providerType
                        , 16u
                        ))
                        throw new CertificateException(221,
                            "Could not delete keyset.");
                }
                finally
                {
                    if(cpHnd != IntPtr.Zero)
                    {
                        nsoftware.Sys.Internal.Public.WinSSL.CryptReleaseContext.Invoke(
                            cpHnd
                            , 0u);
                    }
                }
            }
            else
            {
                // Create a new CSP object with the given container name.
                RSACryptoServiceProvider csp = new RSACryptoServiceProvider(
                    new CspParameters(
                        (int)providerType
                        , cspName
                        , containerName)
                        );
                
                // Turning off persistence and then calling Clear removes the container's key from
                // the CSP.
                csp.PersistKeyInCsp = false;
                csp.Clear();
            }
        }

        internal string CreateCertificateRequest(String subjectName, String containerName)
        {
            // Native branch: get the container's key, creating the container if the first attempt
            // throws; a failure in the retry propagates unchanged.
            if(UsesManagedApi())
            {
                ByteBuffer requestBuffer = new ByteBuffer();

                nsoftware.Sys.Internal.Public.CAPIBlob subjectBlob = new nsoftware.Sys.Internal.Public.CAPIBlob();
                CryptoProvider cryptoProvider = new CryptoProvider();
                try
                {
                    cryptoProvider.AcquireNamed(
                        providerName
                        , containerName);
                    cryptoProvider.GetUserKey(keyType);
                }
                catch
                {
                    CreateKeyContainer(containerName);
                    cryptoProvider.AcquireNamed(
                        providerName
                        , containerName);
                    cryptoProvider.GetUserKey(keyType);
                }
                try
                {
                    // The subject text is encoded by CAPIBlob; a failure is rethrown as error 283.
                    subjectBlob.EncodeName(subjectName);
                }
                catch(nsoftware.Sys.Internal.Public.NSSystemException ex)
                {
                    throw new CertificateException(ex, 283, ex.Message);
                }
                
                nsoftware.Sys.Internal.Public.CERT_REQUEST_INFO requestInfo =
                    new nsoftware.Sys.Internal.Public.CERT_REQUEST_INFO();
                requestInfo.Subject = subjectBlob.GetBlob();
                requestInfo.cAttribute = 0; /* don't need a ptr because cAttribute is zero */
                requestInfo.dwVersion = 0;

                // A fixed 1000-byte limit is passed for the public key info; failures become error
                // 283.
                int publicKeyInfoSize = 1000; // assume space is enough
                try
                {
                    nsoftware.Sys.Internal.Public.CertMgrLib.CryptExportPublicKeyInfo(
                        publicKeyInfoSize
                        , cryptoProvider.GetProviderHandle()
                        , keyType
                        ,
                        ref requestInfo.SubjectPublicKeyInfo);

                }
                catch(nsoftware.Sys.Internal.Public.NSSystemException ex)
                {
                    throw new CertificateException(ex, 283, ex.Message);
                }

                // get the signature algorithm object id
                byte[] algorithmOid = CryptoHelper.OF(Se.Qb
                    (GetSignatureAlgorithm()) +
                    '\0');

                // encodedLength starts as the 2000-byte buffer size and is set by ref to the bytes
                // written; CryptoHelper.o then keeps only that many bytes.
                int encodedLength = 2000;
                byte[] encoded = new byte[encodedLength];
                try
                {
                    nsoftware.Sys.Internal.Public.CertMgrLib.CryptSignAndEncodeCertificate(
                        cryptoProvider.GetProviderHandle()
                        , keyType
                        ,
                        algorithmOid
                        , requestInfo
                        , encoded
                        ,
                        ref encodedLength
                        );
                }

                catch(nsoftware.Sys.Internal.Public.NSSystemException ex)
                {
                    throw new CertificateException(ex, CertificateStoreBase.O, ex.Message);
                }

                encoded = CryptoHelper.o(encoded, 0, encodedLength);

                // The request bytes are wrapped with the "NEW CERTIFICATE REQUEST" label, and the
                // buffer's contents are returned as text.
                requestBuffer.C(CryptoHelper.e(encoded, 
                    "NEW CERTIFICATE REQUEST" 
                    ));

                return CryptoHelper.OP(requestBuffer.P());
            }
            else
            {
                // Managed branch: the request is assembled field by field and signed with
                // RSACryptoServiceProvider, so the container must already hold a key; a missing
                // one throws 221 and is not created here.
                string cspName = providerName;
                uint providerType = CryptoProvider.ProviderTypeFromName(ref cspName);

                // Create a new CSP object whith the given container name.
                CspKeyContainerInfo containerInfo = new CspKeyContainerInfo(
                    new CspParameters((int)providerType, cspName, containerName));

                if(!containerInfo.Accessible)
                {
                    // key does not exist.
                    string message = 
                        "Could not find key: a key with that name does not exist.";
                    throw new CertificateException(221, message);
                }

                // Create the RSA crypto service provider.
                RSACryptoServiceProvider rsa = 
                    new RSACryptoServiceProvider(
                    new CspParameters((int)providerType, cspName, containerName)
                    {KeyNumber = keyType});
                // false exports only the public modulus and exponent.
                RSAParameters publicKey = rsa.ExportParameters(
                    false); // just the public key

                Vm keyStructure = new Vm();
                keyStructure.L.ajv =
                    new BigIntegerValue(1,
                        publicKey.Modulus).ST();
                keyStructure.g.ajv =
                    new BigIntegerValue(1,
                            publicKey.Exponent
                        ).ST();
                // The encoded key goes into a bit string whose first byte holds the count of
                // unused bits, left at 0; a 270-byte key gives a 271-byte array.
                byte[] encodedKey = keyStructure.f();
                // the leading byte holds the unused bit count
                byte[] keyBits = new byte[encodedKey.Length + 1];
                Array.Copy(encodedKey, 0, keyBits, 1, encodedKey.Length);
                
                fJ certRequest = new fJ();
                certRequest.v.u.Q =
                    Se.w(subjectName);
                // 1.2.840.113549.1.1.1 is the rsaEncryption algorithm identifier for the public
                // key.
                certRequest.v.s.bnm.C.E =
                    "1.2.840.113549.1.1.1";
                certRequest.v.s.U.ajv =
                    keyBits;

                DerReader extensions = null;
                // Each entry of the selected collection sel becomes one extension built from its
                // name and data; the extensions container is created only when the first extension
                // is added.
                for (int i = 0; i < sel.U(); i++)
                {
                    StoredValue attr = (StoredValue) sel[i];
                    DerReader ext = new DerReader();
                    ext.NA();
                    ext.NJ(attr.GetName());
                    ext.Nc(attr.GetData());
                    if(extensions == null)
                    {
                        extensions = new DerReader();
                        extensions.NA();
                    }
                    extensions.NU(ext);
                }
                if(!CryptoHelper.GO(requestSubjectAltNames))
                {
                    Gm altNames = Se.QY(requestSubjectAltNames);
                    DerReader ext = new DerReader();
                    ext.NA();
                    ext.NJ("2.5.29.17");
                    ext.Nc(
                        ((yJ) altNames).f());
                    if(extensions == null)
                    {
                        extensions = new DerReader();
                        extensions.NA();
                    }
                    extensions.NU(ext);
                }
                // When any extension was built, all of them go into one PKCS#9 extensionRequest
                // attribute (1.2.840.113549.1.9.14); otherwise the request has no attributes.
                if(extensions != null)
                {
                    be attribute = new be();
                    yl attributeValues = new yl();
                    attributeValues.n(
                        extensions.Nd());
                    attribute.T.E = "1.2.840.113549.1.9.14";
                    attribute.o.l(attributeValues);
                    certRequest.v.bnt.l(
                        attribute);
                }
                // The signature algorithm identifier is set before signing; SignData then signs
                // the encoded request info with the algorithm named by GetSignatureAlgorithm.
                certRequest.H.C.E = Se.Qb(GetSignatureAlgorithm());

                encodedKey = rsa.SignData(certRequest.v.f()
                    , GetSignatureAlgorithm());

                // the leading byte holds the unused bit count
                byte[] signatureBits = new byte[encodedKey.Length + 1];
                // The signature also gets a leading zero unused-bits byte before it goes into the
                // request.
                Array.Copy(encodedKey, 0, signatureBits, 1, encodedKey.Length);
                certRequest.j.ajv = signatureBits;

                byte[] srcbyte = certRequest.f();
                return CryptoHelper.OP(
                    CryptoHelper.e(
                        srcbyte
                        , "NEW CERTIFICATE REQUEST"
                        ));
            }
        }

        internal string DecodeCertificate(byte[] data, long options)
        {
            // Uses the selected certificate's own store, so a certificate must be selected first.
            IStoreProvider store = select.n();
            string result = store.u(
                data
                , options
                , validityOffset
                , validityDays
                , signatureAlgorithm);
            return result;
        }

        internal string ImportCertificateFromFile(String fileName)
        {
            string[] results = new string[1];
            // Se.a returns the new selection and puts a second result in results[0], which is
            // returned; sel is not updated.
            select = Se.a(fileName, results);
            string result = results[0];
            return result;
        }

        internal void ImportPkcs7Data(byte[] data, String password)
        {
            IStoreProvider store = OpenStore();
            // PEM-armored PKCS7 input, as detected by ByteBuffer.O against the "-----BEGIN
            // PKCS7-----" header, is first converted through eH; other input goes to the store
            // unchanged.
            if(ByteBuffer.O(
                data
                , CryptoHelper.Ob(
                    "-----BEGIN PKCS7-----"))
            )
            {
                eH converter = new eH();
                converter.A(
                    12
                    , data
                    , "");
                data = converter.q();
            }
            try
            {
                // providerName and keyType from this manager are handed to the import; store.EB()
                // runs in finally.
                store.Q(
                    data
                    , password
                    , providerName
                    , keyType);
            }
            finally
            {
                store.EB();
            }
        }

        internal String ListKeyContainers()
        {
            if(UsesManagedApi())
            {
                // Enumerates with a verify-only context (0xF0000000, CRYPT_VERIFYCONTEXT). The
                // first call uses flag 1 (CRYPT_FIRST), later calls use 0 to continue, and the
                // loop ends when CryptGetProvParam returns false.
                uint contextFlags = 0xF0000000u;
                uint enumFlags = 1u;
                byte[] buffer = new byte[1000];
                // One byte is held back from the reported capacity; the length is reset after
                // every call because CryptGetProvParam overwrites it with the size it returned.
                int bufferLength = buffer.Length - 1;

                output = new StringWriter();

                CryptoProvider enumProvider = new CryptoProvider();
                enumProvider.AcquireContext(
                    providerName
                    , null
                    , contextFlags);
                string containerName = "";
                while (
                    nsoftware.Sys.Internal.Public.WinSSL.CryptGetProvParam.Invoke(
                        enumProvider.GetProviderHandle() // hCryptProv
                        ,
                        2u // Enumerate keysets
                        , buffer
                        , ref bufferLength
                        , enumFlags))
                {
                    base.h();
                    enumFlags = 0u;
                    containerName = ReadNullTerminated(buffer);
                    bufferLength = buffer.Length - 1;
                    CryptoProvider keyProvider = new CryptoProvider();
                    try
                    {
                        // Each container is opened by name, and key specs 1 and 2 are written
                        // separately, so a container with both keys gives two rows.
                        keyProvider.AcquireContext(
                            providerName
                            , containerName
                            , 0u);
                        WriteKeyInfo(
                            keyProvider
                            ,
                            1
                            , containerName);
                        WriteKeyInfo(
                            keyProvider
                            ,
                            2
                            , containerName);
                    }
                    catch
                    {
                        // If the container cannot be opened or read, one row is still written with
                        // key spec 0, empty algorithm and 0 bits.
                        WriteKeyList(
                            containerName
                            , 0
                            , ""
                            , 0);
                    }
                }
                return output.ToString();
            }
            else
            {
                // The non-native path throws error 702, naming the platform text from Hf.y().
                string message = "Functionality not available on " + Hf.y() + ".";
                throw new CertificateException(702, message);
            }
        }

        private string ReadNullTerminated(byte[] buffer)
        {
            // The name's length comes from ByteBuffer.n searching the buffer for a single zero
            // byte; those bytes are turned into text.
            byte[] terminator = new byte[1];
            int length = ByteBuffer.n(buffer, terminator);
            string text = CryptoHelper.A(buffer, 0, length);
            
            return text;
        }

        internal void WriteKeyInfo(CryptoProvider cryptoProvider, int keySpec, string containerName)
        {
            int keyBits;
            byte[] buffer;

            /* size needed to contain field value */
            int bufferLength;
            string algorithm;
            // Writes nothing unless a key of this spec exists and its handle is non-zero.
            if(cryptoProvider.TryGetUserKey(
                keySpec)
                && cryptoProvider.GetKeyHandle() != IntPtr.Zero)
            {
                keyBits = 0;
                buffer = new byte[1000];
                bufferLength = buffer.Length;
                algorithm = "";
                // Parameter 7 asks for the key's algorithm; the result is looked up as an OID key
                // (3) and turned into a name by TransAlg. If the call fails, algorithm stays "".
                if(nsoftware.Sys.Internal.Public.WinSSL.CryptGetKeyParam.Invoke(
                    cryptoProvider.GetKeyHandle() // HCRYPTKEY hKey
                    ,
                    7u // Get the OID of the algorithm of this key
                    , buffer
                    ,
                    ref bufferLength // Length in buffer
                    ,
                    0u
                    ))
                {
                    algorithm = nsoftware.Sys.Internal.Public.CertLib.TransAlg(
                        nsoftware.Sys.Internal.Public.WinSSL.CryptFindOIDInfoReturnString(
                            3u
                            , /* CRYPT_OID_INFO_OID_KEY */
                            buffer
                            // OID VALUE From previous GetKeyParam
                            , 0));
                }
                // Parameter 9 returns the key length as a 32-bit integer in the first four bytes:
                // 00 08 00 00 reads as 2048 on a little-endian host. If the call fails, keyBits
                // stays 0.
                if(nsoftware.Sys.Internal.Public.WinSSL.CryptGetKeyParam.Invoke(
                    cryptoProvider.GetKeyHandle() // HCRYPTKEY hKey
                    ,
                    9u // Get the length of this key
                    , buffer
                    ,
                    ref bufferLength // Length in buffer
                    ,
                    0u
                    ))
                {
                    keyBits = System.BitConverter.ToInt32(buffer, 0);
                }
                WriteKeyList(
                    containerName
                    , keySpec
                    , algorithm
                    , keyBits);
            }
        }

        internal void Reset()
        {
            // Resets only what InitializeDefaults touches; key length, validity, provider,
            // formats, replaceKey, importCertAction and CA paths keep their current values.
            InitializeDefaults();
        }

        private void InitializeDefaults()
        {
            reservedText = "";
            publicExponent = 65537;
            keyType = 1;

            // Clears select; sel keeps its old value because SetCertificate skips null.
            SetCertificate(null);

            storeType = 0;
            storeName = CryptoHelper.OF(
             "MY");

            secret = "";
            reservedValue = "";
            subject = "";

            // Seeds the encrypted password from the current tick count, so each construction and
            // Reset gets a different value.
            SetEncryptedPassword(System.DateTime.Now.Ticks + "");
        }

        /// <summary>
        /// List of the current user's store names, one per line.
        /// </summary>
        internal string ListCurrentUserStores()
        {
            // output must be replaced before enumeration because the callback writes each store
            // name to it.
            output = new StringWriter();
            if(UsesManagedApi())
            {
                // Native enumeration calls StoreNameCallbackHandlerMethod once per store; on
                // failure the error is rethrown as 279 with the system error text.
                if(!nsoftware.Sys.Internal.Public.WinSSL.CertEnumSystemStore(
                    CertificateStoreBase.f
                    ,
                    IntPtr.Zero
                    ,
                    IntPtr.Zero
                    ,
                    storeEnumCallback))
                {
                    base.h();
                    string message = string.Format(
                        "Error enumerating certificate stores: {0}"
                        , nsoftware.Sys.Internal.Public.NSSystem.FormatLastError());
                    throw new CertificateException(279, message);
                }
            }
            else
            {
                // Without native support, store names come from the registry subkeys under
                // HKEY_CURRENT_USER.
                EnumerateCertStoresInRegistry(
                    Registry.CurrentUser);
            }

            return output.ToString();
        }

        internal string ListMachineStores()
        {
            output = new StringWriter();
            if(UsesManagedApi())
            {
                // 131072 (0x20000) is the CryptoAPI local-machine system-store location; otherwise
                // this matches ListCurrentUserStores.
                if(!nsoftware.Sys.Internal.Public.WinSSL.CertEnumSystemStore(
                    131072
                    ,
                    IntPtr.Zero
                    ,
                    IntPtr.Zero
                    ,
                    storeEnumCallback))
                {
                    base.h();
                    string message = string.Format(
                        "Error enumerating certificate stores: {0}"
                        , nsoftware.Sys.Internal.Public.NSSystem.FormatLastError());
                    throw new CertificateException(279, message);
                }
            }
            else
            {
                EnumerateCertStoresInRegistry(
                    Registry.LocalMachine);
            }

            return output.ToString();
        }

        private void EnumerateCertStoresInRegistry(
            RegistryKey root
            )
        {
            RegistryKey systemCertificates = root.OpenSubKey(
                SYSTEM_CERTIFICATES_REGISTRY_KEY
                );

            // A missing SystemCertificates key leaves output empty.
            if (systemCertificates == null)
                return;


            string[] storeNames = systemCertificates.GetSubKeyNames();
            for(int i = 0; i < storeNames.Length; i++)
            {
                // Each subkey name is passed through CryptoHelper.OD before it is reported.
                string name = CryptoHelper.OD(storeNames[i]);

                WriteStoreName(
                    name);
            }
        }

        private string EncodeRDN(
            string name)
        {
            /* Takes zxx=yyy,zxx=yyy,etc and 
                        encodes the commas */
            string encoded =
                CryptoHelper.Xe(
                    CryptoHelper.d(
                        name
                        , ","
                        , true
                        , false)
                    , ","
                    );
            return encoded;
        }

        /// <summary>
        /// Returns a list of the certificates in the current store, one per line.
        /// </summary>
        internal String ListCertificates()
        {
            // output is replaced before Eg runs, so anything written during that call goes into a
            // fresh buffer, which is returned after the store is released.
            output = new StringWriter();
            IStoreProvider store = OpenStore();
            try
            {
                store.Eg(this);
            } 
            finally
            {
                store.EB();
            }
            return output.ToString();
        }

        private IStoreProvider OpenStore()
        {
            IStoreProvider store = null;
            // Checked in this order: 11 or 12 always use eI's sibling eH, even with native
            // support; otherwise native support uses Rx for every type. Without it, 0 or 1 use RZ,
            // 6 and up use eI, 2 or 3 use ey, and anything else (4, 5, negatives) throws 271. For
            // example, type 7 gives Rx with native support and eI without.
            if(storeType == 11
                || storeType == 12)
            {
                store = new eH();
            }
            else if(UsesManagedApi())
            {
                store = new Rx();
            }
            else if(storeType == 0
                || storeType == 1)
            {
                store = new RZ();
            }
            else if(storeType >= 6)
            {
                store = new eI();
            }
            else if(storeType == 3
                || storeType == 2
                )
            {
                store = new ey();
            }
            else
            {
                string message = @"Store type not supported.";
                throw new CertificateException(271, message);
            }

            // Every store is opened with the same type, name bytes and secret; callers release it
            // with EB.
            store.A(
                storeType
                , storeName
                , secret);

            return store;
        }

        internal void GetTrustStatus(
            ref int errorStatus
            , ref int infoStatus)
        {
            IntPtr chainContext = IntPtr.Zero;
            // A zero chain handle from the selected certificate leaves both ref values as they
            // were.
            IntPtr hChain = select.Jr();
            if (hChain != IntPtr.Zero)
            {
                try
                {
                    chainContext = nsoftware.Sys.Internal.Public.CertMgrLib.GetChainContext(
                        hChain);


                    nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS
                        status;
                    status = nsoftware.Sys.Internal.Public.CertMgrLib.GetTrustStatus(
                        chainContext);
                    errorStatus = status.dwErrorStatus;
                    infoStatus = status.dwInfoStatus;
                }
                catch(nsoftware.Sys.Internal.Public.NSSystemException ex)
                {
                    throw new CertificateException(ex, 274, ex.Message);
                }
                finally
                {
                    // The chain context is freed in finally whether the trust query succeeded or
                    // threw; failures become error 274.
                    if(chainContext != IntPtr.Zero)
                        nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateChain(
                            chainContext);
                }
            }
        }

        internal int EvaluateClientTrust(byte[][] chain)
        {
            int result = nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(chain);
            return result;
        }

        internal bool IsCoreFoundationAvailable()
        {
            bool available = nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
            return available;
        }

        internal string ValidateCertificateChain()
        {
            // Requires a selected certificate; otherwise error 272 before output is replaced.
            if(select == null)
            {
                string message = "A certificate must be specified prior to this operation.";
                throw new CertificateException(272, message);
            }

            output = new StringWriter();
            int errorStatus = 0;
            int infoStatus = 0;

            CertificateEntry[] chain = select.SJ();
            if(UsesManagedApi())
            {
                GetTrustStatus(
                    ref errorStatus
                    ,
                    ref infoStatus);
            }
            else
            {
                // Non-native path: the status starts at the nonzero value 32 and becomes 0 only
                // when one of the checks below succeeds.
                errorStatus = 32;
                // CoreFoundation is preferred when available; Unix uses the CA bundle files;
                // everything else falls back to the Root and CA stores further down.
                if (CertificateStoreBase.n && (IsCoreFoundationAvailable() || Environment.OSVersion.Platform == PlatformID.Unix))
                {
                    if (IsCoreFoundationAvailable())
                    {
                        // get an array of all the certificates in the chain
                        byte[][] encodedChain = new byte[chain.Length][];
                        // Every certificate in the chain is encoded and passed to the platform
                        // trust evaluator in chain order.
                        for (int i = 0; i < chain.Length; i++)
                        {
                            encodedChain[i] = chain[i].SH();
                        }
                        // call the evaluator
                        int trustResult = EvaluateClientTrust(encodedChain);
                        // a good trust result is 1 (kSecTrustResultUnspecified)
                        // or 4 (kSecTrustResultProceed). everything else is a problem
                        switch(trustResult)
                        {
                            case 1:
                            case 4:
                                errorStatus = 0;
                                break;
                            default:
                                errorStatus = trustResult;
                                break;
                        }
                    }
                    else if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        // Look the chain up in the configured CA certificate files.
                        if (caCertFilePaths != null)
                        {
                            // Bundle files are tried in the listed order, and the first file that
                            // matches any certificate in the chain stops the search.
                            foreach (string path in caCertFilePaths.Split(';'))
                            {
                                NQ caFile = new NQ(path);
                                if (!caFile.J())
                                {
                                    continue;
                                }

                                eI caStore = null;
                                // Synchronize the cache
                                lock (storeCache)
                                {
                                    // Lets see if we can reuse a cached store.
                                    if (storeCache.ContainsKey(path))
                                    {
                                        // A cached store is reused only if the stamp from
                                        // caFile.d() still equals the one saved when it was
                                        // parsed; otherwise the file is parsed again and the entry
                                        // replaced.
                                        StoreCacheEntry entry = (StoreCacheEntry)storeCache[path];
                                        if (entry.Ticks == caFile.d())
                                        {
                                            caStore = entry.Store;
                                        }
                                    }

                                    // We need to cache the store.
                                    if (caStore == null)
                                    {
                                        caStore = new eI();

                                        // Read from the file.
                                        caStore.A(6, CryptoHelper.OA(path), null); 
                                        
                                        StoreCacheEntry entry = new StoreCacheEntry();
                                        entry.Store = caStore;
                                        entry.Ticks = caFile.d();

                                        if (storeCache.ContainsKey(path))
                                            storeCache[path] = entry;
                                        else
                                            storeCache.Add(path, entry);                                        
                                    }
                                } // lock

                                // Iterate backwards through the chain, starting with the root.
                                for (int i = chain.Length - 1; i >= 0; i--)
                                {
                                    // Try to find the certificate by serial number.
                                    CertificateEntry cert = chain[i];
                                    // Walks the chain from its last entry toward the leaf. Each
                                    // certificate is looked up by serial number, then by key
                                    // identifier, and the result counts only if the found entry's
                                    // v() is non-empty and the encoded certificate matches. Lookup
                                    // exceptions are ignored.
                                    ew bySerial = null;
                                    try
                                    {
                                        bySerial = caStore.I(cert.SE(), CertificateStoreBase.vw);
                                    }
                                    catch
                                    {
                                    }

                                    if (bySerial != null && !string.IsNullOrEmpty(bySerial.v()) && ByteBuffer.h(cert.SH(), bySerial.i()))
                                    {
                                        errorStatus = 0;
                                        break;
                                    }

                                    // Try to find the certificate by subject key identifier.
                                    ew byKeyId = null;
                                    try
                                    {
                                        byKeyId = caStore.I(cert.Sr(), CertificateStoreBase.vw);
                                    }
                                    catch
                                    {
                                    }

                                    if (byKeyId != null && !string.IsNullOrEmpty(byKeyId.v()) && Se.O(cert.SH(), byKeyId.i()))
                                    {
                                        errorStatus = 0;
                                        break;
                                    }
                                }

                                // Stops checking further bundle files once a match set the status
                                // to 0.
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
                    // Try to find the root or ca certificate based on issuer DN
                    // and exit when an entry is found with the right serial number
                    CertificateEntry cert = chain[chain.Length - 1];
                    // Fallback: only the last certificate in the chain is looked for, in "Root"
                    // and then "CA"; this needs a non-empty chain.
                    RZ store = new RZ();
                    string[] certTypes = new string[] { "Root", "CA" };
                    for (int i = 0; i < certTypes.Length; i++)
                    {
                        store.A(0, CryptoHelper.OA(certTypes[i]), string.Empty);
                        try
                        {
                            try
                            {
                                ew bySerial = store.I(cert.SE(), CertificateStoreBase.vw);
                                if (bySerial != null
                                    && !string.IsNullOrEmpty(bySerial.v())
                                    && ByteBuffer.h(cert.SH(), bySerial.i()))
                                {
                                    errorStatus = 0;
                                    // break leaves the store loop, but the finally below still
                                    // runs store.EB() first; lookup exceptions are swallowed and
                                    // the next store is tried.
                                    break;
                                }

                                ew byKeyId = store.I(cert.Sr(), CertificateStoreBase.vw);
                                if (byKeyId != null
                                    && !string.IsNullOrEmpty(byKeyId.v())
                                    && Se.O(cert.SH(), byKeyId.i()))
                                {
                                    errorStatus = 0;
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }
                        finally
                        {
                            store.EB();
                        }
                    }
                }
            }
            
            // Every chain certificate is reported with the same overall error and info status.
            foreach (CertificateEntry cert in chain)
            {
                WriteCertChain(
                    cert.Sp()
                    , cert.SE()
                    , cert.Sr()
                    , cert.Jb()
                    , errorStatus
                    , infoStatus);
            }

            return output.ToString();
        }

        private byte[] ExportCertificateBytes(String password)
        {
            try
            {
                // Upper-cased first element: PKCS1 or PEM and PKCS8 return the private key
                // re-encoded with the password, an empty format or PFX/PKCS12 fall through to the
                // store export below, and anything else throws. For example {"pfx"} gives "PFX"
                // and uses the store export.
                String format = 
                    exportFormat.Length > 0 ? 
                    exportFormat[0].ToUpper() : "";
                if(format.Equals("PKCS1")
                    || format.Equals("PEM"))
                {
                    String privateKey = select.Jm();
                    return CryptoHelper.Ob(
                        Se.g(
                            privateKey,
                            password));
                }
                else if(format.Equals("PKCS8"))
                {
                    String privateKey = select.Jm();
                    return CryptoHelper.Ob(
                        Se.w(
                            privateKey,
                            password));
                }
                else if(format.Length > 0
                    && !format.Equals("PFX")
                    && !format.Equals("PKCS12"))
                {
                    throw new System.Exception
                        ("ExportFormat \"" 
                        + format 
                        + "\" not supported."
                        );
                }
            }

            catch(System.Exception ex)
            {
                // Any failure inside the try, including the unsupported-format exception, is
                // rethrown as error 288 with the inner message.
                string message = "Cannot export certificate: " + CertificateException.o(ex);
                throw new CertificateException(288, message);
            }

            // PFX/PKCS12 export goes through the selected certificate's store with the given
            // password.
            IStoreProvider store = select.n();
            return store.EN(password);
        }

    #region Event handlers
        
        private bool StoreNameCallbackHandlerMethod(
            IntPtr szStoreName
            , uint dwFlags
            , IntPtr pvReserved
            , IntPtr pvArg
            , IntPtr pvSystemStore)
        {
            // Native store names are UTF-16 strings and are read from the pointer before being
            // reported.
            string name = Marshal.PtrToStringUni(
                szStoreName);
            WriteStoreName(name);
            // The return value tells CertEnumSystemStore whether to continue; it is true only
            // while the inherited member xk is null.
            return xk == null;
        }

        internal void WriteCertChain(byte[] certificate, string serialNumber, string keyId, string subjectName, int errorStatus, int infoStatus)
        {
            if(certificateEvents != null)
                certificateEvents.FireCertChain(certificate, serialNumber, keyId, subjectName, errorStatus, infoStatus);

            // Tab-separated row with both statuses in lowercase hex: an errorStatus of 32 is
            // written as "20", and 0 as "0".
            output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}"
                , serialNumber
                , keyId
                , subjectName
                , errorStatus
                , infoStatus);
        }

        internal void WriteCertList(byte[] certificate, string first
            , string second, string third, bool hasPrivateKey)
        {
            if(certificateEvents != null)
                certificateEvents.FireCertList(certificate, first, second, third, hasPrivateKey);

            // The private-key flag is written with bool formatting, "True" or "False".
            output.WriteLine("{0}\t{1}\t{2}\t{3}", first, second, third, hasPrivateKey);
        }

        internal void WriteKeyList(string containerName, int keySpec, string algorithm, int keyBits)
        {
            if(certificateEvents != null)
                certificateEvents.FireKeyList(containerName, keySpec, algorithm, keyBits);

            // Row of container name, key spec, algorithm and bit length; failed containers show up
            // as 0, an empty algorithm and 0.
            output.WriteLine("{0}\t{1}\t{2}\t{3}", containerName, keySpec, algorithm, keyBits);
        }
           
        public override void OnError(int code, string description)
        {
            // Errors only go to the event sink; nothing is written to output.
            if(certificateEvents != null)
                certificateEvents.FireError(code, description);
        }

        internal void WriteStoreName(String name)
        { // Store name 
            // Raises the store-list event if a sink is present, then writes the name as its own
            // line.
            if(certificateEvents != null)
                certificateEvents.FireStoreList(name);

            output.WriteLine(name); 
        }
    #endregion

    #endregion
    }
}
