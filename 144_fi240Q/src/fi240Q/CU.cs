/*
 * Gathers Kerberos client settings from connection properties, the environment and a krb5
 * configuration file. The factory x reads KDC, realm, user, principal, ticket cache and
 * intermediate-realm options in a set order, because later steps reuse earlier results, and it
 * throws tW when a ticket cache search or a realm lookup fails. UU, Ua, UO and B each re-parse the
 * file located by Us with a fresh CR/Cj pair to read the default realm, realm names, encryption
 * types and KDC lists. Uh and UE prefer an explicitly configured KDC and fall back to the realm
 * lookup.
 */
using System;
using System.Collections.Generic;
namespace fi240Q
{
    internal class CU
    {
        private bool useTcp;
        private bool forwardable;
        private int verbosity;
        private int timeout;
        private int retryCount;
        private string user;
        private string password;
        private string kdcHost;
        private int kdcPort;
        private string realm;
        private string keytabFile;
        private string ticketCache;
        private string serviceKdcHost;
        private int serviceKdcPort;
        private string serviceRealm;
        private string servicePrincipal;
        private string encryptionTypes;
        private string server;
        private tj logger;
        private bool usePlatformApi;
        /// <summary>
        /// Filled by BuildRealmRoutes from the explicit intermediate lists and from the realms
        /// section of the krb5 file.
        /// </summary>
        private OGI<RealmRoute> intermediateRealms;
        /// <summary>
        /// The logger is assigned first, so the config-file reads later in this method, which go
        /// through Ua and B, can report parse failures.
        /// </summary>
        public static CU x(RI connectionProperties)
        {
            CU settings;
            settings = new CU();
            settings.logger = connectionProperties.dW();
            string kdc = connectionProperties.dJ("KerberosKDC");
            if (!kdc.oI())
            {
                // When bF over ':' gives two parts, they are read as host and port. Anything else
                // is taken whole as the host, with the port read from the separate KerberosKDCPort
                // property; both paths pass 88 to oX.
                string[] kdcParts = kdc.bF(true, ":");
                if (kdcParts.Length == 2)
                {
                    settings.kdcHost = kdcParts[0];
                    settings.kdcPort = kdcParts[1].oX(88);
                }
                else
                {
                    settings.kdcHost = kdc;
                    settings.kdcPort = connectionProperties.dJ("KerberosKDCPort").oX(88);
                }
            }
            string serviceKdc = connectionProperties.dJ("KerberosServiceKDC");
            if (!serviceKdc.oI())
            {
                // The service KDC follows the same host or host:port rules, reading
                // KerberosServiceKDCPort when the port is given separately.
                string[] serviceKdcParts = serviceKdc.bF(true, ":");
                if (serviceKdcParts.Length == 2)
                {
                    settings.serviceKdcHost = serviceKdcParts[0];
                    settings.serviceKdcPort = serviceKdcParts[1].oX(88);
                }
                else
                {
                    settings.serviceKdcHost = serviceKdc;
                    settings.serviceKdcPort = connectionProperties.dJ("KerberosServiceKDCPort").oX(88);
                }
            }
            else if (!kdc.oI())
            {
                // Without a separate service KDC, the service side copies the main KDC host and
                // port, so UE and Uh then return the same entry.
                settings.serviceKdcHost = settings.kdcHost;
                settings.serviceKdcPort = settings.kdcPort;
            }
            settings.server = connectionProperties.dJ("server");
            // Verbosity, Timeout, KerberosUseTCP, KerberosForwardable and UsePlatformKerberosAPI
            // are read with 3, 30, true, true and false passed to oX or oc.
            settings.verbosity = connectionProperties.dJ("Verbosity").oX(3);
            settings.timeout = connectionProperties.dJ("Timeout").oX(30);
            settings.useTcp = connectionProperties.dJ("KerberosUseTCP").oc(true);
            settings.forwardable = connectionProperties.dJ("KerberosForwardable").oc(true);
            settings.usePlatformApi = connectionProperties.dJ("UsePlatformKerberosAPI").oc(false);
            string kerberosUser = connectionProperties.dJ("kerberosuser");
            // kerberosuser is preferred over user whenever oI() is false for it.
            settings.user = !kerberosUser.oI() ? kerberosUser : connectionProperties.dJ("user");
            settings.password = connectionProperties.dJ("password");
            settings.realm = connectionProperties.dJ("KerberosRealm");
            settings.keytabFile = connectionProperties.dJ("kerberoskeytabfile");
            settings.ticketCache = connectionProperties.dJ("KerberosTicketCache");
            // An unset KerberosTicketCache falls back to the KRB5CCNAME environment variable, the
            // usual variable for a Kerberos credential cache location.
            if (settings.ticketCache.oI())
            {
                settings.ticketCache = System.Environment.GetEnvironmentVariable("KRB5CCNAME");
            }
            // Qualifies a bare user with the realm: user svc and realm R give svc@R. The else
            // branch derives the realm from a qualified user instead, so svc@R2 with no realm sets
            // realm to R2. A user that starts with '@' has IndexOf 0 and is left alone by both
            // branches.
            if (!settings.realm.oI() && !settings.user.oI() && settings.user.IndexOf('@') < 0)
            {
                settings.user = settings.user + "@" + settings.realm;
            }
            else if (settings.realm.oI() && !settings.user.oI() && settings.user.IndexOf('@') > 0)
            {
                settings.realm = settings.user.Substring(settings.user.IndexOf('@') + 1);
            }
            settings.servicePrincipal = connectionProperties.dJ("kerberosspn");
            settings.serviceRealm = connectionProperties.dJ("KerberosServiceRealm");
            // Runs after the user/realm step, so a realm learned from the user name also serves as
            // the service realm.
            if (settings.serviceRealm.oI())
            {
                settings.serviceRealm = settings.realm;
            }
            // server was read earlier because ExpandServicePrincipal may need it to resolve _HOST.
            if (!settings.servicePrincipal.oI())
            {
                settings.servicePrincipal = settings.ExpandServicePrincipal(settings.servicePrincipal);
            }
            // Called only after realm and logger are set; the config reads inside can throw tW and
            // abort construction.
            settings.intermediateRealms = BuildRealmRoutes(connectionProperties, settings);
            if (!settings.ticketCache.oI())
            {
                string cacheFile;
                cacheFile = null;
                // A plain cache value is used as-is. Values for which ty() holds, or that begin
                // with DIR:: or DIR:, go through the search in Ce.B instead. That search uses
                // serviceRealm and user, so both must be settled before this point.
                if (!settings.ticketCache.ty() && !settings.ticketCache.bb("DIR::", true) && !settings.ticketCache.bb("DIR:", true))
                {
                    cacheFile = settings.ticketCache;
                }
                if (cacheFile == null)
                {
                    try
                    {
                        cacheFile = Ce.B(settings.ticketCache, settings.serviceRealm, settings.user);
                    }
                    catch (Exception ex)
                    {
                        tj log = connectionProperties.dW();
                        if (log != null)
                        {
                            log.f(3, dW.D, "Search Ticket cache falied. Error: {0}", ex.na());
                            throw new tW("CoreException", ex.na(), ex);
                        }
                    }
                    // An empty search result clears ticketCache, logs at level 2 and aborts
                    // construction with tW.
                    if (cacheFile.oI())
                    {
                        if (settings.logger != null)
                        {
                            settings.logger.f(2, dW.D, "Search ticket cache from '{0}' failed, no matching credential found for realm '{1}'.", settings.ticketCache, settings.serviceRealm);
                        }
                        settings.ticketCache = null;
                        throw new tW("CoreException", "No Matching credential found.");
                    }
                    settings.ticketCache = cacheFile;
                }
            }
            // Retry count and encryption types are read last; br is given the pattern \s with an
            // empty replacement.
            settings.retryCount = connectionProperties.dJ("KerberosRetryCount").oX(3);
            settings.encryptionTypes = connectionProperties.dJ("KerberosEncryptionTypes").br("\\s", "");
            return settings;
        }
        /// <summary>
        /// Produces one RealmRoute per distinct td() key, merging two sources into routesByRealm.
        /// The explicit KerberosIntermediateRealms, KerberosIntermediateKDCHosts and
        /// KerberosIntermediateKDCPorts values are paired by position. Then every realm listed in
        /// the krb5 file contributes a route built from its first KDC entry, stored under the same
        /// kind of td() key after the explicit ones.
        /// </summary>
        private static OGI<RealmRoute> BuildRealmRoutes(RI connectionProperties, CU settings)
        {
            OGI<RealmRoute> routes;
            routes = new OGI<RealmRoute>();
            FMP<string, RealmRoute> routesByRealm;
            routesByRealm = new FMP<string, RealmRoute>();
            string realmsValue = connectionProperties.dJ("KerberosIntermediateRealms");
            string hostsValue = connectionProperties.dJ("KerberosIntermediateKDCHosts");
            string portsValue = connectionProperties.dJ("KerberosIntermediateKDCPorts");
            if (!realmsValue.oI())
            {
                string[] realms = realmsValue.bF(true, ",");
                string[] hosts = hostsValue.bF(true, ",");
                string[] ports = portsValue.bF(true, ",");
                // Hosts must pair one-to-one with realms, otherwise tW is thrown. Ports may be
                // fewer: for realms A,B with a single port entry, B falls back to 88, as does any
                // null port entry.
                if (realms.Length != hosts.Length)
                {
                    throw new tW("CoreException", "The intermediate host/realm were not matched for Kerberos");
                }
                for (int index = 0; index < realms.Length; index++)
                {
                    string realmName = realms[index];
                    string host = hosts[index];
                    int port = ports == null || index >= ports.Length || ports[index] == null ? 88 : ports[index].oX(88);
                    routesByRealm.T(realmName.td(), new RealmRoute(realmName, host, port));
                }
            }
            OGI<string> configuredRealms = settings.Ua();
            using (hdC<string> realmEnumerator = configuredRealms.w())
            {
                while (realmEnumerator.MoveNext())
                {
                    string realmName = realmEnumerator.Current;
                    OGI<string> kdcs = settings.B(realmName);
                    if (kdcs.Count == 0)
                    {
                        continue;
                    }
                    // Only the first KDC listed for a realm is used. Its port comes from oX with
                    // 88 when bF gives two parts, and is 88 otherwise.
                    string[] kdcParts = kdcs.US(0).bF(true, ":");
                    if (kdcParts.Length == 2)
                    {
                        routesByRealm.T(realmName.td(), new RealmRoute(realmName, kdcParts[0], kdcParts[1].oX(88)));
                    }
                    else
                    {
                        routesByRealm.T(realmName.td(), new RealmRoute(realmName, kdcParts[0], 88));
                    }
                }
            }
            // routes is filled with routesByRealm's values, walked through the key enumerator that
            // u() returns.
            htx realmKeys = routesByRealm.u();
            while (realmKeys.HE())
            {
                routes.Add(routesByRealm.u((string)realmKeys.Hd()));
            }
            return routes;
        }
        public int T()
        {
            int a;
            a = this.verbosity;
            return a;
        }
        public int h()
        {
            int a;
            a = this.timeout;
            return a;
        }
        public string s()
        {
            string a;
            a = this.user;
            return a;
        }
        public string L()
        {
            string a;
            a = this.password;
            return a;
        }
        public string v()
        {
            string a;
            a = this.servicePrincipal;
            return a;
        }
        public string j()
        {
            string a;
            a = this.ticketCache;
            return a;
        }
        public string I()
        {
            string a;
            a = this.keytabFile;
            return a;
        }
        public string r()
        {
            string a;
            a = this.serviceRealm;
            return a;
        }
        public string m()
        {
            string a;
            a = this.realm;
            return a;
        }
        public bool D()
        {
            bool a;
            a = this.useTcp;
            return a;
        }
        public bool p()
        {
            bool a;
            a = this.forwardable;
            return a;
        }
        public int F()
        {
            int a;
            a = this.retryCount;
            return a;
        }
        public string x()
        {
            string a;
            a = this.encryptionTypes;
            return a;
        }
        public void n(string types)
        {
            this.encryptionTypes = types;
        }
        public bool n()
        {
            bool a;
            a = this.usePlatformApi;
            return a;
        }
        public OGI<RealmRoute> UT()
        {
            OGI<RealmRoute> a;
            a = this.intermediateRealms;
            return a;
        }
        /// <summary>
        /// Returns the value of the first default_realm entry in libdefaults, with keys compared by
        /// on(). It returns null when the file fails s(), the section is missing or no such key
        /// exists. A parse failure is logged at level 3 and rethrown as tW.
        /// </summary>
        public string UU()
        {
            string defaultRealm;
            defaultRealm = null;
            string configFile = this.Us();
            if (configFile.s())
            {
                try
                {
                    CR config = new CR();
                    Cj parser = new Cj(config);
                    parser.B(configFile);
                    CM libDefaults = config.o("libdefaults");
                    if (libDefaults != null)
                    {
                        OGI<ConfigEntry> entries = libDefaults.g();
                        using (hdC<ConfigEntry> entryEnumerator = entries.w())
                        {
                            while (entryEnumerator.MoveNext())
                            {
                                ConfigEntry entry = entryEnumerator.Current;
                                if (entry.B().on("default_realm"))
                                {
                                    defaultRealm = entry.F();
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (this.logger != null)
                    {
                        this.logger.f(3, dW.D, "Parse krb5conf({0}) failed. Exception: {1}", configFile, ex.na());
                    }
                    throw new tW("CoreException", ex.na(), ex);
                }
            }
            return defaultRealm;
        }
        /// <summary>
        /// Lists the names of the child sections under realms, in stored order. The list is empty
        /// when the file fails s() or the section has no children. Parse failures are logged and
        /// rethrown as tW.
        /// </summary>
        public OGI<string> Ua()
        {
            OGI<string> realms;
            realms = new OGI<string>();
            string configFile = this.Us();
            if (configFile.s())
            {
                try
                {
                    CR config = new CR();
                    Cj parser = new Cj(config);
                    parser.B(configFile);
                    CM realmsSection = config.o("realms");
                    if (realmsSection != null && realmsSection.I())
                    {
                        OGI<CM> children = realmsSection.m();
                        for (int index = 0; index < children.fU(); index++)
                        {
                            realms.Add(children.US(index).u());
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (this.logger != null)
                    {
                        this.logger.f(3, dW.D, "Parse krb5conf({0}) failed. Exception: {1}", configFile, ex.na());
                    }
                    throw new tW("CoreException", ex.na(), ex);
                }
            }
            return realms;
        }
        /// <summary>
        /// Starts from all four SupportedEncryptionTypes joined with commas. The space-separated
        /// values of default_tgs_enctypes, default_tkt_enctypes and permitted_enctypes are kept
        /// only where ob finds them in that list, and are gathered in a HashSet, so a type named
        /// under several keys appears once. HashSet enumeration order is unspecified, so the joined
        /// order may vary. Parse failures here are only logged, and the default list is returned.
        /// </summary>
        public string UO()
        {
            string types;
            types = string.Join(",", SupportedEncryptionTypes);
            string configFile = this.Us();
            if (configFile.s())
            {
                try
                {
                    HashSet<string> configuredTypes = new HashSet<string>();
                    CR config = new CR();
                    Cj parser = new Cj(config);
                    parser.B(configFile);
                    CM libDefaults = config.o("libdefaults");
                    if (libDefaults != null)
                    {
                        OGI<ConfigEntry> entries = libDefaults.g();
                        using (hdC<ConfigEntry> entryEnumerator = entries.w())
                        {
                            while (entryEnumerator.MoveNext())
                            {
                                ConfigEntry entry = entryEnumerator.Current;
                                if (entry.B().on("default_tgs_enctypes") || entry.B().on("default_tkt_enctypes") || entry.B().on("permitted_enctypes"))
                                {
                                    string[] values = entry.F().bF(false, " ");
                                    for (int index = 0; index < values.Length; index++)
                                    {
                                        string type = values[index];
                                        if (SupportedEncryptionTypes.ob(type))
                                        {
                                            configuredTypes.Add(type);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (configuredTypes.Count != 0)
                    {
                        types = string.Join(",", configuredTypes);
                    }
                }
                catch (Exception ex)
                {
                    if (this.logger != null)
                    {
                        this.logger.f(3, dW.D, "Parse krb5conf({0}) failed. Exception: {1}", configFile, ex.na());
                    }
                }
            }
            return types;
        }
        /// <summary>
        /// Collects kdc values, then master_kdc values, for the realm. An absent file or a file
        /// that fails s() leaves the list empty, and an empty list throws through NoKdcFound. That
        /// exception is caught below, logged and rethrown as tW, so callers never receive an empty
        /// list.
        /// </summary>
        public OGI<string> B(string realmName)
        {
            OGI<string> kdcs;
            kdcs = new OGI<string>();
            string configFile = this.Us();
            try
            {
                if (configFile.s())
                {
                    kdcs = this.FindRealmKdcs(realmName, configFile);
                }
                if (kdcs.fU() == 0)
                {
                    throw NoKdcFound(realmName);
                }
            }
            catch (Exception ex)
            {
                if (this.logger != null)
                {
                    this.logger.f(3, dW.D, "Parse krb5conf({0}) failed. Exception: {1}", configFile, ex.na());
                }
                throw new tW("CoreException", ex.na(), ex);
            }
            return kdcs;
        }
        public OGI<string> Uh()
        {
            OGI<string> kdcs;
            kdcs = new OGI<string>();
            if (!this.kdcHost.oI())
            {
                kdcs.Add("{0}:{1}".@do(new string[] { this.kdcHost, this.kdcPort.ToString() }));
            }
            else
            {
                return this.B(this.realm);
            }
            return kdcs;
        }
        /// <summary>
        /// Service-side counterpart of Uh, using serviceKdcHost, serviceKdcPort and serviceRealm.
        /// </summary>
        public OGI<string> UE()
        {
            OGI<string> kdcs;
            kdcs = new OGI<string>();
            if (!this.serviceKdcHost.oI())
            {
                kdcs.Add("{0}:{1}".@do(new string[] { this.serviceKdcHost, this.serviceKdcPort.ToString() }));
            }
            else
            {
                return this.B(this.serviceRealm);
            }
            return kdcs;
        }
        /// <summary>
        /// KRB5_CONFIG is used unless oI() holds for it or s() is false for it. In that case the
        /// path depends on jF.Q(): names starting with Windows or Unix get the fixed paths, and any
        /// other name leaves the environment value as returned.
        /// </summary>
        protected string Us()
        {
            string configFile;
            configFile = System.Environment.GetEnvironmentVariable("KRB5_CONFIG");
            if (configFile.oI() || !configFile.s())
            {
                string osName = jF.Q();
                if (osName.StartsWith("Windows"))
                {
                    configFile = "C:\\ProgramData\\MIT\\Kerberos5\\krb5.ini";
                }
                else if (osName.StartsWith("Unix"))
                {
                    configFile = "/etc/krb5.conf";
                }
            }
            return configFile;
        }
        /// <summary>
        /// Any exception leaves the principal unchanged. Otherwise, the text ahead of a first '@'
        /// (when '@' is not at index 0) is taken through hdP.h and split at its first '/' into
        /// service and host. A host of exactly _HOST is replaced by the resolved server name, and
        /// no realm part is appended to the result.
        /// </summary>
        private string ExpandServicePrincipal(string principal)
        {
            string result;
            result = principal;
            try
            {
                string name;
                if (principal.IndexOf('@') > 0)
                {
                    name = hdP.h(principal, 0, principal.IndexOf('@'));
                }
                else
                {
                    name = principal;
                }
                hdR builder;
                builder = new hdR();
                int slash = name.IndexOf('/');
                if (slash > 0)
                {
                    string service = hdP.h(name, 0, slash);
                    string host = hdP.h(name, slash + 1);
                    if (host.Equals("_HOST"))
                    {
                        host = this.ResolveServerHostName();
                    }
                    builder.GM(service).GM("/").GM(host);
                }
                else
                {
                    builder.GM(name);
                }
                result = builder.ToString();
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Uses the host name from a DNS lookup of server; any lookup failure falls back to server
        /// as given.
        /// </summary>
        private string ResolveServerHostName()
        {
            try
            {
                return System.Net.Dns.GetHostEntry(this.server).HostName;
            }
            catch (Exception)
            {
                return this.server;
            }
        }
        /// <summary>
        /// Parses the file afresh on every call; kdc values precede master_kdc values, and
        /// duplicates between them are kept.
        /// </summary>
        private OGI<string> FindRealmKdcs(string realmName, string configFile)
        {
            CR config;
            config = new CR();
            Cj parser;
            parser = new Cj(config);
            parser.B(configFile);
            CM realmsSection = config.o("realms");
            OGI<string> kdcs = new OGI<string>();
            if (realmsSection != null)
            {
                realmsSection.T(realmName, "kdc", kdcs);
                realmsSection.T(realmName, "master_kdc", kdcs);
            }
            return kdcs;
        }
        /// <summary>
        /// Throws the built exception itself, so inside B it lands in B's catch and is wrapped in
        /// tW there.
        /// </summary>
        private static Exception NoKdcFound(string realmName)
        {
            hdR message;
            message = new hdR();
            message.GM("Kerberos Error: ").GM("Cannot find a valid KDC host for Kerberos Realm ").GM(realmName).GM(" from specified properties or krb5.conf/krb5.ini");
            throw new Exception(message.ToString());
        }
        public CU()
        {
        }
        /// <summary>
        /// The list UO filters against and joins as its default; names must match it exactly.
        /// </summary>
        private static readonly string[] SupportedEncryptionTypes = new string[] { "aes256-cts-hmac-sha1-96", "aes128-cts-hmac-sha1-96", "rc4-hmac", "des-cbc-md5" };
    }
}
