using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Aggregates {
    /// <summary>
    /// The settings behind ZenraRa.DynamicsGPConnectionStringBuilder: one field a setting, holding the
    /// default the builder declares until it is set. A setting is found by its name with or
    /// without spaces, in any case ("Auth Scheme", "authscheme"); the builder's typed properties
    /// read and write the fields themselves.
    /// </summary>
    internal sealed class PropertyManager {
        internal string AuthScheme = "WSS";
        internal bool AutoCache = false;
        internal string BrowsableSchemas = "";
        internal string CacheConnection = "";
        internal string CacheDriver = "";
        internal string CacheLocation = "%APPDATA%\\EvdeFen\\DynamicsGP Data Provider";
        internal bool CacheMetadata = false;
        internal string CacheProvider = "";
        internal int CacheTolerance = 600;
        internal string CompanyId = "";
        internal string DefaultDomain = "";
        internal bool EnableForeignKeyDetection = false;
        internal string FirewallPassword = "";
        internal int FirewallPort = 0;
        internal string FirewallServer = "";
        internal string FirewallType = "NONE";
        internal string FirewallUser = "";
        internal bool IgnoreLookupIdErrors = true;
        internal bool IncludeDualTable = false;
        internal string KerberosKDC = "";
        internal string KerberosKeytabFile = "";
        internal string KerberosRealm = "";
        internal string KerberosServiceKDC = "";
        internal string KerberosServiceRealm = "";
        internal string KerberosSPN = "";
        internal string KerberosTicketCache = "";
        internal string KerberosUser = "";
        internal int LimitKeySize = 255;
        internal string Location = "%APPDATA%\\EvdeFen\\DynamicsGP Data Provider\\Schema";
        internal string Logfile = "";
        internal string LogModules = "";
        internal bool LookupIds = false;
        internal bool MapBigintToVarchar = false;
        internal bool MapToInt = false;
        internal string MapToLongVarchar = "-1";
        internal bool MapToWVarchar = true;
        internal int MaximumColumnSize = 16000;
        internal int MaxLogFileCount = -1;
        internal string MaxLogFileSize = "100MB";
        internal int MaxRows = -1;
        internal bool Offline = false;
        internal string Other = "";
        internal string Password = "";
        internal string ProxyAuthScheme = "BASIC";
        internal bool ProxyAutoDetect = true;
        internal string ProxyExceptions = "";
        internal string ProxyPassword = "";
        internal int ProxyPort = 80;
        internal string ProxyServer = "";
        internal string ProxySSLType = "AUTO";
        internal string ProxyUser = "";
        internal string PseudoColumns = "";
        internal bool Readonly = false;
        internal string RTK = "";
        internal string SSLServerCert = "";
        internal string Tables = "";
        internal int Timeout = 60;
        internal bool UpperCaseIdentifiers = false;
        internal string URL = "";
        internal string User = "";
        internal string UserDefinedViews = "";
        internal string Verbosity = "1";
        internal string Views = "";

        /// <summary>
        /// Each setting's name, as the builder keeps it, and the field that holds it, in the order
        /// the builder lists its keywords.
        /// </summary>
        private static readonly string[,] Settings = {
            { "Auth Scheme", "AuthScheme" }, { "Auto Cache", "AutoCache" },
            { "Browsable Schemas", "BrowsableSchemas" },
            { "Cache Connection", "CacheConnection" }, { "Cache Driver", "CacheDriver" },
            { "Cache Location", "CacheLocation" }, { "Cache Metadata", "CacheMetadata" },
            { "Cache Provider", "CacheProvider" }, { "Cache Tolerance", "CacheTolerance" },
            { "Company Id", "CompanyId" }, { "Default Domain", "DefaultDomain" },
            { "Enable Foreign Key Detection", "EnableForeignKeyDetection" },
            { "Firewall Password", "FirewallPassword" }, { "Firewall Port", "FirewallPort" },
            { "Firewall Server", "FirewallServer" }, { "Firewall Type", "FirewallType" },
            { "Firewall User", "FirewallUser" },
            { "Ignore Lookup Id Errors", "IgnoreLookupIdErrors" },
            { "Include Dual Table", "IncludeDualTable" }, { "Kerberos KDC", "KerberosKDC" },
            { "Kerberos Keytab File", "KerberosKeytabFile" },
            { "Kerberos Realm", "KerberosRealm" },
            { "Kerberos Service KDC", "KerberosServiceKDC" },
            { "Kerberos Service Realm", "KerberosServiceRealm" },
            { "Kerberos SPN", "KerberosSPN" },
            { "Kerberos Ticket Cache", "KerberosTicketCache" },
            { "Kerberos User", "KerberosUser" }, { "Limit Key Size", "LimitKeySize" },
            { "Location", "Location" }, { "Logfile", "Logfile" },
            { "Log Modules", "LogModules" }, { "Lookup Ids", "LookupIds" },
            { "Map Bigint To Varchar", "MapBigintToVarchar" }, { "Map To Int", "MapToInt" },
            { "Map To Long Varchar", "MapToLongVarchar" },
            { "Map To WVarchar", "MapToWVarchar" },
            { "Maximum Column Size", "MaximumColumnSize" },
            { "Max Log File Count", "MaxLogFileCount" },
            { "Max Log File Size", "MaxLogFileSize" }, { "Max Rows", "MaxRows" },
            { "Offline", "Offline" }, { "Other", "Other" }, { "Password", "Password" },
            { "Proxy Auth Scheme", "ProxyAuthScheme" },
            { "Proxy Auto Detect", "ProxyAutoDetect" },
            { "Proxy Exceptions", "ProxyExceptions" }, { "Proxy Password", "ProxyPassword" },
            { "Proxy Port", "ProxyPort" }, { "Proxy Server", "ProxyServer" },
            { "Proxy SSL Type", "ProxySSLType" }, { "Proxy User", "ProxyUser" },
            { "Pseudo Columns", "PseudoColumns" }, { "Readonly", "Readonly" },
            { "RTK", "RTK" }, { "SSL Server Cert", "SSLServerCert" }, { "Tables", "Tables" },
            { "Timeout", "Timeout" }, { "Upper Case Identifiers", "UpperCaseIdentifiers" },
            { "URL", "URL" }, { "User", "User" }, { "User Defined Views", "UserDefinedViews" },
            { "Verbosity", "Verbosity" }, { "Views", "Views" }
        };

        private static readonly PropertyManager Defaults = new PropertyManager();
        private static readonly Regex Spaces = new Regex(@"\s+");

        /// <summary>
        /// The platform names the set of settings; this provider has one set, so every platform
        /// gets it.
        /// </summary>
        public static PropertyManager GetInstance(string platform) {
            return new PropertyManager();
        }

        private static int Find(string key) {
            if (key == null) return -1;
            string name = Spaces.Replace(key, string.Empty);
            for (int i = 0; i < Settings.GetLength(0); i++) {
                if (string.Equals(Spaces.Replace(Settings[i, 0], string.Empty), name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        private static FieldInfo Field(int i) {
            return typeof(PropertyManager).GetField(Settings[i, 1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Puts every setting back to its default.
        /// </summary>
        public void Reset() {
            for (int i = 0; i < Settings.GetLength(0); i++) {
                Field(i).SetValue(this, Field(i).GetValue(Defaults));
            }
        }

        /// <summary>
        /// The names of all settings, in the builder's order.
        /// </summary>
        public List<string> GetValidKeywordsList() {
            List<string> names = new List<string>();
            for (int i = 0; i < Settings.GetLength(0); i++) {
                names.Add(Settings[i, 0]);
            }
            return names;
        }

        /// <summary>
        /// Puts the setting back to its default; false when no setting has that name.
        /// </summary>
        public bool RemoveProviderProperty(string key) {
            int i = Find(key);
            if (i < 0) return false;
            Field(i).SetValue(this, Field(i).GetValue(Defaults));
            return true;
        }

        public bool ContainsPropertyNameGeneric(string key) {
            return Find(key) >= 0;
        }

        public bool TryGetValue(string key, out object value) {
            int i = Find(key);
            value = i < 0 ? null : Field(i).GetValue(this);
            return i >= 0;
        }

        /// <summary>
        /// Stores the value in the setting's own type, read with the invariant culture: "True" or
        /// "false" for a flag, digits for a number. A null value gives "", false or 0. False when no
        /// setting has that name; a value that does not convert throws.
        /// </summary>
        public bool TrySetValue(string key, object value) {
            int i = Find(key);
            if (i < 0) return false;
            FieldInfo field = Field(i);
            if (field.FieldType == typeof(bool)) field.SetValue(this, Convert.ToBoolean(value, CultureInfo.InvariantCulture));
            else if (field.FieldType == typeof(int)) field.SetValue(this, Convert.ToInt32(value, CultureInfo.InvariantCulture));
            else field.SetValue(this, Convert.ToString(value, CultureInfo.InvariantCulture));
            return true;
        }

        /// <summary>
        /// The name the builder keeps the setting under, such as "Auth Scheme" for "authscheme"; null
        /// when no setting has that name.
        /// </summary>
        public string GetMappingName(string key) {
            int i = Find(key);
            return i < 0 ? null : Settings[i, 0];
        }
    }
}
