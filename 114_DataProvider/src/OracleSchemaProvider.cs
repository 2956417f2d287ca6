/*
 * Adapts the shared schema provider to Oracle. It reads users, tables, views, synonyms, columns,
 * primary keys, procedures and their parameters from ADO.NET schema collections and Oracle
 * dictionary views, and labels every object with the fixed catalog name "EvdeFen". Names longer
 * than the limit set in EnsureConnection are shortened by ShortenName and ShortenTableName. This
 * happens both in metadata lookups and, through the nested OracleIdentifierRules, in rewritten
 * queries, so lookups and generated SQL use the same shortened names. Table lookups fall back to
 * synonyms: GetTablesFromSchema appends them, and GetColumns resolves a synonym's target and
 * relabels its columns. It also builds connection strings, MERGE statements, temp tables cloned
 * from dbms_metadata DDL, and ROWNUM-paged queries.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace DataProvider
{
	/// <summary>
	/// Schema provider for Oracle databases.
	/// </summary>
	internal class OracleSchemaProvider : SchemaProviderBase
	{
		/// <summary>
		/// Every GetColumns call overwrites this with the result of GetIdentityColumn, so it only
		/// ever holds the value for the table described most recently.
		/// </summary>
		private string identityColumn;

		/// <summary>
		/// Only read in CreateDialect, where it is handed to DataProvider2.GetProviderByName.
		/// </summary>
		private string providerName;

		/// <summary>
		/// Stays -1 until EnsureConnection runs. ShortenName does nothing when the limit is not
		/// above zero, so no names are shortened before that call.
		/// </summary>
		private int tableNameMaxSize = -1;

		public OracleSchemaProvider(string providerName) : base()
		{
			this.providerName = providerName;
		}

		/// <summary>
		/// The parameterless form uses "Oracle.DataAccess.Client", which is one of the names
		/// IsOracleConnection accepts.
		/// </summary>
		public OracleSchemaProvider() : this("Oracle.DataAccess.Client")
		{
		}

		public override void EnsureConnection()
		{
			base.EnsureConnection();
			// NameUtil.l receives the TableNameMaxSize connection option and 30; the value it
			// returns is then clamped by the next step.
			tableNameMaxSize = NameUtil.l(GetConnectionOption("TableNameMaxSize"), 30);
			// A value above 30, or exactly -1, is replaced by 30. For example, 50 becomes 30 and
			// 20 stays 20. A value of 0 stays 0, which turns shortening off because ShortenName
			// requires a positive limit.
			bool condition = tableNameMaxSize <= 30 && tableNameMaxSize != -1;
			if (!condition)
			{
				tableNameMaxSize = 30;
			}
		}

		public override string[] GetReservedWords()
		{
			EnsureOpen();
			LogMessage("Invoking getCatalogs()", SchemaProviderBase.InfoTraceLevel);
			LogMessage("Single Catalog:EvdeFen", SchemaProviderBase.InfoTraceLevel);
			string[] result;
			string[] catalogs = new string[] { "EvdeFen" };
			result = catalogs;
			return result;
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			EnsureOpen();
			// When sqlOptions.A() is true, the catalog passes through NameUtil.qT before it is
			// logged and compared. Every name argument in this class follows the same pattern.
			catalog = ((!sqlOptions.A()) ? catalog : NameUtil.qT(catalog));
			string text = "Invoking getSchemas({0})";
			string[] obj = new string[] { catalog };
			LogMessage(NameUtil.aa(text, obj), SchemaProviderBase.InfoTraceLevel);
			SchemaInfo[] result;
			// Schemas are listed only for a null catalog or one that NameUtil.TF matches with
			// "EvdeFen". Any other catalog gets an empty array rather than an exception.
			if (catalog != null && !NameUtil.TF(catalog, "EvdeFen"))
			{
				result = new SchemaInfo[0];
			}
			else
			{
				// Each row of the "Users" collection becomes one schema named from its Name
				// column. Because of the as cast, a non-string value gives a null schema name
				// instead of throwing.
				DataTable table = connection.GetSchema("Users");
				SchemaInfo[] array = new SchemaInfo[table.Rows.Count];
				int num = 0;
				DataRow row;
				while (true)
				{
					if (num < table.Rows.Count)
					{
						row = table.Rows[num];
						array[num] = new SchemaInfo("EvdeFen", row["Name"] as string, null);
						num++;
						continue;
					}
					result = array;
					break;
				}
			}
			return result;
		}

		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			catalog = ((!sqlOptions.A()) ? catalog : NameUtil.qT(catalog));
			schema = ((!sqlOptions.A()) ? schema : NameUtil.qT(schema));
			// The table name is shortened before the optional qT pass. GetColumns and
			// GetSynonymColumns use the same order, so all three methods look up the same stored
			// name.
			table = ShortenName(table, tableNameMaxSize);
			table = ((!sqlOptions.A()) ? table : NameUtil.qT(table));
			IndexInfo[] result = base.GetIndexes(catalog, schema, table);
			return result;
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			EnsureOpen();
			catalog = ((!sqlOptions.A()) ? catalog : NameUtil.qT(catalog));
			schema = ((!sqlOptions.A()) ? schema : NameUtil.qT(schema));
			table = ShortenName(table, tableNameMaxSize);
			table = ((!sqlOptions.A()) ? table : NameUtil.qT(table));
			// The identity lookup runs before any column is read. If its query fails, a
			// DataAccessException stops GetColumns at this point.
			identityColumn = GetIdentityColumn(table);
			if (tableNameMaxSize > 0 && table != null && table.Length > tableNameMaxSize)
			{
				table = ColumnDefinitionBuilder.W(table, 0, tableNameMaxSize);
			}
			string text = "Invoking getColumns({0}, {1}, {2})";
			string[] obj = new string[] { catalog, schema, table };
			LogMessage(NameUtil.aa(text, obj), SchemaProviderBase.InfoTraceLevel);
			// Primary-key names are gathered first so that CreateColumnInfo can flag each column
			// whose name appears in this list.
			ItemList<string> keyColumns = GetColumnNameList(catalog, schema, table);
			DbConnection dbConnection = connection;
			string collectionName = "Columns";
			obj = new string[] { schema, table };
			// The "Columns" collection is filtered by owner and table name only. The catalog is
			// carried along purely to label the results.
			DataReaderWrapper reader = new DataReaderWrapper(dbConnection.GetSchema(collectionName, obj));
			ColumnInfo[] array2 = CollectColumns(reader, keyColumns, catalog, schema, table);
			ColumnInfo[] result;
			// An empty or null result is treated as a possible synonym. GetSynonymColumns then
			// resolves it and calls GetColumns again on the target, so a synonym that names
			// another synonym is followed the same way.
			if (array2 == null || array2.Length == 0)
			{
				result = GetSynonymColumns(catalog, schema, table);
			}
			else
			{
				result = array2;
			}
			return result;
		}

		public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			EnsureOpen();
			catalog = ((!sqlOptions.A()) ? catalog : NameUtil.qT(catalog));
			schema = ((!sqlOptions.A()) ? schema : NameUtil.qT(schema));
			string text = "Invoking getProcedures({0}, {1})";
			string[] obj = new string[] { catalog, schema };
			LogMessage(NameUtil.aa(text, obj), SchemaProviderBase.InfoTraceLevel);
			DbConnection dbConnection = connection;
			string collectionName = "Procedures";
			obj = new string[] { schema };
			// The "Procedures" collection is filtered by owner only. The direct string casts of
			// OWNER and OBJECT_NAME throw if either column holds DBNull.
			DataTable table = dbConnection.GetSchema(collectionName, obj);
			ProcedureInfo[] array = new ProcedureInfo[table.Rows.Count];
			int num = 0;
			DataRow row;
			ProcedureInfo[] result;
			while (true)
			{
				if (num < table.Rows.Count)
				{
					row = table.Rows[num];
					array[num] = new ProcedureInfo("EvdeFen", (string)row["OWNER"], (string)row["OBJECT_NAME"], null, null, null);
					string text2 = "SpInfo Catalog:{0}, Schema:{1}, Name:{2}";
					obj = new string[]
					{
						array[num].B(),
						array[num].I(),
						array[num].l()
					};
					LogMessage(NameUtil.aa(text2, obj), SchemaProviderBase.InfoTraceLevel);
					num++;
					continue;
				}
				LogMessage("Success getProcedures. Count:" + array.Length, SchemaProviderBase.InfoTraceLevel);
				result = array;
				break;
			}
			return result;
		}

		public override ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			EnsureOpen();
			catalog = ((!sqlOptions.A()) ? catalog : NameUtil.qT(catalog));
			schema = ((!sqlOptions.A()) ? schema : NameUtil.qT(schema));
			procedure = ((!sqlOptions.A()) ? procedure : NameUtil.qT(procedure));
			string text = "Invoking getProcedureParameters({0}, {1}, {2})";
			string[] obj = new string[] { catalog, schema, procedure };
			LogMessage(NameUtil.aa(text, obj), SchemaProviderBase.InfoTraceLevel);
			DbConnection dbConnection = connection;
			string collectionName = "ProcedureParameters";
			obj = new string[] { schema, procedure };
			// Each row of "ProcedureParameters", filtered by owner and procedure name, becomes one
			// ParameterInfo2 at the same index.
			DataTable table = dbConnection.GetSchema(collectionName, obj);
			ParameterInfo2[] array = new ParameterInfo2[table.Rows.Count];
			int num = 0;
			DataRow row;
			string catalogName;
			string owner;
			string procedureName;
			int dbType;
			int length;
			int direction;
			int radix;
			ParameterInfo2[] result;
			while (true)
			{
				if (num < table.Rows.Count)
				{
					row = table.Rows[num];
					catalogName = "EvdeFen";
					owner = (string)row["OWNER"];
					procedureName = (string)row["OBJECT_NAME"];
					string argumentName = row["ARGUMENT_NAME"] as string;
					dbType = GetDbTypeFromName((string)row["DATA_TYPE"]);
					// A DBNull DATA_LENGTH falls back to 2000 and a DBNull RADIX to 0. DATA_TYPE,
					// IN_OUT, POSITION, OWNER and OBJECT_NAME have no fallback and throw on
					// DBNull.
					length = ((row["DATA_LENGTH"] == DBNull.Value) ? 2000 : Convert.ToInt32(row["DATA_LENGTH"]));
					direction = GetParameterDirection((string)row["IN_OUT"]);
					radix = ((row["RADIX"] == DBNull.Value) ? 0 : Convert.ToInt32(row["RADIX"]));
					ParameterInfo2[] parameters = array;
					int index = num;
					int position = Convert.ToInt32(row["POSITION"]);
					// Builds the full parameter name. For example, owner HR, procedure ADD_JOB and
					// argument P_ID give "[EvdeFen].[HR].[ADD_JOB].[@P_ID]".
					string text2 = "[{0}].[{1}].[{2}].[@{3}]";
					obj = new string[]
					{
						catalogName,
						owner,
						procedureName,
						argumentName
					};
					// The SQL type name comes from the code mapped by GetDbTypeFromName, so the
					// Oracle-specific TIMESTAMP(n) and BLOB handling also applies to parameters.
					parameters[index] = new ParameterInfo2(position, NameUtil.aa(text2, obj), catalogName, owner, procedureName, argumentName, direction, dbType, length, TypeSizes.Y(dbType, length), radix, false, SchemaProviderBase.GetSqlTypeName(dbType), null, null);
					string text3 = "SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}";
					obj = new string[]
					{
						array[num].E(),
						array[num].l(),
						array[num].A(),
						Convert.ToString(array[num].q())
					};
					LogMessage(NameUtil.aa(text3, obj), SchemaProviderBase.InfoTraceLevel);
					num++;
					continue;
				}
				LogMessage("Success getProcedureParameters. Count:" + array.Length, SchemaProviderBase.InfoTraceLevel);
				result = array;
				break;
			}
			return result;
		}

		public override ItemList<string> GetColumnNameList(string catalog, string schema, string table)
		{
			string text = "Invoking getPrimaryKeys({0}, {1}, {2})";
			string[] obj = new string[] { catalog, schema, table };
			LogMessage(NameUtil.aa(text, obj), SchemaProviderBase.InfoTraceLevel);
			ItemList<string> result = new ItemList<string>();
			// An empty table name, as judged by NameUtil.qp, returns an empty list without opening
			// or querying the connection.
			bool condition = NameUtil.qp(table);
			ItemList<string> result2;
			if (condition)
			{
				result2 = result;
			}
			else
			{
				EnsureOpen();
				DbConnection dbConnection = connection;
				string collectionName = "PrimaryKeys";
				obj = new string[] { schema, table };
				DataReaderWrapper reader = new DataReaderWrapper(dbConnection.GetSchema(collectionName, obj));
				// Each filter value is bound twice because the query tests "X = :X1 or :X2 is
				// null", so a null value switches that filter off. The two constraint slots start
				// out null.
				QueryParameters parameters = new QueryParameters();
				parameters.Add(new QueryParameter("OWNER1", (object)schema));
				parameters.Add(new QueryParameter("OWNER2", (object)schema));
				parameters.Add(new QueryParameter("TABLE_NAME1", (object)table));
				parameters.Add(new QueryParameter("TABLE_NAME2", (object)table));
				parameters.Add(new QueryParameter("CONSTRAINT_NAME1", (object)null));
				parameters.Add(new QueryParameter("CONSTRAINT_NAME2", (object)null));
				// Rows whose CONSTRAINT_NAME is empty are skipped. The first row with a name sets
				// both constraint slots through E, queries ALL_CONS_COLUMNS and returns the
				// CollectPrimaryKeys result, so later constraints are never read. If reader.u()
				// returns false first, an empty list is returned.
				while (true)
				{
					condition = reader.u();
					if (!condition)
					{
						result2 = new ItemList<string>();
						break;
					}
					string constraintName = reader.l("CONSTRAINT_NAME");
					condition = NameUtil.qp(constraintName);
					if (!condition)
					{
						parameters[4].E(constraintName);
						parameters[5].E(constraintName);
						result2 = CollectPrimaryKeys(ExecuteSchemaQuery("select * from ALL_CONS_COLUMNS where (OWNER=:OWNER1 or :OWNER2 is null) and (TABLE_NAME=:TABLE_NAME1 or :TABLE_NAME2 is null) and (CONSTRAINT_NAME=:CONSTRAINT_NAME1 or :CONSTRAINT_NAME2 is null)", parameters), catalog, schema, table);
						break;
					}
				}
			}
			return result2;
		}

		public override void MergeTable(TableRef source, TableRef target)
		{
			// The version check comes first, so an unsupported server raises CommandException
			// before any metadata or SQL is touched.
			bool condition = IsServerVersionSupported();
			if (!condition)
			{
				string text = "The merge operation is not supported in {0} data base.";
				object[] obj = new object[] { ProviderName() };
				throw new CommandException(ErrorMessages.Format(text, obj));
			}
			// The column list comes from GetColumns, so the synonym fallback applies here too.
			// Every column name is added in order, and the index of each column whose bT() is true
			// is recorded as a key position.
			ColumnInfo[] array = GetColumns(target.D(), target.q(), target.A());
			ItemList<string> columnNames = new ItemList<string>();
			ItemList<int> keyIndexes = new ItemList<int>();
			int num = 0;
			int num2 = array.Length;
			while (num < num2)
			{
				ColumnInfo column = array[num];
				columnNames.Add(column.X());
				condition = !column.bT();
				if (!condition)
				{
					keyIndexes.Add(num);
				}
				num++;
			}
			// The key positions are copied from the ItemList into a plain int array for
			// BuildMergeStatement.
			int[] array2 = new int[keyIndexes.G()];
			num = 0;
			while (num < array2.Length)
			{
				array2[num] = keyIndexes.iJ(num);
				num++;
			}
			// Both names are shortened with the same limit that metadata lookups use before
			// BuildSqlFromName renders them.
			string text2 = BuildSqlFromName(ShortenTableName(target, tableNameMaxSize));
			string text3 = BuildSqlFromName(ShortenTableName(source, tableNameMaxSize));
			string mergeSql = BuildMergeStatement(text2, text3, columnNames, array2);
			// The MERGE is sent as a single execute command with no bound parameters.
			ExecuteQuery(new CommandRequest(new CommandText(mergeSql, null, SqlTypeCode.Execute), 1), null, 0);
		}

		public override TableRef CreateTempTable(TableRef source, TableRef target, bool dropExisting)
		{
			bool condition;
			// Three names are derived here. The source table name is shortened and optionally
			// passed through qT, the source owner only gets the optional qT, and the target name
			// is shortened like the source name. The new TableRef combines the source owner value
			// with the target name.
			string text = SqlBuilder2.W(source.A(), sqlOptions);
			text = ShortenName(text, tableNameMaxSize);
			text = ((!sqlOptions.A()) ? text : NameUtil.qT(text));
			string text2 = SqlBuilder2.W(source.q(), sqlOptions);
			text2 = ((!sqlOptions.A()) ? text2 : NameUtil.qT(text2));
			string text3 = SqlBuilder2.W(target.A(), sqlOptions);
			text3 = ShortenName(text3, tableNameMaxSize);
			text3 = ((!sqlOptions.A()) ? text3 : NameUtil.qT(text3));
			TableRef tempTable = new TableRef(null, text2, text3, text3);
			// Dropping first keeps CREATE from failing on an existing table. DropTableIfExists
			// tolerates only the missing-table error.
			if (dropExisting)
			{
				DropTableIfExists(tempTable);
			}
			string text4;
			QueryParameters parameters = new QueryParameters();
			parameters.Add(new QueryParameter("TABLE_NAME", (object)text));
			// Without a source owner, the two-argument dbms_metadata.get_ddl call is used, and
			// Oracle resolves the table in the current schema. Otherwise OWNER is bound as well.
			if (source.q() == null)
			{
				text4 = "SELECT dbms_metadata.get_ddl( 'TABLE', :TABLE_NAME) as SQL FROM DUAL";
			}
			else
			{
				text4 = "SELECT dbms_metadata.get_ddl( 'TABLE', :TABLE_NAME, :OWNER) as SQL FROM DUAL";
				parameters.Add(new QueryParameter("OWNER", (object)text2));
			}
			DataReaderWrapper reader = null;
			string text5 = null;
			// Only the first row of the DDL query is used. Its SQL is rewritten to create the temp
			// table, and reader.E() runs in finally whenever a reader was obtained.
			try
			{
				reader = ExecuteSchemaQuery(text4, parameters);
				condition = !reader.u();
				if (!condition)
				{
					string text6 = reader.l("SQL");
					text5 = BuildCreateTableStatement(text6, BuildSqlFromName(tempTable));
				}
			}
			finally
			{
				condition = reader == null;
				if (!condition)
				{
					reader.E();
				}
			}
			// If no row came back or the rewritten statement is empty, an exception names the temp
			// table and nothing is executed.
			condition = !NameUtil.qp(text5);
			if (!condition)
			{
				string sourceName = ProviderName();
				string inner = "The create '{0}' temp table operation failed.";
				object[] obj = new object[] { tempTable.f() };
				throw ErrorMessages.CreateException(sourceName, inner, obj);
			}
			ExecuteQuery(new CommandRequest(new CommandText(text5, null, SqlTypeCode.Execute), 1), null, 0);
			TableRef result = tempTable;
			return result;
		}

		public override string BuildQueryString(CacheScope query)
		{
			CommandText statement = new CommandText(query);
			// The statement passes through OracleIdentifierRules before SQL is built, so table
			// names in the query are shortened exactly as in metadata lookups.
			NameNormalizingRewriter rewriter = CreateResultFactory();
			if (rewriter != null)
			{
				rewriter.RewriteStatement(statement);
			}
			OracleTypeMapper typeMapper = new OracleTypeMapper();
			typeMapper.N(sqlOptions);
			string result = BuildPagedQuery(statement, sqlOptions, typeMapper);
			return result;
		}

		protected internal override TableInfo[] GetTablesFromSchema(string catalog, string schema, bool tables)
		{
			catalog = ((!sqlOptions.A()) ? catalog : NameUtil.qT(catalog));
			schema = ((!sqlOptions.A()) ? schema : NameUtil.qT(schema));
			TableInfo[] array = null;
			EnsureOpen();
			string text = "Invoking getTables({0}, {1})";
			string[] obj = new string[] { catalog, schema };
			LogMessage(NameUtil.aa(text, obj), SchemaProviderBase.InfoTraceLevel);
			DbConnection dbConnection = connection;
			// The tables flag chooses between the "Tables" and "Views" collections. Synonyms are
			// fetched in both cases, with a null synonym name so every synonym in the schema is
			// included.
			string collectionName = tables ? "Tables" : "Views";
			obj = new string[] { schema };
			DataReaderWrapper reader = new DataReaderWrapper(dbConnection.GetSchema(collectionName, obj));
			array = CollectTables(reader, catalog, schema, tables);
			TableInfo[] array2 = GetSynonyms(catalog, schema, null);
			TableInfo[] result;
			// Tables or views come first and synonyms are appended after them. When there are no
			// tables, the synonym array is returned as it stands.
			if (array != null && array.Length > 0)
			{
				if (array2 != null && array2.Length > 0)
				{
					ItemList<TableInfo> result2 = new ItemList<TableInfo>();
					TableInfo[] array3 = array;
					int num = 0;
					while (true)
					{
						if (num < array3.Length)
						{
							TableInfo item = array3[num];
							result2.Add(item);
							num++;
						}
						else
						{
							array3 = array2;
							num = 0;
							while (true)
							{
								if (num < array3.Length)
								{
									TableInfo item2 = array3[num];
									result2.Add(item2);
									num++;
								}
								else
								{
									result = result2.M(typeof(TableInfo));
									break;
								}
							}
							break;
						}
					}
				}
				else
				{
					result = array;
				}
			}
			else
			{
				result = array2;
			}
			return result;
		}

		protected internal override string ProviderName()
		{
			string result = "Oracle";
			return result;
		}

		protected internal override DataProvider2 CreateDialect(string catalog, string schema, TypedHashtable<string, string> properties)
		{
			// The catalog, schema and properties arguments are ignored; only the stored provider
			// name decides the result.
			DataProvider2 provider = DataProvider2.GetProviderByName(providerName);
			return provider;
		}

		protected internal override NameNormalizingRewriter CreateResultFactory()
		{
			// The rewriter captures tableNameMaxSize at the moment of the call, so
			// EnsureConnection must already have set the limit for shortening to take effect.
			NameNormalizingRewriter result = new OracleIdentifierRules(tableNameMaxSize, false, true);
			return result;
		}

		protected internal override string GetCatalogName(DataReaderWrapper reader)
		{
			// Every row reports the same catalog, whatever the row contains.
			string result = "EvdeFen";
			return result;
		}

		protected internal override string GetSchemaName(DataReaderWrapper reader)
		{
			string result = reader.l("OWNER");
			return result;
		}

		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
		{
			TextBuilder builder = new TextBuilder();
			// "user" takes priority over "userid". User, password and data source are appended
			// only when they are non-empty, each followed by ";".
			string text = properties.Lookup("user");
			if (text == null || text.Length <= 0)
			{
				text = properties.Lookup("userid");
			}
			if (text != null && text.Length > 0)
			{
				builder.tx("User Id=").tx(text).tx(";");
			}
			string text2 = properties.Lookup("password");
			if (text2 != null && text2.Length > 0)
			{
				builder.tx("Password=").tx(text2).tx(";");
			}
			// An explicit datasource wins. Otherwise server, protocol and port are required in
			// that order, and the first one missing throws DataAccessException.
			string text3 = properties.Lookup("datasource");
			if (text3 != null && text3.Length > 0)
			{
				builder.tx("Data Source=").tx(text3).tx(";");
			}
			else
			{
				string text4 = properties.Lookup("server");
				if (text4 == null || text4.Length <= 0)
				{
					throw new DataAccessException("Oracle", "To connect please provide a value for host.");
				}
				string text5 = properties.Lookup("protocol");
				if (text5 == null || text5.Length <= 0)
				{
					throw new DataAccessException("Oracle", "To connect please provide a value for protocol.");
				}
				string text6 = properties.Lookup("port");
				if (text6 == null || text6.Length <= 0)
				{
					throw new DataAccessException("Oracle", "To connect please provide a value for port.");
				}
				string text7 = properties.Lookup("servicename");
				string text8 = properties.Lookup("sid");
				if ((text7 == null || text7.Length <= 0) && (text8 == null || text8.Length <= 0))
				{
					throw new DataAccessException("Oracle", "To connect please provide a value for ServiceName or SID.");
				}
				// A service name takes precedence over a SID. For example, protocol TCP, port 1521
				// and servicename ORCL produce
				// "(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=<server>)(PORT=1521))(CONNECT_DATA=(SERVICE_NAME=ORCL)))"
				// with no trailing semicolon.
				string text9 = "(DESCRIPTION=(ADDRESS=(PROTOCOL={0})(HOST={1})(PORT={2}))(CONNECT_DATA=({3})))";
				string text10 = "";
				if (text7 != null && text7.Length > 0)
				{
					text10 = "SERVICE_NAME=" + text7;
				}
				else
				{
					text10 = "SID=" + text8;
				}
				builder.tx("Data Source=");
				builder.tx(NameUtil.aa(text9, new string[]
				{
					text5,
					text4,
					text6,
					text10
				}));
			}
			string text11 = properties.Lookup("integratedsecurity");
			// NameUtil.TT is given the option and false. The leading semicolon in the appended
			// text separates it from a descriptor, which ends without one.
			if (text11 != null && text11.Length >= 0 && NameUtil.TT(text11, false))
			{
				builder.tx(";Integrated Security=yes;");
			}
			string result = builder.ToString();
			return result;
		}

		protected internal override ColumnInfo CreateColumnInfo(DataReaderWrapper reader, ItemList<string> keyColumns, string catalog, string schema, string table)
		{
			string text = catalog;
			// reader.s receives the passed schema and table alongside the OWNER and TABLE_NAME
			// columns. The key flag uses keyColumns.Contains on COLUMN_NAME, so the names must
			// match exactly as CollectPrimaryKeys returned them.
			string text2 = reader.s("OWNER", schema);
			string text3 = reader.s("TABLE_NAME", table);
			string text4 = reader.l("COLUMN_NAME");
			int num = GetDbTypeFromName(reader.l("DATATYPE"));
			int num2 = reader.D("LENGTH", 2000);
			// The searchable value from GetSearchableValue, called with -99 and the DATATYPE text,
			// is stored in the column's property bag under "isSearchable".
			string value = GetSearchableValue(-99, reader.l("DATATYPE"));
			ColumnConverter properties = new ColumnConverter();
			properties.f("isSearchable", value);
			int value2 = reader.W("ID");
			string text5 = "[{0}].[{1}].[{2}].[{3}]";
			ColumnInfo result = new ColumnInfo(value2, NameUtil.aa(text5, new string[]
			{
				text,
				text2,
				text3,
				text4
			}), text, text2, text3, null, text4, null, num, num2, TypeSizes.Y(reader.W("PRECISION"), num2), reader.W("SCALE"), SchemaProviderBase.GetSqlTypeName(num), false, true, false, NameUtil.TT(reader.l("NULLABLE"), false), false, keyColumns.Contains(text4), false, null, null, properties);
			return result;
		}

		private string GetIdentityColumn(string table)
		{
			// Returns the first column name, ordered by position, among primary-key constraint
			// columns for the given table name. It returns null when no row matches, and wraps any
			// failure in DataAccessException.
			string text = "SELECT cols.column_name, cols.position\nFROM all_constraints cons, all_cons_columns cols\nWHERE cols.table_name = :TABLE_NAME\nAND cons.constraint_type = 'P'\nAND cons.constraint_name = cols.constraint_name\nAND cons.owner = cols.owner\nORDER BY cols.table_name, cols.position";
			QueryParameters parameters = new QueryParameters();
			parameters.Add(new QueryParameter("TABLE_NAME", (object)table));
			DataReaderWrapper reader = null;
			bool condition;
			string result;
			try
			{
				reader = ExecuteSchemaQuery(text, parameters);
				condition = !reader.u();
				if (!condition)
				{
					result = reader.l("column_name");
					return result;
				}
			}
			catch (Exception innerException)
			{
				throw new DataAccessException("GetIdentityColumn", ErrorMessages2.Y(innerException));
			}
			finally
			{
				condition = reader == null;
				if (!condition)
				{
					reader.E();
				}
			}
			result = null;
			return result;
		}

		protected internal override int GetDbTypeFromName(string typeName)
		{
			int result;
			// The upper-cased name is matched first, so "timestamp(6)" maps to 6, while a bare
			// "TIMESTAMP" falls through. A name that NameUtil.TF matches with "BLOB" maps to 1,
			// and everything else goes to the base mapping. A null name throws at ToUpper.
			bool condition = Regex.IsMatch(typeName.ToUpper(), "TIMESTAMP\\([0-9]+\\)");
			if (condition)
			{
				result = 6;
			}
			else
			{
				condition = NameUtil.TF("BLOB", typeName);
				if (condition)
				{
					result = 1;
				}
				else
				{
					result = base.GetDbTypeFromName(typeName);
				}
			}
			return result;
		}

		protected internal override object ConvertValue(object value, int typeCode, int scale)
		{
			object result;
			// DateFormatter values are converted before the type checks, so their converted form
			// then goes through the same checks.
			bool condition = value is DateFormatter;
			if (condition)
			{
				value = ((DateFormatter)value).Y().tf();
			}
			condition = typeCode == 6;
			if (condition)
			{
				// For code 6, strings are passed through DateFormatter.s(...).tf(). For code 3,
				// booleans become 1 or 0. Any other value is returned unchanged.
				condition = value is string;
				if (condition)
				{
					value = DateFormatter.s((string)value).tf();
				}
			}
			else
			{
				condition = typeCode == 3;
				if (condition)
				{
					condition = value is bool;
					if (condition)
					{
						value = (bool)value ? 1 : 0;
					}
				}
			}
			result = value;
			return result;
		}

		protected internal override object GetColumnValue(IDataReader reader, int ordinal, int typeCode)
		{
			object result;
			bool condition = typeCode == 6;
			if (condition)
			{
				object value = reader.GetValue(ordinal);
				condition = value is DateTime;
				if (condition)
				{
					// Only the Kind changes: the ticks are copied, so the clock value stays the
					// same but is labelled UTC. Non-DateTime values such as DBNull are returned as
					// read.
					result = new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc);
					return result;
				}
				result = value;
			}
			else
			{
				result = base.GetColumnValue(reader, ordinal, typeCode);
			}
			return result;
		}

		protected internal override SqlDialect CreateSqlOptions()
		{
			SqlDialect options = base.CreateSqlOptions();
			// Lower-case storage defaults to false and upper-case storage to true when the
			// connection options give no value.
			options.u(NameUtil.TT(GetConnectionOption("StoresLowerCaseIdentifiers"), false));
			options.I(NameUtil.TT(GetConnectionOption("StoresUpperCaseIdentifiers"), true));
			SqlDialect result = options;
			return result;
		}

		protected internal override ISchemaProvider CreateSchemaProvider()
		{
			// The returned reader applies the CompareColumns override defined below.
			ISchemaProvider result = new ColumnOrderComparer(this, logger);
			return result;
		}

		protected internal override DbParameter CreateDbParameter(DbCommand command, QueryParameter parameter, ParameterInfo2 info, int index)
		{
			DbParameter dbParameter = base.CreateDbParameter(command, parameter, info, index);
			// The base parameter is built first and then adjusted. When parameter.Y() is 1 or 2,
			// Size is set to 8000, and when it is 1 the value is also replaced with DBNull.
			bool condition = parameter.Y() == 1 || parameter.Y() == 2;
			if (condition)
			{
				condition = parameter.Y() == 1;
				if (condition)
				{
					dbParameter.Value = DBNull.Value;
				}
				dbParameter.Size = 8000;
			}
			DbParameter result = dbParameter;
			return result;
		}

		protected internal override TableInfo CreateTableInfo(DataReaderWrapper reader, string catalog, string schema, bool isTable)
		{
			string text = null;
			string tableType = null;
			// isTable decides whether the name comes from table_name or view_name. The owner is
			// resolved through NameUtil.TW with the passed schema.
			bool condition = !isTable;
			if (!condition)
			{
				text = reader.l("table_name");
				tableType = "TABLE";
			}
			else
			{
				text = reader.l("view_name");
				tableType = "VIEW";
			}
			TableInfo result = new TableInfo(catalog, NameUtil.TW(reader.l("OWNER"), schema), text, tableType, null, null, false, null);
			return result;
		}

		protected internal override string GetKeyColumnName(DataReaderWrapper reader, string catalog, string schema, string table)
		{
			string result = reader.l("COLUMN_NAME");
			return result;
		}

		private void DropTableIfExists(TableRef table)
		{
			// The PL/SQL block drops the table dynamically and re-raises every error except
			// SQLCODE -942 (table or view does not exist), so a missing table is not an error. The
			// rendered name is inserted directly into the dynamic SQL text.
			string format = "BEGIN\n  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n  EXCEPTION\n  WHEN OTHERS THEN\n  IF SQLCODE != -942 THEN\n    RAISE;\n  END IF;\nEND;";
			string text = BuildSqlFromName(table);
			string text2 = NameUtil.aa(format, new string[]
			{
				text
			});
			CommandRequest request = new CommandRequest(new CommandText(text2, null, SqlTypeCode.Execute), 1);
			ExecuteQuery(request, new QueryParameters(), 0);
		}

		private string BuildCreateTableStatement(string ddl, string tableName)
		{
			IdentifierInput input = new IdentifierInput(ddl);
			input.E("CREATE");
			input.E("TABLE");
			IdentifierParser.H(input, DbTypeMapper.VJ());
			// The statement is rebuilt as CREATE TABLE, then the temp table's name, then what
			// ColumnDefinitionBuilder.E returns for the DDL and input.r(). It runs after input.E
			// is called for CREATE and TABLE and after IdentifierParser.H.
			string text = "CREATE TABLE " + tableName + " " + ColumnDefinitionBuilder.E(ddl, input.r());
			string result = text;
			return result;
		}

		private string BuildMergeStatement(string target, string source, ItemList<string> columns, int[] keyIndexes)
		{
			TextBuilder joinCondition = new TextBuilder();
			TextBuilder updateSet = new TextBuilder();
			TextBuilder insertColumns = new TextBuilder();
			TextBuilder insertValues = new TextBuilder();
			bool condition;
			int num = 0;
			while (true)
			{
				// One pass per column. Each column goes into the INSERT list and, as B.column,
				// into VALUES. A key column is added to the ON condition as A.col=B.col, joined
				// with AND, and a non-key column goes into SET. For example, columns ID and NAME
				// with key [0] give ON (A.ID=B.ID), SET A.NAME=B.NAME, and INSERT (ID,NAME) VALUES
				// (B.ID,B.NAME), with identifiers quoted.
				if (num < columns.G())
				{
					string column = columns.iJ(num);
					condition = insertColumns.f() > 0;
					if (condition)
					{
						insertColumns.tx(",");
					}
					insertColumns.tx(QuoteIdentifier(column));
					bool flag = false;
					int num2 = 0;
					while (true)
					{
						condition = num2 < keyIndexes.Length;
						if (!condition)
						{
							break;
						}
						condition = keyIndexes[num2] == num;
						if (condition)
						{
							flag = true;
							condition = joinCondition.f() > 0;
							if (condition)
							{
								joinCondition.tx(" AND ");
							}
							joinCondition.tx("A.").tx(QuoteIdentifier(column)).tx("=B.").tx(QuoteIdentifier(column));
							break;
						}
						num2++;
					}
					if (!flag)
					{
						condition = updateSet.f() > 0;
						if (condition)
						{
							updateSet.tx(",");
						}
						updateSet.tx("A.").tx(QuoteIdentifier(column)).tx("=B.").tx(QuoteIdentifier(column));
					}
					condition = insertValues.f() > 0;
					if (condition)
					{
						insertValues.tx(",");
					}
					insertValues.tx("B.").tx(QuoteIdentifier(column));
					num++;
					continue;
				}
				// When every column is a key, the WHEN MATCHED clause is left out entirely rather
				// than emitting an empty SET list.
				string result = "MERGE INTO " + target + " A USING " + source + " B ON (" + joinCondition.ToString() + ")"
					+ ((updateSet.f() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + updateSet.ToString()) : "")
					+ " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
				return result;
			}
		}

		private string BuildPagedQuery(CommandText statement, SqlDialect options, DialectOptions typeMapper)
		{
			SourceNode2 paging = statement.T();
			SqlDialect2 builder = SqlDialect2.CreateWithMapper(typeMapper);
			builder.ApplyProfile(options);
			// Without paging information, the plain SQL from BuildTableReference is returned.
			bool condition = paging != null;
			string text;
			string text2;
			string result;
			if (condition)
			{
				// ROWNUM numbers the inner query's rows as row_number. When both M() and N() are
				// positive, with M()=20 and N()=10, the filter keeps row_number 21 through 30.
				string format = "SELECT * FROM ( SELECT sql.*, rownum row_number FROM ({0}) sql ) WHERE row_number {1}";
				condition = paging.N() > 0 && paging.M() > 0;
				if (condition)
				{
					text = "> " + paging.M() + " and row_number <= " + (paging.N() + paging.M());
					text = NameUtil.aa(format, new string[]
					{
						builder.BuildTableReference(statement.K()),
						text
					});
					result = text;
					return result;
				}
				// With only one bound positive, a positive M() gives "> M()", and otherwise a
				// positive N() gives "<= N()". For example, N()=10 alone keeps rows 1 through 10.
				condition = paging.N() > 0 || paging.M() > 0;
				if (condition)
				{
					condition = paging.M() > 0;
					if (condition)
					{
						text2 = "> " + paging.M();
						text = NameUtil.aa(format, new string[]
						{
							builder.BuildTableReference(statement.K()),
							text2
						});
						result = text;
					}
					else
					{
						text = format;
						condition = paging.N() > 0;
						if (condition)
						{
							string text3 = "<= " + paging.N();
							text = NameUtil.aa(format, new string[]
							{
								builder.BuildTableReference(statement.K()),
								text3
							});
						}
						result = text;
					}
					return result;
				}
			}
			result = builder.BuildTableReference(statement.K());
			return result;
		}

		private TableInfo[] GetSynonyms(string catalog, string schema, string synonym)
		{
			EnsureOpen();
			// The schema always gets the optional qT pass. The synonym is shortened and passed
			// through qT only when it is non-empty, matching how GetSynonymColumns prepared the
			// table name.
			schema = ((!sqlOptions.A()) ? schema : NameUtil.qT(schema));
			QueryParameters parameters = new QueryParameters();
			TextBuilder query = new TextBuilder();
			query.tx("SELECT * FROM ALL_SYNONYMS");
			bool condition = NameUtil.qp(synonym);
			if (!condition)
			{
				synonym = ShortenName(synonym, tableNameMaxSize);
				synonym = ((!sqlOptions.A()) ? synonym : NameUtil.qT(synonym));
			}
			string text = "Invoking getSynonyms({0}, {1})";
			string[] obj = new string[] { catalog, schema };
			LogMessage(NameUtil.aa(text, obj), SchemaProviderBase.InfoTraceLevel);
			// The WHERE clause depends on what is present: both values filter on owner and name,
			// only a schema filters on owner, only a synonym filters on name, and neither returns
			// every row of ALL_SYNONYMS.
			condition = NameUtil.qp(synonym) || NameUtil.qp(schema);
			if (!condition)
			{
				query.tx(" WHERE OWNER = :OWNER AND SYNONYM_NAME = :SYNONYM_NAME");
				parameters.Add(new QueryParameter("OWNER", (object)schema));
				parameters.Add(new QueryParameter("SYNONYM_NAME", (object)synonym));
			}
			else
			{
				condition = NameUtil.qp(schema);
				if (!condition)
				{
					query.tx(" WHERE OWNER = :OWNER");
					parameters.Add(new QueryParameter("OWNER", (object)schema));
				}
				else
				{
					condition = NameUtil.qp(synonym);
					if (!condition)
					{
						query.tx(" WHERE SYNONYM_NAME = :SYNONYM_NAME");
						parameters.Add(new QueryParameter("SYNONYM_NAME", (object)synonym));
					}
				}
			}
			DataReaderWrapper reader = ExecuteSchemaQuery(query.ToString(), parameters);
			ItemList<TableInfo> result = new ItemList<TableInfo>();
			try
			{
				// Each row becomes a TableInfo of type "TABLE" under the synonym's own owner and
				// name. The target table and owner are stored under SynonymTableName and
				// SynonymTableSchema, which GetSynonymColumns reads back.
				while (reader.u())
				{
					string synonymName = reader.l("SYNONYM_NAME");
					string owner = reader.l("OWNER");
					string tableName = reader.l("TABLE_NAME");
					string tableOwner = reader.l("TABLE_OWNER");
					ColumnConverter properties = new ColumnConverter();
					properties.f("SynonymTableName", tableName);
					properties.f("SynonymTableSchema", tableOwner);
					TableInfo item = new TableInfo(GetCatalogName(reader), owner, synonymName, "TABLE", null, null, false, properties);
					result.Add(item);
				}
			}
			finally
			{
				reader.E();
			}
			TableInfo[] result2 = result.M(typeof(TableInfo));
			return result2;
		}

		private ColumnInfo[] GetSynonymColumns(string catalog, string schema, string table)
		{
			EnsureOpen();
			catalog = ((!sqlOptions.A()) ? catalog : NameUtil.qT(catalog));
			schema = ((!sqlOptions.A()) ? schema : NameUtil.qT(schema));
			table = ShortenName(table, tableNameMaxSize);
			table = ((!sqlOptions.A()) ? table : NameUtil.qT(table));
			ColumnInfo[] array3 = null;
			TableInfo synonym = null;
			bool condition = NameUtil.qp(table);
			if (!condition)
			{
				// Only the first matching synonym is used, even if several rows come back.
				TableInfo[] array = GetSynonyms(catalog, schema, table);
				condition = array != null && array.Length > 0;
				if (condition)
				{
					synonym = array[0];
				}
			}
			condition = synonym != null;
			if (condition)
			{
				string targetTable = synonym.D("SynonymTableName");
				string targetSchema = synonym.D("SynonymTableSchema");
				// The target's columns are fetched with a null catalog through GetColumns, which
				// can itself fall back to synonyms again.
				array3 = GetColumns(null, targetSchema, targetTable);
			}
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
			condition = array3 != null && array3.Length > 0;
			if (condition)
			{
				for (int i = 0; i < array3.Length; i++)
				{
					ColumnInfo column = array3[i];
					// Each target column is copied with its schema and table replaced by the
					// synonym's, so callers see columns labelled with the name they asked for.
					ColumnInfo item = new ColumnInfo(column.Y(), column.H(), column.T(), schema, table, column.G(), column.X(), column.C(), column.p(), column.f(), column.j(), column.v(), column.N(), column.W(), column.z(), column.bY(), column.bb(), column.bH(), column.bT(), column.be(), column.bl(), column.bI(), column.bG());
					columns.Add(item);
				}
			}
			ColumnInfo[] result = columns.M(typeof(ColumnInfo));
			return result;
		}

		public static bool IsOracleConnection(string name)
		{
			// An empty name gives false. Otherwise NameUtil.TE tests the name against the three
			// provider names.
			bool result = !NameUtil.qp(name) && (NameUtil.TE(name, "oracle database") || NameUtil.TE(name, "Oracle.DataAccess.Client") || NameUtil.TE(name, "System.Data.OracleClient"));
			return result;
		}

		private static string ShortenName(string name, int maxLength)
		{
			string text = name;
			bool condition = maxLength > 0 && text != null && text.Length > maxLength;
			if (condition)
			{
				// Null names and names at or below the limit are returned unchanged. Otherwise the
				// suffix is "_" followed by four hex digits of the unsigned hash modulo 65535,
				// five characters in all, and it is appended after ColumnDefinitionBuilder.W is
				// called with 0 and 25.
				string text2 = "_" + ((uint)text.GetHashCode() % 65535u).ToString("X4");
				text = ColumnDefinitionBuilder.W(text, 0, 30 - text2.Length);
				text += text2;
			}
			string result;
			result = text;
			return result;
		}

		private static TableRef ShortenTableName(TableRef table, int maxLength)
		{
			string text = table.A();
			TableRef result;
			// A name within the limit returns the very same instance. Callers such as
			// RewriteFromItem detect a change by comparing references. Otherwise table.X() decides
			// whether table.M() is kept or replaced by null.
			if (text.Length <= maxLength)
			{
				result = table;
			}
			else
			{
				text = ShortenName(text, maxLength);
				bool condition = table.X();
				if (condition)
				{
					result = new TableRef(table.D(), table.q(), text, table.M(), table.C(), table.u(), table.o(), table.I());
				}
				else
				{
					result = new TableRef(table.D(), table.q(), text, null, table.C(), table.u(), table.o(), table.I());
				}
			}
			return result;
		}

		/// <summary>
		/// Rewrites table references so that their names fit the provider's length limit.
		/// </summary>
		private sealed class OracleIdentifierRules : NameNormalizingRewriter
		{
			private int maxNameLength = -1;

			public OracleIdentifierRules(int maxNameLength, bool firstOption, bool secondOption) : base(firstOption, secondOption)
			{
				this.maxNameLength = maxNameLength;
			}

			protected override ColumnDefinition RewriteFromItem(ColumnDefinition item)
			{
				// Only SourceMapping items with a non-null iJ() are rebuilt. A wildcard is rebuilt
				// as a WildcardColumn, and any other item as a SourceMapping whose iy() decides
				// whether W() is carried over. The base rewrite always runs afterwards.
				bool condition = item is SourceMapping && item.iJ() != null;
				if (condition)
				{
					TableRef shortened = OracleSchemaProvider.ShortenTableName(item.iJ(), maxNameLength);
					condition = shortened != item.iJ();
					if (condition)
					{
						condition = item is WildcardColumn;
						if (condition)
						{
							item = new WildcardColumn(shortened);
						}
						else
						{
							condition = item.iy();
							if (condition)
							{
								item = new SourceMapping(shortened, item.A(), item.W(), item.@in());
							}
							else
							{
								item = new SourceMapping(shortened, item.A(), item.@in());
							}
						}
					}
				}
				ColumnDefinition result;
				result = base.RewriteFromItem(item);
				return result;
			}

			protected override TableRef RewriteTableReference(TableRef table)
			{
				// The base rewrite receives the shortened reference only when ShortenTableName
				// returned a new instance, and the original otherwise.
				TableRef shortened = OracleSchemaProvider.ShortenTableName(table, maxNameLength);
				bool condition = shortened != table;
				TableRef result;
				if (condition)
				{
					result = base.RewriteTableReference(shortened);
				}
				else
				{
					result = base.RewriteTableReference(table);
				}
				return result;
			}

			protected override string[] GetColumnTypeDefinition(string typeName, string length, string precision, bool unlimited)
			{
				string[] result = new string[]
				{
					"",
					"",
					""
				};
				int typeCode = SchemaProviderBase.GetDbTypeFromSqlType(typeName);
				int size = NameUtil.l(length, -1);
				switch (typeCode)
				{
				case 16:
					// A known size that is unlimited or at most 4000 gives VARCHAR2 with that
					// size, so 100 gives VARCHAR2 and "100". A size of 5000 that is not unlimited,
					// or a missing or unparsable length (-1), gives CLOB. The third slot is never
					// filled here.
					if (size != -1 && (unlimited || size <= 4000))
					{
						result[0] = "VARCHAR2";
						result[1] = size.ToString();
					}
					else
					{
						result[0] = "CLOB";
					}
					break;
				case 2:
				case 3:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
					result[0] = "NUMBER";
					break;
				case 6:
				case 17:
					result[0] = "TIMESTAMP";
					break;
				case 5:
					result[0] = "DATE";
					break;
				case 1:
					result[0] = "BLOB";
					break;
				default:
					string source = "OracleDataAccess";
					string inner = "The data type {0} is not supported in DDL statement.";
					object[] obj = new object[]
					{
						typeName
					};
					// Any type code not listed above throws, naming the SQL type, rather than
					// emitting a guessed column type.
					throw ErrorMessages.CreateException(source, inner, obj);
				}
				return result;
			}
		}

		/// <summary>
		/// Schema reader that treats long string columns as matching when comparing columns.
		/// </summary>
		private sealed class ColumnOrderComparer : SchemaProviderFactory
		{
			public ColumnOrderComparer(SchemaProviderBase provider, ILogger logger) : base(provider, logger, 0)
			{
			}

			protected internal override int CompareColumns(ColumnInfo left, ColumnInfo right)
			{
				int result;
				// When right.p() is 16 and right.f() exceeds 255, the result is 0 without
				// consulting the base comparison, so the two columns count as matching.
				bool condition = right.p() == 16 && right.f() > 255;
				if (condition)
				{
					result = 0;
				}
				else
				{
					result = base.CompareColumns(left, right);
				}
				return result;
			}
		}
	}
}
