/*
 * Wraps an IDatabaseEx held in inner and forwards each of its members to it, returning the result
 * unchanged, so a subclass can override just the virtual members it needs to change. Members
 * without virtual (GetWarningMessages, GetCatalogName, SetCurrentSchema, WriteLog,
 * GetColumnMappings) always forward and cannot be overridden. LogEvent is the one member that
 * reshapes its call, going through the inner event log instead of a same-named inner method. No
 * state is kept besides inner.
 */
namespace DataProvider {
	internal class ConnectionDecorator : IDatabaseEx, IDatabase {
		/// <summary>
		/// Every member dereferences this with no null check, so it has to be set by a subclass or
		/// other code in the assembly before any call; a null value fails with
		/// NullReferenceException on first use.
		/// </summary>
		protected internal IDatabaseEx inner;
		/// <summary>
		/// Each virtual forwarder is an override point: a subclass that changes one result still
		/// inherits forwarding for all the others.
		/// </summary>
		public virtual IStatementBuilder GetHeaderInfo() {
			IStatementBuilder result = inner.GetHeaderInfo();
			return result;
		}
		public virtual IStatementBuilder GetConnectionInfo() {
			IStatementBuilder result = inner.GetConnectionInfo();
			return result;
		}
		public virtual CacheConnectionProvider GetTableMetadata() {
			CacheConnectionProvider result = inner.GetTableMetadata();
			return result;
		}
		/// <summary>
		/// The create flag is passed through untouched; whether a new handle is made is left to
		/// inner.
		/// </summary>
		public virtual ITransactionalDatabase GetCommandHandle(bool create) {
			ITransactionalDatabase result = inner.GetCommandHandle(create);
			return result;
		}
		public virtual ISessionFactory GetTransaction() {
			ISessionFactory result = inner.GetTransaction();
			return result;
		}
		public virtual string GetServerName() {
			string result = inner.GetServerName();
			return result;
		}
		public virtual string GetDatabaseName() {
			string result = inner.GetDatabaseName();
			return result;
		}
		/// <summary>
		/// Not virtual, so a subclass cannot intercept warning messages; calls through the
		/// interface also reach this body unless the subclass re-implements the interface.
		/// </summary>
		public RecordList2<string> GetWarningMessages() {
			RecordList2<string> result = inner.GetWarningMessages();
			return result;
		}
		public virtual string GetConnectionOption(string name) {
			string result = inner.GetConnectionOption(name);
			return result;
		}
		public virtual void SetConnectionOption(string name, string value) {
			inner.SetConnectionOption(name, value);
		}
		public virtual ProviderEntry[] GetColumnDescriptors() {
			ProviderEntry[] result = inner.GetColumnDescriptors();
			return result;
		}
		/// <summary>
		/// The IDatabase cast binds the call to the IDatabase member, which matters when inner
		/// implements that member explicitly; GetSettingValue and SetCommandOptions use the same
		/// cast.
		/// </summary>
		public virtual FieldGroup[] GetTableColumns(string table) {
			FieldGroup[] result = ((IDatabase) inner).GetTableColumns(table);
			return result;
		}
		public virtual ColumnKey[] GetProcedures(string catalog, string schema, string name) {
			ColumnKey[] result = inner.GetProcedures(catalog, schema, name);
			return result;
		}
		public virtual ColumnKey[] GetProcedureColumns(string catalog, string schema, string name) {
			ColumnKey[] result = inner.GetProcedureColumns(catalog, schema, name);
			return result;
		}
		public virtual ConnectionSettings5[] GetIndexes(string catalog, string schema, string name) {
			ConnectionSettings5[] result = inner.GetIndexes(catalog, schema, name);
			return result;
		}
		public virtual SchemaEntry[] GetForeignKeys(string catalog, string schema, string name) {
			SchemaEntry[] result = inner.GetForeignKeys(catalog, schema, name);
			return result;
		}
		public virtual ColumnInfo2[] GetPrimaryKeys(string catalog, string schema, string name) {
			ColumnInfo2[] result = inner.GetPrimaryKeys(catalog, schema, name);
			return result;
		}
		public virtual object GetSettingValue(ConnectionOption option) {
			object result = ((IDatabase) inner).GetSettingValue(option);
			return result;
		}
		/// <summary>
		/// GetCatalogName and SetCurrentSchema are not virtual, so subclasses cannot change how the
		/// catalog is read or the current schema is set.
		/// </summary>
		public string GetCatalogName() {
			string result = inner.GetCatalogName();
			return result;
		}
		public void SetCurrentSchema(string schema) {
			inner.SetCurrentSchema(schema);
		}
		public virtual void SetCommandOptions(IDataNode node) {
			((IDatabase) inner).SetCommandOptions(node);
		}
		public virtual bool GetBoolValue(string name, bool defaultValue) {
			bool result = inner.GetBoolValue(name, defaultValue);
			return result;
		}
		public virtual int GetIntValue(string name, int defaultValue) {
			int result = inner.GetIntValue(name, defaultValue);
			return result;
		}
		public virtual object GetRawSetting(ConnectionOption option) {
			object result = inner.GetRawSetting(option);
			return result;
		}
		public virtual string GetStringSetting(ConnectionOption option, string defaultValue) {
			string result = inner.GetStringSetting(option, defaultValue);
			return result;
		}
		public virtual string[] GetStringArraySetting(ConnectionOption option, string[] defaultValue) {
			string[] result = inner.GetStringArraySetting(option, defaultValue);
			return result;
		}
		public virtual bool GetBoolSetting(ConnectionOption option, bool defaultValue) {
			bool result = inner.GetBoolSetting(option, defaultValue);
			return result;
		}
		public virtual int GetIntSetting(ConnectionOption option, int defaultValue) {
			int result = inner.GetIntSetting(option, defaultValue);
			return result;
		}
		public virtual bool HasOption(string name) {
			bool result = inner.HasOption(name);
			return result;
		}
		public virtual string GetSqlState() {
			string result = inner.GetSqlState();
			return result;
		}
		public virtual DateFormats GetTypeInfo() {
			DateFormats result = inner.GetTypeInfo();
			return result;
		}
		public virtual ValueConverter3 GetStatistics() {
			ValueConverter3 result = inner.GetStatistics();
			return result;
		}
		public virtual ValueConverter3 GetDiagnostics() {
			ValueConverter3 result = inner.GetDiagnostics();
			return result;
		}
		public virtual ValueConverter3 GetCounters() {
			ValueConverter3 result = inner.GetCounters();
			return result;
		}
		public virtual INodeFactory GetQueryPlan(ColumnSchemaRow node) {
			INodeFactory result = inner.GetQueryPlan(node);
			return result;
		}
		public virtual Logger GetEventLog() {
			Logger result = inner.GetEventLog();
			return result;
		}
		public virtual ICursorFactory GetResultSetFactory() {
			ICursorFactory result = inner.GetResultSetFactory();
			return result;
		}
		public virtual ChangeTracker GetCursor() {
			ChangeTracker result = inner.GetCursor();
			return result;
		}
		public virtual EngineContextBase GetSchemaFactory() {
			EngineContextBase result = inner.GetSchemaFactory();
			return result;
		}
		public virtual ColumnNames GetRowReader() {
			ColumnNames result = inner.GetRowReader();
			return result;
		}
		public virtual TypeMap GetTypeMap() {
			TypeMap result = inner.GetTypeMap();
			return result;
		}
		public virtual object GetValueAs(System.Type type) {
			object result = inner.GetValueAs(type);
			return result;
		}
		/// <summary>
		/// args is handed on as the same array, so the inner log sees exactly the caller's
		/// arguments; not virtual.
		/// </summary>
		public void WriteLog(int level, IStringBuilderChain category, string message, params object[] args) {
			inner.WriteLog(level, category, message, args);
		}
		/// <summary>
		/// ClearState, SetRecordFilter and Flush return nothing, so an override that skips the base
		/// call fully suppresses the inner effect.
		/// </summary>
		public virtual void ClearState() {
			inner.ClearState();
		}
		public virtual void SetRecordFilter(string catalog, string schema, string name) {
			inner.SetRecordFilter(catalog, schema, name);
		}
		/// <summary>
		/// Not virtual; the mapping returned by inner is passed back as is.
		/// </summary>
		public ConnectionProperties<string, ColumnInfoCollection> GetColumnMappings(ColumnSchemaRow node) {
			ConnectionProperties<string, ColumnInfoCollection> result = inner.GetColumnMappings(node);
			return result;
		}
		public virtual ConnectionOptionsReader GetBatchInfo() {
			ConnectionOptionsReader result = inner.GetBatchInfo();
			return result;
		}
		public virtual uint GetTimeoutSeconds() {
			uint result = inner.GetTimeoutSeconds();
			return result;
		}
		public virtual ConnectionContext GetOwnerConnection() {
			ConnectionContext result = inner.GetOwnerConnection();
			return result;
		}
		public virtual void Flush() {
			inner.Flush();
		}
		public virtual BulkRowsTableManager GetSessionInfo() {
			BulkRowsTableManager result = inner.GetSessionInfo();
			return result;
		}
		public virtual RecordList2<string> GetValuesFor(string name) {
			RecordList2<string> result = inner.GetValuesFor(name);
			return result;
		}
		/// <summary>
		/// Does not call a same-named inner method: it fetches the inner event log and passes the
		/// level first, LogEntry.CoreLog as the category and an empty argument array to a, so
		/// callers choose only the message and level.
		/// </summary>
		public virtual void LogEvent(string message, int level) {
			inner.GetEventLog().a(level, LogEntry.CoreLog, message, new object[0]);
		}
	}
}
