/*
 * Wraps a provider connection so that each call is passed on unchanged, and supplies the parts
 * that run rewritten queries and stream their results. CommandExecutor subclasses do most of the
 * work for a query. They take the connection, query and parameters from a request context and run
 * a definition statement for each non-table object the query names. They then execute the query
 * through a cache session and give the response to a subclass, which either fills result rows or
 * reports an affected-row count. Metadata lookups try resolver caches before an inner layer, and
 * ColumnResolver2 groups columns by table so they can be looked up. PagePool and Page form a
 * bounded producer/consumer buffer in which pages are filled row by row, queued for a reader and
 * then reused, and PagePool.Begin must run before any page is requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Runtime.ExceptionServices;
using System.Threading;


namespace QueryRewriting
{
	// DelegatingConnection passes every call on to the inner connection. It
	// gives consuming classes full visibility in to the base provider without
	// moving protected members to public visibility.
	//
	internal class DelegatingConnection : ConnectionBase, IConnectionHost {
		/// <summary>
		/// The wrapped connection that receives every forwarded call. It must be assigned before
		/// any member is used, because no method here checks it for null.
		/// </summary>
		protected internal ConnectionBase inner;
		// internal access to cn
		public virtual IQuerySource GetSession() {
			// Forwards the call and returns the inner result unchanged, and every forwarding
			// member below does the same. A subclass changes one behavior by overriding that
			// virtual member, while all other calls still reach the inner connection.
			IQuerySource result = this.inner.GetSession();
			return result;
		}
		// internal access
		public virtual IQuerySource CreateViewProvider() {
			IQuerySource result = this.inner.CreateViewProvider();
			return result;
		}
		// internal access
		public virtual CommandFactory GetTransport() {
			CommandFactory result = this.inner.GetTransport();
			return result;
		}
		// internal access
		public virtual IDatabaseSession CreateCacheDatabase(bool create) {
			IDatabaseSession result = this.inner.CreateCacheDatabase(create);
			return result;
		}
		// internal access
		public virtual INodeFactory CreateStatus() {
			INodeFactory result = this.inner.CreateStatus();
			return result;
		}
		// internal access
		public virtual string GetDefaultCatalog() {
			string result = this.inner.GetDefaultCatalog();
			return result;
		}
		public virtual string GetDefaultSchema() {
			string result = this.inner.GetDefaultSchema();
			return result;
		}
		/// <summary>
		/// Unlike most of its neighbors this member is not virtual, so a subclass cannot redirect
		/// it. The same holds for the session id key pair, the leveled LogMessage and
		/// GetResultSets.
		/// </summary>
		public ResultList<string> GetSettingKeys() {
			ResultList<string> result = this.inner.GetSettingKeys();
			return result;
		}
		public virtual string GetSettingString(string name) {
			string result = this.inner.GetSettingString(name);
			return result;
		}
		public virtual void ApplyModifySetting(string name, string value) {
			this.inner.ApplyModifySetting(name, value);
		}
		public virtual CatalogInfo[] GetVisibleViews() {
			CatalogInfo[] result = this.inner.GetVisibleViews();
			return result;
		}
		public virtual SessionInfo[] GetTables(string catalog) {
			SessionInfo[] result = this.inner.GetTables(catalog);
			return result;
		}
		// internal access
		public virtual TableInfo[] GetColumnsWithKeys(string catalog, string schema, string table) {
			TableInfo[] result = this.inner.GetColumnsWithKeys(catalog, schema, table);
			return result;
		}
		// internal access
		public virtual TableInfo[] GetColumnsWithTypes(string catalog, string schema, string table) {
			TableInfo[] result = this.inner.GetColumnsWithTypes(catalog, schema, table);
			return result;
		}
		// internal access
		public virtual ColumnInfo2[] GetProcedures(string catalog, string schema, string table) {
			ColumnInfo2[] result = this.inner.GetProcedures(catalog, schema, table);
			return result;
		}
		public virtual ProcedureInfo[] GetForeignKeys(string catalog, string schema, string table) {
			ProcedureInfo[] result = this.inner.GetForeignKeys(catalog, schema, table);
			return result;
		}
		public virtual ProcedureParameterInfo[] GetUniqueKeys(string catalog, string schema, string table) {
			ProcedureParameterInfo[] result = this.inner.GetUniqueKeys(catalog, schema, table);
			return result;
		}
		public virtual object GetOption(OptionKey key) {
			object result = this.inner.GetOption(key);
			return result;
		}
		public string GetSessionIdKey() {
			string result = this.inner.GetSessionIdKey();
			return result;
		}
		public void SetSessionIdKey(string key) {
			this.inner.SetSessionIdKey(key);
		}
		public virtual void Execute(IExpression expression) {
			this.inner.Execute(expression);
		}
		public virtual bool GetSettingBool(string name, bool defaultValue) {
			bool result = this.inner.GetSettingBool(name, defaultValue);
			return result;
		}
		public virtual int GetSettingInt(string name, int defaultValue) {
			int result = this.inner.GetSettingInt(name, defaultValue);
			return result;
		}
		public virtual object GetRawOption(OptionKey key) {
			object result = this.inner.GetRawOption(key);
			return result;
		}
		public virtual string GetStringOptionOr(OptionKey key, string defaultValue) {
			string result = this.inner.GetStringOptionOr(key, defaultValue);
			return result;
		}
		public virtual string[] GetStringArrayOptionOr(OptionKey key, string[] defaultValue) {
			string[] result = this.inner.GetStringArrayOptionOr(key, defaultValue);
			return result;
		}
		public virtual bool GetBoolOptionOr(OptionKey key, bool defaultValue) {
			bool result = this.inner.GetBoolOptionOr(key, defaultValue);
			return result;
		}
		public virtual int GetIntOptionOr(OptionKey key, int defaultValue) {
			int result = this.inner.GetIntOptionOr(key, defaultValue);
			return result;
		}
		public virtual bool IsBulkOperationEnabled(string name) {
			bool result = this.inner.IsBulkOperationEnabled(name);
			return result;
		}
		public virtual string GetRedactedConnectionString() {
			string result = this.inner.GetRedactedConnectionString();
			return result;
		}
		public virtual FormatOptions GetServerOptions() {
			FormatOptions result = this.inner.GetServerOptions();
			return result;
		}
		public virtual ValueConverter2 CreateCommand() {
			ValueConverter2 result = this.inner.CreateCommand();
			return result;
		}
		public virtual ValueConverter2 CreateBulkCommand() {
			ValueConverter2 result = this.inner.CreateBulkCommand();
			return result;
		}
		public virtual ValueConverter2 CreateDefaultCommand() {
			ValueConverter2 result = this.inner.CreateDefaultCommand();
			return result;
		}
		public virtual IQueryBuilder GetCommand(QueryNode query) {
			IQueryBuilder result = this.inner.GetCommand(query);
			return result;
		}
		public virtual IOutputSink GetLogger() {
			IOutputSink result = this.inner.GetLogger();
			return result;
		}
		public virtual IQueryContext CreateOutputWriter() {
			IQueryContext result = this.inner.CreateOutputWriter();
			return result;
		}
		public virtual ResultState GetViewCache() {
			ResultState result = this.inner.GetViewCache();
			return result;
		}
		public virtual ContextBase GetConnector() {
			ContextBase result = this.inner.GetConnector();
			return result;
		}
		public virtual ArrayFactory GetPathSegments() {
			ArrayFactory result = this.inner.GetPathSegments();
			return result;
		}
		public virtual ISourceProvider GetDefaultSchema2() {
			ISourceProvider result = this.inner.GetDefaultSchema2();
			return result;
		}
		public virtual object GetService(System.Type serviceType) {
			object result = this.inner.GetService(serviceType);
			return result;
		}
		/// <summary>
		/// Because of params, callers can pass format arguments inline. The collected array is
		/// handed on as a single argument and is not expanded again.
		/// </summary>
		public void LogMessage(int level, IChainBuilder category, string message, params object[] args) {
			this.inner.LogMessage(level, category, message, args);
		}
		public virtual void CloseMetadata() {
			this.inner.CloseMetadata();
		}
		public virtual void LogMessage(string source, string category, string message) {
			this.inner.LogMessage(source, category, message);
		}
		public PropertyDictionary<string, ColumnList2> GetResultSets(QueryNode query) {
			PropertyDictionary<string, ColumnList2> result = this.inner.GetResultSets(query);
			return result;
		}
		public virtual ConnectionSettings5 CreateMetadataReader() {
			ConnectionSettings5 result = this.inner.CreateMetadataReader();
			return result;
		}
		public virtual uint GetFlags() {
			uint result = this.inner.GetFlags();
			return result;
		}
		public virtual Connection GetSelf() {
			Connection result = this.inner.GetSelf();
			return result;
		}
		public virtual void ReleaseAll() {
			this.inner.ReleaseAll();
		}
		public virtual BulkRowsManager GetTableCache() {
			BulkRowsManager result = this.inner.GetTableCache();
			return result;
		}
		public virtual ResultList<string> GetSettingKeysFiltered(string filter) {
			ResultList<string> result = this.inner.GetSettingKeysFiltered(filter);
			return result;
		}
		#region HelperFunctions
		public virtual void LogWarning(string message, int level) {
			// Goes through the inner logger directly rather than an inner LogWarning. It always
			// uses LogCategory.CoreGeneral and an empty argument array. The level is the second
			// parameter here but the first argument to Log.
			this.inner.GetLogger().Log(level, LogCategory.CoreGeneral, message, new object[0]);
		}
		#endregion
	}
	// Pseudo Columns
	//
	// provide a mechanism to expose _X only in given tables.
	// the supported wild card is *
	//
	// Note the implementation is not thread-safe
	// 
	internal class PseudoColumnMap {
		/// <summary>
		/// Holds the rules in definition order. It stays null when the definition produced no
		/// rules, and Matches treats that as nothing matching.
		/// </summary>
		private ResultList<PseudoColumnRule> rules;
		private PseudoColumnMap() {
		}
		/// <summary>
		/// The only way to build a map, since the constructor is private. A malformed definition
		/// therefore throws when the map is created, not later during matching.
		/// </summary>
		public static PseudoColumnMap Create(string definition) {
			PseudoColumnMap map = new PseudoColumnMap();
			map.rules = Parse(definition);
			PseudoColumnMap result = map;
			return result;
		}
		// parse pseudo column definition
		// e.g. ABC=XYZ;...;*=_*;..
		private static ResultList<PseudoColumnRule> Parse(string definition) {
			ResultList<PseudoColumnRule> result;
			// When StringUtil2.CZ reports true for the definition, no rules are built and the map
			// matches nothing.
			bool hasValue = !StringUtil2.CZ(definition);
			if (!hasValue) {
				return null;
			}
			result = null;
			string[] pairs = StringUtil2.Ue(definition, true, ";");
			for (int i = 0; i < pairs.Length; ++i) {
				string[] pair = StringUtil2.Ue(pairs[i], false, "=");
				// Any entry that does not give exactly a name part and a value part aborts the
				// whole parse with an exception that quotes the full definition. No partial rule
				// list is kept.
				bool invalid = pair.Length != 2;
				if (invalid) {
					throw SqlExceptionFactory.CreateExceptionWithSeverity(ErrorCode.General, 327683, "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", new object[] { definition });
				}
				string table = pair[0];
				// Only an exact "*" counts as a wildcard and is stored as null. Text that merely
				// contains "*" is kept as it is.
				bool notWildcard = !table.Equals("*");
				if (!notWildcard) {
					table = null;
				}
				// One rule is added for each column item, and each of those rules carries the same
				// table. So an entry with table ORDERS and two column items yields two rules whose
				// Table is ORDERS.
				string[] columns = StringUtil2.kX(pair[1], ',');
				for (int m = 0; m < columns.Length; ++m) {
					string column = columns[m];
					notWildcard = !column.Equals("*");
					if (!notWildcard) {
						column = null;
					}
					PseudoColumnRule rule = new PseudoColumnRule();
					rule.Table = table;
					rule.Column = column;
					// The list is created lazily on the first rule, so a definition that yields no
					// column items leaves the result null.
					bool exists = !(result == null);
					if (!exists) {
						result = new ResultList<PseudoColumnRule>();
					}
					result.Add(rule);
				}
			}
			return result;
		}
		// a null table matches the rules of every table
		// 
		public bool Matches(string table, string column) {
			// A map with no rules answers false for every table and column.
			bool hasRules = !(rules == null);
			if (!hasRules) {
				return false;
			}
			for (int h = 0; h < rules.ra(); ++h) {
				PseudoColumnRule rule = rules.LB(h);
				// A rule passes the table test when it has a null (wildcard) Table or when
				// StringUtil2.uQ accepts the given table against it. The test is skipped when no
				// table is supplied.
				if (table != null && !(rule.Table == null || StringUtil2.uQ(table, rule.Table))) {
					continue;
				}
				// The search ends with true at the first rule whose column is null or passes uQ.
				// Rule order changes only how soon a match is found, never the answer.
				if (rule.Column == null || StringUtil2.uQ(column, rule.Column)) {
					return true;
				}
			}
			return false;
		}
	}
	// query processors
	//
	// generic class for processing execute procedure query and object (stored proc) query
	internal abstract class CommandExecutor : IKeyProvider2 {
		protected internal RequestContext context;
		// processor context
		protected internal Connection connection;
		// provider connection
		protected internal ICommandText query;
		// sql object
		protected internal BindParameterList parameters;
		// query parameters
		protected internal IQuerySource session;
		// protocol client object
		protected internal ScriptMetadataProvider metadataReader;
		// handler for sub classes
		protected internal abstract void ProcessResult(IItemCollection response);
		/// <summary>
		/// Always returns null, so this executor produces no key text.
		/// </summary>
		public string GetKeyText() {
			string result = null;
			return result;
		}
		// process the object query
		// 
		public void ApplyKey(RequestContext requestContext) {
			// The order matters. Bind fills in the connection, query, parameters, metadata reader
			// and session. Initialize is a subclass hook that can rely on those. ProcessQueryParts
			// needs both the session and metadataReader, and its definition statements must run
			// before the main query.
			this.Bind(requestContext);
			// initialize local data
			this.Initialize();
			// ProcessQueryParts should be called before generating the query
			this.ProcessQueryParts();
			// Declared outside the try so the finally block can release whatever was obtained
			// before a failure.
			CacheRequest request = null;
			// request
			IItemCollection response = null;
			// response
			try {
				// Wraps the bound query and runs it through the cache session with the bound
				// parameters. The response then goes to the subclass, which reads rows or an
				// affected count from it.
				ConnectionSource source = new ConnectionSource(query, 1);
				request = session.GetItem(source);
				response = session.GetItemOptions(request, parameters, 0);
				// current implementation does not support list of results.
				this.ProcessResult(response);
			} catch (Exception ex) {
				// Any failure, including one thrown by ProcessResult, is rethrown as a converted
				// exception with ErrorCode.General. The finally block still runs.
				throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.General);
			} finally {
				// cleanup
				if (response != null) {
					// Cleanup clears the response first and then releases the request. Errors from
					// either step are swallowed, so they cannot replace the original exception or
					// a successful result.
					try {
						response.ClearItems();
					} catch (Exception) {
					}
				}
				if (request != null) {
					try {
						request.ReleaseNode();
					} catch (Exception) {
					}
				}
			}
		}
		// handler for sub classes
		protected internal virtual void Initialize() {
		}
		// initialize local data members for easier use
		protected internal void Bind(RequestContext requestContext) {
			this.context = requestContext;
			// Each value fetched from the request context is cast directly. A value of the wrong
			// type throws InvalidCastException here, before any session is opened.
			this.connection = (Connection)requestContext.Bn("connection");
			query = (ICommandText)requestContext.Bn("query");
			parameters = (BindParameterList)requestContext.Bn("parameters");
			// Built from the bound connection. CheckStoredObject uses it to read column metadata
			// for objects that are not tables.
			metadataReader = new ScriptMetadataProvider(this.connection, null);
			try {
				// Opens the cache database with the create flag off. A failure here is converted
				// in the same way as execution errors, and ApplyKey stops before running anything.
				session = this.connection.CreateCacheDatabase(false);
			} catch (Exception ex) {
				throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.General);
			}
		}
		// checks every object of the from clause
		protected internal void ProcessQueryParts() {
			// For a select node, every entry in the list that select.k() returns is checked. Any
			// other kind of node has one object, from node.Tv(), to check.
			QueryNode node = query.c();
			// from clauce
			bool isSelect = node is SelectNode;
			if (!isSelect) {
				this.CheckStoredObject(node.Tv());
			} else {
				SelectNode select = (SelectNode)node;
				ExpressionList<SelectQuery> tables = select.k();
				ListEnumerator<SelectQuery> enumerator = tables.c();
				// The enumerator is disposed in finally, so an exception from CheckStoredObject
				// does not leave it undisposed.
				try {
					while (enumerator.MoveNext()) {
						this.CheckStoredObject(enumerator.Current);
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
			}
		}
		// set the metadata from server response
		protected internal void BuildResultSet(IItemCollection response) {
			// A null response, or a null column array from it, leaves the context untouched and
			// produces no rows.
			bool isEmpty = response == null;
			if (!isEmpty) {
				ColumnInfo2[] columns = response.GetAllItems();
				// server returning invalid metadata.
				isEmpty = columns == null;
				if (!isEmpty) {
					// Maps each lowercased display name to its ordinal. For example, columns "Id"
					// and "Name" give id→0 and name→1. The same map is passed to every row.
					FPS indexes = new FPS();
					for (int j = 0; j < columns.Length; j++) {
						ColumnInfo2 column = columns[j];
						string name = column.GetDisplayName().ToLower();
						indexes.b(name, (object)j);
					}
					ResultRow row = this.context.ef();
					row.BC(true);
					// Loops while response.IsReadOnly() returns true. Each pass reads one value
					// per column by position, stores it and calls context.ew() once. Every value
					// is cast to string, so a non-string item throws InvalidCastException.
					while (response.IsReadOnly()) {
						// A fresh value set is made for each tuple, so rows never share value
						// storage.
						RowValues values = new RowValues(indexes.D());
						values.R(indexes.D());
						// For every tuple, register the data lookup table
						row.Bi(indexes);
						int q;
						for (q = 0; q < columns.Length; q++) {
							string value = (string)response.GetItemPair(q, 16);
							values.W(q, (object)value);
						}
						row.Bv(values);
						this.context.ew();
					}
				}
			}
		}
		// set the affected rows count
		protected internal void SetAffectedRows(IItemCollection response) {
			bool hasResponse = !(response == null);
			if (hasResponse) {
				int affected;
				affected = response.GetItemCapacity();
				// Stores the count as text under "@affectedrows", so a capacity of 3 becomes "3".
				// A null response writes nothing and skips context.ew().
				this.context.rw("@affectedrows", string.Concat((object)affected));
				this.context.ew();
			}
		}
		// common method - return metadata without actual execution
		// for Proced - execute once should be good enough.
		// for StoredObject - execute once for each Proced
		// 
		// internal access
		private void CheckStoredObject(SelectQuery table) {
			// Only objects that TableChecker.H rejects get a definition statement. Plain tables
			// are skipped.
			bool isTable = TableChecker.H(session, table);
			if (!isTable) {
				// a real Stored Ojbect
				// object query should have params already
				// no need to call identify parameters
				CacheRequest request = null;
				// request
				IItemCollection response = null;
				// response
				try {
					// Reads the columns using the connection's default catalog and schema, not any
					// qualifier on the query object. The resulting definition statement is then
					// run without parameters.
					ColumnInfo2[] columns = metadataReader.GetProcedures(this.connection.GetDefaultCatalog(), this.connection.GetDefaultSchema(), table.GetName(), null);
					ICommandText command = ICommandText.J(BuildDefinitionQuery(table, columns));
					request = session.GetItem(new ConnectionSource(command, 1));
					// The response is only cleared in finally and never read here.
					response = session.GetItemOptions(request, null, 0);
				} catch (Exception ex) {
					throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.General);
				} finally {
					// cleanup
					if (response != null) {
						try {
							response.ClearItems();
						} catch (Exception) {
						}
					}
					if (request != null) {
						try {
							request.ReleaseNode();
						} catch (Exception) {
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds the definition text in a fixed order: an alias declaration, then the object, then
		/// one ColumnDefinition per column. Two column properties are turned into text with
		/// string.Concat, and one passes through NameNormalizer.N.
		/// </summary>
		private static string BuildDefinitionQuery(SelectQuery table, ColumnInfo2[] columns) {
			Printer printer = Printer.b();
			printer.O(new AliasDeclaration((ConnectionOptions)null));
			printer.CW(table);
			ExpressionList<ColumnDefinition> definitions = new ExpressionList<ColumnDefinition>();
			for (int j = 0; j < columns.Length; j++) {
				ColumnInfo2 column = columns[j];
				ColumnDefinition definition = new ColumnDefinition();
				definition.D = column.J();
				definition.M = string.Concat((object)column.l());
				definition.I = string.Concat((object)column.U());
				definition.g = NameNormalizer.N(column.m());
				definition.cef = column.SS();
				definition.cee = column.Z();
				definitions.Add(definition);
			}
			printer.U(definitions);
			string sql = printer.V();
			return sql;
		}
	}
	internal sealed class ReaderExecutor : CommandExecutor {
		// handler for sub classes
		protected internal override void ProcessResult(IItemCollection response) {
			// Read queries turn the response into result rows in the context.
			BuildResultSet(response);
		}
	}
	internal sealed class UpdateExecutor : CommandExecutor {
		// set affected rows
		protected internal override void ProcessResult(IItemCollection response) {
			// The update, delete and insert executors differ only in type. Each reports the
			// affected-row count instead of rows.
			this.SetAffectedRows(response);
		}
	}
	internal sealed class DeleteExecutor : CommandExecutor {
		// set affected rows
		protected internal override void ProcessResult(IItemCollection response) {
			this.SetAffectedRows(response);
		}
	}
	internal sealed class InsertExecutor : CommandExecutor {
		// set affected rows
		protected internal override void ProcessResult(IItemCollection response) {
			this.SetAffectedRows(response);
		}
	}
	// Interface to retrive metadata of a user table
	internal class CachedMetadataProvider : DelegatingConnection2 {
		private ConnectionBase owner;
		private IResolverSet resolvers;
		private bool filterIndexesByTable;
		public CachedMetadataProvider(ConnectionBase connection, IQuerySource source, IResolverSet resolverSet) : base(connection, source) {
			owner = connection;
			resolvers = resolverSet;
			// Read once at construction, so later changes to IndexTableFilter do not affect this
			// instance.
			filterIndexesByTable = owner.GetBoolOptionOr(OptionKey.IndexTableFilter, false);
		}
		// Returns the columns for a given stored object. Don't need to qualify ObjectName.
		// If input parameter include a wild card, the wildcard tarns out to the exact name.
		// 
		public override ColumnInfo2[] GetProcedures(string catalog, string schema, string table, string column) {
			ColumnInfo2[] cached;
			// The resolver caches are consulted only when a table is named. With no table, the
			// request goes straight to the inner layer with its arguments unchanged.
			bool noTable = StringUtil2.CZ(table);
			if (!noTable) {
				// Catalog and schema are combined with the owner's defaults through StringUtil2.uX
				// before the cache lookup. On a miss, the inner layer receives these adjusted
				// values.
				catalog = StringUtil2.uX(catalog, owner.GetDefaultCatalog());
				schema = StringUtil2.uX(schema, owner.GetDefaultSchema());
				cached = resolvers.ResolveAll(catalog, schema, table);
				if (cached != null) {
					return cached;
				}
			}
			// innerLayer comes from the base class. When it is absent, an empty array is returned,
			// never null.
			if (innerLayer != null) {
				return innerLayer.GetProcedures(catalog, schema, table, column);
			}
			return new ColumnInfo2[0];
		}
		// returns the index information for the given table. This only for supported for client side tables for now.
		public override TableInfo[] GetViews(string catalog, string schema, string table, string[] types) {
			TableInfo cached;
			bool noTable = StringUtil2.CZ(table);
			if (!noTable) {
				catalog = StringUtil2.uX(catalog, owner.GetDefaultCatalog());
				schema = StringUtil2.uX(schema, owner.GetDefaultSchema());
				cached = resolvers.ResolveOne(catalog, schema, table);
				// A cached entry counts only when no type filter was given or when uo accepts the
				// entry's Y() value against the filter. Otherwise the lookup falls through to the
				// inner layer.
				if (cached != null && (types == null || StringUtil2.uo(types, cached.Y()))) {
					TableInfo[] result = new TableInfo[1];
					result[0] = cached;
					return result;
				}
			}
			if (innerLayer != null) {
				// The table name is passed down only when IndexTableFilter was true. By default
				// the inner layer is asked with no table restriction.
				return innerLayer.GetViews(catalog, schema, filterIndexesByTable ? table : null, types);
			}
			return new TableInfo[0];
		}
	}
	// A class that represents savepoint for managing proper transaction
	internal class SessionHolder {
		private IDatabaseSession session;
		private FPS savepoints;
		public void SetSession(IDatabaseSession value) {
			session = value;
		}
		public IDatabaseSession GetSession() {
			IDatabaseSession result = session;
			return result;
		}
		// called for disponse savepoints
		public void Remove(string name) {
			// Does nothing when no savepoint map exists or when StringUtil2.CZ reports the name.
			// Otherwise it removes that entry.
			bool skip = StringUtil2.CZ(name) || savepoints == null;
			if (!skip) {
				savepoints.Remove(name);
			}
		}
	}
	// Simple wrapper class for column resolution 
	internal class ColumnResolver2 : IValueReader {
		/// <summary>
		/// Built lazily on the first ResolveColumn call and then reused, so later changes to the
		/// column array are not seen.
		/// </summary>
		private PropertyDictionary<string, ColumnList2> columnsByTable;
		private ColumnInfo2[] columns;
		/// <summary>
		/// When false, a ColumnReference expression is looked up by name rather than by qualifier.
		/// See FindInTable.
		/// </summary>
		private bool preserveCase;
		public ColumnResolver2(ColumnInfo2[] columns) {
			this.columns = columns;
			preserveCase = false;
		}
		public void SetPreserveCase(bool value) {
			preserveCase = value;
		}
		// resolve the column instance for tableless query.
		// 
		public override ColumnInfo2 ResolveColumn(SelectQuery query, Expression2 expression) {
			string tableName;
			if (columnsByTable == null) {
				columnsByTable = GroupByTable(columns);
			}
			tableName = null;
			// The expression's own table is used only if it carries an alias. Otherwise the
			// query's table stands in, and its alias, or failing that its name, picks the column
			// group.
			SelectQuery table = expression.TB();
			bool hasAlias = table != null && !StringUtil2.CZ(table.GetAlias());
			if (!hasAlias) {
				table = query;
			}
			ColumnInfo2 result = null;
			if (table != null) {
				tableName = table.GetAlias();
				if (StringUtil2.CZ(tableName)) {
					tableName = table.GetName();
				}
			}
			bool hasName = !StringUtil2.CZ(tableName);
			if (!hasName) {
				// With no table name, only the group of columns that lack a table is searched.
				// GroupByTable writes those columns under this same key.
				tableName = "__no_table_ref_#evdefen";
				result = this.FindInTable(tableName, expression);
			} else {
				// The named table is searched first, with the table-less group as a fallback. So a
				// column with no table information still resolves under any table reference.
				ColumnInfo2 match = this.FindInTable(tableName, expression);
				if (match == null) {
					match = this.FindInTable("__no_table_ref_#evdefen", expression);
				}
				result = match;
			}
			return result;
		}
		// ResolveColumnsInSqlObjRes
		// resolve the matching columns from the specified tables
		public static ColumnInfo2[] BuildColumns(IConnectionHost host, string defaultTable, ResultList<ResultRow> rows) {
			string tableName = null;
			// Scans from the first row and keeps the first non-null TableName value. The loop
			// stops as soon as one is set.
			for (int h = 0; h < rows.ra(); h++) {
				if (tableName == null) {
					tableName = rows.LB(h).Br("TableName");
				} else {
					break;
				}
			}
			bool hasName = !StringUtil2.CZ(tableName);
			if (!hasName) {
				// defaultTable is used when StringUtil2.CZ reports the found name, including when
				// no row had one.
				tableName = defaultTable;
			}
			MetadataConnection metadata = new MetadataConnection(host, null);
			ColumnInfo2[] resolved = metadata.BuildColumns(tableName, rows, false);
			ColumnInfo2[] result = new ColumnInfo2[resolved.Length];
			for (int o = 0; o < resolved.Length; ++o) {
				ColumnInfo2 column = resolved[o];
				string baseName = column.ResolveText("BaseColumnName");
				// BaseColumnName wins when it is present, otherwise J() supplies the name. J() is
				// also passed on its own, so both names are equal when there is no base name.
				string name = baseName != null ? baseName : column.J();
				result[o] = ColumnInfo3.FromDescriptor(o, column.Y(), column.Y(), name, column.J(), column);
			}
			return result;
		}
		// build a select node over the given columns
		// 
		public static ColumnSetNode BuildSchema(ColumnInfo2[] columnInfos, SelectQuery table, bool keysOnly, QueryNode schema) {
			// A null or empty column array throws "Unable to get schema." instead of producing an
			// empty select.
			bool skip = columnInfos == null || !(columnInfos.Length > 0);
			if (!skip) {
				ExpressionList<Expression2> items = new ExpressionList<Expression2>();
				for (int i = 0; i < columnInfos.Length; ++i) {
					ColumnInfo2 column = columnInfos[i];
					// This reduces to keysOnly && !column.SS(). With keysOnly false every column
					// is kept, and with it true only columns whose SS() is true.
					skip = keysOnly && (!keysOnly || !column.SS());
					if (!skip) {
						SelectQuery source = null;
						Expression2 match = null;
						string name = column.GetDisplayName();
						// Without a schema node neither a source nor a match can be found. The
						// column then falls to the plain reference built from J() with a null
						// source.
						skip = schema == null;
						if (!skip) {
							skip = StringUtil2.CZ(column.Y());
							if (!skip) {
								// When the table is found, the source is rebuilt from its alias.
								// The match lookup below runs even when the table was not found,
								// so a match can still go with a null source.
								SelectQuery found = schema.iB(column.Y());
								skip = found == null;
								if (!skip) {
									string alias = found.GetAlias();
									source = SelectQuery.StartBuilder(alias).S();
								}
							}
							skip = StringUtil2.CZ(name);
							if (!skip) {
								match = schema.R(column.Y(), name);
							}
						}
						skip = match == null;
						if (!skip) {
							// A matched column takes the match's F() value together with the
							// display name. An unmatched one uses J() alone.
							ColumnReference reference = new ColumnReference(source, match.F(), name);
							items.Add(reference);
						} else {
							ColumnReference reference = new ColumnReference(source, column.J());
							items.Add(reference);
						}
					}
				}
				string tableAlias = table.GetAlias();
				// The select takes all kept items with no predicates, ordering or grouping, over a
				// table built from the target table's alias.
				ColumnSetNode result = new SelectNode(items, (PredicateNode)null, (PredicateNode)null, (ExpressionList<OrderItem>)null, (ExpressionList<Expression>)null, false, SelectQuery.StartBuilder(tableAlias).S(), (ExpressionList<VariableExpression>)null, false, (Expression)null, (Expression)null, false, (ConnectionOptions)null);
				return result;
			} else {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Unable to get schema.", new object[0]);
			}
		}
		// metadata from the result set
		public static ICommandText CreateTableSchema(ColumnList2 columnList, string tableName, bool keysOnly) {
			// Passes a null schema, so every column gets the fallback reference with a null
			// source.
			ICommandText result = BuildTable(columnList, tableName, keysOnly, (QueryNode)null);
			return result;
		}
		// metadata from the result set
		public static ICommandText BuildTable(ColumnList2 columnList, string tableName, bool keysOnly, QueryNode schema) {
			bool skip = columnList.IsEmpty();
			if (!skip) {
				ExpressionList<Expression2> items = new ExpressionList<Expression2>();
				for (int i = 0; i < columnList.Count(); ++i) {
					// Applies the same key filter as BuildSchema, using columnList.IsReadOnly(i)
					// as the key test.
					skip = keysOnly && (!keysOnly || !columnList.IsReadOnly(i));
					if (!skip) {
						SelectQuery source = null;
						Expression2 match = null;
						// Here GetDataType(i) supplies the name used for matching and in the
						// reference. GetItemAt(i) gives the fallback.
						string name = columnList.GetDataType(i);
						skip = schema == null;
						if (!skip) {
							skip = StringUtil2.CZ(columnList.GetTableName(i));
							if (!skip) {
								SelectQuery found = schema.iB(columnList.GetTableName(i));
								skip = found == null;
								if (!skip) {
									string alias = found.GetAlias();
									source = SelectQuery.StartBuilder(alias).S();
								}
							}
							skip = StringUtil2.CZ(name);
							if (!skip) {
								match = schema.R(columnList.GetTableName(i), name);
							}
						}
						skip = match == null;
						if (!skip) {
							ColumnReference reference = new ColumnReference(source, match.F(), name);
							items.Add(reference);
						} else {
							ColumnReference reference = new ColumnReference(source, columnList.GetItemAt(i));
							items.Add(reference);
						}
					}
				}
				// Unlike BuildSchema, the select uses tableName itself rather than an alias, and
				// the result is wrapped as command text.
				SelectNode select = new SelectNode(items, (PredicateNode)null, (PredicateNode)null, (ExpressionList<OrderItem>)null, (ExpressionList<Expression>)null, false, SelectQuery.StartBuilder(tableName).S(), (ExpressionList<VariableExpression>)null, false, (Expression)null, (Expression)null, false, (ConnectionOptions)null);
				ICommandText result = new ICommandText((QueryNode)select);
				return result;
			} else {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Unable to get schema.", new object[0]);
			}
		}
		// make a mapping from table name to list of columns
		// 
		private static PropertyDictionary<string, ColumnList2> GroupByTable(ColumnInfo2[] columnInfos) {
			PropertyDictionary<string, ColumnList2> result = new PropertyDictionary<string, ColumnList2>();
			bool hasColumns = !(columnInfos == null);
			if (!hasColumns) {
				return result;
			} else {
				for (int g = 0; g < columnInfos.Length; ++g) {
					ColumnInfo2 column = columnInfos[g];
					// Columns are keyed by their lowercased GetTypeName() value, and blank values
					// go under the table-less key. The first time a key appears, the same list is
					// also stored under the lowercased InternalTableName. For example, columns
					// keyed "Orders" with internal name "T1" resolve under both "orders" and "t1".
					string table = column.GetTypeName();
					string key = StringUtil2.CZ(table) ? "__no_table_ref_#evdefen" : table.ToLower();
					bool isNew = !result.ContainsKey((object)key);
					ColumnList2 list;
					if (!isNew) {
						list = result.Y(key);
					} else {
						list = new ColumnList2();
						result.W(key, list);
						string internalName = column.ResolveText("InternalTableName");
						bool noInternalName = StringUtil2.CZ(internalName);
						if (!noInternalName) {
							string internalKey = internalName.ToLower();
							result.W(internalKey, list);
						}
					}
					list.AddItem(column);
				}
				return result;
			}
		}
		// Retrieve Metadata
		private ColumnInfo2 FindInTable(string tableName, Expression2 expression) {
			// Lowercased to match the keys that GroupByTable writes.
			tableName = tableName.ToLower();
			ColumnList2 table = null;
			bool missing = !this.columnsByTable.ContainsKey((object)tableName);
			if (!missing) {
				table = this.columnsByTable.Y(tableName);
			}
			missing = table == null;
			if (!missing) {
				bool byQualifier = preserveCase;
				// The qualifier lookup is used unless preserveCase is false and the expression is
				// a ColumnReference. So with preserveCase false, a column reference is found by
				// expression.F(), while any other expression uses its t() qualifier. A blank
				// qualifier always falls back to the name lookup.
				bool keep = byQualifier || (object)expression is ColumnReference;
				if (!keep) {
					byQualifier = true;
				}
				string qualifier = expression.t();
				bool byName = !byQualifier || StringUtil2.CZ(qualifier);
				int index;
				if (!byName) {
					index = table.FindColumnIndex((string)null, qualifier);
				} else {
					index = table.FindColumnIndex(expression.F(), (string)null);
				}
				// A negative index means no column matched, and null is returned.
				bool notFound = index <= -1;
				if (!notFound) {
					return ((NamedItemList<ColumnInfo2>)table).GetItemAt(index);
				}
			}
			return null;
		}
	}
	// thread-safe counter
	internal class Counter {
		private long value;
		public Counter() {
			value = 0L;
		}
		public void Add(long amount) {
			// Interlocked makes concurrent adds and reads of the 64-bit value atomic, which plain
			// long access does not guarantee on 32-bit platforms.
			Interlocked.Add(ref value, amount);
		}
		public long Read() {
			long result = Interlocked.Read(ref value);
			return result;
		}
		public void Reset() {
			// Sets the value to zero atomically. An Add racing with the reset lands wholly before
			// it or wholly after it.
			Interlocked.Exchange(ref value, 0L);
		}
	}
	// SharedResult guarantee the unique values returned for each row.
	// 
	internal class PagePool : IFrameStack {
		/// <summary>
		/// availablePages holds emptied pages for reuse, and resultPages holds filled pages waiting
		/// for the reader. Each queue has its own lock, so recycling pages does not contend with
		/// reading.
		/// </summary>
		private Queue availablePages;
		private Queue resultPages;
		// Maximum pages of the given page queue. The actual rows stored in the queue
		// = maxPages * tableCount
		private readonly int maxPages;
		// metadata for generating result set
		private readonly Connection connection;
		// Maximum page rows count
		private int rowsPerPage;
		// Column names in result set
		private string[] columnNames;
		// Mapping from column name to its index
		private PropertyDictionary<string, int> columnIndexes;
		// for synchronization
		private readonly object availableLock = new object();
		// for synchronization
		private readonly object resultLock = new object();
		// When it is true, it means the client wants to shutdown its execute thread and signals the done
		// of data retrieval. This usually happens when client is done with closing the tcp socket.
		private bool finished = false;
		private int[] rowOffsets = null;
		public PagePool(int pageLimit, Connection owner) {
			// A limit of zero or below falls back to 500 pages.
			maxPages = pageLimit > 0 ? pageLimit : 500;
			this.connection = owner;
		}
		// initialize overall numbers
		public void Begin(int maxRows, string[] names) {
			// Must run before GetFrame, PushFrame or GetRecord, because it creates both queues.
			availablePages = new Queue();
			columnNames = names;
			int columnCount = columnNames.Length;
			columnIndexes = new PropertyDictionary<string, int>();
			for (int j = 0; j < columnCount; j++) {
				columnIndexes.W(columnNames[j].ToLower(), j);
			}
			if (columnCount > 0) {
				// Uses integer division. For example, maxRows 1000 over 4 columns gives 250 rows
				// per page with offsets 0, 4, 8 and so on, so row r and column c sit at r*4+c in a
				// page's flat array. Fewer rows than columns gives zero rows per page.
				rowsPerPage = maxRows / columnCount;
				rowOffsets = new int[rowsPerPage];
				for (int k = 0; k < rowsPerPage; k++) {
					rowOffsets[k] = k * columnCount;
				}
			} else {
				// it doesn't matter since there aren't any pages
				// created. column names can be retrieved later.
				rowsPerPage = 0;
			}
			resultPages = new Queue(maxPages);
		}
		// signals that executing thread end the reading of result set.
		public void Close() {
			// Only sets a flag and wakes no one. A blocked GetRecord sees it on its next pass,
			// within about 20 ms.
			finished = true;
		}
		// returns an available page from the queue. If the queue is empty,
		// a new page is returned. 
		public IRecordCursor GetFrame() {
			// Pages are created on demand. The pool limits only how many wait in the result queue,
			// not how many exist.
			lock (availableLock) {
				if (availablePages.Count != 0) {
					// A reused page is cleared with CommitCursor before it is handed out, so no
					// stale values or row count survive.
					IRecordCursor page = (IRecordCursor)availablePages.Dequeue();
					page.CommitCursor();
					return page;
				}
				// create a new one
				return new Page(this, columnNames, columnIndexes, rowsPerPage, rowOffsets);
			}
		}
		// return the page to the queue.
		public void PushFrame(IRecordCursor page) {
			// Blocks the producer while the result queue holds maxPages or more pages, then
			// enqueues under resultLock.
			this.WaitForSpace(); // check ooverflow
			lock (resultLock) {
				this.EnqueueResultPage(page);
			}
		}
		// read page from the result queue. This call is blocking call.
		public IRecordSource GetRecord(int timeout) {
			// A negative timeout waits until a page arrives or Close is called. Zero makes a
			// single attempt. A positive value gives up once ArrayCopier.E() passes the deadline.
			long deadline = ArrayCopier.E() + (long)timeout;
			while (true) {
				IRecordSource page = this.DequeueResultPage();
				// Once finished is set, the call returns at once, and the result is null if the
				// queue is empty.
				if (page != null || this.finished) {
					return page;
				}
				if (timeout == 0) {
					return null;
				}
				if (timeout > 0 && ArrayCopier.E() > deadline) {
					return null;
				}
				lock (resultLock) {
					// Waits at most 20 ms on resultLock and then checks again, so progress does
					// not depend on the monitor being pulsed.
					this.Wait(resultLock, 20);
				}
			}
		}
		// return whether there is any page to be read
		public bool HasFrame() {
			lock (resultLock) {
				if (this.resultPages == null) {
					return false;
				}
				return resultPages.Count > 0;
			}
		}
		// enqueue the available queue
		public void PopFrame(IRecordCursor page) {
			// Called from Page.Reset once the reader is done with a page.
			lock (availableLock) {
				availablePages.Enqueue((object)page);
			}
		}
		// clear all of the queues --> used when the query gets cancelled.
		public void Unwind() {
			// The two locks are taken one at a time and never nested, so clearing cannot deadlock
			// between them.
			lock (availableLock) {
				if (this.availablePages != null) {
					this.availablePages.Clear();
				}
			}
			lock (resultLock) {
				if (this.resultPages != null) {
					this.resultPages.Clear();
				}
			}
		}
		private IRecordSource DequeueResultPage() {
			lock (resultLock) {
				// Returns null instead of blocking, and GetRecord supplies the waiting.
				if (this.resultPages.Count == 0) {
					return null;
				}
				return (IRecordSource)resultPages.Dequeue();
			}
		}
		private void EnqueueResultPage(IRecordCursor page) {
			// The caller must hold resultLock, as PushFrame does.
			resultPages.Enqueue((object)page);
		}
		// potential over flow of page
		private void WaitForSpace() {
			bool suspended = false;
			TextBuilder message = new TextBuilder();
			while (true) {
				// With the default limit of 500, the 501st queued page makes the producer wait
				// until the reader takes one.
				bool full = resultPages.Count >= maxPages;
				if (!full) {
					// Logs "[Download suspend]" once when waiting starts and "[Download resume]"
					// once when space frees. Both are logged at level 5 under LogCategory.ExecPage
					// with the current and maximum page counts.
					if (suspended) {
						message.k(0);
						message.Md("[Download resume] ").Md((object)resultPages.Count).Md("/").Md((object)maxPages).Md("(pages)");
						this.connection.GetClientIdentity().Log(5, LogCategory.ExecPage, message.ToString(), new object[0]);
					}
					break;
				}
				lock (resultLock) {
					this.Wait(resultLock, 20);
				}
				if (!suspended) {
					message.k(0);
					message.Md("[Download suspend] ").Md((object)resultPages.Count).Md("/").Md((object)maxPages).Md("(pages)");
					this.connection.GetClientIdentity().Log(5, LogCategory.ExecPage, message.ToString(), new object[0]);
				}
				suspended = true;
			}
		}
		private void Wait(object monitor, int milliseconds) {
			// Monitor.Wait needs the caller to hold the monitor's lock, as every caller here does
			// through lock(resultLock). It releases the lock while it waits.
			Monitor.Wait(monitor, milliseconds);
		}
	}
	// PageBufferedResult
	internal sealed class Page : IRecordCursor, IRecordSource {
		// shared access
		private readonly IFrameStack pool;
		// internal values
		private readonly object[] values;
		/// <summary>
		/// The number of rows started so far. It bounds every read and positional write.
		/// </summary>
		private int rowCount;
		private readonly int capacity;
		private readonly string[] columnNames;
		private readonly PropertyDictionary<string, int> columnIndexes;
		private readonly int[] rowOffsets;
		public Page(IFrameStack owner, string[] names, PropertyDictionary<string, int> indexes, int rowLimit, int[] offsets) {
			pool = owner;
			columnNames = names;
			capacity = rowLimit;
			// Uses GetCount(), so columnNames must be set first, as it is two lines above. The
			// array holds capacity × column count cells in row-major order.
			values = new object[rowLimit * this.GetCount()];
			columnIndexes = indexes;
			rowOffsets = offsets;
		}
		// accessible via IRecordCursor.
		public void Rewind() {
			// Starts a new row, whose values are then written with SetIndexed or SetNamed. It
			// throws once capacity rows exist, for example on the 251st call for a 250-row page.
			bool hasRoom = rowCount < capacity;
			if (!hasRoom) {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Too many rows added to the page.", new object[0]);
			}
			rowCount++;
		}
		// accessible via IRecordCursor.
		public void SetIndexed(int column, object value) {
			bool valid = column >= 0 && column < this.GetCount();
			if (!valid) {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Invalid column index", new object[0]);
			}
			valid = rowCount > 0;
			if (!valid) {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Invalid row.", new object[0]);
			}
			// Always writes into the most recently started row, and throws before the first
			// Rewind.
			int row = rowCount - 1;
			values[rowOffsets[row] + column] = value;
		}
		// accessible via IRecordCursor.
		public void SetRange(int row, int column, object value) {
			bool valid = column >= 0 && column < this.GetCount();
			if (!valid) {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Invalid column index", new object[0]);
			}
			// Can overwrite any row already started, not only the last one.
			valid = rowCount > 0 && row >= 0 && row < rowCount;
			if (!valid) {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Invalid row.", new object[0]);
			}
			values[rowOffsets[row] + column] = value;
		}
		// accessible via IRecordCursor.
		public void SetNamed(string name, object value) {
			string key = name.ToLower();
			// Unknown names are ignored without error. Lookup uses the lowercased name, matching
			// the keys built in PagePool.Begin.
			bool missing = !columnIndexes.ContainsKey((object)key);
			if (!missing) {
				this.SetIndexed(columnIndexes.Y(key), value);
			}
		}
		// internally accessible.
		public bool MoveNext() {
			// Returns true once the page is full, which is the producer's cue to push it to the
			// pool.
			bool full = rowCount == capacity;
			return full;
		}
		// internally accessible.
		public void CommitCursor() {
			rowCount = 0;
			// Clears the stored references as well as the count, so a reused page holds no earlier
			// values.
			Array.Clear(values, 0, values.Length);
		}
		// accessible via IRecordSource.
		public string[] GetNames() {
			string[] result = columnNames;
			return result;
		}
		// accessible via IRecordSource.
		public int GetCount() {
			int result = columnNames.Length;
			return result;
		}
		// accessible via IRecordSource.
		public int GetMaxIndex() {
			// Returns the number of rows started, which is the exclusive row bound for GetValueAt.
			int result = rowCount;
			return result;
		}
		// accessible via IRecordSource.
		public object GetValueAt(int row, int column) {
			bool valid = row >= 0 && row < rowCount;
			if (!valid) {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Invalid row index", new object[0]);
			}
			valid = column >= 0 && column < this.GetCount();
			if (!valid) {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Invalid column index", new object[0]);
			}
			object result = values[rowOffsets[row] + column];
			return result;
		}
		// internally accessible.
		public void Reset() {
			// Returns the page to the pool's available queue. The caller must stop using it,
			// because the next GetFrame may clear and reuse it.
			pool.PopFrame(this);
		}
	}
}
