/*
 * Resolves columns against a fixed array of ColumnMetadata and builds column metadata and schema
 * queries from provider rows. On the first ResolveColumn call, TableRefResolver groups its columns
 * into a map keyed by lowercased catalog name. It then picks the table from the expression's
 * qualifier or from the parent and looks the column up by alias or by name. The static helpers do
 * not use that state: BuildColumns turns schema rows into extended descriptors, and BuildSchema
 * and CreateSchemaFromTable turn column lists into a QueryBlock of ResultColumns, throwing when
 * there are no columns.
 */
using System;

namespace QueryEngine
{
	internal sealed class TableRefResolver : ColumnResolverBase

	{
		/// <summary>
		/// Built lazily from columns on the first resolve and reused afterwards.
		/// </summary>
		private SynchronizedTable<string, ColumnCollection2> tablesByName;
		private ColumnMetadata[] columns;
		/// <summary>
		/// Defaults to false, which leaves the choice between alias and name lookup to the
		/// expression's type.
		/// </summary>
		private bool preferByName;

		public TableRefResolver(ColumnMetadata[] cols)
		{
			columns = cols;
			preferByName = false;
		}

		public void SetPreferByName(bool value)
		{
			preferByName = value;
		}

		public override ColumnMetadata ResolveColumn(QueryField parent, ColumnBase expr)
		{
			string tableName;
			if (tablesByName == null)
			{
				tablesByName = BuildTableMap(columns);
			}
			tableName = null;
			QueryField table = expr.GetTable();
			// A qualifier with a non-empty alias replaces the parent, so an explicitly qualified
			// column ignores the parent passed in.
			if (table != null && !StringUtil.IsNullOrEmpty(table.GetAlias()))
			{
				parent = table;
			}
			if (parent != null)
			{
				tableName = parent.GetAlias();
				if (StringUtil.IsNullOrEmpty(tableName))
				{
					// A parent with no alias is identified by its column name instead.
					tableName = parent.GetColumnName();
				}
			}
			if (StringUtil.IsNullOrEmpty(tableName))
			{
				// This is the same key BuildTableMap gives columns that have no catalog name, so
				// unqualified references search those columns.
				tableName = "__no_table_ref_#evdefen";
			}
			tableName = tableName.ToLower();
			ColumnCollection2 tableColumns = null;
			if (tablesByName.ContainsKey(tableName))
			{
				tableColumns = tablesByName.GetItem(tableName);
			}
			if (tableColumns != null)
			{
				bool byAlias = preferByName;
				// Alias lookup is used unless the expression is a ResultColumn and preferByName is
				// false; for example, a plain column reference with alias "total" is matched by
				// "total".
				if (!byAlias && !(expr is ResultColumn))
				{
					byAlias = true;
				}
				string alias = expr.GetAlias();
				// When alias lookup is chosen but the alias is empty, the else branch runs and the
				// column is matched by name.
				if (byAlias && !StringUtil.IsNullOrEmpty(alias))
				{
					int index = tableColumns.IndexOfColumn(null, alias);
					if (index > -1)
					{
						ColumnMetadata column = tableColumns.GetItem(index);
						return column;
					}
				}
				else
				{
					int index = tableColumns.IndexOfColumn(expr.GetName(), null);
					if (index > - 1)
					{
						ColumnMetadata column = tableColumns.GetItem(index);
						return column;
					}
				}
			}
			return null;
		}

		public static ColumnMetadata[] BuildColumns(AdapterOptions options, string tableName, TypedList<ColumnSpec2> rows)
		{
			string name = null;
			// Only the first row's TableName is read; the loop exits on its second pass, and with
			// no rows the name stays null and tableName is used.
			for (int i = 0; i < rows.CountItems(); i++)
			{
				if (name == null)
				{
					name = rows.GetAt(0).GetString("TableName");
				}
				else
				{
					break;
				}
			}
			if (StringUtil.IsNullOrEmpty(name))
			{
				name = tableName;
			}
			SysProvider provider = new SysProvider(options, null);
			ColumnMetadata[] baseColumns = provider.BuildColumns(name, rows, false);
			ColumnMetadata[] result = new ColumnMetadata[baseColumns.Length];
			for (int index = 0; index < baseColumns.Length; index++)
			{
				ColumnMetadata column = baseColumns[index];
				// Rows are indexed in parallel with baseColumns; a column with no row at its index
				// has no base column name.
				string baseColumnName =
					index < rows.CountItems() ? rows.GetAt(index).GetString("BaseColumnName") : null;
				// A column with no base column name falls back to its display name.
				if (baseColumnName == null)
				{
					baseColumnName = column.GetDisplayName();
				}
				// The schema name is passed for two parameters, and the array index becomes the
				// descriptor's index.
				result[index] = ExtendedDescriptor.FromDescriptor(index, column.GetSchemaName(), column.GetSchemaName(), baseColumnName, column.GetDisplayName(), column);
			}
			ColumnMetadata[] columnsResult = result;
			return columnsResult;
		}

