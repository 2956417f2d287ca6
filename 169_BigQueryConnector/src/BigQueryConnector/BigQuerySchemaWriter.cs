/*
 * Emits one column-metadata row per column of each selected BigQuery table into the shared
 * ConnectionContext. GenerateSchema resolves project, dataset and table filters, lists whatever
 * level is left open, and stores each table's ids in fields before calling WriteTableSchema.
 * WriteTableSchema fetches the table schema and sends each column either straight to WriteColumn
 * or, for records being flattened, through the recursive WriteNestedFields; views may instead be
 * described by WriteViewSchema from a LIMIT 0 query. Per-column extras are set on the context
 * before WriteColumn, whose last step is context.YF(). arrayAncestors is a shared path stack that
 * callers push before, and pop after, each repeated column or record.
 */
using System;

namespace BigQueryConnector
{
	internal class BigQuerySchemaWriter : IBigQueryActivity
	{
		/// <summary>
		/// Receives every column value through BZ; assigned once per GenerateSchema call.
		/// </summary>
		private ConnectionContext context;

		/// <summary>
		/// Argument record built in GenerateSchema and reused for every table; WriteTableSchema and
		/// WriteViewSchema overwrite its DataProjectId, DatasetId, TableId and Query entries per
		/// table.
		/// </summary>
		private ConfigRecord arguments;

		/// <summary>
		/// Built from the arguments by BuildTableKey; its b(project, dataset, table) result
		/// supplies extra key column names for each table.
		/// </summary>
		private PartitionReader tableKeys;

		/// <summary>
		/// True unless the UnnestArrays value, passed through BP with "none" and then ho, equals
		/// "none"; when true, repeated records are expanded into their fields like plain records.
		/// </summary>
		private bool unnestArrays;

		/// <summary>
		/// FlattenObjects argument, default true; checked only for top-level record columns, while
		/// nested records expand without it.
		/// </summary>
		private bool flattenObjects;

		/// <summary>
		/// projectId, datasetId, tableId and tableName describe the table being written;
		/// GenerateSchema assigns all four before each WriteTableSchema call.
		/// </summary>
		private string projectId;

		private string datasetId;

		private string tableId;

		private string tableName;

		/// <summary>
		/// Paths of the repeated columns and records enclosing the current column, each added after
		/// a ';'; GenerateSchema calls m(0) on it before each table, and WriteColumn emits it as
		/// other:arrayAncestors.
		/// </summary>
		private IndentBuilder arrayAncestors;

		public string GetDescription()
		{
			string b = "";
			return b;
		}

		/// <summary>
		/// Describes a view by running a LIMIT 0 query and writing one read-only column per result
		/// column, so the columns are the ones the view returns. Descriptions come from the schema
		/// records in tableColumns, matched by dotted path; unmatched columns get a fixed note. A
		/// dot in a result name marks the column aggregate, e.g. address.city, which is also the
		/// path its description is stored under.
		/// </summary>
		private void WriteViewSchema(string[] keyColumns, ConfigRecord[] tableColumns, string tableType)
		{
			bool useLegacySql = StringUtils.Bv(arguments.qV("UseLegacySQL"), false);
			if (useLegacySql)
			{
				// Legacy SQL takes the [project:dataset.table] form, while standard SQL quotes
				// each part in backticks; LIMIT 0 yields the result schema without rows.
				arguments.dV("Query", "SELECT * FROM [" + projectId + ":" + datasetId + "." + tableId + "] LIMIT 0");
			}
			else
			{
				arguments.dV("Query", "SELECT * FROM `" + projectId + "`.`" + datasetId + "`.`" + tableId + "` LIMIT 0");
			}

			NameMap<string, string> descriptions = new NameMap<string, string>();
			foreach (ConfigRecord column in tableColumns)
			{
				CollectDescriptions(column, descriptions, "", "");
			}

			// Runs the query through context.dP; each returned record holds ColumnName, other:mode
			// and other:dataType for one result column.
			ConfigRecord[] resultColumns = context.dP(new BigQueryQueryJob(), arguments);
			foreach (ConfigRecord column in resultColumns)
			{
				string columnName = column.qV("ColumnName");
				string mode = column.qV("other:mode");
				string description = "This view schema was generated from RefreshViewSchemas";
				if (descriptions.ContainsKey(columnName))
				{
					description = descriptions.X(columnName);
				}
				string nestedSchema = StringHelper.I(mode, "repeated") ? BuildNestedSchema(column, "", columnName) : null;
				// new string[3] holds only nulls, so WriteColumn sets no size, precision or scale
				// for view columns.
				WriteColumn(columnName, column.qV("other:dataType"), new string[3], mode, description, StringUtils.BE(keyColumns, columnName) != -1, null, true, columnName.Contains("."), nestedSchema, false, tableType);
			}
		}

