using System;
using System.Data;
using System.Collections;
namespace QueryEngine
{



///<summary>
/// Implements the insert command operation.
///</summary>
internal class InsertCommand: QueryCommandBase
{
	
	///<summary>
	///  Gets or sets the type of insert command for the current batch.
	///</summary>
	protected internal 
	int
	
	 
	batchMode;
	
	///<summary>
	///  The connection option that selects the insert mode.
	///</summary>
	protected internal 
	ConnectionOption
	
	 
	BatchOption;
	
	///<summary>
	///  The cached metadata of the target columns.
	///</summary>
	protected internal 
	IColumnInfo[] CachedColumns;
	
	///<summary>
	///  Gets or sets whether the parameters of a row are cleared once the row 
	///  has been queued.
	///</summary>
	protected internal 
	bool
	
	 
	ReuseParameters = 
	false;
	
	///<summary>
	///  The cached sequence value.
	///</summary>
	protected internal 
	int
	
	 
	SequenceValue = 0;
	
	///<summary>
	///  Gets or sets whether the column metadata is built from the statement 
	///  when it cannot be read from the data source.
	///</summary>
	protected internal 
	bool
	
	 
	UseColumnFallback = 
	false;
	
	///<summary>
	///  
	///  Initializes a new instance of the InsertCommand class.
	///</summary>
	public 
	
	 
	InsertCommand() 
	{
		batchMode = 0;
		BatchOption = 
		ConnectionOption.InsertMode
		
		;
	}
	
	///<summary>
	///  
	///  Refreshes the result name and reads the insert options of the connection.
	///</summary>
	public 
	override 
	void 
	RefreshResultName()
	{
		
		base.RefreshResultName();
		
		UseColumnFallback = 
		Connection.GetOptionBool(
		ConnectionOption.InferInsertColumns
		
		,
		false
		);
		
		string[] hints 
		= 
		Connection.GetOptionListOrDefault(
		ConnectionOption.ProviderHints
		
		, 
		null
		);
		
		
		// The hint list being null is left to StringUtil.AH. ReuseParameters is only ever turned
		// on here, never back off.
		bool noPrebuild 
		= !
		StringUtil.AH(hints, 
		"PreBuildBatchParameters"
		);
		
		
		if (!noPrebuild) {
			ReuseParameters = 
			true;
			
		}
		
	}
	
	///<summary>
	///  
	///  Closes the command.
	///</summary>
	public 
	override 
	void 
	Release()
	{
		
		BulkRowsTable resultsTable;
		
		TableInfo table;
		
		
		bool skip 
		= !
		this
		.
		HasConnection();
		
		
		if (!skip) {
			
			skip = 
			!UseStatementCache;
			
			if (!skip) {
				
				resultsTable = 
				Connection.GetTransactionHelper();
				
				table = 
				this
				.
				GetConnectionHandle();
				
				
				// The staging table is dropped only when it still exists, so calling this after
				// ExecuteStatement has already dropped it does nothing.
				skip = 
				table == 
				null 
				|| !resultsTable.TableExists(table);
				
				
				if (!skip) {
					resultsTable.DropTable(table);
					
				}
				
			}
			
		}
		
		base.Release();
		
	}
	
	///<summary>
	///  
	///  Executes the insert command in the selected mode.
	///</summary>
	///<returns>
	///  
	///  The resulting <see cref="DataReader" />.
	///</returns>
	protected internal 
	override 
	DataReader 
	ExecuteCore()
	{
		
		DataReader result;
		
		
		// Mode values: 0 runs as one statement, 1 stages rows in a table, 3 uses the batch
		// executor, and anything else runs one statement per row.
		bool skip 
		= !(
		batchMode 
		== 
		0
		);
		
		
		if (!skip) {
			result = 
			this
			.
			ExecuteStatement();
			
		} else {
			
			skip = 
			!(
			batchMode 
			== 
			1
			);
			
			if (!skip) {
				result = 
				ExecuteBulkInsert();
				
			} else {
				
				skip = 
				!(
				batchMode 
				== 
				3
				);
				
				if (!skip) {
					result = 
					this
					.
					ExecuteBatchManagerInsert();
					
				} else {
					result = 
					this
					.
					ExecuteMultipleInsert();
					
				}
				
			}
			
		}
		
		return result;
		
	}
	