		public static ColumnSource BuildSchema(ColumnMetadata[] cols, QueryField table, bool restrict, IQueryNode context)
		{
			if (cols != null && cols.Length > 0)
			{
				ColumnList<ColumnBase> items = new ColumnList<ColumnBase>();
				for (int i = 0; i < cols.Length; i++)
				{
					ColumnMetadata col = cols[i];
					// With restrict set, any column whose IsHidden returns false is skipped;
					// without it, every column is kept.
					if (restrict && (!restrict || !col.IsHidden()))
					{
						continue;
					}
					QueryField fieldTable = null;
					ColumnBase sourceColumn = null;
					string label = col.GetTableName();
					// Without a context, items carry no table and are named by display name.
					if (context != null)
					{
						if (!StringUtil.IsNullOrEmpty(col.GetSchemaName()))
						{
							QueryField found = context.FindField(col.GetSchemaName());
							if (found != null)
							{
								fieldTable = new QueryField(found.GetAlias());
							}
						}
						if (!StringUtil.IsNullOrEmpty(label))
						{
							// The column's table name serves both as the lookup label and as the
							// output label when a source column is found.
							sourceColumn = context.FindColumn(col.GetSchemaName(), label);
						}
					}
					ResultColumn item;
					if (sourceColumn != null)
					{
						item = new ResultColumn(fieldTable, sourceColumn.GetName(), label);
					}
					else
					{
						item = new ResultColumn(fieldTable, col.GetDisplayName());
					}
					items.Add(item);
				}
				// The resulting block is qualified by the given table's alias, so the table must
				// not be null when there are columns.
				string alias = table.GetAlias();
				ColumnSource source = new QueryBlock(items, null, null, null, null, false, new QueryField(alias), null, false, null, null, false, null);
				return source;
			}
			throw ErrorFactory.Create("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
		}

		public static SqlText CreateSchema(ColumnCollection2 tbl, string tableName, bool tableNameQualify)
		{
			// Passes no context, so no item gets a table qualifier or a source column, and each is
			// named by its column name.
			SqlText text = CreateSchemaFromTable(tbl, tableName, tableNameQualify, null);
			return text;
		}

		public static SqlText CreateSchemaFromTable(ColumnCollection2 tbl, string tableName, bool tableNameQualify, IQueryNode context)
		{
			if (!tbl.IsEmpty())
			{
				ColumnList<ColumnBase> items = new ColumnList<ColumnBase>();
				for (int i = 0; i < tbl.Count(); i++)
				{
					// With tableNameQualify set, columns that are not searchable are skipped.
					if (tableNameQualify && (!tableNameQualify || !tbl.IsSearchable(i)))
					{
						continue;
					}
					QueryField fieldTable = null;
					ColumnBase sourceColumn = null;
					string label = tbl.GetDisplayName(i);
					if (context != null)
					{
						if (!StringUtil.IsNullOrEmpty(tbl.GetTableName(i)))
						{
							QueryField found = context.FindField(tbl.GetTableName(i));
							if (found != null)
							{
								fieldTable = new QueryField(found.GetAlias());
							}
						}
						if (!StringUtil.IsNullOrEmpty(label))
						{
							sourceColumn = context.FindColumn(tbl.GetTableName(i), label);
						}
					}
					ResultColumn item;
					if (sourceColumn != null)
					{
						item = new ResultColumn(fieldTable, sourceColumn.GetName(), label);
					}
					else
					{
						item = new ResultColumn(fieldTable, tbl.GetColumnName(i));
					}
					items.Add(item);
				}
				// Unlike BuildSchema, this qualifies the block with the given table name and wraps
				// it in SqlText.
				QueryBlock block = new QueryBlock(items, null, null, null, null, false, new QueryField(tableName), null, false, null, null, false, null);
				SqlText text = new SqlText(block);
				return text;
			}
			throw ErrorFactory.Create("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
		}

		private static SynchronizedTable<string, ColumnCollection2> BuildTableMap(ColumnMetadata[] cols)
		{
			SynchronizedTable<string, ColumnCollection2> map = new SynchronizedTable<string, ColumnCollection2>();
			if (cols == null)
			{
				return map;
			}
			for (int index = 0; index < cols.Length; index++)
			{
				ColumnMetadata col = cols[index];
				string catalogName = col.GetCatalogName();
				// Columns with no catalog name share the sentinel key that ResolveColumn uses for
				// unqualified references.
				string key = (StringUtil.IsNullOrEmpty(catalogName) ? "__no_table_ref_#evdefen" : catalogName.ToLower());
				ColumnCollection2 tableColumns;
				if (map.ContainsKey(key))
				{
					tableColumns = map.GetItem(key);
				}
				else
				{
					tableColumns = new ColumnCollection2();
					map.Swap(key, tableColumns);
					// A new group is also stored under the first column's lowercased internal
					// table name, so both keys share one collection; later columns do not add
					// further keys.
					string internalName = col.GetFacetValue("InternalTableName");
					if (!StringUtil.IsNullOrEmpty(internalName))
					{
						string internalKey = internalName.ToLower();
						map.Swap(internalKey, tableColumns);
					}
				}
				// Columns keep their array order within each group, and that order determines the
				// indexes returned by IndexOfColumn.
				tableColumns.Append(col);
			}
			return map;
		}
	}
}