		/// <summary>
		/// Stores each column's description under its dotted path and recurses into Record fields.
		/// Field i of a record is read with the prefix fields_ for i = 0 and fields_i_ after that,
		/// appended to the parent's prefix. For example, the second field under the top-level
		/// prefix "" is fields_1_, and its first child is fields_1_fields_. The loop stops at the
		/// first index whose type entry passes bJ.
		/// </summary>
		private void CollectDescriptions(ConfigRecord column, NameMap<string, string> descriptions, string prefix, string parentPath)
		{
			string name = StringUtils.BP(column.qV(prefix + "Name"), "");
			// An entry whose name passes bJ is skipped along with its children.
			if (StringUtils.bJ(name))
			{
				return;
			}
			string type = StringUtils.BP(column.qV(prefix + "Type"), "");
			string description = StringUtils.BP(column.qV(prefix + "description"), "");
			string path = parentPath + name;
			descriptions.X(path, description);
			if (StringHelper.I(type, "Record"))
			{
				int index = 0;
				string fieldPrefix = prefix + "fields_";
				while (!StringUtils.bJ(column.qV(fieldPrefix + "type")))
				{
					CollectDescriptions(column, descriptions, fieldPrefix, path + ".");
					index++;
					fieldPrefix = prefix + "fields_" + index + "_";
				}
			}
		}

		/// <summary>
		/// Returns maxLength, precision and scale in that order; WriteColumn reads them at indexes
		/// 0, 1 and 2.
		/// </summary>
		private string[] GetColumnSizes(ConfigRecord column, string prefix)
		{
			string maxLength = StringUtils.BP(column.qV(prefix + "maxLength"), "");
			string precision = StringUtils.BP(column.qV(prefix + "precision"), "");
			string scale = StringUtils.BP(column.qV(prefix + "scale"), "");
			return new string[]
			{
				StringUtils.BP(maxLength, null),
				StringUtils.BP(precision, null),
				StringUtils.BP(scale, null)
			};
		}

