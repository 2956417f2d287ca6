/*
 * Serves SELECT queries against a fixed set of virtual sys_ metadata tables. It builds their rows
 * from the connection context, configuration settings and capability checks instead of reading
 * stored data. BuildColumnMap supplies the column layout for a sys_ table name. Execute picks the
 * matching row builder and feeds it catalog, schema, table or procedure filters that
 * GetCriteriaValue pulls from the query's WHERE criteria. Column layouts and the sys_sqlinfo rows
 * are built lazily into static lists under the shared DummyStatement.SyncRoot lock, so every
 * instance reuses the first build. The rows, possibly empty, are wrapped in a BufferedResultSet
 * together with the select expression.
 */
using System;

namespace QueryEngine
{
	internal sealed class MetadataCommand : DummyStatement
	{
		/// <summary>
		/// Cached sys_sqlinfo rows, filled once by GetSqlInfo under DummyStatement.SyncRoot and
		/// null until the first sys_sqlinfo query reaches GetSqlInfo.
		/// </summary>
		private static ResultList<IRequestParameters> sqlInfoRows;

		/// <summary>
		/// Each ...Schema field from here on caches one sys_ table's column layout. Its getter
		/// builds the list on first use under DummyStatement.SyncRoot, and every later call, from
		/// any instance, reuses that list.
		/// </summary>
		private static ResultList<ColumnInfo> catalogsSchema;

		private static ResultList<ColumnInfo> schemasSchema;

		private static ResultList<ColumnInfo> tablesViewsSchema;

		private static ResultList<ColumnInfo> tablesSchema;

		private static ResultList<ColumnInfo> viewsSchema;

		private static ResultList<ColumnInfo> tableColumnsSchema;

		private static ResultList<ColumnInfo> viewColumnsSchema;

		private static ResultList<ColumnInfo> proceduresSchema;

		private static ResultList<ColumnInfo> procedureParametersSchema;

		private static ResultList<ColumnInfo> keyColumnsSchema;

		private static ResultList<ColumnInfo> connectionPropsSchema;

		private static ResultList<ColumnInfo> sqlInfoSchema;

		private static ResultList<ColumnInfo> queryStatsSchema;

