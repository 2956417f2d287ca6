/*
 * Copies a table's structure into a temporary table and reads column metadata through a catalog
 * query. CreateTempTable optionally drops the target, then fetches the source table's columns
 * through GetColumns. GetColumns builds a filtered query on sys_tablecolumns, and QueryColumns
 * runs it and hands the rows to ReadColumnInfos. CreateTableFromColumns then turns those columns
 * into statement text and executes it. Before the base class transforms an AlterTableCommand,
 * TransformStatement may rewrite its concatenation clause.
 */
using System;
using System.Data.SqlTypes;
using System.Data.Common;

namespace DataProviderSettings {
	class SqliteTempTableHelper: MariaDbSchemaProvider {
		public SqliteTempTableHelper(IDataSource connection)
			: base(connection) {
		}

		/// <summary>
		/// Only AlterTableCommand instances can be rewritten. Every command, changed or not, is
		/// passed on to base.TransformStatement, and its result is returned.
		/// </summary>
		public override string TransformStatement(CommandBase command) {
			string str = null;
			// A concatenation of unqualified columns is replaced by a plain column reference.
			if (command is AlterTableCommand) {
				AlterTableCommand replaceClause = (AlterTableCommand)command;

				if (replaceClause.S().f() == StatementKind.Concatenate) {
	              ClientInfo origColumn = replaceClause.sK();
					// The cast relies on a clause of kind Concatenate being a TableSource.
					TableSource concatenatedClause = (TableSource)replaceClause.S();
					ClientInfo inputColumn = concatenatedClause.q();

					// The rewrite happens only when the input column has empty f() and R() parts.
					// The new reference takes f() and R() from the original column and v() from
					// the input column.
					if( KeywordHelper.Qk( inputColumn.f()) && KeywordHelper.Qk( inputColumn.R()))
						replaceClause.v(new TableSource(new ClientInfo(origColumn.f(), origColumn.R(), inputColumn.v())));
				}

				str = base.TransformStatement(replaceClause);
			}
			else {
				str = base.TransformStatement(command);
			}

			return str;
		}

