namespace DataProvider {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;

    internal partial class ConnectionHelper {

        /// <summary>
        /// Mutable box that GetStoredValue and SetStoredValue keep in an ICacheEntry under a key,
        /// so a stored value can be replaced by writing to Value and storing the same holder again.
        /// ClearValue, required by IResettable, sets Value to null.
        /// </summary>
        private sealed class ObjectHolder : IResettable {

            public object Value;

            public void ClearValue() {
                Value = null;
            }

            public ObjectHolder() {
            }
        }

        /// <summary>
        /// Filled once by the static constructor before any member of the class is used. Keys are
        /// lower-case type words, many also with an "xs:" prefix, and the Dictionary's default
        /// string comparer is ordinal and case-sensitive, so "Int" or "XS:INT" would not be found.
        /// </summary>
        private static Dictionary<String, Type> typeMap;

        /// <summary>
        /// Runs once under the runtime's type-initialization rules. Writing through the indexer
        /// means a repeated key would simply overwrite, and each alias family resolves to one CLR
        /// type: "integer", "xs:int" and "int32" all give Int32, and "numeric" gives Decimal.
        /// </summary>
        static ConnectionHelper() {
            //
            // Type table.
            //
            typeMap = new Dictionary<String, Type>();
            typeMap["string"] = typeof(String);
            typeMap["int"] = typeof(Int32);
            typeMap["int16"] = typeof(Int32);
            typeMap["xs:int"] = typeof(Int32);
            typeMap["integer"] = typeof(Int32);
            typeMap["xs:integer"] = typeof(Int32);
            typeMap["int32"] = typeof(Int32);
            typeMap["long"] = typeof(Int64);
            typeMap["xs:long"] = typeof(Int64);
            typeMap["int64"] = typeof(Int64);
            typeMap["bool"] = typeof(Boolean);
            typeMap["xs:bool"] = typeof(Boolean);
            typeMap["boolean"] = typeof(Boolean);
            typeMap["xs:boolean"] = typeof(Boolean);
            typeMap["datetime"] = typeof(DateTime);
            typeMap["xs:datetime"] = typeof(DateTime);
            typeMap["date"] = typeof(DateTime);
            typeMap["xs:date"] = typeof(DateTime);
            typeMap["decimal"] = typeof(Decimal);
            typeMap["xs:decimal"] = typeof(Decimal);
            typeMap["numeric"] = typeof(Decimal);
            typeMap["xs:numeric"] = typeof(Decimal);
            typeMap["time"] = typeof(TimeSpan);
            typeMap["xs:time"] = typeof(TimeSpan);
            typeMap["double"] = typeof(Double);
            typeMap["xs:double"] = typeof(Double);
            typeMap["object"] = typeof(System.Object);
            typeMap["type"] = typeof(Type);
        }

        public static System.Data.DbType ToDbType(Type type) {
            // Check if datatype is a timespan.
            if (type == typeof(TimeSpan)) {
                return System.Data.DbType.Time;
            }
            // TimeSpan has to be caught before this switch because Type.GetTypeCode reports it as
            // TypeCode.Object, like any type without its own code such as Guid or byte[], and that
            // would map to DbType.Object. An enum reports its underlying integer code, so an
            // int-based enum gives DbType.Int32. A null type yields TypeCode.Empty and Char has no
            // case, so both reach the throw.
            switch (System.Type.GetTypeCode(type)) {
                case TypeCode.SByte:
                    return System.Data.DbType.SByte;
                case TypeCode.UInt16:
                    return System.Data.DbType.UInt16;
                case TypeCode.UInt32:
                    return System.Data.DbType.UInt32;
                case TypeCode.UInt64:
                    return System.Data.DbType.UInt64;
                case TypeCode.Object:
                    return System.Data.DbType.Object;
                case TypeCode.DBNull:
                    return System.Data.DbType.Object;
                case TypeCode.Boolean:
                    return System.Data.DbType.Boolean;
                case TypeCode.Byte:
                    return System.Data.DbType.Byte;
                case TypeCode.Int16:
                    return System.Data.DbType.Int16;
                case TypeCode.Int32:
                    return System.Data.DbType.Int32;
                case TypeCode.Int64:
                    return System.Data.DbType.Int64;
                case TypeCode.Single:
                    return System.Data.DbType.Single;
                case TypeCode.Double:
                    return System.Data.DbType.Double;
                case TypeCode.Decimal:
                    return System.Data.DbType.Decimal;
                case TypeCode.DateTime:
                    return System.Data.DbType.DateTime;
                case TypeCode.String:
                    return System.Data.DbType.String;
                case TypeCode.Empty:
                default:
                    // Reached for TypeCode.Empty, which a null type produces, and for any code
                    // without a case, such as Char. The exception is a SystemException rather than
                    // an ArgumentException, which matters to callers that catch by type.
                    throw new System.SystemException(ErrorFactory5.q("Invalid data type"));
            }
        }

        /// <summary>
        /// Turns a DbType back into a short type word. Several types collapse, so the mapping
        /// cannot be reversed: SByte and Int16 both give "int", and Byte, UInt16 and UInt32 all
        /// give "uint". Any DbType without a case, for example Date, Guid or Binary, falls to
        /// "string".
        /// </summary>
        public static String ToTypeName(System.Data.DbType dbType) {
            switch (dbType) {
                case System.Data.DbType.SByte:
                    return "int";
                case System.Data.DbType.UInt16:
                    return "uint";
                case System.Data.DbType.UInt32:
                    return "uint";
                case System.Data.DbType.UInt64:
                    return "ulong";
                case System.Data.DbType.Boolean:
                    return "boolean";
                case System.Data.DbType.Byte:
                    return "uint";
                case System.Data.DbType.Int16:
                    return "int";
                case System.Data.DbType.Int32:
                    return "int";
                case System.Data.DbType.Int64:
                    return "long";
                case System.Data.DbType.Single:
                    return "float";
                case System.Data.DbType.Double:
                    return "double";
                case System.Data.DbType.Decimal:
                    return "decimal";
                case System.Data.DbType.DateTime:
                    return "datetime";
                case System.Data.DbType.Time:
                    return "time";
                default:
                    return "string";
            }
        }

        /// <summary>
        /// CommandBehavior is a flags enum, so the cast keeps the combined bits: SchemaOnly (2)
        /// together with KeyInfo (4) becomes 6. LogQueryStart and LogQueryEnd take the behavior in
        /// this integer form.
        /// </summary>
        public static int BehaviorToInt(System.Data.CommandBehavior behavior) {
            return (int)behavior;
        }

        public static CookieJar ParseConnectionString(string connectionString) {
            // Non-recursive parse, so an entry keyed "other" is stored like any other key and is
            // not expanded.
            return ParseConnectionStringOptions(connectionString, false);
        }

