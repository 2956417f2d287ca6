/*
 * Adds schema metadata from script files to a parent query handler. The scripts end in .rsd or
 * .rsb and are found in a directory on disk and in the embedded catalog returned by GetCollation.
 * Lifecycle calls, the ready flag and the row count pass straight to ParentHandler when one is
 * set. Table, view and procedure listings come from GetScriptItems, which reads disk scripts
 * before embedded ones, and are repeated for each catalog/schema pair from GetSchemas before
 * parent results are merged in. Column and parameter metadata are built from rows fetched from a
 * script. Writes go to ExecuteStatement when a matching script exists, and to the parent
 * otherwise.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace QueryEngine
{
	/// <summary>
	/// Each override either answers from local scripts or passes the call to ParentHandler; with no
	/// parent, the methods below return a neutral value, drop the call or throw, as noted on each.
	/// </summary>
	internal class RsdSchemaProvider : QueryHandlerBase
	{
		public RsdSchemaProvider(IExecutionContext parent) : base(parent)
		{
		}

		/// <summary>
		/// With no parent the handler always reports itself ready.
		/// </summary>
		public override bool IsReady()
		{
			bool ready;
			if (ParentHandler != null)
			{
				ready = ParentHandler.IsReady();
			}
			else
			{
				ready = true;
			}
			return ready;
		}

		/// <summary>
		/// No flag is kept locally, so with no parent the value is discarded and IsReady still
		/// returns true.
		/// </summary>
		public override void SetReady(bool ready)
		{
			if (ParentHandler != null)
			{
				ParentHandler.SetReady(ready);
			}
		}

		public override void Begin()
		{
			if (ParentHandler != null)
			{
				ParentHandler.Begin();
			}
		}

		public override void Commit()
		{
			if (ParentHandler != null)
			{
				ParentHandler.Commit();
			}
		}

		public override void Rollback()
		{
			if (ParentHandler != null)
			{
				ParentHandler.Rollback();
			}
		}

		/// <summary>
		/// Returns -1 when no parent is set.
		/// </summary>
		public override int GetRowCount()
		{
			int rowCount;
			if (ParentHandler != null)
			{
				rowCount = ParentHandler.GetRowCount();
			}
			else
			{
				rowCount = -1;
			}
			return rowCount;
		}

		public override void SetRowCount(int count)
		{
			if (ParentHandler != null)
			{
				ParentHandler.SetRowCount(count);
			}
		}

		/// <summary>
		/// With no parent there is nothing to list, so this throws an invalid-object-name error
		/// naming "Catalog".
		/// </summary>
		public override string[] GetColumnNames()
		{
			string[] names;
			if (ParentHandler != null)
			{
				names = ParentHandler.GetColumnNames();
			}
			else
			{
				throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", new object[]
				{
					"Catalog"
				});
			}
			return names;
		}

		/// <summary>
		/// The catalog argument goes to the parent unchanged; with no parent the same
		/// invalid-object-name error is thrown, naming "Schema".
		/// </summary>
		public override AttributeSet[] GetFields(string catalog)
		{
			AttributeSet[] fields;
			if (ParentHandler != null)
			{
				fields = ParentHandler.GetFields(catalog);
			}
			else
			{
				throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", new object[]
				{
					"Schema"
				});
			}
			return fields;
		}

		/// <summary>
		/// Tables and views share GetObjects; only the kind differs, and the kind selects .rsd
		/// scripts by their method list (see GetObjectKind).
		/// </summary>
		public override SchemaObject[] GetTables(string catalog, string schema)
		{
			SchemaObject[] tables = this.GetObjects(catalog, schema, ObjectKind.Table);
			return tables;
		}

		public override SchemaObject[] GetViews(string catalog, string schema)
		{
			SchemaObject[] views = this.GetObjects(catalog, schema, ObjectKind.View);
			return views;
		}

		/// <summary>
		/// Builds columns from the table's own script when ResolveTableSource reports SchemaFile;
		/// otherwise the parent answers, or an empty array is returned when there is no parent.
		/// </summary>
		public override ColumnInfo[] GetRows(string catalog, string schema, string table)
		{
			// A missing or empty GenerateSchemaFiles setting counts as "Never"; any other value,
			// compared without case, turns on generation mode for this call.
			string generateSchemaFiles = Connection.GetSetting("GenerateSchemaFiles");
			if (MetadataHelper.IsNullOrEmpty(generateSchemaFiles))
			{
				generateSchemaFiles = "Never";
			}
			bool generating = false;
			if (!MetadataHelper.EqualsIgnoreCase("Never", generateSchemaFiles))
			{
				generating = true;
			}
			if (generating)
			{
				// The shared flag is entered only around the script lookup; the finally block
				// exits it on every path, including the return from inside the try and any
				// exception, so Enter and Exit stay paired.
				QueryHandlerBase.GenerateSchemaFilesFlag.Enter();
			}
			try
			{
				ConnectionMode mode = SchemaHelper.ResolveTableSource(Connection.GetLocation(), this.GetCollation(), table);
				if (mode == ConnectionMode.SchemaFile)
				{
					ResultList<IRequestParameters> rows = this.FetchRows(table, true);
					return this.BuildColumns(table, rows);
				}
			}
			finally
			{
				if (generating)
				{
					QueryHandlerBase.GenerateSchemaFilesFlag.Exit();
				}
			}
			// Reached only when the table source is not a schema file.
			ColumnInfo[] columns;
			if (ParentHandler != null)
			{
				columns = ParentHandler.GetRows(catalog, schema, table);
			}
			else
			{
				columns = new ColumnInfo[0];
			}
			return columns;
		}

		/// <summary>
		/// Lists procedures from non-.rsd scripts. Every script item is emitted once for each
		/// catalog/schema pair that passes the filters, so two pairs and three scripts give up to
		/// six entries. An item with no BaseCatalogName or BaseSchemaName takes the current pair's
		/// catalog or schema.
		/// </summary>
		public override TableReference[] GetProcedures(string catalog, string schema)
		{
			ResultList<TableReference> procedures = new ResultList<TableReference>();
			ResultList<IRequestParameters> items = this.GetScriptItems(ObjectKind.Procedure, null);
			AttributeSet[] schemaSets = this.GetSchemas(catalog, schema);
			foreach (AttributeSet schemaSet in schemaSets)
			{
				string defaultCatalog = schemaSet.GetName();
				string defaultSchema = schemaSet.GetKind();
				using (Cursor<IRequestParameters> cursor = items.GetCursor())
				{
					while (cursor.MoveNext())
					{
						IRequestParameters current = cursor.Current;
						string itemCatalog = current.GetText("BaseCatalogName");
						if (MetadataHelper.IsNullOrEmpty(itemCatalog))
						{
							itemCatalog = defaultCatalog;
						}
						string itemSchema = current.GetText("BaseSchemaName");
						if (MetadataHelper.IsNullOrEmpty(itemSchema))
						{
							itemSchema = defaultSchema;
						}
						string name = current.GetText("TableName");
						string description = current.GetText("Description");
						ColumnOptions attributes = new ColumnOptions();
						attributes.Set("Properties", current.GetText("Properties"));
						// A null filter or a null item value counts as a match; otherwise names
						// are compared without case.
						bool catalogMatches = null == catalog || null == itemCatalog || StringUtil2.EqualsIgnoreCase(catalog, itemCatalog);
						bool schemaMatches = null == schema || null == itemSchema || StringUtil2.EqualsIgnoreCase(schema, itemSchema);
						if (catalogMatches && schemaMatches)
						{
							procedures.Add(new TableReference(itemCatalog, itemSchema, name, "PROCEDURE", description, attributes));
						}
					}
				}
			}
			// Parent procedures are appended with no duplicate check, unlike GetObjects, which
			// skips entries already in the list.
			if (ParentHandler != null)
			{
				TableReference[] array = ParentHandler.GetProcedures(catalog, schema);
				if (array != null)
				{
					foreach (TableReference item in array)
					{
						procedures.Add(item);
					}
				}
			}
			return procedures.ToArray(typeof(TableReference));
		}

		/// <summary>
		/// Builds parameter specs from a procedure script's rows. When nothing is produced, the
		/// parent answers, or an empty array is returned.
		/// </summary>
		public override ColumnSpec[] GetParameters(string catalog, string schema, string procedure)
		{
			// Script names are stored uppercase so the membership test below ignores case. A known
			// script is read with FetchRows and any other name with FetchRawRows; a failure in
			// either read leaves an empty list, which leads to the parent fallback.
			ResultList<IRequestParameters> scripts = this.GetScriptItems(ObjectKind.Procedure, null);
			ResultList<string> scriptNames = new ResultList<string>();
			using (Cursor<IRequestParameters> cursor = scripts.GetCursor())
			{
				while (cursor.MoveNext())
				{
					IRequestParameters current = cursor.Current;
					string item = current.GetText("TableName");
					if (!MetadataHelper.IsNullOrEmpty(item))
					{
						scriptNames.Add(item.ToUpper());
					}
				}
			}
			ResultList<IRequestParameters> items;
			try
			{
				if (scriptNames.Contains(procedure.ToUpper()))
				{
					items = this.FetchRows(procedure, false);
				}
				else
				{
					items = this.FetchRawRows(procedure);
				}
			}
			catch (Exception)
			{
				items = new ResultList<IRequestParameters>();
			}
			ResultList<ColumnSpec> parameters = new ResultList<ColumnSpec>();
			string title = procedure;
			int index = 0;
			using (Cursor<IRequestParameters> cursor2 = items.GetCursor())
			{
				while (cursor2.MoveNext())
				{
					IRequestParameters current2 = cursor2.Current;
					// A row whose info:type is "summary" sets the title used for all later
					// parameters; rows before it use the procedure name.
					string type = current2.GetText("info:type");
					if (null != type && StringUtil2.EqualsIgnoreCase(type, "summary"))
					{
						title = current2.GetText("info:title");
					}
					else
					{
						string name = current2.GetText("info:name");
						string dataType = current2.GetText("info:datatype");
						string description = current2.GetText("info:description");
						// A "*" row is skipped, and a trailing "#" is removed, so "ids#" becomes
						// "ids".
						if (name.Equals("*"))
						{
							continue;
						}
						if (name.EndsWith("#"))
						{
							name = StringUtil2.Substring(name, 0, name.Length - 1);
						}
						string columnSize = current2.GetText("info:columnsize");
						// A missing or empty column size defaults to "2000".
						if (columnSize == null || columnSize.Length <= 0)
						{
							columnSize = "2000";
						}
						// Direction is "IN" only when info:type equals "input" without regard to
						// case; any other type gives "OUT".
						string direction = (null == type) ? null : type.ToUpper();
						direction = (StringUtil2.EqualsIgnoreCase(direction, "input") ? "IN" : "OUT");
						ColumnOptions options = new ColumnOptions();
						// Each key returned for the "other:*" pattern is copied into the parameter
						// options with its text value.
						string[] array = current2.GetValues("other:*");
						foreach (string key in array)
						{
							options.Set(key, current2.GetText(key));
						}
						// The index advances only for emitted parameters, so positions run from 0
						// with no gaps left by skipped rows.
						parameters.Add(SchemaHelper.CreateProcedureParameter(catalog, schema, title, name, direction, dataType, columnSize, null, description, index++, options));
					}
				}
			}
			ColumnSpec[] result;
			if (parameters.GetSize() > 0)
			{
				result = parameters.ToArray(typeof(ColumnSpec));
			}
			else
			{
				if (ParentHandler != null)
				{
					result = ParentHandler.GetParameters(catalog, schema, procedure);
				}
				else
				{
					result = new ColumnSpec[0];
				}
			}
			return result;
		}

		/// <summary>
		/// Sends a write statement to a local script when one exists. CheckUpdatable runs first and
		/// rejects writes against get-only scripts. Required parameters from the settings are
		/// checked unless bit 2 of mode is set.
		/// </summary>
		public override IRowSet CreateWriter(ExpressionContext context, ResultList<QueryParameter> parameters, int mode)
		{
			CacheQuery statement = context.GetContext();
			this.CheckUpdatable(statement);
			bool flag = ModeBits.IsBit2Set(mode);
			if (!flag)
			{
				IntParser.ValidateParameters(statement, parameters, ConnectorRegistry.Settings.GetValues(SettingKey.RequiredParameters, new string[0]));
			}
			int operation = context.GetIndex();
			this.ClearContinuation();
			string name = QueryHandlerBase.ResolveEntityName(statement, operation);
			// A deleted-table name has its suffix removed so that it maps to the base table's
			// script.
			flag = SchemaHelper.IsDeletedTable(name);
			if (flag)
			{
				name = SchemaHelper.StripTableSuffix(name);
			}
			// Operation 1 with no subquery uses the .rsd script; other operations, or a statement
			// with a subquery, use the .rsb script. For example, entity "Orders" at operation 1
			// gives "Orders.rsd", and at any other index gives "Orders.rsb".
			bool isRsd = operation == 1 && statement.GetSubQuery() == null;
			string fileName = name + "." + (isRsd ? "rsd" : "rsb");
			string path = MetadataHelper.CombinePath(Connection.GetLocation(), fileName);
			// The script counts as present on disk under the connection location or in the
			// embedded catalog; the disk path is passed to ExecuteStatement in both cases.
			flag = (MetadataHelper.FileExists(path) || this.GetCollation().HasFile(fileName));
			IRowSet writer;
			if (flag)
			{
				ColumnMapBuilder builder = new ColumnMapBuilder(Connection);
				ColumnOptions columnMap = builder.BuildColumnMap(statement, operation, parameters);
				writer = this.ExecuteStatement(context, parameters, mode, path, columnMap);
			}
			else
			{
				if (ParentHandler != null)
				{
					writer = ParentHandler.CreateWriter(context, parameters, mode);
				}
				else
				{
					// Returns null when there is neither a local script nor a parent.
					writer = null;
				}
			}
			return writer;
		}

		public override void Open()
		{
			if (ParentHandler != null)
			{
				ParentHandler.Open();
			}
		}

		public override void Close()
		{
			if (ParentHandler != null)
			{
				ParentHandler.Close();
			}
		}

		public override void Dispose2()
		{
			if (ParentHandler != null)
			{
				ParentHandler.Dispose2();
			}
		}

		/// <summary>
		/// Applies only to insert, update, delete or upsert statements. It reads the table's .rsd
		/// info row and throws when info:methods is exactly "get", ignoring case. A list such as
		/// "GET,POST" does not match and passes. Any read failure is swallowed, leaving methods
		/// empty, and the statement is allowed.
		/// </summary>
		private void CheckUpdatable(CacheQuery statement)
		{
			if (statement.GetInsertList() != null || statement.GetUpdateList() != null || statement.GetDeleteList() != null || statement.GetUpsertList() != null)
			{
				string methods = "";
				try
				{
					string tableName = statement.GetTable().GetName();
					string fileName = tableName + ".rsd";
					string path = MetadataHelper.CombinePath(Connection.GetLocation(), fileName);
					if (MetadataHelper.FileExists(path) || this.GetCollation().HasFile(fileName))
					{
						IRequestParameters info = this.FetchRows(fileName, true).ItemAt(0);
						methods = info.GetText("info:methods");
					}
				}
				catch (Exception)
				{
				}
				if (methods != null && methods.Length > 0 && "get".Equals(methods.ToLower()))
				{
					throw ErrorFactory.Create("ExecutionException", "Views cannot be updated.", new object[0]);
				}
			}
		}

		/// <summary>
		/// Turns script rows into column definitions. SUMMARY rows are skipped, OUTPUT and DATA
		/// rows become ordinary columns, INPUT rows become pseudo-columns, and any other type is
		/// skipped.
		/// </summary>
		private ColumnInfo[] BuildColumns(string table, ResultList<IRequestParameters> rows)
		{
			ResultList<ColumnInfo> columns = new ResultList<ColumnInfo>();
			int ordinal = 0;
			bool normalizeSchema = Connection.GetBoolean("Normalizeschema", false);
			for (int i = 0; i < rows.GetSize(); i++)
			{
				string isList = "false";
				IRequestParameters row = rows.ItemAt(i);
				bool isPseudoColumn = false;
				string type = row.GetText("info:type").ToUpper();
				if (type.Equals("SUMMARY"))
				{
					continue;
				}
				if (!type.Equals("OUTPUT") && !type.Equals("DATA"))
				{
					if (!type.Equals("INPUT"))
					{
						continue;
					}
					isPseudoColumn = true;
				}
				string name = row.GetText("info:name");
				// The "rows@next" entry is never a column, whatever its case.
				if (StringUtil2.EqualsIgnoreCase(name, "rows@next"))
				{
					continue;
				}
				// A trailing "#" marks a list column, so "tags#" becomes "tags" with islist set to
				// "true".
				if (name.EndsWith("#"))
				{
					name = StringUtil2.Substring(name, 0, name.Length - 1);
					isList = "true";
				}
				string dataType = row.GetText("info:datatype");
				// An empty data type defaults to "string" before ResolveIgnoredType maps it.
				if (dataType == null || dataType.Equals(""))
				{
					dataType = "string";
				}
				dataType = this.ResolveIgnoredType(dataType);
				bool isKey = MetadataHelper.ParseBool(row.GetText("info:iskey"), false);
				bool isReadOnly = MetadataHelper.ParseBool(row.GetText("info:isreadonly"), false);
				string isNullable = row.GetText("info:isnullable");
				string description = row.GetText("info:description");
				if (description == null || description.Length <= 0)
				{
					description = name;
				}
				string properties = row.GetText("info:properties");
				string columnSize = row.GetText("info:columnsize");
				// The size is adjusted for the type first, and the scale is then derived from the
				// adjusted size, so this order matters.
				columnSize = this.ApplyMaxPrecision(columnSize, dataType);
				string scale = row.GetText("info:scale");
				scale = QueryHandlerBase.ResolveScale(columnSize, scale, dataType);
				string isOwnedByDB = row.GetText("IsOwnedByDB");
				bool isHidden = MetadataHelper.ParseBool(row.GetText("IsHidden"), false);
				// With Normalizeschema on, a column is also hidden when info:normalized is present
				// and parses as false. Hidden columns are dropped, so every column built below is
				// passed with isHidden false.
				if (!isHidden && normalizeSchema)
				{
					string normalized = row.GetText("info:normalized");
					if (!MetadataHelper.IsNullOrEmpty(normalized) && !MetadataHelper.ParseBool(normalized, true))
					{
						isHidden = true;
					}
				}
				if (isHidden)
				{
					continue;
				}
				if (Connection.IsUpperCaseNames())
				{
					name = name.ToUpper();
				}
				ColumnOptions options = new ColumnOptions();
				options.Set("islist", isList);
				options.Set("info:type", type);
				if (isPseudoColumn)
				{
					options.Set("IsPseudoColumn", "true");
				}
				string other = row.GetText("info:other");
				if (other != null)
				{
					options.Set("other", other);
				}
				string alias = row.GetText("info:alias");
				if (alias != null)
				{
					options.Set("alias", alias);
				}
				string required = row.GetText("info:required");
				if (required != null)
				{
					options.Set("required", required);
				}
				// Each info:* key with several values is joined with commas, so values "a" and "b"
				// become "a,b". Because this loop runs after the explicit Set calls, any key it
				// shares with them is overwritten by the row's own text.
				string[] infoKeys = row.GetValues("info:*");
				for (int j = 0; j < infoKeys.Length; j++)
				{
					int count = row.GetCount(infoKeys[j]);
					string value;
					if (count > 1)
					{
						SqlBuilder builder = new SqlBuilder();
						for (int k = 0; k < count; k++)
						{
							if (builder.GetLength() > 0)
							{
								builder.Append(",");
							}
							builder.Append(row.GetTextAt(infoKeys[j], k));
						}
						value = builder.ToString();
					}
					else
					{
						value = row.GetText(infoKeys[j]);
					}
					options.Set(infoKeys[j], value);
				}
				string[] otherKeys = row.GetValues("other:*");
				foreach (string key in otherKeys)
				{
					options.Set(key, row.GetText(key));
				}
				string references = row.GetText("info:references");
				// The ordinal advances only for emitted columns. Catalog and schema come from the
				// connection, not from the request.
				ColumnInfo column = SchemaHelper.CreateColumnDef(Connection.GetCatalog(), Connection.GetSchema(), table, name, columnSize, ordinal++, dataType, isKey, isReadOnly, isNullable, description, properties, scale, false, isOwnedByDB, isHidden, false, references, options);
				columns.Add(column);
			}
			return columns.ToArray(typeof(ColumnInfo));
		}

		/// <summary>
		/// Scans Connection.GetLocation() when an override location is set, and the default
		/// location otherwise. Files ending .rsb or .rsd (case ignored) are kept unless their name
		/// starts with "sys_". Each kept file is then parsed to attach its methods, properties and
		/// description. An empty directory string yields an empty list.
		/// </summary>
		private ResultList<IRequestParameters> GetScriptFiles()
		{
			string overrideLocation = Connection.GetOverrideLocation();
			string dir = "";
			if (!MetadataHelper.IsNullOrEmpty(overrideLocation))
			{
				dir = MetadataHelper.NormalizeDirectory(Connection.GetLocation());
			}
			else
			{
				dir = MetadataHelper.NormalizeDirectory(Connection.GetDefaultLocation());
			}
			ResultList<IRequestParameters> files = new ResultList<IRequestParameters>();
			if (dir != null && !dir.Equals(""))
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(dir);
				FileInfo[] fileInfos = directoryInfo.GetFiles("*.*");
				for (int i = 0; i < fileInfos.Length; i++)
				{
					FileInfo fileInfo = fileInfos[i];
					string lowerName = fileInfo.Name.ToLower();
					if ((lowerName.EndsWith(".rsb") || lowerName.EndsWith(".rsd")) && !lowerName.StartsWith("sys_"))
					{
						IRequestParameters record = SysRecordFactory.CreateRecord();
						record.SetParameter("rsb:fullpath", fileInfo.FullName);
						record.SetParameter("rsb:filename", fileInfo.Name);
						files.Add(record);
					}
				}
				using (Cursor<IRequestParameters> cursor = files.GetCursor())
				{
					while (cursor.MoveNext())
					{
						IRequestParameters current = cursor.Current;
						string fullPath = current.GetText("rsb:fullpath");
						// Every listed file is parsed in full; one without operation info keeps
						// only its path and name.
						RsdParser parser = new RsdParser(fullPath);
						parser.Parse();
						OperationInfo info = parser.Handler.GetOperationInfo();
						if (info != null)
						{
							current.SetParameter("rsb:methods", info.Methods);
							current.SetParameter("rsb:properties", info.Properties);
							current.SetParameter("rsb:description", info.Description);
						}
					}
				}
			}
			return files;
		}

		/// <summary>
		/// Removes the directory and the last extension, so "Orders.rsd" gives "Orders".
		/// </summary>
		private string GetBaseName(string fileName)
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
			return fileNameWithoutExtension;
		}

		/// <summary>
		/// Builds the table or view list for each catalog/schema pair in the same way as
		/// GetProcedures, keeping each script's hidden flag. Parent entries are added only when the
		/// list's Contains does not already find them.
		/// </summary>
		private SchemaObject[] GetObjects(string catalog, string schema, ObjectKind kind)
		{
			ResultList<SchemaObject> objects = new ResultList<SchemaObject>();
			ResultList<IRequestParameters> items = this.GetScriptItems(kind, null);
			AttributeSet[] schemaSets = this.GetSchemas(catalog, schema);
			foreach (AttributeSet schemaSet in schemaSets)
			{
				string defaultCatalog = schemaSet.GetName();
				string defaultSchema = schemaSet.GetKind();
				using (Cursor<IRequestParameters> cursor = items.GetCursor())
				{
					while (cursor.MoveNext())
					{
						IRequestParameters current = cursor.Current;
						string itemCatalog = current.GetText("BaseCatalogName");
						if (MetadataHelper.IsNullOrEmpty(itemCatalog))
						{
							itemCatalog = defaultCatalog;
						}
						string itemSchema = current.GetText("BaseSchemaName");
						if (MetadataHelper.IsNullOrEmpty(itemSchema))
						{
							itemSchema = defaultSchema;
						}
						string name = current.GetText("TableName");
						string properties = current.GetText("Properties");
						string description = current.GetText("Description");
						bool isHidden = MetadataHelper.ParseBool(current.GetText("IsHidden"), false);
						bool catalogMatches = null == catalog || null == itemCatalog || StringUtil2.EqualsIgnoreCase(catalog, itemCatalog);
						bool schemaMatches = null == schema || null == itemSchema || StringUtil2.EqualsIgnoreCase(schema, itemSchema);
						if (catalogMatches && schemaMatches)
						{
							string objectType = (kind == ObjectKind.Table) ? "TABLE" : "VIEW";
							objects.Add(new SchemaObject(itemCatalog, itemSchema, name, objectType, properties, description, isHidden, null));
						}
					}
				}
			}
			if (ParentHandler != null)
			{
				SchemaObject[] array;
				if (kind == ObjectKind.View)
				{
					array = ParentHandler.GetViews(catalog, schema);
				}
				else
				{
					array = ParentHandler.GetTables(catalog, schema);
				}
				if (array != null)
				{
					foreach (SchemaObject schemaObject in array)
					{
						if (!objects.Contains(schemaObject))
						{
							objects.Add(schemaObject);
						}
					}
				}
			}
			return objects.ToArray(typeof(SchemaObject));
		}

		/// <summary>
		/// The result keeps the dot: "a.b.RSD" gives ".RSD", a name with no dot gives "", and null
		/// gives null.
		/// </summary>
		private static string GetExtension(string fileName)
		{
			string result;
			if (fileName == null)
			{
				result = null;
			}
			else
			{
				int num = fileName.LastIndexOf('.');
				if (num == -1)
				{
					result = "";
				}
				else
				{
					result = StringUtil2.Substring(fileName, num, fileName.Length);
				}
			}
			return result;
		}

		private static string GetLowerExtension(string fileName)
		{
			string extension = null;
			extension = RsdSchemaProvider.GetExtension(fileName);
			return (extension != null) ? extension.ToLower() : extension;
		}

		/// <summary>
		/// The extension is lowercased before comparison, so "X.RSD" counts as an .rsd file.
		/// </summary>
		private static bool IsRsdFile(string fileName)
		{
			return RsdSchemaProvider.GetLowerExtension(fileName).Equals(".rsd");
		}

		/// <summary>
		/// Null or empty means View. A comma list that contains GET and has more than one entry
		/// means Table, so "GET,POST" is a Table. A single "GET", in any case, means View. Anything
		/// else, such as "POST" or "PUT,DELETE", throws, and the throw ends the whole listing that
		/// asked.
		/// </summary>
		private static ObjectKind GetObjectKind(string methodList)
		{
			ObjectKindList methods = new ObjectKindList();
			if (methodList == null || methodList == "")
			{
				return ObjectKind.View;
			}
			if (methodList.Contains(","))
			{
				string[] array = MetadataHelper.Split(methodList, true, ", ");
				foreach (string value in array)
				{
					methods.Add(value.ToUpper());
				}
				if (methods.Contains("GET"))
				{
					if (methods.GetCount() > 1)
					{
						return ObjectKind.Table;
					}
					return ObjectKind.View;
				}
			}
			else
			{
				if (StringUtil2.EqualsIgnoreCase(methodList, "GET"))
				{
					return ObjectKind.View;
				}
			}
			throw ErrorFactory.Create("ConnectionException", "Invalid method {0} found in the script.", new object[]
			{
				methodList
			});
		}

		/// <summary>
		/// Produces catalog/schema pairs: GetName holds the catalog and GetKind the schema. The
		/// shape depends on which of SupportsCatalogs and SupportsSchemas is enabled; names are
		/// matched with the connection locale's culture.
		/// </summary>
		private AttributeSet[] GetSchemas(string catalog, string schema)
		{
			ResultList<AttributeSet> schemaSets = new ResultList<AttributeSet>();
			string defaultCatalog = Connection.GetCatalog();
			string defaultSchema = Connection.GetSchema();
			CultureInfo culture = Connection.GetLocale().CopyCulture();
			// Both enabled: every schema set of each matching catalog is taken, and an unnamed set
			// gets the catalog's name. The schema filter is not applied in this branch.
			if (ConnectorRegistry.Settings.IsEnabled(SettingKey.SupportsCatalogs) && ConnectorRegistry.Settings.IsEnabled(SettingKey.SupportsSchemas))
			{
				string[] catalogs = Connection.GetCatalogNames();
				for (int i = 0; catalogs != null && i < catalogs.Length; i++)
				{
					string catalogName = catalogs[i];
					if (catalog == null || MetadataHelper.NamesMatch(catalog, catalogName, culture))
					{
						AttributeSet[] sets = Connection.GetSchemaSets(catalogName);
						for (int j = 0; sets != null && j < sets.Length; j++)
						{
							AttributeSet schemaSet = sets[j];
							if (schemaSet.GetName() == null)
							{
								schemaSet = new AttributeSet(catalogName, schemaSet.GetKind(), schemaSet.CopyAttributes());
							}
							schemaSets.Add(schemaSet);
						}
					}
				}
			}
			else
			{
				// Catalogs only: one pair for each matching catalog, with the connection's default
				// schema.
				if (ConnectorRegistry.Settings.IsEnabled(SettingKey.SupportsCatalogs))
				{
					string[] catalogs = Connection.GetCatalogNames();
					if (catalogs != null && catalogs.Length > 0)
					{
						foreach (string catalogName in catalogs)
						{
							if (catalog == null || MetadataHelper.NamesMatch(catalog, catalogName, culture))
							{
								schemaSets.Add(new AttributeSet(catalogName, defaultSchema, null));
							}
						}
					}
				}
				else
				{
					// Schemas only: the default catalog's schema sets, filtered by schema name.
					if (ConnectorRegistry.Settings.IsEnabled(SettingKey.SupportsSchemas))
					{
						string catalogName = defaultCatalog;
						AttributeSet[] sets = Connection.GetSchemaSets(defaultCatalog);
						for (int j = 0; sets != null && j < sets.Length; j++)
						{
							AttributeSet schemaSet = sets[j];
							if (schemaSet.GetName() == null)
							{
								schemaSet = new AttributeSet(catalogName, schemaSet.GetKind(), schemaSet.CopyAttributes());
							}
							if (schema == null || MetadataHelper.NamesMatch(schema, schemaSet.GetKind(), culture))
							{
								schemaSets.Add(schemaSet);
							}
						}
					}
					else
					{
						// Neither enabled: a single pair of the connection's default catalog and
						// schema.
						schemaSets.Add(new AttributeSet(defaultCatalog, defaultSchema, null));
					}
				}
			}
			return schemaSets.ToArray();
		}

		private ResultList<IRequestParameters> GetEmbeddedScripts(string filter)
		{
			ColumnOptions options = new ColumnOptions();
			RsdSchemaCatalog catalog = this.GetCollation();
			ResultList<IRequestParameters> scripts = new ResultList<IRequestParameters>();
			string[] files = catalog.GetAllFiles();
			options.Set("@info", "1");
			bool filtered = !MetadataHelper.IsNullOrEmpty(filter);
			for (int i = 0; i < files.Length; i++)
			{
				string file = files[i];
				string baseName = this.GetBaseName(file);
				if (!filtered || baseName.ToLower().Equals(filter.ToLower()))
				{
					IRequestParameters info;
					ResultList<IRequestParameters> rows = this.ExecuteCommand(file, options, 1, LoadOptions.InfoOnly);
					if (rows.GetSize() > 0)
					{
						info = rows.ItemAt(0);
					}
					else
					{
						throw ErrorFactory.Create("ConnectionException", "Unable to get the info item.", new object[0]);
					}
					// The new name is info:name with spaces removed plus an extension chosen by a
					// case-sensitive check: "Sales Orders" from "x.RSD" becomes "SalesOrders.RSD",
					// while a file not ending in uppercase ".RSD" gets ".RSB".
					string embeddedName = info.GetText("info:name");
					embeddedName = embeddedName.Replace(" ", "");
					if (file.EndsWith(".RSD"))
					{
						embeddedName += ".RSD";
					}
					else
					{
						embeddedName += ".RSB";
					}
					info.SetParameter("embeddedname", embeddedName);
					scripts.Add(info);
					if (filtered)
					{
						break;
					}
				}
			}
			return scripts;
		}

		/// <summary>
		/// Collects script items of one kind. Tables and views come only from .rsd scripts whose
		/// methods give that kind; procedures come only from non-.rsd scripts. Disk scripts are
		/// read first when a default location is set, then embedded ones unless
		/// ExcludeEmbeddedSchemas is on.
		/// </summary>
		private ResultList<IRequestParameters> GetScriptItems(ObjectKind kind, string filter)
		{
			bool isTableOrView = kind != ObjectKind.Procedure;
			// The names list holds uppercase base names, so an embedded script with the same name
			// as a disk script is skipped; the disk copy wins.
			ResultList<string> names = new ResultList<string>();
			ResultList<IRequestParameters> items = new ResultList<IRequestParameters>();
			ResultList<IRequestParameters> files = new ResultList<IRequestParameters>();
			if (!MetadataHelper.IsNullOrEmpty(Connection.GetDefaultLocation()))
			{
				files = this.GetScriptFiles();
			}
			bool found = false;
			bool filtered = !MetadataHelper.IsNullOrEmpty(filter);
			for (int i = 0; i < files.GetSize(); i++)
			{
				IRequestParameters file = files.ItemAt(i);
				string name = this.GetBaseName(file.GetText("rsb:filename"));
				if (filtered && !name.ToLower().Equals(filter.ToLower()))
				{
					continue;
				}
				if (name != null && Connection.IsUpperCaseNames())
				{
					name = name.ToUpper();
				}
				bool isRsd = RsdSchemaProvider.IsRsdFile(file.GetText("rsb:filename"));
				if (isTableOrView && isRsd)
				{
					ObjectKind fileKind = RsdSchemaProvider.GetObjectKind(file.GetText("rsb:methods"));
					IRequestParameters item = SysRecordFactory.CreateRecord();
					if (kind == fileKind)
					{
						names.Add(name.ToUpper());
						item.SetParameter("TableName", name);
						item.SetParameter("Properties", file.GetText("rsb:properties"));
						item.SetParameter("Description", file.GetText("rsb:description"));
						items.Add(item);
					}
				}
				else
				{
					if (!(isTableOrView || isRsd))
					{
						IRequestParameters item = SysRecordFactory.CreateRecord();
						names.Add(name.ToUpper());
						item.SetParameter("TableName", name);
						item.SetParameter("Properties", file.GetText("rsb:properties"));
						item.SetParameter("Description", file.GetText("rsb:description"));
						items.Add(item);
					}
				}
				// With a filter, the first matching file ends the scan and sets found, which skips
				// the embedded lookup even when that file was not added, for example because its
				// kind did not match.
				if (filtered)
				{
					found = true;
					break;
				}
			}
			if (!found && !Connection.GetBoolean("ExcludeEmbeddedSchemas", false))
			{
				ResultList<IRequestParameters> embedded = this.GetEmbeddedScripts(filter);
				for (int j = 0; j < embedded.GetSize(); j++)
				{
					string embeddedName = embedded.ItemAt(j).GetText("embeddedname");
					string name = this.GetBaseName(embeddedName);
					if (name != null && Connection.IsUpperCaseNames())
					{
						name = name.ToUpper();
					}
					// Embedded names starting with "SYS_" are skipped. Embedded items carry no
					// Description, and their kind comes from the info row's info:methods.
					if (!names.Contains(this.GetBaseName(embeddedName.ToUpper())))
					{
						if (embeddedName.ToUpper().StartsWith("SYS_"))
						{
							continue;
						}
						if (isTableOrView && embeddedName.EndsWith(".RSD"))
						{
							IRequestParameters item = SysRecordFactory.CreateRecord();
							ObjectKind scriptKind = RsdSchemaProvider.GetObjectKind(embedded.ItemAt(j).GetText("info:methods"));
							if (kind == scriptKind)
							{
								names.Add(this.GetBaseName(embeddedName).ToUpper());
								item.SetParameter("TableName", name);
								item.SetParameter("Properties", embedded.ItemAt(j).GetText("info:properties"));
								items.Add(item);
							}
						}
						else
						{
							if (!(isTableOrView || embeddedName.EndsWith(".RSD")))
							{
								IRequestParameters item = SysRecordFactory.CreateRecord();
								names.Add(this.GetBaseName(embeddedName).ToUpper());
								item.SetParameter("TableName", name);
								item.SetParameter("Properties", embedded.ItemAt(j).GetText("info:properties"));
								items.Add(item);
							}
						}
					}
				}
			}
			return items;
		}
	}
}
