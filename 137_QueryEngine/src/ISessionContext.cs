/*
 * Session-level context that extends IResultSource and a connection-events contract with option
 * access, executors, cache connection handling, logging factories, metadata helpers and provider
 * lookup. Option getters come in two families, one keyed by string name and one by typed
 * ConnectionOption, and most of them take a default value.
 */
namespace QueryEngine {
	using System;

	/// <summary>
	/// global:: picks the IConnectionEvents in the global namespace, not
	/// QueryEngine.IConnectionEvents.
	/// </summary>
	internal interface ISessionContext : QueryEngine.IResultSource, global::IConnectionEvents {
		QueryEngine.IExecutionSource GetExecutor();
		QueryEngine.IExecutionSource GetExecutorWithViews();
		QueryEngine.CacheConnectionManager GetConnectionInfo();
		DbSession CreateCacheConnection(bool create);
		QueryEngine.IQueryBuilder CreateLogSink();
		/// <summary>
		/// GetOptionString and GetQueryHandler repeat IResultSource signatures, so one implementing
		/// method satisfies both unless the implementer chooses explicit implementation.
		/// </summary>
		string GetOptionString(string name);
		bool GetBoolOption(string name, bool defaultValue);
		int GetIntOption(string name, int defaultValue);
		object GetOptionObject(QueryEngine.ConnectionOption option);
		string GetOptionTextOrDefault(QueryEngine.ConnectionOption option, string defaultValue);
		string[] GetOptionListOrDefault(QueryEngine.ConnectionOption option, string[] defaultValue);
		bool GetOptionBool(QueryEngine.ConnectionOption option, bool defaultValue);
		int GetOptionInt(QueryEngine.ConnectionOption option, int defaultValue);
		bool IsFeatureEnabled(string feature);
		string GetConnectionStringMasked();
		Alias GetDefaultNames();
		QueryEngine.TypeMap GetLogFactory();
		QueryEngine.TypeMap GetProfileLogFactory();
		QueryEngine.ICommandFactory GetQueryHandler(QueryEngine.DbObject node);
		QueryEngine.ITransactionScope CreateCommandBuilder();
		QueryEngine.IdentityLog GetSchemaLoader();
		ParameterSet GetCursorFactory();
		ColumnFilter2 GetFunctionList();
		QueryEngine.ExpressionConverterBase GetEmptyLocale();
		/// <summary>
		/// GetProvider takes a System.Type and returns object, so callers must cast the result.
		/// </summary>
		object GetProvider(System.Type type);
		void WriteLog(string message, int level, string category, string detail);
		void FlushCache();
		void RecordCacheEntry(string catalog, string schema, string table);
		QueryEngine.SyncHashtable<string, QueryEngine.ColumnMetadataCollection> GetViewStores(QueryEngine.DbObject node);
		IMetadataHelper CreateMetadataHelper();
		uint GetProviderFlags();
		QueryEngine.DataConnection GetSelf();
		void CloseAllExecutors();
		QueryEngine.BulkRowsTable GetTransactionHelper();
		QueryEngine.ItemList<string> GetCachedNamesFiltered(string filter);
	}
}
