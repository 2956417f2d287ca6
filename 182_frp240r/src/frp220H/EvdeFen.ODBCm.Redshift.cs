/*
 * Supplies the credential, capability, OAuth and batch-write pieces for a Redshift connection.
 * RedshiftProvider.CreateCredentialProvider picks a CredentialProvider subclass from the
 * connection properties. CredentialProvider loads user and password lazily through its abstract
 * Initialize, Refresh, ReadUser and ReadPassword hooks. IamCredentialProvider fills those hooks by
 * building a request, getting AWS keys from a cache or the properties, and passing both to CSY.d.
 * RedshiftProvider's static constructor registers capabilities and operation types, and
 * RedshiftMetadataProvider reuses the same capability rules. BatchOperation and its subclasses
 * collect one value row per parameter set, then run them in batches and record a per-row count and
 * error.
 */
namespace frp220H {
    /// <summary>
    /// Sorts preferred items ahead of the others and orders the rest by their lower-cased names
    /// through kN.Xr. Any pair that is not made of two ItemNameComparer objects compares as 0, so
    /// it counts as equal.
    /// </summary>
    internal class ItemNameComparer : System.Collections.IComparer {
        private readonly bool isPreferred;
        private readonly string name;
        public int Compare(object x, object y) {
            ItemNameComparer first;
            ItemNameComparer second;
            string firstName;
            string secondName;
            int result;
            // When either argument has another type, nothing is compared and the result stays 0.
            bool flag = !(x is ItemNameComparer) || !(y is ItemNameComparer);
            if (!flag) {
                first = (ItemNameComparer)x;
                second = (ItemNameComparer)y;
                // Only a preferred first item with a non-preferred second item gets -1, which puts
                // preferred items earlier.
                flag = !first.isPreferred || second.isPreferred;
                if (!flag) {
                    result = -1;
                } else {
                    // The mirror case, a preferred second item with a non-preferred first item,
                    // gets 1. When both or neither are preferred, the names decide.
                    flag = first.isPreferred || !second.isPreferred;
                    if (!flag) {
                        result = 1;
                    } else {
                        // Both names are lower-cased before kN.Xr sees them, so letter case alone
                        // never changes the order. A null name throws a NullReferenceException
                        // here.
                        firstName = first.GetName().ToLower();
                        secondName = second.GetName().ToLower();
                        result = kN.Xr(firstName, secondName);
                    }
                }
            } else {
                result = 0;
            }
            return result;
        }
        public string GetName() {
            string value = name;
            return value;
        }
    }
    /// <summary>
    /// Holds a name, an alias, a TPd kind and a TOj result. In the code shown, only the name and
    /// the result can be read back.
    /// </summary>
    internal class ObjectDescriptor {
        private string name;
        private string alias;
        private TOj result;
        private TPd kind = default(TPd);
        private TQO<string> values = null;
        public ObjectDescriptor() {
        }
        public string GetName() {
            string value = name;
            return value;
        }
        public void SetName(string value) {
            name = value;
        }
        public void SetKind(TPd value) {
            this.kind = value;
        }
        public void SetAlias(string value) {
            alias = value;
        }
        public TOj GetResult() {
            TOj value = result;
            return value;
        }
        public void SetResult(TOj value) {
            result = value;
        }
    }
    internal class RedshiftHelper {
        ///
        /// <summary>Creates a new instance of the class</summary>
        /// 
        public RedshiftHelper() {
        }
    }
    /// <summary>
    /// Keeps the user and password that a subclass supplies and loads them only when needed.
    /// Subclasses supply Initialize, which runs once at construction, and Refresh, ReadUser and
    /// ReadPassword, which run on every reload.
    /// </summary>
    internal abstract class CredentialProvider {
        private string user;
        private string password;
        private PH properties;
        protected internal abstract void Initialize(PH properties);
        protected internal abstract string ReadUser();
        protected internal abstract string ReadPassword();
        protected internal abstract void Refresh(PH properties);
        public CredentialProvider(PH connectionProperties) {
            // Initialize is a virtual call made from this base constructor. An override runs after
            // the derived class's field initializers but before the body of the derived
            // constructor, so it must not depend on anything that body sets.
            this.properties = connectionProperties;
            this.Initialize(connectionProperties);
        }
        ///
        /// <summary>Refreshes all of the authentication-related information.</summary>
        /// 
        private void Reload() {
            // Refresh must run first so that ReadUser and ReadPassword read the state it has just
            // rebuilt. A reload always replaces both values, even when only one was requested.
            this.Refresh(this.properties);
            this.user = this.ReadUser();
            this.password = this.ReadPassword();
        }
        /// <summary>
        /// A subclass returns true here to make every GetPassword call reload. The default, false,
        /// keeps the first password that loaded.
        /// </summary>
        protected internal virtual bool AlwaysRefreshPassword() {
            bool result = false;
            return result;
        }
        ///
        /// <summary>Get and return the username</summary>
        /// 
        public string GetUser() {
            string result;
            // The reload is triggered only by a null user. If ReadUser itself returns null, every
            // later call reloads again.
            bool loaded = !(this.user == null);
            if (!loaded) {
                this.Reload();
            }
            result = this.user;
            return result;
        }
        ///
        /// <summary>Get and return the password.</summary>
        /// 
        public string GetPassword() {
            string result;
            // A reload happens when no password is loaded yet, or when the subclass asks for a
            // fresh password on every call. The reload also overwrites the cached user.
            bool loaded = this.password != null && !this.AlwaysRefreshPassword();
            if (!loaded) {
                this.Reload();
            }
            result = this.password;
            return result;
        }
    }
    /// <summary>
    /// Gets database credentials from CSY.d using the database, user and cluster id read from the
    /// properties, together with AWS credentials that are cached per property set. Refresh builds
    /// them only once, so later reloads keep returning the same dbCredentials values.
    /// </summary>
    internal class IamCredentialProvider : CredentialProvider {
        private CSO dbCredentials;
        private string server;
        private string clusterId;
        private string user;
        private bool autoCreate;
        private string database;
        private string dbGroups;
        private string accessKey;
        private string secretKey;
        private string sessionToken;
        ///
        /// <summary>Returns the part of the host name before the first dot.</summary>
        /// 
        private static string GetClusterId(string host) {
            int dotIndex;
            string result;
            bool flag = !kN.YB(host);
            if (!flag) {
                result = "";
            } else {
                // Only the first dot counts. A host such as "a.b.c" has dotIndex 1, so Gif.p
                // receives the host, 0 and 1.
                dotIndex = host.IndexOf(".", 0);
                // IndexOf gives -1 when there is no dot and 0 when the host starts with one. Both
                // cases give an empty cluster id instead of reaching Gif.p.
                flag = dotIndex >= 1;
                if (!flag) {
                    result = "";
                } else {
                    result = Gif.p(host, 0, dotIndex);
                }
            }
            return result;
        }
        /// <summary>
        /// Sent as the "durationSeconds" request parameter, in text form, "3600" by default. Field
        /// initializers run before the base constructor, so this value is already set when
        /// Initialize runs.
        /// </summary>
        private int durationSeconds = 3600;
        public IamCredentialProvider(PH properties) : base(properties) {
        }
        ///
        /// <summary>Entry point for retrieving the IAM credentials.</summary>
        /// 
        protected internal virtual CSS GetAwsCredentials(GrP request, PH properties) {
            CSS credentials;
            CSS result;
            // Both the access key and the secret key must pass the kN.YB test, or a plain
            // System.Exception stops the method. The session token is copied as it is, without any
            // check. The request and properties arguments are not used here; SsoCredentialProvider
            // overrides this method and uses them.
            bool flag = !kN.YB(this.accessKey);
            if (!flag) {
                throw new System.Exception("Access key should be applied");
            }
            flag = !kN.YB(this.secretKey);
            if (!flag) {
                throw new System.Exception("Secret key should be applied");
            }
            credentials = new CSS();
            credentials.J = this.accessKey;
            credentials.f = this.secretKey;
            credentials.T = this.sessionToken;
            result = credentials;
            return result;
        }
        private CSS GetCachedAwsCredentials(GrP request, PH properties) {
            // The cache comes from the properties object, which therefore has to be an OY, or the
            // cast throws an InvalidCastException. Any other object type stored under
            // "AWSCredentialsHolder" also makes the second cast throw.
            TGj cache = ((OY)(properties)).oC();
            IamCredentialProvider.CachedCredentials holder = (IamCredentialProvider.CachedCredentials)(cache.GR("AWSCredentialsHolder"));
            jE expiration;
            CSS credentials;
            CSS result;
            // A stored holder is reused until IsExpired reports true. A missing or expired holder
            // leads to new credentials and a new holder under the same key.
            bool flag = holder == null || holder.IsExpired();
            if (!flag) {
                result = holder.Credentials;
            } else {
                // The expiration comes from jE.N() followed by C(3600). It is built before the
                // credentials are fetched.
                expiration = jE.N();
                expiration.C(3600);
                credentials = this.GetAwsCredentials(request, properties);
                cache.ev("AWSCredentialsHolder", new IamCredentialProvider.CachedCredentials(credentials, expiration));
                result = credentials;
            }
            return result;
        }
        ///
        /// <summary>Initializes the authentication object using the information stored in the properties.</summary>
        /// 
        protected internal override void Initialize(PH properties) {
            // The "server" property takes precedence. "host" is read only when "server" fails the
            // kN.YB test, and a failure on both throws.
            this.server = properties.eo("server");
            bool flag = !kN.YB(this.server);
            if (!flag) {
                this.server = properties.eo("host");
            }
            flag = !kN.YB(this.server);
            if (!flag) {
                throw new System.Exception("Redshift URL unknown");
            }
            // The remaining values are read without checks. Missing keys are caught later, in
            // GetAwsCredentials.
            this.database = properties.eo("database");
            this.user = properties.eo("user");
            this.accessKey = properties.eo("AwsAccessKey");
            this.secretKey = properties.eo("AwsSecretKey");
            this.sessionToken = properties.eo("AwsSessionToken");
            // The cluster id comes from whichever of "server" and "host" supplied the server
            // value.
            this.clusterId = IamCredentialProvider.GetClusterId(this.server);
            this.dbGroups = properties.eo("DbGroups");
            // The raw "AutoCreate" text goes to kN.lX with true as the second argument.
            // SsoCredentialProvider sets this property to "true" before calling this method.
            this.autoCreate = kN.lX(properties.eo("AutoCreate"), true);
        }
        ///
        /// <summary>Obtains the username used for authentication.</summary>
        /// 
        protected internal override string ReadUser() {
            // ReadUser and ReadPassword only read the dbCredentials produced by Refresh. They rely
            // on Reload calling Refresh before either of them.
            string result = this.dbCredentials.d;
            return result;
        }
        ///
        /// <summary>Obtains the password used for authentication.</summary>
        /// 
        protected internal override string ReadPassword() {
            string result = this.dbCredentials.o;
            return result;
        }
        ///
        /// <summary>Refreshes all of the authentication-related information.</summary>
        /// 
        protected internal override void Refresh(PH properties) {
            GrP request;
            CSS awsCredentials;
            // A non-null dbCredentials makes Refresh do nothing, so each instance asks CSY.d once.
            bool missing = this.dbCredentials == null;
            if (!missing) {
            } else {
                // The parameters must be added before the AWS credentials are fetched, because the
                // same request object is passed to GetAwsCredentials and then to CSY.d.
                request = TQG.Q();
                this.AddRequestParameters(request, properties);
                awsCredentials = this.GetCachedAwsCredentials(request, properties);
                this.dbCredentials = CSY.d(this.database, this.user, this.clusterId, awsCredentials, request);
            }
        }
        protected internal void AddRequestParameters(GrP request, PH properties) {
            // SE.I runs first with the connection properties, and the fixed entries below are
            // added after it.
            SE.I(request, properties);
            request.Ab("DbName", this.database);
            request.Ab("server", this.server);
            request.Ab("durationSeconds", ("" + this.durationSeconds));
            // The flag is written as the literal text "true" or "false".
            request.Ab("AutoCreate", this.autoCreate ? "true" : "false");
            bool flag = kN.YB(this.dbGroups);
            if (!flag) {
                // The DbGroups text is split on commas, and each piece that passes the kN.YB test
                // is added with its position in the split array. For example, if the middle one of
                // three pieces is skipped, the other two go in with indices 0 and 2.
                string[] groups = kN.Xl(this.dbGroups, ",");
                flag = groups == null;
                if (!flag) {
                    for (int index = 0; index < groups.Length; index++) {
                        string group = groups[index];
                        flag = kN.YB(group);
                        if (!flag) {
                            request.JG("DbGroups", group, index);
                        }
                    }
                }
            }
        }
        ///
        /// <summary>Caches AWS credentials together with their expiration time.</summary>
        /// 
        protected internal sealed class CachedCredentials : Sr {
            /// <summary>
            /// Stored in the cache under "AWSCredentialsHolder". It pairs one set of AWS
            /// credentials with the expiration built in GetCachedAwsCredentials.
            /// </summary>
            public CSS Credentials;
            public jE Expiration;
            public CachedCredentials(CSS credentials, jE expiration) {
                this.Credentials = credentials;
                this.Expiration = expiration;
            }
            public bool IsExpired() {
                // Compares the hU() values of the stored expiration and of jE.N(). Equal values
                // already count as expired.
                bool result = this.Expiration.hU() <= jE.N().hU();
                return result;
            }
            /// <summary>
            /// Empty implementation of the Sr member bw.
            /// </summary>
            public void bw() {
            }
        }
    }
    /// <summary>
    /// Static configuration shared by every connection. The static constructor fills it once,
    /// before the first use of any static member.
    /// </summary>
    internal class RedshiftProvider {
        public static TrU Capabilities;
        public static GMw<string, System.Type> OperationTypes;
        public static GMw<string, System.Type> ExtraOperationTypes;
        public static GMw<string, string> OperationAliases;
        public static bool IsEnabled;
        public static bool IsAvailable;
        public static bool DisableCursorService;
        public static kS CreateService(PH properties, Tra settings) {
            // The CwH instance is always created. Tki receives it only while DisableCursorService
            // is false and receives null otherwise.
            kS cursorService = new CwH(properties);
            Tki service = new Tki(properties, RedshiftProvider.DisableCursorService ? null : cursorService);
            service.j(2);
            // The configured Tki is wrapped in a CSw, and callers get that wrapper. The settings
            // argument is not used.
            kS result = new CSw(properties, service);
            return result;
        }
        static RedshiftProvider() {
            // OperationAliases stays null, while the other collections start empty. The metadata
            // provider type is registered before ConfigureCapabilities adds the common rules.
            RedshiftProvider.Capabilities = new TrU();
            RedshiftProvider.OperationTypes = new GMw<string, System.Type>();
            RedshiftProvider.ExtraOperationTypes = new GMw<string, System.Type>();
            RedshiftProvider.OperationAliases = null;
            RedshiftProvider.IsEnabled = true;
            RedshiftProvider.IsAvailable = true;
            RedshiftProvider.DisableCursorService = false;
            RedshiftProvider.Capabilities.j(Trl.MetadataProviderType, typeof(RedshiftMetadataProvider));
            RedshiftProvider.ConfigureCapabilities(RedshiftProvider.Capabilities);
            // Insert and Update are registered with the same shared Cbk.e object, while Delete and
            // Upsert each get a new instance.
            Cbk.F.W(Cbk.yV.Insert, Cbk.e);
            Cbk.F.W(Cbk.yV.Update, Cbk.e);
            Cbk.F.W(Cbk.yV.Delete, (new CxC()));
            Cbk.F.W(Cbk.yV.Upsert, (new Cxf()));
            // Both token keys map to OAuthTokenOperation. Only the authorization URL key maps to
            // AuthorizationUrlOperation.
            RedshiftProvider.OperationTypes.wh("MELMETRO.AUTHOPS.GETOAUTHTOKEN", typeof(OAuthTokenOperation));
            RedshiftProvider.OperationTypes.wh("MELMETRO.AUTHOPS.REFRESHOAUTHTOKEN", typeof(OAuthTokenOperation));
            RedshiftProvider.OperationTypes.wh("MELMETRO.AUTHOPS.GETOAUTHAUTHORIZATIONURL", typeof(AuthorizationUrlOperation));
        }
        ///
        /// <summary>Initializes the rule-set that determines which SQL operations are supported by this provider and how those operations are named (if there are aliases).</summary>
        /// 
        public static void ConfigureCapabilities(TrU rules) {
            // Called both from the static constructor and from RedshiftMetadataProvider.ce, so the
            // two rule sets always get the same entries. Table, view and index DDL and procedures
            // are switched off, while catalog and schema qualifiers, transactions, outer joins and
            // subqueries are switched on.
            rules.j(Trl.CatalogTerm, "Database");
            rules.j(Trl.SupportsCatalogInSelect, true);
            rules.j(Trl.SupportsCatalogInDml, true);
            rules.j(Trl.SupportsSchemaInSelect, true);
            rules.j(Trl.SupportsSchemaInDml, true);
            rules.j(Trl.SupportsTransactions, true);
            rules.j(Trl.SqlConformance, "General");
            rules.j(Trl.SupportsOuterJoins, true);
            rules.j(Trl.SupportsSubqueries, true);
            rules.j(Trl.IdentifierQuoteStart, "\"");
            rules.j(Trl.IdentifierQuoteEnd, "\"");
            rules.j(Trl.SqlFormatter, (new CwU()));
            rules.j(Trl.SupportsCreateTable, false);
            rules.j(Trl.SupportsDropTable, false);
            rules.j(Trl.SupportsAlterTable, false);
            rules.j(Trl.SupportsCreateView, false);
            rules.j(Trl.SupportsDropView, false);
            rules.j(Trl.SupportsCreateIndex, false);
            // Connection setup treats Server and Database as required properties.
            rules.j(Trl.RequiredProperties, new string[] {"Server", "Database"});
            rules.j(Trl.SupportsSchemaInProcedures, false);
            rules.j(Trl.DefaultOther, "BatchSize=10000");
            rules.j(Trl.DialectType, typeof(Cwr));
            rules.j(Trl.FunctionSupportLevel, "FullFunction");
            rules.j(Trl.SupportsProcedures, false);
            // The function lists are single comma-separated strings. PassThroughFunctions "*"
            // below applies to every function name.
            rules.j(Trl.StringFunctions, "ASCII,BIT_LENGTH,LENGTH,CHAR,CHAR_LENGTH,CHARACTER_LENGTH,OCTET_LEN,CONCAT,INSERT,LCASE,UCASE,LOCATE,POSITION,LEFT,RIGHT,LTRIM,RTRIM,REPEAT,REPLACE,SPACE,SUBSTRING,SOUNDEX,DIFFERENCE");
            rules.j(Trl.TimeDateFunctions, "CURRENT_DATE,CURRENT_TIME,CURRENT_TIMESTAMP,CURDATE,CURTIME,NOW,EXTRACT,DAYNAME,DAYOFMONTH,DAYOFWEEK,DAYOFYEAR,MONTH,MONTHNAME,QUARTER,WEEK,YEAR,HOUR,MINUTE,SECOND,TIMESTAMPADD,TIMESTAMPDIFF");
            rules.j(Trl.SystemFunctions, "DATABASE,USER,IFNULL");
            rules.j(Trl.NumericFunctions, "ABS,ACOS,ASIN,ATAN,ATAN2,CEILING,COS,COT,EXP,FLOOR,LOG,LOG10,MOD,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN,TRUNCATE");
            rules.j(Trl.PassThroughFunctions, "*");
        }
        ///
        /// <summary>Create a CredentialProvider instance to reflect the connection properties.</summary>
        /// 
        public static CredentialProvider CreateCredentialProvider(PH properties) {
            // The scheme is read from the property whose key is an empty string.
            string scheme = properties.eo("");
            CredentialProvider provider;
            // When kN.lF matches the scheme against "Basic" or "AzureAD", the method returns null,
            // and none of the later checks run.
            bool flag = !kN.lF(scheme, "Basic") && !kN.lF(scheme, "AzureAD");
            if (!flag) {
                provider = null;
            } else {
                // Any CkH.p result other than CkP.None selects SsoCredentialProvider, even when
                // the scheme is "IAMCredentials", because this check comes first.
                flag = CkH.p(properties) == CkP.None;
                if (!flag) {
                    provider = (new SsoCredentialProvider(properties));
                } else {
                    // The "IAMCredentials" scheme is tested only after the SSO type check has
                    // returned CkP.None.
                    flag = !kN.lF(scheme, "IAMCredentials");
                    if (!flag) {
                        provider = (new IamCredentialProvider(properties));
                    } else {
                        // Otherwise, an SSOLoginUrl that fails the kN.YB test still selects SSO.
                        // In every remaining case the method returns null.
                        flag = kN.YB(properties.eo("SSOLoginUrl"));
                        if (!flag) {
                            provider = (new SsoCredentialProvider(properties));
                        } else {
                            provider = null;
                        }
                    }
                }
            }
            return provider;
        }
        ///
        /// <summary>Creates a new instance of the class</summary>
        /// 
        public RedshiftProvider() {
        }
    }
    /// <summary>
    /// Gives the two table type names through cP and the two view type names through cD. Each call
    /// builds a new array, so callers can change what they receive.
    /// </summary>
    internal sealed class RedshiftTableTypes : TQl {
        public override string[] cP() {
            string[] result;
            string[] types = new string[2];
            types[0] = "TABLE";
            types[1] = "EXTERNAL TABLE";
            result = types;
            return result;
        }
        public override string[] cD() {
            string[] result;
            string[] types = new string[2];
            types[0] = "VIEW";
            types[1] = "MATERIALIZED VIEW";
            result = types;
            return result;
        }
        public RedshiftTableTypes() {}
    }
    internal sealed class RedshiftMetadataProvider : TdH {
        /// <summary>
        /// Builds a separate rule set that adds RedshiftTableTypes to the common capabilities and
        /// registers it under "_redshift_".
        /// </summary>
        public override void ce() {
            TrU rules = new TrU();
            rules.j(Trl.TableTypeProvider, typeof(RedshiftTableTypes));
            RedshiftProvider.ConfigureCapabilities(rules);
            this.B("_redshift_", rules);
        }
        protected internal override string cw() {
            // The "_redshift_" rule set is chosen only when the connection's IncludeTableTypes is
            // true, and that setting defaults to false. The null returned otherwise selects no
            // named set. The object from cJ() has to be an OY for the cast to succeed.
            OY connection = (OY)(this.cJ());
            bool includeTableTypes = connection.nu("IncludeTableTypes", false);
            string result = includeTableTypes ? "_redshift_" : ((string)(null));
            return result;
        }
        ///
        /// <summary>Creates a new instance of the class</summary>
        /// 
        public RedshiftMetadataProvider() {
        }
    }
    /// <summary>
    /// Uses the IAM flow but gets its AWS keys through CEb.E instead of fixed properties.
    /// Initialize checks the SSO settings before the base class reads its properties.
    /// </summary>
    internal class SsoCredentialProvider : IamCredentialProvider {
        public SsoCredentialProvider(PH properties) : base(properties) {
        }
        protected internal override void Initialize(PH properties) {
            // The login URL depends on the provider type from CkH.p. A login URL or user that
            // fails the kN.YB test throws before any base setup runs.
            CkP providerType = CkH.p(properties);
            string loginUrl = CkH.W(properties, providerType);
            bool flag = !kN.YB(loginUrl);
            if (!flag) {
                throw new System.Exception("SSO Login URL unknown");
            }
            string userName = CkH.a(properties);
            flag = !kN.YB(userName);
            if (!flag) {
                throw new System.Exception("User unknown");
            }
            // Writes into the caller's properties object. It must come before base.Initialize,
            // which reads "AutoCreate" there, so SSO always auto-creates.
            properties.uM("AutoCreate", "true");
            base.Initialize(properties);
        }
        protected internal override CSS GetAwsCredentials(GrP request, PH properties) {
            // CEb.E runs with the request built in Refresh, and only after it are the keys read
            // from the "_accesskey", "_secretkey" and "_sessiontoken" properties. None of them is
            // checked here.
            CEb.E(request, ((OY)(properties)));
            CSS credentials = new CSS();
            credentials.J = properties.eo("_accesskey");
            credentials.f = properties.eo("_secretkey");
            credentials.T = properties.eo("_sessiontoken");
            CSS result = credentials;
            return result;
        }
    }
    /// <summary>
    /// Registered under the authorization URL operation key. It passes the request and a new
    /// RedshiftOAuthClient to the inherited k.
    /// </summary>
    internal class AuthorizationUrlOperation : CMv, Ea {
        public void wv(GaT request) {
            k(request, (new RedshiftOAuthClient()));
        }
        ///
        /// <summary>Creates a new instance of the class</summary>
        /// 
        public AuthorizationUrlOperation() {
        }
    }
    /// <summary>
    /// Serves both the get-token and refresh-token keys. It passes a new RedshiftOAuthClient to the
    /// inherited d.
    /// </summary>
    internal class OAuthTokenOperation : CkU {
        public override void wv(GaT request) {
            d(request, (new RedshiftOAuthClient()));
        }
        ///
        /// <summary>Creates a new instance of the class</summary>
        /// 
        public OAuthTokenOperation() {
        }
    }
    internal class RedshiftOAuthClient : Ckl {
        public override GrP YM(GaT request) {
            // The request must carry a PH under "connection", or the cast throws. Settings start
            // from the base result, and the entries below are added to it.
            PH connection = ((PH)(request.Fn("connection")));
            GrP settings = base.YM(request);
            settings.Ab("encodingsensitivepostdata", "true");
            settings.Ab("encodingsensitiveattributes", "true");
            settings.Ab("sensitiveurlparams", "username,password,client_id");
            settings.Ab("sensitiveresponseattributes", "access_token,refresh_token,id_token");
            string callbackUrl = connection.eo("CallbackUrl");
            // A CallbackUrl equal to the fixed value gets a fixed "state" entry. Any other URL
            // instead sets the callback flag to "true".
            bool flag = !callbackUrl.Equals("https://oauth.provider.example/oauth/");
            if (!flag) {
                settings.Ab("state", "http://localhost:33333");
            } else {
                settings.Ab("useEvdeFenCallback", "true");
            }
            // When the connection's CMC.K value fails the kN.YB test, "organizations" is written
            // under that key.
            flag = !kN.YB(connection.eo(CMC.K));
            if (!flag) {
                settings.Ab(CMC.K, "organizations");
            }
            // A scope on the request wins, and the connection's "scope" is used only when the
            // request's value fails the kN.YB test.
            string scope = request.oD("scope");
            flag = !kN.YB(scope);
            if (!flag) {
                scope = connection.eo("scope");
            }
            settings.Ab("scope", scope);
            settings.Ab("oauthendpointversion", "2.0");
            GrP result = settings;
            return result;
        }
        ///
        /// <summary>Creates a new instance of the class</summary>
        /// 
        public RedshiftOAuthClient() {
        }
    }
    /// <summary>
    /// Keeps three parallel lists, one per collected row: the parameter sets, and after execution
    /// the affected counts and errors. Callers add rows with AddParameters, check statements with
    /// Supports, run Execute, and then read the results by index.
    /// </summary>
    internal abstract class BatchOperation {
        private string id;
        private TQO<TUw> parameterSets;
        private TQO<int> affectedCounts;
        private TQO<System.Exception> errors;
        private CbS command;
        protected internal abstract bool CanHandle(TYH statement);
        protected internal abstract void CollectParameters(Tbj table, TUw parameters);
        protected internal abstract void ExecuteBatch(Cbf options);
        protected internal BatchOperation(CbS command) {
            this.command = command;
            this.parameterSets = new TQO<TUw>();
            this.affectedCounts = new TQO<int>();
            this.errors = new TQO<System.Exception>();
            // Each instance gets the next value of the shared static counter as a decimal string,
            // starting with "1".
            this.id = ("" + nextId++);
        }
        protected internal void AddResult(int affected, System.Exception error) {
            // Count and error are appended together, so index i in both lists refers to the same
            // row.
            this.affectedCounts.Add(affected);
            this.errors.Add(error);
        }
        public void AddParameters(Tbj table, TUw parameters) {
            // The subclass extracts its value row from the original parameters before the copy is
            // made.
            this.CollectParameters(table, parameters);
            // The stored set holds the N() result of each parameter instead of the caller's
            // objects. A null parameter set is stored as a null entry.
            TUw copy = ((TUw)(null));
            bool isNull = parameters == null;
            if (!isNull) {
                copy = new TUw();
                TUb parameter;
                TbO<TUb> enumerator = parameters.t();
                try {
                    while (enumerator.MoveNext()) {
                        parameter = enumerator.Current;
                        copy.Add(((TUb)(parameter.N())));
                    }
                }
                finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
            this.parameterSets.Add(copy);
        }
        public bool Supports(TYH statement) {
            bool result = this.CanHandle(statement);
            return result;
        }
        public TUw GetParameters(int index) {
            TUw result = this.parameterSets.AX(index);
            return result;
        }
        public int GetCount() {
            int result = this.parameterSets.cv();
            return result;
        }
        ///
        /// <summary>Get and return the affected row count at the given index, or zero if there is none.</summary>
        /// 
        public int GetAffectedCount(int index) {
            // Rows without a recorded count, such as rows after execution stopped early, read as 0
            // instead of failing.
            int result = this.affectedCounts.cv() > index ? this.affectedCounts.AX(index) : 0;
            return result;
        }
        ///
        /// <summary>Get and return the generated exception.</summary>
        /// 
        public System.Exception GetError(int index) {
            System.Exception result = this.errors.AX(index);
            return result;
        }
        public void Execute(Cbf options) {
            this.ExecuteBatch(options);
        }
        protected internal CbS GetCommand() {
            CbS result = this.command;
            return result;
        }
        private static int nextId = 1;
    }
    /// <summary>
    /// Binds one target table and its column list. Each parameter set becomes one value row in
    /// pendingRows, and CreateBatches hands those rows to subclass batches.
    /// </summary>
    internal abstract class BatchCommandOperation<TBatch> : BatchOperation where TBatch : CQZ {
        private string tableName;
        private Tbw<Tba> columns;
        protected internal abstract TBatch CreateBatch(int index, TQO<TQO<object>> rows, Cbf options, CbS command);
        protected internal abstract Tbw<Tba> GetTargetColumns(Tbj table);
        protected internal BatchCommandOperation(CbS command, Tbw<Tba> targetColumns) : base(command) {
            // The constructor records the table name and the lower-cased names of the target
            // columns. CanHandle later compares statements against these.
            this.columnNames = new GMw<string, object>();
            this.pendingRows = new TQO<TQO<object>>();
            this.columns = targetColumns;
            Tbj table = command.qP().B();
            this.tableName = table.x();
            Tba column;
            string columnName;
            TbO<Tba> enumerator = targetColumns.t();
            try {
                while (enumerator.MoveNext()) {
                    column = enumerator.Current;
                    // Names are stored lower-cased, so the later comparisons ignore letter case.
                    // Duplicate names collapse into one key.
                    columnName = column.Xo().ToLower();
                    this.columnNames.wh(columnName, columnName);
                }
            }
            finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
        }
        private GMw<string, object> columnNames;
        private TQO<TQO<object>> pendingRows;
        ///
        /// <summary>Save the parameter values extracted out of the current set.</summary>
        /// 
        protected internal void AddRow(TQO<object> row) {
            this.pendingRows.Add(row);
        }
        protected internal object ResolveParameter(TOa parameter, TUw parameters) {
            // When the name starts with "@", Gif.m(name, 1) is applied before the lookup. The
            // error message below puts the "@" back in front.
            string name = parameter.x();
            bool flag = kN.YB(name) || !name.StartsWith("@");
            if (!flag) {
                name = Gif.m(name, 1);
            }
            object value = null;
            bool found = false;
            TbO<TUb> enumerator = parameters.t();
            try {
                while (enumerator.MoveNext()) {
                    TUb candidate = enumerator.Current;
                    // The first parameter whose V() matches through Gif.f is used, and the break
                    // ignores any later duplicates.
                    flag = !Gif.f(name, candidate.V());
                    if (!flag) {
                        value = candidate.p();
                        found = true;
                        // A jE value gets et(2) when the parameter's k() is 17 and et(1) when it
                        // is 5. Every other kind is left as it is.
                        flag = !(value is jE);
                        if (!flag) {
                            flag = candidate.k() != 17;
                            if (!flag) {
                                ((jE)(value)).et(2);
                            } else {
                                flag = candidate.k() != 5;
                                if (!flag) {
                                    ((jE)(value)).et(1);
                                }
                            }
                        }
                        break;
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            // A missing match throws rather than binding null, so every referenced parameter must
            // be present in each set.
            flag = found;
            if (!flag) {
                throw new System.Exception("Unable to bind the parameter @" + name);
            }
            object result = value;
            return result;
        }
        protected internal override bool CanHandle(TYH statement) {
            // A statement is accepted only when kN.lF matches its table name with the stored one,
            // and its columns match the stored name set.
            Tbj table = statement.B();
            bool flag = kN.lF(this.tableName, table.x());
            bool result;
            if (!flag) {
                result = false;
            } else {
                // Counts each distinct statement column whose lower-cased name is in the stored
                // set. For example, with stored columns a and b, the statement columns B, a, c
                // give 2, because c is ignored.
                int matched = 0;
                GMw<string, object> seen = new GMw<string, object>();
                Tba column;
                string columnName;
                TbO<Tba> enumerator = (this.GetTargetColumns(table) ?? this.columns).t();
                try {
                    while (enumerator.MoveNext()) {
                        column = enumerator.Current;
                        columnName = column.Xo().ToLower();
                        flag = !this.columnNames.Contains(columnName) || seen.Contains(columnName);
                        if (!flag) {
                            seen.wh(columnName, columnName);
                            ++matched;
                        }
                    }
                }
                finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
                // The match count must equal columnNames.V(). Extra statement columns do not
                // prevent a match.
                result = matched == this.columnNames.V();
            }
            return result;
        }
        protected internal override void CollectParameters(Tbj table, TUw parameters) {
            // Builds one value per stored column, in order. Positions are assumed to line up with
            // the statement's target columns.
            TQO<object> row = new TQO<object>();
            for (int index = 0; index < this.columns.x(); index++) {
                Tba column = this.columns.O(index);
                object value = null;
                // A column with Xc() true has its value resolved from the parameter in XL().
                bool flag = !column.Xc();
                if (!flag) {
                    value = this.ResolveParameter(((TOa)(column.XL())), parameters);
                } else {
                    // Other columns take their value from the statement column at the same index.
                    // When XX() is true, or the literal is missing, the value is null.
                    Tba target = this.GetTargetColumns(table).O(index);
                    flag = target.XX();
                    if (!flag) {
                        TOH literal = target.Xh();
                        value = literal == null ? ((object)(null)) : literal.m();
                    }
                }
                row.Add(value);
            }
            this.AddRow(row);
        }
        protected internal override void ExecuteBatch(Cbf options) {
            // Batches are all created before any of them runs, so every pending row is already
            // assigned to a batch.
            TQO<TBatch> batches = this.CreateBatches(options);
            TBatch batch;
            System.Exception error;
            int count;
            bool stop;
            int index;
            GlZ<TBatch> enumerator = batches.U();
            try {
                while (enumerator.MoveNext()) {
                    batch = enumerator.Current;
                    error = ((System.Exception)(null));
                    // The row count is read before execution, so a failed batch still records one
                    // result per row.
                    count = batch.qn();
                    stop = false;
                    try {
                        // A failure is caught rather than passed on. Execution stops after this
                        // batch unless the options' YB() is ContinueOnError.
                        batch.U(false);
                    }
                    catch (System.Exception ex) {
                        error = ex;
                        stop = options.YB() != Cbd.ContinueOnError;
                    }
                    // Every row of the batch records its own Tb count, and all of them share the
                    // batch's single error, or null.
                    for (index = 0; index < count; index++) {
                        this.AddResult(batch.Tb(index), error);
                    }
                    if (stop) {
                        break;
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
        }
        /// <summary>
        /// Always creates at least one batch, even when no rows are pending. Batch indices start at
        /// 1.
        /// </summary>
        protected internal TQO<TBatch> CreateBatches(Cbf options) {
            TQO<TBatch> batches = new TQO<TBatch>();
            int index = 0;
            bool hasMore;
            do {
                // The whole pendingRows list goes to each CreateBatch call. The loop ends only
                // when that call has removed the rows it took, so an implementation that leaves
                // them in place never ends the loop.
                batches.Add(this.CreateBatch(++index, this.pendingRows, options, this.GetCommand().qK()));
                hasMore = this.pendingRows.cv() > 0;
            } while (hasMore);
            TQO<TBatch> result = batches;
            return result;
        }
    }
    /// <summary>
    /// Takes its target columns from the statement's column list. When that list is empty, it takes
    /// the values from the statement's value rows instead.
    /// </summary>
    internal abstract class InsertBatchOperation : BatchCommandOperation<Cxv> {
        private Tbw<TbH[]> valueRows;
        protected internal abstract Cxv CreateInsertBatch(int index, TQO<TQO<object>> rows, Cbf options, CbS command);
        protected internal InsertBatchOperation(CbS command) : base(command, command.qP().B().Xi()) {
            // valueRows stays null when command.qP().B().Xi().x() is above 0, and
            // CollectParameters then uses the column path of the base class. Otherwise the rows
            // come from command.qP().y().E().
            this.valueRows = command.qP().B().Xi().x() > 0 ? ((Tbw<TbH[]>)(null)) : command.qP().y().E();
        }
        protected internal override Cxv CreateBatch(int index, TQO<TQO<object>> rows, Cbf options, CbS command) {
            Cxv result = this.CreateInsertBatch(index, rows, options, command);
            return result;
        }
        protected internal override Tbw<Tba> GetTargetColumns(Tbj table) {
            Tbw<Tba> result = table.Xi();
            return result;
        }
        protected internal override void CollectParameters(Tbj table, TUw parameters) {
            // A non-null valueRows selects the value-row path. Otherwise the base method builds
            // the row column by column.
            bool flag = !(this.valueRows == null);
            if (!flag) {
                base.CollectParameters(table, parameters);
            } else {
                // The values of every value row are flattened into one row. For example, two value
                // rows with two parameters each give a single row of four values.
                TQO<object> row = new TQO<object>();
                for (int rowIndex = 0; rowIndex < this.valueRows.x(); rowIndex++) {
                    TbH[] values = this.valueRows.O(rowIndex);
                    for (int valueIndex = 0; valueIndex < values.Length; valueIndex++) {
                        TbH expression = values[valueIndex];
                        // Only TOa expressions add a value. Any other expression adds no slot at
                        // all, so the row gets shorter.
                        flag = !(expression is TOa);
                        if (!flag) {
                            TOa parameter = ((TOa)(expression));
                            object value;
                            flag = !parameter.I();
                            if (!flag) {
                                value = this.ResolveParameter(parameter, parameters);
                            } else {
                                TOH literal = parameter.XG();
                                // A missing literal, or one whose kind is TOE.Null, becomes null.
                                // Any other literal gives its m() value.
                                value = literal == null || literal.d() == TOE.Null ? ((object)(null)) : literal.m();
                            }
                            row.Add(value);
                        }
                    }
                }
                this.AddRow(row);
            }
        }
    }
    internal sealed class RedshiftBulkInsert : InsertBatchOperation {
        public RedshiftBulkInsert(CbS command) : base(command) {
        }
        /// <summary>
        /// Each batch is a new CxT built from the index, the shared pending rows, the options and
        /// the command passed in.
        /// </summary>
        protected internal override Cxv CreateInsertBatch(int index, TQO<TQO<object>> rows, Cbf options, CbS command) {
            Cxv result = new CxT(index, rows, options, command);
            return result;
        }
    }
}
