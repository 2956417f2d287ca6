/*
 * Builds one listing entry per table or view, each made of catalog, schema, table name, table type
 * and description values passed to Dx and closed with ap. ro reads settings through Exu.B and
 * returns with nothing emitted when jD reports neither tables nor views wanted. It then takes one
 * of three paths: a single configured TableName, the indexed Tables list, or a walk over projects
 * and datasets that calls E for each pair. ro stores its handler in emh before the later steps,
 * which use that field.
 */
using System;

namespace dbo230h
{
	/// <summary>
	/// Summary description for GoogleBigQueryTableSchemaProvider.
	/// </summary>
	internal class EWC : RO
	{
		public EWC()
		{
		}
		public string Sp()
		{
			string result;
			result = "";
			return result;
		}
		/// <summary>
		/// Returns the TableDescription value of the first row Dp yields for an EEf query, or null
		/// when Dp returns no rows. The query comes from handler.aV(), is filled from settings by
		/// aa.KK, and then has the project, dataset and table set on it. Callers pass the result
		/// through aa.PJ with an empty default.
		/// </summary>
		public static string d(hmx handler, Kqf settings, string projectId, string datasetId, string tableId)
		{
			Kqf query;
			query = handler.aV();
			aa.KK(settings, query, true);
			query.nD("DataProjectId", projectId);
			query.nD("DatasetId", datasetId);
			query.nD("TableId", tableId);
			Kqf[] rows;
			rows = handler.Dp(new EEf(), query);
			if (rows.Length == 0)
			{
				return null;
			}
			return rows[0].Ca("TableDescription");
		}
		public static void E(hmx handler, Kqf settings, string projectId, string datasetId, bool includeTables, bool includeViews, bool showDescriptions)
		{
			bool includeAll;
			includeAll = jD.Tn(handler);
			// Unless jD.Tn holds for the handler, a project matching "EvdeFen" or a dataset
			// matching "Google BigQuery" under aa.PV ends the call before any listing is fetched.
			if (!includeAll && (aa.PV(projectId, "EvdeFen") || aa.PV(datasetId, "Google BigQuery")))
			{
				return;
			}
			KKh<ExC> tables;
			tables = Exu.E(handler, settings, projectId, datasetId, includeTables, includeViews).R();
			try
			{
				while (tables.MoveNext())
				{
					ExC table;
					table = tables.Current;
					handler.Dx("BaseCatalogName", table.y.Ca("tableReference_projectId"));
					handler.Dx("CatalogName", table.y.Ca("tableReference_projectId"));
					handler.Dx("BaseSchemaName", table.y.Ca("tableReference_datasetId"));
					handler.Dx("SchemaName", table.y.Ca("tableReference_datasetId"));
					handler.Dx("TableName", table.P);
					bool isView;
					// The single Exu.Q result sets both TableType and other:isview, so the two
					// values agree for each entry.
					isView = Exu.Q(table.y.Ca("type"), null);
					handler.Dx("TableType", isView ? "VIEW" : "TABLE");
					string description;
					description = null;
					if (showDescriptions)
					{
						// d costs one more Dp call per table, and it runs only when
						// showDescriptions is set. Otherwise Description is aa.PJ of null with an
						// empty default.
						description = aa.PJ(d(handler, settings, projectId, datasetId, table.P), "");
					}
					handler.Dx("Description", aa.PJ(description, ""));
					handler.Dx("other:isview", isView ? "true" : "false");
					handler.ap();
				}
			}
			finally
			{
				if (tables != null)
				{
					((IDisposable)tables).Dispose();
				}
			}
		}
		public void ro(hmx handler)
		{
			this.emh = handler;
			Kqf settings;
			settings = Exu.B(handler, true);
			Exu.I(settings, null, null);
			bool showDescriptions;
			showDescriptions = aa.Pg(settings.Ca("ShowTableDescriptions"), false);
			bool includeTables;
			includeTables = jD.TR(handler);
			bool includeViews;
			includeViews = jD.Tj(handler);
			if (!includeTables && !includeViews)
			{
				return;
			}
			string projectFilter;
			projectFilter = settings.Ca("DataProjectId");
			string datasetFilter;
			datasetFilter = settings.Ca("DatasetId");
			// A CatalogName or SchemaName from handler.Cq replaces the settings value unless aa.SZ
			// holds for it.
			if (!aa.SZ(handler.Cq("CatalogName")))
			{
				projectFilter = handler.Cq("CatalogName");
			}
			if (!aa.SZ(handler.Cq("SchemaName")))
			{
				datasetFilter = handler.Cq("SchemaName");
			}
			// A configured TableName takes precedence over both later paths. Exactly one entry is
			// emitted, typed TABLE when includeTables is set and VIEW otherwise, and the method
			// returns.
			if (settings.Ce("TableName") > 0)
			{
				string tableName;
				tableName = settings.Ca("TableName");
				if (!aa.SZ(handler.Cq("TableName")))
				{
					tableName = handler.Cq("TableName");
				}
				emh.Dx("BaseCatalogName", projectFilter);
				emh.Dx("BaseSchemaName", datasetFilter);
				emh.Dx("TableName", tableName);
				emh.Dx("TableType", includeTables ? "TABLE" : "VIEW");
				string description;
				description = null;
				if (showDescriptions)
				{
					description = d(emh, settings, projectFilter, datasetFilter, tableName);
				}
				emh.Dx("Description", aa.PJ(description, ""));
				emh.ap();
				return;
			}
			// Each index of Tables is paired with the DataProjectId and DatasetId at the same
			// index through nS. Every entry is typed TABLE, so this path emits nothing when only
			// views are wanted.
			if (settings.Ce("Tables") > 0)
			{
				if (!includeTables)
				{
					return;
				}
				for (int i = 0; i < settings.Ce("Tables"); i++)
				{
					string project;
					project = settings.nS("DataProjectId", i);
					string dataset;
					dataset = settings.nS("DatasetId", i);
					string table;
					table = settings.nS("Tables", i);
					emh.Dx("BaseCatalogName", project);
					emh.Dx("BaseSchemaName", dataset);
					emh.Dx("TableName", table);
					emh.Dx("TableType", "TABLE");
					string description;
					description = null;
					if (showDescriptions)
					{
						description = d(emh, settings, project, dataset, table);
					}
					emh.Dx("Description", aa.PJ(description, ""));
					emh.ap();
				}
				return;
			}
			// With a project filter, the list holds just that filter; without one, names come from
			// enumerating Exu.N. Datasets for each project are gathered the same way from Exu.P,
			// and E emits the tables for each project and dataset pair.
			SlR<string> projects;
			projects = new SlR<string>();
			if (!aa.SZ(projectFilter))
			{
				projects.Add(projectFilter);
			}
			else
			{
				KKh<ExC> projectItems;
				projectItems = Exu.N(emh, settings).R();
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
					SlR<string> datasets;
					datasets = new SlR<string>();
					if (!aa.SZ(datasetFilter))
					{
						datasets.Add(datasetFilter);
					}
					else
					{
						KKh<ExC> datasetItems;
						datasetItems = Exu.P(emh, settings, project).R();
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
							E(emh, settings, project, dataset, includeTables, includeViews, showDescriptions);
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
		public hmx emh;
	}
}