	///<summary>
	///  
	///  Executes the insert command.
	///</summary>
	///<returns>
	///  
	///  An implementation of a data container.
	///</returns>
	protected internal 
	
	
	DataReader ExecuteStatement() 
	{
		
		IExecutionSource factory;
		
		factory = 
		this
		.
		GetCommandFactory();
		
		DataReader reader;
		
		DbRequest request;
		
		BulkRowsTable resultsTable;
		
		int columnCount;
		
		JsonArray row;
		
		TableInfo table;
		
		DataReader result;
		
		bool skip;
		
		try {
			try {
				
				skip = 
				base.Statement == 
				null 
				|| PreparedHandle == 
				null;
				
				
				if (!skip) {
					reader = 
					factory.lu(base.Statement, Parameters, base.ExecutionMode)
					;
					
				} else {
					QualifiedName = 
					GetResultName();
					
					request = 
					new DbRequest(
					CurrentQuery
					, 
					Position
					, 
					(string)null, 
					GetTag()
					);
					
					
					base.Statement = 
					CreateStatement(factory, request);
					
					
					reader = 
					factory.lu(base.Statement, Parameters, base.ExecutionMode)
					;
					
				}
				
			} catch (System.Exception ex) {
				
				skip = 
				!Connection.GetBoolOption(
				"UpdateLastResultInfo"
				, 
				false
				);
				
				
				if (!skip) {
					
					skip = 
					this
					.
					HasConnection();
					
					
					if (!skip) {
						resultsTable = 
						Connection.GetTransactionHelper();
						
						
						PreEvaluate();
						
						columnCount = 
						resultsTable.GetResultInfoColumns().CountItems();
						
						
						row = 
						new JsonArray();
						
						row.Add(
						(object)"false"
						);
						
						row.Add(
						(object)null
						);
						
						row.Add(
						(object)StringUtil.jE(ex)
						);
						
						row.Add(
						(object)null
						);
						
						row.Add(
						(object)"0"
						);
						
						// The row is padded with nulls up to the table's column count, so the
						// failure row always has the same width as the result-info table.
						while (row.Y() < columnCount) {
							row.Add(
							(object)null
							);
						}
						
						resultsTable.UpdateRows(
						BulkRowsTable
						.
						ResultInfoTable
						, 
						row);
						
					}
					
				}
				
				// The original exception is rethrown after the failure row is recorded, so callers
				// still see the error.
				throw;
				
			}
			
		} finally {
			
			// Cleanup of the source-table staging runs in finally, so it happens whether execution
			// succeeded or threw.
			skip = 
			!UseStatementCache 
			|| !
			this
			.
			HasConnection();
			
			
			if (!skip) {
				resultsTable = 
				Connection.GetTransactionHelper();
				
				table = 
				this
				.
				GetConnectionHandle();
				
				
				skip = 
				table == 
				null 
				|| !resultsTable.TableExists(table);
				
				
				if (!skip) {
					resultsTable.DropTable(table);
					
				}
				
			}
			
		}
		
		try {
			
			this
			.
			InvalidateCache();
			
			result = reader;
			
		} catch (System.Exception) {
			
			// If invalidating the cache throws, the already-open reader is closed before
			// rethrowing so it is not leaked. Errors from Close are swallowed so they cannot hide
			// the first exception.
			skip = 
			reader == 
			null;
			
			
			if (!skip) {
				try {
					
					reader.Close();
					
				} catch (System.Exception) {
				}
				
			}
			
			throw;
			
		}
		
		return result;
		
	}
	
	///<summary>
	///  
	///  Clears the result information and tracks the execution.
	///</summary>
	protected internal 
	override 
	void 
	TrackExecution()
	{
		
		bool skip 
		= !
		this
		.
		HasConnection();
		
		
		if (!skip) {
			
			PreEvaluate();
			
		}
		
		base.TrackExecution();
		
	}
	
	///<summary>
	///  
	///  Executes the pre-operations before the insert command is executed.
	///</summary>
	protected internal 
	override 
	void 
	PrepareQuery()
	{
		
		
		// When GetAutoCommitSetting is true, every preparation step is skipped and batchMode keeps
		// its previous value.
		bool skip 
		= 
		Connection.GetAutoCommitSetting();
		
		
		if (!skip) {
			
			ApplyBindings();
			
			
			skip = 
			!RewriteQuery();
			
			
			if (!skip) {
				QualifiedName = 
				GetResultName();
				
			}
			
			skip = 
			!AutoClose;
			
			
			if (!skip) {
				ValidateNotView();
				
			}
			
			skip = 
			!Connection.GetOptionBool(
			ConnectionOption.CheckReadOnlyColumns
			
			, 
			false
			);
			
			
			if (!skip) {
				
				// Read-only and type checks need the cached target metadata, so they run after the
				// result name is refreshed by the rewrite.
				ValidateReadOnlyColumns(
				CurrentQuery.z(), MapParameterValues(
				GetBinder()
				)
				)
				
				;
				
			}
			
			skip = 
			!Connection.GetOptionBool(
			ConnectionOption.CheckColumnTypes
			
			, 
			false
			);
			
			
			if (!skip) {
				
				ValidateColumnTypes(
				CurrentQuery.z(), MapParameterValues(
				GetBinder()
				)
				)
				;
				
			}
			
			batchMode = 
			DetermineBatchMode();
			
		}
		
	}
	
	///<summary>
	///  
	///  Validates the insert command before it is executed.
	///</summary>
	protected internal 
	override 
	void 
	ValidateQuery()
	{
		
		base.ValidateQuery();
		
		// A read-only data source rejects inserts unless GetAutoCommitSetting is true.
		bool allowed 
		= !
		Connection.GetBoolOption(
		"readonly"
		, 
		false
		) || 
		Connection.GetAutoCommitSetting()
		;
		
		
		if (!allowed) {
			
			throw ErrorFactory2.g(
			"ExecuteException", 
			"The read-only data source supports only SELECT queries."
			, new object[0]);
			
		}
		
		allowed = 
		!CacheEnabled 
		|| 
		Connection.HasProviderFlag(
		ProviderFeature
		.
		L
		) 
		|| 
		CurrentQuery.z() == 
		null
		;
		
		
		if (!allowed) {
			
			string code 
			= 
			"InsertStatement";
			
			string message 
			= 
			"The provider does not allow the \"{0}\" operation."
			;
			
			object[] arguments = 
			new object[1];
			
			arguments[0] = 
			"INSERT"
			;
			
			throw ErrorFactory2.g(
			code, 
			message, 
			arguments);
			
		}
		
		allowed = 
		Connection.GetAutoCommitSetting();
		
		
		if (!allowed) {
			
			// With GetAutoCommitSetting false, a source-table insert is only allowed when it uses
			// the bulk strategy.
			allowed = 
			!
			this
			.
			HasConnection() 
			|| 
			this
			.
			IsBulkInsert()
			;
			
			
			if (!allowed) {
				
				throw ErrorFactory2.g(
				""
				, 
				ErrorFactory2.x(
				"Batch operations are not supported."
				, new object[0]), new object[0]);
				
			}
			
		}
		
	}
	
