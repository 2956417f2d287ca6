/*
 * Builds schema rowsets from an ISchemaConnection and SchemaRestriction arrays: table lists,
 * foreign keys, column descriptions, provider types, and a few empty or fixed rowsets. Each result
 * is a RowsetResult that pairs a column layout taken from RowsetDefinitions.R with a ValueList of
 * positional row lists. Readers that accept restrictions first fold the array into local
 * variables, by array position or by parameter name, and then run any required-value check. Only
 * after that do they walk connection calls through ToRowList and emit one row per matching table
 * or column. Failures raised inside each reading try block are rethrown as SchemaException with
 * code 20, while required-value checks throw before any try block. ReadColumnRows, GetDataType and
 * GetColumnFlags build the column rows for ReadColumns and ReadColumnsForTables, and the static
 * SqlTypes table feeds FilterSqlTypes.
 */
using System;
using System.Collections.Generic;

namespace App.Reporting
{
	internal sealed class SqlSchemaReader
	{
		/// <summary>
		/// These rowset and parameter names are plain static fields, not const or readonly. The
		/// parsing loops and error messages read their current values on every call.
		/// </summary>
		public static System.String TablesRowsetName = "sp_tables_rowset";

		// Parameters Names (in order of ordinal position).
		public static System.String TableNameParam = "@table_name";
		public static System.String TableSchemaParam = "@table_schema";
		public static System.String TableTypeParam = "@table_type";

		public static System.String TablesRowset2Name = "sp_tables_rowset2";

		// Parameters Names (in order of ordinal position).
		public static System.String TablesRowset2SchemaParam = "@table_schema";
		public static System.String TablesRowset2TypeParam = "@table_type";


