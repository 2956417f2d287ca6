/*
 * Supplies SQLite support to a schema-provider framework: connection strings, metadata, upsert
 * commands, value conversion and a DDL type-name mapper. Catalog and schema are fixed: every table
 * reports the catalog "EvdeFen" and a schema named after ProviderName, and GetSchemas answers only
 * for that pair. Table and column metadata come from ADO.NET GetSchema on the open connection, so
 * each metadata method calls EnsureOpen first. The upsert path builds a REPLACE INTO command whose
 * numbered parameters line up by position with the given columns and with a DataTable returned
 * alongside it.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Security.Cryptography;

namespace DataProvider {
	class SqliteSchemaProvider : SchemaProviderBase {

		/// <summary>
		/// The options object is created on the first call and cached in the options field, so
		/// later calls return the same instance.
		/// </summary>
		public override ProviderOptions2 GetOptions() {
			if (options == null) {
				options = new ProviderOptions2(new OptionsSource());
				options.b = false;
			}
			return options;
		}

		/// <summary>
		/// After opening the connection, this returns a one-element array holding "EvdeFen", the
		/// same name GetSchemas and GetCatalogName use.
		/// </summary>
		public override string[] GetReservedWords() {

			EnsureOpen();
			LogMessage("Invoking getCatalogs()", InfoTraceLevel);

			LogMessage("Single Catalog:EvdeFen", InfoTraceLevel);
			return new string[] { "EvdeFen" };
			}

		public override SchemaInfo[] GetSchemas(string catalog) {
			EnsureOpen();
			LogMessage(NameUtil.aa("Invoking getSchemas({0})", catalog), InfoTraceLevel);

			// A null catalog takes the else branch like a match, so callers that pass no catalog
			// still get the single SQLite schema; any other non-matching catalog yields an empty
			// array.
			if (catalog != null && !NameUtil.TF(catalog, "EvdeFen")) {
				return new SchemaInfo[0];
			} else {
				LogMessage(NameUtil.aa("Single Schema. Catalog:{0}, Schema:{1}", "EvdeFen", ProviderName()), InfoTraceLevel);
				return new SchemaInfo[] { new SchemaInfo("EvdeFen", ProviderName(), null) };
			}
		}

		public override System.Data.Common.DbCommand PrepareUpsertCommand(TableRef table, ColumnInfo[] columns, out System.Data.DataTable dataTable) {

			//Build the insert statement
			SqlDialect dialect = this.sqlOptions;
			TextBuilder columnList = new TextBuilder();
			TextBuilder valueList = new TextBuilder();
			for (int i = 0; i < columns.Length; i++) {
				ColumnInfo column = columns[i];
				// The separator goes into both lists before every column except the first, keeping
				// the column list and value list in step.
				if (columnList.f() > 0) {
					columnList.tx(",");
					valueList.tx(",");
				}

				columnList.tx(dialect.Y(column.C()));
				// Placeholders are numbered from 1 using i + 1, and the second loop builds the
				// same numbers, so parameter n always binds to column n.
				valueList.tx(new BindingExpression("@p" + (i + 1)).T(dialect));
				}

			String tableName = BuildSqlFromName(table);
			String sql = "REPLACE INTO "+ tableName +" (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";

			SqlDialect parameterDialect = this.CreateSqlOptions();
			System.Data.Common.DbCommand command = GetConnection().CreateCommand();
			command.CommandText = sql;
			// None stops the command's results from being written back into the source row.
			command.UpdatedRowSource = System.Data.UpdateRowSource.None;
			dataTable = new System.Data.DataTable();
										
			for (int i = 0; i < columns.Length; i++) {
				ColumnInfo column = columns[i];
				System.Data.Common.DbParameter parameter = command.CreateParameter();
				parameter.SourceColumn = column.C();
				// The name comes from a fresh CreateSqlOptions dialect, while the SQL text used
				// this.sqlOptions; both start from the same index-based string.
				parameter.ParameterName = new BindingExpression("@p"+(i+1)).T(parameterDialect);
				command.Parameters.Add(parameter);
				// Each parameter's SourceColumn equals this DataTable column's name, which ties
				// row values to parameters by name; the column is typed object, so any value type
				// is accepted.
				dataTable.Columns.Add(new System.Data.DataColumn(column.C(), typeof(object)));

			}

			return command;
			
		}

		protected internal override TableInfo[] GetTablesFromSchema(string catalog, string schema, bool isTable) {
			EnsureOpen();
			LogMessage(NameUtil.aa("Invoking getTables({0}, {1})", catalog, schema), InfoTraceLevel);

			// Only the fourth restriction is set, choosing TABLE or VIEW; catalog and schema
			// filtering is left to CollectTables, which receives the caller's arguments.
			String[] restrictions = { null, null, null, (isTable ? "TABLE" : "VIEW") };
			
			DataReaderWrapper data = new DataReaderWrapper(connection.GetSchema("Tables", restrictions));
			
			TableInfo[] tables = CollectTables(data, catalog, schema, isTable);
			return tables;
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			EnsureOpen();
			LogMessage(NameUtil.aa("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), InfoTraceLevel);
			
			// Only the third restriction, the table name, filters the Columns collection.
			String[] restrictions = { null, null, table };

			DataReaderWrapper data = new DataReaderWrapper(connection.GetSchema("Columns", restrictions));
			
			ColumnInfo[] columns = CollectColumns(data, new ItemList<string>(), catalog, schema, table);
			return columns;

		}

		public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure) {
			EnsureOpen();
			LogMessage(NameUtil.aa("Invoking getProcedures({0}, {1})", catalog, schema), InfoTraceLevel);
			
			// Procedures and their parameters are never reported; both methods return empty arrays
			// after logging.
			ProcedureInfo[] procedures = new ProcedureInfo[0];
			return procedures;
		}

		public override ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string procedure) {
			EnsureOpen();
			LogMessage(NameUtil.aa("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), InfoTraceLevel);
			
			ParameterInfo2[] parameters = new ParameterInfo2[0];
			return parameters;
		}


		protected internal override String ProviderName() {
			return "SQLite";
		}

		protected internal override DataProvider2 CreateDialect(String dataSource, String server, TypedHashtable<String,String> properties) {

			DataProvider2 provider = DataProvider2.GetProviderByName("System.Data.SQLite");
			return provider;
		}

		protected internal override NameNormalizingRewriter CreateResultFactory() {
			return new SqliteTypeMapper(false, false);
		}

		protected internal override String GetCatalogName(DataReaderWrapper reader) {
			return "EvdeFen";
		}

		protected internal override String GetSchemaName(DataReaderWrapper reader) {
			return ProviderName();
		}

		protected internal override String BuildConnectionString(TypedHashtable<String,String> properties) {

			// "database" wins over "datasource", and an empty value is rejected the same as a
			// missing one; for example, a datasource of x.db alone produces "Data Source=x.db".
			String database = properties.Lookup("database");
			if (database == null) {
				database = properties.Lookup("datasource");
			}
			if (database == null || database.Length == 0) {
				throw new DataAccessException("SQLite", "You must provide a value for the database to connect to.");
			}

			SqliteDatabaseFile file = new SqliteDatabaseFile(database);
			// The file check runs before any connection attempt, and its failure is reported as
			// the database not being found.
			if (!file.p()) {
				throw new DataAccessException("SQLite", "The specified database could not be found: " + database + ".");
			}

			TextBuilder builder = new TextBuilder();
			// Only the data source goes into the connection string; other properties are not
			// copied.
			builder.tx("Data Source=").tx(database); 
			String connectionString = builder.ToString();
			return connectionString;
		}

		protected internal override ColumnInfo CreateColumnInfo(DataReaderWrapper reader, ItemList<String> names, String catalog, String schema, String table) {

			String catalogName = reader.s("table_catalog", catalog);
			String schemaName = reader.s("table_schema", schema);
			String tableName = reader.s("table_name", table);
			String columnName = reader.l("column_name");
			int jdbcDataType = GetDbTypeFromName(reader.l("data_type"));
			int length = reader.D("datetime_precision", reader.D("numeric_precision", reader.D("character_maximum_length", 2000)));
			String isSearchable = GetSearchableValue(-99, reader.l("data_type"));

			ColumnConverter properties = new ColumnConverter();
			properties.f("isSearchable", isSearchable);
			// The qualified column name follows a four-part bracketed pattern of catalog, schema,
			// table and column; the searchable flag travels in the properties object.
			ColumnInfo column = new ColumnInfo(reader.W("ordinal_position"), NameUtil.aa("[{0}].[{1}].[{2}].[{3}]", catalogName, schemaName, tableName, columnName), catalogName, schemaName, tableName, null, columnName, null, jdbcDataType, length, TypeSizeHelper.Y(jdbcDataType, length), reader.W("numeric_scale"), GetSqlTypeName(jdbcDataType), false, true, false, reader.s("isnullable"), reader.s("ISREADONLY"), reader.s("PRIMARY_KEY"), reader.s("AUTOINCREMENT"), null, null, properties);
			return column;
		}
		
		protected internal override String GetIdentityColumnSql(String column, String catalog, String schema, String table) {
			// Only column and table feed the query, which aliases MAX of the column to the
			// column's own name; catalog and schema are unused.
			return NameUtil.aa("SELECT MAX({0}) AS {1} FROM {2}", column, column, table);
			
		} 

		/// <summary>
		/// A null value is returned at once. A DateFormatter is converted before the type checks,
		/// so later checks see the converted value. Code 17 becomes a string, and a bool under code
		/// 3 becomes 1 or 0, for example true becomes 1; anything else passes through unchanged.
		/// </summary>
		protected internal override Object ConvertValue(Object value, int jdbcDataType, int controlType) {
			if (value == null) {
				return null;
			}
			if (value is DateFormatter) {
				value = ((DateFormatter)value).Y().tf();
			}

			if (jdbcDataType == 17) {
				return value.ToString();
			}
			if (jdbcDataType == 3 && value is bool) {
				value = ((bool)value) ? 1:0;
			}
			return value;
		}

		protected internal override ISchemaProvider CreateSchemaProvider() {
			// The returned comparer is bound to this provider and its logger.
			ColumnComparer comparer = new ColumnComparer(this, logger);
			comparer.VJ(false);
			return comparer;
		}

		public static bool IsSqliteProvider (String providerName) {
            // True only when the qp test on the name fails and one of the TE tests against
            // "sqlite" or "System.Data.SQLite" passes.
            return !NameUtil.qp(providerName) && (NameUtil.TE(providerName, "sqlite") || NameUtil.TE(providerName, "System.Data.SQLite"));
        }

	    /// <summary>
	    /// Turns type codes into SQLite type names for DDL; CreateResultFactory builds it with both
	    /// flags false.
	    /// </summary>
	    internal sealed class SqliteTypeMapper : NameNormalizingRewriter { 
			public SqliteTypeMapper(bool convertNames, bool keepSchemaName) : base (convertNames, keepSchemaName) { }
			
			protected override String[] GetColumnTypeDefinition(String typeName, String size, String scale, bool unlimited) {
	
				// Only the first slot is ever set; the other two stay empty strings.
				String[] result = { "", "", "" };
				int dataType = SchemaProviderBase.GetDbTypeFromSqlType(typeName);
				int sizeValue = NameUtil.l(size, -1);
				int scaleValue = NameUtil.l(scale, -1);
				switch (dataType) {
					case 16:
						if (sizeValue == -1 || (!unlimited && sizeValue > 255 )) {
							result[0] = "TEXT";
						}
						else {
							result[0] = "TEXT";
						}
						break;							
					case 11:
						result[0] = "INT";
						break;
					case 8:
						result[0] = "REAL";
						break;
					case 6:
						result[0] = "DATETIME";
						break;
					case 17:
						result[0] = "TIME";
						break;
					case 12:
						result[0] = "NUMERIC";
						break;
					case 5:
						result[0] = "DATE";
						break;
					case 7:
						result[0] = "REAL";
						break;
					case 1:
						result[0] = "BLOB";
						break;
					case 3:
						result[0] = "INT";
						break;
					case 15:
						result[0] = "REAL";
						break;
					case 10:
						result[0] = "INT";
						break;
					case 2:
						result[0] = "INT";
						break;
					// Several codes share a name (8, 7 and 15 give REAL; 11, 3, 10 and 2 give
					// INT); any code not listed throws an exception naming the original type.
					default:
						throw ErrorMessages.CreateException("MySQLDataAccess", "The data type {0} is not supported in DDL statement.", new object[] { typeName });
				}
				return result;
				}
			}
		}

	sealed class ColumnComparer : SchemaProviderFactory {
			
			public ColumnComparer(SchemaProviderBase provider, ILogger logger) : base(provider, logger, 1) { }
						
			protected internal override int CompareColumns(ColumnInfo first, ColumnInfo second) {
				
				// Every pair of columns compares as equal.
				int result = 0;
				return result;
			}
	}

}