		/// <summary>
		/// Maps the lowercased table name to the column layout of the matching sys_ table,
		/// comparing case-insensitively; for example "SYS_Tables" yields one entry keyed
		/// "sys_tables". A name outside the list returns an empty map, and at most one entry is
		/// ever added.
		/// </summary>
		protected internal override TypedHashtable<string, DescriptorCollection> BuildColumnMap(string catalog, string schema, string table, ResultList<AliasRef> aliases)
		{
			TypedHashtable<string, DescriptorCollection> map = new TypedHashtable<string, DescriptorCollection>();
			if (StringUtil2.EqualsIgnoreCase(table, "sys_catalogs"))
			{
				map.Set(table.ToLower(), this.GetCatalogsSchema());
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_schemas"))
			{
				// sys_catalogs gets no arguments and sys_schemas only the catalog. From sys_tables
				// on, the lowercased name, not the caller's spelling, is forwarded as the table
				// argument.
				map.Set(table.ToLower(), this.GetSchemasSchema(catalog));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_tables"))
			{
				map.Set(table.ToLower(), this.GetTablesSchema(catalog, schema, table.ToLower()));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_views"))
			{
				map.Set(table.ToLower(), this.GetViewsSchema(catalog, schema, table.ToLower()));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_tablesviews"))
			{
				map.Set(table.ToLower(), this.GetTablesViewsSchema(catalog, schema, table.ToLower()));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_tablecolumns"))
			{
				map.Set(table.ToLower(), this.GetTableColumnsSchema(catalog, schema, table.ToLower()));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_viewcolumns"))
			{
				map.Set(table.ToLower(), this.GetViewColumnsSchema(catalog, schema, table.ToLower()));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_procedures"))
			{
				map.Set(table.ToLower(), this.GetProceduresSchema(catalog, schema, table.ToLower()));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_procedureparameters"))
			{
				map.Set(table.ToLower(), this.GetProcedureParametersSchema(catalog, schema, table.ToLower()));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_keycolumns"))
			{
				map.Set(table.ToLower(), this.GetKeyColumnsSchema(catalog, schema, table.ToLower()));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_connection_props"))
			{
				map.Set(table.ToLower(), this.GetConnectionPropsSchema(catalog, schema, table.ToLower()));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_sqlinfo"))
			{
				map.Set(table.ToLower(), this.GetSqlInfoSchema(catalog, schema, table.ToLower()));
			}
			else if (StringUtil2.EqualsIgnoreCase(table, "sys_querystats"))
			{
				map.Set(table.ToLower(), this.GetQueryStatsSchema(catalog, schema, table.ToLower()));
			}
			return map;
		}

		protected internal override IRowSet Execute()
		{
			// Anything but a SELECT, where GetSelect returns null, fails with a 400 error before
			// any criteria are read.
			if (this.query.GetSelect() == null)
			{
				throw ErrorMessages.CreateExceptionWithDetail(400, ErrorFactory.Format("Only SELECT queries can be executed on metadata tables.", new object[0]));
			}
			IQueryTarget target = this.query.GetSelect();
			// Each filter is the value the WHERE condition gives that column, or null when
			// GetCriteriaValue finds none. The nulls are passed on to the context calls unchanged.
			string catalog = this.GetCriteriaValue(target, "TABLE_CAT", this.parameters);
			string schema = this.GetCriteriaValue(target, "TABLE_SCHEM", this.parameters);
			string table = this.GetCriteriaValue(target, "TABLE_NAME", this.parameters);
			// TableName is a second spelling, consulted only when TABLE_NAME yields nothing.
			if (table == null)
			{
				table = this.GetCriteriaValue(target, "TableName", this.parameters);
			}
			// The whole condition is evaluated once. If it evaluates to null or false, every
			// branch below is skipped and rows stays null, so the result is empty without touching
			// the context. With no condition at all, the branch for the table always runs.
			object whereResult = (target.GetCondition() == null) ? null : target.GetCondition().Evaluate();
			ResultList<IRequestParameters> rows = null;
			if (!(target.GetCondition() != null && (whereResult == null || whereResult.Equals(false))))
			{
				// Table names compare case-insensitively. An unlisted name leaves rows null and
				// produces an empty result.
				if (MetadataHelper.EqualsIgnoreCase("sys_catalogs", target.GetTableName()))
				{
					rows = this.GetCatalogRows();
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_schemas", target.GetTableName()))
				{
					rows = this.GetSchemaRows(catalog);
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_tables", target.GetTableName()))
				{
					rows = this.GetTableRows(catalog, schema, table);
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_views", target.GetTableName()))
				{
					rows = this.GetViewRows(catalog, schema, table);
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_tablesviews", target.GetTableName()))
				{
					rows = this.GetTableAndViewRows(catalog, schema, table);
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_tablecolumns", target.GetTableName()))
				{
					// IS_KEY true switches to mode 3, key columns filtered by IsKeyAt. A missing
					// value, or anything ParseBool reads as false, keeps mode 1, all columns from
					// GetColumns.
					string isKeyText = this.GetCriteriaValue(target, "IS_KEY", this.parameters);
					bool isKey = MetadataHelper.ParseBool(isKeyText, false);
					rows = this.GetColumnRows(catalog, schema, table, isKey ? 3 : 1);
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_viewcolumns", target.GetTableName()))
				{
					// Same mode choice as sys_tablecolumns, so both tables call GetColumnRows with
					// identical arguments.
					string isKeyText = this.GetCriteriaValue(target, "IS_KEY", this.parameters);
					bool isKey = MetadataHelper.ParseBool(isKeyText, false);
					rows = this.GetColumnRows(catalog, schema, table, isKey ? 3 : 1);
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_procedures", target.GetTableName()))
				{
					// Procedure tables use their own PROCEDURE_ filter names, overwriting the
					// catalog and schema read from TABLE_CAT and TABLE_SCHEM above.
					catalog = this.GetCriteriaValue(target, "PROCEDURE_CAT", this.parameters);
					schema = this.GetCriteriaValue(target, "PROCEDURE_SCHEM", this.parameters);
					string procedure = this.GetCriteriaValue(target, "PROCEDURE_NAME", this.parameters);
					rows = this.GetProcedureRows(catalog, schema, procedure);
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_procedureparameters", target.GetTableName()))
				{
					catalog = this.GetCriteriaValue(target, "PROCEDURE_CAT", this.parameters);
					schema = this.GetCriteriaValue(target, "PROCEDURE_SCHEM", this.parameters);
					string procedure = this.GetCriteriaValue(target, "PROCEDURE_NAME", this.parameters);
					rows = this.GetProcedureParameterRows(catalog, schema, procedure);
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_keycolumns", target.GetTableName()))
				{
					// IS_FOREIGNKEY picks mode 4 when true and mode 2 otherwise. Both modes read
					// GetKeyColumns, and mode 4 keeps only the positions where HasName is true.
					string isForeignKeyText = this.GetCriteriaValue(target, "IS_FOREIGNKEY", this.parameters);
					bool isForeignKey = MetadataHelper.ParseBool(isForeignKeyText, false);
					rows = this.GetColumnRows(catalog, schema, table, isForeignKey ? 4 : 2);
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_connection_props", target.GetTableName()))
				{
					// Load runs before GetRows so the property collection is filled before its
					// rows are taken.
					KeywordDescriptorCollection properties = CapabilityProvider.GetConnectionProperties();
					properties.Load();
					rows = properties.GetRows();
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_sqlinfo", target.GetTableName()))
				{
					// sys_sqlinfo receives the raw condition rather than extracted filter values,
					// because GetSqlInfoRows applies a single comparison itself.
					rows = MetadataCommand.GetSqlInfoRows(target.GetCondition());
				}
				else if (MetadataHelper.EqualsIgnoreCase("sys_querystats", target.GetTableName()))
				{
					// Either filter may be null; both go to EntryRegistry.FindEntries as given.
					string id = this.GetCriteriaValue(target, "ID", this.parameters);
					string connectionId = this.GetCriteriaValue(target, "CONNECTION_ID", this.parameters);
					rows = this.GetQueryStatsRows(connectionId, id);
				}
			}
			// A null rows list, meaning no branch ran, becomes an empty list, so the caller always
			// gets a result set object rather than null.
			IRowSet result = new BufferedResultSet(rows ?? new ResultList<IRequestParameters>(), (ISqlExpression)target, this.context, this);
			return result;
		}

		/// <summary>
		/// Produces one row per catalog name from the context, each with only TABLE_CAT set. A null
		/// array gives an empty list.
		/// </summary>
		private ResultList<IRequestParameters> GetCatalogRows()
		{
			string[] catalogs = this.context.GetCatalogs();
			ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
			if (catalogs != null)
			{
				for (int i = 0; i < catalogs.Length; i++)
				{
					IRequestParameters row = SysRecordFactory.CreateRecord();
					row.SetParameter("TABLE_CAT", catalogs[i]);
					rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>
		/// Each AttributeSet becomes one row whose TABLE_CAT comes from GetName and TABLE_SCHEM
		/// from GetKind. A null array yields no rows.
		/// </summary>
		private ResultList<IRequestParameters> GetSchemaRows(string catalog)
		{
			AttributeSet[] schemas = this.context.GetSchemas(catalog);
			ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
			if (schemas != null)
			{
				for (int i = 0; i < schemas.Length; i++)
				{
					AttributeSet schema = schemas[i];
					IRequestParameters row = SysRecordFactory.CreateRecord();
					row.SetParameter("TABLE_CAT", schema.GetName());
					row.SetParameter("TABLE_SCHEM", schema.GetKind());
					rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>
		/// Copies each SchemaObject from context.GetTables into a row, with TABLE_TYPE from
		/// GetColumn and REMARKS from GetCollation. The collection is used without a null check, so
		/// GetTables must return a collection, possibly empty.
		/// </summary>
		private ResultList<IRequestParameters> GetTableRows(string catalog, string schema, string table)
		{
			RowCollection tables = this.context.GetTables(catalog, schema, table);
			ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
			for (int i = 0; i < tables.GetCount(); i++)
			{
				IRequestParameters row = SysRecordFactory.CreateRecord();
				SchemaObject item = tables.GetRow(i);
				row.SetParameter("TABLE_CAT", item.GetCatalog());
				row.SetParameter("TABLE_SCHEM", item.GetSchema());
				row.SetParameter("TABLE_NAME", item.GetTable());
				row.SetParameter("TABLE_TYPE", item.GetColumn());
				row.SetParameter("REMARKS", item.GetCollation());
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// Same row shape and accessor mapping as GetTableRows, but built from context.GetViews.
		/// </summary>
		private ResultList<IRequestParameters> GetViewRows(string catalog, string schema, string table)
		{
			RowCollection views = this.context.GetViews(catalog, schema, table);
			ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
			for (int i = 0; i < views.GetCount(); i++)
			{
				IRequestParameters row = SysRecordFactory.CreateRecord();
				SchemaObject item = views.GetRow(i);
				row.SetParameter("TABLE_CAT", item.GetCatalog());
				row.SetParameter("TABLE_SCHEM", item.GetSchema());
				row.SetParameter("TABLE_NAME", item.GetTable());
				row.SetParameter("TABLE_TYPE", item.GetColumn());
				row.SetParameter("REMARKS", item.GetCollation());
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// Merges tables then views into one collection, optionally sorts it, and emits each
		/// distinct SchemaObject once. The output uses the same five keys as GetTableRows.
		/// </summary>
		private ResultList<IRequestParameters> GetTableAndViewRows(string catalog, string schema, string table)
		{
			RowCollection tables = this.context.GetTables(catalog, schema, table);
			RowCollection views = this.context.GetViews(catalog, schema, table);
			RowCollection all = new RowCollection();
			all.AddRange(tables);
			all.AddRange(views);
			// SortTables defaults to true. When it is turned off, the output keeps all tables
			// first and views after, each in the context's order.
			if (ConnectorRegistry.ConfigurationLookup.GetBool(SettingKey.SortTables, true))
			{
				all.Sort();
			}
			// An item that Contains finds among those already emitted is skipped, so an object
			// returned by both GetTables and GetViews appears once.
			ResultList<SchemaObject> seen = new ResultList<SchemaObject>();
			ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
			for (int i = 0; i < all.GetCount(); i++)
			{
				// A row is created for every item but added only when the item is new.
				IRequestParameters row = SysRecordFactory.CreateRecord();
				SchemaObject item = all.GetRow(i);
				if (!seen.Contains(item))
				{
					row.SetParameter("TABLE_CAT", item.GetCatalog());
					row.SetParameter("TABLE_SCHEM", item.GetSchema());
					row.SetParameter("TABLE_NAME", item.GetTable());
					row.SetParameter("TABLE_TYPE", item.GetColumn());
					row.SetParameter("REMARKS", item.GetCollation());
					rows.Add(row);
					seen.Add(item);
				}
			}
			return rows;
		}

		/// <summary>
		/// Turns column descriptors into rows shaped like the sys_tablecolumns layout, plus
		/// IS_FOREIGNKEY and REFERENCED_ values for columns with a foreign key reference. The mode
		/// selects source and filter: 1 gives all columns, 2 all key columns, 3 key columns where
		/// IsKeyAt holds, 4 key columns where HasName holds. Any mode of 2 or more reads
		/// GetKeyColumns.
		/// </summary>
		private ResultList<IRequestParameters> GetColumnRows(string catalog, string schema, string table, int mode)
		{
			DescriptorCollection columns;
			if (mode >= 2)
			{
				columns = this.context.GetKeyColumns(catalog, schema, table);
			}
			else
			{
				columns = this.context.GetColumns(catalog, schema, table);
			}
			// The PseudoColumns connection property, narrowed to this table by
			// FilterPseudoColumns, lists the pseudo columns that may still be shown.
			string pseudoColumnsText = this.context.GetProperty("PseudoColumns");
			ResultList<PseudoColumnSpec> pseudoColumns = SchemaHelper.FilterPseudoColumns(pseudoColumnsText, table);
			ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
			for (int i = 0; i < columns.GetCount(); i++)
			{
				IRequestParameters row = SysRecordFactory.CreateRecord();
				ColumnInfo column = columns.GetDescriptor(i);
				// A column flagged IsPseudoColumn is dropped unless the PseudoColumns setting
				// names it. A missing or unparsable flag counts as false, so the column is kept.
				bool isPseudoColumn = MetadataHelper.ParseBool(column.GetAttribute("IsPseudoColumn"), false);
				if (isPseudoColumn && !SchemaHelper.HasPseudoColumnOverride(pseudoColumns, column.GetColumnName()))
				{
					continue;
				}
				if (mode == 3)
				{
					if (!columns.IsKeyAt(i))
					{
						continue;
					}
				}
				else if (mode == 4)
				{
					// Mode 4 needs the collection returned by GetKeyColumns to be a
					// ColumnNameList; otherwise the cast throws InvalidCastException.
					if (!((ColumnNameList)(object)columns).HasName(i))
					{
						continue;
					}
				}
				row.SetParameter("TABLE_CAT", column.GetCatalog());
				row.SetParameter("TABLE_SCHEM", column.GetSchema());
				row.SetParameter("TABLE_NAME", column.GetTableName());
				row.SetParameter("COLUMN_NAME", column.GetColumnName());
				// string.Concat on an int gives its decimal text, e.g. 12 becomes "12".
				row.SetParameter("DATA_TYPE", string.Concat(column.GetDataType()));
				row.SetParameter("TYPE_NAME", column.GetTypeName());
				// A size or scale of -1 or below means unknown. The key is then left unset instead
				// of being written as a number.
				if (column.GetColumnSize() > -1)
				{
					row.SetParameter("COLUMN_SIZE", string.Concat(column.GetColumnSize()));
				}
				// BUFFER_LENGTH and NUM_PREC_RADIX are constants, the same for every column.
				row.SetParameter("BUFFER_LENGTH", "65535");
				if (column.GetScale() > -1)
				{
					row.SetParameter("DECIMAL_DIGITS", string.Concat(column.GetScale()));
				}
				row.SetParameter("NUM_PREC_RADIX", "10");
				row.SetParameter("NULLABLE", column.IsNullable() ? "1" : "0");
				row.SetParameter("REMARKS", column.GetDescription());
				row.SetParameter("COLUMN_DEF", null);
				row.SetParameter("SQL_DATA_TYPE", null);
				row.SetParameter("SQL_DATETIME_SUB", null);
				string charOctetLength = null;
				// CHAR_OCTET_LENGTH is filled, as a copy of COLUMN_SIZE, only for data type codes
				// 1 and 16 with a known size. Every other type gets null.
				switch (column.GetDataType())
				{
				case 1:
				case 16:
					if (column.GetColumnSize() > -1)
					{
						charOctetLength = string.Concat(column.GetColumnSize());
					}
					break;
				}
				row.SetParameter("CHAR_OCTET_LENGTH", charOctetLength);
				row.SetParameter("ORDINAL_POSITION", string.Concat(column.GetOrdinal()));
				row.SetParameter("IS_NULLABLE", column.IsNullable() ? "YES" : "NO");
				row.SetParameter("SCOPE_CATALOG", null);
				row.SetParameter("SCOPE_SCHEMA", null);
				row.SetParameter("SCOPE_TABLE", null);
				row.SetParameter("SOURCE_DATA_TYPE", null);
				row.SetParameter("IS_AUTOINCREMENT", column.IsAutoIncrement() ? "YES" : "NO");
				row.SetParameter("IS_GENERATEDCOLUMN", column.IsGenerated() ? "YES" : "NO");
				// string.Concat on a bool yields "True" or "False", so IS_READONLY, IS_KEY and
				// IS_HIDDEN are capitalized, unlike the literal "true" written for IS_FOREIGNKEY
				// below.
				row.SetParameter("IS_READONLY", string.Concat(column.IsReadOnly()));
				row.SetParameter("IS_KEY", string.Concat(column.IsKey()));
				if (column.GetPrecision() > -1)
				{
					row.SetParameter("NUMERICPRECISION", string.Concat(column.GetPrecision()));
				}
				if (column.GetScale() > -1)
				{
					row.SetParameter("NUMERICSCALE", string.Concat(column.GetScale()));
				}
				row.SetParameter("IS_HIDDEN", string.Concat(column.IsHidden()));
				// Without a foreign key reference, the IS_FOREIGNKEY and REFERENCED_ keys stay
				// unset.
				string reference = column.GetForeignKeyReference();
				if (!MetadataHelper.IsNullOrEmpty(reference))
				{
					row.SetParameter("IS_FOREIGNKEY", "true");
					string[] parts = new string[0];
					try
					{
						// Any error while splitting the reference is mapped and rethrown as a
						// MetadataException with an empty message, ending the whole call.
						parts = ParameterKind.SplitIdentifier(new AggregateFormatter(reference));
					}
					catch (Exception ex)
					{
						throw new MetadataException("", ExceptionMapper.Map(ex));
					}
					// Parts are assigned from the right. For cat.sch.tbl.col the last part becomes
					// the column, then come table, schema and catalog. A two-part tbl.col sets
					// only column and table, and parts beyond four are ignored.
					int index = parts.Length - 1;
					if (index > -1)
					{
						row.SetParameter("REFERENCED_COLUMN_NNAME", parts[index]);
					}
					index--;
					if (index > -1)
					{
						row.SetParameter("REFERENCED_TABLE_NAME", parts[index]);
					}
					index--;
					if (index > -1)
					{
						row.SetParameter("REFERENCED_SCHEMA_NAME", parts[index]);
					}
					index--;
					if (index > -1)
					{
						row.SetParameter("REFERENCED_CATALOG_NAME", parts[index]);
					}
				}
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// Builds one row per procedure from context.GetProcedures, with PROCEDURE_NAME from
		/// GetTable, REMARKS from GetOwner and PROCEDURE_TYPE from GetAlias. The three reserved
		/// columns of the procedures layout get no values here.
		/// </summary>
		private ResultList<IRequestParameters> GetProcedureRows(string catalog, string schema, string procedure)
		{
			ItemCollection procedures = this.context.GetProcedures(catalog, schema, procedure);
			ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
			for (int i = 0; i < procedures.GetCount(); i++)
			{
				IRequestParameters row = SysRecordFactory.CreateRecord();
				TableReference item = procedures.GetItem2(i);
				row.SetParameter("PROCEDURE_CAT", item.GetCatalog());
				row.SetParameter("PROCEDURE_SCHEM", item.GetSchema());
				row.SetParameter("PROCEDURE_NAME", item.GetTable());
				row.SetParameter("REMARKS", item.GetOwner());
				row.SetParameter("PROCEDURE_TYPE", item.GetAlias());
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// Builds one row per parameter from context.GetProcedureParameters, each column fed by a
		/// fixed ColumnSpec accessor, e.g. COLUMN_TYPE from GetPrecision and DATA_TYPE from
		/// GetScale. RADIX is always 10, and COLUMN_DEF, SQL_DATA_TYPE, CHAR_OCTET_LENGTH and
		/// SPECIFIC_NAME are always null.
		/// </summary>
		private ResultList<IRequestParameters> GetProcedureParameterRows(string catalog, string schema, string procedure)
		{
			ColumnCollection procedureParameters = this.context.GetProcedureParameters(catalog, schema, procedure);
			ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
			for (int i = 0; i < procedureParameters.GetCount(); i++)
			{
				IRequestParameters row = SysRecordFactory.CreateRecord();
				ColumnSpec item = procedureParameters.GetEntry(i);
				row.SetParameter("PROCEDURE_CAT", item.GetKind());
				row.SetParameter("PROCEDURE_SCHEM", item.GetDetail());
				row.SetParameter("PROCEDURE_NAME", item.GetUnit());
				row.SetParameter("COLUMN_NAME", item.GetNote());
				row.SetParameter("COLUMN_TYPE", string.Concat(item.GetPrecision()));
				row.SetParameter("DATA_TYPE", string.Concat(item.GetScale()));
				row.SetParameter("TYPE_NAME", item.GetDefault());
				row.SetParameter("PRECISION", string.Concat(item.GetSize()));
				row.SetParameter("LENGTH", string.Concat(item.GetOffset()));
				row.SetParameter("SCALE", string.Concat(item.GetFlags()));
				row.SetParameter("RADIX", "10");
				row.SetParameter("NULLABLE", item.IsNullable() ? "1" : "0");
				row.SetParameter("REMARKS", item.GetComment());
				row.SetParameter("COLUMN_DEF", null);
				row.SetParameter("SQL_DATA_TYPE", null);
				row.SetParameter("CHAR_OCTET_LENGTH", null);
				row.SetParameter("ORDINAL_POSITION", string.Concat(item.GetOrdinal()));
				row.SetParameter("IS_NULLABLE", item.IsNullable() ? "YES" : "NO");
				row.SetParameter("SPECIFIC_NAME", null);
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// Wraps every entry that EntryRegistry returns for the connection and id filters into one
		/// row via CreateQueryStatsRow. An empty array gives an empty list.
		/// </summary>
		private ResultList<IRequestParameters> GetQueryStatsRows(string connectionId, string id)
		{
			ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
			CacheEntry3[] entries = EntryRegistry.FindEntries(connectionId, id);
			for (int i = 0; i < entries.Length; i++)
			{
				rows.Add(MetadataCommand.CreateQueryStatsRow(entries[i]));
			}
			return rows;
		}

		/// <summary>
		/// START_TIME is written in 24-hour year-month-day hours:minutes:seconds form, or null when
		/// the entry has no Options. IS_RUNNING is lowercase "true" or "false", and AFFECTED_ROWS
		/// is the decimal HitCount.
		/// </summary>
		private static IRequestParameters CreateQueryStatsRow(CacheEntry3 entry)
		{
			IRequestParameters row = SysRecordFactory.CreateRecord();
			row.SetParameter("ID", entry.Name);
			row.SetParameter("CONNECTION_ID", entry.Schema);
			row.SetParameter("SQL", entry.Fingerprint);
			row.SetParameter("IS_RUNNING", entry.IsEnabled ? "true" : "false");
			row.SetParameter("START_TIME", (entry.Options == null) ? null : entry.Options.Format("yyyy-MM-dd HH:mm:ss"));
			row.SetParameter("AFFECTED_ROWS", string.Concat(entry.HitCount));
			return row;
		}

		/// <summary>
		/// All layout getters follow one pattern: under DummyStatement.SyncRoot they build the
		/// static list on the first call, then wrap its ToArray result in a new
		/// DescriptorCollection. The catalog, schema and table arguments matter only on that first
		/// call, since later calls reuse the cached definitions. This one declares a single
		/// TABLE_CAT string column.
		/// </summary>
		private DescriptorCollection GetCatalogsSchema()
		{
			lock (DummyStatement.SyncRoot)
			{
				if (catalogsSchema == null)
				{
					catalogsSchema = new ResultList<ColumnInfo>();
					// position++ numbers the columns 0, 1, 2 and so on in Add order. Reordering
					// the Add calls changes the ordinals, while rows, keyed by name, stay the
					// same.
					int position = 0;
					catalogsSchema.Add(SchemaHelper.CreateFormulaColumnDef(null, null, null, "TABLE_CAT", "255", position++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(catalogsSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Two string columns, TABLE_CAT and TABLE_SCHEM. Only the catalog is available here, so
		/// schema and table are passed as null.
		/// </summary>
		private DescriptorCollection GetSchemasSchema(string catalog)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (schemasSchema == null)
				{
					schemasSchema = new ResultList<ColumnInfo>();
					int position = 0;
					schemasSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, null, null, "TABLE_CAT", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					schemasSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, null, null, "TABLE_SCHEM", "255", position++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(schemasSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Five columns matching the keys that GetTableAndViewRows sets.
		/// </summary>
		private DescriptorCollection GetTablesViewsSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (tablesViewsSchema == null)
				{
					tablesViewsSchema = new ResultList<ColumnInfo>();
					int position = 0;
					tablesViewsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_CAT", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					tablesViewsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_SCHEM", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					tablesViewsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_NAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					tablesViewsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_TYPE", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					tablesViewsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "REMARKS", "512", position++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(tablesViewsSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Same five columns as the tablesviews layout, except that REMARKS passes "true" as the
		/// tenth argument where the others pass null.
		/// </summary>
		private DescriptorCollection GetTablesSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (tablesSchema == null)
				{
					tablesSchema = new ResultList<ColumnInfo>();
					int position = 0;
					tablesSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_CAT", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					tablesSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_SCHEM", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					tablesSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_NAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					tablesSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_TYPE", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					tablesSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "REMARKS", "512", position++, "string", false, true, "true", "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(tablesSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Definitions identical to the tablesviews layout, built into their own cache.
		/// </summary>
		private DescriptorCollection GetViewsSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (viewsSchema == null)
				{
					viewsSchema = new ResultList<ColumnInfo>();
					int position = 0;
					viewsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_CAT", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					viewsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_SCHEM", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					viewsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_NAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					viewsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_TYPE", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					viewsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "REMARKS", "512", position++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(viewsSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Shares AddColumnDefinitions with the view-columns layout, so both tables expose the same
		/// 29 columns while keeping separate caches.
		/// </summary>
		private DescriptorCollection GetTableColumnsSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (tableColumnsSchema == null)
				{
					tableColumnsSchema = new ResultList<ColumnInfo>();
					MetadataCommand.AddColumnDefinitions(tableColumnsSchema, catalog, schema, table);
				}
			}
			return new DescriptorCollection(tableColumnsSchema.ToArray(typeof(ColumnInfo)));
		}

		private DescriptorCollection GetViewColumnsSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (viewColumnsSchema == null)
				{
					viewColumnsSchema = new ResultList<ColumnInfo>();
					MetadataCommand.AddColumnDefinitions(viewColumnsSchema, catalog, schema, table);
				}
			}
			return new DescriptorCollection(viewColumnsSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Appends the 29 column definitions that GetColumnRows fills, with ordinals 0 to 28 taken
		/// from aa. COLUMN_DEF, SQL_DATA_TYPE, SQL_DATETIME_SUB, CHAR_OCTET_LENGTH, the three
		/// SCOPE_ columns and SOURCE_DATA_TYPE pass "true" as the tenth argument where the rest
		/// pass null. The parameters become the catalog, schema and table of each definition.
		/// </summary>
		private static void AddColumnDefinitions(ResultList<ColumnInfo> d, string e, string m, string x)
		{
			int aa = 0;
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "TABLE_CAT", "255", aa++, "string", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "TABLE_SCHEM", "255", aa++, "string", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "TABLE_NAME", "512", aa++, "string", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "COLUMN_NAME", "512", aa++, "string", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "DATA_TYPE", "12", aa++, "int", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "TYPE_NAME", "32", aa++, "string", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "COLUMN_SIZE", "12", aa++, "int", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "BUFFER_LENGTH", "12", aa++, "int", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "DECIMAL_DIGITS", "5", aa++, "int", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "NUM_PREC_RADIX", "5", aa++, "int", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "NULLABLE", "5", aa++, "int", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "REMARKS", "1024", aa++, "string", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "COLUMN_DEF", "512", aa++, "string", false, true, "true", "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "SQL_DATA_TYPE", "12", aa++, "int", false, true, "true", "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "SQL_DATETIME_SUB", "12", aa++, "int", false, true, "true", "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "CHAR_OCTET_LENGTH", "12", aa++, "int", false, true, "true", "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "ORDINAL_POSITION", "12", aa++, "int", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "IS_NULLABLE", "12", aa++, "string", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "SCOPE_CATALOG", "255", aa++, "string", false, true, "true", "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "SCOPE_SCHEMA", "255", aa++, "string", false, true, "true", "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "SCOPE_TABLE", "255", aa++, "string", false, true, "true", "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "SOURCE_DATA_TYPE", "5", aa++, "int", false, true, "true", "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "IS_AUTOINCREMENT", "255", aa++, "string", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "IS_GENERATEDCOLUMN", "255", aa++, "string", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "IS_READONLY", "3", aa++, "boolean", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "IS_KEY", "3", aa++, "boolean", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "NUMERICPRECISION", "12", aa++, "int", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "NUMERICSCALE", "12", aa++, "int", false, true, null, "", "", "", false, null, false));
			d.Add(SchemaHelper.CreateFormulaColumnDef(e, m, x, "IS_HIDDEN", "3", aa++, "boolean", false, true, null, "", "", "", false, null, false));
		}

		/// <summary>
		/// Eight columns. reserved1 to reserved3 are declared with size "0", and GetProcedureRows
		/// never sets them.
		/// </summary>
		private DescriptorCollection GetProceduresSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (proceduresSchema == null)
				{
					proceduresSchema = new ResultList<ColumnInfo>();
					int position = 0;
					proceduresSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "PROCEDURE_CAT", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					proceduresSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "PROCEDURE_SCHEM", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					proceduresSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "PROCEDURE_NAME", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					proceduresSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "reserved1", "0", position++, "string", false, true, null, "", "", "", false, null, false));
					proceduresSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "reserved2", "0", position++, "string", false, true, null, "", "", "", false, null, false));
					proceduresSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "reserved3", "0", position++, "string", false, true, null, "", "", "", false, null, false));
					proceduresSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "REMARKS", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					proceduresSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "PROCEDURE_TYPE", "255", position++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(proceduresSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Twenty columns in the order GetProcedureParameterRows writes them. That method sets
		/// every key except SQL_DATETIME_SUB.
		/// </summary>
		private DescriptorCollection GetProcedureParametersSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (procedureParametersSchema == null)
				{
					procedureParametersSchema = new ResultList<ColumnInfo>();
					int position = 0;
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "PROCEDURE_CAT", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "PROCEDURE_SCHEM", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "PROCEDURE_NAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "COLUMN_NAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "COLUMN_TYPE", "12", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "DATA_TYPE", "12", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TYPE_NAME", "32", position++, "string", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "PRECISION", "12", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "LENGTH", "12", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "SCALE", "5", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "RADIX", "5", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "NULLABLE", "5", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "REMARKS", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "COLUMN_DEF", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "SQL_DATA_TYPE", "12", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "SQL_DATETIME_SUB", "32", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "CHAR_OCTET_LENGTH", "12", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "ORDINAL_POSITION", "12", position++, "int", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "IS_NULLABLE", "5", position++, "string", false, true, null, "", "", "", false, null, false));
					procedureParametersSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "SPECIFIC_NAME", "255", position++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(procedureParametersSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Ten columns: the table identity, the two key flags and the four REFERENCED_ parts that
		/// GetColumnRows splits out of a foreign key reference. The key names here must match the
		/// ones written there.
		/// </summary>
		private DescriptorCollection GetKeyColumnsSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (keyColumnsSchema == null)
				{
					keyColumnsSchema = new ResultList<ColumnInfo>();
					int position = 0;
					keyColumnsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_CAT", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					keyColumnsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_SCHEM", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					keyColumnsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TABLE_NAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					keyColumnsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "COLUMN_NAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					keyColumnsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "IS_KEY", "3", position++, "boolean", false, true, null, "", "", "", false, null, false));
					keyColumnsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "IS_FOREIGNKEY", "3", position++, "boolean", false, true, null, "", "", "", false, null, false));
					keyColumnsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "REFERENCED_CATALOG_NAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					keyColumnsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "REFERENCED_SCHEMA_NAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					keyColumnsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "REFERENCED_TABLE_NAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
					keyColumnsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "REFERENCED_COLUMN_NNAME", "512", position++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(keyColumnsSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Seven string columns. The rows come from KeywordDescriptorCollection.GetRows in Execute,
		/// not from this class.
		/// </summary>
		private DescriptorCollection GetConnectionPropsSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (connectionPropsSchema == null)
				{
					connectionPropsSchema = new ResultList<ColumnInfo>();
					int position = 0;
					connectionPropsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "NAME", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					connectionPropsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "SHORT_DESCRIPTION", "2000", position++, "string", false, true, null, "", "", "", false, null, false));
					connectionPropsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "TYPE", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					connectionPropsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "VALUES", "2000", position++, "string", false, true, null, "", "", "", false, null, false));
					connectionPropsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "DEFAULT", "2000", position++, "string", false, true, null, "", "", "", false, null, false));
					connectionPropsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "CATEGORY", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					connectionPropsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "REQUIRED", "255", position++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(connectionPropsSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Two columns, NAME and VALUE, matching what CreateInfoRow writes.
		/// </summary>
		private DescriptorCollection GetSqlInfoSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (sqlInfoSchema == null)
				{
					sqlInfoSchema = new ResultList<ColumnInfo>();
					int position = 0;
					sqlInfoSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "NAME", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					sqlInfoSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "VALUE", "2000", position++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(sqlInfoSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Six columns. ID passes true as its first flag argument where the others pass false, and
		/// IS_RUNNING and AFFECTED_ROWS pass false as the second flag where the others pass true.
		/// START_TIME is declared as timestamp, while CreateQueryStatsRow supplies formatted text.
		/// </summary>
		private DescriptorCollection GetQueryStatsSchema(string catalog, string schema, string table)
		{
			lock (DummyStatement.SyncRoot)
			{
				if (queryStatsSchema == null)
				{
					queryStatsSchema = new ResultList<ColumnInfo>();
					int position = 0;
					queryStatsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "ID", "255", position++, "string", true, true, null, "", "", "", false, null, false));
					queryStatsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "SQL", "255", position++, "string", false, true, null, "", "", "", false, null, false));
					queryStatsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "START_TIME", "255", position++, "timestamp", false, true, null, "", "", "", false, null, false));
					queryStatsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "IS_RUNNING", "3", position++, "boolean", false, false, null, "", "", "", false, null, false));
					queryStatsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "AFFECTED_ROWS", "255", position++, "long", false, false, null, "", "", "", false, null, false));
					queryStatsSchema.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "CONNECTION_ID",
						"255", position++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			return new DescriptorCollection(queryStatsSchema.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Keeps rows whose text in column matches value under op. LIKE converts value with
		/// ConvertLikePattern and tests it with PatternMatcher; "=" compares case-insensitively, so
		/// NAME = 'count' keeps the COUNT row. Rows whose column text is null are dropped, and any
		/// other operator, such as "&lt;&gt;", matches nothing and returns an empty list.
		/// </summary>
		private static ResultList<IRequestParameters> FilterRows(string column, string op, string value, ResultList<IRequestParameters> rows)
		{
			ResultList<IRequestParameters> filtered = new ResultList<IRequestParameters>();
			using (Cursor<IRequestParameters> cursor = rows.GetCursor())
			{
				while (cursor.MoveNext())
				{
					IRequestParameters row = cursor.Current;
					string text = row.GetText(column);
					if (text != null)
					{
						bool matched = false;
						if (StringUtil2.EqualsIgnoreCase(op, "LIKE"))
						{
							matched = PatternMatcher.IsMatch(text, MetadataHelper.ConvertLikePattern(value));
						}
						else if (op.Equals("="))
						{
							matched = StringUtil2.EqualsIgnoreCase(text, value);
						}
						if (matched)
						{
							filtered.Add(row);
						}
					}
				}
			}
			return filtered;
		}

		/// <summary>
		/// Returns the sys_sqlinfo rows, narrowed when the WHERE clause is a ComparisonCondition
		/// whose left side is a CommandType, with an operator and a right side. Any other condition
		/// shape, or no condition, returns the full list.
		/// </summary>
		private static ResultList<IRequestParameters> GetSqlInfoRows(Condition condition)
		{
			ResultList<IRequestParameters> rows = MetadataCommand.GetSqlInfo();
			if (condition is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)condition;
				if (comparison.Left() is CommandType && comparison.GetOperatorText() != null && comparison.Right() != null)
				{
					try
					{
						// The right side is evaluated to text. Any failure during evaluation or
						// matching becomes a MetadataException carrying the condition's text.
						return MetadataCommand.FilterRows(comparison.LeftName(), comparison.GetOperatorText(), comparison.Right().Evaluate().GetText(null), rows);
					}
					catch (Exception ex)
					{
						throw new MetadataException(condition.ToString(), ExceptionMapper.Map(ex));
					}
				}
			}
			// Without a usable comparison, the cached list itself is returned.
			return rows;
		}

		/// <summary>
		/// Builds the sys_sqlinfo rows once, under DummyStatement.SyncRoot, from CapabilityProvider
		/// features and configuration. The list is kept afterwards, so later changes to those
		/// settings do not show in it.
		/// </summary>
		private static ResultList<IRequestParameters> GetSqlInfo()
		{
			lock (DummyStatement.SyncRoot)
			{
				if (sqlInfoRows == null)
				{
					sqlInfoRows = new ResultList<IRequestParameters>();
					string aggregates = "";
					// Without the aggs feature, AGGREGATE_FUNCTIONS is the empty string, not NO.
					if (MetadataCommand.IsSupported("aggs"))
					{
						aggregates = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
					}
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("AGGREGATE_FUNCTIONS", aggregates));
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("COUNT", MetadataCommand.IsSupported("count") ? "YES" : "NO"));
					// The quote characters default to [ and ] when the configuration has no value.
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("IDENTIFIER_QUOTE_OPEN_CHAR", ConnectorRegistry.ConfigurationLookup.GetValueOrDefault(SettingKey.IdentifierQuoteOpenChar, "[")));
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("IDENTIFIER_QUOTE_CLOSE_CHAR", ConnectorRegistry.ConfigurationLookup.GetValueOrDefault(SettingKey.IdentifierQuoteCloseChar, "]")));
					SqlBuilder operators = new SqlBuilder();
					// Supported operators are joined with ", ", so =, < and > become "=, <, >". A
					// null array leaves the value empty. GetSupportedOperators is called twice,
					// once for the null test and once for the loop.
					if (MetadataCommand.GetSupportedOperators() != null)
					{
						string[] supportedOperators = MetadataCommand.GetSupportedOperators();
						for (int i = 0; i < supportedOperators.Length; i++)
						{
							string op = supportedOperators[i];
							if (operators.GetLength() > 0)
							{
								operators.Append(", ");
							}
							operators.Append(op);
						}
					}
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("SUPPORTED_OPERATORS", operators.ToString()));
					// GROUP_BY is NO without groupby. Otherwise it is NO_RELATION or
					// EQUALS_SELECT, with ", SQL_GB_COLLATE" appended under groupbycollate;
					// groupby plus groupbycollate alone gives "EQUALS_SELECT, SQL_GB_COLLATE".
					string groupBy = "NO";
					if (MetadataCommand.IsSupported("groupby"))
					{
						groupBy = "";
						if (MetadataCommand.IsSupported("groupbynorelation"))
						{
							groupBy = "NO_RELATION";
						}
						else
						{
							groupBy = "EQUALS_SELECT";
						}
						if (MetadataCommand.IsSupported("groupbycollate"))
						{
							groupBy += ", SQL_GB_COLLATE";
						}
					}
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("GROUP_BY", groupBy));
					string joins = "";
					// joins is checked before joinsfull, so when both are supported the shorter
					// LEFT, RIGHT, FULL, INNER list is reported.
					if (MetadataCommand.IsSupported("joins"))
					{
						joins = "LEFT, RIGHT, FULL, INNER";
					}
					else if (MetadataCommand.IsSupported("joinsfull"))
					{
						joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
					}
					// OJ_CAPABILITIES and OUTER_JOINS fall back to NO only when neither join
					// feature is present.
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("OJ_CAPABILITIES", MetadataCommand.IsSupported("joins") || MetadataCommand.IsSupported("joinsfull") ? joins : "NO"));
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("OUTER_JOINS", MetadataCommand.IsSupported("joins") || MetadataCommand.IsSupported("joinsfull") ? "YES" : "NO"));
					string subqueries = "";
					// As with joins, subqueries takes precedence over subqueriesfull, and
					// SUBQUERIES is NO when neither is supported.
					if (MetadataCommand.IsSupported("subqueries"))
					{
						subqueries = "COMPARISON, EXISTS, IN";
					}
					else if (MetadataCommand.IsSupported("subqueriesfull"))
					{
						subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
					}
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("SUBQUERIES", MetadataCommand.IsSupported("subqueries") || MetadataCommand.IsSupported("subqueriesfull") ? subqueries : "NO"));
					// Each function list comes from configuration when set, and otherwise from a
					// fixed default.
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("STRING_FUNCTIONS", MetadataCommand.GetStringFunctions()));
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("NUMERIC_FUNCTIONS", MetadataCommand.GetNumericFunctions()));
					sqlInfoRows.Add(MetadataCommand.CreateInfoRow("TIMEDATE_FUNCTIONS", MetadataCommand.GetTimeDateFunctions()));
				}
			}
			return sqlInfoRows;
		}

		/// <summary>
		/// Returns the configured StringFunctions list as trimmed, uppercased names joined by
		/// commas without spaces, e.g. " left , Concat" becomes "LEFT,CONCAT". A null or empty
		/// setting yields the built-in default list.
		/// </summary>
		private static string GetStringFunctions()
		{
			string configured = ConnectorRegistry.ConfigurationLookup.GetValue(SettingKey.StringFunctions);
			string result;
			if (MetadataHelper.IsNullOrEmpty(configured))
			{
				result = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
			}
			else
			{
				SqlBuilder builder = new SqlBuilder();
				string[] functions = MetadataHelper.Split(configured, ',');
				for (int i = 0; i < functions.Length; i++)
				{
					string function = functions[i].Trim();
					if (builder.GetLength() > 0)
					{
						builder.Append(",");
					}
					builder.Append(function.ToUpper());
				}
				result = builder.ToString();
			}
			return result;
		}

		/// <summary>
		/// Same normalization as GetStringFunctions, applied to NumericFunctions, with its own
		/// default list.
		/// </summary>
		private static string GetNumericFunctions()
		{
			string configured = ConnectorRegistry.ConfigurationLookup.GetValue(SettingKey.NumericFunctions);
			string result;
			if (MetadataHelper.IsNullOrEmpty(configured))
			{
				result = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
			}
			else
			{
				SqlBuilder builder = new SqlBuilder();
				string[] functions = MetadataHelper.Split(configured, ',');
				for (int i = 0; i < functions.Length; i++)
				{
					string function = functions[i].Trim();
					if (builder.GetLength() > 0)
					{
						builder.Append(",");
					}
					builder.Append(function.ToUpper());
				}
				result = builder.ToString();
			}
			return result;
		}

		/// <summary>
		/// Same normalization, applied to TimeDateFunctions, defaulting to four functions.
		/// </summary>
		private static string GetTimeDateFunctions()
		{
			string configured = ConnectorRegistry.ConfigurationLookup.GetValue(SettingKey.TimeDateFunctions);
			string result;
			if (MetadataHelper.IsNullOrEmpty(configured))
			{
				result = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
			}
			else
			{
				SqlBuilder builder = new SqlBuilder();
				string[] functions = MetadataHelper.Split(configured, ',');
				for (int i = 0; i < functions.Length; i++)
				{
					string function = functions[i].Trim();
					if (builder.GetLength() > 0)
					{
						builder.Append(",");
					}
					builder.Append(function.ToUpper());
				}
				result = builder.ToString();
			}
			return result;
		}

		/// <summary>
		/// Builds one sys_sqlinfo row with only NAME and VALUE set.
		/// </summary>
		private static IRequestParameters CreateInfoRow(string name, string value)
		{
			IRequestParameters row = SysRecordFactory.CreateRecord();
			row.SetParameter("NAME", name);
			row.SetParameter("VALUE", value);
			return row;
		}

		/// <summary>
		/// Forwards to CapabilityProvider; GetSqlInfo uses it for every feature test.
		/// </summary>
		private static bool IsSupported(string feature)
		{
			return CapabilityProvider.IsSupported(feature);
		}

		/// <summary>
		/// Forwards to CapabilityProvider. The result may be null, which GetSqlInfo checks before
		/// joining.
		/// </summary>
		private static string[] GetSupportedOperators()
		{
			return CapabilityProvider.GetSupportedOperators();
		}

		/// <summary>
		/// Resolves the filter value for a column, allowing the WHERE clause to name it by its
		/// select-list alias. The first select item whose alias or name matches column,
		/// case-insensitively, supplies both names; the name is tried first and the alias second.
		/// For SELECT TABLE_NAME AS t ... WHERE t = 'x', column TABLE_NAME matches by name, the
		/// lookup by TABLE_NAME finds nothing, and the lookup by t returns "x".
		/// </summary>
		private string GetCriteriaValue(IQueryTarget target, string column, ResultList<QueryParameter> queryParameters)
		{
			string name = column;
			string alias = column;
			using (ListEnumerator<NamedExpression> enumerator = target.GetSelectList().CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					NamedExpression expression = enumerator.Current;
					if (StringUtil2.EqualsIgnoreCase(column, expression.Alias()) || StringUtil2.EqualsIgnoreCase(column, expression.Name()))
					{
						name = expression.Name();
						alias = expression.Alias();
						break;
					}
				}
			}
			string value = this.GetCriteriaValueByName(target, name, queryParameters);
			string result;
			// The alias is tried only when the name gave null and the two names differ. With no
			// matching select item, both names equal column, so only one lookup is made.
			if (value != null || StringUtil2.EqualsIgnoreCase(name, alias))
			{
				result = value;
			}
			else
			{
				result = this.GetCriteriaValueByName(target, alias, queryParameters);
			}
			return result;
		}

		/// <summary>
		/// Finds the criterion that IntParser.FindCriterion locates for column in the WHERE
		/// condition and turns it into text. A parameter reference is resolved from
		/// queryParameters, and any other expression is evaluated.
		/// </summary>
		private string GetCriteriaValueByName(IQueryTarget target, string column, ResultList<QueryParameter> queryParameters)
		{
			SqlExpression expression = IntParser.FindCriterion(target.GetCondition(), column);
			string result;
			if (expression == null)
			{
				result = null;
			}
			else if (ParameterKind.IsParameterReference(expression))
			{
				QueryParameter parameter = IntParser.FindParameter(queryParameters, ((ColumnDefinition2)(object)expression).GetName());
				// A referenced parameter missing from the collection is a 400 error naming that
				// parameter, rather than a null filter.
				if (parameter == null)
				{
					throw ErrorMessages.CreateExceptionWithDetail(400, ErrorFactory.Format("Parameter {0} was not found in the parameter collection.", new object[]
					{
						((ColumnDefinition2)(object)expression).GetName()
					}));
				}
				result = parameter.GetValue();
			}
			else
			{
				DataValue value = expression.Evaluate();
				// A value whose data type is ParameterDirection2.Null maps to null, the same
				// result as no criterion, so it is passed on like a missing filter.
				if (value.GetDataType() == ParameterDirection2.Null)
				{
					result = null;
				}
				else
				{
					result = value.GetText(null);
				}
			}
			return result;
		}

		/// <summary>
		/// Takes no arguments. Execute relies on query, parameters and context, which this class
		/// never assigns.
		/// </summary>
		public MetadataCommand()
		{
		}
	}
}