		public static IRowsetResult ReadTableNames(ISchemaConnection connection,SchemaRestriction[] restrictions,DateTime lastUpdated,SchemaScope scope)
		{
			System.String schema = null;
			System.String tableType = null;

			int index = 0;
			// A restriction whose name passes StringListSplitter.qo is placed by its array index,
			// so a positional value only counts in its own slot. Any other restriction is tested
			// by name with StringHelper.S. Names that match no parameter are ignored, and a later
			// match overwrites an earlier one. For example, [positional "dbo", named @table_type =
			// "view"] sets schema to "dbo" and tableType to "view". The casts to string sit
			// outside any try block, so a non-string value escapes as InvalidCastException rather
			// than SchemaException.
			while (index < restrictions.Length)
			{
				System.String name = restrictions[index].c;
				if (StringListSplitter.qo(name))
				{
					// Restrictions in seq order.
					if (index == 0)
						schema = (System.String) restrictions[index].v;
					else if (index == 1)
						tableType = (System.String) restrictions[index].v;
				}
				else
				{
					// Named Parameters
					if (StringHelper.S(name, TablesRowset2SchemaParam))
						schema = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, TablesRowset2TypeParam))
						tableType = (System.String) restrictions[index].v;
				}
				index++;
			}
			// scope.t fills the catalog column of every row.
			IRowsetResult result = ReadTableRows(connection, scope.t, null, schema, tableType, lastUpdated);
			return result;
		}

		public static IRowsetResult ReadTableList(ISchemaConnection connection,SchemaRestriction[] restrictions,DateTime lastUpdated,SchemaScope scope)
		{
			System.String tableName = null;
			System.String schema = null;
			System.String tableType = null;

			int index = 0;
			while (index < restrictions.Length)
			{
				System.String name = restrictions[index].c;
				if (StringListSplitter.qo(name))
				{
					// Restrictions in seq order.
					if (index == 0)
						tableName = (System.String) restrictions[index].v;
					else if (index == 1)
						schema = (System.String) restrictions[index].v;
					else if (index == 2)
						tableType = (System.String) restrictions[index].v;
				}
				else
				{
					// Named Parameters
					if (StringHelper.S(name, TableNameParam))
						tableName = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, TableSchemaParam))
						schema = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, TableTypeParam))
						tableType = (System.String) restrictions[index].v;
				}
				index++;
			}
			IRowsetResult result = ReadTableRows(connection, scope.t, tableName, schema, tableType, lastUpdated);
			return result;
		}

		/// <summary>
		/// Shared by both table readers. The tableType value selects which connection calls run,
		/// and every returned item becomes one nine-value row. Any exception inside, including one
		/// from ToRowList, is rethrown as SchemaException code 20.
		/// </summary>
		private static IRowsetResult ReadTableRows(ISchemaConnection connection,System.String catalog,System.String tableName,System.String schema,System.String tableType,DateTime lastUpdated)
		{
			try
			{
				ValueList columns = RowsetDefinitions.R(RowsetDefinitions.I, null);

				ValueList rows = new ValueList();

				RowList<FeedItem> tables = null;
				// With no type, both OK and OI run for the same name. A "table" type runs only OK,
				// and a "view" type runs only OI, each tested through StringHelper.S.
				if (tableType == null)
				{
					tables = ToRowList(connection.OK(tableName));
					RowList<FeedItem> views = ToRowList(connection.OI(tableName));
					// The OI results are handed to w on the OK list before the loop reads the
					// count back through tables.w().
					tables.w(views);
				}
				else if (StringHelper.S(tableType, "table"))
				{
					tables = ToRowList(connection.OK(tableName));
				}
				else if (StringHelper.S(tableType, "view"))
				{
					tables = ToRowList(connection.OI(tableName));
				}

				// Any other tableType value leaves tables null. The call then returns the column
				// layout with zero rows instead of failing.
				if (tables != null)
				{
					int index = 0;
					while (index < tables.w())
					{
						FeedItem table = tables.K(index);
						// The values are positional: catalog, three fields read from the item,
						// three nulls, the caller's lastUpdated value, and a final null. Inserting
						// or removing an Add shifts every later value into a different column.
						ValueList row = new ValueList();
						row.Add(catalog);
						row.Add(table.MW(ColumnNames.U));
						row.Add(table.MW(ColumnNames.k));
						row.Add(table.MW(ColumnNames.w));
						row.Add(null);
						row.Add(null);
						row.Add(null);
						row.Add(lastUpdated);
						row.Add(null);
						rows.Add(row);
						index++;
					}
				}
				IRowsetResult result = new RowsetResult(columns, rows);
				return result;
			}
			catch (Exception ex)
			{
				// The original exception is passed through CodedMessageBase.U, so callers see only
				// SchemaException.
				throw new SchemaException(20, CodedMessageBase.U(ex));
			}
		}

		/// <summary>
		/// This name is also the rowset named in the error thrown when the primary-key table name
		/// fails the required check.
		/// </summary>
		public static System.String ForeignKeysRowsetName = "sp_foreign_keys_rowset";

		// Parameters Names (in order of ordinal position).
		public static System.String PkTableNameParam = "@pk_table_name";
		public static System.String PkTableSchemaParam = "@pk_table_schema";
		public static System.String ForeignKeyTableNameParam = "@foreignkey_tab_name";
		public static System.String ForeignKeyTableSchemaParam = "@foreignkey_tab_schema";
		public static System.String ForeignKeyTableCatalogParam = "@foreignkey_tab_catalog";

		/// <summary>
		/// Lists foreign-key columns across the tables returned by OK(fkTableName) whose referenced
		/// table equals pkTableName. Five values can be given by position 0 to 4 or by name, and
		/// the named branch checks the five names in a different order from the positional slots.
		/// pkTableName is required.
		/// </summary>
		public static IRowsetResult ReadForeignKeysFrom(ISchemaConnection connection,SchemaRestriction[] restrictions,SchemaScope scope)
		{
			System.String pkTableName = null;
			System.String pkTableSchema = null;
			System.String fkTableName = null;
			System.String fkTableSchema = null;
			System.String fkTableCatalog = null;

			// Assemble the marixed restrictions.
			int index = 0;
			while (index < restrictions.Length)
			{
				System.String name = restrictions[index].c;
				if (StringListSplitter.qo(name))
				{
					// Restrictions in seq order.
					if (index == 0)
						pkTableName = (System.String) restrictions[index].v;
					else if (index == 1)
						pkTableSchema = (System.String) restrictions[index].v;
					else if (index == 2)
						fkTableName = (System.String) restrictions[index].v;
					else if (index == 3)
						fkTableSchema = (System.String) restrictions[index].v;
					else if (index == 4)
						fkTableCatalog = (System.String) restrictions[index].v;
				}
				else
				{
					// Named Parameters
					if (StringHelper.S(name, ForeignKeyTableNameParam))
						fkTableName = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, ForeignKeyTableSchemaParam))
						fkTableSchema = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, ForeignKeyTableCatalogParam))
						fkTableCatalog = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, PkTableSchemaParam))
						pkTableSchema = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, PkTableNameParam))
						pkTableName = (System.String) restrictions[index].v;
				}
				index++;
			}

			// Check parameters.
			if (StringListSplitter.qo(pkTableName))
				throw new SchemaException(20, ErrorMessages.H(ForeignKeysRowsetName, PkTableNameParam));

			// The pkTableName check above runs outside this try, so its SchemaException reaches
			// the caller unwrapped and no connection call has been made yet.
			try
			{
				ValueList columns = RowsetDefinitions.R(RowsetDefinitions.s, null);

				ValueList rows = new ValueList();

				// Tables come from OK(fkTableName), so a null fkTableName goes straight into OK
				// unchanged.
				RowList<FeedItem> tables = ToRowList(connection.OK(fkTableName));
				int tableIndex = 0;
				while (tableIndex < tables.w())
				{
					System.String tableName = tables.K(tableIndex).MW(ColumnNames.k);
					// Columns are read per table with LookupMode.Default, which costs one call per
					// table.
					RowList<FeedItem> tableColumns = ToRowList(connection.a(tableName, LookupMode.Default));
					int columnIndex = 0;
					while (columnIndex < tableColumns.w())
					{
						FeedItem column = tableColumns.K(columnIndex);

						// Is this a foreign key?
						System.String isForeignKey = column.MW("IsForeignKey");
						// Only columns whose "IsForeignKey" field compares equal to "true" through
						// StringHelper.S produce rows. Every other column is skipped before any
						// row is built.
						if (StringHelper.S(isForeignKey, "true"))
						{
							ValueList row = new ValueList();
							row.Add(scope.t);
							row.Add(column.MW(ColumnNames.o));

							System.String referencedTable = column.MW("ReferencedTableName");
							// A foreign key that points at a table other than pkTableName is
							// dropped, even after its row has been started.
							if (StringHelper.S(referencedTable, pkTableName))
							{
								row.Add(referencedTable);
								row.Add(column.MW("ReferencedColumnName"));
								row.Add(null);
								row.Add(null);
								row.Add(scope.t);
								row.Add(column.MW(ColumnNames.o));
								row.Add(column.MW(ColumnNames.F));
								row.Add(column.MW(ColumnNames.R));
								row.Add(null);
								row.Add(null);
								row.Add(1);

								// Referential Actions
								row.Add("NO ACTION");
								row.Add("NO ACTION");

								// Name of PK/FK index.
								System.String pkName = "PK_" + column.MW("ReferencedTableName") + "_" + column.MW("ReferencedColumnName");
								// The key names are composed rather than read. With
								// ReferencedTableName "Orders", ReferencedColumnName "Id", an F
								// value of "Lines" and an R value of "OrderId", they become
								// PK_Orders_Id and FK_Lines_Orders_OrderId. A missing field
								// contributes whatever MW returns to the concatenation.
								System.String fkName = "FK_" + column.MW(ColumnNames.F) + "_" + column.MW("ReferencedTableName") + "_" + column.MW(ColumnNames.R);
								row.Add(pkName);
								row.Add(fkName);
								row.Add(3);

								rows.Add(row);
							}
						}
						columnIndex++;
					}
					tableIndex++;
				}

				IRowsetResult result = new RowsetResult(columns, rows);
				return result;
			}
			catch (Exception ex)
			{
				// Exceptions from OK, a, ToRowList or MW all surface as SchemaException code 20.
				throw new SchemaException(20, CodedMessageBase.U(ex));
			}
		}

		public static System.String ForeignKeysRowset2Name = "sp_foreign_keys_rowset2";
		public static System.String ForeignKeysRowsetVersion2Name = "sp_foreign_keys_rowset;2";

		// Parameters Names (in order of ordinal position).
		public static System.String Fk2TableNameParam = "@foreignkey_tab_name";
		public static System.String Fk2TableSchemaParam = "@foreignkey_tab_schema";
		public static System.String Fk2PkTableNameParam = "@pk_table_name";
		public static System.String Fk2PkTableSchemaParam = "@pk_table_schema";
		public static System.String Fk2PkTableCatalogParam = "@pk_table_catalog";


		/// <summary>
		/// Lists the foreign-key columns of the single table fkTableName, which is required.
		/// Positions 0 to 4 map to fkTableName, fkTableSchema, pkTableName, pkTableSchema and
		/// pkTableCatalog. The optional pkTableName then narrows the rows to keys pointing at that
		/// table.
		/// </summary>
		public static IRowsetResult ReadForeignKeysReferencing(ISchemaConnection connection,SchemaRestriction[] restrictions,SchemaScope scope)
		{
			System.String fkTableName = null;
			System.String fkTableSchema = null;
			System.String pkTableName = null;
			System.String pkTableSchema = null;
			System.String pkTableCatalog = null;

			// Assemble the marixed restrictions.
			int index = 0;
			while (index < restrictions.Length)
			{
				System.String name = restrictions[index].c;
				if (StringListSplitter.qo(name))
				{
					// Restrictions in seq-order.
					if (index == 0)
						fkTableName = (System.String) restrictions[index].v;
					else if (index == 1)
						fkTableSchema = (System.String) restrictions[index].v;
					else if (index == 2)
						pkTableName = (System.String) restrictions[index].v;
					else if (index == 3)
						pkTableSchema = (System.String) restrictions[index].v;
					else if (index == 4)
						pkTableCatalog = (System.String) restrictions[index].v;
				}
				else
				{
					// Named Parameters
					if (StringHelper.S(name, Fk2TableNameParam))
						fkTableName = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, Fk2TableSchemaParam))
						fkTableSchema = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, Fk2PkTableNameParam))
						pkTableName = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, Fk2PkTableSchemaParam))
						pkTableSchema = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, Fk2PkTableCatalogParam))
						pkTableCatalog = (System.String) restrictions[index].v;
				}
				index++;
			}

			// Check parameters.
			if (StringListSplitter.qo(fkTableName))
				throw new SchemaException(20, ErrorMessages.H(ForeignKeysRowset2Name, Fk2TableNameParam));

			// As in the other foreign-key readers, the required fkTableName check above throws
			// before this try, so it is not rewrapped.
			try
			{
				ValueList columns = RowsetDefinitions.R(RowsetDefinitions.s, null);

				ValueList rows = new ValueList();

				// No table list is fetched here: the columns of fkTableName are read directly, so
				// only one connection call is made.
				RowList<FeedItem> tableColumns = ToRowList(connection.a(fkTableName, LookupMode.Default));
				int columnIndex = 0;
				while (columnIndex < tableColumns.w())
				{
					FeedItem column = tableColumns.K(columnIndex);

					// Is this a foreign key?
					System.String isForeignKey = column.MW("IsForeignKey");
					if (StringHelper.S(isForeignKey, "true"))
					{
						// The 18 row values match the layout used by ReadForeignKeysFrom and
						// ReadAllForeignKeys. Changing one of the three builders without the
						// others makes the same RowsetDefinitions.s layout carry different data.
						ValueList row = new ValueList();
						row.Add(scope.t);
						row.Add(column.MW(ColumnNames.o));
						row.Add(column.MW("ReferencedTableName"));
						row.Add(column.MW("ReferencedColumnName"));
						row.Add(null);
						row.Add(null);
						row.Add(scope.t);
						row.Add(column.MW(ColumnNames.o));
						row.Add(column.MW(ColumnNames.F));
						row.Add(column.MW(ColumnNames.R));
						row.Add(null);
						row.Add(null);
						row.Add(1);
						row.Add("NO ACTION");
						row.Add("NO ACTION");
						System.String pkName = "PK_" + column.MW("ReferencedTableName") + "_" + column.MW("ReferencedColumnName");
						System.String fkName = "FK_" + column.MW(ColumnNames.F) + "_" + column.MW("ReferencedTableName") + "_" + column.MW(ColumnNames.R);
						row.Add(pkName);
						row.Add(fkName);
						row.Add(3);
						System.String referencedTable = column.MW("ReferencedTableName");
						// The row is built first and kept or discarded afterwards. When
						// pkTableName passes qo, every foreign-key column is kept. Otherwise only
						// columns whose ReferencedTableName matches it through StringHelper.S are
						// kept.
						if (StringListSplitter.qo(pkTableName))
						{
							rows.Add(row);
						}
						else if (StringHelper.S(referencedTable, pkTableName))
						{
							rows.Add(row);
						}
					}
					columnIndex++;
				}

				IRowsetResult result = new RowsetResult(columns, rows);
				return result;
			}
			catch (Exception ex)
			{
				throw new SchemaException(20, CodedMessageBase.U(ex));
			}
		}

		public static System.String ForeignKeysRowset3Name = "sp_foreign_keys_rowset3";
		public static System.String ForeignKeysRowsetVersion3Name = "sp_foreign_keys_rowset;3";

		public static System.String Fk3TableSchemaParam = "@foreignkey_tab_schema";
		public static System.String Fk3TableCatalogParam = "@foreignkey_tab_catalog";
		public static System.String Fk3PkTableSchemaParam = "@pk_table_schema";
		public static System.String Fk3PkTableCatalogParam = "@pk_table_catalog";

		/// <summary>
		/// Emits every foreign-key column of every table returned by OK(null). The four schema and
		/// catalog values are parsed from positions 0 to 3 or by name, but nothing below reads
		/// them, so they do not filter the result.
		/// </summary>
		public static IRowsetResult ReadAllForeignKeys(ISchemaConnection connection,SchemaRestriction[] restrictions,SchemaScope scope)
		{
			System.String pkTableSchema = null;
			System.String pkTableCatalog = null;
			System.String fkTableSchema = null;
			System.String fkTableCatalog = null;

			// Assemble the marixed restrictions.
			int index = 0;
			while (index < restrictions.Length)
			{
				System.String name = restrictions[index].c;
				if (StringListSplitter.qo(name))
				{
					// Restrictions in seq-order.
					if (index == 0)
						pkTableSchema = (System.String) restrictions[index].v;
					else if (index == 1)
						pkTableCatalog = (System.String) restrictions[index].v;
					else if (index == 2)
						fkTableSchema = (System.String) restrictions[index].v;
					else if (index == 3)
						fkTableCatalog = (System.String) restrictions[index].v;
				}
				else
				{
					// Named Parameters.
					if (StringHelper.S(name, Fk3TableCatalogParam))
						fkTableCatalog = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, Fk3TableSchemaParam))
						fkTableSchema = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, Fk3PkTableCatalogParam))
						pkTableCatalog = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, Fk3PkTableSchemaParam))
						pkTableSchema = (System.String) restrictions[index].v;
				}
				index++;
			}

			try
			{
				ValueList columns = RowsetDefinitions.R(RowsetDefinitions.s, null);

				ValueList rows = new ValueList();

				// The single OK(null) call is followed by one a(...) call per table, so the cost
				// grows with the number of tables.
				RowList<FeedItem> tables = ToRowList(connection.OK(null));
				int tableIndex = 0;
				while (tableIndex < tables.w())
				{
					System.String tableName = tables.K(tableIndex).MW(ColumnNames.k);
					RowList<FeedItem> tableColumns = ToRowList(connection.a(tableName, LookupMode.Default));
					int columnIndex = 0;
					while (columnIndex < tableColumns.w())
					{
						FeedItem column = tableColumns.K(columnIndex);

						// Is this a foreign key?
						System.String isForeignKey = column.MW("IsForeignKey");
						if (StringHelper.S(isForeignKey, "true"))
						{
							ValueList row = new ValueList();
							row.Add(scope.t);
							row.Add(column.MW(ColumnNames.o));
							row.Add(column.MW("ReferencedTableName"));
							row.Add(column.MW("ReferencedColumnName"));
							row.Add(null);
							row.Add(null);
							row.Add(scope.t);
							row.Add(column.MW(ColumnNames.o));
							row.Add(column.MW(ColumnNames.F));
							row.Add(column.MW(ColumnNames.R));
							row.Add(null);
							row.Add(null);
							row.Add(1);
							row.Add("NO ACTION");
							row.Add("NO ACTION");
							System.String pkName = "PK_" + column.MW("ReferencedTableName") + "_" + column.MW("ReferencedColumnName");
							System.String fkName = "FK_" + column.MW(ColumnNames.F) + "_" + column.MW("ReferencedTableName") + "_" + column.MW(ColumnNames.R);
							row.Add(pkName);
							row.Add(fkName);
							row.Add(3);
							rows.Add(row);
						}
						columnIndex++;
					}
					tableIndex++;
				}

				IRowsetResult result = new RowsetResult(columns, rows);
				return result;
			}
			catch (Exception ex)
			{
				throw new SchemaException(20, CodedMessageBase.U(ex));
			}
		}

		public static System.String CatalogsRowset2Name = "sp_catalogs_rowset2";

		/// <summary>
		/// Returns the RowsetDefinitions.dcd layout with no rows.
		/// </summary>
		public static IRowsetResult CreateEmptyTablesRowset()
		{
			ValueList columns = RowsetDefinitions.R(RowsetDefinitions.dcd, null);

			ValueList rows = new ValueList();

			IRowsetResult result = new RowsetResult(columns, rows);
			return result;
		}

		/// <summary>
		/// Builds exactly the same header-only rowset as CreateEmptyTablesRowset, from the same dcd
		/// layout.
		/// </summary>
		public static IRowsetResult CreateEmptyColumnsRowset()
		{
			ValueList columns = RowsetDefinitions.R(RowsetDefinitions.dcd, null);

			ValueList rows = new ValueList();

			IRowsetResult result = new RowsetResult(columns, rows);
			return result;
		}

		/// <summary>
		/// Always returns one fixed row holding "Y" and "dbo" under the RowsetDefinitions.C layout,
		/// whatever the connection holds.
		/// </summary>
		public static IRowsetResult ReadSchemaRowset()
		{
			ValueList columns = RowsetDefinitions.R(RowsetDefinitions.C, null);

			ValueList rows = new ValueList();

			ValueList row = new ValueList();
			row.Add("Y");
			row.Add("dbo");
			rows.Add(row);

			IRowsetResult result = new RowsetResult(columns, rows);
			return result;
		}

		/// <summary>
		/// Produces one two-value row per request, the request's r value followed by null, in array
		/// order. An empty array gives a rowset with no rows. There is no try here, so a null array
		/// throws NullReferenceException directly.
		/// </summary>
		public static IRowsetResult ReadColumnsFromRequests(TableRequest[] requests)
		{
			ValueList columns = RowsetDefinitions.R(RowsetDefinitions.T, null);

			ValueList rows = new ValueList();

			int index = 0;
			while (index < requests.Length)
			{
				ValueList row = new ValueList();
				row.Add(requests[index].r);
				row.Add(null);

				// Add the entry
				rows.Add(row);

				index++;
			}

			IRowsetResult result = new RowsetResult(columns, rows);
			return result;
		}

		public static System.String TablesInfo90RowsetName = "sp_tables_info_90_rowset_64";

		// Parameters Names (in order of ordinal position).
		public static System.String TablesInfoTableNameParam = "@table_name";
		public static System.String TablesInfoTableSchemaParam = "@table_schema";
		public static System.String TablesInfoTableTypeParam = "@table_type";


		public static IRowsetResult ReadColumnRowset(ISchemaConnection connection,SchemaRestriction[] restrictions,SchemaScope scope)
		{
			// The layout and row list are created before the restrictions are parsed. Rows are
			// filled inside the try, and the result is assembled after it.
			ValueList columns = RowsetDefinitions.R(RowsetDefinitions.M, null);

			ValueList rows = new ValueList();

			System.String tableName = null;
			System.String schema = null;
			System.String tableType = null;

			// Assemble the marixed restrictions.
			int index = 0;
			while (index < restrictions.Length)
			{
				System.String name = restrictions[index].c;
				if (StringListSplitter.qo(name))
				{
					//
					// Restrictions in seq order.
					//
					if (index == 0)
						tableName = (System.String) restrictions[index].v;
					else if (index == 1)
						schema = (System.String) restrictions[index].v;
					else if (index == 2)
						tableType = (System.String) restrictions[index].v;
				}
				else
				{
					// Named Parameters
					if (StringHelper.S(name, TablesInfoTableNameParam))
						tableName = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, TablesInfoTableSchemaParam))
						schema = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, TablesInfoTableTypeParam))
						tableType = (System.String) restrictions[index].v;
				}
				index++;
			}

			// Check parameters.
			if (StringListSplitter.qo(tableName))
				throw new SchemaException(20, ErrorMessages.H(TablesInfo90RowsetName, TablesInfoTableNameParam));

			try
			{
				RowList<FeedItem> tables = null;
				RowList<FeedItem> views = null;
				// An unrecognised tableType leaves tables null, and the method returns the layout
				// with zero rows.
				if (tableType == null)
				{
					tables = ToRowList(connection.OK(tableName));
					views = ToRowList(connection.OI(tableName));

					tables.w(views);
				}
				else if (StringHelper.S(tableType, "table"))
				{
					tables = ToRowList(connection.OK(tableName));
				}
				else if (StringHelper.S(tableType, "view"))
				{
					tables = ToRowList(connection.OI(tableName));
				}

				if (tables != null)
				{
					index = 0;
					while (index < tables.w())
					{
						FeedItem table = tables.K(index);
						ValueList row = new ValueList();
						row.Add(scope.t);
						row.Add(table.MW(ColumnNames.U));
						row.Add(table.MW(ColumnNames.k));
						row.Add(table.MW(ColumnNames.w));
						row.Add(null);
						// Apart from the catalog and the three item fields, every value in this
						// row is a fixed constant repeated for each table.
						row.Add(1);
						row.Add(1);
						row.Add(21);
						row.Add(8);
						row.Add(0);
						row.Add(0);
						row.Add(0);
						row.Add(null);
						row.Add(null);
						row.Add(0);
						rows.Add(row);
						index++;
					}
				}
			}
			catch (Exception ex)
			{
				throw new SchemaException(20, CodedMessageBase.U(ex));
			}

			// Building the result outside the try means a failure here would not be converted to
			// SchemaException.
			IRowsetResult result = new RowsetResult(columns, rows);
			return result;
		}

		public static System.String Columns2RowsetName = "sp_columns_100_rowset2";

		/// <summary>
		/// Returns the RowsetDefinitions.X layout with no rows.
		/// </summary>
		public static IRowsetResult CreateEmptyProceduresRowset()
		{
			ValueList columns = RowsetDefinitions.R(RowsetDefinitions.X, null);

			ValueList rows = new ValueList();

			IRowsetResult result = new RowsetResult(columns, rows);
			return result;
		}

		public static System.String ColumnsRowsetName = "sp_columns_100_rowset";

		// Parameters Names (in order of ordinal position).
		public static System.String ColumnsTableNameParam = "@table_name";
		public static System.String ColumnsTableSchemaParam = "@table_schema";
		public static System.String ColumnsColumnNameParam = "@column_name";

		public static IRowsetResult ReadColumns(ISchemaConnection connection,ColumnOptions options,SchemaRestriction[] restrictions,SchemaScope scope)
		{
			ValueList columns = RowsetDefinitions.R(RowsetDefinitions.O, null);

			ValueList rows = new ValueList();

			System.String tableName = null;
			System.String schema = null;
			System.String columnName = null;

			int index = 0;
			while (index < restrictions.Length)
			{
				System.String name = restrictions[index].c;
				if (StringListSplitter.qo(name))
				{
					if (index == 0)
						tableName = (System.String) restrictions[index].v;
					else if (index == 1)
						schema = (System.String) restrictions[index].v;
					else if (index == 2)
						columnName = (System.String) restrictions[index].v;
				}
				else
				{
					if (StringHelper.S(name, ColumnsTableNameParam))
						tableName = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, ColumnsTableSchemaParam))
						schema = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, ColumnsColumnNameParam))
						columnName = (System.String) restrictions[index].v;
				}
				index++;
			}
			// Check parameters.
			if (StringListSplitter.qo(tableName))
				throw new SchemaException(20, ErrorMessages.H(ColumnsRowsetName, ColumnsTableNameParam));

			try
			{
				// The empty list created above is replaced by the list ReadColumnRows returns.
				rows = ReadColumnRows(tableName, scope.t, connection, options);
			}
			catch (Exception ex)
			{
				throw new SchemaException(20, CodedMessageBase.U(ex));
			}

			IRowsetResult result = new RowsetResult(columns, rows);
			return result;
		}

		public static System.String IndexesRowsetName = "sp_indexes_100_rowset";
		public static System.String Indexes2RowsetName = "sp_indexes_100_rowset2";


		/// <summary>
		/// Describes columns across every table returned by OK(null). It parses only schema and
		/// columnName, in positions 0 and 1 or by name, and neither is used when the rows are read.
		/// </summary>
		public static IRowsetResult ReadColumnsForTables(ISchemaConnection connection,ColumnOptions options,SchemaRestriction[] restrictions,SchemaScope scope)
		{
			ValueList columns = RowsetDefinitions.R(RowsetDefinitions.O, null);

			ValueList rows = new ValueList();

			System.String schema = null;
			System.String columnName = null;

			int index = 0;
			while (index < restrictions.Length)
			{
				System.String name = restrictions[index].c;
				if (StringListSplitter.qo(name))
				{
					if (index == 0)
						schema = (System.String) restrictions[index].v;
					else if (index == 1)
						columnName = (System.String) restrictions[index].v;
				}
				else
				{
					if (StringHelper.S(name, ColumnsTableSchemaParam))
						schema = (System.String) restrictions[index].v;
					else if (StringHelper.S(name, ColumnsColumnNameParam))
						columnName = (System.String) restrictions[index].v;
				}
				index++;
			}

			try
			{
				RowList<FeedItem> tables = ToRowList(connection.OK(null));
				index = 0;
				while (index < tables.w())
				{
					System.String tableName = tables.K(index).MW(ColumnNames.k);
					// Each table's rows come from ReadColumnRows and are passed to rows.O. One
					// connection call is made per table, and any failure aborts the whole rowset
					// with SchemaException code 20.
					rows.O(ReadColumnRows(tableName, scope.t, connection, options));
					index++;
				}
			}
			catch (Exception ex)
			{
				throw new SchemaException(20, CodedMessageBase.U(ex));
			}
			IRowsetResult result = new RowsetResult(columns, rows);
			return result;
		}

		/// <summary>
		/// Turns each item from connection.n(tableName, LookupMode.Default) into a 42-value row.
		/// Slot contents depend on the SQL type code that GetDataType picks from the item's type
		/// name, and the options argument supplies values only for nvarchar columns.
		/// </summary>
		private static ValueList ReadColumnRows(System.String tableName,System.String catalog,ISchemaConnection connection,ColumnOptions options)
		{
			ValueList rows = new ValueList();
			RowList<FeedItem> columns = ToRowList(connection.n(tableName, LookupMode.Default));
			int index = 0;
			// The catalog value is written first in every row. Exceptions are not caught here;
			// callers wrap them.
			while (index < columns.w())
			{
				FeedItem column = columns.K(index);
				ValueList row = new ValueList();
				row.Add(catalog);
				row.Add(column.MW(ColumnNames.o));
				row.Add(column.MW(ColumnNames.F));
				row.Add(column.MW(ColumnNames.R));
				row.Add(null);
				row.Add(null);
				row.Add(column.MW(ColumnNames.B));
				row.Add(0);
				row.Add(null);
				// Both readings call StringListSplitter.B with false as the second argument. The
				// nullable value drives both the flags from GetColumnFlags and the separate 1 or 0
				// slot that follows.
				bool nullable = StringListSplitter.B(column.MW(ColumnNames.p), false);
				bool writable = StringListSplitter.B(column.MW(ColumnNames.h), false);
				row.Add(GetColumnFlags(writable, nullable));
				if (nullable)
				{
					row.Add(1);
				}
				else
				{
					row.Add(0);
				}
				System.String typeName = column.MW(ColumnNames.n);
				int dataType = GetDataType(typeName);
				row.Add(dataType);
				row.Add(null);
				// Only nvarchar columns carry sizes. A "ColumnSize" of 50 yields 50 followed by
				// 100, the second value being twice the first. A field that StringListSplitter.O
				// turns into 0 yields 0 and 0.
				if (dataType == NVarCharType)
				{
					int size = StringListSplitter.O(column.MW("ColumnSize"), 0);
					row.Add(size);
					row.Add(size * 2);
				}
				else
				{
					row.Add(null);
					row.Add(null);
				}
				// Precision and scale slots: bigint gets 19 and int gets 10, each followed by
				// null. Decimal reads "NumericPrecision" and "NumericScale" from the item, and
				// every other type gets two nulls.
				if (dataType == BigIntType)
				{
					row.Add(BigIntPrecision);
					row.Add(null);
				}
				else if (dataType == IntType)
				{
					row.Add(IntPrecision);
					row.Add(null);
				}
				else if (dataType == DecimalType)
				{
					int precision = StringListSplitter.O(column.MW("NumericPrecision"), 0);
					int scale = StringListSplitter.O(column.MW("NumericScale"), 0);
					row.Add(precision);
					row.Add(scale);
				}
				else
				{
					row.Add(null);
					row.Add(null);
				}
				// Only datetime columns receive a value here, the fixed precision 3.
				if (dataType == DateTimeType)
				{
					row.Add(DateTimePrecision);
				}
				else
				{
					row.Add(null);
				}
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				// options.O() is written only for nvarchar columns; other types get null in this
				// slot.
				if (dataType == NVarCharType)
				{
					row.Add(options.O());
				}
				else
				{
					row.Add(null);
				}
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				// These four slots hold options values and fixed numbers for nvarchar columns, and
				// a different fixed set for every other type. The literals are written as given
				// and are not computed.
				if (dataType == NVarCharType)
				{
					row.Add(options.f());
					row.Add(196609);
					row.Add(options.H());
					row.Add(38735446068L);
				}
				else
				{
					row.Add(null);
					row.Add(null);
					row.Add(52);
					row.Add(null);
				}
				// The trailing values are identical for every column type.
				row.Add(0);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(0);
				row.Add(0);
				rows.Add(row);
				index++;
			}
			return rows;
		}

		public static System.String TableStatisticsRowsetName = "sp_table_statistics2_rowset";

		public static System.String ProviderTypesRowsetName = "sp_provider_types_100_rowset";

		public static System.String DataTypeParam = "@data_type";
		public static System.String BestMatchParam = "@best_match";

		public static IRowsetResult FilterSqlTypes(SchemaRestriction[] restrictions)
		{
			int dataType = 0;
			int bestMatch = 0;

			ValueList columns = RowsetDefinitions.R(RowsetDefinitions.K, null);

			ValueList rows = new ValueList();

			try
			{
				// Parsing happens inside the try, so a non-string restriction value becomes
				// SchemaException code 20 here, unlike in the other readers.
				int index = 0;
				while (index < restrictions.Length)
				{
					System.String name = restrictions[index].c;
					if (StringHelper.S(name, DataTypeParam))
					{
						dataType = StringListSplitter.O((System.String) restrictions[index].v, 0);
					}
					else if (StringHelper.S(name, BestMatchParam))
					{
						bestMatch = StringListSplitter.O((System.String) restrictions[index].v, 0);
					}
					index++;
				}
				index = 0;
				while (index < SqlTypes.Length)
				{
					SqlTypeInfo type = SqlTypes[index];
					// With both values nonzero, an entry must match both S() and f(). With one
					// nonzero, only that comparison applies, and with neither, every SqlTypes
					// entry is added. Each added row is whatever the entry's g() returns.
					if (dataType != 0 && bestMatch != 0)
					{
						if (type.S() == dataType && type.f() == bestMatch)
						{
							rows.Add(type.g());
						}
					}
					else if (dataType != 0)
					{
						if (type.S() == dataType)
						{
							rows.Add(type.g());
						}
					}
					else if (bestMatch != 0)
					{
						if (type.f() == bestMatch)
						{
							rows.Add(type.g());
						}
					}
					else
					{
						rows.Add(type.g());
					}
					index++;
				}
			}
			catch (Exception ex)
			{
				throw new SchemaException(20, CodedMessageBase.U(ex));
			}

			IRowsetResult result = new RowsetResult(columns, rows);
			return result;
		}

		/// <summary>
		/// Returns the RowsetDefinitions.dce layout with no rows.
		/// </summary>
		public static IRowsetResult CreateEmptyTypesRowset()
		{
			ValueList columns = RowsetDefinitions.R(RowsetDefinitions.dce, null);

			ValueList rows = new ValueList();

			IRowsetResult result = new RowsetResult(columns, rows);
			return result;
		}

		/// <summary>
		/// Copies any collection into a RowList in enumeration order, which the index-based loops
		/// above rely on. A null collection throws NullReferenceException, which every caller
		/// catches and wraps.
		/// </summary>
		private static RowList<FeedItem> ToRowList(System.Collections.Generic.ICollection<FeedItem> items)
		{
			RowList<FeedItem> list = new RowList<FeedItem>();

			foreach (FeedItem item in items)
			{
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// Combines the two booleans as bit values: writable adds 4 and nullable adds 32. A
		/// writable, non-nullable column gives 4, both give 36, and neither gives 0.
		/// </summary>
		private static int GetColumnFlags(bool writable, bool nullable)
		{
			int flags = 0;
			if (writable)
			{
				flags |= 4;
			}
			if (nullable)
			{
				flags |= 32;
			}
			return flags;
		}

		/// <summary>
		/// Maps a type name to one of the type codes declared below using exact string comparison.
		/// For example, "integer" gives 3 and "double" gives 5, while "time" shares code 135 with
		/// "date" and "datetime".
		/// </summary>
		private static int GetDataType(System.String typeName)
		{
			// Equals here is ordinal and case-sensitive, so "Int" or "String" fall through to the
			// nvarchar default. A null typeName throws NullReferenceException, which the callers
			// of ReadColumnRows wrap as SchemaException.
			if (typeName.Equals("string"))
				return NVarCharType;
			if (typeName.Equals("int") || typeName.Equals("integer"))
				return IntType;
			if (typeName.Equals("long"))
				return BigIntType;
			if (typeName.Equals("boolean") || typeName.Equals("bool"))
				return BitType;
			if (typeName.Equals("float"))
				return RealType;
			if (typeName.Equals("double"))
				return FloatType;
			if (typeName.Equals("decimal"))
				return DecimalType;
			if (typeName.Equals("datetime") || typeName.Equals("date"))
				return DateTimeType;
			if (typeName.Equals("time"))
				return DateTimeType;
			return NVarCharType;
		}

		/// <summary>
		/// Like the other name constants, these are mutable static strings.
		/// </summary>
		public static System.String CheckConstraintsRowsetName = "sp_check_constbytable_rowset";

		// Parameters Names (in order of ordinal position).
		public static System.String ConstraintTableNameParam = "@table_name";
		public static System.String ConstraintTableSchemaParam = "@table_schema";

		public static System.String ConstraintNameParam = "@constraint_name";
		public static System.String ConstraintSchemaParam = "@constraint_schema";

		public static System.String ResetConnectionName = "sp_reset_connection";

		public static System.String GetSchemaLockName = "sp_getschemalock";

		public static System.String ReleaseSchemaLockName = "sp_releaseschemalock";

		/// <summary>
		/// These codes are compared by value in ReadColumnRows and GetDataType and passed into the
		/// SqlTypes entries. They are static fields, not const, so the declaration order below
		/// matters.
		/// </summary>
		private static System.Int32 NVarCharType = 130; // nvarchar
		private static System.Int32 IntType = 3; // int
		private static System.Int32 BigIntType = 20; // bigint
		private static System.Int32 BitType = 11; // bit
		private static System.Int32 RealType = 4; // real
		private static System.Int32 FloatType = 5; // float
		private static System.Int32 DecimalType = 131; // decimal
		private static System.Int32 DateTimeType = 135; // datetime
		private static System.Int32 IntPrecision = 10;
		private static System.Int32 BigIntPrecision = 19;
		private static System.Int32 DateTimePrecision = 3;

		/// <summary>
		/// Static initializers run in textual order, and the type codes above are declared first,
		/// so they already hold their values when this array is built. Moving this declaration
		/// above them would store zeros in every entry. FilterSqlTypes returns matching entries in
		/// this array's order.
		/// </summary>
		private static SqlTypeInfo[] SqlTypes = new SqlTypeInfo[12] {
		new SqlTypeInfo("nvarchar", NVarCharType, 4000, "N'", "'", "max length", 1, 0, 4, -1, 0, 0, "nvarchar", -1, -1, null, null, null, 0, 1, 0),

		new SqlTypeInfo("int", IntType, 10, null, null, null, 1, 0, 3, 0, 1, 1, "int", -1, -1, null, null, null, 0, 1, 1),

		new SqlTypeInfo("bigint", BigIntType, 19, null, null, null, 1, 0, 3, 0, 1, 1, "bigint", -1, -1, null, null, null, 0, 1, 1),

		new SqlTypeInfo("bit", BitType, 1, null, null, null, 1, 0, 3, -1, 0, 0, "bit", -1, -1, null, null, null, 0, 1, 1),

		new SqlTypeInfo("real", RealType, 7, null, null, null, 1, 0, 3, 0, 0, 0, "real", -1, -1, null, null, null, 0, 1, 1),

		new SqlTypeInfo("float", FloatType, 15, null, null, null, 1, 0, 3, 0, 0, 0, "real", -1, -1, null, null, null, 0, 1, 1),

		new SqlTypeInfo("decimal", DecimalType, 38, null, null, "precision,scale", 1, 0, 3, 0, 1, 1, "decimal", 0, 38, null, null, null, 0, 0, 1),

		new SqlTypeInfo("numeric", DecimalType, 38, null, null, "precision,scale", 1, 0, 3, 0, 1, 1, "numeric", 0, 38, null, null, null, 0, 1, 1),

		new SqlTypeInfo("date", DateTimeType, 10, "'", "'", null, 1, 0, 4, -1, 0, 0, "date", -1, -1, null, null, null, 0, 0, 1),

		new SqlTypeInfo("smalldatetime", DateTimeType, 16, "'", "'", null, 1, 0, 4, -1, 0, 0, "smalldatetime", -1, -1, null, null, null, 0, 0, 1),

		new SqlTypeInfo("datetime2", DateTimeType, 27, "'", "'", "scale", 1, 0, 4, -1, 0, 0, "datetime2", 0, 7, null, null, null, 0, 1, 1),

		new SqlTypeInfo("datetime", DateTimeType, 23, "'", "'", null, 1, 0, 4, -1, 0, 0, "datetime", -1, -1, null, null, null, 0, 0, 1)};
	}
}
