/*
 * Writes one table-listing row per table or view into the ConnectionContext, in one of three modes
 * chosen by GenerateTableMetadata: a single named table, an explicit Tables list, or enumeration
 * of projects and datasets down to WriteTableMetadata. With SupportCaseSensitiveTables, names that
 * collide ignoring case get distinct display names from BuildUniqueNames, IsDuplicateName and
 * NextUniqueName. These share three maps: unique name to original, lowercase name to unique name,
 * and lowercase name to last used counter. Descriptions, when requested, cost one schema request
 * per table through GetTableDescription.
 */
using System;

namespace BigQueryConnector
{
	internal class TableMetadataWriter : IBigQueryActivity
	{
		/// <summary>
		/// Set by GenerateTableMetadata, which sends its rows and requests through it.
		/// </summary>
		public ConnectionContext connection;

		public string GetDescription()
		{
			string b = "";
			return b;
		}

		/// <summary>
		/// Fetches one table's TableDescription, or null when the schema request returns no
		/// records. The ids are set on request rather than on arguments, so these calls leave the
		/// shared arguments' DataProjectId, DatasetId and TableId as they were.
		/// </summary>
		public static string GetTableDescription(ConnectionContext context, ConfigRecord arguments, string projectId, string datasetId, string tableId)
		{
			ConfigRecord request = context.YM();
			StringUtils.Wk(arguments, request, true);
			request.dV("DataProjectId", projectId);
			request.dV("DatasetId", datasetId);
			request.dV("TableId", tableId);
			ConfigRecord[] tables = context.dP(new GetTableSchemaOperation(), request);
			if (tables.Length == 0)
			{
				return null;
			}
			return tables[0].qV("TableDescription");
		}

		/// <summary>
		/// Writes one row per table listed for the dataset, or nothing when BY matches the project
		/// or dataset to the fixed names and DbTypeMapper.c gives false. Catalog and schema come
		/// from each table's tableReference fields, while descriptions are fetched with the
		/// projectId and datasetId parameters.
		/// </summary>
		public static void WriteTableMetadata(ConnectionContext context, ConfigRecord arguments, string projectId, string datasetId, bool includeTables, bool includeViews, bool showDescriptions)
		{
			bool includeInternal = DbTypeMapper.c(context);
			bool isInternal = StringUtils.BY(projectId, "EvdeFen") || StringUtils.BY(datasetId, "Google BigQuery");
			if (!includeInternal && isInternal)
			{
				return;
			}

			ConditionBatch<NamedItem> tables = BigQueryCommand.ListTables(context, arguments, projectId, datasetId, includeTables, includeViews);
			NameMap<string, string> displayNames = new NameMap<string, string>();
			bool caseSensitive = StringUtils.Bv(arguments.qV("SupportCaseSensitiveTables"), false);
			if (caseSensitive)
			{
				// BuildUniqueNames maps unique name to original id; this loop inverts it so each
				// table id can look up its display name.
				NameMap<string, string> uniqueNames = BuildUniqueNames(tables);
				DictionaryCursor names = uniqueNames.J();
				while (names.go())
				{
					string uniqueName = (string)names.gd();
					displayNames.X(uniqueNames.X(uniqueName), uniqueName);
				}
			}

			SetCursor<NamedItem> cursor = tables.N();
			try
			{
				while (cursor.MoveNext())
				{
					NamedItem table = cursor.Current;
					context.BZ("BaseCatalogName", table.Data.qV("tableReference_projectId"));
					context.BZ("CatalogName", table.Data.qV("tableReference_projectId"));
					context.BZ("BaseSchemaName", table.Data.qV("tableReference_datasetId"));
					context.BZ("SchemaName", table.Data.qV("tableReference_datasetId"));
					if (caseSensitive)
					{
						// TableName shows the unique display name, while other:originalname keeps
						// the table's real id.
						context.BZ("TableName", displayNames.X(table.Id));
						context.BZ("other:originalname", table.Id);
					}
					else
					{
						context.BZ("TableName", table.Id);
					}
					bool isView = BigQueryCommand.IsViewType(table.Data.qV("type"), null);
					context.BZ("TableType", isView ? "VIEW" : "TABLE");
					string description = null;
					if (showDescriptions)
					{
						description = StringUtils.BP(GetTableDescription(context, arguments, projectId, datasetId, table.Id), "");
					}
					context.BZ("Description", StringUtils.BP(description, ""));
					context.BZ("other:isview", isView ? "true" : "false");
					context.YF();
				}
			}
			finally
			{
				if (cursor != null)
				{
					((IDisposable)cursor).Dispose();
				}
			}
		}

