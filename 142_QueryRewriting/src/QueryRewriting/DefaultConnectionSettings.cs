using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace QueryRewriting {
    /// <summary>
    /// The settings behind ZenraRa.ServiceNowConnectionStringBuilder: one field a setting, holding the
    /// default the builder declares until it is set. A setting is found by its name with or
    /// without spaces, in any case ("Auth Scheme", "authscheme"); the builder's typed properties
    /// read and write the fields themselves.
    /// </summary>
    internal sealed class DefaultConnectionSettings : ConnectionSettingsBase {
        /// <summary>
        /// Each setting's name, as the builder keeps it, and the field that holds it, in the order
        /// the builder lists its keywords.
        /// </summary>
        private static readonly string[,] Settings = {
            { "Auth Scheme", "ServerUrl" }, { "Auto Cache", "UseSsl" },
            { "Batch Size", "TimeoutSeconds" }, { "Browsable Schemas", "UserName" },
            { "Cache Connection", "Password" }, { "Cache Driver", "AuthToken" },
            { "Cache Location", "ClientId" }, { "Cache Metadata", "UseProxy" },
            { "Cache Provider", "ProxyHost" }, { "Cache Tolerance", "ProxyPort" },
            { "Callback URL", "ProxyUser" }, { "Credentials Location", "ProxyPassword" },
            { "Default Domain", "InstanceName" }, { "Display Value", "ApiVersion" },
            { "Display Value Column Name", "CallbackUrl" },
            { "Enable Foreign Key Detection", "VerifyCertificate" },
            { "Enforce Column Values", "IncludeDeleted" },
            { "Exclude Reference Link", "UseCache" }, { "Firewall Password", "CacheLocation" },
            { "Firewall Port", "MaxRows" }, { "Firewall Server", "DefaultSchema" },
            { "Firewall Type", "Catalog" }, { "Firewall User", "LogFile" },
            { "Get Columns Metadata", "LogDirectory" },
            { "Include Database Views", "EnableLogging" },
            { "Include Dual Table", "EnableRetry" }, { "Include System Tables", "UseGzip" },
            { "Initiate OAuth", "TableFilter" }, { "Limit Key Size", "PageSize" },
            { "Location", "Locale" }, { "Logfile", "ProductName" },
            { "Log Modules", "Scheme" }, { "Map Bigint To Varchar", "UseWindowsAuth" },
            { "Map To Int", "SendCookies" }, { "Map To Long Varchar", "OAuthScope" },
            { "Map To WVarchar", "ValidateSchema" },
            { "Maximum Column Size", "ConnectTimeout" },
            { "Max Log File Count", "CommandTimeout" },
            { "Max Log File Size", "ConnectionLabel" }, { "Max Rows", "MaxPoolSize" },
            { "OAuth Access Token", "Tenant" }, { "OAuth Client Id", "ClientSecret" },
            { "OAuth Client Secret", "RedirectUri" }, { "OAuth Expires In", "RefreshToken" },
            { "OAuth Grant Type", "AccessToken" },
            { "OAuth Refresh Token", "IdentityProvider" },
            { "OAuth Settings Location", "SchemaPrefix" },
            { "OAuth Token Timestamp", "QueryTag" }, { "OAuth Verifier", "LogPrefix" },
            { "Offline", "ForceRefresh" }, { "Other", "FieldSeparator" },
            { "Pagesize", "RetryCount" }, { "Password", "DateFormat" },
            { "Proxy Auth Scheme", "NumberFormat" }, { "Proxy Auto Detect", "TrimStrings" },
            { "Proxy Exceptions", "EncryptionKey" }, { "Proxy Password", "BaseUrl" },
            { "Proxy Port", "RetryDelayMs" }, { "Proxy Server", "ErrorMessage" },
            { "Proxy SSL Type", "FilterExpression" }, { "Proxy User", "SortExpression" },
            { "Pseudo Columns", "ViewName" },
            { "Push Empty Values As Null", "ReadUncommitted" }, { "Readonly", "AllowNulls" },
            { "RTK", "Collation" }, { "Show Descriptions", "TimeZone" },
            { "SSL Server Cert", "ProxyScheme" }, { "SSO Login URL", "Region" },
            { "SSO Properties", "Environment" }, { "Tables", "Instance" },
            { "Timeout", "BatchSize" }, { "Upper Case Identifiers", "UseBatching" },
            { "URL", "ServiceAccount" }, { "Use Display Column Names", "SkipCertCheck" },
            { "Use Display Table Names", "StrictMode" }, { "User", "ProxyDomain" },
            { "User Defined Views", "ProxyRealm" }, { "Verbosity", "ExtraHeaders" },
            { "Views", "UserAgent" }
        };

        private static readonly DefaultConnectionSettings Defaults = new DefaultConnectionSettings();
        private static readonly Regex Spaces = new Regex(@"\s+");

        public DefaultConnectionSettings() {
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
            return typeof(DefaultConnectionSettings).GetField(Settings[i, 1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Puts every setting back to the default the builder declares.
        /// </summary>
        public override void Reset() {
            ServerUrl = "Basic";
            UseSsl = false;
            TimeoutSeconds = 0;
            UserName = "";
            Password = "";
            AuthToken = "";
            ClientId = "%APPDATA%\\EvdeFen\\ServiceNow Data Provider";
            UseProxy = false;
            ProxyHost = "";
            ProxyPort = 600;
            ProxyUser = "http://localhost:33333";
            ProxyPassword = "%APPDATA%\\EvdeFen\\ServiceNow Data Provider\\CredentialsFile.txt";
            InstanceName = "";
            ApiVersion = "FALSE";
            CallbackUrl = "{0}_display_value";
            VerifyCertificate = false;
            IncludeDeleted = false;
            UseCache = false;
            CacheLocation = "";
            MaxRows = 0;
            DefaultSchema = "";
            Catalog = "NONE";
            LogFile = "";
            LogDirectory = "OnStart";
            EnableLogging = false;
            EnableRetry = false;
            UseGzip = true;
            TableFilter = "GETANDREFRESH";
            PageSize = 255;
            Locale = "%APPDATA%\\EvdeFen\\ServiceNow Data Provider\\Schema";
            ProductName = "";
            Scheme = "";
            UseWindowsAuth = false;
            SendCookies = false;
            OAuthScope = "-1";
            ValidateSchema = true;
            ConnectTimeout = 16000;
            CommandTimeout = -1;
            ConnectionLabel = "100MB";
            MaxPoolSize = -1;
            Tenant = "";
            ClientSecret = "";
            RedirectUri = "";
            RefreshToken = "";
            AccessToken = "CODE";
            IdentityProvider = "";
            SchemaPrefix = "registry://%DSN%";
            QueryTag = "";
            LogPrefix = "";
            ForceRefresh = false;
            FieldSeparator = "";
            RetryCount = 5000;
            DateFormat = "";
            NumberFormat = "BASIC";
            TrimStrings = true;
            EncryptionKey = "";
            BaseUrl = "";
            RetryDelayMs = 80;
            ErrorMessage = "";
            FilterExpression = "AUTO";
            SortExpression = "";
            ViewName = "";
            ReadUncommitted = false;
            AllowNulls = false;
            Collation = "";
            TimeZone = "NONE";
            ProxyScheme = "";
            Region = "";
            Environment = "";
            Instance = "";
            BatchSize = 60;
            UseBatching = false;
            ServiceAccount = "";
            SkipCertCheck = false;
            StrictMode = false;
            ProxyDomain = "";
            ProxyRealm = "";
            ExtraHeaders = "1";
            UserAgent = "";
        }

        /// <summary>
        /// The names of all settings, in the builder's order.
        /// </summary>
        public override List<string> GetSettingNames() {
            List<string> names = new List<string>();
            for (int i = 0; i < Settings.GetLength(0); i++) {
                names.Add(Settings[i, 0]);
            }
            return names;
        }

        /// <summary>
        /// Puts the setting back to its default; false when no setting has that name.
        /// </summary>
        public override bool HasSetting(string key) {
            int i = Find(key);
            if (i < 0) return false;
            Field(i).SetValue(this, Field(i).GetValue(Defaults));
            return true;
        }

        public override bool RemoveSetting(string key) {
            return Find(key) >= 0;
        }

        public override bool TryGetSetting(string key, out object value) {
            int i = Find(key);
            value = i < 0 ? null : Field(i).GetValue(this);
            return i >= 0;
        }

        /// <summary>
        /// Stores the value in the setting's own type, read with the invariant culture: "True" or
        /// "false" for a flag, digits for a number. A null value gives "", false or 0. False when no
        /// setting has that name; a value that does not convert throws.
        /// </summary>
        public override bool SetSetting(string key, object value) {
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
        public override string GetSettingValue(string key) {
            int i = Find(key);
            return i < 0 ? null : Settings[i, 0];
        }

        /// <summary>
        /// Adds to the values each setting they lack, under its name without spaces in lower case,
        /// as text; a value already there is kept.
        /// </summary>
        public override void LoadFrom(ProviderEventArgs connector) {
            for (int i = 0; i < Settings.GetLength(0); i++) {
                string key = Spaces.Replace(Settings[i, 0], string.Empty).ToLowerInvariant();
                if (!connector.ContainsKey(key)) {
                    connector.Set(key, Convert.ToString(Field(i).GetValue(this), CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
