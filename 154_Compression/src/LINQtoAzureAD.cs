/*
 * Wraps a native connection object in a proxy with setters, and copies driver connection settings
 * into a request property bag, including logon for a few special authentication schemes.
 * ConnectionProxy builds its NativeConnection in the constructor and keeps it in dul. Each setter
 * passes its value on to dul, and any PgpException is rethrown as ConnectionRefusedException.
 * Setters that take a name turn it into a numeric code first. The Forward methods pass their
 * arguments on to an optional ConnectionTarget. ConnectionStringBuilder's static methods fill a
 * BatchResponse from a DriverConnection, run cookie or token logons, and keep the results with a
 * minute-based expiry on the connection so later calls can reuse them.
 */
using System;
using System.Data.Common;
using System.Security;
using Compression;

namespace Compression {
    internal partial class ConnectionProxy : IConnectionSettings, IConnectionOperations, IFileRequestHandler, IRequestSettings, System.IDisposable {
        
        /// <summary>
        /// Receiver for the Forward methods; it may stay null, and then every Forward call does
        /// nothing.
        /// </summary>
        private ConnectionTarget target;
        /// <summary>
        /// Creates a proxy with no target, so the Forward methods do nothing. The proxy itself
        /// becomes the owner.
        /// </summary>
        public ConnectionProxy() : 
                this(null) {
        }
        public ConnectionProxy(ConnectionTarget target) : 
                this(target, null) {
        }
        /// <summary>
        /// When owner is null, the proxy itself goes to NativeConnection as its second argument.
        /// Several of the defaults below go through the same dul calls the public setters use:
        /// Q("") as SetServerAddress, B(false) as SetUseSsl, Vc("us-east-1") as SetRegion and
        /// SS(60) as SetTimeoutSeconds. A fresh proxy therefore starts with an empty server
        /// address, the flag set by SetUseSsl off, that region string, and a timeout value of 60.
        /// </summary>
        public ConnectionProxy(ConnectionTarget target, object owner) {
            this.dul = null;
            this.target = null;
            this.target = target;
            try {
                this.dul = new NativeConnection(this, ((owner == null)
                                ? this
                                : owner));
                this.dul.j("");
                this.dul.i(0);
                this.dul.Q("");
                this.dul.m(0);
                this.dul.jg(0);
                this.dul.P("");
                this.dul.B(false);
                this.dul.Vc("us-east-1");
                this.dul.Vk("");
                this.dul.dB(0);
                // Same call as SetTimeoutSeconds, so 60 is the timeout value until a caller
                // changes it.
                this.dul.SS(60);
            }
            catch (PgpException _) {
            }
        }
        /// <summary>
        /// Sets dul to null after disposing it, so a second Dispose call finds null and returns
        /// without doing anything.
        /// </summary>
        public void Dispose() {
            bool isNull = (this.dul == null);
            if ((isNull == false)) {
                this.dul.Dispose();
                this.dul = null;
            }
        }
        public void SetServerAddress(string value) {
            try {
                this.dul.Q(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetProxyPort(int value) {
            try {
                this.dul.Sl().c(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        /// <summary>
        /// Upper-cases the name with ToUpper, so "socks5" and "Socks5" both match. It then passes
        /// the code on through SetProxyPort, which reaches dul.Sl().c. The codes are not
        /// contiguous: SOCKS4A maps to 10, not 4. A null or unknown name throws a PgpException
        /// inside the try, so the caller receives it wrapped as ConnectionRefusedException, the
        /// same as a failure from dul.
        /// </summary>
        public void SetProxyTypeName(string value) {
            try {
                bool notNull = !(value == null);
                if ((notNull == false)) {
                    throw new PgpException("The Enum string value can\'t be null."
                                    );
                }
                switch (value.ToUpper()) {
                    case "NONE":
                        this.SetProxyPort(0);
                        break;
                    case "TUNNEL":
                        this.SetProxyPort(1);
                        break;
                    case "SOCKS4":
                        this.SetProxyPort(2);
                        break;
                    case "SOCKS5":
                        this.SetProxyPort(3);
                        break;
                    case "SOCKS4A":
                        this.SetProxyPort(10);
                        break;
                    default:
                        throw new PgpException(("The Enum string value \'" 
                                        + (value + "\' is invalid.")));
                }
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetProxyUser(string value) {
            try {
                this.dul.Sl().f(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetProxyPassword(string value) {
            try {
                this.dul.Sl().D(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetProxyLimit(int value) {
            try {
                this.dul.Sl().o(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetProxyHost(string value) {
            try {
                this.dul.Sl().X(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        /// <summary>
        /// Returns whatever dul.ca() gives. This is the only getter here without the PgpException
        /// wrapping, so a PgpException from it reaches the caller unchanged.
        /// </summary>
        public byte[] GetRawBytes() {
            byte[] bytes = this.dul.ca();
            return bytes;
        }
        public void SetRawBytes(byte[] value) {
            try {
                this.dul.y(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetUseSsl(bool value) {
            try {
                this.dul.B(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetAuthType(int value) {
            try {
                this.dul.tP().h(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        /// <summary>
        /// Maps the upper-cased name to the code for SetAuthType, which forwards to dul.tP().h. For
        /// example, "ntlm" becomes "NTLM" and then 4. "NONE" is 3 here, not 0, so these codes
        /// differ from the ones SetProxyTypeName uses.
        /// </summary>
        public void SetAuthTypeName(string value) {
            try {
                bool notNull = !(value == null);
                if ((notNull == false)) {
                    throw new PgpException("The Enum string value can\'t be null."
                                    );
                }
                switch (value.ToUpper()) {
                    case "BASIC":
                        this.SetAuthType(0);
                        break;
                    case "DIGEST":
                        this.SetAuthType(1);
                        break;
                    case "PROPRIETARY":
                        this.SetAuthType(2);
                        break;
                    case "NONE":
                        this.SetAuthType(3);
                        break;
                    case "NTLM":
                        this.SetAuthType(4);
                        break;
                    case "NEGOTIATE":
                        this.SetAuthType(5);
                        break;
                    default:
                        throw new PgpException(("The Enum string value \'" 
                                        + (value + "\' is invalid.")));
                }
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetAuthFlag(bool value) {
            try {
                this.dul.tP().c(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetAuthUserName(string value) {
            try {
                this.dul.tP().s(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetAuthPolicy(int value) {
            try {
                this.dul.tP().f(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetAuthSecret(string value) {
            try {
                this.dul.tP().B(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetProxyUsage(int value) {
            try {
                this.dul.tP().P(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        /// <summary>
        /// "tunnel" gives 3 here, while SetProxyTypeName maps the same word to 1. The codes belong
        /// to different dul calls, so neither list can stand in for the other.
        /// </summary>
        public void SetProxyUsageName(string value) {
            try {
                bool notNull = !(value == null);
                if ((notNull == false)) {
                    throw new PgpException("The Enum string value can\'t be null."
                                    );
                }
                switch (value.ToUpper()) {
                    case "AUTOMATIC":
                        this.SetProxyUsage(0);
                        break;
                    case "ALWAYS":
                        this.SetProxyUsage(1);
                        break;
                    case "NEVER":
                        this.SetProxyUsage(2);
                        break;
                    case "TUNNEL":
                        this.SetProxyUsage(3);
                        break;
                    default:
                        throw new PgpException(("The Enum string value \'" 
                                        + (value + "\' is invalid.")));
                }
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetAuthDomain(string value) {
            try {
                this.dul.tP().v(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetRegion(string value) {
            try {
                this.dul.Vc(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetProviderType(int value) {
            try {
                this.dul.jb(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        /// <summary>
        /// Codes 0 to 12 follow the order of the cases below, and CUSTOM jumps to 255. Any new
        /// provider name needs its own case with its own code, or it falls through to the
        /// invalid-value error.
        /// </summary>
        public void SetProviderTypeName(string value) {
            try {
                bool notNull = !(value == null);
                if ((notNull == false)) {
                    throw new PgpException("The Enum string value can\'t be null."
                                    );
                }
                switch (value.ToUpper()) {
                    case "AMAZON_S3":
                        this.SetProviderType(0);
                        break;
                    case "DIGITAL_OCEAN":
                        this.SetProviderType(1);
                        break;
                    case "GOOGLE_STORAGE":
                        this.SetProviderType(2);
                        break;
                    case "WASABI":
                        this.SetProviderType(3);
                        break;
                    case "BACKBLAZE_B2":
                        this.SetProviderType(4);
                        break;
                    case "HUAWEI":
                        this.SetProviderType(5);
                        break;
                    case "ALIBABA":
                        this.SetProviderType(6);
                        break;
                    case "IBM":
                        this.SetProviderType(7);
                        break;
                    case "ORACLE":
                        this.SetProviderType(8);
                        break;
                    case "LINODE":
                        this.SetProviderType(9);
                        break;
                    case "CLOUDFLARE_R2":
                        this.SetProviderType(10);
                        break;
                    case "SEAGATE_LYVE_CLOUD":
                        this.SetProviderType(11);
                        break;
                    case "OORT_DSS":
                        this.SetProviderType(12);
                        break;
                    case "CUSTOM":
                        this.SetProviderType(255);
                        break;
                    default:
                        throw new PgpException(("The Enum string value \'" 
                                        + (value + "\' is invalid.")));
                }
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        /// <summary>
        /// Builds a Certificate from the single string and hands it to dul.SZ. AddTarget reaches
        /// the same dul.SZ call with the four-argument Certificate constructor.
        /// </summary>
        public void AddOption(string value) {
            try {
                this.dul.SZ(new Certificate(value));
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void AddTarget(int storeType, string store, string password, string subject) {
            try {
                this.dul.SZ(new Certificate(storeType, store, password, subject));
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        /// <summary>
        /// Overrides the 60 set during construction.
        /// </summary>
        public void SetTimeoutSeconds(int value) {
            try {
                this.dul.SS(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public string GetSetting(string name) {
            try {
                return this.dul.Sx(name);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetCatalog(string value) {
            try {
                this.dul.Vz(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public string GetVersion() {
            try {
                return this.dul.ch();
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        public void SetCredentialsFile(string value) {
            try {
                this.dul.jV(value);
            }
            catch (PgpException ex) {
                throw new ConnectionRefusedException(ex);
            }
        }
        /// <summary>
        /// Each Forward method follows the same pattern: it checks target for null and passes every
        /// argument unchanged to one target method, so with no target the call does nothing at all.
        /// They are virtual, so a subclass can handle these calls itself instead of relaying them.
        /// </summary>
        public virtual void ForwardSetup(string first, string second, string third, string fourth) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.qR(first, second, third, fourth);
            }
        }
        public virtual void ForwardTimeout(int value) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.Cn(value);
            }
        }
        public virtual void ForwardSetHeader(int index, string value) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.Vn(index, value);
            }
        }
        public virtual void ForwardSetFlags(int index, int count, bool[] flags) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.Kx(index, count, flags);
            }
        }
        public virtual void ForwardSetPair(string name, string value) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.VJ(name, value);
            }
        }
        public virtual void ForwardSetValue(int index, string name, string value) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.Kd(index, name, value);
            }
        }
        public virtual void ForwardAppend(string name, string value) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.VY(name, value);
            }
        }
        /// <summary>
        /// Passes all eleven arguments to target.O in the same order. A change to that method's
        /// signature must be mirrored here.
        /// </summary>
        public virtual void ForwardCreateRecord(string name, string path, string kind, long size, string first, string second, string third, string fourth, string fifth, bool firstFlag, bool secondFlag) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.O(name, path, kind, size, first, second, third, fourth, fifth, firstFlag, secondFlag);
            }
        }
        public virtual void ForwardInsertRecord(int index, string name, string path, long size, string first, string second, string third) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.V(index, name, path, size, first, second, third);
            }
        }
        public virtual void ForwardAddLink(string name, string value) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.Vg(name, value);
            }
        }
        /// <summary>
        /// Forwards the index, the start and end positions and the count to target.qU as they are,
        /// with no range checks in this method.
        /// </summary>
        public virtual void ForwardReadRange(int index, long start, long end, int count) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.qU(index, start, end, count);
            }
        }
        public virtual void ForwardWriteBlob(byte[] data, string name, string path, string kind, bool[] flags) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.Y(data, name, path, kind, flags);
            }
        }
        public virtual void ForwardRemove(string name) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.CJ(name);
            }
        }
        public virtual void ForwardReset(int value) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.CY(value);
            }
        }
        /// <summary>
        /// Relays the offset, count and data buffer to target.qp without copying or validating
        /// them.
        /// </summary>
        public virtual void ForwardWriteChunk(int index, long offset, int count, byte[] data) {
            bool noTarget = (this.target == null);
            if ((noTarget == false)) {
                this.target.qp(index, offset, count, data);
            }
        }
    }
    
    /// <summary>
    /// Adds only constructors to ConnectionProxy. The host-taking form passes host as the single
    /// base argument, so the owner again falls back to the proxy itself.
    /// </summary>
    [System.Obsolete()]
    internal class LegacyConnectionProxy : ConnectionProxy {
        [System.Obsolete()]
        public LegacyConnectionProxy() {
        }
        [System.Obsolete()]
        public LegacyConnectionProxy(IDownloadHost host) : 
                base(host) {
        }
    }
    
    /// <summary>
    /// Static helpers that translate DriverConnection settings into the lower-case keys a
    /// BatchResponse property bag expects. They also run scheme-specific logons, keep their cookies
    /// or tokens on the connection under _persist_ keys, and decide whether aggregation
    /// transformations apply.
    /// </summary>
    internal class ConnectionStringBuilder {
        /// <summary>
        /// GetAggregationFormulas returns this array instance directly when AggregationFormulas is
        /// not configured, so changing an element changes the defaults seen by every later call.
        /// </summary>
        public static string[] DefaultAggregationFormulas = new string[] {
                "countdistinct",
                "average",
                "sum",
                "min",
                "max",
                "$count"};
        public static bool TransformationsEnabled = true;
        public static bool AggregationsEnabled = true;

        /// <summary>
        /// UriFormatter.i runs first, then the connection settings are copied one by one. Each
        /// optional setting is copied only when Ts reports false for it. The AuthScheme pass sets
        /// at most one of the three use flags, because it is an else-if chain. Near the end, those
        /// flags pick exactly one logon branch: the SHAREPOINTONLINE cookie, the SAPBUSINESSONE
        /// cookies or the SAPBIPLATFORM token. The logon runs after the URL, user and password have
        /// already been written to properties.
        /// </summary>
        public static void PopulateConnectionProperties(IRequestContext context, BatchResponse properties, DriverConnection connection) {
            UriFormatter.i(properties, connection);
            string url = "";
            bool useSharePoint = false;
            bool useSapBusinessOne = false;
            bool useSapBi = false;
            // The Url setting is copied only when properties has no "url" yet, so a value already
            // in the bag takes priority over the connection setting.
            if (((StringUtil.Ts(connection.FI("Url")) == false) 
                        && StringUtil.Ts(properties.dI("url")))) {
                url = connection.FI("Url");
                // Matches case-insensitively through ToLower, and G gets 0 and the position of the
                // last "$metadata". For example, ".../svc/$metadata" keeps ".../svc/".
                if ((url.ToLower().EndsWith("$metadata") == true)) {
                    url = StringHelper2.G(url, 0, url.ToLower().LastIndexOf("$metadata"));
                }
                properties.pL("url", url);
                properties.pL("baseurl", url);
                // The lower-cased copy is kept only in the local url, which is later passed to
                // GetSharePointCookie. The property entries above keep the original case. If Url
                // was not copied, url stays "".
                url = url.ToLower();
            }
            if ((StringUtil.Ts(connection.FI("Password")) == false)) {
                properties.pL("password", connection.FI("Password"));
            }
            if ((StringUtil.Ts(connection.FI("User")) == false)) {
                properties.pL("user", connection.FI("User"));
            }
            if ((StringUtil.Ts(connection.FI("AuthScheme")) == false)) {
                string authScheme = connection.FI("AuthScheme");
                // The three logon schemes all set authscheme to NONE and raise a flag, and their
                // logon is handled further down. The two OAuth names only set OAuthGrantType and
                // write no authscheme. Any other value is copied through unchanged.
                if ((StringHelper2.y(authScheme, "SHAREPOINTONLINE") == true)) {
                    properties.pL("authscheme", "NONE");
                    useSharePoint = true;
                }
                else {
                    if ((StringHelper2.y(authScheme, "SAPBUSINESSONE") == true)) {
                        properties.pL("authscheme", "NONE");
                        useSapBusinessOne = true;
                    }
                    else {
                        if ((StringHelper2.y(authScheme, "SAPBIPLATFORM") == true)) {
                            properties.pL("authscheme", "NONE");
                            useSapBi = true;
                        }
                        else {
                            if ((StringHelper2.y(authScheme, "OAuthPassword") == true)) {
                                properties.pL("OAuthGrantType", "PASSWORD");
                            }
                            else {
                                if ((StringHelper2.y(authScheme, "OAuthClient") == true)) {
                                    properties.pL("OAuthGrantType", "CLIENT");
                                }
                                else {
                                    properties.pL("authscheme", authScheme);
                                }
                            }
                        }
                    }
                }
            }
            if ((StringUtil.Ts(connection.FI("UseIdUrl")) == false)) {
                // Writes the negation of HL's result as text. Concatenating a C# bool with ""
                // yields "True" or "False", so those capitalised words are what end up under
                // useprimarykeys.
                properties.pL("useprimarykeys", ("" 
                                + !(StringUtil.HL(connection.FI("UseIdUrl"), false))));
            }
            if ((StringUtil.Ts(connection.FI("KerbosSPN")) == false)) {
                properties.pL("kerberosspn", connection.FI("KerbosSPN"));
            }
            if ((StringUtil.Ts(connection.FI("Charset")) == false)) {
                properties.pL("charset", connection.FI("Charset"));
            }
            // DataFormat is left out when it is empty or when HV matches it with "AUTO", so
            // automatic detection keeps its default.
            if (!(StringUtil.Ts(connection.FI("DataFormat")) || StringUtil.HV(connection.FI("DataFormat"), "AUTO"))) {
                properties.pL("format", connection.FI("DataFormat"));
            }
            // An explicit version other than AUTO is written twice: once as odataversion and once
            // under the _persist_ key. Otherwise the connection's own
            // _persist_detectedodataversion value is used, and if that is missing too, the literal
            // "auto".
            if (!(StringUtil.Ts(connection.FI("ODataVersion")) || connection.FI("ODataVersion").ToUpper().Equals("AUTO"))) {
                properties.pL("odataversion", connection.FI("ODataVersion"));
                properties.pL("_persist_detectedodataversion", connection.FI("ODataVersion"));
            }
            else {
                if ((StringUtil.Ts(connection.FI("_persist_detectedodataversion")) == false)) {
                    properties.pL("odataversion", connection.FI("_persist_detectedodataversion"));
                }
                else {
                    properties.pL("odataversion", "auto");
                }
            }
            if ((StringUtil.Ts(connection.FI("OAuthAccessToken")) == false)) {
                properties.pL("OAuthAccessToken", connection.FI("OAuthAccessToken"));
            }
            if ((StringUtil.Ts(connection.FI("OAuthAccessTokenSecret")) == false)) {
                properties.pL("OAuthAccessTokenSecret", connection.FI("OAuthAccessTokenSecret"));
            }
            if ((StringUtil.Ts(connection.FI("OAuthClientId")) == false)) {
                properties.pL("OAuthClientID", connection.FI("OAuthClientId"));
            }
            if ((StringUtil.Ts(connection.FI("OAuthClientSecret")) == false)) {
                properties.pL("OAuthClientSecret", connection.FI("OAuthClientSecret"));
            }
            if ((StringUtil.Ts(connection.FI("OAuthVersion")) == false)) {
                properties.pL("version", connection.FI("OAuthVersion"));
            }
            if ((StringUtil.Ts(connection.FI("OAuthAuthorizationUrl")) == false)) {
                properties.pL("OAuthAuthorizationUrl", connection.FI("OAuthAuthorizationUrl"));
            }
            if ((StringUtil.Ts(connection.FI("OAuthAccessTokenUrl")) == false)) {
                properties.pL("OAuthAccessTokenUrl", connection.FI("OAuthAccessTokenUrl"));
            }
            if ((StringUtil.Ts(connection.FI("OAuthRequestTokenUrl")) == false)) {
                properties.pL("OAuthRequestTokenUrl", connection.FI("OAuthRequestTokenUrl"));
            }
            // The value is split on commas, and each piece must contain an "=" that is not its
            // last character. For example, "scope=read,prompt=none" adds OAuthParam:scope and
            // OAuthParam:prompt. The name comes from before the first "=", so "a=b=c" gives name a
            // and value b=c. A piece like "key=" or "key" stops the whole call with the localized
            // exception.
            if ((StringUtil.Ts(connection.FI("OAuthParams")) == false)) {
                string[] pairs = StringUtil.Pj(connection.FI("OAuthParams"), ",");
                int index = 0;
                while ((index < pairs.Length)) {
                    if (((pairs[index].IndexOf("=") == -1) 
                                || (pairs[index].IndexOf("=") == (pairs[index].Length - 1)))) {
                        throw LocalizedMessages.CreateException("Connection", "Invalid parameter. Use the syntax paramname=value.", new object[0]);
                    }
                    string pair = pairs[index];
                    string name = StringHelper2.G(pair, 0, pairs[index].IndexOf("="));
                    string value = StringHelper2.G(pair, (pairs[index].IndexOf("=") + 1), pairs[index].Length);
                    properties.pL(("OAuthParam:" + name), value);
                    index = (index + 1);
                }
            }
            if ((StringUtil.Ts(connection.FI("OAuthLaunchBrowserCmd")) == false)) {
                properties.pL("launch_browser_cmd", connection.FI("OAuthLaunchBrowserCmd"));
            }
            // OAuthGrantType is copied upper-cased unless AuthScheme matches OAuthPassword,
            // because that scheme has already set OAuthGrantType to PASSWORD above.
            if (!(StringUtil.Ts(connection.FI("OAuthGrantType")) || StringUtil.HV(connection.FI("AuthScheme"), "OAuthPassword"))) {
                properties.pL("GrantType", connection.FI("OAuthGrantType").ToUpper());
            }
            if ((StringUtil.Ts(connection.FI("CallbackUrl")) == false)) {
                properties.pL("CallbackUrl", connection.FI("CallbackUrl"));
            }
            if ((StringUtil.Ts(connection.FI("SortColumns")) == false)) {
                properties.pL("sortcolumns", connection.FI("SortColumns"));
            }
            if ((StringUtil.Ts(connection.FI("UseEtags")) == false)) {
                properties.pL("useetags", connection.FI("UseEtags"));
            }
            if ((StringUtil.Ts(connection.FI("_sapcookie")) == false)) {
                UriFormatter.N(connection.FI("_sapcookie"), properties);
            }
            if ((StringUtil.Ts(connection.FI("CollectionFormat")) == false)) {
                properties.pL("collectionformat", connection.FI("CollectionFormat"));
            }
            if ((StringUtil.Ts(connection.FI("_odataserviceurl")) == false)) {
                properties.pL("_odataserviceurl", connection.FI("_odataserviceurl"));
            }
            if ((StringUtil.Ts(connection.FI("FeedURL")) == false)) {
                string feedUrl = connection.FI("FeedURL");
                // Removes only one trailing slash, so "…/feed//" still ends in "/". The same
                // trimmed value goes to both FeedURL and DirectURL.
                if ((feedUrl.EndsWith("/") == true)) {
                    feedUrl = StringHelper2.G(feedUrl, 0, (feedUrl.Length - 1));
                }
                properties.pL("FeedURL", feedUrl);
                properties.pL("DirectURL", feedUrl);
            }
            if ((useSharePoint == true)) {
                string cookie = GetSharePointCookie(((connection.FI("User") == null) 
                                ? "" 
                                : connection.FI("User")), ((connection.FI("Password") == null) 
                                ? "" 
                                : connection.FI("Password")), url, connection, properties);
                // The cookie is split at its first '=' into a name and a value for UriFormatter.a.
                // usesponlineauth is set only when such a pair was found, so an empty cookie, or
                // one without '=', adds nothing.
                if ((!(StringUtil.Ts(cookie)) 
                            && (cookie.IndexOf('=') > -1))) {
                    UriFormatter.a(properties, StringHelper2.G(cookie, 0, cookie.IndexOf('=')), StringHelper2.l(cookie, (cookie.IndexOf('=') + 1)));
                    properties.pL("usesponlineauth", "true");
                }
            }
            else {
                if ((useSapBusinessOne == true)) {
                    ApplySapBusinessOneSettings(context, connection, properties);
                }
                else {
                    if ((useSapBi == true)) {
                        SapBiLogon(context, connection, properties);
                    }
                }
            }
            if ((StringUtil.Ts(connection.FI("SupportsExpand")) == false)) {
                properties.pL("supportsexpand", connection.FI("SupportsExpand"));
            }
            if ((StringUtil.Ts(connection.FI("UseLowercaseForBearerToken")) == false)) {
                properties.pL("UseLowerCaseForBearerToken", connection.FI("UseLowercaseForBearerToken"));
            }
            if ((StringUtil.Ts(connection.FI("UseDotNETSpaceEscape")) == false)) {
                properties.pL("UseDotNETSpaceEscape", connection.FI("UseDotNETSpaceEscape"));
            }
            // Written on every call, unlike the conditional settings above. Hn receives "true" as
            // its fallback argument.
            properties.pL("EnableAtomicBatchOperations", StringUtil.Hn(connection.FI("EnableAtomicBatchOperations"), "true"));
        }

        /// <summary>
        /// Requires both user and password, and throws the localized exception otherwise. An
        /// authcookie setting is used as is and skips both logon and caching. Otherwise
        /// GetPersistedStatus decides: "old" runs FederatedAuthenticator and stores the new cookie
        /// with its expiry, while "new" reuses _persist_cookie. The result starts as "", so a
        /// failed authentication returns "" and nothing is persisted.
        /// </summary>
        public static string GetSharePointCookie(string user, string password, string url, DriverConnection connection, BatchResponse properties) {
            if ((StringUtil.Ts(user) 
                        || StringUtil.Ts(password))) {
                throw LocalizedMessages.CreateException("Connection", "A user and password must be specified to use SharePoint Online Authentication.", new object[0]);
            }
            string cookie = "";
            if ((StringUtil.Ts(connection.FI("authcookie")) == false)) {
                cookie = connection.FI("authcookie");
            }
            else {
                string status = GetPersistedStatus(connection);
                if ((status.Equals("old") == true)) {
                    cookie = FederatedAuthenticator.Authenticate(user, password, url, StringUtil.Hn(connection.FI("SharepointSSODomain"), ""), connection.VO("SharepointUseSSO", false), properties, connection.FV());
                    if ((StringUtil.Ts(cookie) == false)) {
                        // The expiry is written before the cookie. GetPersistedStatus reads both
                        // keys and treats the pair as reusable only when both are present.
                        connection.KZ("_persist_expires", ("" + GetCookieExpiryMinutes(connection)));
                        connection.KZ("_persist_cookie", cookie);
                    }
                }
                else {
                    cookie = connection.FI("_persist_cookie");
                }
            }
            string result = cookie;
            return result;
        }
        /// <summary>
        /// Logs on only when no token is persisted yet and both User and Password are set.
        /// Otherwise it skips straight to adding the header. The logon is a GET that reads the auth
        /// type, then a POST that returns a LogonToken. The token is kept on the connection, so
        /// later calls reuse it without logging on again.
        /// </summary>
        public static void SapBiLogon(IRequestContext context, DriverConnection connection, BatchResponse properties) {
            if ((StringUtil.Ts(connection.FI("_persist_sapbotoken")) 
                        && !(StringUtil.Ts(connection.FI("User")) || StringUtil.Ts(connection.FI("Password"))))) {
                string logonUrl = "";
                try {
                    System.Uri uri = new System.Uri(connection.FI("Url"));
                    logonUrl = (((((uri.Scheme + "://") 
                                + (uri.Host + ":")) 
                                + (uri.Port + "/")) 
                                + "biprws/logon/long"));
                }
                catch (System.Exception ex) {
                    // An unparsable Url surfaces as a CodedException with code "500", carrying the
                    // text yF builds from the original exception.
                    throw new CodedException("500", StringUtil.yF(ex));
                }
                properties.pL("url", logonUrl);
                BatchResponse[] responses = context.pI(new HttpGetConnector(), properties);
                string authType = null;
                string content = null;
                if ((responses != null 
                            && (responses.Length > 0))) {
                    content = responses[0].dI("content");
                    if ((StringUtil.Ts(content) == false 
                                && (content.IndexOf("<attr name=\"auth\"") > -1))) {
                        // Takes the text between the first '>' and the next "</" after the auth
                        // attribute, which is the element's inner text. If the attribute is
                        // absent, authType stays null and the POST is skipped.
                        authType = StringHelper2.l(content, content.IndexOf("<attr name=\"auth\""));
                        authType = StringHelper2.G(authType, (authType.IndexOf('>') + 1), authType.IndexOf("</"));
                    }
                }
                if (!(authType == null)) {
                    // The user, password and auth type fill the {0}, {1} and {2} slots of the XML
                    // body through kk.
                    string body = StringUtil.kk("<attrs xmlns=\"http://www.sap.com/rws/bip\">  <attr name=\"userName\" type=\"string\">{0}</attr>  <attr name=\"password\" type=\"string\">{1}</attr>  <attr name=\"auth\" type=\"string\">{2}</attr></attrs>", connection.FI("User"), connection.FI("Password"), authType);
                    properties.pL("postdata", body);
                    responses = context.pI(new HttpPostConnector(), properties);
                    if ((responses != null 
                                && (responses.Length > 0))) {
                        content = responses[0].dI("content");
                        if ((StringUtil.Ts(content) == false 
                                    && (content.IndexOf("<attr name=\"LogonToken\"") > -1))) {
                            string token = StringHelper2.l(content, content.IndexOf("<attr name=\"LogonToken\""));
                            token = StringHelper2.G(token, (token.IndexOf(">") + 1), token.IndexOf("</"));
                            connection.KZ("_persist_sapbotoken", token);
                        }
                    }
                }
                // The temporary postdata and url entries are removed whether or not the logon
                // succeeded.
                properties.dR("postdata");
                properties.dR("url");
            }
            if ((StringUtil.Ts(connection.FI("_persist_sapbotoken")) == false)) {
                // Uses pA instead of pL, so the header name and value go in alongside any entries
                // already present under these keys.
                properties.pA("header:name", "X-SAP-LogonToken");
                properties.pA("header:value", connection.FI("_persist_sapbotoken"));
            }
        }
        /// <summary>
        /// Prefers SAPCompanyDB and falls back to CompanyDB. The cookie text is split into lines on
        /// "\r\n", and each line is split at its first '=' into a name and a value for
        /// UriFormatter.a. Every line must contain '=': for a line without one, IndexOf returns -1
        /// and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public static void ApplySapBusinessOneSettings(IRequestContext context, DriverConnection connection, BatchResponse properties) {
            string companyDb;
            if ((StringUtil.Ts(connection.FI("SAPCompanyDB")) == false)) {
                companyDb = connection.FI("SAPCompanyDB");
            }
            else {
                companyDb = connection.FI("CompanyDB");
            }
            string cookies = GetSapBusinessOneCookie(((connection.FI("User") == null) 
                            ? "" 
                            : connection.FI("User")), ((connection.FI("Password") == null) 
                            ? "" 
                            : connection.FI("Password")), companyDb, connection, properties, context);
            string[] lines = StringUtil.VS(cookies, true, "\r\n");
            int index = 0;
            while ((index < lines.Length)) {
                UriFormatter.a(properties, lines[index].Substring(0, lines[index].IndexOf('=')), lines[index].Substring((lines[index].IndexOf('=') + 1)));
                index = (index + 1);
            }
        }
        /// <summary>
        /// Follows the same pattern as GetSharePointCookie, but user, password and companyDb are
        /// all required, and the error comes from StringLookupCache. The result starts as null, so
        /// a failed login returns null, not "".
        /// </summary>
        public static string GetSapBusinessOneCookie(string user, string password, string companyDb, DriverConnection connection, BatchResponse properties, IRequestContext context) {
            if ((StringUtil.Ts(user) 
                        || (StringUtil.Ts(password) || StringUtil.Ts(companyDb)))) {
                throw StringLookupCache.CreateError("Connection", "A user, password, and SAP company must be spedified to connect to SAP Business One.", new object[0]);
            }
            string cookie = null;
            if ((StringUtil.Ts(connection.FI("authcookie")) == false)) {
                cookie = connection.FI("authcookie");
            }
            else {
                string status = GetPersistedStatus(connection);
                if ((status.Equals("old") == true)) {
                    // When an earlier cookie is still stored, LogoutHandler runs before
                    // LoginHandler, so the old session is dealt with before a new one is opened.
                    if ((connection.FI("_persist_cookie") != null)) {
                        context.pI(new LogoutHandler(), properties);
                    }
                    properties.pL("companydb", companyDb);
                    BatchResponse[] responses = context.pI(new LoginHandler(), properties);
                    if ((responses.Length > 0 
                                && (responses[0].dI("cookies") != null))) {
                        // Only the first response's cookies entry is used. Any further responses
                        // are ignored.
                        cookie = responses[0].dI("cookies");
                    }
                    if ((StringUtil.Ts(cookie) == false)) {
                        connection.KZ("_persist_expires", ("" + GetCookieExpiryMinutes(connection)));
                        connection.KZ("_persist_cookie", cookie);
                    }
                }
                else {
                    cookie = connection.FI("_persist_cookie");
                }
            }
            string result = cookie;
            return result;
        }
        /// <summary>
        /// 1440 minutes is 24 hours, and SAPBUSINESSONE gets 30. With 30, a freshly stored expiry
        /// is at most 30 minutes ahead, and GetPersistedStatus requires more than 30 remaining. So
        /// that path reports "old" and logs in again each time, unless SPCookie sets a longer span.
        /// </summary>
        public static int GetSessionTimeoutMinutes(DriverConnection connection) {
            int minutes = 1440;
            if ((StringUtil.HV("SAPBUSINESSONE", connection.FI("AuthScheme")) == true)) {
                minutes = 30;
            }
            int result = minutes;
            return result;
        }
        /// <summary>
        /// Returns an absolute expiry, counted in whole minutes since 1970-01-01 (UTC clock), not a
        /// duration. SPCookie replaces the scheme default through Vq. For example, if now is
        /// 28,000,000 minutes after the epoch and the span is 1440, the stored value is 28,001,440.
        /// The cast truncates any fractional minute.
        /// </summary>
        public static long GetCookieExpiryMinutes(DriverConnection connection) {
            int minutes = GetSessionTimeoutMinutes(connection);
            if ((StringUtil.Ts(connection.FI("SPCookie")) == false)) {
                minutes = connection.Vq("SPCookie", minutes);
            }
            long expiry;
            System.DateTime time = System.DateTime.UtcNow;
            time = time.AddMinutes(minutes);
            long ticks = time.Ticks;
            time = new System.DateTime(1970, 1, 1);
            expiry = ((long)(System.TimeSpan.FromTicks((ticks 
                                    - time.Ticks)).TotalMinutes));
            long result = expiry;
            return result;
        }
        /// <summary>
        /// Reports "new" only when both _persist_expires and _persist_cookie are present and more
        /// than 30 minutes remain. For example, expiry 1,000,100 at now 1,000,060 leaves 40, giving
        /// "new". At now 1,000,070 exactly 30 remain, giving "old". A non-numeric stored expiry
        /// makes long.Parse throw FormatException.
        /// </summary>
        public static string GetPersistedStatus(DriverConnection connection) {
            string status = "old";
            if ((StringUtil.Ts(connection.FI("_persist_expires")) == false 
                        && (StringUtil.Ts(connection.FI("_persist_cookie")) == false))) {
                long expires = long.Parse(connection.FI("_persist_expires"));
                long now = ((long)(System.TimeSpan.FromTicks((System.DateTime.UtcNow.Ticks 
                                    - new System.DateTime(1970, 1, 1).Ticks)).TotalMinutes));
                if (((expires - now) 
                            > 30)) {
                    status = "new";
                }
                else {
                    status = "old";
                }
            }
            string result = status;
            return result;
        }
        /// <summary>
        /// "All" enables and "Off" disables. Any other value enables only if it contains
        /// "aggregate" in any case, so "Aggregate,Filter" gives true and "Filter" gives false.
        /// </summary>
        private static bool IsAggregationEnabled(string setting) {
            bool enabled;
            if ((StringUtil.HV(setting, "All") == true)) {
                enabled = true;
            }
            else {
                if ((StringUtil.HV(setting, "Off") == true)) {
                    enabled = false;
                }
                else {
                    if ((setting.ToLower().Contains("aggregate") == true)) {
                        enabled = true;
                    }
                    else {
                        enabled = false;
                    }
                }
            }
            return enabled;
        }
        /// <summary>
        /// An explicit ApplyTransformations setting always wins, through IsAggregationEnabled.
        /// Without it, the cached metadata check runs on HTTPTestFile when that is set, and on url
        /// otherwise. The next two methods use the same precedence and differ only in which
        /// MetadataXmlHandler method gives the answer.
        /// </summary>
        public static bool ShouldTransformEntities(ServiceContext context, string url) {
            string setting = context.FI("ApplyTransformations");
            bool result;
            if ((StringUtil.Ts(setting) == false)) {
                result = IsAggregationEnabled(setting);
            }
            else {
                if ((StringUtil.Ts(context.FI("HTTPTestFile")) == false)) {
                    result = MetadataXmlHandler.HasCachedAggregation(context.FI("HTTPTestFile"));
                }
                else {
                    result = MetadataXmlHandler.HasCachedAggregation(url);
                }
            }
            return result;
        }
        /// <summary>
        /// With no ApplyTransformations setting, the result is whatever
        /// MetadataXmlHandler.DeleteEntity returns for the test file or the url.
        /// </summary>
        public static bool ShouldTransformProperties(ServiceContext context, string url) {
            string setting = context.FI("ApplyTransformations");
            bool result;
            if ((StringUtil.Ts(setting) == false)) {
                result = IsAggregationEnabled(setting);
            }
            else {
                if ((StringUtil.Ts(context.FI("HTTPTestFile")) == false)) {
                    result = MetadataXmlHandler.DeleteEntity(context.FI("HTTPTestFile"));
                }
                else {
                    result = MetadataXmlHandler.DeleteEntity(url);
                }
            }
            return result;
        }
        /// <summary>
        /// With no ApplyTransformations setting, the result comes from
        /// MetadataXmlHandler.HasCachedSortable.
        /// </summary>
        public static bool ShouldTransformLinks(ServiceContext context, string url) {
            string setting = context.FI("ApplyTransformations");
            bool result;
            if ((StringUtil.Ts(setting) == false)) {
                result = IsAggregationEnabled(setting);
            }
            else {
                if ((StringUtil.Ts(context.FI("HTTPTestFile")) == false)) {
                    result = MetadataXmlHandler.HasCachedSortable(context.FI("HTTPTestFile"));
                }
                else {
                    result = MetadataXmlHandler.HasCachedSortable(url);
                }
            }
            return result;
        }
        /// <summary>
        /// A configured AggregationFormulas value is split by Pw with true as its flag. Otherwise
        /// the shared default array itself is returned, not a copy.
        /// </summary>
        public static string[] GetAggregationFormulas(ServiceContext context) {
            string[] formulas;
            if ((StringUtil.Ts(context.FI("AggregationFormulas")) == false)) {
                formulas = StringUtil.Pw(context.FI("AggregationFormulas"), true);
            }
            else {
                formulas = ConnectionStringBuilder.DefaultAggregationFormulas;
            }
            return formulas;
        }
    }
}
