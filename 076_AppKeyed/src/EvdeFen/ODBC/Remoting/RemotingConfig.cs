/*
 * Holds the static settings for the remoting service: the two protocol names, a changeable
 * selected protocol that decides the service name each time it is read, the driver names and a
 * builder type. GetConnectionString turns a user connection string into a complete one. It starts
 * from a table of lowercased property defaults, lays every parsed value over it and writes each
 * pair back out as key=value, joined by semicolons.
 */
using System;
using System.Collections;
using App.Keyed;

namespace EvdeFen.ODBC.Remoting {
    static class RemotingConfig
    {
        #region Constants and Fields

        /// <summary>
        /// Evaluated on every read, so a later change to PROTOCOL_TYPE changes the name. The match
        /// is case-insensitive, and any value other than TYPE_MYSQL (TDS or an unknown string
        /// alike) gives the second name.
        /// </summary>
        public static string REMOTING_SERVICE_NAME {
            get {
                return PROTOCOL_TYPE.Equals(TYPE_MYSQL, StringComparison.InvariantCultureIgnoreCase) ? "EvdeFen OracleSalesCloud MySQL Remoting" : "EvdeFen OracleSalesCloud TDS Remoting";
            }
        }

        public const string TYPE_MYSQL = "MYSQL";

        public const string TYPE_TDS = "TDS";

        /// <summary>
        /// Defaults to TYPE_MYSQL until something assigns it; nothing here checks the value
        /// assigned.
        /// </summary>
        public static string PROTOCOL_TYPE = TYPE_MYSQL;

        public static readonly string DRIVER_FULL_NAME = "\r\nEvdeFen ODBC Driver for OracleSalesCloud (Build: 16.0.6254.0)\r\nCopyright (c) 2017 EvdeFen Software, Inc. - All rights reserved.";

        /// <summary>
        /// The driver name
        /// </summary>
        public static readonly string SQL_DRIVER_NAME = "EvdeFen ODBC Driver For OracleSalesCloud";

        static public readonly string REG_KEY = "EvdeFen";

        static public readonly Type RSB_ODBC_CONNNECTION_BUILDER = typeof(SalesCloudConnectionStringBuilder);

        /// <summary>
        /// The three password property names; each also has an empty default in
        /// GetConnectionString.
        /// </summary>
        public static readonly string[] EncryptedFields = new string[] { "FirewallPassword", "Password", "ProxyPassword" };

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The result holds every default key, all lowercased, with parsed values in place of the
        /// defaults. For example, "Timeout=30" yields a string that contains "timeout=30",
        /// "autocache=false" and empty entries such as "password=", in the table's enumeration
        /// order.
        /// </summary>
        public static string GetConnectionString(string connStr) {



            System.Text.StringBuilder connectionstring = new System.Text.StringBuilder();
            PropertyTable newConnProps = new PropertyTable();
            // Keys are stored lowercased so they line up with the lowercased parsed keys set in
            // the loop below. An empty string marks a property with no default, and that property
            // is still written out.
            newConnProps.Add("AutoCache".ToLower(), "false");
            newConnProps.Add("CacheConnection".ToLower(), "");
            newConnProps.Add("CacheDriver".ToLower(), "");
            newConnProps.Add("CacheLocation".ToLower(), "");
            newConnProps.Add("CacheMetadata".ToLower(), "false");
            newConnProps.Add("ConnectOnOpen".ToLower(), "true");
            newConnProps.Add("FirewallPassword".ToLower(), "");
            newConnProps.Add("FirewallPort".ToLower(), "");
            newConnProps.Add("FirewallServer".ToLower(), "");
            newConnProps.Add("FirewallType".ToLower(), "NONE");
            newConnProps.Add("FirewallUser".ToLower(), "");
            newConnProps.Add("HostURL".ToLower(), "");
            newConnProps.Add("Location".ToLower(), "");
            newConnProps.Add("Logfile".ToLower(), "");
            newConnProps.Add("MaxLogFileSize".ToLower(), "");
            newConnProps.Add("Offline".ToLower(), "false");
            newConnProps.Add("Other".ToLower(), "");
            newConnProps.Add("Password".ToLower(), "");
            newConnProps.Add("ProxyAuthScheme".ToLower(), "BASIC");
            newConnProps.Add("ProxyAutoDetect".ToLower(), "True");
            newConnProps.Add("ProxyPassword".ToLower(), "");
            newConnProps.Add("ProxyPort".ToLower(), "80");
            newConnProps.Add("ProxyServer".ToLower(), "");
            newConnProps.Add("ProxySSLType".ToLower(), "AUTO");
            newConnProps.Add("ProxyUser".ToLower(), "");
            newConnProps.Add("PseudoColumns".ToLower(), "");
            newConnProps.Add("QueryCache".ToLower(), "");
            newConnProps.Add("Readonly".ToLower(), "false");
            newConnProps.Add("RTK".ToLower(), "");
            newConnProps.Add("SSLServerCert".ToLower(), "");
            newConnProps.Add("SupportEnhancedSQL".ToLower(), "true");
            newConnProps.Add("Tables".ToLower(), "");
            newConnProps.Add("Timeout".ToLower(), "60");
            newConnProps.Add("Username".ToLower(), "");
            newConnProps.Add("Verbosity".ToLower(), "1");

            PropertyTable connProps = ConnectionProperties.Parse(connStr);
            IDictionaryEnumerator enumerator = connProps.GetEnumerator();
            while (enumerator.MoveNext()) {
                String key = (String)enumerator.Key;
                var val = (String)enumerator.Value;
                // Lowercasing lets "TIMEOUT" and "Timeout" both replace the timeout default. If
                // two parsed keys differ only in case, the one enumerated later wins.
                newConnProps.Set(key.ToLower(), val);
            }
            enumerator = newConnProps.GetEnumerator();
            while (enumerator.MoveNext()) {
                String key = (String)enumerator.Key;
                var val = (String)newConnProps.Get(key);
                // The separator goes before every pair but the first, so there is no trailing
                // semicolon. Values are appended as they are, so a value containing ';' or '=' is
                // not quoted.
                if (connectionstring.Length > 0) {
                    connectionstring.Append(";");
                }
                connectionstring.Append(key).Append("=").Append(val);
            }

            return connectionstring.ToString();
        }
        #endregion

    }
}