		/// <summary>
		/// Writes the rows for the table named by the id fields. Table-level facts (partitioning,
		/// primary keys and the filter requirement) are read from the first schema record. Foreign
		/// keys are gathered from all records before any column is written, so every column can
		/// look its reference up. An early return for views also skips the ingestion-time
		/// pseudo-columns at the end.
		/// </summary>
		private void WriteTableSchema()
		{
			bool refreshViewSchemas = StringUtils.Bv(arguments.qV("RefreshViewSchemas"), true);
			arguments.dV("DataProjectId", projectId);
			arguments.dV("DatasetId", datasetId);
			if (StringUtils.Bv(arguments.qV("SupportCaseSensitiveTables"), false))
			{
				// With SupportCaseSensitiveTables, the TableId sent to the schema request is the
				// other:originalname of the identity from DbTypeMapper.F rather than tableId
				// itself.
				TableIdentity identity = DbTypeMapper.F((ConnectionSettings)context.qM("connection"), projectId, datasetId, tableId, true, false);
				arguments.dV("TableId", identity.iK("other:originalname"));
			}
			else
			{
				arguments.dV("TableId", tableId);
			}

			ConfigRecord[] columns = context.dP(new GetTableSchemaOperation(), arguments);
			// No schema records means no rows at all for this table.
			if (columns.Length == 0)
			{
				return;
			}

			ConfigRecord table = columns[0];
			string partitionType = table.qV("TimePartitionType");
			string partitionField = table.qV("TimePartitionField");
			// Ingestion-time partitioning means a TimePartitionType with a TimePartitionField that
			// passes bJ; only then are _PARTITIONDATE and _PARTITIONTIME appended after the real
			// columns.
			bool ingestionPartitioned = !StringUtils.bJ(partitionType) && StringUtils.bJ(partitionField);
			string rangePartitionField = table.qV("RangePartitionField");
			string[] primaryKeys = StringUtils.kT(table, "PrimaryKeyCols");
			bool filterRequired = StringUtils.Bv(table.qV("FilterRequired"), false);
			string[] keyColumns = tableKeys.b(projectId, datasetId, tableId);
			NameMap<string, string> primaryKeyMap = new NameMap<string, string>();
			NameMap<string, string> references = new NameMap<string, string>();
			for (int i = 0; i < primaryKeys.Length; i++)
			{
				primaryKeyMap.X(primaryKeys[i], "true");
			}

			string tableType = null;
			foreach (ConfigRecord column in columns)
			{
				string refProject = column.qV("ForeignKeyRefTableProjectId");
				string refDataset = column.qV("ForeignKeyRefTableDatasetId");
				string refTable = column.qV("ForeignKeyRefTableTableId");
				string[] referencing = StringUtils.kT(column, "ForeignKeyColumnRefsReferencing");
				string[] referenced = StringUtils.kT(column, "ForeignKeyColumnRefsReferenced");
				for (int i = 0; i < referencing.Length; i++)
				{
					// Example: referencing cust_id, referenced id and referenced table p.d.t give
					// cust_id the References value "[p].[d].[t].[id]".
					references.X(referencing[i], "[" + refProject + "].[" + refDataset + "].[" + refTable + "].[" + referenced[i] + "]");
				}
			}

			foreach (ConfigRecord column in columns)
			{
				string name = StringUtils.BP(column.qV("Name"), "");
				string type = StringUtils.BP(column.qV("Type"), "");
				if (StringUtils.bJ(name) || StringUtils.bJ(type))
				{
					// Columns whose name or type passes bJ produce no row.
					continue;
				}
				string mode = StringUtils.BP(column.qV("mode"), "");
				string description = StringUtils.BP(column.qV("description"), "");
				string policyTags = StringUtils.BP(column.qV("policytags_names"), "");
				// tableType keeps the value from the last column read, and that value is what the
				// ingestion pseudo-columns receive.
				tableType = StringUtils.BP(column.qV("Table_Type"), "");
				if (BigQueryCommand.IsViewType(tableType, null))
				{
					bool useLegacySql = StringUtils.Bv(arguments.qV("UseLegacySQL"), false);
					bool legacyView = StringUtils.Bv(column.qV("Table_IsLegacyView"), true);
					// Only when the first record's Table_Type is exactly VIEW must the legacy flag
					// match Table_IsLegacyView (default true). Other view types are dropped
					// whenever legacy SQL is on. A return here writes nothing further for the
					// table.
					if ("VIEW".Equals(columns[0].qV("Table_Type")))
					{
						if (useLegacySql != legacyView)
						{
							return;
						}
					}
					else if (useLegacySql)
					{
						return;
					}
					if (refreshViewSchemas)
					{
						// With RefreshViewSchemas (default true), WriteViewSchema describes the
						// whole view and the loop ends; otherwise the view's columns go on through
						// the table path.
						WriteViewSchema(keyColumns, columns, tableType);
						return;
					}
				}

				// A record is expanded only when FlattenObjects is on and, if its mode is
				// repeated, UnnestArrays is on too. Other records, repeated ones included, are
				// written as a single column.
				bool expandRecord = flattenObjects && (unnestArrays || !StringHelper.I(mode, "repeated")) && StringHelper.I(type, "Record");
				if (expandRecord)
				{
					bool isArray = IsArrayAncestor(true, mode, type);
					if (isArray)
					{
						PushArrayAncestor(name);
					}
					// Nested fields are written as aggregate, and as array children when this
					// record's mode is repeated.
					WriteNestedFields(column, "", name, true, StringHelper.I(mode, "repeated"), tableType, keyColumns);
					if (isArray)
					{
						PopArrayAncestor(name);
					}
				}
				else
				{
					// Partition values are set before WriteColumn so that they precede this
					// column's YF call. For a range partition, start, end and interval are read
					// from this column's own record.
					if (name.Equals(partitionField))
					{
						context.BZ("other:partitionFilterReq", filterRequired ? "true" : "false");
						context.BZ("other:partitionKind", "DATE");
						context.BZ("other:partitionResolution", partitionType);
					}
					else if (name.Equals(rangePartitionField))
					{
						context.BZ("other:partitionFilterReq", filterRequired ? "true" : "false");
						context.BZ("other:partitionKind", "RANGE");
						context.BZ("other:partitionRangeMin", column.qV("RangePartitionStart"));
						context.BZ("other:partitionRangeMax", column.qV("RangePartitionEnd"));
						context.BZ("other:partitionRangeInterval", column.qV("RangePartitionInterval"));
					}
					bool isArray = IsArrayAncestor(false, mode, type);
					if (isArray)
					{
						PushArrayAncestor(name);
					}
					if (!StringUtils.bJ(policyTags))
					{
						context.BZ("other:policytags", policyTags);
					}
					if (!StringUtils.bJ(column.qV("rangeelementtype_type")))
					{
						context.BZ("other:rangetype", column.qV("rangeelementtype_type"));
					}
					string nestedSchema = StringHelper.I(mode, "repeated") ? BuildNestedSchema(column, "", name) : null;
					// A column is a key if it is listed in PrimaryKeyCols or in the table key
					// columns; References stays whatever the map holds for the name, from the
					// foreign-key pass above.
					WriteColumn(name, type, GetColumnSizes(column, ""), mode, description, primaryKeyMap.X(name) != null || StringUtils.BE(keyColumns, name) != -1, references.X(name), false, false, nestedSchema, false, tableType);
					if (isArray)
					{
						PopArrayAncestor(name);
					}
				}
			}

			if (!ingestionPartitioned)
			{
				return;
			}
			bool hidePartitionColumns = StringUtils.Bv(arguments.qV("HidePartitionColumns"), false);
			if (hidePartitionColumns)
			{
				// With HidePartitionColumns, IsPseudoColumn is set ahead of _PARTITIONDATE and
				// other:ispseudocolumn ahead of _PARTITIONTIME.
				context.BZ("IsPseudoColumn", "true");
			}
			// Both pseudo-columns are read-only. The partition kind, filter and resolution values
			// are set between the two WriteColumn calls, so they precede only _PARTITIONTIME's YF
			// call.
			WriteColumn("_PARTITIONDATE", "DATE", null, "", "Field used for ingestion-time partitioning", false, null, true, false, null, false, tableType);
			context.BZ("other:partitionKind", "INGESTION");
			context.BZ("other:partitionFilterReq", filterRequired ? "true" : "false");
			context.BZ("other:partitionResolution", partitionType);
			if (hidePartitionColumns)
			{
				context.BZ("other:ispseudocolumn", "true");
			}
			WriteColumn("_PARTITIONTIME", "TIMESTAMP", null, "", "Field used for ingestion-time partitioning", false, null, true, false, "", false, tableType);
		}