		/// <summary>
		/// Gives each table a name that is unique ignoring case, and the first-seen table keeps its
		/// own name. Example: tables Sales then sales give Sales (counter for sales = 0) and
		/// sales_1, because NextUniqueName starts above 0 and suffix 1 is free.
		/// </summary>
		private static NameMap<string, string> BuildUniqueNames(ConditionBatch<NamedItem> tables)
		{
			NameMap<string, string> uniqueToOriginal = new NameMap<string, string>();
			NameMap<string, string> lowerToUnique = new NameMap<string, string>();
			NameMap<string, int> counters = new NameMap<string, int>();
			SetCursor<NamedItem> cursor = tables.N();
			try
			{
				while (cursor.MoveNext())
				{
					NamedItem table = cursor.Current;
					string uniqueName = table.Id;
					if (IsDuplicateName(table.Id, uniqueToOriginal, lowerToUnique, counters))
					{
						uniqueName = NextUniqueName(table.Id, lowerToUnique, counters);
					}
					else
					{
						// A counter entry starts at 0 for a name first seen without a clash;
						// NextUniqueName throws for a name that has none.
						counters.X(table.Id.ToLower(), 0);
					}
					uniqueToOriginal.X(uniqueName, table.Id);
					lowerToUnique.X(uniqueName.ToLower(), uniqueName);
				}
			}
			finally
			{
				if (cursor != null)
				{
					((IDisposable)cursor).Dispose();
				}
			}
			return uniqueToOriginal;
		}

		/// <summary>
		/// Returns whether name clashes, ignoring case, with a unique name already assigned. A name
		/// with an underscore suffix passing StringUtils.hf, whose base is already known, may take
		/// over a generated name. If the stored original differs from name per BY, that earlier
		/// table is moved to a fresh name and false is returned, so name keeps its own spelling.
		/// </summary>
		private static bool IsDuplicateName(string name, NameMap<string, string> uniqueToOriginal, NameMap<string, string> lowerToUnique, NameMap<string, int> counters)
		{
			string lowerName = name.ToLower();
			if (lowerName.LastIndexOf('_') <= 0)
			{
				return lowerToUnique.ContainsKey(lowerName);
			}
			string baseName = StringHelper.m(lowerName, 0, lowerName.LastIndexOf('_'));
			if (!StringUtils.bJ(baseName) && lowerToUnique.ContainsKey(baseName))
			{
				string suffix = StringHelper.m(lowerName, lowerName.LastIndexOf('_') + 1);
				if (!StringUtils.bJ(suffix) && StringUtils.hf(suffix))
				{
					if (lowerToUnique.ContainsKey(lowerName))
					{
						string existingUnique = lowerToUnique.X(lowerName);
						string existingOriginal = uniqueToOriginal.X(existingUnique);
						if (!StringUtils.BY(existingOriginal, name))
						{
							// Example: sales was given sales_1 and a real table sales_1 arrives.
							// NextUniqueName("sales") raises the sales counter from 1 to 2, the
							// earlier table becomes sales_2, and its old keys are passed to y.
							string renamed = NextUniqueName(existingOriginal, lowerToUnique, counters);
							uniqueToOriginal.X(renamed, existingOriginal);
							uniqueToOriginal.y(existingUnique);
							lowerToUnique.X(renamed.ToLower(), renamed);
							lowerToUnique.y(lowerName);
							return false;
						}
					}
				}
			}
			return lowerToUnique.ContainsKey(lowerName);
		}

		/// <summary>
		/// Returns name plus the next free numeric suffix, starting above the counter stored for
		/// its lowercase form and skipping suffixes already in lowerToUnique. Throws
		/// BigQueryException when no counter exists. Example: counter 0 with sales_1 taken gives
		/// sales_2 and stores 2.
		/// </summary>
		private static string NextUniqueName(string name, NameMap<string, string> lowerToUnique, NameMap<string, int> counters)
		{
			string lowerName = name.ToLower();
			int counter = counters.X(lowerName);
			if (!counters.ContainsKey(lowerName))
			{
				throw new BigQueryException("BigQueryTableColumns", "Error mapping table: " + name);
			}
			do
			{
				counter++;
			} while (lowerToUnique.ContainsKey(name.ToLower() + "_" + counter));
			counters.X(name.ToLower(), counter);
			return name + "_" + counter;
		}

