/*
 * Connects to a database through an ADO.NET provider factory and carries the program's queries,
 * metadata lookups and batched writes over that one connection. DriverConnector opens the
 * connection in Connect or TestConnection, rewrites named parameters in SQL text to positional "?"
 * markers, binds values and picks a result wrapper by query type. Batched data-modifying
 * statements collect one DataTable row per bind and send them all through a DbDataAdapter.
 * DriverResultSet and DriverUpdateResultSet wrap reader and row-count results. DriverMetadata and
 * the function converters tell the query writer how to quote names and rewrite TRUNCATE and
 * TIMESTAMPADD calls.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.Common;
using EvdeFen;
using EvdeFen.ODBCm242;


namespace Data.Driver
{
	#region "Connector"

	/// <summary>
	/// Keeps a single open DbConnection for its whole life; metadata and execute calls need Connect
	/// or TestConnection to have run first, since most of them read dbConn.
	/// </summary>
	sealed class DriverConnector : IConnector, IMetadata, IJava
	{
		/// <summary>
		/// Source of the connection string, catalog, schema, arguments and log for everything this
		/// connector does.
		/// </summary>
		private Connection connection = null;
		/// <summary>
		/// Only set when the connection is a cConnection; GetQueryWriter uses it to choose the
		/// writer's dialect.
		/// </summary>
		private Metadata metadata = null;
		private QueryWriter queryWriter = null;
		private DbConnection dbConn = null;
		private DbProviderFactory dbProviderFactory = null;
		/// <summary>
		/// Its InsertCommand holds the single batched statement, whatever its kind, that
		/// ExecuteBatchedParameters runs once per bound row.
		/// </summary>
		private DbDataAdapter adapter = null;
		private string catalog = null;
		private string schema = null;
		
		/// <summary>
		/// Set only by StartTransaction and never cleared, so Commit and Rollback act on the last
		/// transaction begun.
		/// </summary>
		private IDbTransaction transaction = null;
		/// <summary>
		/// Per-row outcome of the last ExecuteBatchedParameters; null until it runs and again after
		/// ClearBatchedParameters.
		/// </summary>
		private int[] internalBoundResult = null;
		/// <summary>
		/// One column per command parameter, named by its SourceColumn, and one Added row per
		/// BindParameter call.
		/// </summary>
		private readonly System.Data.DataTable internalData = new System.Data.DataTable();
		/// <summary>
		/// Counts rows bound since the last clear; it sizes the array of batch results.
		/// </summary>
		private int internalRowCount = 0;
		
		private static readonly string PROVIDER_NAMESPACE = "Teradata.Client.Provider";
		
		public DriverConnector(Connection connection)
		{
			this.connection = connection;
			
			if (connection is cConnection)
				metadata = ((cConnection)connection).GetMetadata();
		}
		
		/// <summary>
		/// SetProvider must run before BuildAdapter, because the adapter's command is created from
		/// the connection that SetProvider opens.
		/// </summary>
		private void Initialize()
		{
			SetProvider();
			BuildAdapter();
			// These cached values, not the catalog and schema arguments of the metadata methods,
			// are what MetadataProcessor receives.
			catalog = connection.GetCatalog();
			schema = connection.GetSchemaName();
		}
		
		private void SetProvider()
		{
			try
			{
				// The factory is looked up by the provider's invariant name; if it is not
				// registered, the lookup throws.
				dbProviderFactory = DbProviderFactories.GetFactory(PROVIDER_NAMESPACE);
			}
			catch (Exception cnfe)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("The ");
				// The message names the runtime (4.0 for a major version of 4 or above, otherwise
				// 2.0) and the process width from IntPtr.Size, where 4 bytes means a 32-bit
				// process.
				if (Environment.Version.Major >= 4) sb.Append(".NET 4.0 ");
				else sb.Append(".NET 2.0 ");
				if (IntPtr.Size == 4) sb.Append("32-bit ");
				else sb.Append("64-bit ");
				throw DriverException.Create("Connect", "{0} official Teradata ADO driver is not installed!", new object[] { sb.ToString() });
			}
			
			dbConn = dbProviderFactory.CreateConnection();
			
			// The connection string is built from the program's connection settings before the
			// connection is opened.
			dbConn.ConnectionString = SetupConnection.Setup(connection);
			
			try
			{
				dbConn.Open();
			}
			catch(Exception cnfe)
			{
				String msg = Localization.ExceptionToString(cnfe);
				// A login failure message has the word UserId replaced by User before it is
				// rethrown as a login error.
				msg = Localization.ReplaceString(msg, "UserId", "User");
				throw new GLException("Login", msg);
			}
		}
		
		private void BuildAdapter()
		{
			adapter = dbProviderFactory.CreateDataAdapter();
			// Only the insert command is created; BindParameter puts update and delete text in it
			// as well.
			adapter.InsertCommand = dbConn.CreateCommand();
		}
		
		/// <summary>
		/// Always reports false, and SetAutoCommit below ignores its argument.
		/// </summary>
		public bool IsAutoCommit()
		{
			bool autoCommit = false;
			
			return autoCommit;
		}
		
		public void SetAutoCommit(bool autoCommit)
		{
		}
		
		public void StartTransaction()
		{
			// Requires an open connection; commands built later are not given this transaction by
			// any code here.
			transaction = dbConn.BeginTransaction();
		}
		
		public void Commit()
		{
			if (transaction != null) transaction.Commit();
		}
		
		public void Rollback()
		{
			if (transaction != null) transaction.Rollback();
		}
		
		/// <summary>
		/// Always returns 0, since the isolation level cannot be read or set here.
		/// </summary>
		public int GetTransactionIsolation()
		{
			int tranIsolationLevel = 0;
			
			return tranIsolationLevel;
		}
		
		public void SetTransactionIsolation(int tranIsolationLevel)
		{
			// cannot set transaction isolation level
		}
		
		public void Reset()
		{
		}
		
		/// <summary>
		/// Returns exactly one entry, the connection's own catalog, with no further lookup.
		/// </summary>
		public DatabaseIdentifier[] GetDatabases()
		{
			DatabaseIdentifier[] catalogs = new DatabaseIdentifier[1] {
				new DatabaseIdentifier(connection.GetCatalog(), null)
			};
			
			return catalogs;
		}
		
		public Identifier[] GetSchemas(string catalog)
		{
			Identifier[] schemas = new Identifier[0];
			
			if (dbConn != null)
			{
				// A one-element array holding null gives the schema query no filter, so every
				// schema is listed.
				System.Data.DataTable schemaTable = dbConn.GetSchema("Schemata", new String[1]);
				
				schemas = MetadataProcessor.GetSchemas(schemaTable, this.catalog);
			}
			
			return schemas;
		}
		
		public IColumn[] GetColumns(string catalog, string schema, string table, string columnNamePattern)
		{
			IColumn[] columns = new IColumn[0];
			
			if (dbConn != null)
			{
				// The three schema queries take the caller's schema and table as restrictions, and
				// null entries leave a restriction open; the column name pattern is not passed on.
				DataTable colTable = dbConn.GetSchema("Columns", new String[3] { schema, table, null });
				DataTable keyTable = dbConn.GetSchema("ForeignKeys", new String[3] { schema, null, null });
				DataTable pkTable = dbConn.GetSchema("PrimaryKeys", new String[2] { schema, table });
				
				columns = MetadataProcessor.GetColumns(connection, colTable, keyTable, pkTable, this.catalog, this.schema);
			}
			
			return columns;
		}
		
		public IndexInfoItem[] GetIndexes(string catalog, string schema, string table)
		{
			IndexInfoItem[] columns = new IndexInfoItem[0];
			
			if (dbConn != null)
			{
				// Indexes are requested for the given schema and table.
				DataTable indTable = dbConn.GetSchema("Indexes", new String[2] { schema, table });

				columns = MetadataProcessor.GetIndexes(indTable, this.catalog, this.schema);
			}
			
			return columns;
		}
		
		/// <summary>
		/// The procedure name pattern is passed as the second restriction of the Procedures schema
		/// query; catalog is unused.
		/// </summary>
		public ProcedureInfoItem[] GetProcedures(string catalog, string schema, string procedureNamePattern)
		{
			ProcedureInfoItem[] columns = new ProcedureInfoItem[0];
			
			if (dbConn != null)
			{
				DataTable colTable = dbConn.GetSchema("Procedures", new String[3] { schema, procedureNamePattern, null });
				
				columns = MetadataProcessor.GetProcedures(colTable, this.catalog, this.schema);
			}
			
			return columns;
		}
		
		public ProcedureParameterInfoItem[] GetProcedureParameters(string catalog, string schema, string procedureNamePattern)
		{
			ProcedureParameterInfoItem[] columns = new ProcedureParameterInfoItem[0];
			
			if (dbConn != null)
			{
				DataTable colTable = dbConn.GetSchema("ProcedureParameters", new String[3] { schema, procedureNamePattern, null });
				
				columns = MetadataProcessor.GetProcedureParameters(colTable, this.catalog, this.schema);
			}
			
			return columns;
		}
		
		public CallableResource GetCallableResource(Statement statement)
		{
			CallableResource callableResource = null;
			
			return callableResource;
		}
		
		public Statement CreateStatement(RequestStatement requestStatement)
		{
			// Statements the driver recognises get a specialised object; anything else falls back
			// to a plain text statement.
			Statement statement = DriverStatement.CreateStatement(connection, requestStatement);
			
			if (statement != null)
				return statement;
			
			return new DriverTextStatement(connection, requestStatement);
		}
		
		/// <summary>
		/// Builds the SQL, binds parameters in the order the positional markers need, then runs the
		/// command in the way its query type calls for.
		/// </summary>
		public IResultSetBase Execute(Statement statement, ParameterInfo parameterInfo, int maximumRows)
		{
			RequestStatement requestStatement = statement.GetRequestStatement();
			DbCommand cmd = dbConn.CreateCommand();
			QueryType type = requestStatement.GetRequest().GetQueryType();
			
			string query;
			
			// A parsed statement is rendered again by the query writer; without one the raw query
			// text is sent.
			if (requestStatement.GetRequest().GetParsedStatement() != null)
				query = GetQueryWriter().Write(requestStatement.GetRequest().GetParsedStatement());
			else query = requestStatement.GetRequest().GetQuery();
			
			// The provider receives positional "?" markers, so parameters must be added in the
			// order they appear in the text.
			cmd.CommandText = RestoreParameters(query);
			
			// Bind any parameters to the statement
			if (parameterInfo != null)
			{
				int cnt = parameterInfo.Count;
				if (cnt > 0)
				{
					// Stored procedure parameters are bound in the order ParameterInfo holds them,
					// with no name matching.
					if (type == QueryType.StoredProcedure)
					{
						ItemEnumerator<ParameterItem> items = parameterInfo.Iterate();
						try
						{
							while (items.MoveNext())
								SetParameter(cmd, items.Current);
						}
						finally
						{
							if (items != null) ((IDisposable)items).Dispose();
						}
					}
					else
					{
						// For other queries, parameter names come back in the order they appear in
						// the query; for each name the first ParameterItem of that name is bound,
						// so a name used twice is bound twice and a name with no match is skipped.
						ItemList<string> parms0 = MetadataProcessor.GetParameterNames(query, parameterInfo);
						
						for (int loop = 0; loop < parms0.GetCount(); loop++)
						{
							// A new enumerator is taken for every name because the search starts
							// again from the first item each time.
							ItemEnumerator<ParameterItem> items = parameterInfo.Iterate();
							try
							{
								while (items.MoveNext())
								{
									if (Localization.StringEquals(parms0[loop], items.Current.GetName()))
									{
										SetParameter(cmd, items.Current);
										break;
									}
								}
							}
							finally
							{
								if (items != null) ((IDisposable)items).Dispose();
							}
						}
					}
				}
			}

			IResultSetBase resultSet = null;
			
			try
			{
				// SELECT yields a reader-backed result; INSERT, UPDATE and DELETE yield an
				// affected-row count.
				switch (type)
				{
					case QueryType.Select:
						resultSet = new DriverResultSet(connection, cmd.ExecuteReader());
						break;
					case QueryType.Insert: case QueryType.Update: case QueryType.Delete:
						resultSet = new DriverUpdateResultSet(cmd.ExecuteNonQuery());
						break;
					default:
						// A stored procedure is run as a non-query, so only its row count comes
						// back; any other query type is read as a result set.
						if (type == QueryType.StoredProcedure)
						{
							cmd.CommandType = System.Data.CommandType.StoredProcedure;
							resultSet = new DriverUpdateResultSet(cmd.ExecuteNonQuery());
						}
						else resultSet = new DriverResultSet(connection, cmd.ExecuteReader());
						break;
				}
			}
			catch (Exception e)
			{
				// Every provider error during execution surfaces as a GLException formatted by
				// ExceptionFormatter.
				throw new GLException("Execute", ExceptionFormatter.Format(e));
			}
			
			return resultSet;
		}

		/// <summary>
		/// Connects first if needed, then runs a schema query as a round trip to prove the
		/// connection works.
		/// </summary>
		public void TestConnection()
		{
			try
			{
				if (dbConn == null) Initialize();
				
				dbConn.GetSchema("Schemata", new String[1]);
			}
			catch (Exception e)
			{
				throw new GLException("TestConnection", "Test Connection failed: " + Localization.ExceptionToString(e), e);
			}
		}
		
		public void Connect()
		{
			Initialize();
		}
		
		/// <summary>
		/// The fields are not reset, so dbConn still refers to the closed connection afterwards.
		/// </summary>
		public void Disconnect()
		{
			if (dbConn != null)
				dbConn.Close();
			
			if (transaction != null)
				transaction.Dispose();
		}
		
		/// <summary>
		/// Always returns null, so no copy of this connector can be made.
		/// </summary>
		public IConnector CloneConnector()
		{
			IConnector connector = null;
				
			return connector;
		}
		
		public void CloseStatement(Statement statement)
		{
			// Nothing to do
		}
		
		/// <summary>
		/// Binds with an empty ParameterInfo.
		/// </summary>
		public void BindParameter(Statement statement, QueryRequest request)
		{
			BindParameter(statement, request, new ParameterInfo());
		}
		
		/// <summary>
		/// Adds one row of values to the pending batch; the first call after a clear also builds
		/// the batch command, its parameters and the DataTable columns.
		/// </summary>
		public void BindParameter(Statement statement, QueryRequest request, ParameterInfo parameterInfo)
		{
			DbCommand sqlcmd = null;
			
			// Only statements with an insert, update or delete target are batched; for any other
			// request the call returns without binding.
			if (request.GetInsertTarget() != null || request.GetUpdateTarget() != null || request.GetDeleteTarget() != null) sqlcmd = adapter.InsertCommand;
			
			if (null == sqlcmd) return;

			// An empty parameter collection marks the first bind, so the SQL text and parameter
			// list are built only once per batch.
			if (sqlcmd.Parameters.Count == 0)
			{
				sqlcmd.CommandText = RestoreParameters(GetQueryWriter().Write(request.GetParsedStatement()));
				
				ItemCollection<SqlNode> fields = request.GetParsedStatement().GetColumns();
				
				for (int index = 0; index < fields.Count; index++)
				{
					// Parameters for the parsed columns are taken by position from ParameterInfo,
					// so its first entries must follow the statement's column order.
					ParameterItem item = parameterInfo.GetAt(index);
					DbParameter parameter0 = sqlcmd.CreateParameter();
					parameter0.ParameterName = item.GetName();
					parameter0.SourceColumn = fields.GetAt(index).GetName();
					parameter0.DbType = (DbType)item.GetDbType();

					// A newly created parameter has no value, so it starts as DBNull; the adapter
					// fills in each row's value from SourceColumn.
					if (parameter0.Value == null)
						parameter0.Value = System.DBNull.Value;
					
					sqlcmd.Parameters.Add(parameter0);
					// The DataTable column has the same name as SourceColumn, which is how the
					// adapter matches row values to parameters.
					internalData.Columns.Add(fields.GetAt(index).GetName());
				}

				// WHERE constants are added after the column parameters, so they are also last in
				// positional order.
				if (request.GetParsedStatement().GetWhere() != null)
				{
					ParameterMapper.Map(request, parameterInfo, null);
					AddWhereParameters(sqlcmd, internalData.Columns, request.GetParsedStatement().GetWhere());
				}
			}
			
			// Each command parameter at position i takes the value of ParameterInfo entry i, put
			// in the row column named by its SourceColumn.
			DataRow datarow = internalData.NewRow();
			
			for (int index = 0; index < sqlcmd.Parameters.Count; index++)
			{
				// DomainDateTime values become a TimeSpan for Time parameters and a DateTime for
				// DateTime parameters, the same conversions SetParameter makes.
				if (DbType.Time == sqlcmd.Parameters[index].DbType && (parameterInfo.GetAt(index).GetValue() is DomainDateTime))
				{
					datarow[sqlcmd.Parameters[index].SourceColumn] = new System.TimeSpan(((DomainDateTime)parameterInfo.GetAt(index).GetValue()).GetTime());
				}
				else if (DbType.DateTime == sqlcmd.Parameters[index].DbType && (parameterInfo.GetAt(index).GetValue() is DomainDateTime))
				{
					datarow[sqlcmd.Parameters[index].SourceColumn] = ((DomainDateTime)parameterInfo.GetAt(index).GetValue()).ToDateTime();
				}
				else
				{
					datarow[sqlcmd.Parameters[index].SourceColumn] = parameterInfo.GetAt(index).GetValue();
				}
			}
			
			// The row is added in the Added state, which is what makes the adapter run
			// InsertCommand for it.
			internalData.Rows.Add(datarow);
			internalRowCount++;
		}
		
		/// <summary>
		/// Must be called between batches that use different statements, since BindParameter only
		/// rebuilds the command when it has no parameters.
		/// </summary>
		public void ClearBatchedParameters()
		{
			internalData.Clear();
			adapter.InsertCommand.CommandText = null;
			adapter.InsertCommand.Parameters.Clear();
			// The bound values, the insert command and the columns added to internalData by
			// earlier binds are all reset, so the next first bind builds them again.
			internalData.Columns.Clear();
			internalRowCount = 0;
			internalBoundResult = null;
		}
		
		public int[] ExecuteBatchedParameters()
		{
			// The adapter runs InsertCommand once for every Added row in the table.
			adapter.Update(internalData);
			
			internalBoundResult = new int[internalRowCount];
			
			for (int index = 0; index < internalRowCount; index++)
			{
				// After a successful update the adapter accepts each row, leaving it Unchanged;
				// such a row reports 1 and any other row reports 0.
				if (internalData.Rows[index].RowState == DataRowState.Unchanged)
				{
					internalBoundResult[index] = 1;
				}
				else
				{
					internalBoundResult[index] = 0;
				}
			}
			
			return internalBoundResult;
		}
		
		/// <summary>
		/// Reads from the last batch result; it needs ExecuteBatchedParameters to have run and the
		/// index to be below the batch count.
		/// </summary>
		public int BatchedUpdateCountStatus(int index)
		{
			int result = internalBoundResult[index];
			return result;
		}
		
		public Exception BatchExceptionAt(int index)
		{
			Exception exception = null;
			
			return exception;
		}
		
		/// <summary>
		/// The count covers rows bound since the last clear, whether or not they have been
		/// executed.
		/// </summary>
		public int ObtainBatchCount()
		{
			int batchCount = internalRowCount;
			return batchCount;
		}
		
		public void SetConnectionProperty(string propertyName, string propertyValue)
		{
		}

		/// <summary>
		/// Creates one positional parameter on the command from a ParameterItem, mapping its
		/// direction and converting date and time values.
		/// </summary>
		private void SetParameter(DbCommand cmd, ParameterItem parameter)
		{
			ParameterDirection direction = ParameterDirection.Input;

			// Direction codes 0, 1 and 2 map to Input, Output and InputOutput; any other code
			// keeps Input.
			switch (parameter.GetDirection())
			{
				case 0:
					direction = ParameterDirection.Input;
					break;
				case 1:
					direction = ParameterDirection.Output;
					break;
				case 2:
					direction = ParameterDirection.InputOutput;
					break;
			}

			DbParameter p = cmd.CreateParameter();
			p.DbType = (DbType)parameter.GetDbType();
			p.Direction = direction;

			if (DbType.Time == p.DbType && (parameter.GetValue() is DomainDateTime))
			{
				p.Value = new System.TimeSpan(((DomainDateTime)parameter.GetValue()).GetTime());
			}
			else if (DbType.DateTime == p.DbType && (parameter.GetValue() is DomainDateTime))
			{
				p.Value = ((DomainDateTime)parameter.GetValue()).ToDateTime();
			}
			else
			{
				p.Value = parameter.GetValue();
			}
			
			// A null value is sent as DBNull.
			if (p.Value == null) p.Value = System.DBNull.Value;

			cmd.Parameters.Add(p);
		}
		
		/// <summary>
		/// Walks a WHERE tree and adds one parameter and one DataTable column for each comparison,
		/// taking the left side before the right for AND and OR nodes.
		/// </summary>
		private static void AddWhereParameters(DbCommand cmd, DataColumnCollection columns, SqlExpression expression)
		{
			if (expression is ComparisonExpression)
			{
				ComparisonExpression comparison = (ComparisonExpression)expression;
				// The cast assumes the compared value is a constant; other expression kinds are
				// not handled.
				ConstantValue constant = (ConstantValue)comparison.GetValue();
				DbParameter parameter = cmd.CreateParameter();
				string sourceColumn = comparison.GetColumnName();
				// A name already used by another column gets a numbered suffix: if ID and ID_1
				// exist, the new column is ID_2.
				for (int suffix = 1; columns.Contains(sourceColumn); suffix++)
					sourceColumn = comparison.GetColumnName() + "_" + suffix;
				parameter.SourceColumn = sourceColumn;
				parameter.ParameterName = constant.GetName();
				parameter.Value = constant.GetValue();
				parameter.DbType = (DbType)constant.GetDbType();

				if (parameter.Value == null)
					parameter.Value = System.DBNull.Value;

				cmd.Parameters.Add(parameter);
				columns.Add(parameter.SourceColumn);
			}
			else if (expression is LogicalExpression)
			{
				AddWhereParameters(cmd, columns, ((LogicalExpression)expression).GetLeft());
				AddWhereParameters(cmd, columns, ((LogicalExpression)expression).GetRight());
			}
		}
		
		/// <summary>
		/// Replaces each named parameter in the SQL with "?", keeping all text around it.
		/// </summary>
		private string RestoreParameters(string query)
		{
			Tokenizer lex = new Tokenizer(query);
			TextBuilder res = new TextBuilder();
			
			while(!lex.AtEnd())
			{
				try
				{
					Token current = lex.Next();
					int length;
					
					// When the token is a parameter, lex.Read() returns text ending in that token;
					// its length is cut off and "?" appended, so if Read gives "WHERE a = @p1" and
					// the token is "@p1", "WHERE a = ?" is written.
					if (current.IsParameter())
					{
						length = current.Text.Length;

						string sql = lex.Read();

						// A space is inserted only when the text built so far doesn't already end
						// with one.
						if (res.GetLength() > 0 && res.CharAt(res.GetLength() - 1) != ' ')
							res.Append(" ");
						
						res.Append(TextUtil.Substring(sql, 0, sql.Length - length));
						res.Append("?");
						
						lex.Skip();
					}					
				}
				catch (Exception e)
				{
					throw new GLException("Resolver", e.Message);
				}
			}
			
			// Text after the last parameter, or the whole query when there is none, is appended
			// once the tokenizer reaches the end.
			res.Append(lex.Read());
			query = res.ToString();

			return query;
		}

		/// <summary>
		/// Creates the writer on first use and reuses it; it follows the connection's metadata
		/// dialect when there is one, else the default.
		/// </summary>
		private QueryWriter GetQueryWriter()
		{
			if (queryWriter == null)
			{
				if (metadata != null)
					queryWriter = QueryWriter.Create(metadata);
				else
					queryWriter = QueryWriter.CreateDefault();
			}
			
			return queryWriter;
		}

		public MetadataTable[] GetMetadataTables(string catalog, string schema, string tablename, string[] tableTypes)
		{
			MetadataTable[] tables = new MetadataTable[0];
			if (dbConn != null)
			{
				// A single VIEW or TABLE type, in any case, filters the Tables query by the kind
				// codes V or T; no types, or any other list, returns every kind.
				if (tableTypes == null)
				{
					var tables0 = dbConn.GetSchema("Tables", new String[3] { schema, tablename, null });
					tables = MetadataProcessor.GetMetadataTables(tables0, this.catalog, this.schema);
				}
				else if (tableTypes.Length == 1 && string.Compare("VIEW", tableTypes[0], true) == 0)
				{
					var tables0 = dbConn.GetSchema("Tables", new String[3] { schema, tablename, "V" });
					tables = MetadataProcessor.GetMetadataTables(tables0, this.catalog, this.schema);
				}
				else if (tableTypes.Length == 1 && string.Compare("TABLE", tableTypes[0], true) == 0)
				{
					var tables0 = dbConn.GetSchema("Tables", new String[3] { schema, tablename, "T" });
					tables = MetadataProcessor.GetMetadataTables(tables0, this.catalog, this.schema);
				}
				else
				{
					var tables0 = dbConn.GetSchema("Tables", new String[3] { schema, tablename, null });
					tables = MetadataProcessor.GetMetadataTables(tables0, this.catalog, this.schema);
				}
			}
			
			return tables;
		}

		/// <summary>
		/// Always throws, as do GetUsers and GetForeignKeys below.
		/// </summary>
		public IResultSetBase GetCatalogs(string catalog)
		{
			throw new FeatureNotSupportedException(Localization.FormatString("The method '{0}' is not supported yet.", "GetRelationalCatalogs"));
		}

		public IResultSetBase GetUsers(string users)
		{
			throw new FeatureNotSupportedException(Localization.FormatString("The method '{0}' is not supported yet.", "GetRelationalUsers"));
		}


		/// <summary>
		/// Always returns null, not an empty array.
		/// </summary>
		public ConstraintColumnInfoItem[] GetUniqueConstraints(string catalog, string schema, string table)
		{
			ConstraintColumnInfoItem[] items = null;

			return items;
		}

		public ForeignKeyInfoItem[] GetForeignKeys(string catalog, string schema, string table, int keyType)
		{
			throw new FeatureNotSupportedException(Localization.FormatString("The method '{0}' is not supported yet.", "GetForeignKeys"));
		}
		
		/// <summary>
		/// The catalog is never changed; the call only writes a message to the log when the
		/// connection has one.
		/// </summary>
		public void ChangeCatalog(string catalog)
		{
			// catalog name hasn't been changed yet
			Log log = connection.GetLog();
			
			if (log != null)
			{
				log.WriteLog(2, "changeCatalog", Localization.FormatString("The method '{0}' is not supported yet.", "changeCatalog"));
			}
		}
	}
	#endregion

	#region "Statement Objects"

	/// <summary>
	/// Wraps an open DbDataReader, converting each column value according to a numeric column type
	/// code.
	/// </summary>
	class DriverResultSet : IResultSetBase
	{
		private ValueConverter valueConverter = null;

		private DbDataReader resultSet = null;
		private MetadataColumn[] columns = null;
		/// <summary>
		/// When set and non-empty, this text replaces every null character in string values.
		/// </summary>
		private string nullByteReplacementCharacters = null;

		public DriverResultSet(Connection conn, DbDataReader result)
		{
			resultSet = result;
			DataTable dt = resultSet.GetSchemaTable();

			nullByteReplacementCharacters = conn.GetArg("NullByteReplacementCharacter");

			// The cast needs a cConnection; another Connection type makes the constructor throw
			// InvalidCastException.
			valueConverter = ((cConnection)conn).GetValueConverter();
			columns = MetadataProcessor.SchemaTableGetColumns(conn, dt);
		}

		/// <summary>
		/// Moves to the next row; without a reader it reports no data.
		/// </summary>
		public bool Fetch()
		{
			if (resultSet != null) return resultSet.Read(); else return false;
		}
		
		public void QueryClose()
		{
			if (resultSet != null) resultSet.Close();
		}

		public IColumn[] GetColumns()
		{
			IColumn[] _columns = columns;
			return _columns;
		}

		public object GetColumnValue(int columnIndex)
		{
			// -99 matches none of the type codes below, so the value takes the generic GetValue
			// path.
			object value = GetColumnValue(columnIndex, -99);
			return value;
		}
		
		/// <summary>
		/// A database null returns null, not DBNull; other values are read with the typed getter
		/// matching columnType.
		/// </summary>
		public object GetColumnValue(int columnIndex, int columnType)
		{
			object val = DBNull.Value;
			
			if (resultSet.IsDBNull(columnIndex))
				return null;
			
			if (columnType == 16)
			{
				// The schema row for the column gives both its .NET type and the provider-specific
				// type, which together decide how a date or time is formatted.
				DataRow schemaRow = resultSet.GetSchemaTable().Rows[columnIndex];
				// Check provider type
				System.Type dbType=(System.Type)schemaRow["DataType"];
				if (dbType.Equals(typeof(System.DateTime)))
				{
					// With no provider-specific type column, DateTime is assumed, which matches
					// neither date type and leads to the string path.
					System.Type providerType=(System.Type)MetadataProcessor.ValueOrDefault(schemaRow, "ProviderSpecificDataType", typeof(System.DateTime));
					if (providerType.FullName.Equals("Teradata.Client.Provider.TdDate"))
					{
						// Date and timestamp values are wrapped in DomainDateTime with format
						// codes 1 and 0 and passed through the connection's value converter.
						DomainDateTime dd = new DomainDateTime(resultSet.GetDateTime(columnIndex));
						dd.Format(1);
						return valueConverter.ConvertDate(dd);
					}
					else if (providerType.FullName.Equals("Teradata.Client.Provider.TdTimestamp"))
					{
						DomainDateTime dd = new DomainDateTime(resultSet.GetDateTime(columnIndex));
						dd.Format(0);
						return valueConverter.ConvertDate(dd);
					}
				}
				else if (dbType.Equals(typeof(System.TimeSpan)))
				{
					System.Type providerType = (System.Type)MetadataProcessor.ValueOrDefault(schemaRow, "ProviderSpecificDataType", typeof(System.DateTime));
					if (providerType.FullName.Equals("Teradata.Client.Provider.TdTime"))
					{
						// A time value arrives as a TimeSpan; its ticks build the DomainDateTime,
						// given format code 2.
						DomainDateTime dd = new DomainDateTime(((System.TimeSpan)resultSet.GetValue(columnIndex)).Ticks);
						dd.Format(2);
						return valueConverter.ConvertDate(dd);
					}
				}
				
				// Any other value for this code is read as a string, with null characters
				// replaced.
				val = resultSet.GetString(columnIndex);
				if (val != null && !String.IsNullOrEmpty(nullByteReplacementCharacters)) 
					val = ((string)val).Replace("\0", nullByteReplacementCharacters);
			}
			else if (columnType == 3)
			{
				val = resultSet.GetBoolean(columnIndex);
			}
			else if (columnType == 5 || columnType == 6)
			{
				val = resultSet.GetDateTime(columnIndex);
			}
			else if (columnType == 17)
			{
				val = resultSet.GetValue(columnIndex);
			}
			else if (columnType == 7)
			{
				val = resultSet.GetDecimal(columnIndex);
			}
			else if (columnType == 8)
			{
				val = resultSet.GetDouble(columnIndex);
			}
			else if (columnType == 15)
			{
				val = resultSet.GetFloat(columnIndex);
			}
			else if (columnType == 10)
			{
				val = resultSet.GetInt16(columnIndex);
			}
			else if (columnType == 11)
			{
				val = resultSet.GetInt32(columnIndex);
			}
			else if (columnType == 12)
			{
				val = resultSet.GetInt64(columnIndex);
			}
			else if (columnType == 18)
			{
				val = resultSet.GetInt32(columnIndex);
			}
			else if (columnType == 19)
			{
				val = resultSet.GetInt64(columnIndex);
			}
			else if (columnType == 2)
			{
				val = resultSet.GetByte(columnIndex);
			}
			else
			{
				// Codes not listed are read untyped; only string results get the null-character
				// replacement.
				val = resultSet.GetValue(columnIndex);
				if (val != null && val is String && !String.IsNullOrEmpty(nullByteReplacementCharacters))
					val = ((string)val).Replace("\0", nullByteReplacementCharacters);
			}
			return val;
		}

		public int GetColumnCount()
		{
			int columnCount = resultSet.FieldCount;
			return columnCount;
		}
		
		/// <summary>
		/// Gives the reader's RecordsAffected, which providers typically report as -1 for a SELECT.
		/// </summary>
		public int GetRowCount()
		{
			if (resultSet != null)
				return resultSet.RecordsAffected;
			return 0;
		}
	}

	/// <summary>
	/// Result of a non-query: it has no rows, and GetRowCount returns the affected-row count it was
	/// given.
	/// </summary>
	sealed class DriverUpdateResultSet : IResultSetBase
	{
		int result = 0;

		public DriverUpdateResultSet(int result)
		{
			this.result = result;
		}

		public bool Fetch()
		{
			bool dataAvailable = false;
			return dataAvailable;
		}
		
		public void QueryClose()
		{
			// Nothing to close
		}
		
		public int GetRowCount()
		{
			return result;
		}
	}
	#endregion

	#region "DriverMetadata"
	class DriverMetadata : Metadata
	{
		/// <summary>
		/// The first two arguments are the identifier quoting pattern and the parameter naming
		/// pattern.
		/// </summary>
		private static SyntaxOptions syntax = new SyntaxOptions("\"{0}\"", "@{0}", false, true, false, false, false);

		public DriverMetadata() : base()
		{
		}
		
		public override SyntaxOptions GetSyntax()
		{
			SyntaxOptions options = syntax;
			return options;
		}
		
		/// <summary>
		/// Quotes owner and name separately and joins them with a dot; owner sales and name orders
		/// give "sales"."orders", and an empty owner gives "orders".
		/// </summary>
		public override string GetQuotedName(QualifiedName name)
		{
			TextBuilder quoteString = new TextBuilder();
			string owner = name.GetOwner();
			
			if (!Localization.IsEmpty(owner))
			{
				quoteString.Append("\"");
				quoteString.Append(name.GetOwner());
				quoteString.Append("\"");
			}
			
			string objectName = name.GetName();
			
			if (!Localization.IsEmpty(objectName))
			{
				if (quoteString.GetLength() > 0)
					quoteString.Append(".");
				
				quoteString.Append("\"");
				quoteString.Append(name.GetName());
				quoteString.Append("\"");
			}
			
			return quoteString.ToString();
		}
		
		/// <summary>
		/// Gives "&lt;&gt;" for NotEqual and null for every other operator or a null comparison.
		/// </summary>
		public override string GetComparisonOperator(ComparisonExpression comparison)
		{
			if (comparison == null)
				return null;
			
			if (comparison.GetOperator() == ComparisonOperator.NotEqual)
				return "<>";
			
			return null;
		}
	}
	#endregion
	
	#region "Function Converters"
	/// <summary>
	/// Renames TRUNCATE calls to TRUNC, keeping the arguments.
	/// </summary>
	sealed class TruncateConverter : FunctionConverterBase, IFunctionConverter
	{
		private static readonly string FunctionName = "TRUNCATE";
		private static readonly string TargetName = "TRUNC";

		public SqlExpression Convert(SqlNode node)
		{
			ItemCollection<SqlExpression> arguments = ((FunctionCall)node).GetArguments();
			
			// Only the two-argument form is rewritten; other argument counts leave the call
			// unchanged.
			if (arguments != null && arguments.Length() == 2)
				return FunctionConverterBase.CreateFunction(TargetName, arguments, (FunctionCall)node);
			
			return node;
		}

		public bool CanConvert(SqlNode node)
		{
			bool convertible = FunctionConverterBase.IsFunction(FunctionName, node);
			return convertible;
		}
	}
	
	/// <summary>
	/// Rewrites TIMESTAMPADD(unit, amount, value) as an interval added to the value.
	/// </summary>
	sealed class TimestampAddConverter : FunctionConverterBase, IFunctionConverter
	{
		private static readonly string FunctionName = "TIMESTAMPADD";
		private static string[] Units = new string[] { "SQL_TSI_YEAR", "SQL_TSI_QUARTER", "SQL_TSI_MONTH", "SQL_TSI_WEEK", "SQL_TSI_DAY", "SQL_TSI_HOUR", "SQL_TSI_MINUTE", "SQL_TSI_SECOND" };

		public SqlExpression Convert(SqlNode node)
		{
			ItemCollection<SqlExpression> arguments = ((FunctionCall)node).GetArguments();
			
			if (arguments == null || arguments.Length() != 3)
				return node;
			
			// A unit that is not an identifier stays empty, and GetUnit then throws.
			string unit = "";
			if (arguments.GetAt(0) is IdentifierExpression)
				unit = ((IdentifierExpression)arguments.GetAt(0)).GetName();
			
			// An amount that is not a constant becomes 0.
			int amount = 0;
			if (arguments.GetAt(1).IsConstant())
				amount = arguments.GetAt(1).GetConstant().ToInt32(0);
			
			// TIMESTAMPADD(SQL_TSI_DAY, 3, col) becomes an interval whose first flag is true, with
			// value "3" and unit Day, added to col; an amount of -2 gives false and "-2".
			IntervalExpression interval = new IntervalExpression(
				amount > 0,
				new ConstantValue(ConstantKind.Integer, Localization.FormatInteger(amount)),
				new IntervalQualifier(GetUnit(unit), new FieldPrecision[0]),
				null);
			
			return FunctionConverterBase.CreateBinary(ArithmeticOperator.Add, interval, arguments.GetAt(2), (FunctionCall)node);
		}

		public bool CanConvert(SqlNode node)
		{
			bool convertible = FunctionConverterBase.IsFunction(FunctionName, node);
			return convertible;
		}
		
		/// <summary>
		/// Matches the unit against the eight names in Units, from year down to second.
		/// </summary>
		private DateTimeUnit GetUnit(string unit)
		{
			if (Localization.StringEquals(unit, Units[0])) return DateTimeUnit.Year;
			if (Localization.StringEquals(unit, Units[1])) return DateTimeUnit.Quarter;
			if (Localization.StringEquals(unit, Units[2])) return DateTimeUnit.Month;
			if (Localization.StringEquals(unit, Units[3])) return DateTimeUnit.Week;
			if (Localization.StringEquals(unit, Units[4])) return DateTimeUnit.Day;
			if (Localization.StringEquals(unit, Units[5])) return DateTimeUnit.Hour;
			if (Localization.StringEquals(unit, Units[6])) return DateTimeUnit.Minute;
			if (Localization.StringEquals(unit, Units[7])) return DateTimeUnit.Second;
			
			// Any other unit name throws, so the conversion stops instead of producing SQL.
			throw new GLException("ImpalaFunctionConverter", "Unsupported date unit");
		}
	}
	#endregion
}