		/// <summary>
		/// Gets the column metadata of a table.
		/// </summary>
		/// <param name="catalog">The table catalog.</param>
		/// <param name="schema">The table schema.</param>
		/// <param name="table">The table name.</param>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			// The call order matches the other metadata methods: E() first, then a log entry with
			// the arguments.
			E();
			this.y(KeywordHelper.mJ("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), CacheProvider.auf);

			// Single quotes are doubled before each value is embedded. For example, catalog "",
			// schema "a'b" and table "t" give " WHERE SchemaName='a''b' AND TableName='t'". Empty
			// or null arguments add nothing, so with all three empty the query has no filter.
			StringBuffer whereClause = new StringBuffer();
			if (!KeywordHelper.Qk( catalog))
				whereClause.PC( " WHERE CatalogName='").PC( catalog.Replace("'", "''")).PC("'");
			
			if (!KeywordHelper.Qk( schema)) {
				// A non-empty buffer means an earlier condition exists, so " AND " is used instead
				// of " WHERE ".
				if (whereClause.L() > 0)
					whereClause.PC( " AND ");
				else
					whereClause.PC( " WHERE ");

				whereClause.PC( "SchemaName='").PC( schema.Replace("'", "''")).PC("'");
			}
			
			if (!KeywordHelper.Qk( table)) {
				if (whereClause.L() > 0)
					whereClause.PC( " AND ");
				else
					whereClause.PC( " WHERE ");

				whereClause.PC( "TableName='").PC( table.Replace("'", "''")).PC("'");
			}

			return QueryColumns("SELECT * FROM sys_tablecolumns" + whereClause.ToString());
		}

		/// <summary>
		/// The finally block closes the rows before detaching the context, and it runs on both
		/// success and failure. Either handle may still be null if Vm or VI threw.
		/// </summary>
		private ColumnInfo[] QueryColumns(string sql) {
			IDocumentContext context = null;
			IRowSet rows = null;

			try {
				context = Vm(new CommandRequest(new ParsedStatement(sql, null, ParameterKind.FreeText), 1));
				rows = VI(context);
				ColumnInfo[] columns = ReadColumnInfos(rows);

				this.y("Success getColumns. columnCount:" + columns.Length, CacheProvider.auf);

				return columns;
			}
			finally {
				if (rows != null) rows.CloseSource();
				if (context != null) context.Detach();
			}
		}

		/// <summary>
		/// Each known header name is first mapped to its position in the result. Any header that is
		/// absent keeps the index -1, and the matching field then takes a default value.
		/// </summary>
		private ColumnInfo[] ReadColumnInfos(IRowSet reader) {
			RowList<ColumnInfo> result = new RowList<ColumnInfo>();

			if (result != null) {
				ColumnInfo[] schemaColumns = reader.GetColumns();

				int catalogIndex = -1;
				int schemaIndex = -1;
				int tableIndex = -1;
				int columnIndex = -1;
				int dataTypeIndex = -1;
				int lengthIndex = -1;
				int scaleIndex = -1;
				int nullableIndex = -1;
				int descriptionIndex = -1;
				int ordinalIndex = -1;
				int autoIncrementIndex = -1;
				int generatedIndex = -1;
				int readOnlyIndex = -1;
				int keyIndex = -1;
				int precisionIndex = -1;
				int hiddenIndex = -1;
				int internalTypeIndex = -1;

				if(schemaColumns!=null)
					for (int i = 0; i < schemaColumns.Length; i++) {
						ColumnInfo schemaColumn = schemaColumns[i];

						if (KeywordHelper.nF("CatalogName", schemaColumn.X())) catalogIndex = i;
						else if (KeywordHelper.nF("SchemaName", schemaColumn.X())) schemaIndex = i;
						else if (KeywordHelper.nF("TableName", schemaColumn.X())) tableIndex = i;
						else if (KeywordHelper.nF("ColumnName", schemaColumn.X())) columnIndex = i;
						else if (KeywordHelper.nF("DataType", schemaColumn.X())) dataTypeIndex = i;
						else if (KeywordHelper.nF("Length", schemaColumn.X())) lengthIndex = i;
						else if (KeywordHelper.nF("NumericScale", schemaColumn.X())) scaleIndex = i;
						else if (KeywordHelper.nF("IsNullable", schemaColumn.X())) nullableIndex = i;
						else if (KeywordHelper.nF("Description", schemaColumn.X())) descriptionIndex = i;
						else if (KeywordHelper.nF("Ordinal", schemaColumn.X())) ordinalIndex = i;
						else if (KeywordHelper.nF("IsAutoIncrement", schemaColumn.X())) autoIncrementIndex = i;
						else if (KeywordHelper.nF("IsGeneratedColumn", schemaColumn.X())) generatedIndex = i;
						else if (KeywordHelper.nF("IsReadOnly", schemaColumn.X())) readOnlyIndex = i;
						else if (KeywordHelper.nF("IsKey", schemaColumn.X())) keyIndex = i;
						else if (KeywordHelper.nF("NumericPrecision", schemaColumn.X())) precisionIndex = i;
						else if (KeywordHelper.nF("IsHidden", schemaColumn.X())) hiddenIndex = i;
						else if (KeywordHelper.nF("InternalType", schemaColumn.X())) internalTypeIndex = i;
					}

				// Defaults for missing headers: strings become "", the data type becomes -99,
				// length, precision and scale become 0, the ordinal becomes -1, nullable becomes
				// true, and the other flags become false. Each value read is cast to the type
				// matching the code passed with it.
				while (reader.MoveNext()) {
					string catalog = catalogIndex != -1 ? ((string)reader.GetValueAs( catalogIndex, 16)) : "";
					string schema = schemaIndex != -1 ? ((string)reader.GetValueAs( schemaIndex, 16)) : "";
					string tableName = tableIndex != -1 ? ((string)reader.GetValueAs( tableIndex, 16)) : "";
					string columnName = columnIndex != -1 ? ((string)reader.GetValueAs( columnIndex, 16)) : "";
					int dataType = dataTypeIndex != -1 ? ((int)reader.GetValueAs( dataTypeIndex, 11)) : -99;
					int length = lengthIndex != -1 ? ((int)reader.GetValueAs( lengthIndex, 11)) : 0;
					int precision = precisionIndex != -1 ? ((int)reader.GetValueAs( precisionIndex, 11)) : 0;
					int scale = scaleIndex != -1 ? ((int)reader.GetValueAs( scaleIndex, 11)) : 0;
					bool isNullable = nullableIndex != -1 ? ((bool)reader.GetValueAs( nullableIndex, 3)) : true;
					string description = descriptionIndex != -1 ? ((string)reader.GetValueAs( descriptionIndex, 16)) : "";
					int ordinal = ordinalIndex != -1 ? ((int)reader.GetValueAs( ordinalIndex, 11)) : -1;
					bool isAutoIncrement = autoIncrementIndex != -1 ? ((bool)reader.GetValueAs( autoIncrementIndex, 3)) : false;
					bool isGenerated = generatedIndex != -1 ? ((bool)reader.GetValueAs( generatedIndex, 3)) : false;
					bool isReadOnly = readOnlyIndex != -1 ? ((bool)reader.GetValueAs( readOnlyIndex, 3)) : false;
					bool isKey = keyIndex != -1 ? ((bool)reader.GetValueAs( keyIndex, 3)) : false;
					bool isHidden = hiddenIndex != -1 ? ((bool)reader.GetValueAs( hiddenIndex, 3)) : false;
					string internalType = internalTypeIndex != -1 ? ((string)reader.GetValueAs( internalTypeIndex, 16)) : "";
					// The pair "SystemDataType" and the InternalType value is what
					// CreateTableFromColumns later looks up with sg("SystemDataType").
					RowList<string> typeInfo = new RowList<string>();
					typeInfo.Add( "SystemDataType");
					typeInfo.Add( internalType);

					result.Add(new ColumnInfo(ordinal, catalog, schema, tableName, columnName, dataType, 0, length, precision, scale, isGenerated, true, isHidden, isNullable,
						isReadOnly, isKey, isAutoIncrement, description, null, typeInfo));
				}
			}

			ColumnInfo[] array= result.R( typeof(ColumnInfo));

			return array;
		}

		/// <summary>
		/// Create a temp table
		/// </summary>
		/// <param name="finalSrcTable">original table</param>
		/// <param name="tempDestTable">to be created table info.</param>
		/// <param name="appendData">whether to drop an existing temp table first.</param>
		/// <returns>the in fact created temp table.</returns>
		public override ClientInfo CreateTempTable(ClientInfo finalSrcTable, ClientInfo tempDestTable, bool appendData) {
			// Each name part goes through q(), and the returned table carries those processed
			// parts rather than the ones passed in.
			ClientInfo dstToCreate = new ClientInfo(this.q( tempDestTable.f()), this.q( tempDestTable.R()), this.q( tempDestTable.v()));

			// A failed drop is only logged through S, so creation is still attempted afterwards.
			if (appendData) {
				string destName = dstToCreate.X();
				string dropTable = KeywordHelper.mR("DROP TABLE IF EXISTS {0}", destName);

				ParsedStatement sSql = new ParsedStatement(dropTable, null, ParameterKind.RawSql);
				try {
					c(new CommandRequest(sSql, 1));
				}
				catch (Exception e) {
					S(CacheProvider.aue, "Unable to drop the temp table[{0}], error: {1}", destName, KeywordHelper.WA( e));
				}
			}

			try {
				// This check is inside the try, so its message reaches the caller through the
				// wrapped error below.
				if (finalSrcTable == null || KeywordHelper.Qk( finalSrcTable.v()) || dstToCreate == null || KeywordHelper.Qk( dstToCreate.v()))
					throw new Exception("Lack of the original table name or temp table name.");

				// The columns come from this class's GetColumns override, which means the
				// sys_tablecolumns query, filtered by the source table's parts.
				ColumnInfo[] columns = GetColumns(finalSrcTable.f(), finalSrcTable.R(), finalSrcTable.v());
				if (columns == null || columns.Length < 1)
					throw new Exception("Lack of the column information.");

				CreateTableFromColumns(this, dstToCreate, columns);
			}
			catch (Exception e) {
				// Any failure, including a missing table name, missing columns or a failed
				// creation, becomes one provider error. That error names the temp table and
				// includes the inner message.
				throw ErrorFactory3.k(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", 
					dstToCreate == null ? "": dstToCreate.X(), KeywordHelper.WA(e));
			}

			return dstToCreate;
		}

		// SQLite derives a column's affinity from the declared type name, so TIMESTAMP
		// columns are declared with their original data type.
		private void CreateTableFromColumns(ProviderContext connection, ClientInfo table, ColumnInfo[] columns) {
			// Each source column is converted through ColumnFactory.X, with bpt set to true on
			// every copy.
			ColumnList<CacheColumn> cacheColumns = new ColumnList<CacheColumn>();

			for (int i = 0; i < columns.Length; i++) {
				ColumnInfo column = columns[i];
				CacheColumn cacheColumn = ColumnFactory.X( column);
				cacheColumn.bpt = true;
				// The TIMESTAMP type name is replaced by the type stored under "SystemDataType",
				// which ReadColumnInfos filled from the InternalType header. If that header was
				// absent, the stored value is "".
				if( KeywordHelper.nF((cacheColumn.m), "TIMESTAMP")) {
					string dbtype = column.sg("SystemDataType");
					cacheColumn.m = dbtype ;
				}
				cacheColumns.Add(cacheColumn);
			}

			InsertStatement insert = new InsertStatement( null);
			insert.NQ( table);
			insert.f( cacheColumns);
			// The builder obtained for "Sqlite" produces the statement text, which is then parsed
			// into a request that runs once.
			RequestSender builder = RequestSender.d("Sqlite");
			CommandRequest request = new CommandRequest( ParsedStatement.Parse( builder.df( insert)), 1);

			IDocumentContext db = null;
			IRowSet reader = null;

			try {
				db = connection.Vm( request);
				// The reader is opened only to carry out the statement, and its rows are not read.
				reader = connection.VI( db, new ColumnBinder());
			}
			finally {
				// Errors while closing the reader or detaching the context are swallowed, so they
				// cannot replace an exception raised during execution.
				if (reader != null) {
					try {
						reader.CloseSource();
					}
					catch (Exception) {
					}
				}
				if (db != null) {
					try {
						db.Detach();
					}
					catch (Exception) {
					}
				}
			}
		}

	}
}