	///<summary>
	///  
	///  Override the UpdateLastResultInfo to continue to give Prepare the result 
	///  information.
	///</summary>
	///<param name="reader">
	///  
	///  The given DataReader instance.
	///</param>
	///<returns>
	///  
	///  New DataReader instance.
	///</returns>
	protected internal 
	override 
	DataReader WrapResult(DataReader reader)
	{
		
		
		reader = 
		base.WrapResult(
		reader)
		;
		
		IdentityLog identityLog 
		= 
		Connection.GetSchemaLoader();
		
		
		identityLog.Q(
		QualifiedName
		, 
		CurrentQuery
		, 
		reader)
		;
		
		
		bool skip 
		= !
		Connection.GetBoolOption(
		"UpdateLastResultInfo"
		, 
		false
		);
		
		
		if (!skip) {
			
			skip = 
			this
			.
			HasConnection();
			
			
			if (!skip) {
				
				PreEvaluate();
				
				BulkRowsTable resultsTable = 
				Connection.GetTransactionHelper();
				
				ItemList<
				IDocumentNode
				> entries = 
				identityLog.W();
				
				for (int index = 0; index < entries.CountItems(); index ++) {
					IDocumentNode entry 
					= entries.GetAt(index);
					
					JsonArray row 
					= 
					new JsonArray();
					
					row.Add(
					(object)"true"
					);
					
					row.Add(
					(object)null
					);
					
					row.Add(
					(object)null
					);
					
					row.Add(
					(object)null
					);
					
					row.Add(
					(object)string.Concat((object)identityLog.S()
					));
					
					ItemList<IColumnInfo> columns 
					= resultsTable.GetResultInfoColumns();
					
					// The first five cells are fixed: success flag, two empty cells, another empty
					// cell and the identity value. The rest are filled by name from the entry,
					// starting at column index 5 to match that layout.
					for (int column = 5; column < columns.CountItems(); column ++) {
						row.Add(
						(object)entry.Gq(
						columns.GetAt(column).mf())
						);
						
					}
					
					resultsTable.UpdateRows(
					BulkRowsTable
					.
					ResultInfoTable
					, 
					row);
					
				}
				
			}
			
		}
		
		
		int rowCount;try {
			
			rowCount = 
			reader.RowCount();
		}
		finally {
			
			reader.Close();
			
		}
		
		// The inner reader is closed once its row count has been taken. The caller gets a new
		// result that holds only that count.
		DataReader result = 
		(new QueryBuilder
		(
		Connection
		, null
		)
		).x(
		rowCount
		).
		R();
		
		return result;
		
	}
	
	///<summary>
	///  Rewrites the query and applies the column filters.
	///</summary>
	///<returns>
	///  <para>
	///    True if the query was changed, false otherwise.
	///  </para>
	///</returns>
	public 
	override 
	
	
	bool RewriteQuery() 
	{
		QueryRewriter rewriter;

		string[] filters;

		ColumnFilter2 filter;

		bool result;
		
		bool skip 
		= 
		Connection.GetAutoCommitSetting();
		
		
		if (!skip) {
			
			rewriter = 
			new QueryRewriter
			(
			Connection
			);
			
			
			skip = 
			!
			Connection.GetBoolOption(
			"AllowNormalizeBitAsBool"
			, 
			false
			);
			
			
			if (!skip) {
				
				rewriter.SetColumns(
				MapParameterValues(
				GetBinder()
				)
				)
				;
				
			}
			
			skip = 
			!rewriter.VisitNode(
			CurrentQuery
			)
			;
			
			
			if (!skip) {
				ReplaceQuery(
				CurrentQuery
				);
				
			}
			
		}
		
		filters = 
		SupportsNamedParameters() ? 
		(string[])Session.GetOptionObject(
		ConnectionOption.ColumnFilters
		) : 
		ColumnFilter2.epx
		;
		
		
		filter = 
		ColumnFilter2.KX(
		filters)
		;
		
		this
		.
		WriteQueryColumns(
		CurrentQuery
		, 
		filter
		);
		
		
		// The result is true if either the column filter or the base rewrite changed the query.
		// The connection-level rewrite above does not feed into this value.
		bool changed = 
		filter.vu();
		
		
		changed |= 
		base.RewriteQuery();
		
		
		bool rewritten = 
		changed;
		
		
		result = 
		rewritten;
		
		return result;
		
	}
	
	///<summary>
	///  Checks whether the insert command reads its values from a source table.
	///</summary>
	///<returns>
	///  True if the statement has a source table.
	///</returns>
	protected internal 
	virtual 
	
	
	bool HasConnection() 
	{
		bool result 
		= 
		CurrentQuery != 
		null
		 
		&& 
		CurrentQuery.z() != 
		null
		 
		&& 
		CurrentQuery.z().H() != 
		null;
		
		return result;
		
	}
	
	///<summary>
	///  Gets the source table of the statement.
	///</summary>
	///<returns>
	///  
	///  The source table, or null if there is none.
	///</returns>
	protected internal 
	virtual 
	
	
	TableInfo GetConnectionHandle() 
	{
		ColumnSet source ;

		TableInfo result;
		
		
		bool skip 
		= 
		CurrentQuery == 
		null
		 
		|| 
		CurrentQuery.z() == 
		null
		 
		|| 
		CurrentQuery.z().H() == 
		null
		;
		
		
		if (!skip) {
			
			source = 
			CurrentQuery.z().H();
			
			result = 
			source.fu();
			
		} else {
			result = 
			null;
			
		}
		
		return result;
		
	}
	
