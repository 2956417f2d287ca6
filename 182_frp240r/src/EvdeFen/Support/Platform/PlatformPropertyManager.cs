using System;
using System.Collections.Generic;

namespace EvdeFen.Support.Platform
{
    /// <summary>
    /// The settings behind RedshiftConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class PlatformPropertyManager : EvdeFen.BuilderSettings
    {
        internal bool UseSSH, UseSSL, AllowPreparedStatement, QueryPassthrough, Readonly, CacheMetadata,
            Offline, ProxyAutoDetect, AutoCache, EnableForeignKeyDetection, AutoCreate,
            FetchResultSetMetadata, IncludeDualTable, IncludeTableTypes, IsServerless,
            LZ4Compression, MapBigintToVarchar, MapToInt, MapToWVarchar, StripOutNulls,
            UpperCaseIdentifiers, UseUIDForStaging;
        internal int CacheTolerance, FirewallPort, MaxLogFileCount, ProxyPort, BatchSize, LimitKeySize,
            MaximumColumnSize, MaxRows, Timeout;
        internal string AWSAccessKey, AWSRegion, AWSRoleARN, AWSSecretKey, AWSSessionToken, Server, User,
            Password, SSHAuthMode, SSHClientCert, SSHClientCertPassword, SSHClientCertSubject,
            SSHClientCertType, SSHPassword, SSHPort, SSHServer, SSHServerFingerprint, SSHUser,
            SSLClientCert, SSLClientCertPassword, SSLClientCertSubject, SSLClientCertType,
            SSLServerCert, Verbosity, Views, Visibility, AuthScheme, Port, Database, Other,
            Tables, CacheLocation, FirewallPassword, FirewallServer, FirewallType, FirewallUser,
            Logfile, MaxLogFileSize, LogModules, ProxyAuthScheme, ProxyExceptions, ProxyPassword,
            ProxyServer, ProxySSLType, ProxyUser, CacheConnection, CacheDriver, CacheProvider,
            COPYConversionParameters, AWSPrincipalARN, AzureTenant, BrowsableSchemas,
            CallbackURL, DbGroups, DefaultDomain, IgnoredSchemas, InitiateOAuth, InsertMode,
            Location, MapToLongVarchar, OAuthAccessToken, OAuthClientId, OAuthClientSecret,
            OAuthExpiresIn, OAuthSettingsLocation, OAuthTokenTimestamp, OAuthVerifier,
            PKCEVerifier, RTK, S3Bucket, S3BucketFolder, RedshiftToS3RoleARN, Scope,
            SSOExchangeUrl, SSOLoginURL, SSOProperties, TimeZone;

        private static readonly string[] settings = {
            "AWSAccessKey=AWS Access Key", "AWSRegion=AWS Region", "AWSRoleARN=AWS Role ARN",
            "AWSSecretKey=AWS Secret Key", "AWSSessionToken=AWS Session Token", "Server=Server",
            "User=User", "Password=Password", "SSHAuthMode=SSH Auth Mode",
            "SSHClientCert=SSH Client Cert", "SSHClientCertPassword=SSH Client Cert Password",
            "SSHClientCertSubject=SSH Client Cert Subject", "SSHClientCertType=SSH Client Cert Type",
            "SSHPassword=SSH Password", "SSHPort=SSH Port", "SSHServer=SSH Server",
            "SSHServerFingerprint=SSH Server Fingerprint", "SSHUser=SSH User", "UseSSH=Use SSH",
            "SSLClientCert=SSL Client Cert", "SSLClientCertPassword=SSL Client Cert Password",
            "SSLClientCertSubject=SSL Client Cert Subject", "SSLClientCertType=SSL Client Cert Type",
            "SSLServerCert=SSL Server Cert", "UseSSL=Use SSL", "Verbosity=Verbosity", "Views=Views",
            "Visibility=Visibility", "AuthScheme=Auth Scheme", "Port=Port", "Database=Database",
            "Other=Other", "AllowPreparedStatement=Allow Prepared Statement",
            "QueryPassthrough=Query Passthrough", "Readonly=Readonly", "Tables=Tables",
            "CacheLocation=Cache Location", "CacheMetadata=Cache Metadata",
            "CacheTolerance=Cache Tolerance", "Offline=Offline", "FirewallPassword=Firewall Password",
            "FirewallPort=Firewall Port", "FirewallServer=Firewall Server", "FirewallType=Firewall Type",
            "FirewallUser=Firewall User", "Logfile=Logfile", "MaxLogFileSize=Max Log File Size",
            "MaxLogFileCount=Max Log File Count", "LogModules=Log Modules",
            "ProxyAuthScheme=Proxy Auth Scheme", "ProxyAutoDetect=Proxy Auto Detect",
            "ProxyExceptions=Proxy Exceptions", "ProxyPassword=Proxy Password", "ProxyPort=Proxy Port",
            "ProxyServer=Proxy Server", "ProxySSLType=Proxy SSL Type", "ProxyUser=Proxy User",
            "AutoCache=Auto Cache", "CacheConnection=Cache Connection", "CacheDriver=Cache Driver",
            "CacheProvider=Cache Provider", "COPYConversionParameters=COPY Conversion Parameters",
            "EnableForeignKeyDetection=Enable Foreign Key Detection", "AutoCreate=Auto Create",
            "AWSPrincipalARN=AWS Principal ARN", "AzureTenant=Azure Tenant", "BatchSize=Batch Size",
            "BrowsableSchemas=Browsable Schemas", "CallbackURL=Callback URL", "DbGroups=Db Groups",
            "DefaultDomain=Default Domain", "FetchResultSetMetadata=Fetch Result Set Metadata",
            "IgnoredSchemas=Ignored Schemas", "IncludeDualTable=Include Dual Table",
            "IncludeTableTypes=Include Table Types", "InitiateOAuth=Initiate OAuth",
            "InsertMode=Insert Mode", "IsServerless=Is Serverless", "LimitKeySize=Limit Key Size",
            "Location=Location", "LZ4Compression=LZ4 Compression",
            "MapBigintToVarchar=Map Bigint To Varchar", "MapToInt=Map To Int",
            "MapToLongVarchar=Map To Long Varchar", "MapToWVarchar=Map To WVarchar",
            "MaximumColumnSize=Maximum Column Size", "MaxRows=Max Rows",
            "OAuthAccessToken=OAuth Access Token", "OAuthClientId=OAuth Client Id",
            "OAuthClientSecret=OAuth Client Secret", "OAuthExpiresIn=OAuth Expires In",
            "OAuthSettingsLocation=OAuth Settings Location", "OAuthTokenTimestamp=OAuth Token Timestamp",
            "OAuthVerifier=OAuth Verifier", "PKCEVerifier=PKCE Verifier", "RTK=RTK",
            "S3Bucket=S3 Bucket", "S3BucketFolder=S3 Bucket Folder",
            "RedshiftToS3RoleARN=Redshift To S3 Role ARN", "Scope=Scope",
            "SSOExchangeUrl=SSO Exchange Url", "SSOLoginURL=SSO Login URL",
            "SSOProperties=SSO Properties", "StripOutNulls=Strip Out Nulls", "Timeout=Timeout",
            "TimeZone=Time Zone", "UpperCaseIdentifiers=Upper Case Identifiers",
            "UseUIDForStaging=Use UID For Staging"
        };

        private PlatformPropertyManager() : base(typeof(ZenraRa.RedshiftConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PlatformPropertyManager Create(string platform) { return new PlatformPropertyManager(); }

        public void Clear() { ResetAll(); }

        public List<string> GetAllKeywords() { return Names(); }

        public bool Remove(string key) { return Reset(key); }

        public bool TrySetValue(string key, object value) { return TrySet(key, value); }

        public bool ContainsKeyword(string keyword) { return Has(keyword); }

        public bool TryGetValue(string key, out object value) { return TryGet(key, out value); }

        public string GetPropertyName(string key) { return DisplayName(key); }
    }
}
