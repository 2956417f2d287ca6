/*
 * Full session contract: an IDataSource and IErrorSink that also exposes active and wrapped
 * connections, a connection cache, and cache and database-access factories. Settings are read by
 * name and options by CacheFeature, with the caller passing defaults for bool, int, string and
 * string array lookups. It further hands out OAuth and UI settings, date and number formatters, a
 * metadata cache and map, a query builder, an authenticator factory, provider permissions as a
 * uint, the owning connection and a command builder.
 */
using System;

namespace DataProviderSettings {
    internal interface ISession : IDataSource, IErrorSink {
        ProviderContext GetActiveConnection();
        ProviderContext GetWrappedConnection();
        ConnectionCache GetConnectionCache();
        Transaction CreateCache(bool createNew);
        IParser CreateDatabaseAccess();
        /// <summary>
        /// Repeats IDataSource.GetStringSetting with the same signature, so one method implements
        /// both.
        /// </summary>
        string GetStringSetting(string dsn);
        bool GetBoolSetting(string name, bool defaultValue);
        int GetIntSetting(string name, int defaultValue);
        object GetRawOption(CacheFeature feature);
        string GetStringOptionOrDefault(CacheFeature feature, string defaultValue);
        string[] GetStringArrayOptionOrDefault(CacheFeature feature, string[] defaultValue);
        bool GetBoolOption(CacheFeature feature, bool defaultValue);
        int GetIntOption(CacheFeature feature, int defaultValue);
        bool IsFeatureEnabled(string dsn);
        string BuildCacheConnectionString();
        OAuthSettings GetOAuthSettings();
        ValueConverter GetDateFormatter();
        ValueConverter GetNumberFormatter();
        ITypeResolver GetMetadataRecorder(CommandBase command);
        IScopeFactory CreateAuthenticator();
        MetadataStore GetMetadataCache();
        QueryBuilder GetQueryBuilder();
        UiSettings GetUiSettings();
        object GetProvider(Type objType);
        void LogMessage(string message, int level, string category, string detail);
        void RefreshMetadataCache();
        void RecordMetadataEntry(string catalog, string schema, string name);
        ColumnMap<string, ColumnSet> GetMetadataMap(CommandBase command);
        DatabaseInfo CreateDatabaseInfo();
        uint GetProviderPermissions();
        SageConnection GetSelf();
        void DisposeChain();
        DbSession GetCommandBuilder();
        RowList<string> FilterNames(string pattern);
    }
}
