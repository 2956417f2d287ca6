/*
 * Defines an abstract holder for provider connection settings: a long list of mutable option
 * fields, plus abstract members that subclasses implement to list, test, read, write, reset and
 * import settings by name. Code in the same assembly can use the fields directly as well as
 * through those members. Create hands back a ConnectionOptionSetter viewed as this base type, and
 * a case-insensitive comparer is kept for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using BigQueryConnector;

namespace BigQueryConnector{
    /// <summary>
    /// Abstract, so it cannot be created directly; a concrete subclass supplies the name-based
    /// members.
    /// </summary>
    internal abstract class ProviderSettings
    {
        /// <summary>
        /// Each field starts at its type's default (false, null or 0) because the constructor
        /// assigns nothing, so a subclass or other assembly code must fill them.
        /// </summary>
        protected internal bool AllowBulkInsert;
        protected internal string AuthScheme;
        protected internal bool EnableLogging;
        protected internal bool UseCache;
        protected internal string ProjectId;
        protected internal string DatasetName;
        protected internal string TableName;
        protected internal string SchemaName;
        protected internal bool IncludeTables;
        protected internal string ServiceAccountEmail;
        protected internal string PrivateKeyPath;
        protected internal string OAuthClientId;
        protected internal string OAuthClientSecret;
        protected internal string OAuthAccessToken;
        protected internal string OAuthRefreshToken;
        protected internal string ProxyHost;
        protected internal bool UseProxy;
        protected internal string ProxyUser;
        /// <summary>
        /// ProxyPort is an int while ServerPort further down is a string, so check each field's
        /// declared type before assigning to it.
        /// </summary>
        protected internal int ProxyPort;
        protected internal string ProxyPassword;
        /// <summary>
        /// Timeout, RetryCount, PageSize and MaxRows are stored as text and must be parsed by
        /// whoever reads them, unlike LoginTimeout and CommandTimeout, which are ints.
        /// </summary>
        protected internal string Timeout;
        protected internal string RetryCount;
        protected internal string PageSize;
        protected internal string MaxRows;
        protected internal bool TrackChanges;
        protected internal bool ShowDataTypes;
        protected internal string LocationRegion;
        protected internal string QueryPriority;
        protected internal int ConnectionPoolSize;
        protected internal string PoolTimeout;
        protected internal string DefaultDataset;
        protected internal string ApiEndpoint;
        protected internal bool UseLegacySql;
        protected internal bool ProxyAutoDetect;
        protected internal string TempTablePrefix;
        protected internal string StorageBucket;
        protected internal string CharsetName;
        protected internal bool EnableCompression;
        protected internal bool AllowLargeResults;
        protected internal string ResultCacheTable;
        protected internal string ReadTimeout;
        protected internal int MaxRetries;
        protected internal string BillingProject;
        protected internal string QuotaProject;
        protected internal string KeyFilePassword;
        protected internal bool UseServiceAccount;
        protected internal bool UseSslConnection;
        protected internal string SslCertificatePath;
        protected internal bool VerifyServerCertificate;
        protected internal string ServerHostname;
        protected internal string ServerPort;
        protected internal int LoginTimeout;
        protected internal int CommandTimeout;
        protected internal string LogFilePath;
        protected internal int LogLevel;
        protected internal string LogFileSize;
        protected internal string UserAgentText;
        protected internal string RegionFilter;
        protected internal string SchemaFilter;
        protected internal string CatalogFilter;
        protected internal string TableFilter;
        protected internal string ColumnFilter;
        protected internal string ViewHandling;
        protected internal string ProcedureHandling;
        protected internal string DefaultCollation;
        protected internal string LocaleName;
        protected internal string TimeZoneName;
        protected internal string DateFormat;
        protected internal string TimeFormat;
        protected internal bool UseBulkApi;
        protected internal string BatchSize;
        protected internal string FetchDirection;
        protected internal string ResultSetType;
        protected internal string ExecutionMode;
        protected internal string JobPriority;
        protected internal string JobLabel;
        protected internal string JobPrefix;
        protected internal bool ExportEnabled;
        protected internal string ExportFormat;
        protected internal string ExportPath;
        protected internal int ExportChunkSize;
        protected internal string ImportFormat;
        protected internal string ImportPath;
        protected internal string ImportDelimiter;
        protected internal string ImportHeaderRow;
        protected internal bool SkipInvalidRows;
        protected internal bool AllowSchemaChanges;
        protected internal bool AllowPartitioning;
        protected internal string PartitionColumn;
        protected internal string ClusterColumns;
        protected internal string CacheDirectory;
        protected internal bool UseQueryCache;
        protected internal string MetadataSource;
        protected internal string ExtraOptions;
        protected internal string FetchTimeout;
        protected internal string UploadTimeout;
        protected internal bool AllowRetryOnTimeout;
        protected internal string KeepAliveInterval;
        protected internal string IdleTimeout;
        protected internal string ReconnectDelay;
        protected internal string StatusMessageText;
        protected internal bool LogSqlStatements;
        protected internal bool LogParameterValues;
        protected internal bool LogTimings;
        protected internal bool LogWarnings;
        protected internal string WarningText;
        protected internal bool StrictTypeChecking;
        protected internal string CustomTypeMap;
        protected internal string CustomFunctionList;
        protected internal bool UseAnsiQuotes;
        protected internal string QuoteCharacter;
        protected internal string EscapeCharacter;
        protected internal string ApplicationName;

        public abstract void ResetSettings();

        public abstract bool ContainsSetting(string name);

        public abstract List<string> ListSettingNames();

        public abstract bool HasSetting(string name);

        /// <summary>
        /// Uses the Try pattern: the bool reports success and value carries the setting typed as
        /// object, whereas GetSetting returns a string.
        /// </summary>
        public abstract bool TryGetSetting(string name, out object value);

        /// <summary>
        /// The value arrives as object, and each subclass decides how to store it and what its bool
        /// result means.
        /// </summary>
        public abstract bool SetSetting(string name, object value);

        public abstract string GetSetting(string name);

        /// <summary>
        /// Each subclass defines how a ConnectionProperties instance is read into these settings.
        /// </summary>
        public abstract void ApplyFrom(ConnectionProperties properties);
		
		/// <summary>
		/// Builds a new ConnectionOptionSetter on every call, so no two callers share an instance
		/// through this factory.
		/// </summary>
		public static ProviderSettings Create(string conStr) {
			return new ConnectionOptionSetter();
		}

        /// <summary>
        /// With this comparer, 'ProjectId' and 'PROJECTID' compare equal, and the comparison is
        /// ordinal, with no culture rules.
        /// </summary>
        protected StringComparer KeyComparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Only subclasses can call this; the one field it leaves assigned is KeyComparer, set by
        /// its initializer before the empty body runs.
        /// </summary>
        protected ProviderSettings()
        {
        }
	}
}
