/*
 * Forwards every call of ISessionContext, IResultSource and IConnectionEvents to the wrapped Inner
 * object and returns its result unchanged. A subclass can therefore override single virtual
 * members to change one behaviour while all others pass straight through. No member adds state,
 * caching or checks of its own; the decorator holds only the Inner reference. Some calls cast
 * Inner to IResultSource, so the wrapped object must implement that interface as well as
 * ISessionContext. GetCachedNames and GetViewStores are not virtual and cannot be overridden.
 */
using System;

namespace QueryEngine {
  internal class ConnectionDecorator : ISessionContext, IResultSource, IConnectionEvents {
    /// <summary>
    /// Must be assigned before any member is called. No member here checks it for null, so a call
    /// on an unset decorator throws NullReferenceException.
    /// </summary>
    protected internal ISessionContext Inner;

    /// <summary>
    /// Each getter stores Inner's result in a local and returns it, so overriding one getter in a
    /// subclass changes only that call while the other getters still reach Inner.
    /// </summary>
    public virtual IExecutionSource GetExecutor() {
      IExecutionSource executor = Inner.GetExecutor();
      return (executor);
    }

    public virtual IExecutionSource GetExecutorWithViews() {
      IExecutionSource executor = Inner.GetExecutorWithViews();
      return (executor);
    }

    public virtual CacheConnectionManager GetConnectionInfo() {
      CacheConnectionManager info = Inner.GetConnectionInfo();
      return (info);
    }

    public virtual DbSession CreateCacheConnection(bool create) {
      DbSession session = Inner.CreateCacheConnection(create);
      return (session);
    }

    public virtual IQueryBuilder CreateLogSink() {
      IQueryBuilder sink = Inner.CreateLogSink();
      return (sink);
    }

    public virtual string GetCatalogName() {
      // The explicit cast selects IResultSource's member. If Inner does not implement
      // IResultSource, the cast throws InvalidCastException on each such call, not when Inner is
      // assigned.
      string name = ((IResultSource)Inner).GetCatalogName();
      return name;
    }

    public virtual string GetSchemaName() {
      string name = ((IResultSource)Inner).GetSchemaName();
      return name;
    }

    /// <summary>
    /// Not virtual, so a subclass cannot change this result by overriding it; the result always
    /// comes from Inner through its IResultSource view.
    /// </summary>
    public ItemList<string> GetCachedNames() {
      ItemList<string> names = ((IResultSource)Inner).GetCachedNames();
      return names;
    }

    public virtual string GetOptionString(string name) {
      string value = Inner.GetOptionString(name);
      return (value);
    }

    /// <summary>
    /// Options are written only on Inner and the decorator keeps no copy, so a change made here is
    /// visible only through what Inner returns afterwards.
    /// </summary>
    public virtual void SetOption(string name, string value) {
      Inner.SetOption(name, value);
    }

    public virtual DataTypeEntry[] GetCatalogs() {
      DataTypeEntry[] catalogs = ((IResultSource)Inner).GetCatalogs();
      return catalogs;
    }

    public virtual IIndexInfo[] GetSchemas(string catalog) {
      IIndexInfo[] schemas = Inner.GetSchemas(catalog);
      return (schemas);
    }

    public virtual ITableEntry[] GetTables(string catalog, string schema, string table) {
      ITableEntry[] tables = Inner.GetTables(catalog, schema, table);
      return (tables);
    }

    public virtual ITableEntry[] GetViews(string catalog, string schema, string view) {
      ITableEntry[] views = Inner.GetViews(catalog, schema, view);
      return (views);
    }

    public virtual IColumnInfo[] GetTableColumns(string catalog, string schema, string table) {
      IColumnInfo[] columns = Inner.GetTableColumns(catalog, schema, table);
      return (columns);
    }

    public virtual IProcedureInfo[] GetProcedures(string catalog, string schema, string procedure) {
      IProcedureInfo[] procedures = Inner.GetProcedures(catalog, schema, procedure);
      return (procedures);
    }

    public virtual IProcedureParameter[] GetForeignKeys(string catalog, string schema, string table) {
      IProcedureParameter[] keys = Inner.GetForeignKeys(catalog, schema, table);
      return (keys);
    }

    public virtual object GetRawSetting(ConnectionOption option) {
      object value = Inner.GetRawSetting(option);
      return (value);
    }

    /// <summary>
    /// Returns nothing; the handler is registered only on Inner, through its IResultSource view.
    /// </summary>
    public virtual void AddFunctionHandler(FunctionResult handler) {
      ((IResultSource)Inner).AddFunctionHandler(handler);
    }

    /// <summary>
    /// The default value reaches Inner unchanged; choosing it when the option is absent is left
    /// entirely to Inner.
    /// </summary>
    public virtual bool GetBoolOption(string name, bool defaultValue) {
      bool value = Inner.GetBoolOption(name, defaultValue);
      return (value);
    }

    public virtual int GetIntOption(string name, int defaultValue) {
      int value = Inner.GetIntOption(name, defaultValue);
      return (value);
    }