		/// <summary>
		/// Walks a record's fields with the same fields_ / fields_i_ prefix scheme as
		/// CollectDescriptions and writes each non-expanded field as parent.child. Records recurse
		/// when they are not repeated or when UnnestArrays is on, without the FlattenObjects check
		/// made at top level. isArrayChild stays true below any repeated record. Keys are matched
		/// against keyColumns with Bw, using the dotted path.
		/// </summary>
		private void WriteNestedFields(ConfigRecord column, string prefix, string parentPath, bool isAggregate, bool isArrayChild, string tableType, string[] keyColumns)
		{
			int index = 0;
			string fieldPrefix = prefix + "fields_";
			while (!StringUtils.bJ(column.qV(fieldPrefix + "type")))
			{
				string type = column.qV(fieldPrefix + "type");
				string path = parentPath + "." + StringUtils.BP(column.qV(fieldPrefix + "name"), "");
				string mode = StringUtils.BP(column.qV(fieldPrefix + "mode"), "");
				string description = StringUtils.BP(column.qV(fieldPrefix + "description"), "");
				string policyTags = StringUtils.BP(column.qV(fieldPrefix + "policytags_names"), "");
				bool expandRecord = (unnestArrays || !StringHelper.I(mode, "repeated")) && StringHelper.I(type, "Record");
				if (expandRecord)
				{
					bool isArray = IsArrayAncestor(true, mode, type);
					if (isArray)
					{
						// Each push is matched by a pop with the same path after the recursion, so
						// arrayAncestors is back to its prior length for the next field.
						PushArrayAncestor(path);
					}
					WriteNestedFields(column, fieldPrefix, path, isAggregate, isArrayChild || StringHelper.I(mode, "repeated"), tableType, keyColumns);
					if (isArray)
					{
						PopArrayAncestor(path);
					}
				}
				else
				{
					bool isArray = IsArrayAncestor(false, mode, type);
					if (isArray)
					{
						PushArrayAncestor(path);
					}
					if (!StringUtils.bJ(policyTags))
					{
						context.BZ("other:policytags", policyTags);
					}
					string nestedSchema = StringHelper.I(mode, "repeated") ? BuildNestedSchema(column, fieldPrefix, path) : null;
					WriteColumn(path, type, GetColumnSizes(column, fieldPrefix), mode, description, StringUtils.Bw(keyColumns, path) != -1, null, false, isAggregate, nestedSchema, isArrayChild, tableType);
					if (isArray)
					{
						PopArrayAncestor(path);
					}
				}
				index++;
				fieldPrefix = prefix + "fields_" + index + "_";
			}
		}

