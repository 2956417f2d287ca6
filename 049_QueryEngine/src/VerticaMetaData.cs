/*
 * Reads Vertica catalog metadata and runs Vertica-specific DDL and MERGE statements for the shared
 * connection base class. Metadata calls query the v_catalog system views with named parameters and
 * hand the readers to base-class readers, or build column and parameter descriptors themselves.
 * GetTypeCode and MapClrType turn Vertica type names and CLR types into the integer type codes
 * that the column descriptors and CreateDataTypeTable also use. OpenConnection may fill
 * catalogName, which later SQL embeds as a literal. ExecuteMerge fetches the source columns
 * through GetColumns and then hands them to ExecuteMergeStatement, which builds one MERGE INTO
 * statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace QueryEngine
{
	internal class VerticaMetaData : RealDbConnectionBase
	{
		/// <summary>
		/// Database name written as the literal TABLE_CAT, PKTABLE_CAT and FKTABLE_CAT value in the
		/// schema, primary-key and foreign-key queries. It is assigned only in OpenConnection, and
		/// only when usesCustomLogger is true, so otherwise it stays null for the life of the
		/// instance.
		/// </summary>
		private string catalogName = null;

		public VerticaMetaData(AdapterOptions options) : base(options)
		{
		}

		public override QueryOptions GetConnectionOptions()
		{
			QueryOptions options = base.GetConnectionOptions();
			return options;
		}

		/// <summary>
		/// Returns the connected database as the only catalog, without enumerating other databases.
		/// </summary>
		public override TypeNameKey[] GetCatalogs()
		{
			this.EnsureOpened();
			LogInfo("Invoking getCatalogs()", RealDbConnectionBase.InfoLogLevel);
			// DBNAME() yields one row with one column, aliased TABLE_CAT so that ReadCatalogs
			// finds it under that name.
			TypeNameKey[] catalogs = this.ReadCatalogs(this.ExecuteSimpleQuery("SELECT DBNAME() AS TABLE_CAT", (DataValueCollection)null));
			return catalogs;
		}

		/// <summary>
		/// Lists every schema in v_catalog.schemata, ordered by name. The SQL does not filter on
		/// the catalog argument. The TABLE_CAT literal comes from the catalogName field, and the
		/// argument is only passed on to ReadSchemas.
		/// </summary>
		public override NamedDescriptor[] GetSchemas(string catalog)
		{
			this.EnsureOpened();
			string logFormat = "Invoking getSchemas({0})";
			DataReaderWrapper reader;
			TextBuilder sql;
			NamedDescriptor[] schemas;
			string[] logArgs = new string[1];
			logArgs[0] = catalog;
			LogInfo(StringUtil.FormatMessage(logFormat, logArgs), RealDbConnectionBase.InfoLogLevel);
			sql = new TextBuilder();
			sql.Append("SELECT '");
			// The name is spliced into a string literal rather than bound as a parameter, so its
			// quotes are doubled first. For example, db'x becomes 'db''x' in the SQL.
			sql.Append(EscapeLiteral(catalogName));
			sql.Append("' AS TABLE_CAT, schema_name AS TABLE_SCHEM FROM v_catalog.schemata ORDER BY schema_name");
			reader = this.ExecuteSimpleQuery(sql.ToString(), (DataValueCollection)null);
			schemas = ReadSchemas(reader, catalog);
			return schemas;
		}

		/// <summary>
		/// Uses the ADO.NET "Tables" schema collection instead of SQL. Unlike the other metadata
		/// methods it does not call EnsureOpened, so Connection must already be open when this
		/// runs.
		/// </summary>
		protected internal override CacheKey[] GetTablesByType(string catalog, string schema, bool isTable)
		{
			DbConnection connection = Connection;
			string collectionName = "Tables";
			DataReaderWrapper reader;
			CacheKey[] tables;
			// Restriction slots are positional: 0 is catalog and 1 is schema. Slot 2, the table
			// name, stays null so every table matches. Slot 3 selects TABLE or VIEW from isTable.
			// A null catalog or schema leaves that slot unrestricted.
			string[] restrictions = new string[4];
			restrictions[0] = catalog;
			restrictions[1] = schema;
			restrictions[3] = isTable ? "TABLE" : "VIEW";
			reader = new DataReaderWrapper(connection.GetSchema(collectionName, restrictions));
			tables = ReadTables(reader, catalog, schema, isTable);
			return tables;
		}

		/// <summary>
		/// Builds column descriptors for one table from v_catalog.odbc_columns, joined to schema
		/// and database names, in ordinal order. Each row that passes the catalog and schema check
		/// goes through CreateColumnInfo, which marks key columns by using the set fetched first.
		/// </summary>
		public override ColumnMetadata[] GetColumns(string catalog, string schema, string table)
		{
			this.EnsureOpened();
			string logFormat = "Invoking getColumns({0}, {1}, {2})";
			TypedList<string> keyColumns;
			DataValueCollection parameters;
			StringBuilder filter, sql;
			DataReaderWrapper reader;
			TypedList<ColumnMetadata> columns;
			string columnCatalog, columnSchema;
			ColumnMetadata column;
			ColumnMetadata[] result;
			string[] logArgs = new string[3];
			logArgs[0] = catalog;
			logArgs[1] = schema;
			logArgs[2] = table;
			LogInfo(StringUtil.FormatMessage(logFormat, logArgs), RealDbConnectionBase.InfoLogLevel);
			// The key set comes from a separate query, and it is needed before any row is read
			// because CreateColumnInfo tests each column name against it.
			keyColumns = GetKeyColumnSet(catalog, schema, table);
			parameters = new DataValueCollection();
			filter = new StringBuilder();
			// The table name is always bound, even when null or empty, so the WHERE clause is
			// never empty and later conditions can safely start with AND.
			parameters.Add(new DataValue("table_name", (object)table));
			filter.Append("WHERE c.table_name = @table_name");
			// Catalog and schema narrow the query only when non-empty. For example, catalog "db"
			// and schema "" give WHERE c.table_name = @table_name AND
			// sv.database_name=@database_name.
			if (!StringUtil.IsNullOrEmpty(catalog))
			{
				parameters.Add(new DataValue("database_name", (object)catalog));
				filter.Append(" AND sv.database_name=@database_name");
			}
			if (!StringUtil.IsNullOrEmpty(schema))
			{
				parameters.Add(new DataValue("schema_name", (object)schema));
				filter.Append(" AND sv.schema_name=@schema_name");
			}
			sql = new StringBuilder();
			sql.Append("SELECT c.ordinal_position,");
			sql.Append("         sv.database_name,");
			sql.Append("         sv.schema_name,");
			sql.Append("         c.table_name,");
			sql.Append("         c.column_name,");
			sql.Append("         c.data_type,");
			sql.Append("         c.data_type_name,");
			sql.Append("         c.column_size,");
			sql.Append("         c.decimal_digits as numeric_scale, c.is_nullable, c.is_identity, c.remarks ");
			// odbc_columns has no database column, so a LEFT JOIN pairs each schema with databases
			// whose owner matches the schema owner. Columns whose schema finds no match still
			// appear, with null database_name.
			sql.Append("FROM (v_catalog.odbc_columns AS c ");
			sql.Append("LEFT JOIN ");
			sql.Append("    (SELECT s.schema_name,");
			sql.Append("         d.database_name");
			sql.Append("    FROM v_catalog.schemata AS s");
			sql.Append("    LEFT JOIN v_catalog.databases AS d");
			sql.Append("        ON s.schema_owner = d.owner_name) AS sv");
			sql.Append("        ON sv.schema_name = c.schema_name ) AS csv ");
			sql.Append(filter.ToString());
			sql.Append("    ORDER BY c.ordinal_position");
			reader = this.ExecuteSimpleQuery(sql.ToString(), parameters);
			columns = new TypedList<ColumnMetadata>();
			// A null reader produces an empty array rather than an error.
			if (reader != null)
			{
				try
				{
					while (reader.Read())
					{
						columnCatalog = reader.GetString("database_name");
						columnSchema = reader.GetString("schema_name");
						// Rows are filtered again in code, this time case-insensitively. An empty
						// catalog or schema argument accepts any value, including the null
						// database_name from the LEFT JOIN.
						bool matches = (StringUtil.IsNullOrEmpty(catalog) || StringUtil.EqualsIgnoreCase(catalog, columnCatalog)) && (StringUtil.IsNullOrEmpty(schema) || StringUtil.EqualsIgnoreCase(schema, columnSchema));
						if (matches)
						{
							column = CreateColumnInfo(reader, keyColumns, columnCatalog, columnSchema, table);
							// CreateColumnInfo may return null; such rows are skipped and are not
							// counted.
							if (column != null)
							{
								string columnFormat = "ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}";
								logArgs = new string[9];
								logArgs[0] = column.GetName();
								logArgs[1] = column.GetQualifier();
								logArgs[2] = column.GetDisplayName();
								logArgs[3] = column.GetSystemType();
								logArgs[4] = string.Concat(column.GetPrecision());
								logArgs[5] = string.Concat(column.GetMaxLength());
								logArgs[6] = string.Concat(column.GetFieldSize());
								logArgs[7] = string.Concat(column.GetStoreIndex());
								logArgs[8] = string.Concat(column.IsHidden());
								LogInfo(StringUtil.FormatMessage(columnFormat, logArgs), RealDbConnectionBase.InfoLogLevel);
								columns.Add(column);
							}
						}
					}
				}
				finally
				{
					try
					{
						// Failures while disposing are swallowed so they cannot hide an exception
						// from the read loop or discard the collected columns.
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
			LogInfo("Success getColumns. columnCount:" + columns.CountItems(), RealDbConnectionBase.InfoLogLevel);
			result = columns.ToTypedArray(typeof(ColumnMetadata));
			return result;
		}

		/// <summary>
		/// Reads primary-key columns from v_catalog.primary_keys, optionally filtered by schema and
		/// table, and ordered by key sequence. The catalog argument does not filter the SQL.
		/// </summary>
		public override IndexDefinition[] GetPrimaryKeyInfos(string catalog, string schema, string table)
		{
			this.EnsureOpened();
			string logFormat = "Invoking getPrimaryKeys({0}, {1}, {2})";
			TextBuilder filter, sql;
			DataReaderWrapper reader;
			IndexDefinition[] keys;
			DataValueCollection parameters = new DataValueCollection();
			string[] logArgs = new string[3];
			logArgs[0] = catalog;
			logArgs[1] = schema;
			logArgs[2] = table;
			LogInfo(StringUtil.FormatMessage(logFormat, logArgs), RealDbConnectionBase.InfoLogLevel);
			// Schema and table are encoded before binding, so the parameter values carry the
			// encoded form. Because the variable is reassigned, ReadPrimaryKeys also receives the
			// encoded schema.
			schema = EncodeIdentifier(schema);
			table = EncodeIdentifier(table);
			filter = new TextBuilder();
			// The first condition added opens with WHERE and any later one joins with AND. Schema
			// "s" plus table "t" give " WHERE table_schema=@table_schema AND
			// TABLE_NAME=@table_name". With neither set, there is no WHERE and every key is
			// returned.
			if (!StringUtil.IsNullOrEmpty(schema))
			{
				if (filter.GetLength() > 0)
				{
					filter.Append(" AND ");
				}
				else
				{
					filter.Append(" WHERE ");
				}
				filter.Append("table_schema=@table_schema");
				parameters.Add(new DataValue("table_schema", (object)schema));
			}
			if (!StringUtil.IsNullOrEmpty(table))
			{
				if (filter.GetLength() > 0)
				{
					filter.Append(" AND ");
				}
				else
				{
					filter.Append(" WHERE ");
				}
				filter.Append("TABLE_NAME=@table_name");
				parameters.Add(new DataValue("table_name", (object)table));
			}
			sql = new TextBuilder();
			sql.Append("select '").Append(EscapeLiteral(catalogName)).Append("' as TABLE_CAT, ");
			sql.Append(" table_schema as TABLE_SCHEM,");
			sql.Append(" table_name as TABLE_NAME,");
			sql.Append(" column_name as COLUMN_NAME,");
			sql.Append(" ordinal_position as KEY_SEQ,");
			sql.Append(" constraint_name as PK_NAME");
			sql.Append(" from v_catalog.primary_keys ");
			sql.Append(filter);
			sql.Append(" order by TABLE_CAT, TABLE_SCHEM, TABLE_NAME, KEY_SEQ");
			reader = this.ExecuteSimpleQuery(sql.ToString(), parameters);
			keys = this.ReadPrimaryKeys(reader, catalog, schema);
			return keys;
		}

		/// <summary>
		/// Reads foreign-key relationships by joining primary_keys to the foreign_keys rows that
		/// reference the same schema, table and column. Direction 2 filters and orders by the
		/// referenced (primary-key) side; any other value uses the referencing (foreign-key) side.
		/// </summary>
		public override FieldDefinition[] GetCrossReferences(string catalog, string schema, string table, int direction)
		{
			this.EnsureOpened();
			string logFormat = "Invoking getForeignKeys({0}, {1}, {2}, {3})";
			TextBuilder filter, sql;
			DataReaderWrapper reader;
			FieldDefinition[] foreignKeys;
			DataValueCollection parameters = new DataValueCollection();
			string[] logArgs = new string[4];
			logArgs[0] = catalog;
			logArgs[1] = schema;
			logArgs[2] = table;
			logArgs[3] = string.Concat(direction);
			LogInfo(StringUtil.FormatMessage(logFormat, logArgs), RealDbConnectionBase.InfoLogLevel);
			// As in GetPrimaryKeyInfos, the encoded names are both bound and passed on to
			// ReadForeignKeys.
			schema = EncodeIdentifier(schema);
			table = EncodeIdentifier(table);
			filter = new TextBuilder();
			if (!StringUtil.IsNullOrEmpty(schema))
			{
				if (filter.GetLength() > 0)
				{
					filter.Append(" AND ");
				}
				else
				{
					filter.Append(" WHERE ");
				}
				// With direction 2 the given table is the one being referenced, so its foreign
				// keys in other tables are returned. Otherwise it is the table holding the foreign
				// keys.
				if (direction == 2)
				{
					filter.Append("primary_keys.table_schema=@table_schema");
				}
				else
				{
					filter.Append("foreign_keys.table_schema=@table_schema");
				}
				parameters.Add(new DataValue("table_schema", (object)schema));
			}
			if (!StringUtil.IsNullOrEmpty(table))
			{
				if (filter.GetLength() > 0)
				{
					filter.Append(" AND ");
				}
				else
				{
					filter.Append(" WHERE ");
				}
				if (direction == 2)
				{
					filter.Append("primary_keys.table_name=@table_name");
				}
				else
				{
					filter.Append("foreign_keys.table_name=@table_name");
				}
				parameters.Add(new DataValue("table_name", (object)table));
			}
			sql = new TextBuilder();
			sql.Append("select '").Append(EscapeLiteral(catalogName)).Append("' as PKTABLE_CAT,");
			sql.Append(" primary_keys.table_schema as PKTABLE_SCHEM,");
			sql.Append(" primary_keys.table_name as PKTABLE_NAME, ");
			sql.Append(" primary_keys.column_name as PKCOLUMN_NAME, ");
			sql.Append("'").Append(EscapeLiteral(catalogName)).Append("' as FKTABLE_CAT,");
			sql.Append(" foreign_keys.table_schema as FKTABLE_SCHEM,");
			sql.Append(" foreign_keys.table_name as FKTABLE_NAME,");
			sql.Append(" foreign_keys.column_name as FKCOLUMN_NAME,");
			sql.Append(" primary_keys.ordinal_position as KEY_SEQ,");
			// The update and delete rules and the deferrability are constants; they are not read
			// from the catalog.
			sql.Append(" 3 as foreign_key_update_rule,");
			sql.Append(" 3 as foreign_key_delete_rule,");
			sql.Append(" foreign_keys.constraint_name as FK_NAME,");
			sql.Append(" primary_keys.constraint_name as PK_NAME,");
			sql.Append(" 7 as DEFERRABILITY");
			sql.Append(" from v_catalog.primary_keys");
			sql.Append(" join v_catalog.foreign_keys");
			sql.Append(" on primary_keys.table_name = foreign_keys.reference_table_name");
			sql.Append(" and primary_keys.table_schema = foreign_keys.reference_table_schema");
			sql.Append(" and primary_keys.column_name = foreign_keys.reference_column_name ");
			sql.Append(filter);
			// The sort follows the same side as the filter, so rows group by the table that was
			// asked about and then by KEY_SEQ.
			if (direction == 2)
			{
				sql.Append(" order by PKTABLE_CAT, PKTABLE_SCHEM, PKTABLE_NAME, KEY_SEQ");
			}
			else
			{
				sql.Append(" order by FKTABLE_CAT, FKTABLE_SCHEM, FKTABLE_NAME, KEY_SEQ");
			}
			reader = this.ExecuteSimpleQuery(sql.ToString(), parameters);
			foreignKeys = this.ReadForeignKeys(reader, catalog, schema);
			return foreignKeys;
		}

		/// <summary>
		/// Returns the names of the primary-key columns of one table, used by GetColumns to flag
		/// key columns. Catalog and schema narrow the query only when non-empty.
		/// </summary>
		internal override TypedList<string> GetKeyColumnSet(string catalog, string schema, string table)
		{
			string logFormat = "Invoking GetPrimaryKeysInternal({0}, {1}, {2})";
			TypedList<string> keyColumns;
			DataValueCollection parameters;
			StringBuilder filter, sql;
			DataReaderWrapper reader;
			TypedList<string> result;
			string[] logArgs = new string[3];
			logArgs[0] = catalog;
			logArgs[1] = schema;
			logArgs[2] = table;
			LogInfo(StringUtil.FormatMessage(logFormat, logArgs), RealDbConnectionBase.InfoLogLevel);
			keyColumns = new TypedList<string>();
			// With no table name it returns an empty list without opening the connection or
			// running SQL.
			if (StringUtil.IsNullOrEmpty(table))
			{
				result = keyColumns;
			}
			else
			{
				this.EnsureOpened();
				parameters = new DataValueCollection();
				filter = new StringBuilder();
				parameters.Add(new DataValue("table_name", (object)table));
				filter.Append("WHERE table_name = @table_name");
				if (!StringUtil.IsNullOrEmpty(catalog))
				{
					parameters.Add(new DataValue("database_name", (object)catalog));
					filter.Append(" AND database_name=@database_name");
				}
				if (!StringUtil.IsNullOrEmpty(schema))
				{
					parameters.Add(new DataValue("schema_name", (object)schema));
					filter.Append(" AND schema_name=@schema_name");
				}
				sql = new StringBuilder();
				// primary_keys holds no database name, so the same schema-owner join used in
				// GetColumns supplies database_name for the optional catalog filter.
				sql.Append("SELECT column_name FROM v_catalog.primary_keys AS pk");
				sql.Append(" LEFT JOIN");
				sql.Append(" (SELECT s.schema_name, d.database_name FROM v_catalog.schemata AS s LEFT JOIN v_catalog.databases AS d ON s.schema_owner = d.owner_name) AS sv");
				sql.Append(" ON sv.schema_name = pk.table_schema ");
				sql.Append(filter.ToString());
				reader = this.ExecuteSimpleQuery(sql.ToString(), parameters);
				// The reader is disposed even if reading fails. Unlike GetColumns, an error during
				// Dispose is not swallowed here.
				try
				{
					while (reader.Read())
					{
						keyColumns.Add(reader.GetString("column_name"));
					}
				}
				finally
				{
					reader.Dispose();
				}
				result = keyColumns;
			}
			return result;
		}

		/// <summary>
		/// Merges the rows of a source table into a target table through one MERGE statement. Every
		/// failure is reported as a provider exception with the same message format, naming both
		/// tables and the underlying error.
		/// </summary>
		public override void ExecuteMerge(QueryField sourceTable, QueryField targetTable, AlterOptions options)
		{
			ColumnMetadata[] columns;
			Exception schemaError;
			QueryField target;
			string errorText;
			// Both tables need a non-empty name from GetColumnName. Without one, the exception
			// uses UNKNOWN for both names, because they cannot be formatted.
			bool valid = sourceTable != null && !StringUtil.IsNullOrEmpty(sourceTable.GetColumnName()) && targetTable != null && !StringUtil.IsNullOrEmpty(targetTable.GetColumnName());
			object[] args;
			if (!valid)
			{
				string providerName = GetProviderName();
				string format = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
				args = new object[3];
				args[0] = "UNKNOWN";
				args[1] = "UNKNOWN";
				args[2] = "Both the source table name and the temp table name are required.";
				throw ErrorMessages.CreateException(providerName, format, args);
			}
			columns = null;
			schemaError = null;
			// The target name parts are passed through ChangeIdentifierCase, but the source parts
			// are not, so only the target follows the configured identifier case.
			target = new QueryField(ChangeIdentifierCase(targetTable.GetSchemaName()), ChangeIdentifierCase(targetTable.GetTableName()), ChangeIdentifierCase(targetTable.GetColumnName()));
			try
			{
				// The three name parts of sourceTable go in as the catalog, schema and table
				// arguments of GetColumns. Any exception is caught so that its message can be
				// folded into the merge error below.
				columns = GetColumns(sourceTable.GetSchemaName(), sourceTable.GetTableName(), sourceTable.GetColumnName());
			}
			catch (Exception ex)
			{
				schemaError = ex;
			}
			finally
			{
				// This check runs in finally, after either a successful lookup or a caught error.
				// An empty column list is treated like a failure, since a MERGE with no columns
				// cannot be built.
				valid = columns != null && columns.Length != 0;
				if (!valid)
				{
					errorText = "Failed to retrieve the source table schema";
					string providerName = GetProviderName();
					string format = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
					args = new object[3];
					args[0] = sourceTable.GetQualifiedName();
					args[1] = GetTableQualifiedName(target);
					args[2] = schemaError != null ? StringUtil.GetExceptionMessage(schemaError) : errorText;
					throw ErrorMessages.CreateException(providerName, format, args);
				}
			}
			try
			{
				// Errors from running the statement are rethrown with both qualified table names
				// added.
				ExecuteMergeStatement(sourceTable, columns, target, options);
			}
			catch (Exception ex)
			{
				string providerName = GetProviderName();
				string format = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
				args = new object[3];
				args[0] = sourceTable.GetQualifiedName();
				args[1] = GetTableQualifiedName(target);
				args[2] = StringUtil.GetExceptionMessage(ex);
				throw ErrorMessages.CreateException(providerName, format, args);
			}
		}

		/// <summary>
		/// Creates an empty table shaped like the template, optionally dropping a table of the same
		/// name first. The tempTable argument is returned unchanged. Each name is rendered by
		/// QualifyWith using double quotes.
		/// </summary>
		public override QueryField CreateTempTableFrom(QueryField templateTable, QueryField tempTable, bool dropExisting, AlterOptions options)
		{
			string templateName = templateTable.QualifyWith('"');
			string tempName = tempTable.QualifyWith('"');
			string dropSql;
			TextBuilder createSql;
			QueryField result;
			// When dropExisting is false and the table already exists, the CREATE below fails and
			// is reported as a SinkException.
			if (dropExisting)
			{
				dropSql = "DROP TABLE IF EXISTS " + tempName;
				try
				{
					ExecuteAndRelease(new SessionContext(new SqlText(dropSql, (IQueryNode)null, CommandKind.Ddl), 1), (DataValueCollection)null, 0);
				}
				catch (Exception ex)
				{
					throw new SinkException("VerticaDataAccess", "Drop temporary table failed. " + ex.Message);
				}
			}
			createSql = new TextBuilder();
			// LIKE ... INCLUDING PROJECTIONS copies the template's column definitions and also its
			// projections.
			createSql.Append("CREATE TABLE ").Append(tempName).Append(" LIKE ").Append(templateName).Append(" INCLUDING PROJECTIONS");
			try
			{
				ExecuteAndRelease(new SessionContext(new SqlText(createSql.ToString(), (IQueryNode)null, CommandKind.Ddl), 1), (DataValueCollection)null, 0);
			}
			catch (Exception ex)
			{
				throw new SinkException("VerticaDataAccess", "Create temporary table failed. " + ex.Message);
			}
			result = tempTable;
			return result;
		}

		/// <summary>
		/// Renders a query tree as SQL text with the shared dialect and the configured identifier
		/// case.
		/// </summary>
		public override string GetQueryString(IQueryNode node)
		{
			SqlText text = new SqlText(node);
			FormulaPrinter printer;
			string result;
			if (queryFormatter != null)
			{
				// The formatter runs on the SqlText wrapper before printing and may alter the tree
				// that text.GetRoot() returns.
				queryFormatter.ProcessQuery(text);
			}
			printer = FormulaPrinter.Create(identifierDialect);
			printer.SetIdentifierCase(identifierCase);
			// A ParameterizedCommand is printed after StripColumnQualifiers, which rewrites the
			// command's own parameter list in place. Other nodes are printed from the wrapper's
			// root.
			if (node is ParameterizedCommand)
			{
				result = printer.Print(StripColumnQualifiers((ParameterizedCommand)node));
			}
			else
			{
				result = printer.Print(text.GetRoot());
			}
			return result;
		}

		/// <summary>
		/// The base class opens the connection first, so Connection.Database is available when
		/// catalogName is read.
		/// </summary>
		protected internal override void OpenConnection(bool reconnect)
		{
			base.OpenConnection(reconnect);
			if (usesCustomLogger)
			{
				catalogName = Connection.Database;
			}
		}

		/// <summary>
		/// Turns one odbc_columns row into a ColumnMetadata. The type code comes from
		/// data_type_name through GetTypeCode, and precision is derived from that code and
		/// column_size.
		/// </summary>
		protected internal override ColumnMetadata CreateColumnInfo(DataReaderWrapper reader, TypedList<string> keyColumns, string catalog, string schema, string table)
		{
			string tableName = reader.GetStringOrDefault("table_name", table);
			string columnName = reader.GetString("column_name");
			string typeName = reader.GetString("data_type_name");
			int typeCode = GetTypeCode(typeName);
			// A missing column_size falls back to 2000, which then also feeds the precision
			// computation.
			int columnSize = reader.GetIntOrDefault("column_size", 2000);
			// The properties list holds alternating name and value entries: SystemDataType with
			// the raw Vertica type name, and isSearchable with the value derived from the numeric
			// data_type.
			TypedList<string> properties = new TypedList<string>();
			properties.Add("SystemDataType");
			properties.Add(typeName);
			properties.Add("isSearchable");
			properties.Add(GetIsSearchable(reader.GetInt("data_type"), ""));
			bool isNullable = StringUtil.ParseBool(reader.GetString("is_nullable"), false);
			bool isIdentity = reader.GetBoolean("is_identity");
			// ordinal_position counts from 1, and the descriptor index from 0, so position 1
			// becomes index 0. The key flag is set when the column name is in keyColumns.
			ColumnMetadata column = new ColumnMetadata(reader.GetInt("ordinal_position") - 1, catalog, schema, tableName, columnName, typeCode, 0, columnSize, ColumnTypeMapper.ComputePrecision(typeCode, columnSize), reader.GetInt("numeric_scale"), false, true, false, isNullable, false, keyColumns.Contains(columnName), isIdentity, (string)null, (string)null, (IList<string>)properties);
			return column;
		}

		/// <summary>
		/// Builds a procedure-parameter descriptor by reading fixed column ordinals, so the
		/// reader's column order must match these positions exactly. Ordinals 2 to 5 have
		/// fallbacks; the others are read without defaults.
		/// </summary>
		protected internal override ScanSettings CreateProcedureParameterInfo(DataReaderWrapper reader, string catalog, string schema, string procedure)
		{
			string procedureSchema = reader.GetStringByOrdinalOrDefault(2, schema);
			string parameterName = reader.GetStringByOrdinalOrDefault(4, "");
			string procedureName = reader.GetStringByOrdinalOrDefault(3, catalog);
			int direction = reader.GetIntByOrdinalOrDefault(5, 0);
			int typeCode = GetTypeCode(reader.GetStringByOrdinal(6));
			int precision = reader.GetIntByOrdinal(8);
			int length = reader.GetIntByOrdinal(9);
			int scale = reader.GetIntByOrdinal(10);
			string remarks = reader.GetStringByOrdinal(13);
			int ordinal = reader.GetIntByOrdinal(18);
			bool isNullable = reader.GetBooleanByOrdinal(19);
			int position = ordinal;
			// For catalog db, schema public, procedure p and parameter x, the qualified name is
			// [db].[public].[p].[@x].
			string nameFormat = "[{0}].[{1}].[{2}].[@{3}]";
			ScanSettings parameter;
			string[] nameParts = new string[4];
			nameParts[0] = catalog;
			nameParts[1] = procedureSchema;
			nameParts[2] = procedureName;
			nameParts[3] = parameterName;
			parameter = new ScanSettings(position, StringUtil.FormatMessage(nameFormat, nameParts), catalog, procedureSchema, procedureName, parameterName, direction, typeCode, length, precision, scale, isNullable, false, RealDbConnectionBase.GetTypeNameForCode(typeCode), remarks, null);
			return parameter;
		}

		protected internal override string GetProviderName()
		{
			string providerName = "Vertica";
			return providerName;
		}

		/// <summary>
		/// Always returns null and ignores the settings, so connection-string building is left to
		/// the rest of the connection code.
		/// </summary>
		protected internal override string BuildConnectionString(SynchronizedTable<string, string> settings)
		{
			string connectionString = null;
			return connectionString;
		}

		/// <summary>
		/// Always asks for the Vertica client adapter by its provider name, ignoring all three
		/// arguments.
		/// </summary>
		protected internal override DataProviderBase CreateDriver(string providerName, string connectionString, SynchronizedTable<string, string> settings)
		{
			DataProviderBase driver = DataProviderBase.GetAdapterForProvider("Vertica.Data.VerticaClient");
			return driver;
		}

		protected internal override DdlTypeRewriter CreateMetaDataFormat()
		{
			DdlTypeRewriter format = new DdlTypeRewriter(this, true, true);
			return format;
		}

		protected internal override string GetCatalogName(DataReaderWrapper reader)
		{
			string catalog = reader.GetString("TABLE_CAT");
			return catalog;
		}

		protected internal override string GetSchemaName(DataReaderWrapper reader)
		{
			string schema = reader.GetString("TABLE_SCHEM");
			return schema;
		}

		/// <summary>
		/// DateTimeValue instances are converted according to storeGmtDateTime; all other values
		/// use the base conversion.
		/// </summary>
		protected internal override object ConvertValue(object value, int typeCode, int scale)
		{
			object result;
			if (value is DateTimeValue)
			{
				result = RealDbConnectionBase.GetTimeSpanOrDate((DateTimeValue)value, storeGmtDateTime);
			}
			else
			{
				result = base.ConvertValue(value, typeCode, scale);
			}
			return result;
		}

		/// <summary>
		/// Builds the fixed list of Vertica column types that can be offered for DDL. Name is the
		/// SQL type, DefaultValue is a template whose {0} and {1} placeholders match the names in
		/// Caption, and the two flags set which entries are enabled and visible.
		/// </summary>
		protected internal override CellBatch CreateDataTypeTable()
		{
			CellBatch types = new CellBatch();
			ConnectionOptions varcharType = new ConnectionOptions();
			varcharType.Name = "VARCHAR";
			// Each Length equals the code GetTypeCode or MapClrType gives that type; for example
			// VARCHAR 16, BOOLEAN 3 and BIGINT 12.
			varcharType.Length = 16;
			varcharType.Scale = 65000;
			varcharType.DefaultValue = "VARCHAR({0})";
			varcharType.Caption = "length";
			varcharType.Description = "VARCHAR";
			varcharType.IsEnabled = false;
			varcharType.IsVisible = false;
			varcharType.Format = null;
			varcharType.Category = null;
			types.Add(varcharType);
			ConnectionOptions longVarcharType = new ConnectionOptions();
			longVarcharType.Name = "LONG VARCHAR";
			longVarcharType.Length = 16;
			// 2147483647 is int.MaxValue.
			longVarcharType.Scale = 2147483647;
			longVarcharType.DefaultValue = "LONG VARCHAR";
			longVarcharType.Caption = null;
			longVarcharType.Description = "VARCHAR";
			longVarcharType.IsEnabled = false;
			longVarcharType.IsVisible = false;
			longVarcharType.Format = null;
			longVarcharType.Category = null;
			types.Add(longVarcharType);
			ConnectionOptions booleanType = new ConnectionOptions();
			booleanType.Name = "BOOLEAN";
			booleanType.Length = 3;
			booleanType.Scale = 1;
			booleanType.DefaultValue = "BOOLEAN";
			booleanType.Caption = null;
			booleanType.Description = "BIT";
			booleanType.IsEnabled = true;
			booleanType.IsVisible = true;
			booleanType.Format = null;
			booleanType.Category = null;
			types.Add(booleanType);
			ConnectionOptions binaryType = new ConnectionOptions();
			binaryType.Name = "BINARY";
			binaryType.Length = 1;
			binaryType.Scale = 65000;
			binaryType.DefaultValue = "BINARY({0})";
			binaryType.Caption = "length";
			binaryType.Description = "BINARY";
			binaryType.IsEnabled = false;
			binaryType.IsVisible = true;
			binaryType.Format = null;
			binaryType.Category = null;
			types.Add(binaryType);
			ConnectionOptions longVarbinaryType = new ConnectionOptions();
			longVarbinaryType.Name = "LONG VARBINARY";
			longVarbinaryType.Length = 1;
			longVarbinaryType.Scale = 2147483647;
			longVarbinaryType.DefaultValue = "LONG VARBINARY";
			longVarbinaryType.Caption = null;
			longVarbinaryType.Description = "BINARY";
			longVarbinaryType.IsEnabled = false;
			longVarbinaryType.IsVisible = true;
			longVarbinaryType.Format = null;
			longVarbinaryType.Category = null;
			types.Add(longVarbinaryType);
			ConnectionOptions bigintType = new ConnectionOptions();
			bigintType.Name = "BIGINT";
			bigintType.Length = 12;
			bigintType.Scale = 19;
			bigintType.DefaultValue = "BIGINT";
			bigintType.Caption = null;
			bigintType.Description = "BIGINT";
			bigintType.IsEnabled = true;
			bigintType.IsVisible = true;
			bigintType.Format = null;
			bigintType.Category = null;
			types.Add(bigintType);
			ConnectionOptions integerType = new ConnectionOptions();
			integerType.Name = "INTEGER";
			integerType.Length = 11;
			integerType.Scale = 10;
			integerType.DefaultValue = "INTEGER";
			integerType.Caption = null;
			integerType.Description = "INTEGER";
			integerType.IsEnabled = true;
			integerType.IsVisible = true;
			integerType.Format = null;
			integerType.Category = null;
			types.Add(integerType);
			ConnectionOptions smallintType = new ConnectionOptions();
			smallintType.Name = "SMALLINT";
			smallintType.Length = 10;
			smallintType.Scale = 5;
			smallintType.DefaultValue = "SMALLINT";
			smallintType.Caption = null;
			smallintType.Description = "SMALLINT";
			smallintType.IsEnabled = true;
			smallintType.IsVisible = true;
			smallintType.Format = null;
			smallintType.Category = null;
			types.Add(smallintType);
			ConnectionOptions floatType = new ConnectionOptions();
			floatType.Name = "FLOAT";
			floatType.Length = 15;
			floatType.Scale = 24;
			floatType.DefaultValue = "FLOAT";
			floatType.Caption = null;
			floatType.Description = "FLOAT";
			floatType.IsEnabled = true;
			floatType.IsVisible = true;
			floatType.Format = null;
			floatType.Category = null;
			types.Add(floatType);
			// This second FLOAT entry is told apart from the first only by Length 8 against 15,
			// Scale 53 against 24, and its DOUBLE description.
			ConnectionOptions doubleType = new ConnectionOptions();
			doubleType.Name = "FLOAT";
			doubleType.Length = 8;
			doubleType.Scale = 53;
			doubleType.DefaultValue = "FLOAT";
			doubleType.Caption = null;
			doubleType.Description = "DOUBLE";
			doubleType.IsEnabled = true;
			doubleType.IsVisible = true;
			doubleType.Format = null;
			doubleType.Category = null;
			types.Add(doubleType);
			// DECIMAL is the only entry with Format and Category set, and its template takes two
			// values: precision and scale.
			ConnectionOptions decimalType = new ConnectionOptions();
			decimalType.Name = "DECIMAL";
			decimalType.Length = 7;
			decimalType.Scale = 38;
			decimalType.DefaultValue = "DECIMAL({0},{1})";
			decimalType.Caption = "precision, scale";
			decimalType.Description = "DECIMAL";
			decimalType.IsEnabled = true;
			decimalType.IsVisible = false;
			decimalType.Format = "38";
			decimalType.Category = "0";
			types.Add(decimalType);
			ConnectionOptions dateType = new ConnectionOptions();
			dateType.Name = "DATE";
			dateType.Length = 5;
			dateType.Scale = 3;
			dateType.DefaultValue = "DATE";
			dateType.Caption = null;
			dateType.Description = "DATE";
			dateType.IsEnabled = true;
			dateType.IsVisible = true;
			dateType.Format = null;
			dateType.Category = null;
			types.Add(dateType);
			ConnectionOptions timeType = new ConnectionOptions();
			timeType.Name = "TIME";
			timeType.Length = 17;
			timeType.Scale = 5;
			timeType.DefaultValue = "TIME";
			timeType.Caption = null;
			timeType.Description = "TIME";
			timeType.IsEnabled = true;
			timeType.IsVisible = true;
			timeType.Format = null;
			timeType.Category = null;
			types.Add(timeType);
			ConnectionOptions timestampType = new ConnectionOptions();
			timestampType.Name = "TIMESTAMP";
			timestampType.Length = 6;
			timestampType.Scale = 8;
			timestampType.DefaultValue = "TIMESTAMP";
			timestampType.Caption = null;
			timestampType.Description = "TIMESTAMP";
			timestampType.IsEnabled = true;
			timestampType.IsVisible = true;
			timestampType.Format = null;
			timestampType.Category = null;
			types.Add(timestampType);
			ConnectionOptions uuidType = new ConnectionOptions();
			uuidType.Name = "UUID";
			uuidType.Length = 9;
			uuidType.Scale = 16;
			uuidType.DefaultValue = "UUID";
			uuidType.Caption = null;
			uuidType.Description = "UUID";
			uuidType.IsEnabled = false;
			uuidType.IsVisible = false;
			uuidType.Format = null;
			uuidType.Category = null;
			types.Add(uuidType);
			CellBatch result = types;
			return result;
		}

		/// <summary>
		/// Maps a Vertica type name to a type code. Every name starting with "interval", as tested
		/// by StartsWithText, gets the same code as the character types. The other names are
		/// compared by an exact, case-sensitive switch.
		/// </summary>
		protected internal override int GetTypeCode(string typeName)
		{
			int typeCode;
			bool isInterval = StringUtil.StartsWithText(typeName, "interval", true);
			if (isInterval)
			{
				typeCode = 16;
			}
			else
			{
				// C# string switches are case-sensitive, so "Varchar" matches but "VARCHAR" or
				// "varchar" falls through to the default. Only the spatial names are written in
				// lower case.
				switch (typeName)
				{
				case "Binary":
				case "Varbinary":
				case "Long Varbinary":
					typeCode = 1;
					break;
				case "Boolean":
					typeCode = 3;
					break;
				case "Time":
				case "TimeTz":
					typeCode = 17;
					break;
				case "Date":
					typeCode = 5;
					break;
				case "Timestamp":
				case "TimestampTz":
					typeCode = 6;
					break;
				case "Float":
					typeCode = 8;
					break;
				case "Integer":
					typeCode = 11;
					break;
				case "Numeric":
					typeCode = 7;
					break;
				case "Char":
				case "Varchar":
				case "Long Varchar":
					typeCode = 16;
					break;
				case "Uuid":
					typeCode = 9;
					break;
				// Spatial types share the binary code, so their values are handled as raw bytes.
				case "geometry":
				case "geography":
					typeCode = 1;
					break;
				default:
					// An unrecognized name, null included, yields -99. For example "Money" gives
					// -99 while "TimestampTz" gives 6.
					typeCode = -99;
					break;
				}
			}
			return typeCode;
		}

		/// <summary>
		/// Identifier template that wraps a name in double quotes as {0}.
		/// </summary>
		protected internal override ReplacementTemplate CreateIdentifierCase()
		{
			ReplacementTemplate template = new ReplacementTemplate("\"{0}\"", "?", true, false, true, false, false);
			return template;
		}

		protected internal override void AddParameter(DbCommand command, int direction, string name, int typeCode, object value, int size)
		{
			base.AddParameter(command, direction, name, typeCode, value, size);
		}

		/// <summary>
		/// Builds result-column descriptors from the reader's schema table, one per field and in
		/// field order. The table name comes from the query tree when the column counts agree;
		/// otherwise it comes from the provider.
		/// </summary>
		protected internal override TypedList<ExtendedDescriptor> GetSchemaColumns(IDataReader reader, IQueryNode query)
		{
			DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			TypedList<ExtendedDescriptor> columns = new TypedList<ExtendedDescriptor>();
			int index = 0;
			while (index < fieldCount)
			{
				int ordinal = index;
				DataRow row = schemaTable.Rows[ordinal];
				string catalog = null;
				// Some providers' schema tables have no BaseCatalogName column and the DataRow
				// indexer throws, so the catalog stays null in that case.
				try
				{
					catalog = row["BaseCatalogName"] as string;
				}
				catch (Exception)
				{
				}
				// BaseSchemaName, ColumnName, DataType and DataTypeName are read without such
				// guards and must exist in the schema table.
				string schema = row["BaseSchemaName"] as string;
				string tableName = null;
				string tableAlias = null;
				// The query's column list is used only when it has exactly fieldCount entries, so
				// positions match. A three-column select over a two-field reader falls back to the
				// provider's names.
				if (query != null && query.GetColumnList() != null && query.GetColumnList().GetCount() == fieldCount)
				{
					QueryField table = RealDbConnectionBase.GetTableAt(query, index);
					if (table != null)
					{
						tableName = table.GetColumnName();
						tableAlias = table.GetAlias();
					}
				}
				// The fallbacks try BaseTableName, then TableName. The alias is then set equal to
				// the table name, replacing any alias from the query tree.
				if (tableName == null)
				{
					try
					{
						tableName = row["BaseTableName"] as string;
					}
					catch
					{
						try
						{
							tableName = row["TableName"] as string;
						}
						catch
						{
						}
					}
					tableAlias = tableName;
				}
				string columnName = row["ColumnName"] as string;
				// The type is resolved in order: the CLR DataType through MapClrType with
				// ProviderType, then the DataTypeName text through GetTypeCode, and code 16 if
				// both are DBNull. The ProviderType cell must hold a boxed int for the cast.
				int typeCode = 16;
				if (!DBNull.Value.Equals(row["DataType"]))
				{
					Type dataType = (Type)row["DataType"];
					typeCode = MapClrType(dataType, (int)row["ProviderType"]);
				}
				else
				{
					if (!DBNull.Value.Equals(row["DataTypeName"]))
					{
						typeCode = GetTypeCode((string)row["DataTypeName"]);
					}
					else
					{
						typeCode = 16;
					}
				}
				string typeName = SchemaHelper.GetTypeName(typeCode);
				// Code 9 is labelled UUID directly instead of with the name SchemaHelper returns.
				if (typeCode == 9)
				{
					typeName = "UUID";
				}
				TypedList<string> properties = new TypedList<string>();
				properties.Add("SystemDataType");
				properties.Add(typeName);
				// Each optional schema column is read only if the schema table has it. Absent or
				// unconvertible values default to 0 or false, and the ordinal falls back to the
				// field index.
				columns.Add(new ExtendedDescriptor(schemaTable.Columns.IndexOf("Ordinal") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["Ordinal"], ordinal) : ordinal, catalog, schema, tableName, tableAlias, columnName, columnName, typeCode, 0, schemaTable.Columns.IndexOf("ColumnSize") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["ColumnSize"], 0) : 0, schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["NumericPrecision"], 0) : 0, schemaTable.Columns.IndexOf("NumericScale") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["NumericScale"], 0) : 0, false, false, false, schemaTable.Columns.IndexOf("IsNullable") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsNullable"], false) : false, schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsReadOnly"], false) : false, false, schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsAutoIncrement"], false) : false, null, null, properties));
				index++;
			}
			TypedList<ExtendedDescriptor> result = columns;
			return result;
		}

		/// <summary>
		/// True only for a non-empty provider name that matches the Vertica client name, ignoring
		/// case.
		/// </summary>
		public static bool IsVerticaConnection(string providerName)
		{
			bool isVertica = !StringUtil.IsNullOrEmpty(providerName) && StringUtil.MatchesIgnoreCase(providerName, "Vertica.Data.VerticaClient");
			return isVertica;
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a SQL string literal. For example,
		/// a'b becomes a''b. A null value stays null.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Renders the identifier with double-quote delimiters through the shared dialect. If
		/// rendering throws, it logs a warning and returns the identifier unchanged, so metadata
		/// lookups continue with the raw name.
		/// </summary>
		private string EncodeIdentifier(string identifier)
		{
			try
			{
				return identifierDialect.RenderConcat(identifier, "\"", "\"");
			}
			catch (Exception ex)
			{
				int logLevel = RealDbConnectionBase.WarningLogLevel;
				string format = "Unable to encode identity '{0}' string. Error: {1}";
				string[] args = new string[2];
				args[0] = identifier;
				args[1] = ex.Message;
				LogFormatted(logLevel, format, args);
				return identifier;
			}
		}

		/// <summary>
		/// Replaces each ColumnGroup in the command's parameters with a new group whose columns are
		/// rebuilt as ResultColumn, passing null as the first argument and keeping name, alias and
		/// expression. Other parameters are kept as they are, in their original order.
		/// </summary>
		private IQueryNode StripColumnQualifiers(ParameterizedCommand command)
		{
			ColumnList<CommandParameter> parameters = command.GetParameters();
			ColumnList<CommandParameter> rewritten = new ColumnList<CommandParameter>();
			int index = 0;
			while (index < parameters.GetCount())
			{
				if (parameters.GetAt(index) is ColumnGroup)
				{
					ColumnGroup group = (ColumnGroup)parameters.GetAt(index);
					ColumnList<ColumnBase> groupColumns = group.GetColumns();
					ColumnList<ColumnBase> strippedColumns = new ColumnList<ColumnBase>();
					int columnIndex = 0;
					while (columnIndex < groupColumns.GetCount())
					{
						ColumnBase column = groupColumns.GetAt(columnIndex);
						strippedColumns.Add(new ResultColumn(null, column.GetName(), column.GetAlias(), column.GetExpression()));
						columnIndex++;
					}
					ColumnGroup strippedGroup = new ColumnGroup(strippedColumns);
					rewritten.Add(strippedGroup);
				}
				else
				{
					rewritten.Add(parameters.GetAt(index));
				}
				index++;
			}
			// The command object itself is modified and returned, so the caller's command keeps
			// the rewritten parameters.
			command.SetParameters(rewritten);
			IQueryNode result = command;
			return result;
		}

		/// <summary>
		/// Builds and runs one MERGE from the source (alias S) into the target (alias D), walking
		/// the columns in the order GetColumns returned them. Key columns form the ON condition. If
		/// no column is a key, all non-key columns are compared instead.
		/// </summary>
		private void ExecuteMergeStatement(QueryField sourceTable, ColumnMetadata[] columns, QueryField targetTable, AlterOptions options)
		{
			string sourceName = this.GetTableQualifiedName(sourceTable);
			string sourceAlias = "S";
			string targetName = this.GetTableQualifiedName(targetTable);
			string targetAlias = "D";
			TextBuilder keyCondition = new TextBuilder();
			TextBuilder columnCondition = new TextBuilder();
			TextBuilder updateList = new TextBuilder();
			TextBuilder insertColumns = new TextBuilder();
			TextBuilder insertValues = new TextBuilder();
			ColumnMetadata[] sourceColumns = columns;
			int index = 0;
			while (index < sourceColumns.Length)
			{
				ColumnMetadata column = sourceColumns[index];
				string sourceColumn = this.QuoteIdentifier(column.GetDisplayName());
				string targetColumn = sourceColumn;
				// SqlStatements.IsKeyColumn decides, from the column and the options, which list
				// the column's equality test goes to.
				if (SqlStatements.IsKeyColumn(column, options))
				{
					if (keyCondition.GetLength() > 0)
					{
						keyCondition.Append(" AND ");
					}
					keyCondition.Append(targetAlias).Append(".").Append(targetColumn);
					keyCondition.Append("=");
					keyCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
				}
				else
				{
					if (columnCondition.GetLength() > 0)
					{
						columnCondition.Append(" AND ");
					}
					columnCondition.Append(targetAlias).Append(".").Append(targetColumn);
					columnCondition.Append("=");
					columnCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
				}
				// The SET, INSERT column and VALUES lists take every column, key columns included,
				// so matched rows get their key values written back.
				if (updateList.GetLength() > 0)
				{
					updateList.Append(", ");
				}
				updateList.Append(targetColumn);
				updateList.Append("=");
				updateList.Append(sourceAlias).Append(".").Append(sourceColumn);
				if (insertColumns.GetLength() > 0)
				{
					insertColumns.Append(", ");
				}
				insertColumns.Append(targetColumn);
				if (insertValues.GetLength() > 0)
				{
					insertValues.Append(", ");
				}
				insertValues.Append(sourceAlias).Append(".").Append(sourceColumn);
				index++;
			}
			TextBuilder sql = new TextBuilder();
			// With columns id (key) and name, the statement reads MERGE INTO target AS D USING
			// source AS S ON (D."id"=S."id") WHEN MATCHED THEN UPDATE SET "id"=S."id",
			// "name"=S."name" WHEN NOT MATCHED THEN INSERT ("id", "name") VALUES (S."id",
			// S."name"); with each column in its quoted form.
			sql.Append("MERGE INTO ").Append(targetName).Append(" AS ").Append(targetAlias).Append(" USING ").Append(" ").Append(sourceName).Append(" AS ").Append(sourceAlias).Append(" ON (").Append(keyCondition.GetLength() > 0 ? keyCondition : columnCondition).Append(")").Append(" WHEN MATCHED THEN").Append(" UPDATE SET ").Append(updateList).Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(insertColumns).Append(")").Append(" VALUES (").Append(insertValues).Append(");");
			DataReaderWrapper reader = null;
			try
			{
				reader = this.ExecuteSimpleQuery(sql.ToString(), new DataValueCollection());
			}
			finally
			{
				// The reader only has to be released. Dispose errors are swallowed, but errors
				// from running the statement reach ExecuteMerge.
				if (reader != null)
				{
					try
					{
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Maps the CLR type from a schema row to a type code, using providerType only to tell
		/// DateTime columns apart. Types are compared for exact equality, so a derived type or a
		/// Nullable&lt;T&gt; gets the fallback code.
		/// </summary>
		private int MapClrType(Type type, int providerType)
		{
			int typeCode;
			bool matches = type == typeof(string);
			if (matches)
			{
				typeCode = 16;
			}
			else
			{
				matches = (type == typeof(TimeSpan));
				if (matches)
				{
					typeCode = 17;
				}
				else
				{
					// Signed and unsigned integers of the same width share a code; for example
					// sbyte and byte both give 2, and uint and int both give 11.
					matches = (type == typeof(sbyte));
					if (matches)
					{
						typeCode = 2;
					}
					else
					{
						matches = (type == typeof(ushort));
						if (matches)
						{
							typeCode = 10;
						}
						else
						{
							matches = (type == typeof(uint));
							if (matches)
							{
								typeCode = 11;
							}
							else
							{
								matches = (type == typeof(ulong));
								if (matches)
								{
									typeCode = 12;
								}
								else
								{
									matches = (type == typeof(bool));
									if (matches)
									{
										typeCode = 3;
									}
									else
									{
										matches = (type == typeof(byte));
										if (matches)
										{
											typeCode = 2;
										}
										else
										{
											matches = (type == typeof(short));
											if (matches)
											{
												typeCode = 10;
											}
											else
											{
												matches = (type == typeof(int));
												if (matches)
												{
													typeCode = 11;
												}
												else
												{
													matches = (type == typeof(long));
													if (matches)
													{
														typeCode = 12;
													}
													else
													{
														matches = (type == typeof(float));
														if (matches)
														{
															typeCode = 15;
														}
														else
														{
															matches = (type == typeof(double));
															if (matches)
															{
																typeCode = 8;
															}
															else
															{
																matches = (type == typeof(decimal));
																if (matches)
																{
																	typeCode = 7;
																}
																else
																{
																	matches = (type == typeof(DateTime));
																	if (matches)
																	{
																		// For DateTime, providerType 91 gives the code
																		// GetTypeCode gives "Date", 92 gives the "Time"
																		// code, and 93 or any other value gives the
																		// "Timestamp" code.
																		bool isProviderType = providerType == 91;
																		if (isProviderType)
																		{
																			typeCode = 5;
																		}
																		else
																		{
																			isProviderType = (providerType == 92);
																			if (isProviderType)
																			{
																				typeCode = 17;
																			}
																			else
																			{
																				isProviderType = (providerType == 93);
																				if (isProviderType)
																				{
																					typeCode = 6;
																				}
																				else
																				{
																					typeCode = 6;
																				}
																			}
																		}
																	}
																	else
																	{
																		matches = (type == typeof(DateTimeOffset));
																		if (matches)
																		{
																			typeCode = 6;
																		}
																		else
																		{
																			matches = (type == typeof(Guid));
																			if (matches)
																			{
																				typeCode = 9;
																			}
																			else
																			{
																				// DBNull, object and every type not listed all end
																				// with code 13.
																				matches = (type == typeof(DBNull));
																				if (matches)
																				{
																					typeCode = 13;
																				}
																				else
																				{
																					matches = (type == typeof(byte[]));
																					if (matches)
																					{
																						typeCode = 1;
																					}
																					else
																					{
																						matches = (type == typeof(object));
																						if (matches)
																						{
																							typeCode = 13;
																						}
																						else
																						{
																							typeCode = 13;
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return typeCode;
		}

		/// <summary>
		/// One dialect instance is shared by all instances of this class. EncodeIdentifier uses it
		/// to delimit names, and GetQueryString passes it to the printer.
		/// </summary>
		private static SqlDialect2 identifierDialect = new PrimaryKeyClauseBuilder();
	}
}
