using System;
using System.Collections.Generic;

namespace SharePointConnector
{
    /// <summary>
    /// The settings behind SharePointConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class OptionStore : EvdeFen.BuilderSettings
    {
        internal bool AutoCache, CacheMetadata, ContinueOnError, CreateIDColumns, DisableFilterLimit,
            EnableForeignKeyDetection, IncludeDualTable, IncludeLookupColumns,
            IncludeLookupDisplayValueColumns, MapBigintToVarchar, MapToInt, MapToWVarchar,
            Offline, ProxyAutoDetect, Readonly, ShowHiddenColumns, ShowPredefinedColumns,
            ShowVersionViews, UpperCaseIdentifiers, UseDisplayNames, UseEntityTypeName,
            UseNTLMV1, UseSimpleNames;
        internal int BatchSize, CacheTolerance, FirewallPort, LimitKeySize, MaximumColumnSize,
            MaxLogFileCount, MaxRows, Pagesize, ProxyPort, Timeout;
        internal string AuthScheme, AzureEnvironment, AzureTenant, BrowsableSchemas, CacheConnection,
            CacheDriver, CacheLocation, CacheProvider, CalculatedDataType, CallbackURL,
            DefaultDomain, FirewallPassword, FirewallServer, FirewallType, FirewallUser,
            FolderOption, GetColumnsMetadata, InitiateOAuth, KerberosKDC, KerberosKeytabFile,
            KerberosRealm, KerberosServiceKDC, KerberosServiceRealm, KerberosSPN,
            KerberosTicketCache, KerberosUser, Location, Logfile, LogModules, MapToLongVarchar,
            MaxLogFileSize, OAuthAccessToken, OAuthClientId, OAuthClientSecret, OAuthExpiresIn,
            OAuthGrantType, OAuthJWTCert, OAuthJWTCertPassword, OAuthJWTCertType, OAuthJWTIssuer,
            OAuthRefreshToken, OAuthSettingsLocation, OAuthTokenTimestamp, OAuthVerifier, Other,
            Password, ProxyAuthScheme, ProxyExceptions, ProxyPassword, ProxyServer, ProxySSLType,
            ProxyUser, PseudoColumns, RTK, Schema, Scope, SharePointEdition, SSLClientCert,
            SSLClientCertPassword, SSLClientCertSubject, SSLClientCertType, SSLServerCert,
            SSODomain, SSOLoginURL, SSOProperties, State, STSURL, Tables, URL, User,
            UserDefinedViews, Verbosity, Views;

        private static readonly string[] settings = {
            "AuthScheme=Auth Scheme", "AutoCache=Auto Cache", "AzureEnvironment=Azure Environment",
            "AzureTenant=Azure Tenant", "BatchSize=Batch Size", "BrowsableSchemas=Browsable Schemas",
            "CacheConnection=Cache Connection", "CacheDriver=Cache Driver",
            "CacheLocation=Cache Location", "CacheMetadata=Cache Metadata",
            "CacheProvider=Cache Provider", "CacheTolerance=Cache Tolerance",
            "CalculatedDataType=Calculated Data Type", "CallbackURL=Callback URL",
            "ContinueOnError=Continue On Error", "CreateIDColumns=Create ID Columns",
            "DefaultDomain=Default Domain", "DisableFilterLimit=Disable Filter Limit",
            "EnableForeignKeyDetection=Enable Foreign Key Detection",
            "FirewallPassword=Firewall Password", "FirewallPort=Firewall Port",
            "FirewallServer=Firewall Server", "FirewallType=Firewall Type", "FirewallUser=Firewall User",
            "FolderOption=Folder Option", "GetColumnsMetadata=Get Columns Metadata",
            "IncludeDualTable=Include Dual Table", "IncludeLookupColumns=Include Lookup Columns",
            "IncludeLookupDisplayValueColumns=Include Lookup Display Value Columns",
            "InitiateOAuth=Initiate OAuth", "KerberosKDC=Kerberos KDC",
            "KerberosKeytabFile=Kerberos Keytab File", "KerberosRealm=Kerberos Realm",
            "KerberosServiceKDC=Kerberos Service KDC", "KerberosServiceRealm=Kerberos Service Realm",
            "KerberosSPN=Kerberos SPN", "KerberosTicketCache=Kerberos Ticket Cache",
            "KerberosUser=Kerberos User", "LimitKeySize=Limit Key Size", "Location=Location",
            "Logfile=Logfile", "LogModules=Log Modules", "MapBigintToVarchar=Map Bigint To Varchar",
            "MapToInt=Map To Int", "MapToLongVarchar=Map To Long Varchar",
            "MapToWVarchar=Map To WVarchar", "MaximumColumnSize=Maximum Column Size",
            "MaxLogFileCount=Max Log File Count", "MaxLogFileSize=Max Log File Size", "MaxRows=Max Rows",
            "OAuthAccessToken=OAuth Access Token", "OAuthClientId=OAuth Client Id",
            "OAuthClientSecret=OAuth Client Secret", "OAuthExpiresIn=OAuth Expires In",
            "OAuthGrantType=OAuth Grant Type", "OAuthJWTCert=OAuth JWT Cert",
            "OAuthJWTCertPassword=OAuth JWT Cert Password", "OAuthJWTCertType=OAuth JWT Cert Type",
            "OAuthJWTIssuer=OAuth JWT Issuer", "OAuthRefreshToken=OAuth Refresh Token",
            "OAuthSettingsLocation=OAuth Settings Location", "OAuthTokenTimestamp=OAuth Token Timestamp",
            "OAuthVerifier=OAuth Verifier", "Offline=Offline", "Other=Other", "Pagesize=Pagesize",
            "Password=Password", "ProxyAuthScheme=Proxy Auth Scheme",
            "ProxyAutoDetect=Proxy Auto Detect", "ProxyExceptions=Proxy Exceptions",
            "ProxyPassword=Proxy Password", "ProxyPort=Proxy Port", "ProxyServer=Proxy Server",
            "ProxySSLType=Proxy SSL Type", "ProxyUser=Proxy User", "PseudoColumns=Pseudo Columns",
            "Readonly=Readonly", "RTK=RTK", "Schema=Schema", "Scope=Scope",
            "SharePointEdition=Share Point Edition", "ShowHiddenColumns=Show Hidden Columns",
            "ShowPredefinedColumns=Show Predefined Columns", "ShowVersionViews=Show Version Views",
            "SSLClientCert=SSL Client Cert", "SSLClientCertPassword=SSL Client Cert Password",
            "SSLClientCertSubject=SSL Client Cert Subject", "SSLClientCertType=SSL Client Cert Type",
            "SSLServerCert=SSL Server Cert", "SSODomain=SSO Domain", "SSOLoginURL=SSO Login URL",
            "SSOProperties=SSO Properties", "State=State", "STSURL=STSURL", "Tables=Tables",
            "Timeout=Timeout", "UpperCaseIdentifiers=Upper Case Identifiers", "URL=URL",
            "UseDisplayNames=Use Display Names", "UseEntityTypeName=Use Entity Type Name",
            "UseNTLMV1=Use NTLMV1", "User=User", "UserDefinedViews=User Defined Views",
            "UseSimpleNames=Use Simple Names", "Verbosity=Verbosity", "Views=Views"
        };

        private OptionStore() : base(typeof(ZenraRa.SharePointConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static OptionStore Create(string platform) { return new OptionStore(); }

        public void Clear() { ResetAll(); }

        public List<string> GetKeys() { return Names(); }

        public bool RemoveOption(string key) { return Reset(key); }

        public bool TrySetOption(string key, object value) { return TrySet(key, value); }

        public bool ContainsOption(string keyword) { return Has(keyword); }

        public bool TryGetOption(string key, out object value) { return TryGet(key, out value); }

        public string GetKeyName(string key) { return DisplayName(key); }
    }
}
