using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DataProviderCore {
    /// <summary>
    /// The settings behind ZenraRa.ExcelServicesConnectionStringBuilder: one field a setting, holding the
    /// default the builder declares until it is set. A setting is found by its name with or
    /// without spaces, in any case ("Auth Scheme", "authscheme"); the builder's typed properties
    /// read and write the fields themselves.
    /// </summary>
    internal sealed class DefaultProvider : ProviderBase {
        /// <summary>
        /// Each setting's name, as the builder keeps it, and the field that holds it, in the order
        /// the builder lists its keywords.
        /// </summary>
        private static readonly string[,] Settings = {
            { "Auth Scheme", "HostName" }, { "Auto Cache", "UseSsl" },
            { "Batch Size", "PortNumber" }, { "Browsable Schemas", "UserName" },
            { "Cache Connection", "Password" }, { "Cache Driver", "DatabaseName" },
            { "Cache Location", "Schema" }, { "Cache Metadata", "UseWindowsAuth" },
            { "Cache Provider", "ProxyHost" }, { "Cache Tolerance", "ProxyPort" },
            { "Default Domain", "ProxyUser" }, { "Define Tables", "ProxyPassword" },
            { "Enable Foreign Key Detection", "AutoCommit" }, { "File", "Charset" },
            { "Firewall Password", "Locale" }, { "Firewall Port", "TimeoutSeconds" },
            { "Firewall Server", "Culture" }, { "Firewall Type", "Filter" },
            { "Firewall User", "Sort" }, { "Folder", "Table" }, { "Header", "ReadOnlyMode" },
            { "Ignore Calc Error", "CacheEnabled" }, { "Include Dual Table", "Verbose" },
            { "Include Navigation Parent Columns", "Logging" }, { "Kerberos KDC", "LogPath" },
            { "Kerberos Keytab File", "Catalog" }, { "Kerberos Realm", "Domain" },
            { "Kerberos Service KDC", "Realm" }, { "Kerberos Service Realm", "Token" },
            { "Kerberos SPN", "ApiKey" }, { "Kerberos Ticket Cache", "Endpoint" },
            { "Kerberos User", "Region" }, { "Library", "Tenant" },
            { "Limit Key Size", "RetryCount" }, { "Location", "Alias" },
            { "Logfile", "Label" }, { "Log Modules", "Description" },
            { "Map Bigint To Varchar", "Strict" }, { "Map To Int", "Compress" },
            { "Map To Long Varchar", "Encoding" }, { "Map To WVarchar", "Pooling" },
            { "Maximum Column Size", "PoolSize" }, { "Max Log File Count", "MaxRows" },
            { "Max Log File Size", "Query" }, { "Max Rows", "Prefix" }, { "Offline", "Trace" },
            { "Other", "Scope" }, { "Password", "Mode" }, { "Proxy Auth Scheme", "Version" },
            { "Proxy Auto Detect", "Secure" }, { "Proxy Exceptions", "Referrer" },
            { "Proxy Password", "Origin" }, { "Proxy Port", "BatchSize" },
            { "Proxy Server", "Path" }, { "Proxy SSL Type", "Route" },
            { "Proxy User", "Header" }, { "Pseudo Columns", "Cookie" },
            { "Row Scan Depth", "Attempts" }, { "RTK", "Signature" },
            { "Share Point Version", "Salt" }, { "Show Empty Rows", "Enabled" },
            { "SSL Server Cert", "Template" }, { "SSO Domain", "Format" },
            { "SSO Login URL", "Separator" }, { "SSO Properties", "Delimiter" },
            { "STSURL", "Quote" }, { "Tables", "Escape" }, { "Timeout", "Limit" },
            { "Type Detection Scheme", "Offset" }, { "Upper Case Identifiers", "Indexed" },
            { "URL", "Collation" }, { "Use NTLMV1", "Readable" }, { "User", "Sheet" },
            { "User Defined Views", "Range" }, { "Use RESTAPI", "Flagged" },
            { "Verbosity", "Owner" }, { "Views", "Group" }
        };

        private static readonly DefaultProvider Defaults = new DefaultProvider();
        private static readonly Regex Spaces = new Regex(@"\s+");

        public DefaultProvider() {
            Reset();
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
            return typeof(DefaultProvider).GetField(Settings[i, 1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Puts every setting back to the default the builder declares.
        /// </summary>
        public override void Reset() {
            HostName = "NTLM";
            UseSsl = false;
            PortNumber = 0;
            UserName = "";
            Password = "";
            DatabaseName = "";
            Schema = "%APPDATA%\\EvdeFen\\Microsoft SharePoint Excel Data Provider";
            UseWindowsAuth = false;
            ProxyHost = "";
            ProxyPort = 600;
            ProxyUser = "";
            ProxyPassword = "";
            AutoCommit = false;
            Charset = "";
            Locale = "";
            TimeoutSeconds = 0;
            Culture = "";
            Filter = "NONE";
            Sort = "";
            Table = "";
            ReadOnlyMode = true;
            CacheEnabled = true;
            Verbose = false;
            Logging = true;
            LogPath = "";
            Catalog = "";
            Domain = "";
            Realm = "";
            Token = "";
            ApiKey = "";
            Endpoint = "";
            Region = "";
            Tenant = "";
            RetryCount = 255;
            Alias = "%APPDATA%\\EvdeFen\\Microsoft SharePoint Excel Data Provider\\Schema";
            Label = "";
            Description = "";
            Strict = false;
            Compress = false;
            Encoding = "-1";
            Pooling = true;
            PoolSize = 16000;
            MaxRows = -1;
            Query = "100MB";
            Prefix = "-1";
            Trace = false;
            Scope = "";
            Mode = "";
            Version = "BASIC";
            Secure = true;
            Referrer = "";
            Origin = "";
            BatchSize = 80;
            Path = "";
            Route = "AUTO";
            Header = "";
            Cookie = "";
            Attempts = 50;
            Signature = "";
            Salt = "SharePoint 2013";
            Enabled = true;
            Template = "";
            Format = "";
            Separator = "";
            Delimiter = "";
            Quote = "";
            Escape = "";
            Limit = 60;
            Offset = "RowScan";
            Indexed = false;
            Collation = "";
            Readable = false;
            Sheet = "";
            Range = "";
            Flagged = true;
            Owner = "1";
            Group = "";
        }

        /// <summary>
        /// The names of all settings, in the builder's order.
        /// </summary>
        public override List<string> GetKeys() {
            List<string> names = new List<string>();
            for (int i = 0; i < Settings.GetLength(0); i++) {
                names.Add(Settings[i, 0]);
            }
            return names;
        }

        /// <summary>
        /// Puts the setting back to its default; false when no setting has that name.
        /// </summary>
        public override bool IsKnown(string key) {
            int i = Find(key);
            if (i < 0) return false;
            Field(i).SetValue(this, Field(i).GetValue(Defaults));
            return true;
        }

        public override bool Exists(string key) {
            return Find(key) >= 0;
        }

        public override bool TryGetValue(string key, out object value) {
            int i = Find(key);
            value = i < 0 ? null : Field(i).GetValue(this);
            return i >= 0;
        }

        /// <summary>
        /// Stores the value in the setting's own type, read with the invariant culture: "True" or
        /// "false" for a flag, digits for a number. A null value gives "", false or 0. False when no
        /// setting has that name; a value that does not convert throws.
        /// </summary>
        public override bool Store(string key, object value) {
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
        public override string GetSetting(string key) {
            int i = Find(key);
            return i < 0 ? null : Settings[i, 0];
        }

        /// <summary>
        /// Adds to the map each setting it lacks, under its name without spaces in lower case, as
        /// text; a value already there is kept.
        /// </summary>
        public override void Apply(NameMap map) {
            for (int i = 0; i < Settings.GetLength(0); i++) {
                string key = Spaces.Replace(Settings[i, 0], string.Empty).ToLowerInvariant();
                if (!map.ContainsKey(key)) {
                    map.Set(key, Convert.ToString(Field(i).GetValue(this), CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