	///<summary>
	///  
	///  Checks if the driver uses the "GENERAL" type of insert command.
	///</summary>
	///<returns>
	///  
	///  True if the insert command uses the "GENERAL" type.
	///</returns>
	protected internal 
	virtual 
	bool IsBulkInsert() 
	{
		bool result 
		= 
		StringUtil.Ay(
		"General"
		, 
		Connection.GetOptionText(
		ConnectionOption.InsertStrategy
		)
		) || 
		StringUtil.AH(
		Connection.GetQueryOptions(
		CurrentQuery.U()), 
		"BULK_INSERT"
		)
		;
		
		return result;
		
	}
	
	///<summary>
	///  Creates an insert string using the base query
	///</summary>
	///<param name="columns">
	///  Column List from SELECT
	///</param>
	///<param name="metadata">
	///  Column Metadata array from
	///</param>
	///<returns>
	///  Insert Statement
	///</returns>
	protected internal 
	virtual 
	string BuildInsertSelectSql(NodeList<Expression> columns, IColumnInfo[] metadata)
	{
		SqlDialect dialect = SqlDialect.U();
		
		string columnList = dialect.mm(
		columns)
		;
		
		SqlBuilder sql = 
		new SqlBuilder();
		
		sql.Py(
		"INSERT INTO "
		).
		Py(dialect.mI(
		QualifiedName)
		).
		Py(" (").
		Py(columnList).
		Py(") ").
		Py(
		"SELECT "
		).
		Py(columnList).
		Py(
		" FROM " + dialect.mI(IdentifierValidator.k(QualifiedName)))
		;
		
		string result 
		= sql.ToString
		()
		;
		
		
		return result;
		
	}
	
	///<summary>
	///  Gets the type of insert command.
	///</summary>
	///<returns>
	///  The type of insert command.
	///</returns>
	protected internal 
	
	
	int DetermineBatchMode() 
	{
		int mode;

		string option;

		int result;
		
		bool skip 
		= !
		this
		.
		HasConnection();
		
		
		// A statement that reads from a source table always runs as a single statement.
		if (!skip) {
			result = 
			0;
			
		} else {
			
			mode = 
			this
			.
			ResolveBatchMode(
			GetBinder()
			, 
			CurrentQuery
			.
			U()
			)
			;
			
			
			// The result is 0 when the resolved mode is 0 and BatchOption is not the default insert
			// option. Otherwise the text of BatchOption overrides the resolved mode. An empty or
			// unrecognised value keeps the resolved mode.
			skip = 
			mode != 
			0 
			|| BatchOption == 
			ConnectionOption.InsertMode
			;
			
			
			if (!skip) {
				result = 
				0;
				
			} else {
				
				option = 
				Connection.GetOptionText(
				BatchOption);
				
				
				skip = 
				StringUtil.wF(
				option);
				
				
				if (!skip) {
					
					skip = 
					!StringUtil.Ay(option, 
					"NONE"
					)
					;
					
					
					if (!skip) {
						
						mode = 
						0
						;
						
					} else {
						
						skip = 
						!StringUtil.Ay(option, 
						"BULK"
						)
						;
						
						
						if (!skip) {
							
							mode = 
							1
							;
							
						} else {
							
							skip = 
							!StringUtil.Ay(option, 
							"MULTIPLE"
							)
							;
							
							
							if (!skip) {
								
								mode = 
								2
								;
								
							} else {
								
								skip = 
								!StringUtil.Ay(option, 
								"BATCH_MANAGER"
								)
								;
								
								
								if (!skip) {
									mode = 
									3
									;
									
								}
								
							}
							
						}
						
					}
					
				}
				
				result = mode;
				
			}
			
		}
		
		return result;
		
	}
	
	///<summary>
	///  
	///  Resolves the type of insert command from the statement.
	///</summary>
	///<param name="source">
	///  The connection source.
	///</param>
	///<param name="node">
	///  The statement node.
	///</param>
	///<returns>
	///  
	///  An integer number that specifies the type of insert command.
	///</returns>
	protected internal 
	virtual 
	
	
	int ResolveBatchMode
	(
	IConnectionSource source
	, 
	DbObject node
	) 
	{
		
		InsertSelect insert;

		NodeList<Expr[]> rows;

		int result;
		
		bool skip 
		= !(node 
		is 
		InsertSelect
		)
		;
		
		
		if (!skip) {
			
			insert = 
			(InsertSelect)(object)node;
			
			
			rows = 
			insert.Y();
			
			
			// A statement with at most one row always runs as a single statement. Only multi-row
			// statements choose between batch manager (3), bulk (1) and per-row (2) insertion.
			skip = 
			rows.fv() 
			> 1;
			
			
			if (!skip) {
				result = 
				0;
				
			} else {
				
				skip = 
				!StringUtil.Ay(
				"General"
				, 
				Connection.GetOptionText(
				ConnectionOption.InsertStrategy
				))
				;
				
				
				if (!skip) {
					result = 
					3;
					
				} else {
					skip = 
					!this.IsBulkInsert();
					
					if (!skip) {
						result = 
						1;
						
					} else {
						result = 
						2;
						
					}
					
				}
				
			}
			
		} else {
			result = 
			0;
			
		}
		
		return result;
		
	}
	
	///<summary>
	///  
	///  Throws an exception when the target of the insert command is a view.
	///</summary>
	protected internal 
	
	
	void ValidateNotView() 
	{
		ITableEntry[] entries;

		bool skip 
		= !
		Connection.GetOptionFlag(
		ConnectionOption.AllowViewUpdates);
		
		
		if (!skip) {
			
		} else {
			
			skip = 
			QualifiedName == 
			null;
			
			
			if (!skip) {
				entries = 
				ResolveTableSpec(GetBinder());
				
				skip = 
				entries == 
				null 
				|| !(entries.Length > 
				0
				);
				
				
				// Any non-empty result from the lookup is treated as meaning the target is a view.
				// Nothing is checked when view updates are allowed or when no result name is set.
				if (!skip) {
					throw ErrorFactory2.g("Statement", 
					"Views cannot be inserted, updated or deleted.", 
					new object[0]);
					
				}
				
			}
			
		}
		
	}

