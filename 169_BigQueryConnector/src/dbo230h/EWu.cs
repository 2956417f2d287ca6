/*
 * Emits one column entry per field of every selected table, passing name, type, mode, key and
 * reference, sizes, nullability and partition values to Dx and closing each entry with ap. ro
 * resolves the project, dataset and table filters, fills in any missing level through Exu.N, Exu.P
 * or Exu.E, and stores the ids of each table in fields before calling AddTableColumns. That method
 * fetches field rows through Dp with an EEf and either hands a view to AddViewColumns or walks the
 * rows, using AddRecordFields for record sub-fields. PushAncestor and PopAncestor grow and shrink
 * arrayAncestors around every repeated field.
 */
using System;

namespace dbo230h
{
	/// <summary>
	/// Summary description for GoogleBigQueryViewSchemaProvider.
	/// </summary>
	internal class EWu : RO
	{
		public EWu()
		{
		}
		public string Sp()
		{
			string result;
			result = "";
			return result;
		}
		public void ro(hmx handler)
		{
			this.handler = handler;
			this.settings = Exu.B(handler, true);
			bool includeAll;
			includeAll = jD.Tn(handler);
			Exu.I(this.settings, null, null);
			// The settings, the handler and the Exu.T key provider are kept in fields because
			// AddTableColumns and AddColumn read them for every table.
			this.keyProvider = Exu.T(this.settings);
			string unnest;
			// UnnestArrays defaults to "none" and is lower-cased before the comparison. For
			// example, "Full" turns unnesting on, while "NONE" leaves it off.
			unnest = aa.PJ(this.settings.Ca("UnnestArrays"), "none").ToLower();
			this.unnestArrays = !unnest.Equals("none");
			this.arrayAncestors = new KKl();
			string projectFilter;
			projectFilter = this.settings.Ca("DataProjectId");
			string datasetFilter;
			datasetFilter = this.settings.Ca("DatasetId");
			if (!aa.SZ(handler.Cq("CatalogName")))
			{
				projectFilter = handler.Cq("CatalogName");
			}
			if (!aa.SZ(handler.Cq("SchemaName")))
			{
				datasetFilter = handler.Cq("SchemaName");
			}
			bool useLegacySql;
			// Here aa.Pg uses true as the default. The flag goes only into EKh.A, whose three
			// returned parts become the project, dataset and table filters.
			useLegacySql = aa.Pg(this.settings.Ca("useLegacySQL"), true);
			this.flattenObjects = aa.Pg(this.settings.Ca("FlattenObjects"), true);
			string tableName;
			tableName = this.settings.Ca("TableName");
			string[] parts;
			parts = EKh.A(projectFilter, datasetFilter, tableName, useLegacySql);
			projectFilter = parts[0];
			datasetFilter = parts[1];
			string tableFilter;
			tableFilter = parts[2];
			SlR<string> projects;
			projects = new SlR<string>();
			if (!aa.SZ(projectFilter))
			{
				projects.Add(projectFilter);
			}
			else
			{
				KKh<ExC> projectItems;
				projectItems = Exu.N(handler, this.settings).R();
				try
				{
					while (projectItems.MoveNext())
					{
						ExC projectItem;
						projectItem = projectItems.Current;
						projects.Add(projectItem.P);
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
			KKh<string> projectNames;
			projectNames = projects.R();
			try
			{
				while (projectNames.MoveNext())
				{
					string project;
					project = projectNames.Current;
					// Unless jD.Tn holds, a project matching "EvdeFen" and, further down, a
					// dataset matching "Google BigQuery" under aa.PV are skipped.
					if (!includeAll && aa.PV(project, "EvdeFen"))
					{
						continue;
					}
					SlR<string> datasets;
					datasets = new SlR<string>();
					if (!aa.SZ(datasetFilter))
					{
						datasets.Add(datasetFilter);
					}
					else
					{
						KKh<ExC> datasetItems;
						datasetItems = Exu.P(handler, this.settings, project).R();
						try
						{
							while (datasetItems.MoveNext())
							{
								ExC datasetItem;
								datasetItem = datasetItems.Current;
								datasets.Add(datasetItem.P);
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
					KKh<string> datasetNames;
					datasetNames = datasets.R();
					try
					{
						while (datasetNames.MoveNext())
						{
							string dataset;
							dataset = datasetNames.Current;
							if (!includeAll && aa.PV(dataset, "Google BigQuery"))
							{
								continue;
							}
							SlR<string> tables;
							tables = new SlR<string>();
							// A table filter narrows the list to one name. Otherwise Exu.E
							// supplies every table and view of the dataset.
							if (!aa.SZ(tableFilter))
							{
								tables.Add(tableFilter);
							}
							else
							{
								KKh<ExC> tableItems;
								tableItems = Exu.E(handler, this.settings, project, dataset, true, true).R();
								try
								{
									while (tableItems.MoveNext())
									{
										ExC tableItem;
										tableItem = tableItems.Current;
										tables.Add(tableItem.P);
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
							KKh<string> tableNames;
							tableNames = tables.R();
							try
							{
								while (tableNames.MoveNext())
								{
									string table;
									table = tableNames.Current;
									// When no TableName is configured, each table is reported
									// under its own name.
									string reportedName;
									reportedName = tableName;
									if (aa.SZ(reportedName))
									{
										reportedName = table;
									}
									// AddTableColumns and AddColumn read these fields as their
									// context. arrayAncestors is passed to Y(0) before each table.
									this.projectId = project;
									this.datasetId = dataset;
									this.tableId = table;
									this.tableName = reportedName;
									this.arrayAncestors.Y(0);
									this.AddTableColumns();
								}
							}
							finally
							{
								if (tableNames != null)
								{
									((IDisposable)tableNames).Dispose();
								}
							}
						}
					}
					finally
					{
						if (datasetNames != null)
						{
							((IDisposable)datasetNames).Dispose();
						}
					}
				}
			}
			finally
			{
				if (projectNames != null)
				{
					((IDisposable)projectNames).Dispose();
				}
			}
		}
		/// <summary>
		/// Reads a view's columns by storing a LIMIT 0 SELECT * in settings under Query and running
		/// it through Dp with an EEq. The SELECT uses bracket quoting [project:dataset.table] when
		/// UseLegacySQL is on and backtick quoting otherwise. Descriptions come first from
		/// CollectDescriptions, keyed by dotted path, and a column with no match gets a fixed note.
		/// Each column goes to AddColumn as read-only and is flagged aggregate when its name
		/// contains a dot.
		/// </summary>
		private void AddViewColumns(string[] keyColumns, Kqf[] fields, string tableType)
		{
			bool useLegacySql;
			useLegacySql = aa.Pg(this.settings.Ca("UseLegacySQL"), false);
			if (useLegacySql)
			{
				this.settings.nD("Query", "SELECT * FROM [" + this.projectId + ":" + this.datasetId + "." + this.tableId + "] LIMIT 0");
			}
			else
			{
				this.settings.nD("Query", "SELECT * FROM `" + this.projectId + "`.`" + this.datasetId + "`.`" + this.tableId + "` LIMIT 0");
			}
			hlD<string, string> descriptions;
			descriptions = new hlD<string, string>();
			Kqf[] array = fields;
			for (int i = 0; i < array.Length; ++i)
			{
				Kqf field;
				field = array[i];
				this.CollectDescriptions(field, descriptions, "", "");
			}
			Kqf[] columns;
			columns = this.handler.Dp(new EEq(), this.settings);
			array = columns;
			for (int i = 0; i < array.Length; ++i)
			{
				Kqf col;
				col = array[i];
				string columnName;
				columnName = col.Ca("ColumnName");
				string mode;
				mode = col.Ca("other:mode");
				string description;
				description = "This view schema was generated from RefreshViewSchemas";
				if (descriptions.ContainsKey(columnName))
				{
					description = descriptions.k(columnName);
				}
				string nestedSchema;
				nestedSchema = (KKa.O(mode, "repeated") ? this.GetNestedSchema(col, "", columnName) : null);
				// The three-null size array leaves NumericPrecision unwritten for view columns.
				this.AddColumn(columnName, col.Ca("other:dataType"), new string[3], mode, description, aa.Pc(keyColumns, columnName) != -1, null, true, columnName.Contains("."), nestedSchema, false, tableType);
			}
		}
		/// <summary>
		/// Records a field's description under parentPath + name. For a Record, it recurses into
		/// the sub-fields found under "fields_", then "fields_1_", "fields_2_" and so on, stopping
		/// at the first index that has no type. For example, a record "addr" with a sub-field
		/// "city" stores the keys "addr" and "addr.city".
		/// </summary>
		private void CollectDescriptions(Kqf row, hlD<string, string> descriptions, string prefix, string parentPath)
		{
			string name;
			name = aa.PJ(row.Ca(prefix + "Name"), "");
			if (aa.SZ(name))
			{
				return;
			}
			string type;
			type = aa.PJ(row.Ca(prefix + "Type"), "");
			
			string description;
			description = aa.PJ(row.Ca(prefix + "description"), "");
			string key;
			key = parentPath + name;
			descriptions.k(key, description);
			if (KKa.O(type, "Record"))
			{
				int index;
				index = 0;
				string fieldPrefix;
				fieldPrefix = prefix + "fields_";
				while (!aa.SZ(row.Ca(fieldPrefix + "type")))
				{
					this.CollectDescriptions(row, descriptions, fieldPrefix, key + ".");
					index = index + 1;
					fieldPrefix = prefix + "fields_" + index + "_";
				}
			}
		}
		/// <summary>
		/// The slots hold maxLength, precision and scale under the prefix, in the order AddColumn
		/// reads them as ColumnSize, NumericPrecision and NumericScale.
		/// </summary>
		private string[] GetColumnSizes(Kqf row, string prefix)
		{
			string maxLen;
			maxLen = aa.PJ(row.Ca(prefix + "maxLength"), "");
			string prec;
			prec = aa.PJ(row.Ca(prefix + "precision"), "");
			string scale;
			scale = aa.PJ(row.Ca(prefix + "scale"), "");
			string[] result;
			result = new string[3] { aa.PJ(maxLen, null), aa.PJ(prec, null), aa.PJ(scale, null) };
			return result;
		}
		/// <summary>
		/// Writes the stored ids into settings and fetches the table's field rows through Dp with
		/// an EEf, returning with nothing emitted when no rows come back. The first row also
		/// carries table-level values: time and range partitioning, PrimaryKeyCols and
		/// FilterRequired.
		/// </summary>
		private void AddTableColumns()
		{
			bool refreshViewSchemas;
			refreshViewSchemas = aa.Pg(this.settings.Ca("RefreshViewSchemas"), true);
			this.settings.nD("DataProjectId", this.projectId);
			this.settings.nD("DatasetId", this.datasetId);
			this.settings.nD("TableId", this.tableId);
			Kqf[] rows;
			rows = this.handler.Dp(new EEf(), this.settings);
			if (rows.Length == 0)
			{
				return;
			}
			Kqf first;
			first = rows[0];
			string partitionType;
			partitionType = first.Ca("TimePartitionType");
			string partitionField;
			partitionField = first.Ca("TimePartitionField");
			bool ingestionPartitioned;
			// Ingestion partitioning applies when a partition type is set but no partition field
			// is. For example, type DAY with no field adds the _PARTITIONDATE and _PARTITIONTIME
			// columns after all real fields.
			ingestionPartitioned = !aa.SZ(partitionType) && aa.SZ(partitionField);
			string rangePartitionField;
			rangePartitionField = first.Ca("RangePartitionField");
			string[] primaryKeyCols;
			primaryKeyCols = aa.RJ(first, "PrimaryKeyCols");
			bool filterRequired;
			filterRequired = aa.Pg(first.Ca("FilterRequired"), false);
			string[] keyColumns;
			// A field counts as a key if PrimaryKeyCols on the first row lists it or keyProvider.X
			// returns it.
			keyColumns = this.keyProvider.X(this.projectId, this.datasetId, this.tableId);
			hlD<string, string> primaryKeys;
			primaryKeys = new hlD<string, string>();
			hlD<string, string> references;
			references = new hlD<string, string>();
			for (int i = 0; i < primaryKeyCols.Length; ++i)
			{
				primaryKeys.k(primaryKeyCols[i], "true");
			}
			string tableType;
			tableType = null;
			// The first pass over all rows maps each referencing column to
			// "[project].[dataset].[table].[column]" of its target. The two ForeignKeyColumnRefs
			// arrays are paired by index.
			Kqf[] array = rows;
			for (int i = 0; i < array.Length; ++i)
			{
				Kqf row;
				row = array[i];
				string refProject;
				refProject = row.Ca("ForeignKeyRefTableProjectId");
				string refDataset;
				refDataset = row.Ca("ForeignKeyRefTableDatasetId");
				string refTable;
				refTable = row.Ca("ForeignKeyRefTableTableId");
				string[] referencing;
				referencing = aa.RJ(row, "ForeignKeyColumnRefsReferencing");
				string[] referenced;
				referenced = aa.RJ(row, "ForeignKeyColumnRefsReferenced");
				for (int k = 0; k < referencing.Length; ++k)
				{
					references.k(referencing[k], "[" + refProject + "].[" + refDataset + "].[" + refTable + "].[" + referenced[k] + "]");
				}
			}
			array = rows;
			for (int i = 0; i < array.Length; ++i)
			{
				Kqf row;
				row = array[i];
				string name;
				name = aa.PJ(row.Ca("Name"), "");
				string type;
				type = aa.PJ(row.Ca("Type"), "");
				if (aa.SZ(name) || aa.SZ(type))
				{
					continue;
				}
				string mode;
				mode = aa.PJ(row.Ca("mode"), "");
				string description;
				description = aa.PJ(row.Ca("description"), "");
				string policyTags;
				policyTags = aa.PJ(row.Ca("policytags_names"), "");
				tableType = aa.PJ(row.Ca("Table_Type"), "");
				// For a row that Exu.Q treats as a view, when the first row's Table_Type is
				// exactly "VIEW", the method returns unless Table_IsLegacyView (default true)
				// equals UseLegacySQL (default false). In any other case it returns when
				// UseLegacySQL is on. A kept view goes whole to AddViewColumns when
				// RefreshViewSchemas (default true) is on; otherwise its rows continue through the
				// field walk below.
				if (Exu.Q(tableType, null))
				{
					bool useLegacySql;
					useLegacySql = aa.Pg(this.settings.Ca("UseLegacySQL"), false);
					bool isLegacyView;
					isLegacyView = aa.Pg(row.Ca("Table_IsLegacyView"), true);
					if ("VIEW".Equals(rows[0].Ca("Table_Type")))
					{
						if (useLegacySql != isLegacyView)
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
						this.AddViewColumns(keyColumns, rows, tableType);
						return;
					}
				}
				bool flatten;
				// A Record is split into dotted sub-columns only when FlattenObjects is on and the
				// record is either not repeated or unnesting is on. Any other record is emitted as
				// a single column.
				flatten = this.flattenObjects && (this.unnestArrays || !KKa.O(mode, "repeated")) && KKa.O(type, "Record");
				if (flatten)
				{
					bool isAncestor;
					// A repeated record is pushed for the duration of its nested walk, so every
					// one of its sub-columns carries it in other:arrayAncestors.
					isAncestor = this.IsArrayAncestor(true, mode, type);
					if (isAncestor)
					{
						this.PushAncestor(name);
					}
					this.AddRecordFields(row, "", name, true, KKa.O(mode, "repeated"), tableType, keyColumns);
					if (isAncestor)
					{
						this.PopAncestor(name);
					}
					continue;
				}
				// Partition values are passed to Dx just before this field's AddColumn call, which
				// ends with ap. The time partition field gets kind DATE with the table's
				// resolution, and the range field gets RANGE with its start, end and interval.
				if (name.Equals(partitionField))
				{
					this.handler.Dx("other:partitionFilterReq", filterRequired ? "true" : "false");
					this.handler.Dx("other:partitionKind", "DATE");
					this.handler.Dx("other:partitionResolution", partitionType);
				}
				else if (name.Equals(rangePartitionField))
				{
					this.handler.Dx("other:partitionFilterReq", filterRequired ? "true" : "false");
					this.handler.Dx("other:partitionKind", "RANGE");
					this.handler.Dx("other:partitionRangeMin", row.Ca("RangePartitionStart"));
					this.handler.Dx("other:partitionRangeMax", row.Ca("RangePartitionEnd"));
					this.handler.Dx("other:partitionRangeInterval", row.Ca("RangePartitionInterval"));
				}
				bool isArray;
				// A repeated non-record field pushes its own name, so its other:arrayAncestors
				// value ends with itself.
				isArray = this.IsArrayAncestor(false, mode, type);
				if (isArray)
				{
					this.PushAncestor(name);
				}
				if (!aa.SZ(policyTags))
				{
					this.handler.Dx("other:policytags", policyTags);
				}
				string nestedSchema;
				nestedSchema = (KKa.O(mode, "repeated") ? this.GetNestedSchema(row, "", name) : null);
				bool isKey;
				isKey = primaryKeys.k(name) != null || aa.Pc(keyColumns, name) != -1;
				string reference;
				reference = references.k(name);
				this.AddColumn(name, type, this.GetColumnSizes(row, ""), mode, description, isKey, reference, false, false, nestedSchema, false, tableType);
				if (isArray)
				{
					this.PopAncestor(name);
				}
			}
			if (ingestionPartitioned)
			{
				this.AddColumn("_PARTITIONDATE", "DATE", null, "", "Field used for ingestion-time partitioning", false, null, true, false, null, false, tableType);
				this.handler.Dx("other:partitionKind", "INGESTION");
				this.handler.Dx("other:partitionFilterReq", filterRequired ? "true" : "false");
				this.handler.Dx("other:partitionResolution", partitionType);
				this.AddColumn("_PARTITIONTIME", "TIMESTAMP", null, "", "Field used for ingestion-time partitioning", false, null, true, false, "", false, tableType);
			}
		}
		/// <summary>
		/// Emits the sub-fields of one record under the names parentName.child, reading "fields_",
		/// "fields_1_", and so on after the given prefix until an index has no type. A nested
		/// record recurses with the longer prefix, so the second field two levels down is read as
		/// "fields_fields_1_name". Once any enclosing record is repeated, isArrayChild stays true
		/// for all descendants.
		/// </summary>
		private void AddRecordFields(Kqf row, string prefix, string parentName, bool isAggregate, bool isArrayChild, string tableType, string[] keyColumns)
		{
			int index;
			index = 0;
			string fieldPrefix;
			fieldPrefix = prefix + "fields_";
			while (!aa.SZ(row.Ca(fieldPrefix + "type")))
			{
				string type;
				type = row.Ca(fieldPrefix + "type");
				string name;
				name = parentName + "." + aa.PJ(row.Ca(fieldPrefix + "name"), "");
				string mode;
				mode = aa.PJ(row.Ca(fieldPrefix + "mode"), "");
				string description;
				description = aa.PJ(row.Ca(fieldPrefix + "description"), "");
				string policyTags;
				policyTags = aa.PJ(row.Ca(fieldPrefix + "policytags_names"), "");
				bool flatten;
				flatten = (this.unnestArrays || !KKa.O(mode, "repeated")) && KKa.O(type, "Record");
				if (flatten)
				{
					bool isAncestor;
					isAncestor = this.IsArrayAncestor(true, mode, type);
					if (isAncestor)
					{
						this.PushAncestor(name);
					}
					this.AddRecordFields(row, fieldPrefix, name, isAggregate, isArrayChild || KKa.O(mode, "repeated"), tableType, keyColumns);
					if (isAncestor)
					{
						this.PopAncestor(name);
					}
				}
				else
				{
					bool isArray;
					isArray = this.IsArrayAncestor(false, mode, type);
					if (isArray)
					{
						this.PushAncestor(name);
					}
					if (!aa.SZ(policyTags))
					{
						this.handler.Dx("other:policytags", policyTags);
					}
					string nestedSchema;
					nestedSchema = (KKa.O(mode, "repeated") ? this.GetNestedSchema(row, fieldPrefix, name) : null);
					// Key membership here is checked with aa.PS against keyColumns only, and
					// sub-columns get no reference.
					this.AddColumn(name, type, this.GetColumnSizes(row, fieldPrefix), mode, description, aa.PS(keyColumns, name) != -1, null, false, isAggregate, nestedSchema, isArrayChild, tableType);
					if (isArray)
					{
						this.PopAncestor(name);
					}
				}
				index++;
				fieldPrefix = prefix + "fields_" + index + "_";
			}
		}
		/// <summary>
		/// Builds a ';'-terminated list of type,name,flag entries for a repeated field, starting
		/// with "REPEATED,name,true;". Each sub-field adds "type,name.child,false;", and each
		/// repeated record inlines its own full block. For example, a repeated record "tags"
		/// holding STRING "k" gives "REPEATED,tags,true;STRING,tags.k,false;".
		/// </summary>
		private string GetNestedSchema(Kqf row, string prefix, string name)
		{
			string schema;
			schema = "REPEATED," + name + ",true;";
			int index;
			index = 0;
			string fieldPrefix;
			fieldPrefix = prefix + "fields_";
			while (!aa.SZ(row.Ca(fieldPrefix + "type")))
			{
				string type;
				type = row.Ca(fieldPrefix + "type");
				string fieldName;
				fieldName = name + "." + aa.PJ(row.Ca(fieldPrefix + "name"), "");
				string mode;
				mode = aa.PJ(row.Ca(fieldPrefix + "mode"), "");
				bool isRepeatedRecord;
				isRepeatedRecord = KKa.O(mode, "repeated") && KKa.O(type, "Record");
				if (isRepeatedRecord)
				{
					schema += this.GetNestedSchema(row, fieldPrefix, fieldName);
				}
				else
				{
					schema = schema + type + "," + fieldName + ",false;";
				}
				index++;
				fieldPrefix = prefix + "fields_" + index + "_";
			}
			return schema;
		}
		/// <summary>
		/// Each call passes one column's values to Dx and ends with ap. TableName is the stored
		/// reported name, and catalog and schema values are written only when aa.SZ fails for the
		/// stored ids.
		/// </summary>
		private void AddColumn(string setName, string type, string[] precAndScale, string setMode, string setDescription, bool isKey, string references, bool isReadOnly, bool isAggregate, string setArrayChildren, bool isArrayChild, string setTableType)
		{
			handler.Dx("ColumnName", setName);
			handler.Dx("TableName", this.tableName);
			handler.Dx("IsKey", isKey ? "true" : "false");
			handler.Dx("References", references);
			handler.Dx("other:dataType", type);
			handler.Dx("other:mode", setMode);
			handler.Dx("other:aggregate", aa.Sb(isAggregate));
			handler.Dx("other:nestedschema", setArrayChildren);
			handler.Dx("other:arraychild", aa.Sb(isArrayChild));
			bool supportUnbounded;
			if (this.arrayAncestors.W() > 0)
			{
				// Substring(1) drops the first character of the text, which is the ';' that
				// PushAncestor passes ahead of the first key.
				handler.Dx("other:arrayAncestors", this.arrayAncestors.ToString().Substring(1));
			}
			handler.Dx("other:tableType", setTableType);
			EKh.N(handler.au(), type, setMode, this.unnestArrays);
			supportUnbounded = aa.Pg(this.settings.Ca("SupportUnboundedColumns"), false);
			// With SupportUnboundedColumns on, a STRING or BYTES column whose maxLength passes
			// aa.SZ gets int.MaxValue as its size. A size above int.MaxValue is clamped; for
			// example, "9223372036854775807" becomes "2147483647". A precision without a scale
			// writes NumericScale "0".
			if (precAndScale != null)
			{
				if (aa.SZ(precAndScale[0]) && supportUnbounded && (type.Equals("STRING") || type.Equals("BYTES")))
				{
					handler.Dx("ColumnSize", int.MaxValue.ToString());
				}
				else if (precAndScale[0] != null)
				{
					if (long.Parse(precAndScale[0]) > int.MaxValue)
					{
						precAndScale[0] = int.MaxValue.ToString();
					}
					handler.Dx("ColumnSize", precAndScale[0]);
				}
				if (precAndScale[1] != null)
				{
					handler.Dx("NumericPrecision", precAndScale[1]);
					if (precAndScale[2] != null)
					{
						handler.Dx("NumericScale", precAndScale[2]);
					}
					else
					{
						handler.Dx("NumericScale", "0");
					}
				}
			}
			// Only mode Required under KKa.O makes a column required and non-nullable. Every other
			// mode, including repeated and empty, is nullable.
			if (KKa.O(setMode, "Required"))
			{
				handler.Dx("IsRequired", "true");
				handler.Dx("IsNullable", "false");
			}
			else
			{
				handler.Dx("IsRequired", "false");
				handler.Dx("IsNullable", "true");
			}
			handler.Dx("IsReadOnly", isReadOnly.ToString());
			handler.Dx("Description", setDescription);
			if (!aa.SZ(this.datasetId))
			{
				handler.Dx("BaseSchemaName", this.datasetId);
				handler.Dx("SchemaName", this.datasetId);
			}
			if (!aa.SZ(this.projectId))
			{
				handler.Dx("BaseCatalogName", this.projectId);
				handler.Dx("CatalogName", this.projectId);
			}
			handler.ap();
		}
		private bool IsArrayAncestor(bool isRecord, string mode, string type)
		{
			bool result;
			if (isRecord)
			{
				result = (KKa.O(mode, "repeated") && KKa.O(type, "record"));
			}
			else
			{
				result = KKa.O(mode, "repeated");
			}
			return result;
		}
		private void PushAncestor(string key)
		{
			this.arrayAncestors.at(";").at(key);
		}
		/// <summary>
		/// Passes Y the value W() minus key.Length + 1, the size of the ';' and key that
		/// PushAncestor added. Pushes and pops must therefore pair with the same key in nested
		/// order.
		/// </summary>
		private void PopAncestor(string key)
		{
			this.arrayAncestors.Y(this.arrayAncestors.W() - (key.Length + 1));
		}
		private hmx handler;
		private Kqf settings;
		private Sxv keyProvider;
		private bool unnestArrays;
		private bool flattenObjects;
		private string projectId;
		private string datasetId;
		private string tableId;
		private string tableName;
		private KKl arrayAncestors;
	}
}
