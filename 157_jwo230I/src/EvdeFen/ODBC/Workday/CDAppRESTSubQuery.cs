/*
 * Fetches one further page of the Workday data-source list for CDAppRESTCatalog. For each offset,
 * Ready sets the page URL. HttpRequestResults maps id, alias and description out of /data.
 * ProcessRecord filters by table name, and ResultRecord appends each kept entry to collections
 * supplied by the caller. Because those collections are the catalog's own instances, every page
 * lands in the same ids, names and descriptions.
 */
using System;

namespace EvdeFen.ODBC.Workday
{
	internal sealed class CDAppRESTSubQuery : ICDAppStreamConsumer, CDAppCommitteeEvent<int>
	{
		private string baseURL;
		private string tableName;
		/// <summary>
		/// These initial instances are replaced by the constructor arguments, so the fields always
		/// refer to the caller's collections.
		/// </summary>
		private CDStreamingList<string> ids = new CDStreamingList<string>();
		private CDData<string, string> names = new CDData<string, string>();
		private CDData<string, string> descriptions = new CDData<string, string>();
		public CDAppRESTSubQuery(string baseURL, string tableName, CDStreamingList<string> ids, CDData<string, string> names, CDData<string, string> descriptions)
		{
			this.baseURL = baseURL;
			this.tableName = tableName;
			this.ids = ids;
			this.names = names;
			this.descriptions = descriptions;
		}
		public void Ready(CDAppJobRecord requestParams, int offset)
		{
			// The page is chosen by WorkdayNames.offsetURL from the base URL, which already
			// carries limit and alias.
			requestParams.set("URL", WorkdayNames.offsetURL(baseURL, offset));
		}
		public void ResultRecord(CDAppJobRecord record, int offset)
		{
			string id = record.get("ID");
			// A duplicate id is appended to ids again, while the name and description maps keep
			// one entry per id.
			ids.AddLast(id);
			names.set(id, record.get("alias"));
			descriptions.set(id, record.get("description"));
		}
		public void HttpRequestResults(CDAppJobContext jContext, CDAppJobRecord requestParams)
		{
			CDStreamingList<string> xPaths = new CDStreamingList<string>();
			xPaths.AddLast("/data");
			CDDataMapper dataMapper = new CDDataMapper();
			dataMapper.put("/data/id", "ID");
			dataMapper.put("/data/alias", "alias");
			dataMapper.put("/data/description", "description");
			CDAppTextCommitter cDAppTextCommitter = new CDAppTextCommitter();
			try {
				cDAppTextCommitter.Consume(jContext, requestParams, this, xPaths, dataMapper, 1);
			} catch (Exception ex) {
				throw CDExceptionFactory.wrap("", StringFunctions.messageOf(ex), ex, new object[0]);
			}
		}
		public void ProcessRecord(CDAppJobContext jContext)
		{
			CDAppJobRecord record = jContext.getTarget();
			// An error field in any page aborts the listing with that message.
			if (!StringFunctions.isEmpty(record.get("@errors.error")))
			{
				throw CDExceptionFactory.create("sys_tables", record.get("@errors.error"), new object[0]);
			}
			string alias = record.get("alias");
			if (StringFunctions.isEmpty(alias))
				return;
			// Entries without an alias are dropped. When a table name is set, only a
			// case-insensitive alias match is collected.
			if (StringFunctions.isEmpty(tableName) || StringFunctions.eqic(tableName, alias))
			{
				jContext.collect();
			}
		}
	}
}