	///<summary>
	///  Gets the sequence value, reading it once from the connection.
	///</summary>
	///<returns>
	///  The sequence value.
	///</returns>
	protected internal 
	virtual 
	
	
	int GetSequenceValue() 
	{
		
		int result;
		
		// Zero means not yet read. If the connection returns 0, it will be asked again on every
		// call.
		bool skip 
		= !(
		SequenceValue 
		== 
		0
		);
		
		
		if (!skip) {
			
			SequenceValue = 
			BatchLogger.U(
			Connection, 
			1
			);
			
		}
		
		result = 
		SequenceValue;
		
		return result;
		
	}
	
	///<summary>
	///  
	///  Gets the metadata of the target columns to insert values to.
	///</summary>
	///<param name="source">
	///  
	///  The connection source.
	///</param>
	///<returns>
	///  
	///  An IColumnInfo array.
	///</returns>
	protected internal 
	override 
	IColumnInfo[] MapParameterValues(IConnectionSource source)
	{
		
		IColumnInfo[] result;
		
		
		// Metadata is read from the data source once per command and then reused, including by the
		// validation steps in PrepareQuery.
		bool skip 
		= !(
		CachedColumns == 
		null
		)
		;
		
		
		if (!skip) {
			CachedColumns = source.GetTableRows(
			QualifiedName
			.
			I()
			, 
			QualifiedName
			.
			V()
			, 
			QualifiedName
			.
			A()
			);
			
		}
		
		result = CachedColumns;
		
		return result;
		
	}
	
	///<summary>
	///  Executes the given statement with the given parameters.
	///</summary>
	///<param name="statement">
	///  The statement to execute.
	///</param>
	///<param name="parameters">
	///  The insert data.
	///</param>
	///<returns>
	///  The DataReader instance.
	///</returns>
	protected internal 
	
	
	DataReader ExecuteSql
	(
	CommandParameter statement
	, 
	ExecutionContext parameters
	) 
	{
		
		DbObject node = 
		statement.U();
		
		statement = 
		CommandParameter
		.
		A(
		SqlDialect.U().mt(
		node));
		
		this
		.
		BuildSelectColumns(
		statement)
		;
		
		IExecutionSource factory;

		DbRequest request;

		DataReader result;
		
		
		// Parameters are bound only when at least one is present. Null or empty contexts execute
		// the statement as is.
		bool skip 
		= 
		parameters == 
		null 
		|| !(
		parameters.fv() 
		> 
		0);
		
		
		if (!skip) {
			
			this
			.
			BindParameters(
			statement, 
			parameters, 
			Session.GetDefaultNames());
			
		}
		
		factory = 
		this
		.
		GetCommandFactory();
		
		
		request = 
		new DbRequest
		(
		statement, 
		GetPosition
		()
		, 
		(string)null, 
		(string)null
		)
		;
		
		
		base.Statement = 
		CreateStatement(factory, request);
		
		
		result = 
		factory.lu(
		base.Statement, 
		parameters, 
		GetFlags()
		);
		
		return result;
		
	}

	///<summary>
	///  Clears the result info.
	///</summary>
	protected internal 
	void PreEvaluate() 
	{
		
		BulkRowsTable resultsTable = 
		Connection.GetTransactionHelper();
		
		
		bool skip 
		= !
		resultsTable.TableExists(
		BulkRowsTable
		.
		ResultInfoTable
		)
		;
		
		
		if (!skip) {
			
			resultsTable.ClearRows(
			BulkRowsTable
			.
			ResultInfoTable
			)
			;
			
		} else {
			resultsTable.CreateResultsTable();
			
		}
		
	}
	
