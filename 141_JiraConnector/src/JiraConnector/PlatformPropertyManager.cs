using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace JiraConnector {
    /// <summary>
    /// The settings behind ZenraRa.JIRAConnectionStringBuilder: one field a setting, holding the
    /// default the builder declares until it is set. A setting is found by its name with or
    /// without spaces, in any case ("Auth Scheme", "authscheme"); the builder's typed properties
    /// read and write the fields themselves.
    /// </summary>
    internal sealed class PlatformPropertyManager {
        internal string _acceptLanguage = "";
        internal string _APIToken = "";
        internal string _authKey = "";
        internal string _authScheme = "OAuth";
        internal string _authToken = "";
        internal bool _autoCache = false;
        internal int _batchSize = 0;
        internal string _browsableSchemas = "";
        internal string _cacheConnection = "";
        internal string _cacheDriver = "";
        internal string _cacheLocation = "%APPDATA%\\EvdeFen\\JIRA Data Provider";
        internal bool _cacheMetadata = false;
        internal string _cacheProvider = "";
        internal int _cacheTolerance = 600;
        internal string _callbackURL = "";
        internal string _certificateStore = "";
        internal string _certificateStorePassword = "";
        internal string _certificateStoreType = "USER";
        internal string _certificateSubject = "";
        internal string _cloudId = "";
        internal string _defaultDomain = "";
        internal bool _enableForeignKeyDetection = false;
        internal string _firewallPassword = "";
        internal int _firewallPort = 0;
        internal string _firewallServer = "";
        internal string _firewallType = "NONE";
        internal string _firewallUser = "";
        internal bool _includeCustomFields = false;
        internal bool _includeDualTable = false;
        internal string _includeMetadataDescription = "NONE";
        internal string _initiateOAuth = "GETANDREFRESH";
        internal string _keyColumnOperators = "Server-Side";
        internal int _limitKeySize = 255;
        internal string _location = "%APPDATA%\\EvdeFen\\JIRA Data Provider\\Schema";
        internal string _logfile = "";
        internal string _logmodules = "";
        internal bool _mapBigintToVarchar = false;
        internal bool _mapToInt = false;
        internal string _mapToLongVarchar = "-1";
        internal bool _mapToWVarchar = true;
        internal int _maximumColumnSize = 16000;
        internal int _maxLogFileCount = -1;
        internal string _maxLogfileSize = "100MB";
        internal int _maxRows = -1;
        internal string _maxThreads = "20";
        internal string _oauthAccessToken = "";
        internal string _oauthAccessTokenSecret = "";
        internal string _oauthClientId = "";
        internal string _oauthClientSecret = "";
        internal string _oauthExpiresIn = "";
        internal string _oauthRefreshToken = "";
        internal string _oAuthSettingsLocation = "registry://%DSN%";
        internal string _oauthTokenTimestamp = "";
        internal string _oauthVerifier = "";
        internal string _oauthVersion = "2.0";
        internal bool _offline = false;
        internal string _other = "";
        internal int _pagesize = 5000;
        internal string _password = "";
        internal string _PAT = "";
        internal string _proxyAuthenticationMethod = "BASIC";
        internal bool _proxyAutoDetect = true;
        internal string _proxyBypassList = "";
        internal string _proxyPassword = "";
        internal int _proxyPort = 80;
        internal string _proxyServer = "";
        internal string _proxySSLType = "AUTO";
        internal string _proxyUser = "";
        internal string _pseudoColumns = "";
        internal bool _readOnly = false;
        internal string _rtk = "";
        internal string _scope = "";
        internal string _sSLClientCert = "";
        internal string _sSLClientCertPassword = "";
        internal string _sSLClientCertSubject = "*";
        internal string _sSLClientCertType = "USER";
        internal string _sSLServerCert = "";
        internal string _sSOAppName = "";
        internal string _sSOAppPassword = "";
        internal string _sSOExchangeUrl = "";
        internal string _sSOLoginURL = "";
        internal string _sSOProperties = "";
        internal string _tables = "";
        internal int _timeout = 60;
        internal string _timezone = "";
        internal bool _upperCaseIdentifiers = false;
        internal string _url = "";
        internal bool _useDefaultOrderBy = true;
        internal bool _useDisplayNames = true;
        internal bool _useJqlSearchEndpoint = true;
        internal string _user = "";
        internal string _userDefinedViews = "";
        internal bool _useSimpleNames = false;
        internal string _verbosity = "1";
        internal string _views = "";

        /// <summary>
        /// Each setting's name, as the builder keeps it, and the field that holds it, in the order
        /// the builder lists its keywords.
        /// </summary>
        private static readonly string[,] Settings = {
            { "Accept Language", "_acceptLanguage" }, { "API Token", "_APIToken" },
            { "Auth Key", "_authKey" }, { "Auth Scheme", "_authScheme" },
            { "Auth Token", "_authToken" }, { "Auto Cache", "_autoCache" },
            { "Batch Size", "_batchSize" }, { "Browsable Schemas", "_browsableSchemas" },
            { "Cache Connection", "_cacheConnection" }, { "Cache Driver", "_cacheDriver" },
            { "Cache Location", "_cacheLocation" }, { "Cache Metadata", "_cacheMetadata" },
            { "Cache Provider", "_cacheProvider" }, { "Cache Tolerance", "_cacheTolerance" },
            { "Callback URL", "_callbackURL" }, { "Certificate Store", "_certificateStore" },
            { "Certificate Store Password", "_certificateStorePassword" },
            { "Certificate Store Type", "_certificateStoreType" },
            { "Certificate Subject", "_certificateSubject" }, { "Cloud Id", "_cloudId" },
            { "Default Domain", "_defaultDomain" },
            { "Enable Foreign Key Detection", "_enableForeignKeyDetection" },
            { "Firewall Password", "_firewallPassword" }, { "Firewall Port", "_firewallPort" },
            { "Firewall Server", "_firewallServer" }, { "Firewall Type", "_firewallType" },
            { "Firewall User", "_firewallUser" },
            { "Include Custom Fields", "_includeCustomFields" },
            { "Include Dual Table", "_includeDualTable" },
            { "Include Metadata Description", "_includeMetadataDescription" },
            { "Initiate OAuth", "_initiateOAuth" },
            { "Key Column Operators", "_keyColumnOperators" },
            { "Limit Key Size", "_limitKeySize" }, { "Location", "_location" },
            { "Logfile", "_logfile" }, { "Log Modules", "_logmodules" },
            { "Map Bigint To Varchar", "_mapBigintToVarchar" }, { "Map To Int", "_mapToInt" },
            { "Map To Long Varchar", "_mapToLongVarchar" },
            { "Map To WVarchar", "_mapToWVarchar" },
            { "Maximum Column Size", "_maximumColumnSize" },
            { "Max Log File Count", "_maxLogFileCount" },
            { "Max Log File Size", "_maxLogfileSize" }, { "Max Rows", "_maxRows" },
            { "Max Threads", "_maxThreads" }, { "OAuth Access Token", "_oauthAccessToken" },
            { "OAuth Access Token Secret", "_oauthAccessTokenSecret" },
            { "OAuth Client Id", "_oauthClientId" },
            { "OAuth Client Secret", "_oauthClientSecret" },
            { "OAuth Expires In", "_oauthExpiresIn" },
            { "OAuth Refresh Token", "_oauthRefreshToken" },
            { "OAuth Settings Location", "_oAuthSettingsLocation" },
            { "OAuth Token Timestamp", "_oauthTokenTimestamp" },
            { "OAuth Verifier", "_oauthVerifier" }, { "OAuth Version", "_oauthVersion" },
            { "Offline", "_offline" }, { "Other", "_other" }, { "Pagesize", "_pagesize" },
            { "Password", "_password" }, { "PAT", "_PAT" },
            { "Proxy Auth Scheme", "_proxyAuthenticationMethod" },
            { "Proxy Auto Detect", "_proxyAutoDetect" },
            { "Proxy Exceptions", "_proxyBypassList" }, { "Proxy Password", "_proxyPassword" },
            { "Proxy Port", "_proxyPort" }, { "Proxy Server", "_proxyServer" },
            { "Proxy SSL Type", "_proxySSLType" }, { "Proxy User", "_proxyUser" },
            { "Pseudo Columns", "_pseudoColumns" }, { "Readonly", "_readOnly" },
            { "RTK", "_rtk" }, { "Scope", "_scope" }, { "SSL Client Cert", "_sSLClientCert" },
            { "SSL Client Cert Password", "_sSLClientCertPassword" },
            { "SSL Client Cert Subject", "_sSLClientCertSubject" },
            { "SSL Client Cert Type", "_sSLClientCertType" },
            { "SSL Server Cert", "_sSLServerCert" }, { "SSO App Name", "_sSOAppName" },
            { "SSO App Password", "_sSOAppPassword" },
            { "SSO Exchange Url", "_sSOExchangeUrl" }, { "SSO Login URL", "_sSOLoginURL" },
            { "SSO Properties", "_sSOProperties" }, { "Tables", "_tables" },
            { "Timeout", "_timeout" }, { "Timezone", "_timezone" },
            { "Upper Case Identifiers", "_upperCaseIdentifiers" }, { "URL", "_url" },
            { "Use Default Order By", "_useDefaultOrderBy" },
            { "Use Display Names", "_useDisplayNames" },
            { "Use Jql Search Endpoint", "_useJqlSearchEndpoint" }, { "User", "_user" },
            { "User Defined Views", "_userDefinedViews" },
            { "Use Simple Names", "_useSimpleNames" }, { "Verbosity", "_verbosity" },
            { "Views", "_views" }
        };

        private static readonly PlatformPropertyManager Defaults = new PlatformPropertyManager();
        private static readonly Regex Spaces = new Regex(@"\s+");

        /// <summary>
        /// The platform names the set of settings; this provider has one set, so every platform
        /// gets it.
        /// </summary>
        public static PlatformPropertyManager New(string platform) {
            return new PlatformPropertyManager();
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
            return typeof(PlatformPropertyManager).GetField(Settings[i, 1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Puts every setting back to its default.
        /// </summary>
        public void Clear() {
            for (int i = 0; i < Settings.GetLength(0); i++) {
                Field(i).SetValue(this, Field(i).GetValue(Defaults));
            }
        }

        /// <summary>
        /// The names of all settings, in the builder's order.
        /// </summary>
        public List<string> GetValidKeyWords() {
            List<string> names = new List<string>();
            for (int i = 0; i < Settings.GetLength(0); i++) {
                names.Add(Settings[i, 0]);
            }
            return names;
        }

        /// <summary>
        /// Puts the setting back to its default; false when no setting has that name.
        /// </summary>
        public bool Remove(string key) {
            int i = Find(key);
            if (i < 0) return false;
            Field(i).SetValue(this, Field(i).GetValue(Defaults));
            return true;
        }

        public bool ContainsKey(string key) {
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
        public string GetPrimaryKeyword(string key) {
            int i = Find(key);
            return i < 0 ? null : Settings[i, 0];
        }
    }
}
