/*
 * Holds certificate-generation settings and a selected certificate, exposes them by name through
 * the xN option hook, and opens certificate stores to list them or to check a certificate chain.
 * ListStoreCertificates and ListCertificateChain each install a fresh output writer first.
 * ListCertificateChain then reports each chain certificate through OnChainCertificate, which
 * forwards to the optional OeJ event sink and appends a tab-separated line to that writer. The
 * writer's text is returned. Store choice depends on storeType and UseSystemStores. Without system
 * stores, chain checks use a platform trust call, CA bundle files cached across all instances, or
 * the Root and CA stores.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace lanteren {
internal sealed class CertificateManager : Onn {
    /// <summary>
    /// True only when the base-class flag Onn.y is set and this instance was not created with
    /// useManagedStores; OpenStore and ListCertificateChain branch on it.
    /// </summary>
    internal bool UseSystemStores() {
        bool system = Onn.y && !useManagedStores;
        return system;
    }
    /// <summary>
    /// Created only when the constructor runs with useManagedStores false, so it stays null on
    /// managed-store instances; it wraps OnStoreEnum.
    /// </summary>
    private WinSSL.StoreEnumCallbackDelegate storeEnumCallback;

    private void InitializeCallback() {
        storeEnumCallback = new WinSSL.StoreEnumCallbackDelegate(OnStoreEnum);
    }

    internal CertificateManager(object eventSink, object owner) : this(eventSink, owner, false) { }

    private OOu certificate = new OOu();

    private nRT certificateData = new nRT();

    private int keyLength = 1024;

    private int importCertAction = 3;

    /// <summary>
    /// ResetDefaults runs in the constructor and overwrites some of these initializers, so keyType
    /// starts as 1 and publicExponent as 65537.
    /// </summary>
    private int keyType = 0;

    private int publicExponent = 0;

    private int storeType = 0;

    private int validityDays = 365;

    private int validityOffset = 0;

    private string comment = "";

    private string subject = "";

    private string randomSeed = "";

    private string signatureAlgorithm = "SHA256";

    private string storePassword = "";

    private string issuer = "";

    private string serialNumber = "";

    private string cspName = "Microsoft Base Cryptographic Provider v1.0";

    private bool replaceKey = false;

    private byte[] storeName = Ong.HC("MY");

    private byte[] exportedCert = Onn.b;

    private string[] certificateOutputFormats = {
        "PEM"
    };

    private string[] exportFormats = {
        "PFX"
    };

    /// <summary>
    /// Semicolon-separated; ListCertificateChain splits it on ';' and skips any path the file check
    /// rejects.
    /// </summary>
    private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

    /// <summary>
    /// Replaced at the start of each List method. The On... methods write to it, so calling one
    /// before any List method throws NullReferenceException after the sink is notified.
    /// </summary>
    private System.IO.StringWriter output = null;

    private OeJ eventSink = null;

    private string requestSubjectAltNames = "";

    public bool useManagedStores = false;

    /// <summary>
    /// Static, so cached CA-bundle stores are shared by every instance; all access happens under a
    /// lock on this table.
    /// </summary>
    private static Hashtable caStoreCache = new Hashtable();

    internal CertificateManager(object eventSink, object owner, bool useManagedStores) : base(owner) {
        // A sink of any other type is ignored, and reporting goes only to the output writer.
        bool hasEvents = eventSink is OeJ;
        if (hasEvents) {
            this.eventSink = (OeJ)eventSink;
        }

        this.useManagedStores = useManagedStores;
        if (!useManagedStores) {
            InitializeCallback();
        }

        // Runs after the fields are set. It resets the certificate, store and names, and draws a
        // new seed from the clock.
        ResetDefaults();
    }

    internal void SetCertificate(OOu value) {
        certificate = value;
        // A null value clears certificate but leaves certificateData as it was.
        bool missing = value == null;
        if (!missing) {
            certificateData = value.s();
        }
    }

    internal void SetStoreType(int value) {
        storeType = value;
    }

    internal void SetStore(byte[] value) {
        // value must not be null, because its Length is read here.
        SetStore(value, 0, value.Length);
    }

    internal void SetStore(byte[] value, int offset, int length) {
        storeName = Ong.k(value, offset, length);
    }

    internal int GetValidityDays() {
        int days = validityDays;
        return days;
    }

    internal void SetValidityDays(int value) {
        validityDays = value;
    }

    internal int GetKeyLength() {
        int length = keyLength;
        return length;
    }

    internal void SetKeyLength(int value) {
        keyLength = value;
    }

    internal int GetKeyType() {
        int type = keyType;
        return type;
    }

    internal void SetKeyType(int value) {
        // Values other than 1 or 2 throw error 202 and leave keyType unchanged.
        bool valid = value == 2 || value == 1;
        if (!valid) {
            throw new OnP(202, "KeyType must be either 1 or 2.");
        }

        keyType = value;
    }

    internal string GetCsp() {
        string name = cspName;
        return name;
    }

    internal void SetCsp(string value) {
        cspName = value;
    }

    internal void SetSeed(string value) {
        bool present = !(value == null);
        // Null becomes an empty string before it is passed to Ong.F.
        if (!present) {
            value = "";
        }

        randomSeed = Ong.F(8, value);
    }

    internal void SetSignatureAlgorithm(string value) {
        signatureAlgorithm = value != null? value : "";
    }

    internal string GetSignatureAlgorithm() {
        string algorithm = signatureAlgorithm;
        return algorithm;
    }

    internal void SetCACertFilePaths(string value) {
        caCertFilePaths = value;
    }

    /// <summary>
    /// Each recognised name is matched in turn. When option.o() is true, the current value is
    /// returned as a string. Otherwise the value read from option is stored, and the method ends by
    /// returning an empty string. Unlisted names go to the base class.
    /// </summary>
    protected internal override string xN(Onc option) {
        if (option.o("CertValidityTime")) {
            if (option.o()) {
                return "" + GetValidityDays();
            }

            SetValidityDays(option.X());
        }
        else if (option.o("CertValidityOffset")) {
            if (option.o()) {
                return "" + validityOffset;
            }

            validityOffset = option.X();
        }
        else if (option.o("CertKeyLength")) {
            if (option.o()) {
                return "" + GetKeyLength();
            }

            SetKeyLength(option.X());
        }
        else if (option.o("CSP")) {
            if (option.o()) {
                return GetCsp();
            }

            SetCsp(option.E());
        }
        else if (option.o("CertKeyType")) {
            if (option.o()) {
                return "" + GetKeyType();
            }

            SetKeyType(option.X());
        }
        else if (option.o("CertFriendlyName")) {
            // Returns certificate.F() only when a certificate is set; in every other case this
            // name stores nothing and yields an empty string.
            if (option.o() && certificate != null) {
                return certificate.F();
            }
        }
        else if (option.o("CertificateOutputFormat")) {
            if (option.o()) {
                return Ong.KC(certificateOutputFormats, "|");
            }

            // Stored as the array Ong.M builds from the text with the "|" separator.
            certificateOutputFormats = Ong.M(option.E(), "|", true);
        }
        else if (option.o("ExportFormat")) {
            if (option.o()) {
                return Ong.KC(exportFormats, "|");
            }

            exportFormats = Ong.M(option.E(), "|", true);
        }
        else if (option.o("CertComment")) {
            if (option.o()) {
                return comment;
            }

            comment = option.E();
        }
        else if (option.o("ImportCertAction")) {
            if (option.o()) {
                return "" + importCertAction;
            }

            importCertAction = option.X();
        }
        else if (option.o("CertSignatureAlgorithm")) {
            if (option.o()) {
                return GetSignatureAlgorithm();
            }

            SetSignatureAlgorithm(option.E());
        }
        else if (option.o("ReplaceKey")) {
            if (option.o()) {
                return "" + replaceKey;
            }

            replaceKey = option.a();
        }
        else if (option.o("KeyFormat")) {
            if (option.o()) {
                // OOz.u is reached through the type, so this setting is shared by all instances
                // rather than held per manager.
                return "" + OOz.u;
            }

            OOz.u = option.X();
        }
        else if (option.o("RequestSubjectAltNames")) {
            if (option.o()) {
                return requestSubjectAltNames;
            }

            requestSubjectAltNames = option.Y();
        }
        else if (option.o("CertUsageFlags")) {
            if (option.o()) {
                return certificate == null? "0" : "" + certificate.kd();
            }

            if (certificate != null) {
                // The value of certificate.X() is saved and certificate.a(true) is called before
                // the setter. The saved value is handed back to certificate.a in finally, so it is
                // restored even if the setter throws. The two branches below follow the same
                // pattern.
                bool previous = certificate.X();
                try {
                    certificate.a(true);
                    certificate.T(option.X());
                }
                finally {
                    certificate.a(previous);
                }
            }
        }
        else if (option.o("CertUsage")) {
            if (option.o()) {
                return certificate == null? "" : certificate.kX();
            }

            if (certificate != null) {
                bool previous = certificate.X();
                try {
                    certificate.a(true);
                    certificate.X(option.E());
                }
                finally {
                    certificate.a(previous);
                }
            }
        }
        else if (option.o("SubjectAltNames")) {
            if (option.o()) {
                return certificate == null? "" : certificate.a();
            }

            if (certificate != null) {
                bool previous = certificate.X();
                try {
                    certificate.a(true);
                    certificate.w(option.E());
                }
                finally {
                    certificate.a(previous);
                }
            }
        }
        else if (option.o("CertIsGenerated") && option.o()) {
            return "" + (certificate != null && certificate.kC());
        }
        else if (option.o("ExportedCert")) {
            return Ong.Hf(Ong.Hp(exportedCert)? Ong.M(8, exportedCert) : exportedCert);
        }
        else if (option.o("CACertFilePaths")) {
            if (option.o()) {
                return caCertFilePaths;
            }

            caCertFilePaths = option.Y();
        }
        else {
            return base.xN(option);
        }

        return "";
    }

    internal void Reset() {
        ResetDefaults();
    }

    /// <summary>
    /// Restores only the serial number, exponent, key type, certificate, store, password, issuer,
    /// subject and seed. Key length, validity, CSP, formats and the other options keep their
    /// current values.
    /// </summary>
    private void ResetDefaults() {
        serialNumber = "";
        publicExponent = 65537;
        keyType = 1;
        SetCertificate(null);
        storeType = 0;
        storeName = Ong.HC("MY");
        storePassword = "";
        issuer = "";
        subject = "";
        // The current tick count as text seeds each reset, so a reset at a later moment gives a
        // different seed string.
        SetSeed(System.Convert.ToString(System.DateTime.Now.Ticks));
    }

    /// <summary>
    /// Always throws error 702 with the text from Onm.E(); no key is created.
    /// </summary>
    internal string CreateKey() {
        throw new OnP(702, "Functionality not available on " + Onm.E() + ".");
    }

    internal string CreateRequest() {
        throw new OnP(702, "Functionality not available on " + Onm.E() + ".");
    }

    internal string ListStoreCertificates() {
        // A fresh writer per call, so the returned text holds only this listing.
        output = new System.IO.StringWriter();
        Oin store = OpenStore();
        try {
            store.tO(this);
        }
        finally {
            // Runs even if the enumeration throws, so the opened store always reaches tN.
            store.tN();
        }

        string result = output.ToString();
        return result;
    }

    /// <summary>
    /// The first match wins. Types 11 and 12 give OiL even when system stores are in use. Otherwise
    /// UseSystemStores gives Osz for every type. Then 0 or 1 give Oyh, 6 and above give OiO, and 2
    /// or 3 give Oie. Types 4, 5 and negatives throw error 271. Example: type 7 gives OiO with
    /// system stores off and Osz with them on.
    /// </summary>
    private Oin OpenStore() {
        Oin store = null;
        if (storeType == 11 || storeType == 12) {
            store = new OiL();
        }
        else if (UseSystemStores()) {
            store = new Osz();
        }
        else if (storeType == 0 || storeType == 1) {
            store = new Oyh();
        }
        else if (storeType >= 6) {
            store = new OiO();
        }
        else if (storeType == 3 || storeType == 2) {
            store = new Oie();
        }
        else {
            throw new OnP(271, "Store type not supported.");
        }

        // The chosen store is opened with the current type, name and password; the caller must
        // pass it to tN.
        store.ug(storeType, storeName, storePassword);
        return store;
    }

    /// <summary>
    /// Reads certificate without a null check, so a certificate must be set. With a zero handle,
    /// both ref values keep what the caller passed.
    /// </summary>
    internal void GetChainStatus(ref int errorStatus, ref int infoStatus) {
        IntPtr chainContext = IntPtr.Zero;
        IntPtr handle = certificate.kI();
        CERT_TRUST_STATUS status;
        if (handle != IntPtr.Zero) {
            try {
                try {
                    chainContext = CertMgrLib.GetChainContext(handle);
                    status = CertMgrLib.GetTrustStatus(chainContext);
                    errorStatus = status.dwErrorStatus;
                    infoStatus = status.dwInfoStatus;
                }
                catch (NSSystemException ex) {
                    // The native exception is wrapped as error 274 with the same message.
                    throw new OnP(ex, 274, ex.Message);
                }
            }
            finally {
                // The chain is freed only if it was obtained, including when reading the status
                // throws.
                if (chainContext != IntPtr.Zero) {
                    WinSSL.CertFreeCertificateChain(chainContext);
                }
            }
        }
    }

    /// <summary>
    /// Returns the CFLib result unchanged; ListCertificateChain treats 1 and 4 as trusted.
    /// </summary>
    internal int EvaluateTrust(byte[][] chain) {
        int result = CFLib.ClientTrustEvaluate(chain);
        return result;
    }

    internal bool IsCoreFoundationAvailable() {
        bool available = CFLib.IsCFAvailable();
        return available;
    }

    internal string ListCertificateChain() {
        if (certificate == null) {
            string message = "A certificate must be specified prior to this operation.";
            throw new OnP(272, message);
        }

        output = new System.IO.StringWriter();
        int errorStatus = 0;
        int infoStatus = 0;
        // Each certificate here gets one output line at the end. The last element is treated as
        // the top of the chain by the lookups below.
        OOu[] chain = certificate.d();
        if (UseSystemStores()) {
            GetChainStatus(ref errorStatus, ref infoStatus);
        }
        else {
            // Starts at 32 and stays there unless a check below changes it. Off the system-store
            // path, infoStatus stays 0.
            errorStatus = 32;
            if (Onn.J && (IsCoreFoundationAvailable() || System.Environment.OSVersion.Platform == System.PlatformID.Unix)) {
                if (IsCoreFoundationAvailable()) {
                    byte[][] encoded = new byte[chain.Length][];
                    for (int index = 0; index < chain.Length; index++) {
                        encoded[index] = chain[index].r();
                    }

                    int result = EvaluateTrust(encoded);
                    // Results 1 and 4 become 0, and any other result passes through: 5 is reported
                    // as 5.
                    errorStatus = result == 1 || result == 4? 0 : result;
                }
                else if (System.Environment.OSVersion.Platform == System.PlatformID.Unix && caCertFilePaths != null) {
                    // Paths are tried in order, and the first bundle that matches a chain
                    // certificate ends the search.
                    string[] paths = caCertFilePaths.Split(new char[] { ';' });
                    for (int pathIndex = 0; pathIndex < paths.Length; pathIndex++) {
                        string path = paths[pathIndex];
                        nRW file = new nRW(path);
                        if (!file.h()) {
                            continue;
                        }

                        OiO store = null;
                        // The lock covers both the lookup and the insert, so concurrent calls see
                        // one consistent table.
                        lock (caStoreCache) {
                            if (caStoreCache.ContainsKey(path)) {
                                CachedStore cached = (CachedStore)caStoreCache[path];
                                // A cached store is reused only when its recorded file check value
                                // equals the current one. Otherwise a new type-6 store is opened
                                // and replaces the entry.
                                if (cached.Timestamp == file.d()) {
                                    store = cached.Store;
                                }
                            }

                            if (store == null) {
                                store = new OiO();
                                store.ug(6, Ong.HV(path), null);
                                CachedStore entry = new CachedStore();
                                entry.Store = store;
                                entry.Timestamp = file.d();
                                if (caStoreCache.ContainsKey(path)) {
                                    caStoreCache[path] = entry;
                                }
                                else {
                                    caStoreCache.Add(path, entry);
                                }
                            }
                        }

                        // Walks from the top of the chain down to the leaf. For each certificate,
                        // it looks up an entry by the value later passed to OnChainCertificate as
                        // subject, then by the one passed as issuer. Lookup exceptions are
                        // swallowed and count as no match.
                        for (int index = chain.Length - 1; index >= 0; index--) {
                            OOu chainCert = chain[index];
                            OiK sameCert = null;
                            try {
                                sameCert = store.gC(chainCert.kV(), Onn.b);
                            }
                            catch {
                            }

                            // A match needs a non-empty I() and a true Onu.a check of the chain
                            // certificate's r() bytes against the stored a(). One match sets
                            // status 0 and stops the walk.
                            if (sameCert != null && !System.String.IsNullOrEmpty(sameCert.I()) && Onu.a(chainCert.r(), sameCert.a())) {
                                errorStatus = 0;
                                break;
                            }

                            OiK issuerCert = null;
                            try {
                                issuerCert = store.gC(chainCert.kJ(), Onn.b);
                            }
                            catch {
                            }

                            if (issuerCert != null && !System.String.IsNullOrEmpty(issuerCert.I()) && OOz.G(chainCert.r(), issuerCert.a())) {
                                errorStatus = 0;
                                break;
                            }
                        }

                        // Leaves the path loop as soon as any bundle gave a match.
                        if (errorStatus == 0) {
                            break;
                        }
                    }
                }
            }
            else {
                // Only the top certificate is checked, first against the Root store and then
                // against CA. An empty chain would throw on this index.
                OOu topCert = chain[chain.Length - 1];
                Oyh systemStore = new Oyh();
                string[] storeNames = new string[] { "Root", "CA" };
                for (int index = 0; index < storeNames.Length; index++) {
                    systemStore.ug(0, Ong.HV(storeNames[index]), System.String.Empty);
                    try {
                        OiK sameCert = systemStore.gC(topCert.kV(), Onn.b);
                        if (sameCert != null && !System.String.IsNullOrEmpty(sameCert.I()) && Onu.a(topCert.r(), sameCert.a())) {
                            errorStatus = 0;
                            break;
                        }

                        OiK issuerCert = systemStore.gC(topCert.kJ(), Onn.b);
                        if (issuerCert != null && !System.String.IsNullOrEmpty(issuerCert.I()) && OOz.G(topCert.r(), issuerCert.a())) {
                            errorStatus = 0;
                            break;
                        }
                    }
                    catch {
                    }
                    finally {
                        // Each named store reaches tN after its check even if a lookup throws; the
                        // exception is swallowed and the next name is tried.
                        systemStore.tN();
                    }
                }
            }
        }

        // Every chain certificate is reported with the same errorStatus and infoStatus.
        foreach (OOu chainCert in chain) {
            OnChainCertificate(chainCert.I(), chainCert.kV(), chainCert.kJ(), chainCert.ku(), errorStatus, infoStatus);
        }

        string text = output.ToString();
        return text;
    }

    /// <summary>
    /// Reports the native UTF-16 store name and returns true only while base.i is null.
    /// </summary>
    private bool OnStoreEnum(System.IntPtr name, uint flags, System.IntPtr info, System.IntPtr reserved, System.IntPtr argument) {
        OnStoreListed(System.Runtime.InteropServices.Marshal.PtrToStringUni(name));
        bool result = base.i == null;
        return result;
    }

    internal void OnChainCertificate(byte[] encoded, string subject, string issuer, string serialNumber, int errorStatus, int infoStatus) {
        if (eventSink != null) {
            eventSink.g(encoded, subject, issuer, serialNumber, errorStatus, infoStatus);
        }

        // Status values are written in hex, so errorStatus 32 appears as 20.
        output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, issuer, serialNumber, errorStatus, infoStatus);
    }

    internal void OnCertificateListed(byte[] encoded, string subject, string issuer, string serialNumber, bool privateKeyAvailable) {
        if (eventSink != null) {
            eventSink.v(encoded, subject, issuer, serialNumber, privateKeyAvailable);
        }

        output.WriteLine("{0}\t{1}\t{2}\t{3}", subject, issuer, serialNumber, privateKeyAvailable);
    }

    internal void OnKeyListed(string name, int kind, string detail, int size) {
        if (eventSink != null) {
            eventSink.Qg(name, kind, detail, size);
        }

        output.WriteLine("{0}\t{1}\t{2}\t{3}", name, kind, detail, size);
    }

    /// <summary>
    /// Only forwards to the event sink; nothing is written to output.
    /// </summary>
    public override void CO(int code, string message) {
        if (eventSink != null) {
            eventSink.gm(code, message);
        }
    }

    internal void OnStoreListed(string name) {
        if (eventSink != null) {
            eventSink.tR(name);
        }

        output.WriteLine(name);
    }

    /// <summary>
    /// Pairs a loaded CA-bundle store with the file check value recorded when it was loaded.
    /// </summary>
    private sealed class CachedStore {
        public OiO Store;

        public long Timestamp;
    }
}
}