		/// <summary>
		/// Encodes a repeated column and its fields as ';'-terminated triples of type, path and a
		/// flag that is true only on REPEATED entries. Example: items with fields sku STRING and
		/// qty INT64 gives "REPEATED,items,true;STRING,items.sku,false;INT64,items.qty,false;".
		/// Repeated record fields recurse and add their own REPEATED triple, and a repeated scalar
		/// with no fields yields just "REPEATED,tags,true;".
		/// </summary>
		private string BuildNestedSchema(ConfigRecord column, string prefix, string path)
		{
			string schema = "REPEATED," + path + ",true;";
			int index = 0;
			string fieldPrefix = prefix + "fields_";
			while (!StringUtils.bJ(column.qV(fieldPrefix + "type")))
			{
				string type = column.qV(fieldPrefix + "type");
				string childPath = path + "." + StringUtils.BP(column.qV(fieldPrefix + "name"), "");
				string mode = StringUtils.BP(column.qV(fieldPrefix + "mode"), "");
				if (StringHelper.I(mode, "repeated") && StringHelper.I(type, "Record"))
				{
					schema += BuildNestedSchema(column, fieldPrefix, childPath);
				}
				else
				{
					schema = schema + type + "," + childPath + ",false;";
				}
				index++;
				fieldPrefix = prefix + "fields_" + index + "_";
			}
			return schema;
		}

