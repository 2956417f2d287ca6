/*
 * Serves connection-level requests (transaction control, isolation level, catalog, schema, table,
 * view, column and procedure metadata, DDL and data writes, open, close and dispose) by running
 * named sys_*.rsd scripts. Each script is looked for in the connection location or as a resource
 * of the collation. Most operations run their script only when it is found and otherwise hand the
 * call to ParentHandler; with no parent they return a neutral value or throw. Listing calls such
 * as GetColumnNames, GetFields and GetProcedures merge the parent's results with the script's
 * rows. GetRows and Close share the generatingSchema field so that schema-file generation is not
 * started again while it is already running.
 */
using System;

namespace QueryEngine
{
	internal class SysConnection : QueryHandlerBase
	{
		/// <summary>
		/// Set only while GetRows or Close is inside its schema-generation block and cleared in a
		/// finally. A nested call that finds it set skips generation instead of starting it again.
		/// </summary>
		private bool generatingSchema;

		public SysConnection(IExecutionContext context) : base(context)
		{
		}

		/// <summary>
		/// With no sys_transaction.rsd script, the answer comes from the parent, or is true when
		/// there is no parent. Otherwise the script runs with Verb GETAUTOCOMMIT and the first
		/// row's autocommit column is parsed.
		/// </summary>
		public override bool IsReady()
		{
			string script = "sys_transaction.rsd";
			if (!MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) && !GetCollation().HasResource(script))
			{
				return ParentHandler == null || ParentHandler.IsReady();
			}
			ColumnOptions options = new ColumnOptions();
			options.Set("Verb", "GETAUTOCOMMIT");
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			ResultList<IRequestParameters> rows = ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Default, true);
			// A script that returns no rows counts as auto-commit on.
			if (rows == null || rows.GetCount() <= 0)
			{
				return true;
			}
			// True is passed to ParseBool as the fallback for the autocommit text.
			return MetadataHelper.ParseBool(rows.GetAt(0).GetText("autocommit"), true);
		}

		/// <summary>
		/// The flag reaches the script as the text "true" or "false" in the AutoCommit option. Any
		/// rows the script returns are ignored.
		/// </summary>
		public override void SetReady(bool autoCommit)
		{
			string script = "sys_transaction.rsd";
			if (!MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) && !GetCollation().HasResource(script))
			{
				if (ParentHandler != null)
				{
					ParentHandler.SetReady(autoCommit);
				}
				return;
			}
			ColumnOptions options = new ColumnOptions();
			options.Set("Verb", "SETAUTOCOMMIT");
			options.Set("AutoCommit", autoCommit ? "true" : "false");
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Default, true);
		}

		/// <summary>
		/// Begin, Commit and Rollback follow one pattern and differ only in the Verb passed to
		/// sys_transaction.rsd. Without the script the call goes to the parent, and with no parent
		/// it does nothing.
		/// </summary>
		public override void Begin()
		{
			string script = "sys_transaction.rsd";
			if (!MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) && !GetCollation().HasResource(script))
			{
				if (ParentHandler != null)
				{
					ParentHandler.Begin();
				}
				return;
			}
			ColumnOptions options = new ColumnOptions();
			options.Set("Verb", "BEGIN");
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Default, true);
		}

		public override void Commit()
		{
			string script = "sys_transaction.rsd";
			if (!MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) && !GetCollation().HasResource(script))
			{
				if (ParentHandler != null)
				{
					ParentHandler.Commit();
				}
				return;
			}
			ColumnOptions options = new ColumnOptions();
			options.Set("Verb", "COMMIT");
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Default, true);
		}

		public override void Rollback()
		{
			string script = "sys_transaction.rsd";
			if (!MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) && !GetCollation().HasResource(script))
			{
				if (ParentHandler != null)
				{
					ParentHandler.Rollback();
				}
				return;
			}
			ColumnOptions options = new ColumnOptions();
			options.Set("Verb", "ROLLBACK");
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Default, true);
		}

		/// <summary>
		/// No script is consulted here. The value comes only from the parent, and -1 is returned
		/// when there is none.
		/// </summary>
		public override int GetRowCount()
		{
			if (ParentHandler != null)
			{
				return ParentHandler.GetRowCount();
			}
			return -1;
		}

		/// <summary>
		/// Maps the numeric level to an IsolationLevel string for the SETISOLATIONLEVEL verb of
		/// sys_transaction.rsd. When the script is absent, the number is passed unchanged to the
		/// parent.
		/// </summary>
		public override void SetRowCount(int level)
		{
			string script = "sys_transaction.rsd";
			if (!MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) && !GetCollation().HasResource(script))
			{
				if (ParentHandler != null)
				{
					ParentHandler.SetRowCount(level);
				}
				return;
			}
			ColumnOptions options = new ColumnOptions();
			options.Set("Verb", "SETISOLATIONLEVEL");
			switch (level)
			{
			// Any number not listed throws before the script runs. For example, 4096 sends READ
			// COMMITTED, while 512 throws "Feature is not supported.".
			default:
				throw new MetadataException("ConnectionException", ErrorFactory.Format("Feature is not supported.", ""));
			// -1 is treated the same as 65536, so both send REPEATABLE READ.
			case -1:
			case 65536:
				options.Set("IsolationLevel", "REPEATABLE READ");
				break;
			case 4096:
				options.Set("IsolationLevel", "READ COMMITTED");
				break;
			case 256:
				options.Set("IsolationLevel", "READ UNCOMMITTED");
				break;
			case 1048576:
				options.Set("IsolationLevel", "SERIALIZABLE");
				break;
			}
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Default, true);
		}

		/// <summary>
		/// The parent's catalog names come first, followed by one BaseCatalogName per row of
		/// sys_catalogs.rsd. Duplicates between the two are not removed.
		/// </summary>
		public override string[] GetColumnNames()
		{
			ResultList<string> names = new ResultList<string>();
			if (ParentHandler != null)
			{
				string[] parentNames = ParentHandler.GetColumnNames();
				if (parentNames != null)
				{
					foreach (string name in parentNames)
					{
						names.Add(name);
					}
				}
			}
			string script = "sys_catalogs.rsd";
			// Unlike the transaction methods, a missing script throws here even when the parent
			// has already supplied names.
			if (!MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) && !GetCollation().HasResource(script))
			{
				throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", script);
			}
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			ResultList<IRequestParameters> rows = ExecuteRows(null, null, 0, path, null, 0, LoadOptions.Metadata, true);
			if (rows != null)
			{
				using (Cursor<IRequestParameters> cursor = rows.GetCursor())
				{
					while (cursor.MoveNext())
					{
						IRequestParameters current = cursor.Current;
						names.Add(current.GetText("BaseCatalogName"));
					}
				}
			}
			return names.ToArray(typeof(string));
		}

		/// <summary>
		/// Parent schemas come first, then one AttributeSet per sys_schemas.rsd row. Each row
		/// carries all of its non-null columns as attributes.
		/// </summary>
		public override AttributeSet[] GetFields(string catalog)
		{
			ResultList<AttributeSet> schemas = new ResultList<AttributeSet>();
			if (ParentHandler != null)
			{
				AttributeSet[] parentSchemas = ParentHandler.GetFields(catalog);
				if (parentSchemas != null)
				{
					foreach (AttributeSet item in parentSchemas)
					{
						schemas.Add(item);
					}
				}
			}
			string script = "sys_schemas.rsd";
			if (!MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) && !GetCollation().HasResource(script))
			{
				throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", script);
			}
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			ColumnOptions options = new ColumnOptions();
			// A null catalog leaves CatalogName unset, so the script decides what an unfiltered
			// listing means.
			if (catalog != null)
			{
				options.Set("CatalogName", catalog);
			}
			ResultList<IRequestParameters> rows = ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Metadata, true);
			if (rows != null)
			{
				using (Cursor<IRequestParameters> cursor = rows.GetCursor())
				{
					while (cursor.MoveNext())
					{
						IRequestParameters current = cursor.Current;
						ColumnOptions attributes = ToColumnOptions(current);
						schemas.Add(new AttributeSet(current.GetText("BaseCatalogName"), current.GetText("BaseSchemaName"), attributes));
					}
				}
			}
			return schemas.ToArray(typeof(AttributeSet));
		}

		/// <summary>
		/// LoadTables returns null only when sys_tables.rsd is absent, and only then is the parent
		/// asked. An empty array from a present script is returned as it is.
		/// </summary>
		public override SchemaObject[] GetTables(string catalog, string schema)
		{
			SchemaObject[] tables = LoadTables(catalog, schema, ObjectKind.Table);
			if (tables != null)
			{
				return tables;
			}
			if (ParentHandler != null)
			{
				return ParentHandler.GetTables(catalog, schema);
			}
			return new SchemaObject[0];
		}

		public override SchemaObject[] GetViews(string catalog, string schema)
		{
			SchemaObject[] views = LoadTables(catalog, schema, ObjectKind.View);
			if (views != null)
			{
				return views;
			}
			if (ParentHandler != null)
			{
				return ParentHandler.GetViews(catalog, schema);
			}
			return new SchemaObject[0];
		}

		/// <summary>
		/// Column loading and schema-file generation are independent. Generation may run even when
		/// neither the script nor the parent found any columns.
		/// </summary>
		public override ColumnInfo[] GetRows(string catalog, string schema, string table)
		{
			ColumnInfo[] columns = LoadColumns(catalog, schema, table);
			// LoadColumns returns null only when sys_tablecolumns.rsd is missing. When offline, it
			// returns an empty array and the parent is not consulted.
			if (null == columns && ParentHandler != null)
			{
				columns = ParentHandler.GetRows(catalog, schema, table);
			}
			if (!generatingSchema)
			{
				try
				{
					generatingSchema = true;
					string setting = Connection.GetSetting("GenerateSchemaFiles");
					// The setting is compared case-insensitively, so "onuse" also triggers
					// generation of the single table's schema file.
					if (MetadataHelper.EqualsIgnoreCase("OnUse", setting))
					{
						GenerateSchemaFile(catalog, schema, table);
					}
				}
				finally
				{
					generatingSchema = false;
				}
			}
			if (columns != null)
			{
				return columns;
			}
			return new ColumnInfo[0];
		}

		/// <summary>
		/// Rows from sys_sps.rsd are listed first, then the parent's procedures are always
		/// appended. When the script is absent, only the parent's list is returned.
		/// </summary>
		public override TableReference[] GetProcedures(string catalog, string schema)
		{
			ResultList<TableReference> procedures = new ResultList<TableReference>();
			string script = "sys_sps.rsd";
			if (MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) || GetCollation().HasResource(script))
			{
				string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
				ResultList<IRequestParameters> rows = null;
				ColumnOptions options = new ColumnOptions();
				if (catalog != null)
				{
					options.Set("CatalogName", catalog);
				}
				if (schema != null)
				{
					options.Set("SchemaName", schema);
				}
				rows = ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Default, true);
				using (Cursor<IRequestParameters> cursor = rows.GetCursor())
				{
					while (cursor.MoveNext())
					{
						IRequestParameters current = cursor.Current;
						string rowCatalog = current.GetText("BaseCatalogName");
						string rowSchema = current.GetText("BaseSchemaName");
						string procedureName = current.GetText("ProcedureName");
						string procedureType = current.GetText("ProcedureType");
						// An empty or missing ProcedureType is reported as "PROCEDURE".
						if (MetadataHelper.IsNullOrEmpty(procedureType))
						{
							procedureType = "PROCEDURE";
						}
						string description = current.GetText("Description");
						// A filter passes when the argument is null, the row value is null, or the
						// two match case-insensitively. For example, catalog "Sales" matches row
						// catalogs "SALES" and null, but not "HR".
						bool catalogMatches = catalog == null || rowCatalog == null || StringUtil2.EqualsIgnoreCase(catalog, rowCatalog);
						bool schemaMatches = schema == null || rowSchema == null || StringUtil2.EqualsIgnoreCase(schema, rowSchema);
						if (catalogMatches && schemaMatches)
						{
							procedures.Add(new TableReference(ResolveDefaultSchema(rowCatalog), ResolveDefaultCatalog(rowSchema), procedureName, procedureType, description, null));
						}
					}
				}
			}
			if (ParentHandler != null)
			{
				TableReference[] parentProcedures = ParentHandler.GetProcedures(catalog, schema);
				if (parentProcedures != null)
				{
					foreach (TableReference item in parentProcedures)
					{
						procedures.Add(item);
					}
				}
			}
			return procedures.ToArray(typeof(TableReference));
		}

		/// <summary>
		/// When sys_sps.rsd exists, its result is final and the parent is never asked, even if no
		/// parameters come back.
		/// </summary>
		public override ColumnSpec[] GetParameters(string catalog, string schema, string procedure)
		{
			string script = "sys_sps.rsd";
			if (MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) || GetCollation().HasResource(script))
			{
				ColumnOptions options = new ColumnOptions();
				IRequestParameters record = SysRecordFactory.CreateRecord();
				record.SetParameter("description", "Stored procedure listing from sys script.");
				string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
				options.Set("ProcedureName", procedure);
				if (catalog != null)
				{
					options.Set("CatalogName", catalog);
				}
				if (schema != null)
				{
					options.Set("SchemaName", schema);
				}
				ResultList<IRequestParameters> rows = ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Default, true);
				int ordinal = 0;
				ResultList<ColumnSpec> parameters = new ResultList<ColumnSpec>();
				using (Cursor<IRequestParameters> cursor = rows.GetCursor())
				{
					while (cursor.MoveNext())
					{
						IRequestParameters current = cursor.Current;
						string rowCatalog = current.GetText("BaseCatalogName");
						string rowSchema = current.GetText("BaseSchemaName");
						string procedureName = current.GetText("ProcedureName");
						// Rows without a ProcedureName produce no parameter and do not advance the
						// ordinal.
						if (!MetadataHelper.IsNullOrEmpty(procedureName))
						{
							string parameterName = current.GetText("ParameterName");
							string direction = current.GetText("Direction");
							string dataType = current.GetText("SystemDataType");
							string columnSize = current.GetText("ColumnSize");
							// A missing column size defaults to "2000".
							if (MetadataHelper.IsNullOrEmpty(columnSize))
							{
								columnSize = "2000";
							}
							string scale = current.GetText("NumericScale");
							string description = current.GetText("Description");
							// The ordinal is zero-based and counts only the rows that are kept.
							// Kept rows 1 and 3 of a result get ordinals 0 and 1.
							ColumnSpec item = SchemaHelper.CreateProcedureParameter(ResolveDefaultSchema(rowCatalog), ResolveDefaultCatalog(rowSchema), procedureName, parameterName, direction, dataType, columnSize, scale, description, ordinal++, null);
							parameters.Add(item);
						}
					}
				}
				return parameters.ToArray(typeof(ColumnSpec));
			}
			if (ParentHandler != null)
			{
				return ParentHandler.GetParameters(catalog, schema, procedure);
			}
			return new ColumnSpec[0];
		}

		/// <summary>
		/// CREATE, DROP and ALTER TABLE are tried in that order. Any other statement is run as a
		/// data or call script. A null result from any branch falls back to the parent.
		/// </summary>
		public override IRowSet CreateWriter(ExpressionContext context, ResultList<QueryParameter> parameters, int mode)
		{
			IRowSet rowSet = null;
			CacheQuery query = context.GetContext();
			// Parameter formatting is applied only when bit 2 of mode is clear.
			if (!ModeBits.IsBit2Set(mode))
			{
				IntParser.Apply(query, parameters, ConnectorRegistry.Settings.GetValue(SettingKey.ParameterFormat, new string[0]));
			}
			if (query.GetCreateTable() != null)
			{
				rowSet = CreateTable(context);
			}
			else if (query.GetDropTable() != null)
			{
				rowSet = DropTable(context);
			}
			else if (query.GetAlterTable() != null)
			{
				rowSet = AlterTable(context);
			}
			else
			{
				int index = context.GetIndex();
				// The continuation is cleared before each new data statement is built.
				ClearContinuation();
				string table = QueryHandlerBase.ResolveEntityName(query, index);
				if (SchemaHelper.IsDeletedTable(table))
				{
					table = SchemaHelper.StripTableSuffix(table);
				}
				// Only index 1 without a procedure call uses sys_data.rsd. For example, index 1
				// with a procedure call, or index 2, goes to sys_call.rsd.
				string path = ((index != 1 || query.GetProcedureCall() != null) ? MetadataHelper.CombinePath(Connection.GetLocation(), "sys_call.rsd") : MetadataHelper.CombinePath(Connection.GetLocation(), "sys_data.rsd"));
				ColumnOptions options = new ColumnMapBuilder(Connection).BuildColumnMap(query, index, parameters);
				// The resolved table name overrides any Table entry placed in the column map.
				options.Set("Table", table);
				rowSet = ExecuteStatement(context, parameters, mode, path, options);
			}
			if (rowSet == null && ParentHandler != null)
			{
				rowSet = ParentHandler.CreateWriter(context, parameters, mode);
			}
			return rowSet;
		}

		/// <summary>
		/// The parent is opened first, so a missing sys_connect.rsd still throws after the parent
		/// has connected.
		/// </summary>
		public override void Open()
		{
			if (ParentHandler != null)
			{
				ParentHandler.Open();
			}
			string script = "sys_connect.rsd";
			if (!MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) && !GetCollation().HasResource(script))
			{
				throw ErrorFactory.Create("600", "This provider does not support testing connections.");
			}
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			ExecuteRows(null, null, 0, path, null, 0, LoadOptions.Metadata, true);
		}

		/// <summary>
		/// The parent is closed first. The connect script runs again only when the ConnectOnClose
		/// setting is enabled and the script exists.
		/// </summary>
		public override void Close()
		{
			if (ParentHandler != null)
			{
				ParentHandler.Close();
			}
			if (ConnectorRegistry.Settings.IsEnabled(SettingKey.ConnectOnClose))
			{
				string script = "sys_connect.rsd";
				if (MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) || GetCollation().HasResource(script))
				{
					string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
					ExecuteRows(null, null, 0, path, null, 0, LoadOptions.Metadata, true);
				}
			}
			// The OnStart setting generates schema files for every listed table. The
			// generatingSchema guard stops a nested Close from doing so again.
			if (generatingSchema)
			{
				return;
			}
			try
			{
				generatingSchema = true;
				string setting = Connection.GetSetting("GenerateSchemaFiles");
				if (MetadataHelper.EqualsIgnoreCase("OnStart", setting))
				{
					GenerateSchemaFiles(null, null);
				}
			}
			finally
			{
				generatingSchema = false;
			}
		}

		/// <summary>
		/// Failures of the disconnect script are logged at level 0 and swallowed. Failures from the
		/// parent's Dispose2 are not caught.
		/// </summary>
		public override void Dispose2()
		{
			if (ParentHandler != null)
			{
				ParentHandler.Dispose2();
			}
			try
			{
				string script = "sys_disconnect.rsd";
				if (MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) || GetCollation().HasResource(script))
				{
					string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
					ColumnOptions options = new ColumnOptions();
					ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Silent, true);
				}
			}
			catch (Exception ex)
			{
				Connection.Log(ExceptionMapper.GetMessage(ex), 0);
			}
		}

		/// <summary>
		/// Turns metadata rows into ColumnInfo entries in row order. The ordinal advances only for
		/// columns that are emitted. With includeHidden set, hidden columns are still emitted and
		/// keep their hidden flag.
		/// </summary>
		internal ColumnInfo[] BuildColumns(string tableName, ResultList<IRequestParameters> rows, bool includeHidden)
		{
			ResultList<ColumnInfo> columns = new ResultList<ColumnInfo>();
			int ordinal = 0;
			bool useRowNames = ConnectorRegistry.Settings.IsEnabled(SettingKey.UseRowTableNames);
			bool normalize = Connection.GetBool("Normalizeschema", false);
			for (int i = 0; i < rows.GetCount(); i++)
			{
				IRequestParameters row = rows.GetAt(i);
				string dataType = row.GetText("SystemDataType");
				dataType = ResolveIgnoredType(dataType);
				// Scale is read from DECIMAL_DIGITS first, then NumericScale, then scale, taking
				// the first non-null value.
				string scale = row.GetText("DECIMAL_DIGITS");
				if (scale == null)
				{
					scale = row.GetText("NumericScale");
				}
				if (scale == null)
				{
					scale = row.GetText("scale");
				}
				string columnSize = row.GetText("ColumnSize");
				columnSize = ApplyMaxPrecision(columnSize, dataType);
				scale = QueryHandlerBase.ResolveScale(columnSize, scale, dataType);
				string isNullable = row.GetText("IsNullable");
				if (isNullable == null)
				{
					isNullable = row.GetText("IS_NULLABLE");
				}
				string rowTable;
				// With UseRowTableNames, the row's TableName wins, and the tableName argument is
				// used only when that is empty.
				if (useRowNames)
				{
					rowTable = row.GetText("TableName");
					if (MetadataHelper.IsNullOrEmpty(rowTable))
					{
						rowTable = tableName;
					}
				}
				else
				{
					rowTable = tableName;
				}
				string ownedByDb = row.GetText("IS_OWNED_BY_DB");
				bool isHidden = MetadataHelper.ParseBool(row.GetText("IsHidden"), false);
				// Under Normalizeschema, only a non-empty Normalized value that parses false hides
				// the column. For example, "false" hides it, while an empty value leaves it
				// visible.
				if (!isHidden && normalize)
				{
					string normalized = row.GetText("Normalized");
					if (!MetadataHelper.IsNullOrEmpty(normalized) && !MetadataHelper.ParseBool(normalized, true))
					{
						isHidden = true;
					}
				}
				if (includeHidden || !isHidden)
				{
					string columnName = row.GetText("ColumnName");
					// Uppercasing happens before the row's own TableName or ColumnName can be
					// filled in below, so values filled in that way keep their original case.
					if (Connection.IsUpperCase())
					{
						if (columnName != null)
						{
							columnName = columnName.ToUpper();
						}
						if (rowTable != null)
						{
							rowTable = rowTable.ToUpper();
						}
					}
					// Catalog and schema default to the connection's values and are replaced by
					// the row's only under UseRowTableNames when the row value is not null.
					string catalog = Connection.GetCatalog();
					string schema = Connection.GetSchema();
					if (useRowNames)
					{
						if (row.GetText("BaseCatalogName") != null)
						{
							catalog = row.GetText("BaseCatalogName");
						}
						if (row.GetText("BaseSchemaName") != null)
						{
							schema = row.GetText("BaseSchemaName");
						}
					}
					// A TableName or ColumnName value on the row fills in a name only when none
					// was set above.
					if (rowTable == null && row.GetText("TableName") != null)
					{
						rowTable = row.GetText("TableName");
					}
					if (columnName == null && row.GetText("ColumnName") != null)
					{
						columnName = row.GetText("ColumnName");
					}
					bool isKey = MetadataHelper.ParseBool(row.GetText("IsKey"), false);
					bool isReadOnly = MetadataHelper.ParseBool(row.GetText("IsReadOnly"), false);
					bool isGenerated = MetadataHelper.ParseBool(row.GetText("IsDBGenerated"), false);
					bool isAutoIncrement = MetadataHelper.ParseBool(row.GetText("IsAutoIncrement"), false);
					string description = row.GetText("Description");
					string properties = row.GetText("PROPERTIES");
					string references = row.GetText("REFERENCES");
					ColumnOptions attributes = ToColumnOptions(row);
					ColumnInfo item = SchemaHelper.CreateColumnDef(catalog, schema, rowTable, columnName, columnSize, ordinal++, dataType, isKey, isReadOnly, isNullable, description, properties, scale, isGenerated, ownedByDb, isHidden, isAutoIncrement, references, attributes);
					columns.Add(item);
				}
			}
			return columns.ToArray(typeof(ColumnInfo));
		}

		/// <summary>
		/// Returns null only when sys_tablecolumns.rsd is missing. All rows are passed with
		/// includeHidden set to true.
		/// </summary>
		private ColumnInfo[] LoadColumns(string catalog, string schema, string table)
		{
			ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
			string script = "sys_tablecolumns.rsd";
			if (MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) || GetCollation().HasResource(script))
			{
				string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
				ColumnOptions options = new ColumnOptions();
				options.Set("TableName", table);
				if (catalog != null)
				{
					options.Set("CatalogName", catalog);
				}
				if (schema != null)
				{
					options.Set("SchemaName", schema);
				}
				// When the offline setting is true, the script is not run, and BuildColumns on the
				// empty list yields an empty array.
				if (rows.GetCount() == 0 && !Connection.GetBool("offline", false))
				{
					rows = ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Default, true);
				}
				return BuildColumns(table, rows, true);
			}
			return null;
		}

		/// <summary>
		/// View listings use sys_views.rsd and all other kinds use sys_tables.rsd. The result is
		/// null only when the chosen script is absent.
		/// </summary>
		private SchemaObject[] LoadTables(string catalog, string schema, ObjectKind kind)
		{
			string script;
			script = ((kind != ObjectKind.View) ? "sys_tables.rsd" : "sys_views.rsd");
			if (MetadataHelper.FileExists(MetadataHelper.CombinePath(Connection.GetLocation(), script)) || GetCollation().HasResource(script))
			{
				string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
				ColumnOptions options = new ColumnOptions();
				if (catalog != null)
				{
					options.Set("CatalogName", catalog);
				}
				if (schema != null)
				{
					options.Set("SchemaName", schema);
				}
				ResultList<IRequestParameters> rows = null;
				ResultList<SchemaObject> tables = new ResultList<SchemaObject>();
				if (rows == null || rows.GetCount() < 1)
				{
					rows = ExecuteRows(null, null, 0, path, options, 0, LoadOptions.Default, true);
				}
				using (Cursor<IRequestParameters> cursor = rows.GetCursor())
				{
					while (cursor.MoveNext())
					{
						IRequestParameters current = cursor.Current;
						string rowCatalog = current.GetText("BaseCatalogName");
						string rowSchema = current.GetText("BaseSchemaName");
						string tableName = current.GetText("TableName");
						string description = current.GetText("Description");
						bool isHidden = MetadataHelper.ParseBool(current.GetText("IsHidden"), false);
						// Rows use the same null-tolerant, case-insensitive catalog and schema
						// filter as GetProcedures.
						bool catalogMatches = catalog == null || rowCatalog == null || StringUtil2.EqualsIgnoreCase(catalog, rowCatalog);
						bool schemaMatches = schema == null || rowSchema == null || StringUtil2.EqualsIgnoreCase(schema, rowSchema);
						if (catalogMatches && schemaMatches)
						{
							ColumnOptions attributes = ToColumnOptions(current);
							tables.Add(new SchemaObject(ResolveDefaultSchema(rowCatalog), ResolveDefaultCatalog(rowSchema), tableName, "TABLE", null, description, isHidden, attributes));
						}
					}
				}
				return tables.ToArray(typeof(SchemaObject));
			}
			return null;
		}

		/// <summary>
		/// Returns null when sys_tables.rsd is absent, which makes CreateWriter try the parent
		/// instead.
		/// </summary>
		private CachedReaderBase CreateTable(ExpressionContext context)
		{
			CacheQuery query = context.GetContext();
			string script = "sys_tables.rsd";
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			if (!new LocationResolver(path).Exists() && !GetCollation().HasResource(script))
			{
				return null;
			}
			CreateTableStatement statement = query.GetCreateTable();
			ColumnOptions options = new ColumnOptions();
			options.Set("table", statement.GetTableName());
			options.Set("query", query.GetText());
			AddColumnParameters(options, statement.GetColumns(), false);
			// SkipTableChecks skips both the supported-method check and the existence check.
			if (!ConnectorRegistry.Settings.IsEnabled(SettingKey.SkipTableChecks))
			{
				IRequestParameters info = FetchRows(script, true).GetAt(0);
				string methods = info.GetText("info:methods");
				// The script's info:methods text must contain "post", compared in lower case, for
				// CREATE TABLE to be allowed.
				if (methods == null || !methods.ToLower().Contains("post"))
				{
					throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");
				}
				RowCollection existing = Connection.FindTables(null, null, statement.GetTableName());
				if (existing.GetCount() > 0)
				{
					// With IF NOT EXISTS, an existing table gives an EmptyState instead of an
					// error.
					if (statement.IsIfNotExists())
					{
						return new EmptyState();
					}
					throw ErrorFactory.Create("ExecuteException", "The table [{0}] already exists.", statement.GetTableName());
				}
			}
			ExecuteWithRetries(new ExpressionContext(query, 1), null, 0, script, options, 1, LoadOptions.Write);
			// A successful create returns a RowCursor built with 0.
			return new RowCursor(0);
		}

		/// <summary>
		/// Follows the CreateTable pattern, but requires "delete" in info:methods and requires the
		/// table to exist. IF EXISTS turns a missing table into an EmptyState.
		/// </summary>
		private CachedReaderBase DropTable(ExpressionContext context)
		{
			CacheQuery query = context.GetContext();
			string script = "sys_tables.rsd";
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			if (!new LocationResolver(path).Exists() && !GetCollation().HasResource(script))
			{
				return null;
			}
			DropTableStatement statement = query.GetDropTable();
			ColumnOptions options = new ColumnOptions();
			options.Set("table", statement.GetTableName());
			options.Set("query", query.GetText());
			if (!ConnectorRegistry.Settings.IsEnabled(SettingKey.SkipTableChecks))
			{
				IRequestParameters info = FetchRows(script, true).GetAt(0);
				string methods = info.GetText("info:methods");
				if (methods == null || !methods.ToLower().Contains("delete"))
				{
					throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");
				}
				TableReference2 table = statement.GetTable();
				if (Connection.FindTables(table.GetCatalog(), table.GetSchema(), table.GetTableName()).GetCount() <= 0)
				{
					if (statement.IsIfExists())
					{
						return new EmptyState();
					}
					throw ErrorFactory.Create("ExecuteException", "The table [{0}] does not exist.", statement.GetTableName());
				}
			}
			ExecuteWithRetries(new ExpressionContext(query, 1), null, 0, script, options, 3, LoadOptions.Write);
			return new RowCursor(0);
		}

		/// <summary>
		/// Follows the DropTable pattern, but requires "merge" in info:methods. The alteroption
		/// text is set from the statement's option.
		/// </summary>
		private CachedReaderBase AlterTable(ExpressionContext context)
		{
			CacheQuery query = context.GetContext();
			string script = "sys_tables.rsd";
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), script);
			if (!new LocationResolver(path).Exists() && !GetCollation().HasResource(script))
			{
				return null;
			}
			AlterTableModel statement = query.GetAlterTable();
			ColumnOptions options = new ColumnOptions();
			options.Set("table", statement.GetTableName());
			options.Set("query", query.GetText());
			// An option outside the three listed cases leaves alteroption unset.
			switch (statement.GetOption())
			{
			case AlterOption.AddColumn:
				options.Set("alteroption", "ADD COLUMN");
				break;
			case AlterOption.AlterColumn:
				options.Set("alteroption", "ALTER COLUMN");
				break;
			case AlterOption.DropColumn:
				options.Set("alteroption", "DROP COLUMN");
				break;
			}
			// For DROP COLUMN, the column CLR types are not resolved.
			AddColumnParameters(options, statement.GetColumns(), statement.GetOption() == AlterOption.DropColumn);
			if (!ConnectorRegistry.Settings.IsEnabled(SettingKey.SkipTableChecks))
			{
				IRequestParameters info = FetchRows(script, true).GetAt(0);
				string methods = info.GetText("info:methods");
				if (methods == null || !methods.ToLower().Contains("merge"))
				{
					throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.");
				}
				TableReference2 table = statement.GetTable();
				if (Connection.FindTables(table.GetCatalog(), table.GetSchema(), table.GetTableName()).GetCount() <= 0)
				{
					if (statement.IsIfExists())
					{
						return new EmptyState();
					}
					throw ErrorFactory.Create("ExecuteException", "The table [{0}] does not exist.", statement.GetTableName());
				}
			}
			ExecuteWithRetries(new ExpressionContext(query, 1), null, 0, script, options, 2, LoadOptions.Write);
			return new RowCursor(0);
		}

		/// <summary>
		/// Builds nine parallel lists with one entry per column, so index i in every list describes
		/// the same column. A null column list sets none of the options.
		/// </summary>
		private static void AddColumnParameters(ColumnOptions options, ExpressionList<ColumnDefinition> columns, bool dropping)
		{
			if (columns == null)
			{
				return;
			}
			ResultList<string> names = new ResultList<string>();
			ResultList<string> dataTypes = new ResultList<string>();
			ResultList<string> clrTypes = new ResultList<string>();
			ResultList<string> keys = new ResultList<string>();
			ResultList<string> sizes = new ResultList<string>();
			ResultList<string> scales = new ResultList<string>();
			ResultList<string> nullables = new ResultList<string>();
			ResultList<string> defaults = new ResultList<string>();
			ResultList<string> autoIncrements = new ResultList<string>();
			using (ListEnumerator<ColumnDefinition> enumerator = columns.Iterate())
			{
				while (enumerator.MoveNext())
				{
					ColumnDefinition current = enumerator.Current;
					names.Add(current.name);
					dataTypes.Add(current.sqlType);
					string clrType = null;
					// When dropping, a null CLR type is added so the lists stay aligned.
					if (!dropping)
					{
						try
						{
							clrType = current.GetClrType();
						}
						catch (Exception innerException)
						{
							// A failure to resolve a CLR type is rethrown as a MetadataException
							// that carries the mapped message.
							throw new MetadataException("", ExceptionMapper.GetMessage(innerException));
						}
					}
					clrTypes.Add(clrType);
					keys.Add(current.isPrimaryKey ? "true" : "false");
					sizes.Add(current.qualifier);
					scales.Add(current.defaultValue);
					nullables.Add(current.isNullable ? "true" : "false");
					defaults.Add(current.options);
					autoIncrements.Add(current.tag);
				}
			}
			options.Set("columnname", names);
			options.Set("datatype", dataTypes);
			options.Set("rsbdatatype", clrTypes);
			options.Set("iskey", keys);
			options.Set("columnsize", sizes);
			options.Set("scale", scales);
			options.Set("isnullable", nullables);
			options.Set("columndefault", defaults);
			options.Set("autoincrement", autoIncrements);
		}

		/// <summary>
		/// Copies the first value of each named field in the row, skipping fields whose first value
		/// is null.
		/// </summary>
		private static ColumnOptions ToColumnOptions(IRequestParameters row)
		{
			ColumnOptions options = new ColumnOptions();
			foreach (string name in row.GetNames())
			{
				if (row.GetTextAt(name, 0) != null)
				{
					options.Set(name, row.GetTextAt(name, 0));
				}
			}
			return options;
		}

		/// <summary>
		/// Writes a schema file named after the table into the connection location, unless
		/// ResolveTableSource reports one as Present.
		/// </summary>
		private void GenerateSchemaFile(string catalog, string schema, string table)
		{
			string operation = "CreateSchema";
			string fileName = table + ".rsd";
			try
			{
				// An exception from this check is swallowed, and generation goes ahead as if no
				// file were present.
				if (SchemaHelper.ResolveTableSource(Connection.GetLocation(), GetCollation(), table) == ConnectionMode.Present)
				{
					return;
				}
			}
			catch (Exception)
			{
			}
			ColumnOptions options = new ColumnOptions();
			string tableKey = "TableName";
			string fileKey = "FileName";
			options.Set(tableKey, table);
			options.Set(fileKey, MetadataHelper.CombinePath(Connection.GetLocation(), fileName));
			try
			{
				try
				{
					// Enter is always paired with Exit in the finally. A generation failure is
					// logged at level 0 and not rethrown.
					QueryHandlerBase.GenerateSchemaFilesFlag.Enter();
					ExecuteWithRetries(null, null, 0, operation + ".rsb", options, 1, LoadOptions.Write);
				}
				catch (Exception ex)
				{
					Connection.Log(MetadataHelper.GetMessage(ex), 0);
				}
			}
			finally
			{
				QueryHandlerBase.GenerateSchemaFilesFlag.Exit();
			}
		}

		/// <summary>
		/// If listing the tables fails, the error is logged and no files are generated.
		/// </summary>
		private void GenerateSchemaFiles(string catalog, string schema)
		{
			SchemaObject[] tables = null;
			try
			{
				tables = Connection.ListTables(catalog, schema);
			}
			catch (Exception ex)
			{
				Connection.Log(MetadataHelper.GetMessage(ex), 0);
			}
			if (tables != null)
			{
				for (int i = 0; i < tables.Length; i++)
				{
					SchemaObject table = tables[i];
					// Only entries whose GetColumn value equals "TABLE", ignoring case, get a
					// schema file.
					if (MetadataHelper.EqualsIgnoreCase("TABLE", table.GetColumn()))
					{
						GenerateSchemaFile(catalog, schema, table.GetTable());
					}
				}
			}
		}
	}
}
