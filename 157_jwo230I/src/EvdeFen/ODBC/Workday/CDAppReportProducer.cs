/*
 * Runs a SELECT against a Workday REST data source with paging. Consume resolves the source and
 * hands Reports tables to CDAppReportReader. Otherwise it builds a /data query with
 * CDAppRESTQueryBuilder and maps the total, multi-instance columns and currency aggregates. It
 * streams the response through ProcessRecord, which adds the builder's fixed field values to each
 * row and counts rows. Finally it writes the next-page token "rows|remaining|page" to the page
 * provider from the total and the rows read so far.
 */
using System;

namespace EvdeFen.ODBC.Workday
{
	internal class CDAppReportProducer : CDAppTextReader, ICDAppStorageReader, ICDAppStreamConsumer
	{
		private CDQueryStatement statement;
		private CDAppRESTQueryBuilder queryBuilder;
		private CDStreamingList<string> fieldValues;
		public void Consume(CDAppJobContext jContext)
		{
			this.Prepare(jContext);
			CDAppQuery query = (CDAppQuery)jContext.getAttribute("query");
			statement = query.getStatement();
			if (statement.getSource() == null)
				return;
			CDQueryTableName source = statement.getSource();
			source = WorkdayNames.resolveURI(connection, source);
			if (StringFunctions.eqic(source.getSchema(), "Reports"))
			{
				// The Reports check is made twice: once on the resolved name, and again after the
				// schema lookup, which may place the table under Reports.
				jContext.consume(new CDAppReportReader(), requestParams);
				return;
			}
			string restURL = getRESTURL();
			int pageSize = StringFunctions.tNum(requestParams.get("PageSize"), 10000);
			// A missing page size, or one outside 1 to 10000, falls back to 10000.
			if (!(pageSize >= 1 && pageSize <= 10000))
			{
				pageSize = 10000;
			}
			CDTableInfo table = WorkdaySchema.getTable(connection, source.getCatalog(), source.getSchema(), source.getTable(), true, true);
			if (StringFunctions.eqic(table.getSchema(), "Reports"))
			{
				jContext.consume(new CDAppReportReader(), requestParams);
				return;
			}
			string dataSourceName = table.qualifier("datasourcename");
			IWorkday columns = WorkdaySchema.getColumns(connection, table.getCatalog(), table.getSchema(), table.getTable());
			queryBuilder = new CDAppRESTQueryBuilder(dataSourceName, columns, pageSize, jContext.getProperty("rows@next"), connection.getOptions());
			string queryString = buildQueryString(statement);
			// An empty query string ends the statement with no rows and no request.
			if (StringFunctions.isEmpty(queryString))
				return;
			requestParams.set("URL", restURL + "/data?" + queryString);
			fieldValues = queryBuilder.getFieldValues();
			CDStreamingList<string> xPaths = new CDStreamingList<string>();
			xPaths.AddLast("/");
			xPaths.AddLast("/data");
			// The root gives @total, /data gives the rows, and /errors/ gives error records that
			// ProcessRecord turns into exceptions.
			xPaths.AddLast("/errors/");
			CDDataMapper dataMapper = new CDDataMapper();
			dataMapper.put("/total", "@total");
			using (CDQueryIterator<CDQuerySelectItem> items = statement.getColumns().iterator())
			{
				while (items.MoveNext())
				{
					CDQuerySelectItem item = items.Current;
					if (item is CDQueryStar)
					{
						for (int i = 0; i < columns.columnCount(); i++)
						{
							addColumnMapping(columns.columnAt(i), dataMapper);
						}
					}
					else if (item is CDQueryColumnRef)
					{
						addColumnMapping(columns.column(item.name()), dataMapper);
					}
					else if (item is CDQueryFunction)
					{
						addFunctionMapping((CDQueryFunction)item, columns, dataMapper);
					}
				}
			}
			CDAppTextCommitter committer = new CDAppTextCommitter();
			try {
				committer.Consume(jContext, requestParams, this, xPaths, dataMapper, 3);
			} catch (Exception ex) {
				throw CDExceptionFactory.wrap("", StringFunctions.messageOf(ex), ex, new object[0]);
			}
			CDPageProvider pager = (CDPageProvider)jContext.getAttribute("PAGEPROVIDER");
			string next = jContext.getProperty("rows@next");
			if (statement.getLimit() - Math.Max(0, statement.getOffset()) > 0)
			{
				// The total is capped by the limit minus the offset: limit 100 with offset 20 caps
				// it at 80.
				total = Math.Min(total, statement.getLimit() - Math.Max(0, statement.getOffset()));
			}
			if (!StringFunctions.isEmpty(next))
			{
				string[] parts = StringFunctions.split(next, "|");
				// The token's first part carries the rows from earlier pages. With
				// "10000|15000|1", 10000 new rows and a total of 25000, the next token is
				// "20000|5000|2".
				rowCount += StringFunctions.toInt(parts[0]);
				int remaining = total - rowCount;
				// Paging stops when no rows remain or after 1,000,000 rows in all.
				if (!(rowCount >= 1000000 || remaining <= 0))
				{
					int page = StringFunctions.toInt(parts[2]) + 1;
					pager.setNext(rowCount + "|" + remaining + "|" + page);
				}
			}
			else
			{
				int remaining = total - rowCount;
				if (remaining > 0)
				{
					// First page: with a total of 25000 and 10000 rows read, the token is
					// "10000|15000|1".
					pager.setNext(rowCount + "|" + remaining + "|1");
				}
			}
		}
		private void addColumnMapping(CDQueryColumn column, CDDataMapper dataMapper)
		{
			string type = column.qualifier("type");
			// Only Multi-instance columns get an explicit /data mapping here.
			if (StringFunctions.eqic(type, "Multi-instance"))
			{
				dataMapper.put("/data/" + column.name(), column.name());
			}
		}
		private void addFunctionMapping(CDQueryFunction function, IWorkday columns, CDDataMapper dataMapper)
		{
			if (StringFunctions.eqic(function.name(), "count"))
				return;
			// Every function other than count is assumed to take a column reference as its first
			// argument. Only currency columns get a value mapping under the function's alias.
			CDQueryColumnRef argument = (CDQueryColumnRef)function.arguments().get(0);
			CDQueryColumn column = columns.column(argument.name());
			string type = column.qualifier("type");
			if (StringFunctions.eqic(type, "currency"))
			{
				dataMapper.put("/data/" + function.alias() + "/value", function.alias());
			}
		}
		private string buildQueryString(CDQueryStatement query)
		{
			CDQueryTableName source = query.getSource();
			source = WorkdayNames.resolveURI(connection, source);
			// If the table lookup fails or finds nothing, the resolved name is used unchanged.
			// Otherwise the first match supplies the names.
			try {
				CDTableInfo[] tables = connection.findTables(source.getCatalog(), source.getSchema(), source.getTable());
				if (tables.Length >= 1)
				{
					source = new CDQueryTableName(tables[0].getCatalog(), tables[0].getSchema(), tables[0].getTable());
				}
			} catch (Exception) {
			}
			string result = queryBuilder.buildQuery((CDQuerySelect)query, source);
			return result;
		}
		public void ProcessRecord(CDAppJobContext jContext)
		{
			CDAppJobRecord record = jContext.getTarget();
			if (!StringFunctions.isEmpty(record.get("@total")))
			{
				// The total comes from the root record. While it is 0, data records are ignored.
				total = StringFunctions.toInt(record.get("@total"));
			}
			if (!StringFunctions.isEmpty(record.get("@errors.error")))
			{
				throw CDExceptionFactory.create("Select", record.get("location") + ". " + record.get("@errors.error"), new object[0]);
			}
			if (total == 0)
				return;
			// fieldValues holds name/value pairs: [a, 1, b, 2] puts a=1 and b=2 on each row. A
			// trailing odd entry is ignored.
			for (int i = 0; i + 1 < fieldValues.size(); i += 2)
			{
				string name = fieldValues.get(i);
				string value = fieldValues.get(i + 1);
				jContext.put(name, value);
			}
			jContext.collect();
			rowCount++;
		}
		public string getName()
		{
			string result = "";
			return result;
		}
		private int rowCount = 0;
		private int total = 0;
		public CDAppReportProducer()
		{
		}
	}
}