		/// <summary>
		/// Entry point; returns without rows when DbTypeMapper.z and kf both give false. A
		/// TableName argument produces one row built from the arguments, typed TABLE when z gives
		/// true and VIEW otherwise. A Tables list produces one row per entry, but only when z gives
		/// true. Otherwise every project and dataset left open by the filters is enumerated.
		/// </summary>
		public void GenerateTableMetadata(ConnectionContext context)
		{
			connection = context;
			ConfigRecord arguments = BigQueryCommand.CreateArguments(context, true);
			BigQueryCommand.ApplyDefaults(arguments, null, null);
			bool showDescriptions = StringUtils.Bv(arguments.qV("ShowTableDescriptions"), false);
			bool includeTables = DbTypeMapper.z(context);
			bool includeViews = DbTypeMapper.kf(context);
			if (!includeTables && !includeViews)
			{
				return;
			}

			string projectId = arguments.qV("DataProjectId");
			string datasetId = arguments.qV("DatasetId");
			// CatalogName and SchemaName on the context override the DataProjectId and DatasetId
			// arguments.
			if (!StringUtils.bJ(context.qd("CatalogName")))
			{
				projectId = context.qd("CatalogName");
			}
			if (!StringUtils.bJ(context.qd("SchemaName")))
			{
				datasetId = context.qd("SchemaName");
			}

			if (arguments.qe("TableName") > 0)
			{
				// The context's TableName is used unless it passes bJ, in which case the TableName
				// argument is used.
				string tableName = StringUtils.bJ(context.qd("TableName")) ? arguments.qV("TableName") : context.qd("TableName");
				// No listing call is made on this path; the row's values come from the arguments
				// and context alone, and only the Base catalog and schema names are set.
				connection.BZ("BaseCatalogName", projectId);
				connection.BZ("BaseSchemaName", datasetId);
				connection.BZ("TableName", tableName);
				connection.BZ("TableType", includeTables ? "TABLE" : "VIEW");
				string description = null;
				if (showDescriptions)
				{
					description = GetTableDescription(connection, arguments, projectId, datasetId, tableName);
				}
				connection.BZ("Description", StringUtils.BP(description, ""));
				connection.YF();
			}
			else if (arguments.qe("Tables") > 0)
			{
				if (!includeTables)
				{
					return;
				}
				for (int i = 0; i < arguments.qe("Tables"); i++)
				{
					// Entry i of Tables pairs with entry i of DataProjectId and DatasetId, each
					// read through dl.
					string tableProject = arguments.dl("DataProjectId", i);
					string tableDataset = arguments.dl("DatasetId", i);
					string tableId = arguments.dl("Tables", i);
					connection.BZ("BaseCatalogName", tableProject);
					connection.BZ("BaseSchemaName", tableDataset);
					connection.BZ("TableName", tableId);
					connection.BZ("TableType", "TABLE");
					string description = null;
					if (showDescriptions)
					{
						description = GetTableDescription(connection, arguments, tableProject, tableDataset, tableId);
					}
					connection.BZ("Description", StringUtils.BP(description, ""));
					connection.YF();
				}
			}
			else
			{
				ConditionBatch<string> projects = new ConditionBatch<string>();
				if (!StringUtils.bJ(projectId))
				{
					projects.Add(projectId);
				}
				else
				{
					SetCursor<NamedItem> projectItems = BigQueryCommand.ListProjects(connection, arguments).N();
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
						ConditionBatch<string> datasets = new ConditionBatch<string>();
						if (!StringUtils.bJ(datasetId))
						{
							datasets.Add(datasetId);
						}
						else
						{
							SetCursor<NamedItem> datasetItems = BigQueryCommand.ListDatasets(connection, arguments, project).N();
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
								// WriteTableMetadata applies its own internal-name check and lists
								// the tables for each dataset.
								WriteTableMetadata(connection, arguments, project, dataset, includeTables, includeViews, showDescriptions);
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
}
