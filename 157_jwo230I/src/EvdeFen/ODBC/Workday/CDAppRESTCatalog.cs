/*
 * Lists Workday REST data sources, and optionally reports, as catalog tables. Consume chooses the
 * REST path, the Reports path or both from SchemaName. Get reads the first 50-entry page of
 * /dataSources. ProcessRecord fills the shared ids, names and descriptions collections and the
 * total. Later pages are fetched in parallel by CDAppRESTSubQuery into those same collections. The
 * sorted ids then become one table each, or, for schema queries, one table per 50-row split
 * counted by CDAppRESTAdminSubQuery.
 */
using System;

namespace EvdeFen.ODBC.Workday
{
	internal class CDAppRESTCatalog : CDAppTextReader, ICDAppStorageReader, ICDAppStreamConsumer
	{
		private CDAppTextCommitter committer;
		private int totalRecords;
		private int maxThreads;
		private int timeout;
		private string dsName;
		private string tablename;
		private string catalog;
		public void Consume(CDAppJobContext jContext)
		{
			this.Prepare(jContext);
			// Prepare must run first, because it sets up connection and requestParams, which Get
			// relies on.
			if (!WorkdaySchema.isEnabled(jContext))
				return;
			string schemaName = jContext.getProperty("SchemaName");
			bool isREST = StringFunctions.isEmpty(schemaName) || StringFunctions.eqic(schemaName, "REST");
			// Reports are listed only when the report catalog is turned on and the schema is empty
			// or "Reports". An empty schema name therefore selects both paths.
			bool isReports = (!CDAppReportCatalog.IsReports(jContext)) ? false : (StringFunctions.isEmpty(schemaName) || StringFunctions.eqic(schemaName, "Reports"));
			if (isREST)
				Get(jContext);
			if (isReports)
				jContext.consume(new CDAppReportFormat());
		}
		private void Get(CDAppJobContext jContext)
		{
			tablename = jContext.getProperty("TableName");
			bool isSchemaQuery = CDAppReportCatalog.IsSchemaQuery(jContext);
			maxThreads = StringFunctions.tNum(connection.getProperty("MaxThreads"), 10);
			timeout = StringFunctions.tNum(connection.getProperty("Timeout"), 60);
			catalog = ((CDAppConnection)jContext.getAttribute("connection")).getCatalog();
			if (isSchemaQuery)
			{
				// For schema queries the requested name is passed through WorkdayNames.decodeName
				// before it is used as an alias filter. An empty name means no filter.
				dsName = (StringFunctions.isEmpty(tablename) ? null : WorkdayNames.decodeName(jContext, tablename));
			}
			else
			{
				dsName = tablename;
			}
			// The page size of 50 here must match the page arithmetic in loadRemaining and the
			// split arithmetic elsewhere.
			string uRL = getRESTURL() + "/dataSources?limit=" + 50;
			if (!StringFunctions.isEmpty(dsName))
			{
				uRL = uRL + "&alias=" + StringFunctions.encode(dsName);
			}
			CDStreamingList<string> xPaths = new CDStreamingList<string>();
			xPaths.AddLast("/data");
			CDDataMapper dataMapper = new CDDataMapper();
			dataMapper.put("/total", "@total");
			dataMapper.put("/data/id", "ID");
			requestParams.set("URL", uRL);
			committer = new CDAppTextCommitter();
			try {
				committer.Consume(jContext, requestParams, this, xPaths, dataMapper, 1);
			} catch (Exception ex) {
				throw CDExceptionFactory.wrap("", StringFunctions.messageOf(ex), ex, new object[0]);
			}
			// Only the first page has been read so far. The rest are fetched only when the
			// reported total is more than one page.
			if (totalRecords > 50)
			{
				loadRemaining(jContext, uRL);
			}
			// Ordinal sorting makes the table order independent of the order in which pages
			// appended their ids.
			StringFunctions.sort(ids, new CDAppStringComparator());
			if (!isSchemaQuery)
			{
				using (CDStreamingIterator<string> items = ids.iterator())
				{
					while (items.MoveNext())
					{
						addTable(jContext, items.Current, -1);
					}
				}
			}
			else
			{
				addSplitTables(jContext);
			}
		}
		private void addTable(CDAppJobContext jContext, string id, int split)
		{
			jContext.getTarget().reset(false);
			string name = names.get(id);
			// For a split, the table name comes from WorkdayNames.splitName. The datasourcename
			// column still carries the unsplit alias.
			if (split >= 0)
			{
				name = WorkdayNames.splitName(name, split);
			}
			// A requested table name is matched case-insensitively against the final, possibly
			// split, name. Non-matching entries are skipped after the reset.
			if (!(StringFunctions.isEmpty(tablename) || StringFunctions.eqic(tablename, name)))
				return;
			jContext.put("TableName", name);
			jContext.put("Description", descriptions.get(id));
			jContext.put("TableType", "VIEW");
			jContext.put("BaseCatalogName", catalog);
			jContext.put("BaseSchemaName", "REST");
			jContext.put("ID", id);
			jContext.put("datasourcename", names.get(id));
			if (split >= 0)
			{
				// Split 2 gives splitRangeMin 100, the first row of that 50-row slice.
				jContext.put("splitRangeMin", (split * 50).ToString());
			}
			jContext.collect();
		}
		private void loadRemaining(CDAppJobContext jContext, string baseURL)
		{
			// Total 130 gives pages = 3, so offsets 50 and 100 are queued. Page 0 was already read
			// by Get.
			int pages = (totalRecords + 50 - 1) / 50;
			CDStreamingList<int> offsets = new CDStreamingList<int>();
			for (int i = 1; i < pages; i++)
			{
				offsets.AddLast(i * 50);
			}
			CDHttpDataCommittee<int> committee = new CDHttpDataCommittee<int>(maxThreads, timeout, 50);
			// The sub-query gets the same ids, names and descriptions instances, so its results
			// are appended straight into this catalog's collections.
			CDAppCommitteeEvent<int> subQuery = new CDAppRESTSubQuery(baseURL, tablename, ids, names, descriptions);
			committee.fireAll(jContext, requestParams, subQuery, offsets);
		}
		private void addSplitTables(CDAppJobContext jContext)
		{
			CDHttpDataCommittee<string> committee = new CDHttpDataCommittee<string>(maxThreads, timeout, 50);
			CDAppRESTAdminSubQuery adminSubQuery = new CDAppRESTAdminSubQuery(getRESTURL());
			// All ids are fired before Splits is read. An id with 0 splits produces no table.
			committee.fireAll(jContext, requestParams, adminSubQuery, ids);
			using (CDStreamingIterator<string> items = ids.iterator())
			{
				while (items.MoveNext())
				{
					string id = items.Current;
					int splits = adminSubQuery.Splits.get(id);
					for (int i = 0; i < splits; i++)
					{
						addTable(jContext, id, i);
					}
				}
			}
		}
		public void ProcessRecord(CDAppJobContext jContext)
		{
			CDAppJobRecord record = jContext.getTarget();
			// An error field in the response aborts the whole listing with that message.
			if (!StringFunctions.isEmpty(record.get("@errors.error")))
			{
				throw CDExceptionFactory.create("sys_tables", record.get("@errors.error"), new object[0]);
			}
			string alias = record.get("alias");
			if (StringFunctions.isEmpty(alias))
				return;
			// When an alias filter is set, only the matching alias is kept. Other entries on the
			// page are dropped.
			if (!(StringFunctions.isEmpty(dsName) || StringFunctions.eqic(dsName, alias)))
				return;
			// If a record carries no total, the previous total is kept.
			totalRecords = StringFunctions.tNum(record.get("@total"), totalRecords);
			string id = record.get("ID");
			ids.AddLast(id);
			names.set(id, record.get("alias"));
			descriptions.set(id, record.get("description"));
		}
		public string getName()
		{
			return "";
		}
		private CDStreamingList<string> ids = new CDStreamingList<string>();
		private CDData<string, string> names = new CDData<string, string>();
		private CDData<string, string> descriptions = new CDData<string, string>();
		public CDAppRESTCatalog()
		{
		}
	}
}
