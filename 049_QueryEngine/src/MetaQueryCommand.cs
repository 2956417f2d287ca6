/*
 * Runs meta queries. ExecuteMeta checks the query text, rewrites it through an INameResolver and
 * stores it in resolvedQuery, so it must run before ExecuteQuery. When j.R().J() is true, the
 * resolved text goes to a ConnectionSchemaProvider. Otherwise seven asys_ tables are created in a
 * session when missing and filled with rows for tables, views, their columns and primary keys,
 * procedures with their parameters, and foreign keys; the query then runs against these tables.
 * Every insert is generated from the static column definitions, and its values are bound by
 * position as p0, p1 and so on.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal class MetaQueryCommand : StatementBase
	{
		/// <summary>
		/// Created lazily by QuoteTable and shared by all instances; RecreateTable and BuildInsert
		/// each make their own printer instead.
		/// </summary>
		private static FormulaPrinter formulaPrinter;

		/// <summary>
		/// Lower-case names of the seven meta tables, assigned in the static constructor before the
		/// column definitions.
		/// </summary>
		private static string tablesTable;

		private static string tableColumnsTable;

		private static string constraintsTable;

		private static string constraintColumnsTable;

		private static string proceduresTable;

		private static string procedureParametersTable;

		private static string foreignKeysTable;

		/// <summary>
		/// Lists all seven meta tables, in the order ExecuteCached drops them after a failure.
		/// </summary>
		protected internal static string[] metaTableNames;

		/// <summary>
		/// Built on the first ExecuteMeta call and reused by later calls on the same instance.
		/// </summary>
		private INameResolver nameResolver = null;

		/// <summary>
		/// Null until ExecuteMeta runs; both ExecuteDirect and ExecuteCached read it.
		/// </summary>
		private string resolvedQuery = null;

		/// <summary>
		/// Column layouts of the meta tables. RecreateTable turns each array into a CREATE TABLE,
		/// and CreateValueColumns turns the same array into the INSERT column list, so array
		/// position decides which pN value fills which column.
		/// </summary>
		private static ColumnDefinition2[] constraintColumnsColumns;

		private static ColumnDefinition2[] constraintsColumns;

		private static ColumnDefinition2[] procedureParametersColumns;

		private static ColumnDefinition2[] proceduresColumns;

		private static ColumnDefinition2[] tableColumnsColumns;

		private static ColumnDefinition2[] tablesColumns;

		private static ColumnDefinition2[] foreignKeysColumns;

		protected internal override void ExecuteMeta()
		{
			base.ExecuteMeta();
			string query = F.cd().S();
			// A query for which SqlText.g(...).Z() yields null is rejected before any resolver is
			// made, and the original text goes into the error message.
			if (SqlText.g(query).Z() == null)
			{
				throw ErrorFactory.q("MetaQueryStatement", "The '{0}' is invalid meta query.", F.cd().S());
			}
			if (this.nameResolver == null)
			{
				// ExecuteQuery picks its branch with the same j.R().J() test, so DefaultMetaQuery
				// pairs with ExecuteDirect and ExtendedMetaQuery with ExecuteCached, as long as
				// the test gives the same answer in both calls.
				this.nameResolver = ((!j.R().J()) ? ((INameResolver)new ExtendedMetaQuery(this.j)) : ((INameResolver)new DefaultMetaQuery(this.j)));
			}
			this.resolvedQuery = this.nameResolver.Resolve(query);
		}

		protected internal override DbConnection2 ExecuteQuery()
		{
			DbConnection2 result;
			if (this.j.R().J())
			{
				result = this.ExecuteDirect();
			}
			else
			{
				result = this.ExecuteCached();
			}
			return result;
		}

		private DbConnection2 ExecuteCached()
		{
			// When this yields null, the try block does nothing and the method returns the empty,
			// column-less result set built at the end.
			ConnectionOptions2 session = this.j.HU().C().L();
			try
			{
				if (session != null)
				{
					// Meta tables are created and filled only when missing; then the resolved
					// query is run with this.epo, and the handle from Pj is kept in Q.
					this.EnsureMetaTables(session);
					this.Q = session.Pj(new SessionContext(new SqlText(this.resolvedQuery, null, CommandKind.Select), 1, null));
					return session.yj(this.Q, this.epo, 0);
				}
			}
			catch (Exception ex)
			{
				// After a failure, every meta table is dropped, each attempt in its own try so
				// that one failing drop does not stop the rest. Otherwise a partly filled set
				// could pass MetaTablesExist, which checks only two tables, and later calls would
				// read incomplete rows. After the drops, session.rP() is called and the original
				// exception is rethrown through ErrorFactory3.W.
				for (int i = 0; i < MetaQueryCommand.metaTableNames.Length; i++)
				{
					ConnectionHandle handle = null;
					DbConnection2 dropResult = null;
					try
					{
						handle = session.Pj(new SessionContext(new SqlText("DROP TABLE " + MetaQueryCommand.QuoteTable(new QueryField(MetaQueryCommand.metaTableNames[i])), null, CommandKind.DropTable), 1));
						dropResult = session.yj(handle, null, 0);
					}
					catch (Exception)
					{
					}
					finally
					{
						if (dropResult != null)
						{
							dropResult.HH();
						}
						if (handle != null)
						{
							handle.KU();
						}
					}
				}
				session.rP();
				throw ErrorFactory3.W(ex);
			}
			return new ResultSetBuilder(this.j, null).ApplyFilter(new ColumnMetadata[0], new ValueList<CellBatch>()).GetResultSet();
		}

		private DbConnection2 ExecuteDirect()
		{
			// Nothing is built locally on this path: the provider is set up from j, given the
			// parsed resolved query and 1 for epr, and run with epo.
			SqlText sqlText = SqlText.g(this.resolvedQuery);
			ConnectionSchemaProvider provider = new ConnectionSchemaProvider();
			provider.O(this.j);
			provider.F = sqlText;
			provider.epr = 1;
			return provider.oF(this.epo);
		}

		private void EnsureMetaTables(ConnectionOptions2 session)
		{
			// The whole load runs only when MetaTablesExist fails. Once both checked tables exist,
			// the rows stay as first written until the tables are dropped.
			if (!this.MetaTablesExist(session))
			{
				// CreateMetaTables drops and recreates all seven tables before any insert, so a
				// rebuild does not add to stale rows.
				this.CreateMetaTables(session);
				OptionSetOne options = new OptionSetOne();
				options.AllowNull = false;
				options.IsEnabled = this.j.Gy(SettingKey.EnableMetadata, true);
				options.IsCached = this.j.Gy(SettingKey.CacheMetadata, true);
				CacheKey[] tables = this.j.KR(null, null, null, options);
				string pseudoColumns = this.j.Hb("PseudoColumns");
				for (int i = 0; i < tables.Length; i++)
				{
					// The CacheKey getters are mapped by position, not by name: GetColumn gives
					// the table name, GetSchema the catalog, GetTable the schema and GetAlias the
					// table type. The view loop below uses the same mapping.
					string tableName = tables[i].GetColumn();
					string catalog = tables[i].GetSchema();
					string schema = tables[i].GetTable();
					string tableType = tables[i].GetAlias();
					OptionSetTwo columnOptions = new OptionSetTwo();
					columnOptions.Visible = true;
					columnOptions.Enabled = false;
					columnOptions.Sortable = true;
					columnOptions.Hidden = this.j.Vz("ShowAPICallColumn", false);
					// Every table's columns are read with the same options and passed through
					// FilterColumns, together with the table name, false, and the PseudoColumns
					// setting read once before the loop.
					ColumnCollection2 columns = new ColumnCollection2(this.j.KJ(catalog, schema, tableName, columnOptions)).FilterColumns(tableName, false, pseudoColumns);
					this.AddTable(session, catalog, schema, tableName, tableType, columns);
				}
				options = new OptionSetOne();
				options.AllowNull = false;
				options.IsEnabled = this.j.Gy(SettingKey.EnableMetadata, true);
				options.IsCached = this.j.Gy(SettingKey.CacheMetadata, true);
				// Views go into asys_tables by exactly the same path as tables, so only the
				// tableType value from GetAlias tells them apart.
				CacheKey[] views = this.j.KK(null, null, null, options);
				for (int i = 0; i < views.Length; i++)
				{
					string viewName = views[i].GetColumn();
					string catalog = views[i].GetSchema();
					string schema = views[i].GetTable();
					string tableType = views[i].GetAlias();
					OptionSetTwo columnOptions = new OptionSetTwo();
					columnOptions.Visible = true;
					columnOptions.Enabled = false;
					columnOptions.Sortable = true;
					columnOptions.Hidden = this.j.Vz("ShowAPICallColumn", false);
					ColumnCollection2 columns = new ColumnCollection2(this.j.KJ(catalog, schema, viewName, columnOptions)).FilterColumns(viewName, false, pseudoColumns);
					this.AddTable(session, catalog, schema, viewName, tableType, columns);
				}
				// Each procedure's parameters are fetched by its catalog, schema and name and
				// handed to CreateProcedure, which writes the procedure row first.
				ProcedureCollection procedures = this.j.a(null, null, null);
				for (int i = 0; i < procedures.B(); i++)
				{
					string procedureName = procedures.GetProcedure(i);
					string catalog = procedures.GetCatalog(i);
					string schema = procedures.GetSchema(i);
					ParameterCollection parameters = this.j.B(catalog, schema, procedureName);
					this.CreateProcedure(session, catalog, schema, procedureName, parameters);
				}
				// Foreign keys load last, after all table rows exist, and add both
				// asys_foreignkeys rows and FOREIGN KEY constraint rows.
				this.LoadForeignKeys(session);
			}
		}

		private bool MetaTablesExist(ConnectionOptions2 session)
		{
			// Only asys_tables and asys_tablecolumns are checked; the other five tables are not
			// looked at.
			return TableHelper.TableExists(session, new QueryField(MetaQueryCommand.tablesTable)) && TableHelper.TableExists(session, new QueryField(MetaQueryCommand.tableColumnsTable));
		}

		private void CreateMetaTables(ConnectionOptions2 session)
		{
			// Tables are created in a fixed order, and each call first drops any existing table of
			// that name.
			this.RecreateTable(session, this.CreateField(MetaQueryCommand.tablesTable), MetaQueryCommand.tablesColumns);
			this.RecreateTable(session, this.CreateField(MetaQueryCommand.tableColumnsTable), MetaQueryCommand.tableColumnsColumns);
			this.RecreateTable(session, this.CreateField(MetaQueryCommand.proceduresTable), MetaQueryCommand.proceduresColumns);
			this.RecreateTable(session, this.CreateField(MetaQueryCommand.procedureParametersTable), MetaQueryCommand.procedureParametersColumns);
			this.RecreateTable(session, this.CreateField(MetaQueryCommand.constraintsTable), MetaQueryCommand.constraintsColumns);
			this.RecreateTable(session, this.CreateField(MetaQueryCommand.constraintColumnsTable), MetaQueryCommand.constraintColumnsColumns);
			this.RecreateTable(session, this.CreateField(MetaQueryCommand.foreignKeysTable), MetaQueryCommand.foreignKeysColumns);
		}

		private void RecreateTable(ConnectionOptions2 session, QueryField table, ColumnDefinition2[] definitions)
		{
			if (TableHelper.TableExists(session, table))
			{
				this.ExecuteNonQuery(session, "DROP TABLE " + MetaQueryCommand.QuoteTable(table), null);
			}
			CreateTableStatement2 statement = new CreateTableStatement2(null);
			statement.xr(table);
			ColumnList<ColumnDefinition2> columnList = new ColumnList<ColumnDefinition2>();
			for (int i = 0; i < definitions.Length; i++)
			{
				columnList.Add(definitions[i]);
			}
			statement.SetColumns(columnList);
			// The CREATE TABLE text comes from printing the statement, so the table gets exactly
			// the columns of the definitions array, in order.
			FormulaPrinter printer = FormulaPrinter.C();
			printer.g(statement);
			this.ExecuteNonQuery(session, printer.p(), null);
		}

		private void AddTable(ConnectionOptions2 session, string catalog, string schema, string table, string tableType, ColumnCollection2 columns)
		{
			// The parent row goes in first, then one asys_tablecolumns row per column, then the
			// primary key rows.
			this.InsertTable(session, catalog, schema, table, tableType);
			for (int i = 0; i < columns.B(); i++)
			{
				this.AddTableColumn(session, table, columns, i);
			}
			this.AddPrimaryKeys(session, table, columns);
		}

		private void AddPrimaryKeys(ConnectionOptions2 session, string table, ColumnCollection2 columns)
		{
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < columns.B(); i++)
			{
				// Each column for which IsSearchable is true gets its own one-column PRIMARY KEY
				// constraint, so two such columns in one table produce two constraints.
				if (columns.IsSearchable(i))
				{
					string sql = MetaQueryCommand.BuildInsert(this.CreateField(MetaQueryCommand.constraintsTable), MetaQueryCommand.CreateValueColumns(MetaQueryCommand.constraintsColumns));
					DataValueCollection values = new DataValueCollection();
					builder.f(0);
					// The key name joins the parts with underscores: catalog c, schema s, table t
					// and column id give pk_c_s_t_id.
					builder.NV("pk_").NV(columns.GetCatalogName(i)).NV("_").NV(columns.GetSchemaName(i)).NV("_").NV(columns.GetTableName(i))
						.NV("_")
						.NV(columns.GetColumnName(i));
					string keyName = builder.ToString();
					values.Add(new DataValue("p0", 16, keyName));
					// TableName holds the bracketed table id, for example [c][s][t], which matches
					// the Id written to asys_tables.
					values.Add(new DataValue("p1", 16, MetaQueryCommand.JoinIds(new string[3]
					{
						columns.GetCatalogName(i),
						columns.GetSchemaName(i),
						columns.GetTableName(i)
					})));
					values.Add(new DataValue("p2", 16, keyName));
					values.Add(new DataValue("p3", 16, "PRIMARY KEY"));
					this.ExecuteNonQuery(session, sql, values);
					// The values are cleared and re-added because the second insert binds its own
					// p0 to p2 against asys_constraintcolumns.
					values.Clear();
					sql = MetaQueryCommand.BuildInsert(this.CreateField(MetaQueryCommand.constraintColumnsTable), MetaQueryCommand.CreateValueColumns(MetaQueryCommand.constraintColumnsColumns));
					// Id and ConstraintId both hold the key name, which links this row to the
					// constraint row just written; ColumnId is the bracketed four-part column id.
					values.Add(new DataValue("p0", 16, keyName));
					values.Add(new DataValue("p1", 16, keyName));
					values.Add(new DataValue("p2", 16, MetaQueryCommand.JoinIds(new string[4]
					{
						columns.GetCatalogName(i),
						columns.GetSchemaName(i),
						columns.GetTableName(i),
						columns.GetColumnName(i)
					})));
					this.ExecuteNonQuery(session, sql, values);
				}
			}
		}

		private void AddTableColumn(ConnectionOptions2 session, string table, ColumnCollection2 columns, int index)
		{
			// Values are bound by position against tableColumnsColumns: p0 is Id, p1 is ParentId,
			// and p2 to p10 are CatalogName, SchemaName, ColumnName, Ordinal, IsNullable,
			// DataType, IsDbGenerated, IsOwnedByDB and Scale.
			string sql = MetaQueryCommand.BuildInsert(this.CreateField(MetaQueryCommand.tableColumnsTable), MetaQueryCommand.CreateValueColumns(MetaQueryCommand.tableColumnsColumns));
			int dataType = columns.GetDataType(index);
			DataValueCollection values = new DataValueCollection();
			// Id is the four-part bracketed id, such as [c][s][t][col]. ParentId drops the column
			// part and so equals the asys_tables Id of the same table.
			values.Add(new DataValue("p0", 16, MetaQueryCommand.JoinIds(new string[4]
			{
				columns.GetCatalogName(index),
				columns.GetSchemaName(index),
				columns.GetTableName(index),
				columns.GetColumnName(index)
			})));
			values.Add(new DataValue("p1", 16, MetaQueryCommand.JoinIds(new string[3]
			{
				columns.GetCatalogName(index),
				columns.GetSchemaName(index),
				columns.GetTableName(index)
			})));
			values.Add(new DataValue("p2", 16, columns.GetCatalogName(index)));
			values.Add(new DataValue("p3", 16, columns.GetSchemaName(index)));
			values.Add(new DataValue("p4", 16, columns.GetColumnName(index)));
			values.Add(new DataValue("p5", 11, columns.GetColumnSize(index)));
			values.Add(new DataValue("p6", 11, columns.IsKey(index)));
			// GetTypeName turns the type code into a name, using varchar for codes it does not
			// list; Scale comes from the same code through SchemaHelper.GetTimeScale.
			values.Add(new DataValue("p7", 16, MetaQueryCommand.GetTypeName(columns.GetDataType(index), "varchar")));
			values.Add(new DataValue("p8", 11, MetaQueryCommand.IsDbGenerated(index, columns)));
			values.Add(new DataValue("p9", 11, columns.IsReadOnly(index)));
			values.Add(new DataValue("p10", 11, SchemaHelper.GetTimeScale(dataType)));
			this.ExecuteNonQuery(session, sql, values);
		}

		private void InsertTable(ConnectionOptions2 session, string catalog, string schema, string table, string tableType)
		{
			string sql = MetaQueryCommand.BuildInsert(this.CreateField(MetaQueryCommand.tablesTable), MetaQueryCommand.CreateValueColumns(MetaQueryCommand.tablesColumns));
			DataValueCollection values = new DataValueCollection();
			// Id is the bracketed join of catalog, schema and table, the same value that child
			// rows store as ParentId or TableName.
			string id = MetaQueryCommand.JoinIds(new string[3]
			{
				catalog,
				schema,
				table
			});
			values.Add(new DataValue("p0", 16, id));
			values.Add(new DataValue("p1", 16, table));
			values.Add(new DataValue("p2", 16, tableType));
			values.Add(new DataValue("p3", 16, catalog));
			values.Add(new DataValue("p4", 16, schema));
			this.ExecuteNonQuery(session, sql, values);
		}

		public void CreateProcedure(ConnectionOptions2 session, string catalog, string schema, string procedure, ParameterCollection parameters)
		{
			// The procedure row goes in before its parameters, with the type PROCEDURE.
			this.InsertProcedure(session, catalog, schema, procedure, "PROCEDURE");
			SynchronizedTable<string, int> parameterIndexes = new SynchronizedTable<string, int>();
			for (int i = 0; i < parameters.B(); i++)
			{
				// Parameters are deduplicated by upper-cased GetTypeName, so @Id and @ID share one
				// key and only one of them is inserted.
				string key = parameters.GetTypeName(i).ToUpper();
				if (parameterIndexes.ContainsKey(key))
				{
					int existingDirection = parameters.Remove(parameterIndexes.GetItem(key));
					int direction = parameters.Remove(i);
					// An existing entry is kept unless its Remove value is 1 and the new one's is
					// not. For example, a first entry with 1 and a later one with 2 leave the
					// later index, while two entries that both give 1 keep the first.
					if (existingDirection != 1 || direction == 1)
					{
						continue;
					}
					parameterIndexes.Swap(key, i);
				}
				else
				{
					parameterIndexes.Swap(key, i);
				}
			}
			// Only the surviving indexes are inserted, one per key, in the order GetKeyList yields
			// the keys.
			AttributeEnumerator enumerator = parameterIndexes.GetKeyList();
			while (enumerator.UK())
			{
				string name = (string)enumerator.UH();
				int index = parameterIndexes.GetItem(name);
				this.InsertProcedureParameter(session, procedure, parameters, index);
			}
		}

		private void InsertProcedureParameter(ConnectionOptions2 session, string procedure, ParameterCollection parameters, int index)
		{
			// Values are bound by position against procedureParametersColumns. p0 Id takes
			// GetTypeName without the upper-casing used for deduplication, p5 ParameterName takes
			// GetColumn, and p6 Ordinal takes GetMaxLength as a string.
			string sql = MetaQueryCommand.BuildInsert(this.CreateField(MetaQueryCommand.procedureParametersTable), MetaQueryCommand.CreateValueColumns(MetaQueryCommand.procedureParametersColumns));
			DataValueCollection values = new DataValueCollection();
			values.Add(new DataValue("p0", 16, parameters.GetTypeName(index)));
			// ParentId is built from the parameter's own GetCatalog, GetItem and GetProcedure
			// values, so it equals the asys_procedures Id only when these agree with the catalog,
			// schema and name passed to InsertProcedure.
			values.Add(new DataValue("p1", 16, MetaQueryCommand.JoinIds(new string[3]
			{
				parameters.GetCatalog(index),
				parameters.GetItem(index),
				parameters.GetProcedure(index)
			})));
			values.Add(new DataValue("p2", 16, parameters.GetCatalog(index)));
			values.Add(new DataValue("p3", 16, parameters.GetItem(index)));
			values.Add(new DataValue("p4", 16, parameters.GetProcedure(index)));
			values.Add(new DataValue("p5", 16, parameters.GetColumn(index)));
			values.Add(new DataValue("p6", 11, parameters.GetMaxLength(index) + ""));
			// A Remove value of 1 is written as IN, and any other value as INOUT.
			values.Add(new DataValue("p7", 16, (parameters.Remove(index) == 1) ? "IN" : "INOUT"));
			int dataType = parameters.GetPrecision(index);
			values.Add(new DataValue("p8", 16, MetaQueryCommand.GetTypeName(parameters.GetPrecision(index), "varchar")));
			values.Add(new DataValue("p9", 11, SchemaHelper.GetTimeScale(dataType)));
			this.ExecuteNonQuery(session, sql, values);
		}

		private void InsertProcedure(ConnectionOptions2 session, string catalog, string schema, string procedure, string procedureType)
		{
			string sql = MetaQueryCommand.BuildInsert(this.CreateField(MetaQueryCommand.proceduresTable), MetaQueryCommand.CreateValueColumns(MetaQueryCommand.proceduresColumns));
			DataValueCollection values = new DataValueCollection();
			string id = MetaQueryCommand.JoinIds(new string[3]
			{
				catalog,
				schema,
				procedure
			});
			values.Add(new DataValue("p0", 16, id));
			values.Add(new DataValue("p1", 16, catalog));
			values.Add(new DataValue("p2", 16, schema));
			values.Add(new DataValue("p3", 16, procedure));
			values.Add(new DataValue("p4", 16, procedureType));
			this.ExecuteNonQuery(session, sql, values);
		}

		private void InsertForeignKey(ConnectionOptions2 session, string keyName, string catalog, string schema, string table, string column, string referencedCatalog, string referencedSchema, string referencedTable, string referencedColumn, int ordinal)
		{
			// Writes three rows per key column, all keyed by keyName: the asys_foreignkeys link, a
			// FOREIGN KEY constraint row, and its constraint-column row.
			string sql = MetaQueryCommand.BuildInsert(this.CreateField(MetaQueryCommand.foreignKeysTable), MetaQueryCommand.CreateValueColumns(MetaQueryCommand.foreignKeysColumns));
			DataValueCollection values = new DataValueCollection();
			values.Add(new DataValue("p0", 16, keyName));
			// ToColumnId is the referenced column's four-part id and FromColumnId is the local
			// one, so each matches an asys_tablecolumns Id when the parts agree.
			values.Add(new DataValue("p1", 16, MetaQueryCommand.JoinIds(new string[4]
			{
				referencedCatalog,
				referencedSchema,
				referencedTable,
				referencedColumn
			})));
			values.Add(new DataValue("p2", 16, MetaQueryCommand.JoinIds(new string[4]
			{
				catalog,
				schema,
				table,
				column
			})));
			values.Add(new DataValue("p3", 16, keyName));
			values.Add(new DataValue("p4", 11, ordinal));
			this.ExecuteNonQuery(session, sql, values);
			// A key spanning several columns reaches this method once per column, so it gets one
			// constraint row per column, each with keyName as Id.
			sql = MetaQueryCommand.BuildInsert(this.CreateField(MetaQueryCommand.constraintsTable), MetaQueryCommand.CreateValueColumns(MetaQueryCommand.constraintsColumns));
			values = new DataValueCollection();
			values.Add(new DataValue("p0", 16, keyName));
			values.Add(new DataValue("p1", 16, MetaQueryCommand.JoinIds(new string[3]
			{
				catalog,
				schema,
				table
			})));
			values.Add(new DataValue("p2", 16, keyName));
			values.Add(new DataValue("p3", 16, "FOREIGN KEY"));
			this.ExecuteNonQuery(session, sql, values);
			values.Clear();
			sql = MetaQueryCommand.BuildInsert(this.CreateField(MetaQueryCommand.constraintColumnsTable), MetaQueryCommand.CreateValueColumns(MetaQueryCommand.constraintColumnsColumns));
			values.Add(new DataValue("p0", 16, keyName));
			values.Add(new DataValue("p1", 16, keyName));
			values.Add(new DataValue("p2", 16, MetaQueryCommand.JoinIds(new string[4]
			{
				catalog,
				schema,
				table,
				column
			})));
			this.ExecuteNonQuery(session, sql, values);
		}

		private void LoadForeignKeys(ConnectionOptions2 session)
		{
			DbConnection2 reader = null;
			try
			{
				// Each index stays -1 until a result column with the matching display name is
				// found; a field whose column is missing goes in as null.
				int keyNameIndex = -1;
				int catalogIndex = -1;
				int schemaIndex = -1;
				int tableIndex = -1;
				int columnIndex = -1;
				int referencedCatalogIndex = -1;
				int referencedSchemaIndex = -1;
				int referencedTableIndex = -1;
				int referencedColumnIndex = -1;
				// The query runs through ExecuteSelect on j rather than on the session, so it does
				// not run against the meta tables being built.
				reader = this.ExecuteSelect("SELECT * FROM sys_keycolumns WHERE IsForeignKey=true", new DataValueCollection());
				ColumnMetadata[] metadata = reader.HK();
				if (metadata != null)
				{
					for (int i = 0; i < metadata.Length; i++)
					{
						ColumnMetadata column = metadata[i];
						// Each column's display name is tested with StringUtil.Qn; when two
						// columns match one name, the later index wins.
						if (StringUtil.Qn("CatalogName", column.GetDisplayName()))
						{
							catalogIndex = i;
						}
						else if (StringUtil.Qn("SchemaName", column.GetDisplayName()))
						{
							schemaIndex = i;
						}
						else if (StringUtil.Qn("TableName", column.GetDisplayName()))
						{
							tableIndex = i;
						}
						else if (StringUtil.Qn("ColumnName", column.GetDisplayName()))
						{
							columnIndex = i;
						}
						else if (StringUtil.Qn("ReferencedCatalogName", column.GetDisplayName()))
						{
							referencedCatalogIndex = i;
						}
						else if (StringUtil.Qn("ReferencedSchemaName", column.GetDisplayName()))
						{
							referencedSchemaIndex = i;
						}
						else if (StringUtil.Qn("ReferencedTableName", column.GetDisplayName()))
						{
							referencedTableIndex = i;
						}
						else if (StringUtil.Qn("ReferencedColumnName", column.GetDisplayName()))
						{
							referencedColumnIndex = i;
						}
						else if (StringUtil.Qn("ForeignKeyName", column.GetDisplayName()))
						{
							keyNameIndex = i;
						}
					}
				}
				// One counter runs across all rows rather than per key: two keys with one column
				// each get ordinals 0 and 1.
				int ordinal = 0;
				while (reader.HP())
				{
					string keyName = null;
					string catalog = null;
					string schema = null;
					string table = null;
					string columnName = null;
					string referencedCatalog = null;
					string referencedSchema = null;
					string referencedTable = null;
					string referencedColumn = null;
					if (keyNameIndex != -1)
					{
						// Values are cast to string, so a non-string value in one of these columns
						// throws InvalidCastException.
						keyName = (string)reader.HP(keyNameIndex);
					}
					if (catalogIndex != -1)
					{
						catalog = (string)reader.HP(catalogIndex);
					}
					if (schemaIndex != -1)
					{
						schema = (string)reader.HP(schemaIndex);
					}
					if (tableIndex != -1)
					{
						table = (string)reader.HP(tableIndex);
					}
					if (columnIndex != -1)
					{
						columnName = (string)reader.HP(columnIndex);
					}
					if (referencedCatalogIndex != -1)
					{
						referencedCatalog = (string)reader.HP(referencedCatalogIndex);
					}
					if (referencedSchemaIndex != -1)
					{
						referencedSchema = (string)reader.HP(referencedSchemaIndex);
					}
					if (referencedTableIndex != -1)
					{
						referencedTable = (string)reader.HP(referencedTableIndex);
					}
					if (referencedColumnIndex != -1)
					{
						referencedColumn = (string)reader.HP(referencedColumnIndex);
					}
					this.InsertForeignKey(session, keyName, catalog, schema, table, columnName, referencedCatalog, referencedSchema, referencedTable, referencedColumn, ordinal++);
				}
			}
			finally
			{
				// The reader is passed to HH even when an insert fails mid-loop.
				if (reader != null)
				{
					reader.HH();
				}
			}
		}

		private void ExecuteNonQuery(ConnectionOptions2 session, string sql, DataValueCollection values)
		{
			ConnectionHandle handle = null;
			DbConnection2 result = null;
			try
			{
				handle = session.Pj(new SessionContext(SqlText.g(sql), 1, null, null));
				result = session.yj(handle, values, 0);
			}
			finally
			{
				// Cleanup runs on both success and failure, result before handle, and each step
				// only if its object was obtained, so a failure in yj still reaches handle.KU().
				if (result != null)
				{
					result.HH();
				}
				if (handle != null)
				{
					handle.KU();
				}
			}
		}

		private DbConnection2 ExecuteSelect(string sql, DataValueCollection values)
		{
			CommandFactory factory = new CommandFactory();
			// Builds a separate statement against j instead of using a session. The caller owns
			// the returned reader, and LoadForeignKeys passes it to HH in a finally block.
			StatementBase statement = factory.VV(this.j, 1, sql);
			return statement.oF(values);
		}

		private QueryField CreateField(string name)
		{
			QueryField result = new QueryField(name);
			return result;
		}

		/// <summary>
		/// Wraps each part in brackets and appends it, while parts for which StringUtil.yv returns
		/// true add nothing. So {c, s, t} gives [c][s][t], and a skipped part leaves no empty
		/// brackets.
		/// </summary>
		private static string JoinIds(string[] parts)
		{
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < parts.Length; i++)
			{
				if (!StringUtil.yv(parts[i]))
				{
					builder.NV("[").NV(parts[i]).NV("]");
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Returns true when the column is nullable or unique; the result fills the IsDbGenerated
		/// value of asys_tablecolumns.
		/// </summary>
		private static bool IsDbGenerated(int index, ColumnCollection2 columns)
		{
			bool unique = columns.IsUnique(index);
			bool nullable = columns.IsNullable(index);
			return nullable || unique;
		}

		/// <summary>
		/// The printer is created on first use and kept in the static field for later calls.
		/// </summary>
		private static string QuoteTable(QueryField table)
		{
			if (MetaQueryCommand.formulaPrinter == null)
			{
				MetaQueryCommand.formulaPrinter = FormulaPrinter.C();
			}
			return MetaQueryCommand.formulaPrinter.MR(table);
		}

		/// <summary>
		/// A size of 0 leaves o unset; any other size is stored as text, so 200 becomes "200". The
		/// name goes to u, typeName to fey and isKey to G.
		/// </summary>
		private static ColumnDefinition2 CreateColumn(string name, string typeName, bool isKey, int size)
		{
			ColumnDefinition2 column = new ColumnDefinition2();
			column.u = name;
			column.fey = typeName;
			column.G = isKey;
			if (size != 0)
			{
				column.o = size.ToString();
			}
			return column;
		}

		private static ColumnList<ColumnBase> CreateValueColumns(ColumnDefinition2[] definitions)
		{
			ColumnList<ColumnBase> columnList = new ColumnList<ColumnBase>();
			for (int i = 0; i < definitions.Length; i++)
			{
				ColumnBase value = new ResultColumn(definitions[i].u, new ColumnRef("@p" + i));
				columnList.Add(value);
			}
			return columnList;
		}

		/// <summary>
		/// Produces the INSERT text by printing an InsertStatement with a fresh FormulaPrinter; the
		/// text is rebuilt on every insert.
		/// </summary>
		private static string BuildInsert(QueryField table, ColumnList<ColumnBase> columns)
		{
			InsertStatement statement = new InsertStatement(null);
			statement.xr(table);
			statement.xV(columns);
			FormulaPrinter printer = FormulaPrinter.C();
			printer.g(statement);
			return printer.p();
		}

		/// <summary>
		/// Unlisted codes return defaultName. For example, 11 gives int, while 4 falls to default
		/// and gives varchar, because every caller passes varchar.
		/// </summary>
		private static string GetTypeName(int dataType, string defaultName)
		{
			string result;
			switch (dataType)
			{
			case 12:
				result = "bigint";
				break;
			case 1:
				result = "binary";
				break;
			case 3:
				result = "bool";
				break;
			case 2:
				result = "tinyint";
				break;
			case 5:
				result = "date";
				break;
			case 7:
				result = "decimal";
				break;
			case 8:
				result = "real";
				break;
			case 11:
				result = "int";
				break;
			case 15:
				result = "float";
				break;
			case 10:
				result = "smallint";
				break;
			case 17:
				result = "time";
				break;
			case 6:
				result = "datetime";
				break;
			case 16:
				result = "varchar";
				break;
			case 9:
				result = "uuid";
				break;
			default:
				result = defaultName;
				break;
			}
			return result;
		}

		/// <summary>
		/// The table names are assigned before metaTableNames is built from them, because the array
		/// copies the current field values.
		/// </summary>
		static MetaQueryCommand()
		{
			MetaQueryCommand.tablesTable = "asys_tables";
			MetaQueryCommand.tableColumnsTable = "asys_tablecolumns";
			MetaQueryCommand.constraintsTable = "asys_constraints";
			MetaQueryCommand.constraintColumnsTable = "asys_constraintcolumns";
			MetaQueryCommand.proceduresTable = "asys_procedures";
			MetaQueryCommand.procedureParametersTable = "asys_procedureparameters";
			MetaQueryCommand.foreignKeysTable = "asys_foreignkeys";
			MetaQueryCommand.metaTableNames = new string[7]
			{
				MetaQueryCommand.tablesTable,
				MetaQueryCommand.tableColumnsTable,
				MetaQueryCommand.proceduresTable,
				MetaQueryCommand.procedureParametersTable,
				MetaQueryCommand.constraintsTable,
				MetaQueryCommand.constraintColumnsTable,
				MetaQueryCommand.foreignKeysTable
			};
			MetaQueryCommand.constraintColumnsColumns = new ColumnDefinition2[3]
			{
				MetaQueryCommand.CreateColumn("Id", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("ConstraintId", "VARCHAR", true, 200),
				MetaQueryCommand.CreateColumn("ColumnId", "VARCHAR", true, 200)
			};
			MetaQueryCommand.constraintsColumns = new ColumnDefinition2[4]
			{
				MetaQueryCommand.CreateColumn("Id", "VARCHAR", true, 200),
				MetaQueryCommand.CreateColumn("TableName", "VARCHAR", true, 200),
				MetaQueryCommand.CreateColumn("ConstraintName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("ConstraintType", "VARCHAR", false, 40)
			};
			MetaQueryCommand.procedureParametersColumns = new ColumnDefinition2[10]
			{
				MetaQueryCommand.CreateColumn("Id", "VARCHAR", true, 200),
				MetaQueryCommand.CreateColumn("ParentId", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("CatalogName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("SchemaName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("ProcedureName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("ParameterName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("Ordinal", "INTEGER", false, 200),
				MetaQueryCommand.CreateColumn("Direction", "VARCHAR", false, 10),
				MetaQueryCommand.CreateColumn("DataType", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("Scale", "INTEGER", false, 200)
			};
			MetaQueryCommand.proceduresColumns = new ColumnDefinition2[5]
			{
				MetaQueryCommand.CreateColumn("Id", "VARCHAR", true, 200),
				MetaQueryCommand.CreateColumn("CatalogName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("SchemaName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("ProcedureName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("ProcedureType", "VARCHAR", false, 200)
			};
			// A size of 0 here leaves the INTEGER columns without a size, while the VARCHAR
			// columns get 200.
			MetaQueryCommand.tableColumnsColumns = new ColumnDefinition2[11]
			{
				MetaQueryCommand.CreateColumn("Id", "VARCHAR", true, 200),
				MetaQueryCommand.CreateColumn("ParentId", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("CatalogName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("SchemaName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("ColumnName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("Ordinal", "INTEGER", false, 0),
				MetaQueryCommand.CreateColumn("IsNullable", "INTEGER", false, 0),
				MetaQueryCommand.CreateColumn("DataType", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("IsDbGenerated", "INTEGER", false, 0),
				MetaQueryCommand.CreateColumn("IsOwnedByDB", "INTEGER", false, 0),
				MetaQueryCommand.CreateColumn("Scale", "INTEGER", false, 0)
			};
			MetaQueryCommand.tablesColumns = new ColumnDefinition2[5]
			{
				MetaQueryCommand.CreateColumn("Id", "VARCHAR", true, 200),
				MetaQueryCommand.CreateColumn("TableName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("TableType", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("CatalogName", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("SchemaName", "VARCHAR", false, 200)
			};
			MetaQueryCommand.foreignKeysColumns = new ColumnDefinition2[5]
			{
				MetaQueryCommand.CreateColumn("Id", "VARCHAR", true, 200),
				MetaQueryCommand.CreateColumn("ToColumnId", "VARCHAR", true, 200),
				MetaQueryCommand.CreateColumn("FromColumnId", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("ConstraintId", "VARCHAR", false, 200),
				MetaQueryCommand.CreateColumn("Ordinal", "INTEGER", false, 200)
			};
		}
	}
}
