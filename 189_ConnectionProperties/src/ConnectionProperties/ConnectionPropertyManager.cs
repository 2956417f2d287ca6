using System;
using System.Collections.Generic;

namespace ConnectionProperties
{
    /// <summary>
    /// The settings behind TeradataConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class ConnectionPropertyManager : EvdeFen.BuilderSettings
    {
        internal bool AutoCache, CacheMetadata, ConnectionPooling, DataEncryption, DataIntegrity,
            DisableAutoCommitInBatch, EnableDateTimeOffset, EnableForeignKeyDetection,
            EnableTdDateTime, EnableTdDecimal, IncludeDualTable, MapBigintToVarchar, MapToInt,
            MapToWVarchar, Offline, PersistSecurityInfo, QueryPassthrough, ReadAhead, Readonly,
            RecoveryCommandTimeoutOverride, RestrictToDefaultDatabase, UpperCaseIdentifiers,
            UseEnhancedSchemaTable;
        internal int BatchSize, CacheTolerance, CommandTimeout, ConnectionPoolingTimeout,
            ConnectionTimeout, ConnectMaxRetryCount, FirewallPort, LimitKeySize,
            MaximumColumnSize, MaxLogFileCount, MaxRows, NodeDownTimeout, RecoveryIntervalFactor,
            RecoveryMaximumInterval, RecoveryStartInterval, RecoveryTimeout, ResponseBufferSize,
            Timeout;
        internal string Account, AccountString, AuthenticationString, AuthScheme, BrowsableSchemas,
            CacheConnection, CacheDriver, CacheLocation, CacheProvider, Database, DataSource,
            DataSourceDnsEntries, DefaultDomain, FirewallPassword, FirewallServer, FirewallType,
            FirewallUser, HttpsPort, IntegatedSecurity, Location, Logfile, LogModules,
            MapToLongVarchar, MaxDecimalPrecision, MaxLogFileSize, Other, Password, Port,
            ProfileName, QueryBand, Recovery, RTK, SessionCharacterSet, SessionMode, SslCa,
            SslCaPath, SslMode, SslProtocol, Tables, User, UseXViews, Verbosity, Views;

        private static readonly string[] settings = {
            "Account=Account", "AccountString=Account String",
            "AuthenticationString=Authentication String", "AuthScheme=Auth Scheme",
            "AutoCache=Auto Cache", "BatchSize=Batch Size", "BrowsableSchemas=Browsable Schemas",
            "CacheConnection=Cache Connection", "CacheDriver=Cache Driver",
            "CacheLocation=Cache Location", "CacheMetadata=Cache Metadata",
            "CacheProvider=Cache Provider", "CacheTolerance=Cache Tolerance",
            "CommandTimeout=Command Timeout", "ConnectionPooling=Connection Pooling",
            "ConnectionPoolingTimeout=Connection Pooling Timeout",
            "ConnectionTimeout=Connection Timeout", "ConnectMaxRetryCount=Connect Max Retry Count",
            "Database=Database", "DataEncryption=Data Encryption", "DataIntegrity=Data Integrity",
            "DataSource=Data Source", "DataSourceDnsEntries=Data Source Dns Entries",
            "DefaultDomain=Default Domain", "DisableAutoCommitInBatch=Disable Auto Commit In Batch",
            "EnableDateTimeOffset=Enable Date Time Offset",
            "EnableForeignKeyDetection=Enable Foreign Key Detection",
            "EnableTdDateTime=Enable Td Date Time", "EnableTdDecimal=Enable Td Decimal",
            "FirewallPassword=Firewall Password", "FirewallPort=Firewall Port",
            "FirewallServer=Firewall Server", "FirewallType=Firewall Type", "FirewallUser=Firewall User",
            "HttpsPort=Https Port", "IncludeDualTable=Include Dual Table",
            "IntegatedSecurity=Integated Security", "LimitKeySize=Limit Key Size", "Location=Location",
            "Logfile=Logfile", "LogModules=Log Modules", "MapBigintToVarchar=Map Bigint To Varchar",
            "MapToInt=Map To Int", "MapToLongVarchar=Map To Long Varchar",
            "MapToWVarchar=Map To WVarchar", "MaxDecimalPrecision=Max Decimal Precision",
            "MaximumColumnSize=Maximum Column Size", "MaxLogFileCount=Max Log File Count",
            "MaxLogFileSize=Max Log File Size", "MaxRows=Max Rows", "NodeDownTimeout=Node Down Timeout",
            "Offline=Offline", "Other=Other", "Password=Password",
            "PersistSecurityInfo=Persist Security Info", "Port=Port", "ProfileName=Profile Name",
            "QueryBand=Query Band", "QueryPassthrough=Query Passthrough", "ReadAhead=Read Ahead",
            "Readonly=Readonly", "Recovery=Recovery",
            "RecoveryCommandTimeoutOverride=Recovery Command Timeout Override",
            "RecoveryIntervalFactor=Recovery Interval Factor",
            "RecoveryMaximumInterval=Recovery Maximum Interval",
            "RecoveryStartInterval=Recovery Start Interval", "RecoveryTimeout=Recovery Timeout",
            "ResponseBufferSize=Response Buffer Size",
            "RestrictToDefaultDatabase=Restrict To Default Database", "RTK=RTK",
            "SessionCharacterSet=Session Character Set", "SessionMode=Session Mode", "SslCa=Ssl Ca",
            "SslCaPath=Ssl Ca Path", "SslMode=Ssl Mode", "SslProtocol=Ssl Protocol", "Tables=Tables",
            "Timeout=Timeout", "UpperCaseIdentifiers=Upper Case Identifiers",
            "UseEnhancedSchemaTable=Use Enhanced Schema Table", "User=User", "UseXViews=Use XViews",
            "Verbosity=Verbosity", "Views=Views"
        };

        private ConnectionPropertyManager() : base(typeof(ZenraRa.TeradataConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static ConnectionPropertyManager InitializePropertyManager(string platform) { return new ConnectionPropertyManager(); }

        public void ClearProperty() { ResetAll(); }

        public List<string> GetListProperies() { return Names(); }

        public bool RemoveProperty(string key) { return Reset(key); }

        public bool ContainsKeyword(string key, object value) { return TrySet(key, value); }

        public bool ContainsKeyword(string keyword) { return Has(keyword); }

        public bool TryGetValue(string key, out object value) { return TryGet(key, out value); }

        public string GetFullName(string key) { return DisplayName(key); }
    }
}