	///<summary>
	///  
	///  Executes the given statement and counts the rows that were inserted 
	///  successfully.
	///</summary>
	///<param name="statement">
	///  The statement to execute.
	///</param>
	///<param name="parameters">
	///  The insert data.
	///</param>
	///<returns>
	///  The DataReader instance.
	///</returns>
	protected internal 
	
	
	DataReader ExecuteWithRowCount
	(
	CommandParameter statement
	, 
	ExecutionContext parameters
	) 
	{
		// The result-info table is cleared (or created) first, so the rows read below come only
		// from this execution.
		PreEvaluate();
		
		ExecuteSql(
		statement, parameters).Close();
		
		BulkRowsTable resultsTable;

		DataReaderBase reader;

		DataReader result;
		
		resultsTable = 
		Connection.GetTransactionHelper();
		
		
		reader = 
		resultsTable.OpenReader(
		BulkRowsTable
		.
		ResultInfoTable
		)
		;
		
		try {
		int affected = 
		0;
		
		int successOrdinal = 
		reader.GetOrdinal(
		"Success"
		);
		
		int rowsOrdinal = 
		reader.GetOrdinal(
		"AffectedRows"
		);
		
		
		while (reader.MoveNext()) {
			
			int rows = 
			StringUtil.Aq(
			reader.GetText(
			rowsOrdinal), 
			1);
			
			
			bool success = 
			StringUtil.Ax(
			reader.GetText(
			successOrdinal), 
			false)
			;
			
			
			// Only rows marked as successful add to the total. A success row whose AffectedRows is
			// zero, negative or missing still counts as one, because the parse falls back to 1 and
			// the sum uses at least 1. For example, success rows with counts "3", "0" and "" give
			// 3 + 1 + 1 = 5.
			if (success) {
				affected += 
				rows > 
				0 ? rows : 
				1;
				
			}
			
		}
		
		result = (new QueryBuilder
		(
		Connection
		, null
		)
		).x(
		affected
		).R();
		} finally {
			reader.Release();
		}
		
		return result;
		
	}
	///<summary>
	///  Gets the table entries of the target table.
	///</summary>
	///<param name="source">
	///  The connection source.
	///</param>
	///<returns>
	///  The ITableEntry array.
	///</returns>
	protected internal 
	
	
	ITableEntry[] ResolveTableSpec(IConnectionSource source) 
	{
		
		string catalog;

		string schema;

		ITableEntry[] result;
		
		
		bool skip 
		= !(
		QualifiedName == 
		null)
		;
		
		
		if (!skip) {
			result = 
			null;
			
		} else {
			
			skip = 
			StringUtil.wF(
			QualifiedName.I());
			
			
			if (!skip) {
				catalog = 
				QualifiedName.I();
				
			} else {
				
				catalog = 
				((IResultSource)Session)
				.
				GetCatalogName();
				
				
				// An empty catalog or schema from the session becomes null. A non-empty value is
				// passed on as is.
				skip = 
				catalog == 
				null 
				|| 
				catalog.Length
				 != 
				0;
				
				
				if (!skip) {
					catalog = 
					null;
					
				}
				
			}
			
			skip = 
			StringUtil.wF(
			QualifiedName.V());
			
			
			if (!skip) {
				schema = 
				QualifiedName.V();
				
			} else {
				
				schema = 
				((IResultSource)Session)
				.
				GetSchemaName();
				
				
				skip = 
				schema == 
				null 
				|| schema.Length
				 != 
				0;
				
				
				if (!skip) {
					schema = 
					null;
					
				}
				
			}
			
			result = source
			.
			GetProcedureParameters(
			catalog, 
			schema, 
			QualifiedName.A());
			
		}
		
		return result;
		
	}

	///<summary>
	///  Implements the batch manager insert operation, where every row is queued 
	///  with its own parameters and the batch is run at once.
	///</summary>
	///<returns>
	///  The resulting <see cref="DataReader" />.
	///</returns>
	private 
	
	
	DataReader ExecuteBatchManagerInsert() 
	{
		IBatchExecutor executor = Connection.CreateQueryExecutor(CurrentQuery.U());

		InsertSelect insert = CurrentQuery.z();

		NodeList<Expression> columns = insert.fJ();

		
		IColumnInfo[] metadata = null;

		try {
            metadata = this.MapParameterValues(this.GetBinder());
        } catch (System.Exception ex) {
			System.Exception error = ex;

            // The fallback builds metadata from the statement's own expressions. If that also
            // fails, the first error is thrown rather than the fallback's.
            if (UseColumnFallback) {
                try {
                    metadata = BuildColumnsFromExpressions(insert.fJ());
                } catch (System.Exception) {
					throw error;
				}
            } else{
				throw error;
			}
		}

		// Matching goes by name in statement column order. A statement column with no metadata
		// match is left out, so the target array can be shorter than the value list.
		IColumnInfo[] targetColumns = this.MatchColumns(columns, metadata);

        NodeList<Expr[]> rows = insert.Y();

        SqlBuilder sql = new SqlBuilder();

        SqlDialect dialect = SqlDialect.U();

        sql.Py("INSERT INTO ").Py(QualifiedName.g()).Py(" (").Py(dialect.mm(columns)).Py(") VALUES (");

        //
        // Replace columns with parameter markers
        //
		for (int i = 0; i < columns.fv(); i ++)
		{
			if (i != 0)
				sql.Py(", ");

			sql.Py("@" + columns.A(i).e());
		}

		sql.Py(")");

		CommandParameter statement = CommandParameter.A(sql.ToString());

		int affected = 0;

		int rowCount = rows.fv();

        //
		// Queue the parameter values of every row
		//
		for (int rowIndex = 0; rowIndex < rowCount; rowIndex ++)
		{
			ExecutionContext parameters = new ExecutionContext(rowCount);

			Expr[] values = rows.A(rowIndex);

			for (int i = 0; i < values.Length; i ++)
			{
				object value = values[i].fr().Y();

				parameters.Add(new IParameterItem(
                    columns.A(i).e(),
                    targetColumns[i].mm(),
                    value));
			}

			executor.lw(null, statement, parameters);

			// Each row's slot is set to null as soon as it has been queued, and the list is
			// cleared after the loop. Rows cannot be read again once the batch has been built.
			rows.V(rowIndex, null);

			if (ReuseParameters)
			{
				parameters.Clear();
			}
		}

		rows.Clear();

		try
		{
			// Run the batch
			int[] counts = executor.oc();

			if (counts != null)
			{
				for (int i = 0; i < counts.Length; i ++)
				{
					System.Exception batchError = executor.bs(i);

					// The first failed entry stops the summing and is thrown. Counts from later
					// entries are never added.
					if (batchError == null)
					{
						affected += counts[i];
					}else {
						throw batchError;
					}
				}
			}

		}
		finally
		{
			// Runs whether the batch succeeded or threw, so the executor is always finished with.
			executor.oK();

		}

        DataReader result = (new QueryBuilder(Connection, null)).x(affected).R();

        return result;

    }