        /// <summary>
        /// Reads pairs from ConnectionStringParser until ReadPair returns null and collects them in
        /// a CookieJar, using each entry's Value as the key and its Label as the stored text. With
        /// recursive set, an "other" entry, matched on Value by StringUtil.tA and with a Label for
        /// which vO returns false, has that Label parsed again as a connection string and the
        /// nested pairs copied in. The nested parse is non-recursive, so only one level is
        /// expanded.
        /// </summary>
        public static CookieJar ParseConnectionStringOptions(string connectionString, bool recursive) {
            CookieJar result = new CookieJar();
            ConnectionStringParser parser = new ConnectionStringParser(connectionString);
            SettingEntry entry;
            while ((entry = parser.ReadPair()) != null) {
                // The nested branch skips the ContainsKey check used in the else branch, so keys
                // from an "other" block are passed to U even when the same key appeared earlier.
                if (recursive && StringUtil.tA("other", entry.Value) &&
                    !StringUtil.vO(entry.Label)) {
                    CookieJar nested = ParseConnectionString(entry.Label);
                    ConnectionStringEnumerator keys = nested.W();
                    while (keys.ie()) {
                        string key = (string)keys.ib();
                        result.U(key, nested.Y(key));
                    }
                } else {
                    // The first occurrence wins: a later entry with the same key is dropped
                    // because ContainsKey is checked before U. Entries with a null Value are
                    // dropped entirely, and a null Label is stored as the empty string.
                    if (entry.Value != null &&
                        !result.ContainsKey(entry.Value)) {
                        result.U(entry.Value,
                            entry.Label == null ?
                            "" : entry.Label);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Packs the current connection properties.
        /// </summary>
        /// <remarks>Expects the caller to grab the connection lock.</remarks>
        public static void BuildConnectionProperties(AttributeCollection2 properties, IDatabase connection) {
            // We handle all connection timings manually. Set this to true
            // to avoid sending unnecessary headers.
            properties.XP("usehttpkeepalive", "true");

            // From here on, options are copied one by one into properties with XP. Each is guarded
            // so that an option for which StringUtil.vO returns true is left out, and several keys
            // are renamed on the way, for example FirewallServer becomes firewall_server and
            // HTTPTestFile becomes __httptestfile. The connection id sent here is the
            // _userconnection option.
            properties.XP("connectionid", connection.GetConnectionOption("_userconnection"));
            // Only IDatabaseEx connections add a pool key, built from the owner connection's
            // connection string, and a userqueryid taken from GetCatalogName.
            if (connection is IDatabaseEx) {
                properties.XP("connectionpoolkey", ((IDatabaseEx)connection).GetOwnerConnection().BuildConnectionString());
                properties.XP("userqueryid", ((IDatabaseEx)connection).GetCatalogName());
            }
            if (connection.GetSettingValue(ConnectionOption.HttpInBufferSize) != null) {
                // GetSettingValue returns an object that is cast straight to int, so the setting
                // must hold a boxed Int32; any other boxed type throws InvalidCastException here.
                // The int is then turned into text by concatenating it with "".
                properties.XP("HttpInBufferSize", (int)connection.GetSettingValue(ConnectionOption.HttpInBufferSize) + "");
            }

            if (!StringUtil.vO(connection.GetConnectionOption("UsePlatformSSLValidator"))) {
                properties.XP("UsePlatformSSLValidator", connection.GetConnectionOption("UsePlatformSSLValidator"));
            }

            if (!StringUtil.vO(connection.GetConnectionOption("JavaTrustStorePath"))) {
                properties.XP("JavaTrustStorePath", connection.GetConnectionOption("JavaTrustStorePath"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("JavaTrustStoreType"))) {
                properties.XP("JavaTrustStoreType", connection.GetConnectionOption("JavaTrustStoreType"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("JavaTrustStoreProvider"))) {
                properties.XP("JavaTrustStoreProvider", connection.GetConnectionOption("JavaTrustStoreProvider"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("JavaTrustStorePassword"))) {
                properties.XP("JavaTrustStorePassword", connection.GetConnectionOption("JavaTrustStorePassword"));
            }

            // PageSize is the one option that defers to properties. When the caller already put a
            // PageSize there, one for which vO returns false, the connection option is ignored.
            if (StringUtil.vO(properties.Lf("PageSize")) && !StringUtil.vO(connection.GetConnectionOption("PageSize"))) {
                properties.XP("PageSize", connection.GetConnectionOption("PageSize"));
            }

            if (!StringUtil.vO(connection.GetConnectionOption("SSLCert"))) {
                properties.XP("SSLCert", connection.GetConnectionOption("SSLCert"));
            }
            // SSLCert and SSLServerCert both write the SSLCert key, with SSLServerCert second, so
            // when both are set XP is called twice for that key.
            if (!StringUtil.vO(connection.GetConnectionOption("SSLServerCert"))) {
                properties.XP("SSLCert", connection.GetConnectionOption("SSLServerCert"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("Logfile"))) {
                properties.XP("Logfile", connection.GetConnectionOption("Logfile"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("Verbosity"))) {
                properties.XP("Verbosity", connection.GetConnectionOption("Verbosity"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("charset"))) {
                properties.XP("charset", connection.GetConnectionOption("charset"));
            }

            if (!StringUtil.vO(connection.GetConnectionOption("FirewallServer"))) {
                properties.XP("firewall_server", connection.GetConnectionOption("FirewallServer"));
            }

            String firewallType = connection.GetConnectionOption("FirewallType");
            // FirewallType is skipped when vO returns true for it or tA matches it to "NONE".
            // Otherwise it is sent upper-cased, so "tunnel" goes out as "TUNNEL"; ToUpper uses the
            // current culture.
            if (!(StringUtil.vO(firewallType) || StringUtil.tA(firewallType, "NONE"))) {
                properties.XP("firewall_type", firewallType.ToUpper());
            }

            if (!StringUtil.vO(connection.GetConnectionOption("FirewallUser"))) {
                properties.XP("firewall_user", connection.GetConnectionOption("FirewallUser"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("FirewallPassword"))) {
                properties.XP("firewall_password", connection.GetConnectionOption("FirewallPassword"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("FirewallPort"))) {
                properties.XP("firewall_port", connection.GetConnectionOption("FirewallPort"));
            }

            if (!StringUtil.vO(connection.GetConnectionOption("ProxyAutoDetect"))) {
                // ProxyAutoDetect and ProxyAuthScheme are upper-cased as well, unlike the other
                // proxy options, which pass through as given.
                properties.XP("proxy_auto", connection.GetConnectionOption("ProxyAutoDetect").ToUpper());
            }
            if (!StringUtil.vO(connection.GetConnectionOption("ProxyAuthScheme"))) {
                properties.XP("proxy_authscheme", connection.GetConnectionOption("ProxyAuthScheme").ToUpper());
            }
            if (!StringUtil.vO(connection.GetConnectionOption("ProxySSLType"))) {
                properties.XP("proxy_ssltype", connection.GetConnectionOption("ProxySSLType"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("ProxyServer"))) {
                properties.XP("proxy_server", connection.GetConnectionOption("ProxyServer"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("ProxyUser"))) {
                properties.XP("proxy_user", connection.GetConnectionOption("ProxyUser"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("ProxyPassword"))) {
                properties.XP("proxy_password", connection.GetConnectionOption("ProxyPassword"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("ProxyPort"))) {
                properties.XP("proxy_port", connection.GetConnectionOption("ProxyPort"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("ProxyExceptions"))) {
                properties.XP("proxy_exceptions", connection.GetConnectionOption("ProxyExceptions"));
            }

            if (!StringUtil.vO(connection.GetConnectionOption("Timeout"))) {
                properties.XP("timeout", connection.GetConnectionOption("Timeout"));
            }

            if (!StringUtil.vO(connection.GetConnectionOption("HTTPTestFile"))) {
                properties.XP("__httptestfile", connection.GetConnectionOption("HTTPTestFile"));
            }
            // If the test file is being generated, then everything
            // else will be ignored.
            if (!StringUtil.vO(connection.GetConnectionOption("GenerateHTTPTestFile"))) {
                // Generating a test file also uses a stream directory. GetTestFileStreamDirectory
                // can return null, and then no __genhttptestfilestreamdir key is written.
                properties.XP("__genhttptestfile", connection.GetConnectionOption("GenerateHTTPTestFile"));
                string genFileStreamDir = GetTestFileStreamDirectory(connection);
                if (!StringUtil.vO(genFileStreamDir)) {
                    properties.XP("__genhttptestfilestreamdir", genFileStreamDir);
                }
            }
            if (!StringUtil.vO(connection.GetConnectionOption("GenerateHTTPTestFileParams"))) {
                properties.XP("__genhttptestfileparams", connection.GetConnectionOption("GenerateHTTPTestFileParams"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("UseHTTPLight"))) {
                // The UseHTTPLight option is sent under the UsePlatformHTTP key.
                properties.XP("UsePlatformHTTP", connection.GetConnectionOption("UseHTTPLight"));
            }
            // UseManagedSecurityAPI
            if (!StringUtil.vO(connection.GetConnectionOption("UseManagedSecurityAPI"))) {
                properties.XP("usemanagedsecurityapi", connection.GetConnectionOption("UseManagedSecurityAPI"));
            }
            // UseInternalSecurityAPI
            if (!StringUtil.vO(connection.GetConnectionOption("UseInternalSecurityAPI"))) {
                properties.XP("useinternalsecurityapi", connection.GetConnectionOption("UseInternalSecurityAPI"));
            }
            // UseNTLMv1
            if (!StringUtil.vO(connection.GetConnectionOption("UseNTLMv1"))) {
                properties.XP("usentlmv1", connection.GetConnectionOption("UseNTLMv1"));
            }

            // UseHTTPKeepAlive
            if (!StringUtil.vO(connection.GetConnectionOption("UseHTTPKeepAlive"))) {
                // This is the second XP call for usehttpkeepalive, after the fixed "true" at the
                // start of the method, and it is made only when the UseHTTPKeepAlive option is
                // set.
                properties.XP("usehttpkeepalive", connection.GetConnectionOption("UseHTTPKeepAlive"));
            }
            // RecordToFile
            if (!StringUtil.vO(connection.GetConnectionOption("RecordToFile"))) {
                properties.XP("recordtofile", connection.GetConnectionOption("RecordToFile"));
            }
            // Kerberos
            if (!StringUtil.vO(connection.GetConnectionOption("kerberosspn"))) {
                properties.XP("kerberosspn", connection.GetConnectionOption("kerberosspn"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("kerberostoken"))) {
                properties.XP("kerberostoken", connection.GetConnectionOption("kerberostoken"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("kerberoskeytabfile"))) {
                properties.XP("kerberoskeytabfile", connection.GetConnectionOption("kerberoskeytabfile"));
            }
            
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosTicketCache"))) {
                properties.XP("KerberosTicketCache", connection.GetConnectionOption("KerberosTicketCache"));
            }
            else {
                // When no KerberosTicketCache option is set, the KRB5CCNAME environment variable
                // is tried. Its value is passed on only when vO returns false for it and
                // StringUtil.Y returns true. GetEnvironmentValue returns null for an unset
                // variable, and that null is what vO then receives.
                String tmpTicketCache = GetEnvironmentValue("KRB5CCNAME", null, connection.GetEventLog());
                if (!(StringUtil.vO(tmpTicketCache) || !StringUtil.Y(tmpTicketCache))) {
                    properties.XP("KerberosTicketCache", tmpTicketCache);
                }
            }
            
            // New Kerberos Properties
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosKDC"))) {
                properties.XP("KerberosKDC", connection.GetConnectionOption("KerberosKDC"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosKDCPort"))) {
                properties.XP("KerberosKDCPort", connection.GetConnectionOption("KerberosKDCPort"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosRealm"))) {
                properties.XP("KerberosRealm", connection.GetConnectionOption("KerberosRealm"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosServiceKDC"))) {
                properties.XP("KerberosServiceKDC", connection.GetConnectionOption("KerberosServiceKDC"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosServiceKDCPort"))) {
                properties.XP("KerberosServiceKDCPort", connection.GetConnectionOption("KerberosServiceKDCPort"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosServiceRealm"))) {
                properties.XP("KerberosServiceRealm", connection.GetConnectionOption("KerberosServiceRealm"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosEncryptionTypes"))) {
                properties.XP("KerberosEncryptionTypes", connection.GetConnectionOption("KerberosEncryptionTypes"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosIntermediateRealms"))) {
                properties.XP("KerberosIntermediateRealms", connection.GetConnectionOption("KerberosIntermediateRealms"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosIntermediateKDCHosts"))) {
                properties.XP("KerberosIntermediateKDCHosts", connection.GetConnectionOption("KerberosIntermediateKDCHosts"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosIntermediateKDCPorts"))) {
                properties.XP("KerberosIntermediateKDCPorts", connection.GetConnectionOption("KerberosIntermediateKDCPorts"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosUseTCP"))) {
                properties.XP("KerberosUseTCP", connection.GetConnectionOption("KerberosUseTCP"));
            }
            // OAuth
            if (!StringUtil.vO(connection.GetConnectionOption("OAuthTokenLeaseTime"))) {
                properties.XP("OAuthTokenLeaseTime", connection.GetConnectionOption("OAuthTokenLeaseTime"));
            }
            // webservertimeout
            if (!StringUtil.vO(connection.GetConnectionOption("webservertimeout"))) {
                properties.XP("webservertimeout", connection.GetConnectionOption("webservertimeout"));
            }
            // SSLClientCertType
            if (!StringUtil.vO(connection.GetConnectionOption("SSLClientCertType"))) {
                properties.XP("SSLClientCertType", connection.GetConnectionOption("SSLClientCertType"));
            }
            // SSLClientCert
            if (!StringUtil.vO(connection.GetConnectionOption("SSLClientCert"))) {
                properties.XP("SSLClientCert", connection.GetConnectionOption("SSLClientCert"));
            }
            // SSLClientCertPassword
            if (!StringUtil.vO(connection.GetConnectionOption("SSLClientCertPassword"))) {
                properties.XP("SSLClientCertPassword", connection.GetConnectionOption("SSLClientCertPassword"));
            }
            // SSLClientCertSubject
            if (!StringUtil.vO(connection.GetConnectionOption("SSLClientCertSubject"))) {
                properties.XP("SSLClientCertSubject", connection.GetConnectionOption("SSLClientCertSubject"));
            }

            // SupportEnhancedSQL
            if (!StringUtil.vO(connection.GetConnectionOption("SupportEnhancedSQL"))) {
                properties.XP("SupportEnhancedSQL", connection.GetConnectionOption("SupportEnhancedSQL"));
            }

            // ReturnCatalog
            if (!StringUtil.vO(connection.GetConnectionOption("ReturnCatalog"))) {
                properties.XP("ReturnCatalog", connection.GetConnectionOption("ReturnCatalog"));
            }

            // ReturnSchema
            if (!StringUtil.vO(connection.GetConnectionOption("ReturnSchema"))) {
                properties.XP("ReturnSchema", connection.GetConnectionOption("ReturnSchema"));
            }

            // COOKIES
            if (!StringUtil.vO(connection.GetConnectionOption("cookies"))) {
                AddCookies(connection.GetConnectionOption("cookies"), properties);
            }

            // OAuthPasswordGrantMode
            if (!StringUtil.vO(connection.GetConnectionOption("oauthpasswordgrantmode"))) {
                string authPasswordGrantMode = connection.GetConnectionOption("oauthpasswordgrantmode");
                // Any grant mode that tA does not match to "Basic" selects sendAuthViaPostData.
                // Both choices are written under the same other_options key.
                if (StringUtil.tA(authPasswordGrantMode, "Basic")) {
                    properties.XP("other_options", "useBasicAuthToGetToken");
                } else {
                    properties.XP("other_options", "sendAuthViaPostData");
                }
            }

            if (!StringUtil.vO(connection.GetConnectionOption("OEMOAuthSuccess"))) {
                properties.XP("OEMOAuthSuccess", connection.GetConnectionOption("OEMOAuthSuccess"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("OEMOAuthFailure"))) {
                properties.XP("OEMOAuthFailure", connection.GetConnectionOption("OEMOAuthFailure"));
            }

            // User Agent
            if (!StringUtil.vO(connection.GetConnectionOption("UserAgent"))) {
                properties.XP("UserAgent", connection.GetConnectionOption("UserAgent"));
            }

            // Internal Parameters
            RecordList2<string> internalConfigs = connection.GetWarningMessages();
            // GetWarningMessages supplies the option names scanned here, and only names starting
            // with the lower-case text "intconfig" take part, because string.StartsWith is
            // case-sensitive. The name sent on is StringSlicer.j applied at offset 9, the length
            // of "IntConfig". The value is read back under the full option name and written as
            // name=value under internalconfig#.
            using (ItemEnumerator<string> configEnumerator = internalConfigs.CreateEnumerator()) {
                while (configEnumerator.MoveNext()) {
                    string internalConfig = configEnumerator.Current;
                    if (internalConfig != null && internalConfig.StartsWith("intconfig")) {
                        string config_key_name = StringSlicer.j(internalConfig, "IntConfig".Length);
                        string config_key_value = connection.GetConnectionOption(internalConfig);
                        if (!StringUtil.vO(config_key_name) && !StringUtil.vO(config_key_value)) {
                            properties.XP("internalconfig#", config_key_name + "=" + config_key_value);
                        }
                        else {
                            // An intconfig entry whose derived name or value is rejected by vO
                            // ends the whole method with DetailedException. Every option handled
                            // after this point, including sensitiveurlparams, is then never
                            // written, and the keys already added remain in properties.
                            throw new DetailedException("Connection Exception", "Internal config name and value cannot be empty.");
                        }
                    }
                }
            }

            // RetryStatusCodes
            if (!StringUtil.vO(connection.GetConnectionOption("RetryStatusCodes"))) {
                properties.XP("RetryStatusCodes", connection.GetConnectionOption("RetryStatusCodes"));
            }

            // KeyNotFoundStatusCodes
            if (!StringUtil.vO(connection.GetConnectionOption("KeyNotFoundStatusCodes"))) {
                properties.XP("KeyNotFoundStatusCodes", connection.GetConnectionOption("KeyNotFoundStatusCodes"));
            }

            // PlatformErrors
            if (!StringUtil.vO(connection.GetConnectionOption("PlatformErrors"))) {
                properties.XP("PlatformErrors", connection.GetConnectionOption("PlatformErrors"));
            }

            // XPathHashingAlgorithm
            if (!StringUtil.vO(connection.GetConnectionOption("XPathHashingAlgorithm"))) {
                properties.XP("XPathHashingAlgorithm", connection.GetConnectionOption("XPathHashingAlgorithm"));
            }

            // CUSTOM HTTP HEADERS
            if (!StringUtil.vO(connection.GetConnectionOption("customheaders"))) {
                // be able to split on /n.
                String[] headers = StringUtil.Ui(StringUtil.ty(connection.GetConnectionOption("customheaders"), "\\r\\n", "\n"), '\n');
                // The escaped four-character text backslash-r-backslash-n in the option is handed
                // to ty together with a real newline, Ui splits the result on '\n', and any stray
                // '\r' is then removed from each piece. A header needs a ':' after its first
                // character and at least one character after the colon, and one space right after
                // the colon is skipped. For "X-Id: 42" the name is "X-Id" and the value "42";
                // "X-Id:" and ":x" are dropped, and "A:  b" keeps the value " b".
                for (int headerIndex = 0; headerIndex < headers.Length; headerIndex++) {
                    // CRLFSplit would otherwise obscure the individual header.
                    headers[headerIndex] = headers[headerIndex].Replace("\r", "");

                    int separatorIndex = headers[headerIndex].IndexOf(':');
                    if (separatorIndex > 0 && headers[headerIndex].Length > separatorIndex + 1) {
                        // Name and value are written back to back for each header, under
                        // header:name# and header:value#. The name is not trimmed.
                        properties.XP("header:name#", headers[headerIndex].Substring(0, separatorIndex));
                        if (headers[headerIndex][separatorIndex + 1] == ' ') {
                            separatorIndex++;
                        }
                        properties.XP("header:value#", headers[headerIndex].Substring(separatorIndex + 1));
                    }
                }
            }
            // Custom URL parameters
            if (!StringUtil.vO(connection.GetConnectionOption("customurlparams"))) {
                properties.XP("customurlparams", connection.GetConnectionOption("customurlparams"));
            }

            // Sensitive URL parameters
            SqlBuilder sensitiveParams = new SqlBuilder();
            String[] defaultPublicParams = DriverConfig.GetSensitiveKeys();
            for (int i = 0; i < defaultPublicParams.Length; i++) {
                String param = defaultPublicParams[i];
                if (sensitiveParams.I() > 0) {
                    sensitiveParams.NM(",");
                }
                sensitiveParams.NM(param);
            }

            String[] defaultPrivateParams = DriverConfig.GetPasswordKeys();
            for (int i = 0; i < defaultPrivateParams.Length; i++) {
                String param = defaultPrivateParams[i];
                if (sensitiveParams.I() > 0) {
                    sensitiveParams.NM(",");
                }
                sensitiveParams.NM(param);
            }

            if (connection is ConnectionContext && ((ConnectionContext)connection).GetAuthProvider() != null) {
                // Any exception while reading the profile fields is ignored, and the list stays as
                // built from the two DriverConfig arrays.
                try {
                    String profileSpecificFields = ((ConnectionContext)connection).GetAuthHeaders().j("SensitiveProfileProps");
                    if (sensitiveParams.I() > 0) {
                        sensitiveParams.NM(",");
                    }
                    sensitiveParams.NM(profileSpecificFields);
                } catch (Exception) {
                    // no op
                }
            }
            properties.XP("sensitiveurlparams", sensitiveParams.ToString());

            // Determine the connections EvdeFenApp (is it CloudHub)
            String evdefenApp = connection.GetConnectionOption("EvdeFenApp");
            // The connection is marked only when tA matches one of four fixed application names.
            // For any other value, neither IsEvdeFenApp nor EvdeFenApp is written.
            if (StringUtil.tA(evdefenApp, "CloudHub") || StringUtil.tA(evdefenApp, "DataSync") || StringUtil.tA(evdefenApp, "ArcESB")
                    || StringUtil.tA(evdefenApp, "APIServer")) {
                properties.XP("IsEvdeFenApp", "true");
                properties.XP("EvdeFenApp", evdefenApp);
            }
        }

        /// <summary>
        /// Decides where generated test-file streams go, or returns null. Without
        /// GenerateHTTPTestFile nothing is returned, an explicit GenerateHTTPTestFileStreamDir
        /// matched by tA to "ignore" also yields null, and any other explicit value is returned
        /// unchanged. Otherwise the directory is derived from the test-file path as shown below.
        /// </summary>
        private static String GetTestFileStreamDirectory(IDatabase connection) {
            String origTestfile = connection.GetConnectionOption("GenerateHTTPTestFile");
            if (StringUtil.vO(origTestfile)) {
                return null;
            }
            String streamDirString = connection.GetConnectionOption("GenerateHTTPTestFileStreamDir");
            if (StringUtil.tA(streamDirString, "ignore")) {
                return null;
            }
            if (!StringUtil.vO(streamDirString)) {
                return streamDirString;
            }
            // we need to figure it out
            String testSuiteBinariesPath = GetTestFilePath("");
            try {
                String fixedUpTestfile = StringUtil.tt(origTestfile, testSuiteBinariesPath);
                int slash = fixedUpTestfile.IndexOf("\\");
                if (slash != -1) {
                    String tentativeVersion = StringSlicer.g(fixedUpTestfile, 0, slash);
                    if (!tentativeVersion.Equals("..")) {
                        return StringUtil.F(StringUtil.F(testSuiteBinariesPath, tentativeVersion), "file-stream");
                    }
                }
            } catch (DetailedException) {
                // Invalid test file, so we can't set the stream directory.
            }
            return null;
        }

        public static Boolean HasHttpTestFile(IDatabase connection) {
            // True when vO returns false for either HTTPTestFile or GenerateHTTPTestFile.
            return !StringUtil.vO(connection.GetConnectionOption("HTTPTestFile")) || !StringUtil.vO(connection.GetConnectionOption("GenerateHTTPTestFile"));
        }

        /// <summary>
        /// Splits the text on ';' and trims each piece, and a piece without '=' is skipped. The
        /// name is the text before the first '=' and the value everything after it, or "" when '='
        /// is last. For "a=1; b=; c" this writes a with "1" at index 0 and b with "" at index 1,
        /// and skips c. The index passed is the piece's position, not a count of cookies written,
        /// so "c; a=1" places a at index 1.
        /// </summary>
        public static void AddCookies(String cookies, AttributeCollection2 properties) {
            String[] cookieArray = StringUtil.Ui(cookies, ';');
            for (int i = 0; i < cookieArray.Length; i++) {
                String s = cookieArray[i].Trim();
                if (s.IndexOf('=') > -1) {
                    // If there's no '=' or the '=' is at the end of the string, do nothing.
                    // if there is a value, but it is empty, then ( att=val; att2=; att3= )for instance
                    // the cookie will be there but with an empty value.
                    String cname = StringSlicer.g(s, 0, s.IndexOf('='));
                    String cvalue = "";
                    if (s.IndexOf('=') < s.Length - 1) {
                        cvalue = StringSlicer.j(s, s.IndexOf('=') + 1);
                    }
                    AddCookie(properties, cname, cvalue, i);
                }
            }
        }

        /// <summary>
        /// With an index of 0 or more, the pair goes to Ve for the cookiename and cookievalue slots
        /// at that index. A negative index uses XP with the '#' keys instead, but AddCookies always
        /// passes its loop position, which starts at 0.
        /// </summary>
        private static void AddCookie(AttributeCollection2 properties, String name, String value, int index) {
            if (index > -1) {
                properties.Ve("cookiename", name, index);
                properties.Ve("cookievalue", value, index);
            } else {
                properties.XP("cookiename#", name);
                properties.XP("cookievalue#", value);
            }
        }

        /// <summary>
        /// Wraps a value in double quotes only when it contains '=' or ';', and doubles any
        /// embedded double quote, so a=b"c becomes "a=b""c". A value with quotes but no '=' or ';'
        /// is returned unchanged, as are null and the empty string.
        /// </summary>
        public static String QuoteIfNeeded(String value) {
            if (value != null && value.Length > 0) {
                // we only need to surround it with quotes if it contains characters that need escaping
                if (value.IndexOf('=') > -1 || value.IndexOf(';') > -1) {
                    return '\"' + value.Replace("\"", "\"\"") + '\"';
                }
            }

            return value;
        }

        /// <summary>
        /// Retrieves all values compared against the given column from a
        /// condition tree. If the condition is null, null is returned.
        /// </summary>
        internal static Expression[] FlattenConditions(Predicate condition, String columnName) {
            if (condition == null) {
                return null;
            }
            // Work-list walk: pending is seeded with the whole condition and each pass takes the
            // item given by T(0). A BinaryPredicate adds both of its sides whatever its operator,
            // so values under OR and under AND are gathered alike. Only comparisons with the
            // column on the left, matched by ColumnExpression.Equals against the name, contribute,
            // so a comparison written as 5 = foo is not collected.
            ResultList<Expression> pending = new ResultList<Expression>();
            pending.Add(condition);

            RecordList2<Expression> values = new RecordList2<Expression>();

            while (pending.d() > 0) {
                Expression current = pending.T(0);
                if (current is ComparePredicate) {
                    ComparePredicate comparison = (ComparePredicate)current;
                    if (comparison.r() is ColumnExpression) {
                        if (((ColumnExpression)comparison.r()).Equals(columnName)) {
                            // For IN, each list item becomes a separate value, so foo IN (5, 6)
                            // adds 5 and 6. Every other operator, including <, LIKE and NOT_IN,
                            // adds its right-hand expression once, so for NOT_IN the list
                            // expression is added as a single value.
                            if (comparison.d() == ComparisonKind.IN) {
                                // foo in (5, 6, 7, 8) is mathematically
                                // equivalent to foo = 5 or foo = 6 or foo = 7
                                // or foo = 8.
                                Expression[] items = ((ExpressionGroup)comparison.C()).q();
                                for (int i = 0; i < items.Length; i++) {
                                    values.Add(items[i]);
                                }
                            } else {
                                values.Add(comparison.C());
                            }
                        }
                    }
                } else if (current is BinaryPredicate) {
                    BinaryPredicate binary = (BinaryPredicate)current;
                    pending.Add(binary.GetLeft());
                    pending.Add(binary.GetRight());
                }
            }
            // When a condition was given but no comparison matched, the result is an empty array,
            // not null.
            return values.ToArray();
        }

        /// <summary>
        /// likeOnly limits the search to LIKE comparisons; otherwise a null kinds array lets
        /// FindFirstMatch accept any operator.
        /// </summary>
        public static Expression FindFirstByType(Predicate condition, String columnName, bool likeOnly) {
            return FindFirstMatch(condition, columnName, likeOnly ?
                        new ComparisonKind[] {ComparisonKind.LIKE} :
                        null);
        }

        /// <summary>
        /// Walks the condition tree with the same work list as FlattenConditions and returns the
        /// right-hand expression of the first comparison, in that walk order, whose left side is
        /// the named column and whose operator is in kinds. A null kinds accepts every operator,
        /// while an empty array accepts none, so the result is then always null. Comparisons with
        /// the column on the right never match.
        /// </summary>
        public static Expression FindFirstMatch(Predicate condition, String columnName, ComparisonKind[] kinds) {
            if (condition == null) {
                return null;
            }
            ResultList<Expression> pending = new ResultList<Expression>();
            pending.Add(condition);
            while (pending.d() > 0) {
                Expression current = pending.T(0);
                if (current is ComparePredicate) {
                    ComparePredicate comparison = (ComparePredicate)current;
                    if (comparison.r() is ColumnExpression &&
                        ((ColumnExpression)comparison.r()).Equals(columnName)) {
                        if (kinds != null) {
                            ComparisonKind[] allowed = kinds;
                            for (int i = 0; i < allowed.Length; i++) {
                                ComparisonKind kind = allowed[i];
                                if (comparison.d() == kind) {
                                        return comparison.C();
                                }
                            }
                        } else {
                            return comparison.C();
                        }
                    }
                } else if (current is BinaryPredicate) {
                    BinaryPredicate binary = (BinaryPredicate)current;
                    pending.Add(binary.GetLeft());
                    pending.Add(binary.GetRight());
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan that returns the first parameter whose text matches the placeholder's name
        /// through StringUtil.r. A leading '@' on the searched name is skipped, by starting at
        /// offset 1, when the name is longer than one character, but a leading '@' on the
        /// candidate's text is not, unlike in FindParameterForColumn. A null list gives a count of
        /// 0 and so null, and parameter.GetName() is read inside the loop, so it must not return
        /// null.
        /// </summary>
        public static TypedValue FindParameterByName(TypedValueList parameters, ValueExpression parameter) {
            int count = parameters == null ? 0 : parameters.E();
            for (int i = 0; i < count; i++) {
                TypedValue candidate = parameters.p(i);

                String stringParameterName = parameter.GetName();
                // If the parameter name starts with an @, skip the first
                // character of the specified parameter.
                if (stringParameterName.Length > 1 && '@' == stringParameterName[0]) {
                    if (StringUtil.r(stringParameterName, 1, candidate.GetText(), 0)) {
                        return candidate;
                    }
                } else if (StringUtil.r(stringParameterName, 0, candidate.GetText(), 0)) {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives every named placeholder in the statement's node a value from parameters, found by
        /// FindParameterForColumn, so a leading '@' on either side is ignored when matching. A
        /// missing statement, node or placeholder list makes this a no-op, and unnamed placeholders
        /// are left alone.
        /// </summary>
        public static void BindParameters(ParsedStatement statement, TypedValueList parameters, DateFormats formats) {
            if (statement == null || statement.GetNode() == null) {
                return;
            }
            ItemList2<ValueExpression> placeholders = statement.GetNode().Y();
            if (placeholders == null) {
                return;
            }

            foreach (ValueExpression param in placeholders) {
                if (!param.HasName())
                    continue;

                TypedValue value = FindParameterForColumn(parameters, param.GetName());
                // A named placeholder with no matching value throws DetailedException.
                // Placeholders earlier in the list have already had SetValue called, so the
                // statement can be left partly bound.
                if (value == null) {
                    throw new DetailedException("EvdeFenStatement",
                                       ErrorFactory5.q("Unable to bind the parameter: {0}.", param.GetName()));
                }

                // Each value is wrapped in a SqlValue built from the parameter's size, its raw
                // value and the caller's date formats.
                param.SetValue(new SqlValue(value.GetSize(), value.GetValue(), formats));
            }

        }

        /// <summary>
        /// Logs one page: the result count and the elapsed time, computed as Clock.r() minus
        /// startTime, so startTime must come from that same clock. A non-null next-page token goes
        /// through RedactionRules.RedactWithKeys with AccessTokenNames, and the log receives that
        /// output rather than the raw token.
        /// </summary>
        public static void LogPageResult(ConnectionContext connection, String nextPage, long resultCount, long startTime) {
            SqlBuilder message = new SqlBuilder();
            message.NM(LocalizedMessages2.Format("Page successful: {0} results ({1} ms)",
                                               resultCount, Clock.r() - startTime));
            if (nextPage != null) {
                RedactionRules nextPageQual = new RedactionRules();
                String nextKey = nextPageQual.RedactWithKeys(nextPage, "key_value", RedactionRules.AccessTokenNames);
                message.NM(" ").NM(LocalizedMessages2.Format("NextPage: [{0}]", nextKey));
            }
            connection.WriteLog(2, LogEntry.ExecPageLog,
                message.ToString());
        }

        /// <summary>
        /// Does nothing when the connection has no event log. At most one mode suffix is added: the
        /// SchemaFlags tests run in the order U, C, r and the first that passes picks the label, so
        /// a behavior with several flags set reports only one mode.
        /// </summary>
        public static void LogQueryStart(IDatabaseEx connection, String sql, int behavior) {
            if (connection.GetEventLog() == null) {
                return;
            }
            SqlBuilder message = new SqlBuilder();
            message.NM(LocalizedMessages2.Format("Executing query: [{0}]", sql));
            if (SchemaFlags.U(behavior)) {
                message.NM(" ").NM(LocalizedMessages2.Format("Mode: [Schema Only]"));
            } else if (SchemaFlags.C(behavior)) {
                message.NM(" ").NM(LocalizedMessages2.Format("Mode: [Key Info]"));
            } else if (SchemaFlags.r(behavior)) {
                message.NM(" ").NM(LocalizedMessages2.Format("Mode: [Single Row]"));
            }

            connection.WriteLog(2, LogEntry.ExecParsedLog,
                message.ToString());
        }

        /// <summary>
        /// Uses the same early exit and mode suffix as LogQueryStart, but takes the SQL from
        /// GetCommandText, so a statement with no stored text still shows its node.
        /// </summary>
        public static void LogQueryEnd(IDatabaseEx connection, ParsedStatement statement, int behavior, long resultCount, long startTime) {
            if (connection.GetEventLog() == null) {
                return;
            }
            SqlBuilder message = new SqlBuilder();
            message.NM(LocalizedMessages2.Format("Executed query: [{0}]", GetCommandText(statement)));
            if (SchemaFlags.U(behavior)) {
                message.NM(" ").NM(LocalizedMessages2.Format("Mode: [Schema Only]"));
            } else if (SchemaFlags.C(behavior)) {
                message.NM(" ").NM(LocalizedMessages2.Format("Mode: [Key Info]"));
            } else if (SchemaFlags.r(behavior)) {
                message.NM(" ").NM(LocalizedMessages2.Format("Mode: [Single Row]"));
            }

            // The result count is shown only for SELECT statements (AsSelect non-null) with a
            // count of 0 or more. A SELECT reporting -1, or any non-SELECT statement, logs only
            // the elapsed time.
            bool notSelect = statement.AsSelect() == null;
            if (!notSelect && resultCount >= 0) {
                message.NM(" ").NM(LocalizedMessages2.Format("Success: {0} results ({1} ms)", resultCount,
                                                        Clock.r() - startTime));
            } else {
                message.NM(" ").NM(LocalizedMessages2.Format("Success: ({0} ms)",
                                                Clock.r() - startTime));
            }

            connection.WriteLog(2, LogEntry.ExecMessageLog,
                message.ToString());
        }

        /// <summary>
        /// Prefers the statement's stored text. When vO returns true for it and a parsed node
        /// exists, the node's ToString is used; with neither, the stored text comes back as it was.
        /// </summary>
        public static String GetCommandText(ParsedStatement statement) {
            String stringSql = statement.GetText();
            if (StringUtil.vO(stringSql) && statement.GetNode() != null) {
                stringSql = statement.GetNode().ToString();
            }
            return stringSql;
        }

        public static TypedValue FindParameterForColumn(TypedValueList parameters, String name) {
            for (int i = 0; i < parameters.E(); i++) {
                TypedValue candidate = parameters.p(i);
                if (candidate == null || candidate.GetText() == null) {
                    continue;
                }
                int nameOffset = name.StartsWith("@") ? 1 : 0;
                String candidateName = candidate.GetText();
                int candidateOffset = candidateName.StartsWith("@") ? 1 : 0;
                if (StringUtil.r(name, nameOffset, candidateName, candidateOffset)) {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// True only for boxed CLR integer and floating-point primitives and decimal. null, bool,
        /// char, a string such as "5", and BigInteger all give false.
        /// </summary>
        public static bool IsNumericValue(Object value) {
            return value is sbyte || value is byte || value is short || value is ushort ||
                     value is int || value is uint || value is long || value is ulong ||
                     value is float || value is double || value is decimal;
        }

        /// <summary>
        /// int.Parse uses the current culture and accepts only whole numbers within Int32 range, so
        /// "12.0", "", null and "3000000000" all fail. Each failure is rethrown as
        /// DetailedException with code rsb:parseint, keeping the original exception as the inner
        /// exception.
        /// </summary>
        public static int ParseInteger(string value) {
            try {
                return int.Parse(value);
            } catch (Exception e) {
                throw new DetailedException("rsb:parseint",
                                    ErrorFactory5.q("The value {0} is not a valid integer.", value), e);
            }
        }

        /// <summary>
        /// Sorts an integer type code into a literal kind. 3 gives BOOLEAN; 7, 8, 10, 11, 12, 14
        /// and 15 give NUMERIC; 5, 6 and 17 give DATE; and every other code, including the explicit
        /// 1, 13 and 16, gives STRING. ToDbTypeFromCode and MapTypeToDefault use the same groups,
        /// so a code added to one should be checked against the others.
        /// </summary>
        public static LiteralKind MapDbTypeCategory(int sqlType) {
            switch (sqlType) {
                case 3:
                    return LiteralKind.BOOLEAN;
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 14:
                case 15:
                    return LiteralKind.NUMERIC;
                case 5:
                case 6:
                case 17:
                    return LiteralKind.DATE;
                case 1:
                case 13:
                case 16:
                    return LiteralKind.STRING;
                default:
                    return LiteralKind.STRING;
            }
        }

        /// <summary>
        /// Drops from a SELECT list every node whose q() matches, under tA, the GetPassword() of
        /// some row in columns, and keeps the rest. Nothing changes when columns is null, the
        /// statement is not a SELECT, B() is true or Ga() is null. If no node is dropped the same
        /// item comes back; otherwise the change is made on the Clone2 result and a new NamedItem
        /// carries it with the old index, name, alias and properties. For select a, b, c and
        /// columns holding b, the result selects a, c.
        /// </summary>
        public static NamedItem FilterUnusedColumns(NamedItem item, ColumnInfoCollection columns) {
            if (columns != null) {
                ParsedStatement statement = item.GetTarget();
                if (statement.AsSelect() != null && !(statement.AsSelect()).B() &&
                    statement.AsSelect().Ga() != null) {
                    ItemList2<SqlNode> selected = statement.AsSelect().Ga();
                    ItemList2<SqlNode> kept = new ItemList2<SqlNode>();
                    foreach (SqlNode node in selected) {
                        bool found = false;
                        for (int i = 0; i < columns.U(); i++) {
                            if (StringUtil.tA(columns.GetRow(i).GetPassword(), node.q())) {
                                found = true;
                                break;
                            }
                        }
                        if (!found) {
                            kept.Add(node);
                        }
                    }
                    if ((selected).GetCount() != kept.GetCount()) {
                        ParsedStatement copy = (ParsedStatement)statement.Clone2();
                        copy.AsSelect().ac(kept);
                        NamedItem result = new NamedItem(copy, item.GetIndex(), item.GetName(),
                                                   item.GetAlias());
                        result.SetProperties(item.GetProperties());
                        return result;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Finer mapping over the same codes as MapDbTypeCategory. In the numeric group, 7 gives
        /// Decimal, 8 and 15 Double, 10 and 14 Int16, 11 Int32 and 12 Int64, and the date group 5,
        /// 6 and 17 splits into Date, DateTime and Time. Codes 1 and 13, which MapDbTypeCategory
        /// treats as STRING, give Binary and Object here, while 16 and any unknown code give
        /// String.
        /// </summary>
        public static System.Data.DbType ToDbTypeFromCode(int sqlType) {
            switch (sqlType) {
                case 3:
                    return System.Data.DbType.Boolean;
                case 7:
                    return System.Data.DbType.Decimal;
                case 8:
                case 15:
                    return System.Data.DbType.Double;
                case 10:
                case 14:
                    return System.Data.DbType.Int16;
                case 11:
                    return System.Data.DbType.Int32;
                case 12:
                    return System.Data.DbType.Int64;
                case 5:
                    return System.Data.DbType.Date;
                case 6:
                    return System.Data.DbType.DateTime;
                case 17:
                    return System.Data.DbType.Time;
                case 1:
                    return System.Data.DbType.Binary;
                case 13:
                    return System.Data.DbType.Object;
                default:
                    return System.Data.DbType.String;
            }
        }

        /// <summary>
        /// Looks up columns by table name only, with catalog and schema left null.
        /// </summary>
        public static ConnectionSettings5[] ListColumns(RequestContext context, String table) {
            return ListColumnsWithSchema(context, null, null, table);
        }

        /// <summary>
        /// The context's "connection" entry is cast to ConnectionContext, so a context holding
        /// another IDatabase type throws InvalidCastException. ListColumnsFromConnection accepts
        /// any IDatabase.
        /// </summary>
        public static ConnectionSettings5[] ListColumnsWithSchema(RequestContext context, String catalog, String schema, String table) {
            return ListColumnsCore((ConnectionContext)context.Lk("connection"),
                    catalog, schema, table);
        }

        public static ConnectionSettings5[] ListColumnsFromConnection(IDatabase connection, String table) {
            return ListColumnsCore(connection, null, null, table);
        }

        /// <summary>
        /// Gets the column rows from the connection's GetIndexes and gives every failure the same
        /// shape. An exception from the call is wrapped in DetailedException with code ListColumns
        /// and the inner exception kept, and a null or empty result throws the not-found error
        /// naming the table. A caller therefore never gets null or an empty array back.
        /// </summary>
        public static ConnectionSettings5[] ListColumnsCore(IDatabase connection, String catalog, String schema, String table) {
            ConnectionSettings5[] columns = null;
            try {
                columns = connection.GetIndexes(catalog, schema, table);
            } catch (Exception ex) {
                throw new DetailedException("ListColumns", StringUtil.xB(ex), ex);
            }
            if (columns == null || columns.Length == 0) {
                throw ErrorFactory5.d("ListColumns",
                              "A table could not be found that matches {0}.", table);
            }
            return columns;
        }

        /// <summary>
        /// Same contract for procedure parameters fetched through GetTableStatistics. Failures are
        /// wrapped under ListSpParameters and an error naming the procedure is thrown when nothing
        /// comes back, so the result is never null or empty.
        /// </summary>
        public static ColumnInfo2[] ListStoredProcParameters(ConnectionContext connection, String catalog, String schema, String procedure) {
            ColumnInfo2[] parameters = null;
            try {
                parameters = connection.GetTableStatistics(catalog, schema, procedure);
            } catch (Exception ex) {
                throw new DetailedException("ListSpParameters",
                                   StringUtil.xB(ex), ex);
            }
            if (parameters == null || parameters.Length == 0) {
                throw ErrorFactory5.d("ListSpParameters",
                                  "The procedure '{0}' does not exist.", procedure);
            }
            return parameters;
        }

        public static ColumnInfoCollection GetTable(RequestContext context, String table) {
            return GetTableWithSchema(context, null, null, table);
        }

        public static ColumnInfoCollection GetTableWithSchema(RequestContext context, String catalog, String schema, String table) {
            return CreateTableReader((ConnectionContext)context.Lk("connection"),
                        catalog, schema, table);
        }

        public static ColumnInfoCollection GetTableFromConnection(IDatabase connection, String table) {
            return CreateTableReader(connection, null, null, table);
        }

        /// <summary>
        /// Wraps the ListColumnsCore result in a ColumnInfoCollection, so every table-reader
        /// overload raises the same errors for an unknown table.
        /// </summary>
        public static ColumnInfoCollection CreateTableReader(IDatabase connection, String catalog, String schema, String table) {
            return new ColumnInfoCollection(ListColumnsCore(connection, catalog, schema, table));
        }

        public static ParameterCollection GetTableDescriptor(RequestContext context, String procedure) {
            return GetTableDescriptorWithSchema(context, null, null, procedure);
        }

        public static ParameterCollection GetTableDescriptorWithSchema(RequestContext context, String catalog, String schema, String procedure) {
            return CreateTableDescriptor((ConnectionContext)context.Lk("connection"),
                        catalog, schema, procedure);
        }

        /// <summary>
        /// Wraps the checked list from ListStoredProcParameters, so an unknown procedure raises the
        /// same errors here.
        /// </summary>
        public static ParameterCollection CreateTableDescriptor(ConnectionContext connection, String catalog, String schema, String procedure) {
            return new ParameterCollection(ListStoredProcParameters(connection, catalog, schema, procedure));
        }

        /// <summary>
        /// Looks up one table in the default catalog and schema with keepCache false, so
        /// ListTablesCore always makes its v call on the fetched catalog.
        /// </summary>
        public static ColumnKey ListTablesForSource(RequestContext context, String table, bool includeViews) {
            return ListTablesCore((IDatabase)context.Lk("connection"), null, null, table, includeViews, false);
        }

        /// <summary>
        /// Fetches candidate tables, and views when asked, then demands exactly one match for the
        /// name. A ConnectionContext answers in a single call, BuildCommandPlan when views are
        /// wanted and Query otherwise, and views stays empty on that path. Other connections use
        /// GetProcedures for tables and GetProcedureColumns for views, and their failures are
        /// wrapped under ListTables.
        /// </summary>
        public static ColumnKey ListTablesCore(IDatabase connection, String catalog, String schema, String table, bool includeViews, bool keepCache) {
            TableCatalog tables = new TableCatalog();
            TableCatalog views = new TableCatalog();
            if (connection is ConnectionContext) {
                ConnectionContext context = (ConnectionContext)connection;
                if (includeViews) {
                    tables = context.BuildCommandPlan(catalog, schema, table, true);
                    // Unless keepCache is set, v(1001, "") is called on the fetched catalog before
                    // the name checks below; the Query branch does the same.
                    if (!keepCache) {
                        tables.v(1001, "");
                    }
                } else {
                    tables = context.Query(catalog, schema, table);
                    if (!keepCache) {
                        tables.v(1001, "");
                    }
                }
            } else {
                try {
                    tables = new TableCatalog(connection.GetProcedures(catalog, schema, table));
                    views = includeViews ? new TableCatalog(connection.GetProcedureColumns(catalog, schema, table)) : new TableCatalog();
                } catch (Exception ex) {
                    throw new DetailedException("ListTables", StringUtil.xB(ex), ex);
                }
            }

            // When includeViews is false the views catalog is not consulted, so a name found only
            // among views still throws the not-found error. A name present in both catalogs is a
            // separate error, which leaves exactly one catalog holding it for the return below.
            if (!tables.q(table) &&
                (!includeViews || !views.q(table))) {
                throw ErrorFactory5.d("ListTables",
                              "A table could not be found that matches {0}.", table);
            }
            if (tables.q(table) && views.q(table)) {
                throw ErrorFactory5.d("ListTables",
                              "Only one table was requested, yet information for multiple tables was returned when searching for {0}",
                              table);
            }
            if (tables.q(table)) {
                return tables.GetByName(table);
            }
            return views.GetByName(table);
        }

        public static ConnectionSettings5 FindColumnForQuery(String column, ColumnInfoCollection columns) {
            return ResolveColumn(null, column, columns);
        }

        /// <summary>
        /// Finds a column's metadata by an ordinal match on table and column first, then by plain
        /// name through GetRowByName. A null collection, or one for which B() is true, gives null
        /// without any lookup. Any exception inside is replaced by the SQLParser error naming the
        /// column and the table text passed through tQ with the collection's first table name.
        /// </summary>
        public static ConnectionSettings5 ResolveColumn(String table, String column, ColumnInfoCollection columns) {
            ConnectionSettings5 result = null;
            if (columns != null && !columns.B()) {
                try {
                    int ordinal = columns.FindOrdinalMatch(table, null, column, null);
                    if (ordinal > -1) {
                        result = columns.GetRow(ordinal);
                    }
                    if (result == null) {
                        result = columns.GetRowByName(column);
                    }
                } catch (Exception) {
                    throw ErrorFactory5.d("SQLParser",
                                      "Unrecognized column [{0}] in query for table [{1}].",
                                      column, StringUtil.tQ(table, columns.GetTableName(0)));
                }
            }
            return result;
        }

        /// <summary>
        /// QQ receives ValueRole.EXPRESSION before anything else, and then the column is resolved
        /// with its table qualifier when it has one. Only for a resolved column are Qh and Qw
        /// called. The name handed to Qw is ResolveName(nameAttribute), or GetPassword() when no
        /// attribute is given or vO returns true for the resolved name. An unresolved column gets
        /// only the QQ call.
        /// </summary>
        public static Zp ApplyColumnMetadata(ColumnExpression column, Zp metadata, ColumnInfoCollection columns, String nameAttribute) {
            metadata.QQ(ValueRole.EXPRESSION);
            QualifiedName tableName = column.Gk();
            ConnectionSettings5 columnInfo;
            if (tableName != null) {
                columnInfo = ResolveColumn(tableName.GetName(), column.q(), columns);
            } else {
                columnInfo = FindColumnForQuery(column.q(), columns);
            }
            if (columnInfo != null) {
                metadata.Qh(columnInfo);

                string name = !StringUtil.vO(nameAttribute) ? columnInfo.ResolveName(nameAttribute) : "";

                if (StringUtil.vO(name)) {
                    name = columnInfo.GetPassword();
                }

                    metadata.Qw(name);
            }
            return metadata;
        }

        /// <summary>
        /// Passes to QQ the role that matches the value's literal kind, then passes its formatted
        /// text to Qw. The NULL-kind block runs last, so its QQ and Qw(null) calls follow the
        /// earlier ones. Kinds other than STRING, DATE, NUMERIC, BOOLEAN and NULL get no QQ call.
        /// </summary>
        public static Zp ApplyParameterMetadata(ValueExpression parameter, Zp metadata)
        {
            SqlValue value = parameter.GetValue();

            if (value.GetKind() == LiteralKind.STRING) {
                metadata.QQ(ValueRole.STR);
            }

            if (value.GetKind() == LiteralKind.DATE) {
                metadata.QQ(ValueRole.DATE);
            } else if (value.GetKind() == LiteralKind.NUMERIC) {
                metadata.QQ(ValueRole.NUM);
            } else if (value.GetKind() == LiteralKind.BOOLEAN) {
                metadata.QQ(ValueRole.BOOLEAN);
            }
            // do not call .toString() here as we want to preserve the
            // difference between null and "".
            metadata.Qw(value.FormatOrDefault(null));

            if (value.GetKind() == LiteralKind.NULL) {
                metadata.QQ(ValueRole.NULL);
                metadata.Qw(null);
            }
            return metadata;
        }

        /// <summary>
        /// Formats every list item with FormatOrDefault("") and hands the texts to QX, followed by
        /// QQ with ValueRole.LIST. An item whose GM() or formatting throws is skipped, so the list
        /// can be shorter than the group and positions need not line up.
        /// </summary>
        public static Zp ApplyArrayMetadata(ExpressionGroup group, Zp metadata) {
            RecordList2<String> values = new RecordList2<String>();
            foreach (Expression item in group.q()) {
                try { values.Add(item.GM().FormatOrDefault("")); } catch (Exception) {
                    // no-op, leave whatever is there
                }
            }
            metadata.QX(values);
            metadata.QQ(ValueRole.LIST);
            return metadata;
        }

        /// <summary>
        /// Returns exactly the CanWriteStatement result for the context's connection and statement.
        /// Both entries are cast, so entries of other types throw InvalidCastException before any
        /// check.
        /// </summary>
        public static bool IsReadOnlyStatement(RequestContext context) {
            return CanWriteStatement((ConnectionContext)context.Lk("connection"),
                       (EvdeFenStatement)context.Lk("statement"));
        }

        /// <summary>
        /// True when passthrough is enabled on the connection, or when a non-null statement's wV()
        /// is true. With a null statement, only passthrough counts.
        /// </summary>
        public static bool CanWriteStatement(ConnectionContext connection, EvdeFenStatement statement) {
            return statement != null ? (connection.IsPassthroughEnabled() || statement.wV()) :
                (connection.IsPassthroughEnabled());
        }

        /// <summary>
        /// The shorter overloads fill in defaults: values encoded, a leading '?', and no alternate
        /// encoding.
        /// </summary>
        public static String BuildQueryString(RecordList2<NameValuePair4> pairs) {
            return BuildEncodedQueryString(pairs, true);
        }

        public static String BuildEncodedQueryString(RecordList2<NameValuePair4> pairs, bool encode) {
            return BuildQueryStringWithOptions(pairs, encode, true);
        }

        public static String BuildQueryStringWithOptions(RecordList2<NameValuePair4> pairs, bool encode, bool addQuestionMark) {
            return BuildQueryStringCore(pairs, encode, addQuestionMark, false);
        }

        /// <summary>
        /// Joins name=value pairs with '&amp;' and puts '?' in front only when asked and at least
        /// one pair exists, so an empty list always gives "". Names are written raw, and values are
        /// encoded with vH, or with vj when alternateEncoding is set, only if encode is true.
        /// Without encoding, the pairs (a, 1) and (b, x y) give "?a=1&amp;b=x y".
        /// </summary>
        public static String BuildQueryStringCore(RecordList2<NameValuePair4> pairs, bool encode, bool addQuestionMark, bool alternateEncoding) {
            StringBuilder query =
                new StringBuilder("");
            int count = pairs.Length();
            if (count > 0 && addQuestionMark) {
                query.Append("?");
            }
            for (int i = 0; i < count; i++) {
                query.Append(pairs.GetAt(i).Name + "=");
                if (encode) {
                    query.Append(alternateEncoding ? StringUtil.vj(pairs.GetAt(i).Value) :
                             StringUtil.vH(pairs.GetAt(i).Value));
                } else {
                    query.Append(pairs.GetAt(i).Value);
                }
                if (i != count - 1) {
                    query.Append("&");
                }
            }
            return query.ToString();
        }

        /// <summary>
        /// Creates a where clause based on a placeholder from an expression,
        /// and if necessary swaps the data and placeholder part of the
        /// expression.
        /// </summary>
        /// <param name="comparison">
        /// An expression.
        /// </param>
        /// <param name="columnMetadata">
        /// A data node.
        /// </param>
        /// <param name="valueMetadata">
        /// A placeholder node.
        /// </param>
        /// <returns>
        /// Returns true if no parameters were required.
        /// </returns>
        public static bool ApplyConditionMetadata(ComparePredicate comparison, Zp columnMetadata, Zp valueMetadata, ColumnInfoCollection columns, ComparisonKind kind, string nameAttribute) {
            // Handles three comparison shapes: a column then a single value, a column then a value
            // list, and a value then a column. In the reversed shape the column is read from the
            // right and the value from the left, and InvertComparison is called with kind. Any
            // other shape, such as column against column, leaves both metadata objects untouched.
            if (comparison.r() is ColumnExpression && comparison.C() is ValueExpression) {
                ApplyColumnMetadata((ColumnExpression)comparison.r(), columnMetadata, columns, nameAttribute);
                ApplyParameterMetadata((ValueExpression)comparison.C(), valueMetadata);
            } else if (comparison.r() is ColumnExpression && comparison.C() is ExpressionGroup)
            {
                ApplyColumnMetadata((ColumnExpression)comparison.r(), columnMetadata, columns, nameAttribute);
                ApplyArrayMetadata((ExpressionGroup)comparison.C(), valueMetadata);
            } else if (comparison.C() is ColumnExpression && comparison.r() is ValueExpression)
            {
                ApplyColumnMetadata((ColumnExpression)comparison.C(), columnMetadata, columns, nameAttribute);
                ApplyParameterMetadata((ValueExpression)comparison.r(), valueMetadata);
                InvertComparison(kind);
            }
            // The result is true only when both Qi() values differ from ValueRole.NONE after the
            // calls above.
            return columnMetadata.Qi() != ValueRole.NONE &&
                valueMetadata.Qi() != ValueRole.NONE;
        }

        /// <summary>
        /// Returns the upper-case name of each listed CommandKind. A kind not listed returns the
        /// empty string rather than throwing.
        /// </summary>
        public static String StatementTypeName(CommandKind kind) {
            if (kind == CommandKind.UNPARSED) {
                return "UNPARSED";
            } else if (kind == CommandKind.SELECT) {
                return "SELECT";
            } else if (kind == CommandKind.SELECTINTO) {
                return "SELECTINTO";
            } else if (kind == CommandKind.DELETE) {
                return "DELETE";
            } else if (kind == CommandKind.INSERT) {
                return "INSERT";
            } else if (kind == CommandKind.UPSERT) {
                return "UPSERT";
            } else if (kind == CommandKind.UPDATE) {
                return "UPDATE";
            } else if (kind == CommandKind.CACHE) {
                return "CACHE";
            } else if (kind == CommandKind.CHECKCACHE) {
                return "CHECKCACHE";
            } else if (kind == CommandKind.REPLICATE) {
                return "REPLICATE";
            } else if (kind == CommandKind.KILL) {
                return "KILL";
            } else if (kind == CommandKind.GETDELETED) {
                return "GETDELETED";
            } else if (kind == CommandKind.METAQUERY) {
                return "METAQUERY";
            } else if (kind == CommandKind.MEMORYQUERY) {
                return "MEMORYQUERY";
            } else if (kind == CommandKind.LOADMEMORYQUERY) {
                return "LOADMEMORYQUERY";
            } else if (kind == CommandKind.QUERYCACHE) {
                return "QUERYCACHE";
            } else if (kind == CommandKind.RESET) {
                return "RESET";
            } else if (kind == CommandKind.EXEC) {
                return "EXEC";
            } else if (kind == CommandKind.CALL) {
                return "CALL";
            } else if (kind == CommandKind.CREATE) {
                return "CREATE";
            } else if (kind == CommandKind.DROP) {
                return "DROP";
            } else if (kind == CommandKind.COMMIT) {
                return "COMMIT";
            } else if (kind == CommandKind.ROLLBACK) {
                return "ROLLBACK";
            } else if (kind == CommandKind.XML) {
                return "XML";
            } else if (kind == CommandKind.ALTERTABLE) {
                return "ALTERTABLE";
            } else if (kind == CommandKind.UNKNOWN) {
                return "UNKNOWN";
            } else if (kind == CommandKind.SP) {
                return "SP";
            }

            return "";
        }

        public static void InvertComparison(ComparisonKind kind) {
            if (kind == ComparisonKind.BIGGER) {
                kind = ComparisonKind.SMALLER;
            }
            if (kind == ComparisonKind.SMALLER) {
                kind = ComparisonKind.BIGGER;
            }
            if (kind == ComparisonKind.BIGGER_EQUAL) {
                kind = ComparisonKind.SMALLER_EQUAL;
            }
            if (kind == ComparisonKind.SMALLER_EQUAL) {
                kind = ComparisonKind.BIGGER_EQUAL;
            }
        }

        /// <summary>
        /// Recursively walks every BinaryPredicate whatever its operator. From each IN comparison
        /// on the named column, with the column on the left, the name matched by tA and a list on
        /// the right, it adds each literal item's escaped text, skipping texts already in values.
        /// List items that are not ValueExpression and items that format to null are ignored, and
        /// other operators on the column, including = and NOT_IN, contribute nothing.
        /// </summary>
        public static void CollectColumnNames(Expression condition, RecordList2<String> values, String columnName) {
            if (condition is BinaryPredicate) {
                BinaryPredicate binary = (BinaryPredicate)condition;
                CollectColumnNames(binary.GetLeft(), values, columnName);
                CollectColumnNames(binary.GetRight(), values, columnName);
            } else if (condition is ComparePredicate) {
                ComparePredicate comparison = (ComparePredicate)condition;
                // must be an IN comparison with the column on the left side
                // and a list of values on the other.
                if (comparison.r() is ColumnExpression &&
                    StringUtil.tA(((ColumnExpression)comparison.r()).q(), columnName) &&
                    comparison.C() is ExpressionGroup &&
                    comparison.d() == ComparisonKind.IN) {
                    Expression[] items = ((ExpressionGroup)comparison.C()).q();
                    foreach (Expression item in items) {
                        if (item is ValueExpression) {
                            String value = ((ValueExpression)item).GetValue().FormatOrDefault(null);
                            if (value != null && !values.Contains(value)) {
                                // n.b.: use EscapeSqlString to quote our parameters;
                                // in the common cases (numeric or string)
                                // it'll come out just fine, however objects
                                // like dates, times and timestamps will be
                                // encoded as string constants and have the
                                // proper '{d ...}' or '{ts ...}' quotes, and
                                // embedded single quotes properly doubled up.
                                values.Add(EscapeSqlString(value));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same walk and filter as CollectColumnNames, but each IN item is wrapped in
        /// single quotes after EscapeSqlString and the items are grouped. Whenever a chunk reaches
        /// chunkSize items it is turned into one entry of values by UD and IY and then cleared, and
        /// a non-empty remainder is added after the list. With chunkSize 2 and IN (1, 2, 3), values
        /// gets one entry built from '1' and '2' and one from '3'. Chunks never span two IN lists
        /// because each comparison starts a new one.
        /// </summary>
        public static void CollectColumnNamesChunked(Expression condition, RecordList2<String> values, String columnName, int chunkSize) {
            if (condition is BinaryPredicate) {
                BinaryPredicate binary = (BinaryPredicate)condition;
                CollectColumnNamesChunked(binary.GetLeft(), values, columnName, chunkSize);
                CollectColumnNamesChunked(binary.GetRight(), values, columnName, chunkSize);
            } else if (condition is ComparePredicate) {
                ComparePredicate comparison = (ComparePredicate)condition;
                // must be an IN comparison with the column on the left side
                // and a list of values on the other.
                if (comparison.r() is ColumnExpression &&
                    StringUtil.tA(((ColumnExpression)comparison.r()).q(), columnName) &&
                    comparison.C() is ExpressionGroup &&
                    comparison.d() == ComparisonKind.IN) {
                    Expression[] items = ((ExpressionGroup)comparison.C()).q();
                    RecordList2<String> chunk = new RecordList2<String>();
                    foreach (Expression item in items) {
                        if (item is ValueExpression) {
                            String value = ((ValueExpression)item).GetValue().FormatOrDefault(null);
                            if (value != null && !values.Contains(value)) {
                                // n.b.: surround column in single quote chars
                                chunk.Add("'" + EscapeSqlString(value) + "'");
                            }
                            // The size check runs after every ValueExpression item, including one
                            // that was skipped for being null or a duplicate.
                            if (chunk.Length() == chunkSize) {
                                // this split has been hit max limit
                                // so, split up the splits
                                values.Add(StringUtil.UD(",", StringUtil.IY(chunk)));
                                chunk.Clear();

                            }
                        }
                    }
                    if (chunk.Length() > 0) {
                        values.Add(StringUtil.UD(",", StringUtil.IY(chunk)));
                    }
                }
            }
        }

        /// <summary>
        /// Null passes through; otherwise the text is handed to ty with a single quote and a
        /// doubled single quote. The result is not wrapped in quotes, and CollectColumnNamesChunked
        /// adds those itself.
        /// </summary>
        public static String EscapeSqlString(String value) {
            return value == null ? null : StringUtil.ty(value, "\'", "\'\'");
        }

        /// <summary>
        /// Returns the upper-case name of each listed ComparisonKind, and an unlisted kind gives
        /// "". NOT_IN, IS_NOT, LIKE, IN, CONTAINS and IS are spelled as ParseComparisonOperator
        /// reads them, while the relational kinds come out as words such as BIGGER rather than the
        /// symbols that method reads.
        /// </summary>
        public static String ComparisonOperatorName(ComparisonKind kind) {
            if (kind == ComparisonKind.NONE) {
                return "NONE";
            } else if (kind == ComparisonKind.EQUAL) {
                return "EQUAL";
            } else if (kind == ComparisonKind.BIGGER_EQUAL) {
                return "BIGGER_EQUAL";
            } else if (kind == ComparisonKind.BIGGER) {
                return "BIGGER";
            } else if (kind == ComparisonKind.SMALLER_EQUAL) {
                return "SMALLER_EQUAL";
            } else if (kind == ComparisonKind.SMALLER) {
                return "SMALLER";
            } else if (kind == ComparisonKind.NOT_EQUAL) {
                return "NOT_EQUAL";
            } else if (kind == ComparisonKind.IS_NOT) {
                return "IS_NOT";
            } else if (kind == ComparisonKind.IS) {
                return "IS";
            } else if (kind == ComparisonKind.FALSE) {
                return "FALSE";
            } else if (kind == ComparisonKind.LIKE) {
                return "LIKE";
            } else if (kind == ComparisonKind.IN) {
                return "IN";
            } else if (kind == ComparisonKind.NOT_IN) {
                return "NOT_IN";
            } else if (kind == ComparisonKind.CONTAINS) {
                return "CONTAINS";
            } else if (kind == ComparisonKind.CUSTOM) {
                return "CUSTOM";
            }
            return "";
        }

        /// <summary>
        /// Returns the value text compared for equality with columnName, not a column name. It
        /// calls FindConditionValue with no column collection and no internal name, so only the
        /// plain name match applies.
        /// </summary>
        public static String GetConditionColumnName(Expression condition, String columnName) {
            return FindConditionValue(condition, null, columnName, null);
        }

        /// <summary>
        /// Searches AND chains for an EQUAL comparison between the column and a literal, in either
        /// order, and returns the literal's FormatOrDefault(null) text. Only AND nodes are
        /// descended, left side first, and the right side is tried only when the left gave null, so
        /// under OR the result is null. For a = 1 AND b = 2 and column b, the left side gives null
        /// and the right gives the text of 2.
        /// </summary>
        private static String FindConditionValue(Expression condition, ColumnInfoCollection columns, String columnName, String internalName) {
            string returnValue = null;
            if (condition != null) {
                if (condition is BinaryPredicate) {
                    BinaryPredicate binary = (BinaryPredicate)condition;
                    if (binary.GetOperator() == CompareOperator.AND) {
                        returnValue = FindConditionValue(binary.GetLeft(), columns, columnName, internalName);
                        if (returnValue == null) {
                            returnValue = FindConditionValue(binary.GetRight(), columns, columnName, internalName);
                        }
                    }
                } else if (condition is ComparePredicate) {
                    ComparePredicate comparison = (ComparePredicate)condition;
                    if (comparison.d() == ComparisonKind.EQUAL) {
                        bool columnOnLeft = comparison.r() is ColumnExpression && comparison.C() is ValueExpression;
                        bool columnOnRight = comparison.C() is ColumnExpression && comparison.r() is ValueExpression;
                        if (columnOnLeft || columnOnRight) {
                            String name;
                            String value;
                            if (columnOnLeft) {
                                name = ((ColumnExpression)comparison.r()).q();
                                value = ((ValueExpression)comparison.C()).GetValue().FormatOrDefault(null);
                            } else {
                                name = ((ColumnExpression)comparison.C()).q();
                                value = ((ValueExpression)comparison.r()).GetValue().FormatOrDefault(null);
                            }
                            bool matches = StringUtil.tA(name, columnName);
                            // When both columns and internalName are supplied, the match is
                            // decided by the column's other:internalname attribute instead of its
                            // visible name. A DetailedException from that lookup counts as no
                            // match rather than propagating.
                            if (columns != null && internalName != null) {
                                try {
                                    ConnectionSettings5 columnInfo = columns.GetRowByName(name);
                                    matches = StringUtil.tA(columnInfo.ResolveName("other:internalname"), internalName);
                                } catch (DetailedException) {
                                    matches = false;
                                }
                            }
                            if (matches) {
                                returnValue = value;
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the value of the first ColumnExpression whose q() matches columnName under tA
        /// and whose GL() is non-null, formatted with format "" and the invariant culture. Later
        /// matching nodes are not looked at, and the result is null when no node qualifies.
        /// </summary>
        public static String FindColumnExpression(ItemList2<SqlNode> nodes, String columnName) {
            String result = null;
            foreach (SqlNode node in nodes) {
                if (node is ColumnExpression && StringUtil.tA(columnName, node.q()) && node.GL() != null) {
                    result = node.GL().GM().FormatWithCulture("", System.Globalization.CultureInfo.InvariantCulture);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same code groups as MapDbTypeCategory. Code 3, the numeric group and every
        /// other code each return a fixed JsonFieldNames constant, while 5, 6 and 17 return the
        /// caller's dateDefault.
        /// </summary>
        public static int MapTypeToDefault(int sqlType, int dateDefault) {
            int result = JsonFieldNames<JsonNode>.ags;
            switch (sqlType) {
                case 3:
                    result = JsonFieldNames<JsonNode>.u;
                    break;
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 14:
                case 15:
                    result = JsonFieldNames<JsonNode>.L;
                    break;
                case 5:
                case 6:
                case 17:
                    result = dateDefault;
                    break;
                default:
                    result = JsonFieldNames<JsonNode>.ags;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Puts the values, keyed by integer column index, into row. First, row gets null entries
        /// while columnIndexes.d() exceeds row.U() and values.d() is positive. Then each key is
        /// unboxed as int, so a key of another type throws InvalidCastException, and its value goes
        /// to row.p when index + 1 is beyond row.U(), otherwise to row.C.
        /// </summary>
        public static void CopyIndexedValues(CookieJar columnIndexes, TypeMappingList row, CookieJar values) {
            while (columnIndexes.d() > row.U() &&
            values.d() > 0) {
                row.Add(null);
            }
            ConnectionStringEnumerator keys = values.W();
            while (keys.ie()) {
                int index = (int)keys.ib();
                if (row.U() < index + 1) {
                    row.p(index, values.Y((Object)index));
                } else {
                    row.C(index, values.Y((Object)index));
                }
            }
        }

        /// <summary>
        /// Under a lock on syncRoot, picks the entries whose key starts with the _userconnection
        /// value followed by ':', calls Oi() on each and then F with its key. With user connection
        /// "7", "7:orders" is picked but "70:orders" is not, because of the colon. A null
        /// _userconnection concatenates to ":" in C#, so only keys starting with ':' would match.
        /// </summary>
        public static void RemoveLockedEntries(RequestContext context, ConnectionProperties<String, SUb> entries, Object syncRoot) {
            lock (syncRoot) {
                IDatabase connection = (IDatabase)context.Lk("connection");

                String userConnection = connection.GetConnectionOption("_userconnection");
                ConnectionStringEnumerator keys = entries.Y();
                while (keys.ie()) {
                    String entry = (String)keys.ib();
                    if (entry.StartsWith(userConnection + ":")) {
                        entries.j(entry).Oi();
                        entries.F(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Passes lowerCase as true, so mapped names are lower-cased before they are looked up.
        /// </summary>
        public static void NormalizeColumnNames(CookieJar columnIndexes, ColumnInfoCollection columns, String nameAttribute) {
            NormalizeColumnNamesWithUniqueness(columnIndexes, columns, nameAttribute, true);
        }

        /// <summary>
        /// Moves keys in columnIndexes from a column's mapped name to the column's lower-cased
        /// GetPassword(), keeping the index. The mapped name is ResolveName(nameAttribute) passed
        /// to ty with "/" and "_", then lower-cased when lowerCase is set; the target name is
        /// always lower-cased. A move happens only when the mapped key exists, the target is not
        /// already a key and its index has not been claimed by an earlier move. Otherwise the
        /// target and index go into pending, are written with U after the loop, and the mapped key
        /// stays. For {"acct_id": 0} and a column AccountId mapped to acct_id, the result is
        /// {"accountid": 0}.
        /// </summary>
        public static void NormalizeColumnNamesWithUniqueness(CookieJar columnIndexes, ColumnInfoCollection columns, String nameAttribute, bool lowerCase) {
            ConnectionProperties<String, int> pending = new ConnectionProperties<String, int>();
            RecordList2<int> usedIndexes = new RecordList2<int>();
            foreach (ConnectionSettings5 column in columns.ToArray()) {
                String columnName = column.GetPassword().ToLower();
                String mappedName = StringUtil.ty(column.ResolveName(nameAttribute), "/", "_");
                if(!StringUtil.vO(mappedName)){
                    if (lowerCase)         mappedName = mappedName.ToLower();
                    if (columnIndexes.ContainsKey(mappedName)) {
                        int index = (int)columnIndexes.Y(mappedName);
                        if (!columnIndexes.ContainsKey(columnName) && !usedIndexes.Contains(index)) {
                            columnIndexes.Remove(mappedName);
                            columnIndexes.U(columnName, index);
                            usedIndexes.Add(index);
                        } else {
                            pending.I(columnName, index);
                        }
                    }
                }
            }
            ConnectionStringEnumerator keys = pending.Y();
            while (keys.ie()) {
                String columnName = (String)keys.ib();
                int index = pending.j(columnName);
                columnIndexes.U(columnName, index);
            }
        }

        /// <summary>
        /// Only affects column index 0
        /// </summary>
        public static void MapColumnsToValues(CookieJar columnIndexes, ColumnInfoCollection columns, ColumnSchemaRow statement,
                                       CookieJar values, String keyAttribute) {
            // A SqlLiteralValue statement is handled by MapTableColumnsToValues. Any other
            // statement takes its equality values from its Gy() condition through
            // GetConditionColumnName. New indexes start at columnIndexes.d() and grow by one for
            // each key column, one whose keyAttribute passes tX with default false, that also has
            // a value for which vO returns false. With empty maps, key columns id and region and
            // the condition id = 5 AND region = 'eu', id gets index 0 and region index 1, and
            // values holds their texts under 0 and 1.
            if (statement is SqlLiteralValue) {
                MapTableColumnsToValues(columnIndexes, columns, statement, values, keyAttribute);
            } else {
                int index = columnIndexes.d();
                foreach (ConnectionSettings5 column in columns.ToArray()) {
                    String columnName = column.GetPassword();
                    string value = GetConditionColumnName(statement.Gy(), columnName);
                    if (StringUtil.tX(column.ResolveName(keyAttribute), false) && !StringUtil.vO(value)) {
                        columnIndexes.U(columnName.ToLower(), index);
                        values.U(index, value);
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same numbering, but is driven by the statement's Ga() nodes in order. Only
        /// ColumnExpression nodes with GO() false, GL().GJ() true and a non-null formatted value
        /// are considered. Each one is looked up with GetRowByName, and the key test uses tF rather
        /// than the tX used in MapColumnsToValues. The key added to columnIndexes is the column's
        /// lower-cased GetPassword(), not the node text.
        /// </summary>
        public static void MapTableColumnsToValues(CookieJar columnIndexes, ColumnInfoCollection columns, ColumnSchemaRow statement,
                                        CookieJar values, String keyAttribute) {
            ItemList2<SqlNode> nodes = statement.Ga();
            int index = columnIndexes.d();
            foreach (SqlNode node in nodes) {
                if (!(node is ColumnExpression && !node.GO() &&
                    node.GL().GJ())) {
                    continue;
                }
                string value = node.GL().GM().FormatOrDefault(null);
                if (value == null) {
                    continue;
                }
                ConnectionSettings5 column = columns.GetRowByName(node.q());
                bool isKey = StringUtil.tF(column.ResolveName(keyAttribute), false);
                if (isKey) {
                    columnIndexes.U(column.GetPassword().ToLower(),
                              index);
                    values.U(index, value);
                    index++;
                }
            }
        }

        /// <summary>
        /// Turns result rows into a table from the manager. The given columns are appended to the
        /// manager's result-info list, or a single id column when none are given, and the table is
        /// defined from that whole list, so any columns already on it come first. Each row's values
        /// are read by column name with Lf, in the list's column order.
        /// </summary>
        public static void BuildColumnResultSet(ConnectionSettings5[] columns, BulkRowsTableManager manager, ResultList<AttributeCollection2> rows) {
            RecordList2<ConnectionSettings5> resultColumns = manager.GetResultInfoColumns();
            if (columns == null || columns.Length == 0) {
                columns = new ConnectionSettings5[1];
                columns[0] = new ConnectionSettings5("id", 16, 32);
            }
            foreach (ConnectionSettings5 column in columns) {
                resultColumns.Add(column);
            }

            bpC table = manager.CreateTableWrapper();
            table.d(resultColumns.ToTypedArray(typeof(ConnectionSettings5)));

            int columnCount = resultColumns.Length();
            foreach (AttributeCollection2 row in rows) {
                TypeMappingList values = new TypeMappingList(columnCount);
                using (ItemEnumerator<ConnectionSettings5> columnEnumerator = resultColumns.CreateEnumerator()) {
                    while (columnEnumerator.MoveNext()) {
                        ConnectionSettings5 column = columnEnumerator.Current;
                        string columnName = column.GetPassword();
                        string value = row.Lf(columnName);
                        // AffectedRows is rewritten for each row. A row counts as succeeded when
                        // Success passes tX with default true and vO returns true for
                        // ErrorMessage, ErrorStatusCode and ErrorDescription, and it then reports
                        // "0". A failed row reports "1" when vO returns true for its value or tk
                        // gives more than 1; otherwise it keeps its value.
                        if (columnName.Equals("AffectedRows")) {
                            bool succeeded = StringUtil.tX(row.Lf("Success"), true) &&
                                StringUtil.vO(row.Lf("ErrorMessage")) &&
                                StringUtil.vO(row.Lf("ErrorStatusCode")) &&
                                StringUtil.vO(row.Lf("ErrorDescription"));
                            if (succeeded) {
                                value = "0";
                            } else {
                                if (StringUtil.vO(value) ||
                                    StringUtil.tk(value, 0) > 1) {
                                    value = "1";
                                }
                            }
                        }
                        values.Add(value);
                    }
                }
                // A failure while adding a row is rethrown as DetailedException with an empty code
                // and the ExceptionFormatter.T text. Rows added before it remain in the table.
                try {
                    table.W(values);
                } catch (Exception ex) {
                    throw new DetailedException("",
                                    ExceptionFormatter.T(ex), ex);
                }
            }
        }

        /// <summary>
        /// True when the statement is one of the four listed types and that type's condition
        /// accessor returns non-null; any other statement type gives false.
        /// </summary>
        public static bool HasFilterCondition(ColumnSchemaRow statement) {
            return (statement is SqlLiteralValue && ((SqlLiteralValue)statement).q() != null) ||
                (statement is UpdateStatement2 && ((UpdateStatement2)statement).GetSource() != null) ||
                (statement is ParameterNode && ((ParameterNode)statement).x() != null) ||
                (statement is UpsertStatement2 && ((UpsertStatement2)statement).q() != null);
        }

        /// <summary>
        /// A fatal target always gives true. Otherwise the result is true only when
        /// IsNativeQueryAllowed is false and the target has no parsed node. For example, a
        /// non-fatal item at index 2 with no node returns true, while the same item at index 1 on a
        /// passthrough connection returns false.
        /// </summary>
        public static bool ShouldUseNativeQuery(NamedItem item, ConnectionContext connection) {
            bool nativeAllowed = IsNativeQueryAllowed(connection, item);
            bool isFatal = item.GetTarget().IsFatal();
            return isFatal || (!nativeAllowed && item.GetTarget().GetNode() == null);
        }

        /// <summary>
        /// Allowed only for the item at index 1, and then only when passthrough is enabled or its
        /// node is a RawStatement.
        /// </summary>
        public static bool IsNativeQueryAllowed(ConnectionContext connection, NamedItem item) {
            return item.GetIndex() == 1 &&
            (connection.IsPassthroughEnabled() || item.GetTarget().GetNode() is RawStatement);
        }

        /// <summary>
        /// Computes the time check columns used by replication, combining
        /// the ReplicateTimeCheckColumns connection property with the
        /// configured defaults.
        /// </summary>
        public static String[] GetReplicateTimeColumns(IDatabase connection, QualifiedName table, Logger logger) {
            // The configured list falls back to "" through tQ. Default columns come from the
            // connection's own setting when it is a ConnectionContext and from
            // OperationRegistry.FormatOptions otherwise, each with a one-element array of "" as
            // fallback, and are joined by UD with ",".
            String configuredColumns = StringUtil.tQ(connection.GetConnectionOption("ReplicateTimeCheckColumns"), "");
            String[] defaultTimeCheckColumn = (connection is ConnectionContext) ?
                ((ConnectionContext)connection).GetStringArraySetting(ConnectionOption.DefaultTimeCheckColumns, new String[] { "" }) :
                OperationRegistry.FormatOptions.GetStringArrayOr(ConnectionOption.DefaultTimeCheckColumns,
                        new String[] { "" });
            String defaultColumns = StringUtil.UD(",",
                    defaultTimeCheckColumn);
            string[] returnValue = GetReplicateColumnSets(connection, table, logger, configuredColumns, defaultColumns);
            return returnValue;
        }

        /// <summary>
        /// Resolves the configured and default time check columns for a table.
        /// </summary>
        public static String[] GetReplicateColumnSets(IDatabase connection, QualifiedName table, Logger logger,
                                        String configuredColumns, String defaultColumns) {
            // A table name with no catalog or schema has them filled from the connection's
            // GetServerName and GetDatabaseName before matching.
            String catalog = table.GetCatalog();
            if (catalog == null) {
                catalog = connection.GetServerName();
            }
            String schema = table.GetSchema();
            if (schema == null) {
                schema = connection.GetDatabaseName();
            }
            String tableName = table.GetName();

            RecordList2<String> result = new RecordList2<String>();
            // Configured columns come first, then defaults. Both lists are parsed before either is
            // added, so an exception from parsing either one leaves result empty. That exception
            // is logged as a warning only when a logger is present, and an empty array is
            // returned.
            try {
                RecordList2<String> configured = SplitColumnList(configuredColumns, catalog,
                                             schema, tableName, ',');
                RecordList2<String> defaults = SplitColumnList(defaultColumns, catalog, schema,
                                             tableName, ',');
                result.AddAll(configured);
                result.AddAll(defaults);
            } catch (Exception ex) {
                if (logger != null) {
                    logger.a(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Warning: {0}",
                          StringUtil.xB(ex)));
                }
            }
            return result.ToTypedArray(typeof(String));

        }

        /// <summary>
        /// Parses value as separator-delimited entries, with quoted keys allowed. An entry with no
        /// Label is a plain column name in Name. An entry with a Label names a table in Name and
        /// columns in Label, and is stored under a key built from the qualified name by
        /// IdentifierFormatter.Al and StringUtil.SZ. The table is then looked up as
        /// catalog.schema.table, then schema.table, then the bare table name, and the first key
        /// found wins.
        /// </summary>
        public static RecordList2<String> SplitColumnList(String value,
                                             String catalog, String schema, String table, char separator) {
            ConnectionStringParser parser = new ConnectionStringParser(value);
            parser.SetAllowQuotedKeys(true);
            parser.SetSeparator(separator);
            SettingEntry entry;
            RecordList2<String> plainColumns = new RecordList2<String>();

            CookieJar tableColumns = new CookieJar();
            IdentifierFormatter formatter = IdentifierFormatter.I();
            while ((entry = parser.ReadPair()) != null) {
                if (entry.Label == null) {
                    plainColumns.Add(entry.Name);
                } else {
                    QualifiedName tableName = NameRules.K(new TokenStream(entry.Name));
                    String pullId = StringUtil.SZ(formatter.Al(QualifiedName.BeginWithParts(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName()).GetAlias()));
                    tableColumns.U(pullId, entry.Label);
                }
            }
            String tablePathKey = StringUtil.SZ(formatter.Al(QualifiedName.BeginWithParts(catalog, schema, table).GetAlias()));
            bool hasTablePath = false;
            if (tableColumns.ContainsKey(tablePathKey)) {
                hasTablePath = true;
            }

            if (!hasTablePath) {
                tablePathKey = StringUtil.SZ(formatter.Al(QualifiedName.BeginWithParts(null, schema, table).GetAlias()));
                if (tableColumns.ContainsKey(tablePathKey)) {
                    hasTablePath = true;
                }
            }
            if (!hasTablePath) {
                tablePathKey = StringUtil.SZ(formatter.Al(QualifiedName.Begin(table).GetAlias()));
                if (tableColumns.ContainsKey(tablePathKey)) {
                    hasTablePath = true;
                }
            }
            // A table-specific entry replaces the plain list entirely. Its text is split by ti
            // when it contains ';', and a null from ti leaves the result empty; otherwise the
            // whole text is a single column.
            if (hasTablePath) {
                RecordList2<String> result = new RecordList2<String>();
                string pullValue = (string)tableColumns.Y(tablePathKey);
                if (pullValue.Contains(";")) {
                    String[] columnNames = StringUtil.ti(pullValue, true, ";");
                    if (columnNames != null) {
                        for (int l = 0; l < columnNames.Length; l++) {
                            result.Add(columnNames[l]);
                        }
                    }
                } else {
                    result.Add(pullValue);
                }
                return result;
            } else {
                return plainColumns;
            }
        }

        /// <summary>
        /// An operators text for which vO returns true allows every kind. Otherwise the list split
        /// by tQ on ',' is parsed name by name, and because unknown names parse to CUSTOM, "=,foo"
        /// accepts EQUAL and CUSTOM but not LIKE.
        /// </summary>
        public static bool ContainsOperator(string operators, ComparisonKind kind) {
            if (StringUtil.vO(operators)) {
                return true;
            }
            string[] names = StringUtil.tQ(operators, true, ',');
            foreach (string name in names) {
                if (ParseComparisonOperator(name) == kind) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts an operator String to a ComparisonKind value.
        /// </summary>
        public static ComparisonKind ParseComparisonOperator(String text) {
            // Each text is tested with tA in the order shown and the first match wins. A text that
            // matches none of them becomes CUSTOM.
            if (StringUtil.tA(text, "<")) {
                return ComparisonKind.SMALLER;
            } else if (StringUtil.tA(text, "<=")) {
                return ComparisonKind.SMALLER_EQUAL;
            } else if (StringUtil.tA(text, "=")) {
                return ComparisonKind.EQUAL;
            } else if (StringUtil.tA(text, ">=")) {
                return ComparisonKind.BIGGER_EQUAL;
            } else if (StringUtil.tA(text, ">")) {
                return ComparisonKind.BIGGER;
            } else if (StringUtil.tA(text, "!=")) {
                return ComparisonKind.NOT_EQUAL;
            } else if (StringUtil.tA(text, "LIKE")) {
                return ComparisonKind.LIKE;
            } else if (StringUtil.tA(text, "NOT_IN")) {
                return ComparisonKind.NOT_IN;
            } else if (StringUtil.tA(text, "CONTAINS")) {
                return ComparisonKind.CONTAINS;
            } else if (StringUtil.tA(text, "IN")) {
                return ComparisonKind.IN;
            } else if (StringUtil.tA(text, "IS")) {
                return ComparisonKind.IS;
            } else if (StringUtil.tA(text, "IS_NOT")) {
                return ComparisonKind.IS_NOT;
            } else {
                return ComparisonKind.CUSTOM;
            }
        }

        /// <summary>
        /// Compares the name against the ScriptingOptions entries with Equals, in the order listed,
        /// and returns the matching flag value. A name for which vO returns true, or one that
        /// matches nothing, returns defaultValue.
        /// </summary>
        public static uint MapIsolationLevel(string name, uint defaultValue) {
            if (StringUtil.vO(name)) {
                return defaultValue;
            } else if (ScriptingOptions.All.Equals(name)) {
                return ScriptingOptions.AllFlags;
            } else if (ScriptingOptions.Ddl.Equals(name)) {
                return ScriptingOptions.DdlFlag;
            } else if (ScriptingOptions.Insert.Equals(name)) {
                return ScriptingOptions.InsertFlag;
            } else if (ScriptingOptions.Update.Equals(name)) {
                return ScriptingOptions.UpdateFlag;
            } else if (ScriptingOptions.Upsert.Equals(name)) {
                return ScriptingOptions.UpsertFlag;
            } else if (ScriptingOptions.Delete.Equals(name)) {
                return ScriptingOptions.DeleteFlag;
            } else if (ScriptingOptions.Execute.Equals(name)) {
                return ScriptingOptions.ExecuteFlag;
            } else if (ScriptingOptions.Replicate.Equals(name)) {
                return ScriptingOptions.ReplicateFlag;
            } else if (ScriptingOptions.Cache.Equals(name)) {
                return ScriptingOptions.CacheFlag;
            } else if (ScriptingOptions.SysConnectionProps.Equals(name)) {
                return ScriptingOptions.SysConnectionPropsFlag;
            } else if (ScriptingOptions.SelectInto.Equals(name)) {
                return ScriptingOptions.SelectIntoFlag;
            } else if (ScriptingOptions.LoggingToFile.Equals(name)) {
                return ScriptingOptions.LoggingToFileFlag;
            } else if (ScriptingOptions.CreateSchema.Equals(name)) {
                return ScriptingOptions.CreateSchemaFlag;
            } else if (ScriptingOptions.LocalViewDdl.Equals(name)) {
                return ScriptingOptions.LocalViewDdlFlag;
            } else if (ScriptingOptions.DiskIo.Equals(name)) {
                return ScriptingOptions.DiskIoFlag;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns true if IncludedTables includes TABLE
        /// </summary>
        public static bool IsTableType(RequestContext context)
        {
            return HasTableType(context, "TABLE");
        }
    
        /// <summary>
        /// Returns true if IncludedTables includes VIEW
        /// </summary>
        public static bool IsViewType(RequestContext context)
        {
            // With no TableType entries, HasTableType returns true for any type, so this also
            // returns true in that case.
            return HasTableType(context, "VIEW");
        }
    
        /// <summary>
        /// Returns true if IncludedTables includes the given table type
        /// </summary>
        public static bool HasTableType(RequestContext context, String tableType)
        {
            // Reads the multi-valued TableType attribute through LX and hf and returns true when
            // any entry matches tableType under tA. When LX reports no entries, the result is true
            // whatever tableType is.
            bool blnReturn = false;
            int typeCount = context.LX("TableType");
            if(typeCount > 0)
            {
                for (int i = 0; i < typeCount; i++)
                {
                    String IncludedTables = context.hf("TableType", i);
                    if(StringUtil.tA(tableType, IncludedTables))
                    {
                        blnReturn = true;
                        break;
                    }
                
                }
            }
            else
            { // no tabletype is given, default to only tables
                blnReturn = true;
            }
            return blnReturn;
        }

        /// <summary>
        /// Builds one ParameterDescriptor for each column whose AllowBatch is true. Each is named
        /// by BuildIndexName, which uses PRIMARYKEY for such columns, so they all share one index
        /// name per table. The page number counts repeats of that name and is tracked in
        /// indexPages: the first gets 0, the next 1, and so on. Key columns id and region in table
        /// T, with no catalog or schema, give T_PRIMARYKEY_INDEX at pages 0 and 1.
        /// </summary>
        public static ParameterDescriptor[] ListIndexDefinitions(ConnectionContext connection, string catalog, string schema, string table) {
            ColumnOptions options = new ColumnOptions();
            options.d = true;
            options.R = false;
            options.X = false;
    
            ConnectionSettings5[] columns = connection.GetColumnsForTable(catalog, schema, table, options);
            // we must count the valid indexes in the array,
            // *not* visible columns.
            ColumnIdentifierList indexes = new ColumnIdentifierList();
            ConnectionProperties<String, int> indexPages = new ConnectionProperties<String, int>();
            for(int k = 0; k < columns.Length; k++)
            {
                ConnectionSettings5 column = columns[k];
                if (column.AllowBatch()) {
                    // since we may index this column multiple times,
                    // we need to dump the index suffix (the manager
                    // is responsible for handling the index name).
                    String indexName = BuildIndexName(column);
                    int page;
                    if (indexPages.ContainsKey(indexName)) {
                        page = indexPages.j(indexName) + 1;
                    } else {
                        page = 0; // the first "page" has no suffix.
                    }
                    indexPages.I(indexName, page);
                    // the 'unique' field is DB-specific.
                
                    indexes.r(new ParameterDescriptor(column.GetHost(), column.GetDatabase(), column.GetUsername(), indexName, column.GetPassword(),
                            true, true, 3, "A", page, null));
                }
            }
            return indexes.ToArray();
        }
    
        /// <summary>
        /// Custom headers from the customheaders option are included.
        /// </summary>
        public static HttpRequest2 CreateHttpSettings(ConnectionContext connection) {
            return BuildHttpSettings(connection, true);
        }

        /// <summary>
        /// Builds an HttpRequest2 by reading the connection's options directly, not from the
        /// properties that BuildConnectionProperties fills. Several options are parsed into numbers
        /// or arrays here instead of being passed as text, and includeHeaders decides whether
        /// customheaders is applied. Cookie use follows UseHTTPKeepAlive through tX with default
        /// true.
        /// </summary>
        public static HttpRequest2 BuildHttpSettings(ConnectionContext connection, bool includeHeaders) {
            HttpRequest2 request = new HttpRequest2();
            request.SetUseCookies(StringUtil.tX(connection.GetConnectionOption("UseHTTPKeepAlive"), true));
            string url = connection.GetConnectionOption("url");
            if (!StringUtil.vO(url)) {
                if (!(url.ToLower().StartsWith("http://") ||  url.ToLower().StartsWith("https://"))) {
                    throw LocalizedMessages.CreateError("HttpException", LocalizedMessages.InvalidUrlMessage);
                }
                request.SetUrl(url);
            }
            request.SetConnectionId(connection.GetUserConnectionId());
            request.SetConnectionPoolKey(connection.BuildConnectionString());
            request.SetTrustStore(CertificateConfigurator.GetSettingsPolicy(connection));
            // Timeout goes through tk with the request's current timeout as fallback, and
            // ProxyPort and FirewallPort through tk with 0. ProxySSLType falls back to "auto" and
            // FirewallType to "" through tQ.
            request.SetTimeout(StringUtil.tk(connection.GetConnectionOption("Timeout"), request.GetTimeout()));

            request.SetProxyServer(connection.GetConnectionOption("ProxyServer"));
            request.SetProxyAuto(connection.GetConnectionOption("ProxyAutoDetect"));
            request.SetProxyPort(StringUtil.tk(connection.GetConnectionOption("ProxyPort"), 0));
            request.SetProxyUser(connection.GetConnectionOption("ProxyUser"));
            request.SetProxyPassword(connection.GetConnectionOption("ProxyPassword"));
            request.SetProxySslType(StringUtil.tQ(connection.GetConnectionOption("ProxySSLType"), "auto"));
            request.SetProxyTarget(connection.GetConnectionOption("ProxyAuthScheme"));
            request.SetProxyExceptions(connection.GetConnectionOption("ProxyExceptions"));
            request.SetFirewallServer(connection.GetConnectionOption("FirewallServer"));
            request.SetFirewallPort(StringUtil.tk(connection.GetConnectionOption("FirewallPort"), 0));
            request.SetFirewallUser(connection.GetConnectionOption("FirewallUser"));
            request.SetFirewallPassword(connection.GetConnectionOption("FirewallPassword"));
            request.SetFirewallType(StringUtil.tQ(connection.GetConnectionOption("FirewallType"), ""));
            // The server certificate prefers SSLServerCert and falls back to SSLCert when vO
            // returns true for the first.
            string SSLServerCert = connection.GetConnectionOption("SSLServerCert");
            if (StringUtil.vO(SSLServerCert)) {
                SSLServerCert = connection.GetConnectionOption("SSLCert");
            }
            request.SetSslCert(SSLServerCert);
            request.SetSslClientCert(connection.GetConnectionOption("SSLClientCert"));
            request.SetSslClientCertPassword(connection.GetConnectionOption("SSLClientCertPassword"));
            // A client certificate subject for which vO returns true is replaced by "*".
            request.SetSslClientCertSubject(StringUtil.vO(connection.GetConnectionOption("SSLClientCertSubject")) ? "*" : connection.GetConnectionOption("SSLClientCertSubject"));
            request.SetSslClientCertType(connection.GetConnectionOption("SSLClientCertType"));
            request.SetHttpVersion(connection.GetConnectionOption(""));
            if (connection.GetSettingValue(ConnectionOption.HttpInBufferSize) != null) {
                // The same boxed-Int32 requirement applies as in BuildConnectionProperties: any
                // other boxed type throws InvalidCastException.
                request.SetHttpInBufferSize((int)connection.GetSettingValue(ConnectionOption.HttpInBufferSize));
            }
            request.SetLocalHost(connection.GetConnectionOption("localhost"));
            request.SetUserAgent(connection.GetConnectionOption("UserAgent"));
            if (!StringUtil.vO(connection.GetConnectionOption("RetryStatusCodes"))) {
                // Status code lists are split by UX on "," and each piece is converted by Sw into
                // the int array, in the same order.
                String[] RetryStatusCodes = StringUtil.UX(connection.GetConnectionOption("RetryStatusCodes"), ",");
                int[] iintRetryStatusCodes = new int[RetryStatusCodes.Length];
                for(int k = 0; k < RetryStatusCodes.Length; k++) {
                    iintRetryStatusCodes[k] = StringUtil.Sw(RetryStatusCodes[k]);
                }
                request.SetRetryStatusCodes(iintRetryStatusCodes);
            }
            if (!StringUtil.vO(connection.GetConnectionOption("KeyNotFoundStatusCodes"))) {
                String[] KeyNotFoundStatusCodes = StringUtil.UX(connection.GetConnectionOption("KeyNotFoundStatusCodes"), ",");
                int[] iintKeyNotFoundStatusCodes = new int[KeyNotFoundStatusCodes.Length];
                for (int k = 0; k < KeyNotFoundStatusCodes.Length; k++) {
                    iintKeyNotFoundStatusCodes[k] = StringUtil.Sw(KeyNotFoundStatusCodes[k]);
                }
                request.SetKeyNotFoundStatusCodes(iintKeyNotFoundStatusCodes);
            }
            if (!StringUtil.vO(connection.GetConnectionOption("PlatformErrors"))) {
                String[] platformErrors = StringUtil.UX(connection.GetConnectionOption("PlatformErrors"), ",");
                request.SetPlatformErrors(platformErrors);
            }

            // Populate userdefined headers.
            if(!StringUtil.vO(connection.GetConnectionOption("customheaders")) && includeHeaders)  {
                // be able to split on /n.
                String[] headers = StringUtil.Ui(StringUtil.ty(connection.GetConnectionOption("customheaders"), "\\r\\n", "\n"),'\n');
                // Applies the same header rules as BuildConnectionProperties: the colon must not
                // be first, something must follow it, and one space after it is skipped. Each pair
                // goes straight to SetHeader.
                for(int headerIndex = 0; headerIndex < headers.Length; headerIndex++) {
                    // CRLFSplit would otherwise obscure the individual header.
                    headers[headerIndex] = headers[headerIndex].Replace("\r", "");

                    int separatorIndex = headers[headerIndex].IndexOf(':');
                    if(separatorIndex > 0 && headers[headerIndex].Length > separatorIndex + 1) {
                        String header = headers[headerIndex].Substring(0, separatorIndex);
                        if(headers[headerIndex][separatorIndex + 1] == ' ') {
                            separatorIndex++;
                        }
                        String value = headers[headerIndex].Substring(separatorIndex + 1);
                        request.SetHeader(header, value);
                    }
                }
            }
            if (!StringUtil.vO(connection.GetConnectionOption("charset"))) {
                request.SetCharset(connection.GetConnectionOption("charset"));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("retryoncommonerror"))) {
                request.SetRetryOnCommonError(StringUtil.tX((connection.GetConnectionOption("retryoncommonerror")), true));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("platformerrors"))) {
                String[] platformErrors = StringUtil.UQ(connection.GetConnectionOption("platformerrors"), true);
                request.SetPlatformErrors(platformErrors);
            }
            if (!StringUtil.vO(connection.GetConnectionOption("encodingsensitiveattributes"))) {
                request.SetEncodeSensitiveAttributes(StringUtil.tX((connection.GetConnectionOption("encodingsensitiveattributes")), false));
            }
            if (!StringUtil.vO(connection.GetConnectionOption("encodingsensitivepostdata"))) {
                request.SetEncodeSensitivePostData(StringUtil.tX((connection.GetConnectionOption("encodingsensitivepostdata")), false));
            }

            // The test file option is passed even when it is empty, and HttpTestFileIsByteData
            // falls back to the request's current setting.
            request.SetRequestData(connection.GetConnectionOption("HTTPTestFile"));
            request.SetTestFileIsByteData(StringUtil.tX(connection.GetConnectionOption("HttpTestFileIsByteData"), request.GetTestFileIsByteData()));

            String genTestFile = connection.GetConnectionOption("GenerateHTTPTestFile");
            String genTestFileParams = connection.GetConnectionOption("GenerateHTTPTestFileParams");
            // If the test file is being generated, then everything
            // else will be ignored.
            if (!StringUtil.vO(genTestFile)) {
                // Generation settings are parsed by HttpTestOptions.Parse from the file, its
                // stream directory, which can be null, and the params text, and the result is
                // handed to SetExternalAuth.
                String genTestFileStreamDir = GetTestFileStreamDirectory((IDatabase)connection);
                request.SetExternalAuth(HttpTestOptions.Parse(genTestFile, genTestFileStreamDir, genTestFileParams));
            }
            request.SetUser(connection.GetConnectionOption("user"));
            request.SetPassword(connection.GetConnectionOption("password"));

            request.SetForcePostBody(connection.GetBoolValue("UseNTLMv1", false));
            request.SetAuthScheme(connection.GetConnectionOption(""));

            request.SetKerberosSpn(connection.GetConnectionOption("kerberosspn"));
            request.SetKerberosRealm(connection.GetConnectionOption("KerberosRealm"));
            request.SetKerberosKdc(connection.GetConnectionOption("KerberosKDC"));
            request.SetKerberosServiceRealm(connection.GetConnectionOption("KerberosServiceRealm"));
            request.SetKerberosServiceKdc(connection.GetConnectionOption("KerberosServiceKDC"));
            request.SetKerberosToken(connection.GetConnectionOption("kerberostoken"));
            // Uses the same KRB5CCNAME fallback and conditions as BuildConnectionProperties.
            if (!StringUtil.vO(connection.GetConnectionOption("KerberosTicketCache"))) {
                request.SetKerberosTicketCache(connection.GetConnectionOption("KerberosTicketCache"));
            }
            else {
                String tmpTicketCache = GetEnvironmentValue("KRB5CCNAME", null, connection.GetEventLog());
                if (!(StringUtil.vO(tmpTicketCache)  || !StringUtil.Y(tmpTicketCache))) {
                    request.SetKerberosTicketCache(tmpTicketCache);
                }
            }
            request.SetKerberosKeytabFile(connection.GetConnectionOption("kerberoskeytabfile"));
            request.SetKerberosEncryptionTypes(StringUtil.tX(connection.GetConnectionOption("KerberosEncryptionTypes"), "\\s", ""));
            // KerberosUseTCP goes through tF with true as the fallback argument.
            request.SetKerberosUseTcp(StringUtil.tF(connection.GetConnectionOption("KerberosUseTCP"), true));

            if(!StringUtil.vO(connection.GetConnectionOption("cookies"))) {
                // Uses the same cookie parsing as AddCookies: pieces are trimmed, the first '='
                // splits name from value, and a trailing '=' gives "". Each pair goes to
                // AddResponseHeader with no index.
                String[] cookieArray = StringUtil.Ui(connection.GetConnectionOption("cookies"), ';');
                for (int i = 0; i < cookieArray.Length; i++) {
                    String s = cookieArray[i].Trim();
                    if (s.IndexOf('=') > -1) {
                        // If there's no '=' or the '=' is at the end of the String, do nothing.
                        // if there is a value, but it is empty, then ( att=val; att2=; att3= )for instance
                        // the cookie will be there but with an empty value.
                        String cname = StringSlicer.g(s, 0, s.IndexOf('='));
                        String cvalue = "";
                        if (s.IndexOf('=') < s.Length - 1) {
                            cvalue = StringSlicer.j(s, s.IndexOf('=') + 1);
                        }
                        request.AddResponseHeader(cname, cvalue);
                    }
                }
            }
            // Logging setup happens only when Verbosity is set: handler, log file, verbosity and
            // the two hiding flags, each hiding flag with false as its tX fallback.
            if(!StringUtil.vO(connection.GetConnectionOption("Verbosity"))) {
                request.SetHandler(connection.GetEventLog());
                request.SetLogFile(connection.GetConnectionOption("Logfile"));
                request.SetVerbosity(connection.GetConnectionOption("Verbosity"));
                request.SetHidingRequest(StringUtil.tX(connection.GetConnectionOption("hidingrequest"), false));
                request.SetHidingResponse(StringUtil.tX(connection.GetConnectionOption("hidingresponse"), false));
                // The sensitive list here holds only the DriverConfig keys, without the profile
                // fields that BuildConnectionProperties adds. Authorization is added to the
                // request's list when its auth scheme matches "basic" under tA.
                SqlBuilder sensitiveParams = new SqlBuilder();
                String[] defaultPublicParams = DriverConfig.GetSensitiveKeys();
                for (int i = 0; i < defaultPublicParams.Length; i++) {
                    String param = defaultPublicParams[i];
                    if (sensitiveParams.I() > 0) {
                        sensitiveParams.NM(",");
                    }
                    sensitiveParams.NM(param);
                }

                String[] defaultPrivateParams = DriverConfig.GetPasswordKeys();
                for (int i = 0; i < defaultPrivateParams.Length; i++) {
                    String param = defaultPrivateParams[i];
                    if (sensitiveParams.I() > 0) {
                        sensitiveParams.NM(",");
                    }
                    sensitiveParams.NM(param);
                }

                if (!StringUtil.vO(sensitiveParams.ToString()))
                {
                    request.SetSensitiveUrlParams(sensitiveParams.ToString());
                    if (request.GetAuthScheme() != null && StringUtil.tA(request.GetAuthScheme(), "basic"))
                    {
                        request.GetSensitiveUrlParams().Add("Authorization");
                    }
                }
            }

            // RecordToFile is written with its value in double quotes. UseInternalSecurityAPI is
            // checked first and, when it passes, the UseManagedSecurityAPI line is not added;
            // UsePlatformHTTP is sent as UsePlatformHTTPClient.
            String recordfile = connection.GetConnectionOption("recordtofile");
            if (!StringUtil.vO(recordfile)) {
                request.AddInternalConfigLine("RecordToFile=\"" + recordfile + "\"");
            }

            if (StringUtil.tX(connection.GetConnectionOption("UseInternalSecurityAPI"), false)) {
                request.AddInternalConfigLine("UseInternalSecurityAPI=true");
            } else if (StringUtil.tX(connection.GetConnectionOption("UseManagedSecurityAPI"), false)) {
                request.AddInternalConfigLine("UseManagedSecurityAPI=true");
            }
            if (StringUtil.tX(connection.GetConnectionOption("UsePlatformHTTP"), false)) {
                request.AddInternalConfigLine("UsePlatformHTTPClient=true");
            }
            if (!StringUtil.vO(connection.GetConnectionOption("SSLEnabledProtocols"))) {
                request.AddInternalConfigLine("SSLEnabledProtocols=" + connection.GetConnectionOption("SSLEnabledProtocols"));
            }
            if (StringUtil.tX(connection.GetConnectionOption("PreAuthenticate"), false)) {
                request.AddInternalConfigLine("PreAuthenticate=true");
            }
            if (!StringUtil.vO(connection.GetConnectionOption("PostDataAfterNegotiate"))) {
                // PostDataAfterNegotiate is sent only when set, as its tX result with fallback
                // true. AlwaysFireStartTransfer is always sent, with true as its tX fallback.
                request.AddInternalConfigLine("PostDataAfterNegotiate=" + StringUtil.tX(connection.GetConnectionOption("PostDataAfterNegotiate"), true));
            }
            request.AddInternalConfigLine("AlwaysFireStartTransfer=" + StringUtil.tX(connection.GetConnectionOption("AlwaysFireStartTransfer"), true));
            
            
            // Internal Parameters
            RecordList2<string> internalConfigs = connection.GetWarningMessages();
            // Uses the same intconfig scan and empty-entry exception as BuildConnectionProperties,
            // but here each pair becomes an internal config line, and the exception means no
            // request is returned.
            using (ItemEnumerator<string> configEnumerator = internalConfigs.CreateEnumerator()) {
                while (configEnumerator.MoveNext()) {
                    string internalConfig = configEnumerator.Current;
                    if (internalConfig != null && internalConfig.StartsWith("intconfig")) {
                        string config_key_name = StringSlicer.j(internalConfig, "IntConfig".Length);
                        string config_key_value = connection.GetConnectionOption(internalConfig);
                        if (!StringUtil.vO(config_key_name) && !StringUtil.vO(config_key_value)) {
                            request.AddInternalConfigLine(config_key_name + "=" + config_key_value);
                        }
                        else {
                            throw new DetailedException("Connection Exception", "Internal config name and value cannot be empty.");
                        }
                    }
                }
            }
            
            return request;
        }

        /// <summary>
        /// Looks columnName up in the PseudoColumns setting. A null or empty setting gives false;
        /// otherwise tJ must return 0 or more.
        /// </summary>
        public static bool HasColumnNamed(IDatabaseEx connection, String columnName) {
            String[] names = connection.GetStringArraySetting(ConnectionOption.PseudoColumns, null);
            if (names == null || names.Length <= 0) {
                return false;
            }
            return StringUtil.tJ(names, columnName) > -1;
        }

        /// <summary>
        /// Computes the name of an index from the column's location and
        /// name (or PRIMARYKEY for key columns).
        /// </summary>
        public static String BuildIndexName(ConnectionSettings5 column) {
            // The name part is the fixed text PRIMARYKEY when AllowBatch is true, so every such
            // column of one table shares a name; other columns use their own GetPassword().
            return FormatIndexName(column.GetHost(), column.GetDatabase(), column.GetUsername(), column.AllowBatch() ? "PRIMARYKEY" : column.GetPassword());
        }

        /// <summary>
        /// Joins the given parts with '_', appends "_INDEX", converts the
        /// result to upper case and replaces '.' by '_'.
        /// </summary>
        public static String FormatIndexName(String catalog, String schema, String table, String column) {
            // Catalog and schema are included only when vO returns false for them; table and
            // column are always included. For catalog "main", schema "dbo", table "Orders.Archive"
            // and column "id", the text is MAIN_DBO_ORDERS.ARCHIVE_ID_INDEX before the dot step
            // and MAIN_DBO_ORDERS_ARCHIVE_ID_INDEX after it. ToUpper uses the current culture.
            SqlBuilder name = new SqlBuilder();
            if (!StringUtil.vO(catalog)) {
                name.NM(catalog).NM("_");
            }
            if (!StringUtil.vO(schema)) {
                name.NM(schema).NM("_");
            }
            name.NM(table).NM("_").NM(column).NM("_INDEX");
            String indexName = name.ToString().ToUpper();
            if (StringUtil.tC(indexName, ".", false)) {
                indexName = StringUtil.ty(indexName, ".", "_");
            }
            return indexName;
        }

        public static byte[] ComputeMd5Hash(byte[] data) {
            // MD5 goes through the same signer sequence as ComputeHash.
            return ComputeHash("MD5", data);
        }

        /// <summary>
        /// Hyphenated names such as "SHA-256" and "SHA3-256" are rewritten to "SHA256" and
        /// "SHA3_256" before p receives them, and any other name, such as "MD5", passes unchanged.
        /// The signer is driven in the order C(false), p, U(data), T(), q(), and any exception
        /// along the way is rethrown as ParseException.
        /// </summary>
        public static byte[] ComputeHash(String algorithm, byte[] data) {
            HmacSigner signer;
            try {
                signer = new HmacSigner();
                if(StringUtil.tA(algorithm, "SHA-1")) {
                    algorithm = "SHA1";
                } else if(StringUtil.tA(algorithm, "SHA-256")) {
                    algorithm = "SHA256";
                } else if(StringUtil.tA(algorithm, "SHA-384")) {
                    algorithm = "SHA384";
                } else if(StringUtil.tA(algorithm, "SHA-512")) {
                    algorithm = "SHA512";
                } else if(StringUtil.tA(algorithm, "SHA3-224")) {
                    algorithm = "SHA3_224";
                } else if(StringUtil.tA(algorithm, "SHA3-256")) {
                    algorithm = "SHA3_256";
                } else if(StringUtil.tA(algorithm, "SHA3-384")) {
                    algorithm = "SHA3_384";
                } else if(StringUtil.tA(algorithm, "SHA3-512")) {
                    algorithm = "SHA3_512";
                }
                signer.C(false);
                signer.p(algorithm);
                signer.U(data);
                signer.T();
                return signer.q();
            } catch(Exception e) {
                throw new ParseException(e);
            }
        }

        /// <summary>
        /// Unlike ComputeHash, the algorithm name is not rewritten, so a hyphenated name reaches p
        /// as given. The key goes in through n after p and before the data, and failures are
        /// rethrown as ParseException.
        /// </summary>
        public static byte[] ComputeHmac(String algorithm, byte[] key, byte[] data) {
            try {
                HmacSigner signer = new HmacSigner();
                signer.C(false);

                signer.p(algorithm);
                signer.n(key);
                signer.U(data);

                signer.T();
                return signer.q();
            } catch(Exception e) {
                throw new ParseException(e);
            }
        }

        /// <summary>
        /// Drives SslFinishedMessage with the requested length through bye, then byb and F, and
        /// returns what T produces. No exception is caught here.
        /// </summary>
        public static byte[] GenerateRandomBytes(int length) {
            SslFinishedMessage generator = new SslFinishedMessage();

            generator.bye(length);
            generator.byb(3);
            generator.F();

            byte[] bytes = generator.T();
            return bytes;
        }

        /// <summary>
        /// Produces ColumnDescriptor3 objects from a column's index definition.
        /// </summary>
        public static ColumnDescriptor3[] ParseColumnExpressions(ConnectionSettings5 column, CookieJar indexCounts) {
            // Reads the GetCollation text as comma-separated entries, each with an optional name =
            // prefix followed by dotted parts. When vO returns true for the text,
            // DataTypeNames.bwp is returned.
            String indexColumns = column.GetCollation();
            if (StringUtil.vO(indexColumns)) {
                return DataTypeNames.bwp;
            } else {
                KeyComparer descriptors = new KeyComparer();
                TokenStream tokens = new TokenStream(indexColumns);
                while (true) {
                    string indexName = null;
                    ItemList2<string> parts = new ItemList2<string>(4);
                    Token current = tokens.LookAhead();
                    Token next = tokens.PeekToken();
                    // An entry whose second token is the keyword "=" takes its index name from the
                    // first token; otherwise the name comes from DataTypeNames.L below.
                    if (next.Kind == TokenKind.KEYWORD && next.Text.Equals("=")) {
                        indexName = current.Text;
                        tokens.NextToken();
                        current = tokens.LookAhead();
                    }
                    // Collects dotted parts until the token after a part is not a dot.
                    do {
                        parts.Add(current.Text);
                        next = tokens.PeekToken();
                        if (!next.Equals(Token.Dot)) {
                            break;
                        }
                        tokens.NextToken();
                        current = tokens.LookAhead();
                    } while (current != null && !current.IsEmpty());
                    String m4 = null;
                    String m3 = null;
                    String m2 = null;
                    String m1 = null;
                    // Only the last four parts are kept, counted from the end: m1 is the last part
                    // and m2 the one before it, so a.b gives m2 = a and m1 = b, and a five-part
                    // name loses its first part.
                    int partCount = parts.GetCount();

                    if (partCount > 0) {
                        m1 = parts.GetAt(partCount - 1);
                    }
                    if (partCount > 1) {
                        m2 = parts.GetAt(partCount - 2);
                    }
                    if (partCount > 2) {
                        m3 = parts.GetAt(partCount - 3);
                    }
                    if (partCount > 3) {
                        m4 = parts.GetAt(partCount - 4);
                    }

                    String fieldName = DataTypeNames.C(m4, m3, m2, m1);
                    if (StringUtil.vO(indexName)) {
                        indexName = DataTypeNames.L(column, m4, m3, m2, m1);
                    }
                    // Ordinals count uses of each index name across all calls that share
                    // indexCounts: the first use stores 1 and the next stores 1 plus the stored
                    // value, so 2. The stored value is a boxed short, which the (short) cast
                    // depends on.
                    short ordinal = 1;
                    if (indexCounts.ContainsKey(indexName)) {
                        ordinal += (short)indexCounts.Y(indexName);
                    }
                    indexCounts.U(indexName, (object)ordinal);

                    descriptors.r(new ColumnDescriptor3(ordinal, m4, m3, m2, m1,
                                                                     column.GetHost(), column.GetDatabase(), column.GetUsername(),
                                                                     column.GetPassword(), fieldName, indexName, 7,
                                                                     (string)null));
                    // Another entry follows only when the next token is a comma; anything else
                    // ends the parse.
                    if (next == null || !next.Text.Equals(",")) {
                        break;
                    }
                    tokens.NextToken();
                }
                return descriptors.GetKeys();
            }
        }

        /// <summary>
        /// True when any of the six test-file names is set, either as a connection option or as a
        /// context attribute, with the two checked in that order for each name.
        /// </summary>
        public static bool HasTestFileSettings(RequestContext context) {
            String[] names = new String[] { "HTTPTestFile", "GenerateHTTPTestFile", "GenerateHTTPTestFileParams", "__httptestfile", "__genhttptestfile", "__genhttptestfileparams" };
            IDatabase connection = (IDatabase)context.Lk("connection");
            AttributeCollection2 attributes = context.OR();
            for (int i = 0; i < names.Length; i++) {
                String name = names[i];
                if (!StringUtil.vO(connection.GetConnectionOption(name))
                        || !StringUtil.vO(attributes.Lf(name))) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the base directory from the testfilespath environment variable and passes it
        /// through tQ with the same fixed default as fallback. A trailing backslash is added if
        /// missing, then the version folder and fileName follow. With fileName "" the path ends in
        /// a backslash, which is the form GetTestFileStreamDirectory uses.
        /// </summary>
        public static String GetTestFilePath(String fileName) {
            String basePath = StringUtil.tQ(GetEnvironmentValue("testfilespath",
                                                          "C:\\dev\\tests",
                                                          null), "C:\\dev\\tests");
            if (!basePath.EndsWith("\\")) {
                basePath += "\\";
            }
            return basePath + GetDriverVersionFolder() + "\\" + fileName;
        }

        /// <summary>
        /// Prefixes "v" to the part of the version constant before its first dot, so a version
        /// "5.1.2" would give "v5".
        /// </summary>
        public static String GetDriverVersionFolder() {
            String version = "24.0.9175.0";
            String folder = "v" +
                    StringSlicer.g(version, 0, version.IndexOf('.'));
            return folder;
        }

        /// <summary>
        /// Returns whatever the connection's row cache holds under "fileutil", cast to
        /// FileProtectionSettings. A null from Fetch stays null, and an entry of another type
        /// throws InvalidCastException.
        /// </summary>
        public static FileProtectionSettings GetFileUtility(RequestContext context) {
            ConnectionContext connection = (ConnectionContext)context.Lk("connection");
            FileProtectionSettings settings = (FileProtectionSettings)connection.GetRowCache2().Fetch("fileutil");
            return settings;
        }

        /// <summary>
        /// Performs the same "fileutil" lookup when the connection is already at hand.
        /// </summary>
        public static FileProtectionSettings GetFileUtilityFromConnection(ConnectionContext connection) {
            FileProtectionSettings settings = (FileProtectionSettings)connection.GetRowCache2().Fetch("fileutil");
            return settings;
        }

        /// <summary>
        /// Unwraps the ObjectHolder stored under key and returns null when Fetch gives null. Any
        /// other object type under that key throws InvalidCastException.
        /// </summary>
        public static Object GetStoredValue(ICacheEntry cache, String key) {
            ObjectHolder holder = (ObjectHolder)cache.Fetch(key);
            if (holder != null) {
                return holder.Value;
            }
            return null;
        }

        /// <summary>
        /// Reuses an existing holder when one is found, so anything holding that holder sees the
        /// new Value, and then stores it under key again. Keys used here must hold only
        /// ObjectHolder instances.
        /// </summary>
        public static void SetStoredValue(ICacheEntry cache,
                                    String key, Object value) {
            ObjectHolder holder = (ObjectHolder)cache.Fetch(key);
            if (holder == null) {
                holder = new ObjectHolder();
            }
            holder.Value = value;
            cache.Store(key, holder);
        }

        /// <summary>
        /// Returns null when the context has no connection entry; otherwise returns the
        /// connection's event log.
        /// </summary>
        public static Logger GetConnectionLogger(RequestContext context) {
            IDatabase connection = (IDatabase)context.Lk("connection");
            if (connection == null) {
                return null;
            }
            return connection.GetEventLog();
        }

        /// <summary>
        /// Environment.GetEnvironmentVariable returns null for an unset variable, so defaultValue
        /// is used only when the call throws, for example ArgumentNullException for a null name.
        /// That exception is logged as a warning when a logger is given. Callers that want a
        /// default for an unset variable apply it themselves, as GetTestFilePath does.
        /// </summary>
        public static String GetEnvironmentValue(String name,
                                                 String defaultValue, Logger logger) {
            String value;
            try {
                value = Environment.GetEnvironmentVariable(name);
            } catch (Exception ex) {
                value = defaultValue;
                if (logger != null) {
                    logger.a(2, LogEntry.InfoMessageLog, LocalizedMessages2.Format("Warning: {0}",
                          StringUtil.xB(ex)));
                }
            }
            return value;
        }
    }
}
