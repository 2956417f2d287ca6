using System;
using System.Collections.Generic;

namespace ProviderSettings
{
    /// <summary>
    /// The settings behind ZenraRa.XeroConnectionStringBuilder, one field a setting, each starting
    /// at the default the builder declares.
    /// </summary>
    internal sealed class SettingsBase : EvdeFen.BuilderSettings
    {
        internal bool AutoCache, AutoExpandDetails, CacheMetadata, EnableForeignKeyDetection,
            IncludeArchived, IncludeDualTable, MapBigintToVarchar, MapToInt, MapToWVarchar,
            Offline, ProxyAutoDetect, Readonly, RetryDailyLimit, UpperCaseIdentifiers,
            UseOptimizedFiltersOnly;
        internal int BatchSize, CacheTolerance, FirewallPort, LimitKeySize, MaximumColumnSize,
            MaxLogFileCount, MaxRows, Pagesize, ProxyPort, Timeout;
        internal string AuthScheme, BrowsableSchemas, CacheConnection, CacheDriver, CacheLocation,
            CacheProvider, CallbackURL, DefaultDomain, FirewallPassword, FirewallServer,
            FirewallType, FirewallUser, InitiateOAuth, Location, Logfile, LogModules,
            MapToLongVarchar, MaxLogFileSize, OAuthAccessToken, OAuthClientId, OAuthClientSecret,
            OAuthExpiresIn, OAuthRefreshToken, OAuthSettingsLocation, OAuthTokenTimestamp,
            OAuthVerifier, Other, ProxyAuthScheme, ProxyExceptions, ProxyPassword, ProxyServer,
            ProxySSLType, ProxyUser, PseudoColumns, RetryWaitTime, RTK, Schema, Scope,
            SSLServerCert, Tables, Tenant, UserDefinedViews, Verbosity, Views;

        private static readonly string[] settings = {
            "AuthScheme=Auth Scheme", "AutoCache=Auto Cache",
            "AutoExpandDetails=Auto Expand Details", "BatchSize=Batch Size",
            "BrowsableSchemas=Browsable Schemas", "CacheConnection=Cache Connection",
            "CacheDriver=Cache Driver", "CacheLocation=Cache Location",
            "CacheMetadata=Cache Metadata", "CacheProvider=Cache Provider",
            "CacheTolerance=Cache Tolerance", "CallbackURL=Callback URL",
            "DefaultDomain=Default Domain",
            "EnableForeignKeyDetection=Enable Foreign Key Detection",
            "FirewallPassword=Firewall Password", "FirewallPort=Firewall Port",
            "FirewallServer=Firewall Server", "FirewallType=Firewall Type",
            "FirewallUser=Firewall User", "IncludeArchived=Include Archived",
            "IncludeDualTable=Include Dual Table", "InitiateOAuth=Initiate OAuth",
            "LimitKeySize=Limit Key Size", "Location=Location", "Logfile=Logfile",
            "LogModules=Log Modules", "MapBigintToVarchar=Map Bigint To Varchar",
            "MapToInt=Map To Int", "MapToLongVarchar=Map To Long Varchar",
            "MapToWVarchar=Map To WVarchar", "MaximumColumnSize=Maximum Column Size",
            "MaxLogFileCount=Max Log File Count", "MaxLogFileSize=Max Log File Size",
            "MaxRows=Max Rows", "OAuthAccessToken=OAuth Access Token",
            "OAuthClientId=OAuth Client Id", "OAuthClientSecret=OAuth Client Secret",
            "OAuthExpiresIn=OAuth Expires In", "OAuthRefreshToken=OAuth Refresh Token",
            "OAuthSettingsLocation=OAuth Settings Location",
            "OAuthTokenTimestamp=OAuth Token Timestamp", "OAuthVerifier=OAuth Verifier",
            "Offline=Offline", "Other=Other", "Pagesize=Pagesize",
            "ProxyAuthScheme=Proxy Auth Scheme", "ProxyAutoDetect=Proxy Auto Detect",
            "ProxyExceptions=Proxy Exceptions", "ProxyPassword=Proxy Password",
            "ProxyPort=Proxy Port", "ProxyServer=Proxy Server", "ProxySSLType=Proxy SSL Type",
            "ProxyUser=Proxy User", "PseudoColumns=Pseudo Columns", "Readonly=Readonly",
            "RetryDailyLimit=Retry Daily Limit", "RetryWaitTime=Retry Wait Time", "RTK=RTK",
            "Schema=Schema", "Scope=Scope", "SSLServerCert=SSL Server Cert", "Tables=Tables",
            "Tenant=Tenant", "Timeout=Timeout", "UpperCaseIdentifiers=Upper Case Identifiers",
            "UseOptimizedFiltersOnly=Use Optimized Filters Only",
            "UserDefinedViews=User Defined Views", "Verbosity=Verbosity", "Views=Views"
        };

        private SettingsBase() : base(typeof(ZenraRa.XeroConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static SettingsBase Create(string platform) { return new SettingsBase(); }

        public void Reset() { ResetAll(); }

        public List<string> GetPropertyNames() { return Names(); }

        public bool RemoveProperty(string key) { return Reset(key); }

        public bool TrySetProperty(string key, object value) { return TrySet(key, value); }

        public bool ContainsProperty(string keyword) { return Has(keyword); }

        public bool TryGetProperty(string key, out object value) { return TryGet(key, out value); }

        public string GetPropertyName(string key) { return DisplayName(key); }
    }
}
