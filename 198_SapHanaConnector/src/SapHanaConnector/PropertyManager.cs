using System;
using System.Collections.Generic;

namespace SapHanaConnector
{
    /// <summary>
    /// The settings behind SAPHANAConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool AutoCache, CacheMetadata, EmptyTimestampIsNull, EnableForeignKeyDetection,
            IncludeDualTable, IncludeSystemObjects, IncludeTableTypes, MapBigintToVarchar,
            MapToInt, MapToWVarchar, Offline, QueryPassthrough, Readonly, UpperCaseIdentifiers,
            UseSSH, UseSSL;
        internal int BatchSize, CacheTolerance, FirewallPort, LimitKeySize, MaximumColumnSize,
            MaxLogFileCount, MaxRows, Timeout;
        internal string AuthScheme, BrowsableSchemas, CacheConnection, CacheDriver, CacheLocation,
            CacheProvider, Database, DefaultDomain, FirewallPassword, FirewallServer,
            FirewallType, FirewallUser, InitiateOAuth, KerberosKDC, KerberosKeytabFile,
            KerberosRealm, KerberosServiceKDC, KerberosServiceRealm, KerberosSPN,
            KerberosTicketCache, KerberosUser, Location, Logfile, LogModules, MapToLongVarchar,
            MaxLogFileSize, OAuthAccessToken, OAuthClientId, OAuthClientSecret, OAuthExpiresIn,
            OAuthSettingsLocation, OAuthTokenTimestamp, OAuthVerifier, Other, Password, Port,
            RTK, Schema, Server, SessionVariables, SSHAuthMode, SSHClientCert,
            SSHClientCertPassword, SSHClientCertSubject, SSHClientCertType, SSHPassword, SSHPort,
            SSHServer, SSHServerFingerprint, SSHUser, SSLClientCert, SSLClientCertPassword,
            SSLClientCertSubject, SSLClientCertType, SSLServerCert, SSOProperties, Tables, User,
            Verbosity, Views;

        private static readonly string[] settings = {
            "AuthScheme=Auth Scheme", "AutoCache=Auto Cache", "BatchSize=Batch Size",
            "BrowsableSchemas=Browsable Schemas", "CacheConnection=Cache Connection",
            "CacheDriver=Cache Driver", "CacheLocation=Cache Location", "CacheMetadata=Cache Metadata",
            "CacheProvider=Cache Provider", "CacheTolerance=Cache Tolerance", "Database=Database",
            "DefaultDomain=Default Domain", "EmptyTimestampIsNull=Empty Timestamp Is Null",
            "EnableForeignKeyDetection=Enable Foreign Key Detection",
            "FirewallPassword=Firewall Password", "FirewallPort=Firewall Port",
            "FirewallServer=Firewall Server", "FirewallType=Firewall Type", "FirewallUser=Firewall User",
            "IncludeDualTable=Include Dual Table", "IncludeSystemObjects=Include System Objects",
            "IncludeTableTypes=Include Table Types", "InitiateOAuth=Initiate OAuth",
            "KerberosKDC=Kerberos KDC", "KerberosKeytabFile=Kerberos Keytab File",
            "KerberosRealm=Kerberos Realm", "KerberosServiceKDC=Kerberos Service KDC",
            "KerberosServiceRealm=Kerberos Service Realm", "KerberosSPN=Kerberos SPN",
            "KerberosTicketCache=Kerberos Ticket Cache", "KerberosUser=Kerberos User",
            "LimitKeySize=Limit Key Size", "Location=Location", "Logfile=Logfile",
            "LogModules=Log Modules", "MapBigintToVarchar=Map Bigint To Varchar", "MapToInt=Map To Int",
            "MapToLongVarchar=Map To Long Varchar", "MapToWVarchar=Map To WVarchar",
            "MaximumColumnSize=Maximum Column Size", "MaxLogFileCount=Max Log File Count",
            "MaxLogFileSize=Max Log File Size", "MaxRows=Max Rows",
            "OAuthAccessToken=OAuth Access Token", "OAuthClientId=OAuth Client Id",
            "OAuthClientSecret=OAuth Client Secret", "OAuthExpiresIn=OAuth Expires In",
            "OAuthSettingsLocation=OAuth Settings Location", "OAuthTokenTimestamp=OAuth Token Timestamp",
            "OAuthVerifier=OAuth Verifier", "Offline=Offline", "Other=Other", "Password=Password",
            "Port=Port", "QueryPassthrough=Query Passthrough", "Readonly=Readonly", "RTK=RTK",
            "Schema=Schema", "Server=Server", "SessionVariables=Session Variables",
            "SSHAuthMode=SSH Auth Mode", "SSHClientCert=SSH Client Cert",
            "SSHClientCertPassword=SSH Client Cert Password",
            "SSHClientCertSubject=SSH Client Cert Subject", "SSHClientCertType=SSH Client Cert Type",
            "SSHPassword=SSH Password", "SSHPort=SSH Port", "SSHServer=SSH Server",
            "SSHServerFingerprint=SSH Server Fingerprint", "SSHUser=SSH User",
            "SSLClientCert=SSL Client Cert", "SSLClientCertPassword=SSL Client Cert Password",
            "SSLClientCertSubject=SSL Client Cert Subject", "SSLClientCertType=SSL Client Cert Type",
            "SSLServerCert=SSL Server Cert", "SSOProperties=SSO Properties", "Tables=Tables",
            "Timeout=Timeout", "UpperCaseIdentifiers=Upper Case Identifiers", "User=User",
            "UseSSH=Use SSH", "UseSSL=Use SSL", "Verbosity=Verbosity", "Views=Views"
        };

        private PropertyManager() : base(typeof(ZenraRa.SAPHANAConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager Create(string platform) { return new PropertyManager(); }

        public void Clear() { ResetAll(); }

        public List<string> GetKeywords() { return Names(); }

        public bool RemoveProperty(string key) { return Reset(key); }

        public bool TrySetProperty(string key, object value) { return TrySet(key, value); }

        public bool ContainsProperty(string keyword) { return Has(keyword); }

        public bool TryGetProperty(string key, out object value) { return TryGet(key, out value); }

        public string GetPropertyName(string key) { return DisplayName(key); }
    }
}