	///<summary>
	///  
	///  Implements the bulk insert operation, where all rows are staged in a 
	///  temporary table and inserted with one INSERT..SELECT statement.
	///</summary>
	///<returns>
	///  The resulting <see cref="DataReader" />.
	///</returns>
	private 
	DataReader ExecuteBulkInsert() 
	{
		InsertSelect insert = CurrentQuery.z();

		TableInfo table = QualifiedName;

		NodeList<Expression> columns = insert.fJ();

        BulkRowsTable rowsTable = Connection.GetTransactionHelper();

        TypeMap typeMap = Connection.GetLogFactory();

		IColumnInfo[] metadata = null;

        try
        {
            metadata = this.MapParameterValues(this.GetBinder());
        }
        catch (Exception ex)
        {
			System.Exception error = ex;

            if (UseColumnFallback)
            {
                try
                {
                    metadata = this.BuildColumnsFromExpressions(insert.fJ());
                }
                catch (Exception)
                {
					throw error;
				}
            }else {
				throw error;
			}
        }

        try
        {
            rowsTable.CreateTable(table, 
                this.MatchColumns(insert.fJ(), metadata));

            ConnectionContext3 columnIndexes = new ConnectionContext3();

            //
            // Construct Tag->column mappings
            //
            int index = 0;

            foreach (Expression column in columns)
            {
                // Names are lowercased, so lookups from the staged document match column names
                // without regard to case.
                columnIndexes.R(column.e().ToLower(), index ++);
            }

            NodeList<Expr[]> rows = insert.Y();

            for (int rowIndex = 0, j = rows.fv(); rowIndex < j; rowIndex ++)
            {
                Expr[] values = rows.A(rowIndex);

                JsonArray row = new JsonArray();

                //
                // Convert the parameter value into real object
                //
                for (int i = 0; i < values.Length; i++)
                {
                    // Only BoolConstant values are accepted when staging rows. Any other
                    // expression is rejected with the name of its column.
                    if (values[i] is BoolConstant)
                    {
                        MarkerStyle value = values[i].fr();

                        // Auto values are replaced by a generated value built from the sequence
                        // value, which is read from the connection only once.
                        if (DataKind.Auto == value.U())
                        {
                            row.Add(BatchLogger.M(null, this.GetSequenceValue()));
                        }else {
                            row.Add(typeMap.CG(value.Y()));
                        }
                    }
                    else
                    {
                        throw ErrorFactory2.g("Core", 
                            "Invalid value for the insert column '{0}'", 
                            new object[] { columns.A(i).e() });
                    }
                }

                IDocumentNode document = ResultRowFactory.g();

                document.Gc(true);

                document.Gf(columnIndexes);

                document.Gm(row);

                rowsTable.InsertRows(table, 
                    document);
            }

            // Staging is finished before this runs: every row is already in the staging table, and
            // the single INSERT..SELECT copies them all into the target. The count comes from the
            // result-info rows, not from the statement's own row count.
            return ExecuteWithRowCount(CommandParameter
                    .A(this.BuildInsertSelectSql(columns, null)), 
            null);
        }
        finally
        {
            // Runs on success and on failure so the staging table never outlives the call, even
            // when a row fails validation partway through.
            rowsTable.DropTable(table);

            rowsTable.Release();

        }
    }
    