		/// <summary>
		/// Sets every metadata value of one column row on the context and finishes with
		/// context.YF(). Extras such as partition or policy-tag values must be set by callers
		/// before this call.
		/// </summary>
		private void WriteColumn(string columnName, string dataType, string[] sizes, string mode, string description, bool isKey, string references, bool isReadOnly, bool isAggregate, string nestedSchema, bool isArrayChild, string tableType)
		{
			context.BZ("ColumnName", columnName);
			context.BZ("TableName", tableName);
			context.BZ("IsKey", isKey ? "true" : "false");
			context.BZ("References", references);
			context.BZ("other:dataType", dataType);
			context.BZ("other:mode", mode);
			context.BZ("other:aggregate", StringUtils.hl(isAggregate));
			context.BZ("other:nestedschema", nestedSchema);
			context.BZ("other:arraychild", StringUtils.hl(isArrayChild));
			// Substring(1) drops the first character, the ';' that PushArrayAncestor places before
			// each path.
			if (arrayAncestors.p() > 0)
			{
				context.BZ("other:arrayAncestors", arrayAncestors.ToString().Substring(1));
			}
			context.BZ("other:tableType", tableType);
			QueryResponseHandler.SetDataTypeMetadata(context.Yu(), dataType, mode, unnestArrays);
			bool supportUnboundedColumns = StringUtils.Bv(arguments.qV("SupportUnboundedColumns"), false);
			if (sizes != null)
			{
				// An empty maxLength on STRING or BYTES counts as unbounded only with
				// SupportUnboundedColumns, giving int.MaxValue.
				if (StringUtils.bJ(sizes[0]) && supportUnboundedColumns && (dataType.Equals("STRING") || dataType.Equals("BYTES")))
				{
					context.BZ("ColumnSize", int.MaxValue.ToString());
				}
				else if (sizes[0] != null)
				{
					// Sizes are parsed as long and capped; for example, maxLength 3000000000 is
					// stored as 2147483647. The cap is written back into the caller's array.
					if (long.Parse(sizes[0]) > int.MaxValue)
					{
						sizes[0] = int.MaxValue.ToString();
					}
					context.BZ("ColumnSize", sizes[0]);
				}
				if (sizes[1] != null)
				{
					context.BZ("NumericPrecision", sizes[1]);
					// When precision is present without scale, the scale defaults to 0.
					if (sizes[2] != null)
					{
						context.BZ("NumericScale", sizes[2]);
					}
					else
					{
						context.BZ("NumericScale", "0");
					}
				}
			}
			// Only a mode that StringHelper.I matches to Required yields a non-nullable column;
			// every other mode, including an empty one, comes out nullable.
			if (StringHelper.I(mode, "Required"))
			{
				context.BZ("IsRequired", "true");
				context.BZ("IsNullable", "false");
			}
			else
			{
				context.BZ("IsRequired", "false");
				context.BZ("IsNullable", "true");
			}
			// bool.ToString() yields True or False, capitalised, unlike the other flags set here.
			context.BZ("IsReadOnly", isReadOnly.ToString());
			context.BZ("Description", description);
			if (!StringUtils.bJ(datasetId))
			{
				context.BZ("BaseSchemaName", datasetId);
				context.BZ("SchemaName", datasetId);
			}
			if (!StringUtils.bJ(projectId))
			{
				context.BZ("BaseCatalogName", projectId);
				context.BZ("CatalogName", projectId);
			}
			context.YF();
		}

		/// <summary>
		/// Decides whether a column joins arrayAncestors. An expanded record must be a repeated
		/// record, while for anything written as a column, a repeated mode is enough.
		/// </summary>
		private bool IsArrayAncestor(bool isRecord, string mode, string type)
		{
			if (isRecord)
			{
				return StringHelper.I(mode, "repeated") && StringHelper.I(type, "record");
			}
			return StringHelper.I(mode, "repeated");
		}

		private void PushArrayAncestor(string path)
		{
			arrayAncestors.YH(";").YH(path);
		}

		private void PopArrayAncestor(string path)
		{
			// Subtracts path.Length + 1, the separator plus the path handed to YH by
			// PushArrayAncestor; for items.tags that is 11. Pops must mirror pushes in reverse
			// order.
			arrayAncestors.m(arrayAncestors.p() - (path.Length + 1));
		}