    public virtual object GetOptionObject(ConnectionOption option) {
      object value = Inner.GetOptionObject(option);
      return (value);
    }

    public virtual string GetOptionTextOrDefault(ConnectionOption option, string defaultValue) {
      string value = Inner.GetOptionTextOrDefault(option, defaultValue);
      return (value);
    }

    public virtual string[] GetOptionListOrDefault(ConnectionOption option, string[] defaultValue) {
      string[] value = Inner.GetOptionListOrDefault(option, defaultValue);
      return (value);
    }

    public virtual bool GetOptionBool(ConnectionOption option, bool defaultValue) {
      bool value = Inner.GetOptionBool(option, defaultValue);
      return (value);
    }

    public virtual int GetOptionInt(ConnectionOption option, int defaultValue) {
      int value = Inner.GetOptionInt(option, defaultValue);
      return (value);
    }

    public virtual bool IsFeatureEnabled(string feature) {
      bool enabled = Inner.IsFeatureEnabled(feature);
      return (enabled);
    }

    public virtual string GetConnectionStringMasked() {
      string value = Inner.GetConnectionStringMasked();
      return (value);
    }

    public virtual Alias GetDefaultNames() {
      Alias names = Inner.GetDefaultNames();
      return (names);
    }

    public virtual TypeMap GetLogFactory() {
      TypeMap factory = Inner.GetLogFactory();
      return (factory);
    }

    public virtual TypeMap GetProfileLogFactory() {
      TypeMap factory = Inner.GetProfileLogFactory();
      return (factory);
    }

    public virtual ICommandFactory GetQueryHandler(DbObject statement) {
      ICommandFactory handler = Inner.GetQueryHandler(statement);
      return (handler);
    }

    public virtual ILogSink2 GetLogger() {
      ILogSink2 logger = ((IResultSource)Inner).GetLogger();
      return logger;
    }

    public virtual ITransactionScope CreateCommandBuilder() {
      ITransactionScope builder = Inner.CreateCommandBuilder();
      return (builder);
    }

    public virtual IdentityLog GetSchemaLoader() {
      IdentityLog loader = Inner.GetSchemaLoader();
      return (loader);
    }

    public virtual ParameterSet GetCursorFactory() {
      ParameterSet factory = Inner.GetCursorFactory();
      return (factory);
    }

    public virtual ColumnFilter2 GetFunctionList() {
      ColumnFilter2 functions = Inner.GetFunctionList();
      return functions;
    }

    public virtual ExpressionConverterBase GetEmptyLocale() {
      ExpressionConverterBase locale = Inner.GetEmptyLocale();
      return (locale);
    }

    /// <summary>
    /// Type lookups are answered solely by Inner; this method never returns the decorator itself in
    /// place of Inner's answer.
    /// </summary>
    public virtual object GetProvider(Type type) {
      object provider = Inner.GetProvider(type);
      return (provider);
    }

    /// <summary>
    /// All four arguments reach Inner in the same order, and the decorator applies no filtering by
    /// level.
    /// </summary>
    public virtual void WriteLog(string message, int level, string category, string detail) {
      Inner.WriteLog(message, level, category, detail);
    }

    /// <summary>
    /// The flush affects only Inner; the decorator has no cache of its own.
    /// </summary>
    public virtual void FlushCache() {
      Inner.FlushCache();
    }

    public virtual void RecordCacheEntry(string catalog, string schema, string table) {
      Inner.RecordCacheEntry(catalog, schema, table);
    }

    /// <summary>
    /// Not virtual, like GetCachedNames. The returned table is the object Inner hands back, not a
    /// copy made here.
    /// </summary>
    public SyncHashtable<string, ColumnMetadataCollection> GetViewStores(DbObject statement) {
      SyncHashtable<string, ColumnMetadataCollection> stores = Inner.GetViewStores(statement);
      return (stores);
    }

    public virtual MetadataHelper CreateMetadataHelper() {
      MetadataHelper helper = Inner.CreateMetadataHelper();
      return (helper);
    }

    public virtual uint GetProviderFlags() {
      uint flags = Inner.GetProviderFlags();
      return (flags);
    }

    /// <summary>
    /// Returns whatever connection Inner reports for itself; the decorator does not substitute its
    /// own reference.
    /// </summary>
    public virtual DataConnection GetSelf() {
      DataConnection connection = Inner.GetSelf();
      return (connection);
    }

    public virtual void CloseAllExecutors() {
      Inner.CloseAllExecutors();
    }

    public virtual BulkRowsTable GetTransactionHelper() {
      BulkRowsTable helper = Inner.GetTransactionHelper();
      return helper;
    }

    public virtual ItemList<string> GetCachedNamesFiltered(string filter) {
      ItemList<string> names = Inner.GetCachedNamesFiltered(filter);
      return (names);
    }

    public virtual void Report(string message, int level) {
      Inner.Report(message, level);
    }

    /// <summary>
    /// The error and its level are passed to Inner; the decorator neither rethrows nor logs them
    /// itself.
    /// </summary>
    public virtual void HandleError(System.Exception error, int level) {
      Inner.HandleError(error, level);
    }
  }
}