	///<summary>
	///  Implements the multiple insert statements operation, where one insert 
	///  statement is executed per row.
	///</summary>
	///<returns>
	///  The resulting <see cref="DataReader" />.
	///</returns>
	private 
	DataReader ExecuteMultipleInsert() 
	{
		InsertSelect insert = CurrentQuery.z();

		NodeList<Expression> columns = insert.fJ();

		IColumnInfo[] metadata = null;

		    try
			{
                metadata = this.MatchColumns(columns, this.MapParameterValues(this.GetBinder()));
			}
            catch (Exception ex)
			{
                if (UseColumnFallback)
                {
                    try
                    {
                        metadata = this.BuildColumnsFromExpressions(columns);
                    }
                    catch (Exception)
                    {
						throw ex;
					}
                }
                else
                {
					throw ex;
				}
            }

            NodeList<Expr[]> rows = insert.Y();

            SqlBuilder sql = new SqlBuilder();

        SqlDialect dialect = SqlDialect.U();

        //
        // Construct insert statement header
        //
        sql.Py("INSERT INTO ").Py(QualifiedName.g()).Py(" (").Py(dialect.mm(columns)).Py(") VALUES (");

        //
        // Construct columns' parameter markers for INSERT..VALUES
		// 
        for (int i = 0; i < columns.fv(); i ++)
        {
            if (i != 0)
                sql.Py(", ");

            sql.Py("@" + columns.A(i).e());

        }

		sql.Py(")");

		int affected = 0;

		//
		// Walk through the parameter declarations
		//
		for (int rowIndex = 0; rowIndex < rows.fv(); rowIndex ++)
		{
			Expr[] values = rows.A(rowIndex);

			ExecutionContext parameters = new ExecutionContext();

			for(int i = 0; i < values.Length; i ++)
			{
				object value = values[i].fr().Y();

				parameters.Add(new IParameterItem(columns.A(i).e(), 
                    metadata[i].mm(), value));
			}

			DataReader reader = null;

			try
			{
				reader = this.ExecuteSql(CommandParameter.A(sql.ToString()), parameters);

				// Each row runs as its own statement, and its reader is closed in finally even
				// when RowCount throws.
				affected += reader.RowCount();
				
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		DataReader result = (new QueryBuilder(Connection, null)).x(affected).R();

		return result;

	}
	///<summary>
	///  Gets the metadata of the target columns to insert values to.
	///</summary>
	///<param name="columns">
	///  Set of column tags.
	///</param>
	///<param name="metadata">
	///  Column Metadata.
	///</param>
	///<returns>
	///  The IColumnInfo array.
	///</returns>
	private 
	
	
	IColumnInfo[] MatchColumns
	(
	NodeList<Expression> columns, 
	IColumnInfo[] 
	metadata
	) 
	{
		
		ColumnMetadataCollection matched = new ColumnMetadataCollection();

		foreach (Expression column in columns)
		{
			foreach (IColumnInfo info in metadata)
			{
				
				// Names are matched with StringUtil.Ay. Every metadata entry with a matching name
				// is added, so duplicate metadata names give duplicate entries.
				if (StringUtil.Ay(
					column.e(), info.mf()))
				{
					matched.Q(info);

				}
				
			}
		}

        IColumnInfo[] result = matched.GetAllColumns();
        
        return result;
	}

	///<summary>
	///  Builds the column metadata of the table being accessed from the 
	///  statement itself.
	///</summary>
	///<param name="columns">
	///  Set of column tags.
	///</param>
	///<returns>
	///  <para>
	///    The IColumnInfo array.
	///  </para>
	///</returns>
	private IColumnInfo[] BuildColumnsFromExpressions(NodeList<Expression> columns)
	{
		ColumnMetadataCollection collection = new ColumnMetadataCollection();

        TypeDescriptorBase descriptors = Connection.GetStatementFactory();

        for (int i = 0, j = columns.fv(); i < j; i ++)
        {
            Expression column = columns.A(i);
            MarkerStyle value = column.fG().fr();

            string tableName = column.M();
            string columnName = column.e();

            collection.Q(new IColumnInfo(tableName, 
                tableName, 
                columnName, 
                columnName, 
                value.M(), 
                descriptors.GetFixedSize(value
					.M())));
        }

        IColumnInfo[] result = collection.GetAllColumns();

        return result;
	}

	///<summary>
	///  Removes the cached metadata of the target table.
	///</summary>
	private 
	
	
	void InvalidateCache() 
	{
		
		try
		{
			ConnectionHolder holder = Connection.GetConnectionInfo().H(false);

			if (holder != null)
			{
				// A cache failure is only logged, so it never stops an insert that has already
				// succeeded.
				holder.RemoveProperty(StringUtil.mU(QualifiedName.A()));
			}

		}
		catch (Exception ex)
		{
			Connection.WriteLog(MessageFormatter.F(
				"Cache failed: {0}", 
			new object[]{ StringUtil.jE(ex)})
				, 4, "META", "Cache ");
        }
    }

    private static void ValidateReadOnlyColumns(InsertSelect insert, IColumnInfo[] metadata)
    {
          if(insert == null || metadata == null)
            return;

          foreach (Expression column in insert.fJ())
          {
              foreach (IColumnInfo info in metadata)
              {
                  if (StringUtil.Ay(
                   column.e(), info.mf()))
                  {
                      // Only the first metadata entry with a matching name is checked. The break
                      // stops the search once it is found.
                      if (info.Xl())
                      {
                          throw ErrorFactory2.g("ReadOnlyException", 
                          "Column [{0}] could not be inserted. This column is read-only.",
                          new object[] { column.e() });
                      }
                      break;
                  }
              }

          }
    }

    protected internal static void ValidateColumnTypes(DbObject node, IColumnInfo[] metadata)
    {
        if (node == null || metadata == null)
            return;

          foreach(Expression column in node.fJ())
          {
              foreach(IColumnInfo info in metadata)
              {
                  if(StringUtil.Ay(
                      column.e(), info.mf()))
                  {
                      Expr expression = column.fG();

                      MarkerStyle value = expression.fr();

                      DataKind kind = value.U();

                      int typeCode = info.mm();
                      switch (kind)
                      {
                          // A string value is allowed into the listed type codes. Codes 17, 5 and
                          // 6 are allowed only when SqlParser.U returns false for the expression.
                          case 
                          DataKind.String:
						  
                              if (16 == typeCode
                                  || 23 == typeCode
                                  || 9 == typeCode
                                  || 13 == typeCode
                                  || (!SqlParser.U(expression)
                                  && (17 == typeCode
                                  || 5 == typeCode
                                  || 6 == typeCode))) 
                              { 
                                  break; 
							  }
								  throw ErrorFactory2.g(
									  "", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'."
									  , new object[] {
										  value.Q(null),
										  info.mf(),
										  MetaHelper.T(typeCode)});

                          case 
                          DataKind.Boolean:
						  
							if (3 != typeCode && 13 != typeCode)
								throw ErrorFactory2.g(
									"", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'."
									, new object[] {
										value.Q(null),
										info.mf(),
										MetaHelper.T(typeCode)});

                              break;
						  
                          case
                          DataKind.Number:
						  
							if (!MetaHelper.C(typeCode) 
								&& !MetaHelper.e(typeCode) 
								&& 13 != typeCode)
									throw ErrorFactory2.g(
										"", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'."
										, new object[] {
											value.Q(null),
											info.mf(),
											MetaHelper.T(typeCode)});

                              break;
						  
                          case
                          DataKind.DateTime:
						  
							if (17 != typeCode 
								&& 5 != typeCode 
								&& 6 != typeCode 
								&& 13 != typeCode)
									throw ErrorFactory2.g(
										"", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'."
										, new object[] {
											value.Q(null),
											info.mf(),
											MetaHelper.T(typeCode)});

                              break;
						  
                          case
                          DataKind.Binary:
						  
							if (1 != typeCode 
								&& 1 != typeCode 
								&& 1 != typeCode 
								&& 1 != typeCode 
								&& 13 != typeCode)
									throw ErrorFactory2.g(
										"", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'."
										, new object[] {
											value.Q(null),
											info.mf(),
											MetaHelper.T(typeCode)});

                              break;
						  
                          // Null and Auto values are never type-checked.
                          case
                          DataKind.Null:
                          case
                          DataKind.Auto:
                              break;
                      }
                      break;
                  }
              }
          }
    }
}

}