		/// <summary>
		/// Entry point: resolves the filters, lists any open level and writes each table's columns.
		/// CatalogName and SchemaName on the context win over DataProjectId and DatasetId, and
		/// SplitTableName then returns the project, dataset and table to use from those and
		/// TableName. A filled level is used as given, and an empty one is enumerated through
		/// ListProjects, ListDatasets or ListTables.
		/// </summary>
		public void GenerateSchema(ConnectionContext connectionContext)
		{
			context = connectionContext;
			arguments = BigQueryCommand.CreateArguments(connectionContext, true);
			// When DbTypeMapper.c gives false, projects and datasets that StringUtils.BY matches
			// against the fixed names below are skipped.
			bool includeInternal = DbTypeMapper.c(context);
			BigQueryCommand.ApplyDefaults(arguments, null, null);
			tableKeys = BigQueryCommand.BuildTableKey(arguments);
			string unnestMode = StringUtils.ho(StringUtils.BP(arguments.qV("UnnestArrays"), "none"));
			unnestArrays = !unnestMode.Equals("none");
			arrayAncestors = new IndentBuilder();
			string projectFilter = arguments.qV("DataProjectId");
			string datasetFilter = arguments.qV("DatasetId");
			if (!StringUtils.bJ(connectionContext.qd("CatalogName")))
			{
				projectFilter = connectionContext.qd("CatalogName");
			}
			if (!StringUtils.bJ(connectionContext.qd("SchemaName")))
			{
				datasetFilter = connectionContext.qd("SchemaName");
			}
			// useLegacySQL here defaults to true, while WriteTableSchema and WriteViewSchema read
			// UseLegacySQL with a default of false.
			bool useLegacySql = StringUtils.Bv(arguments.qV("useLegacySQL"), true);
			flattenObjects = StringUtils.Bv(arguments.qV("FlattenObjects"), true);
			string requestedTable = arguments.qV("TableName");
			string[] parts = QueryResponseHandler.SplitTableName(projectFilter, datasetFilter, requestedTable, useLegacySql);
			projectFilter = parts[0];
			datasetFilter = parts[1];
			string tableFilter = parts[2];

			ConditionBatch<string> projects = new ConditionBatch<string>();
			if (!StringUtils.bJ(projectFilter))
			{
				projects.Add(projectFilter);
			}
			else
			{
				SetCursor<NamedItem> projectItems = BigQueryCommand.ListProjects(context, arguments).N();
				try
				{
					while (projectItems.MoveNext())
					{
						projects.Add(projectItems.Current.Id);
					}
				}
				finally
				{
					if (projectItems != null)
					{
						((IDisposable)projectItems).Dispose();
					}
				}
			}

			SetCursor<string> projectCursor = projects.N();
			try
			{
				while (projectCursor.MoveNext())
				{
					string project = projectCursor.Current;
					if (!includeInternal && StringUtils.BY(project, "EvdeFen"))
					{
						continue;
					}

					ConditionBatch<string> datasets = new ConditionBatch<string>();
					if (!StringUtils.bJ(datasetFilter))
					{
						datasets.Add(datasetFilter);
					}
					else
					{
						SetCursor<NamedItem> datasetItems = BigQueryCommand.ListDatasets(context, arguments, project).N();
						try
						{
							while (datasetItems.MoveNext())
							{
								datasets.Add(datasetItems.Current.Id);
							}
						}
						finally
						{
							if (datasetItems != null)
							{
								((IDisposable)datasetItems).Dispose();
							}
						}
					}

					SetCursor<string> datasetCursor = datasets.N();
					try
					{
						while (datasetCursor.MoveNext())
						{
							string dataset = datasetCursor.Current;
							if (!includeInternal && StringUtils.BY(dataset, "Google BigQuery"))
							{
								continue;
							}

							ConditionBatch<string> tables = new ConditionBatch<string>();
							if (!StringUtils.bJ(tableFilter))
							{
								tables.Add(tableFilter);
							}
							else
							{
								SetCursor<NamedItem> tableItems = BigQueryCommand.ListTables(context, arguments, project, dataset, true, true).N();
								try
								{
									while (tableItems.MoveNext())
									{
										tables.Add(tableItems.Current.Id);
									}
								}
								finally
								{
									if (tableItems != null)
									{
										((IDisposable)tableItems).Dispose();
									}
								}
							}

							SetCursor<string> tableCursor = tables.N();
							try
							{
								while (tableCursor.MoveNext())
								{
									string table = tableCursor.Current;
									projectId = project;
									datasetId = dataset;
									tableId = table;
									// Rows carry the requested TableName as given when one was
									// supplied, and the listed table id otherwise.
									tableName = StringUtils.bJ(requestedTable) ? table : requestedTable;
									arrayAncestors.m(0);
									WriteTableSchema();
								}
							}
							finally
							{
								if (tableCursor != null)
								{
									((IDisposable)tableCursor).Dispose();
								}
							}
						}
					}
					finally
					{
						if (datasetCursor != null)
						{
							((IDisposable)datasetCursor).Dispose();
						}
					}
				}
			}
			finally
			{
				if (projectCursor != null)
				{
					((IDisposable)projectCursor).Dispose();
				}
			}
		}
	}
}
