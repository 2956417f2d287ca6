/*
 * Counts how many 50-row splits each data source needs. A committee calls Ready once per
 * data-source id to point the request at a one-row fields query. HttpRequestResults reads the
 * top-level total. ProcessRecord turns that total into a split count under "splits", and
 * ResultRecord records it in Splits keyed by id.
 */
using System;

namespace EvdeFen.ODBC.Workday
{
	internal sealed class CDAppRESTAdminSubQuery : ICDAppStreamConsumer, CDAppCommitteeEvent<string>
	{
		private string restURL;
		/// <summary>
		/// Split counts keyed by data-source id. CDAppRESTCatalog.addSplitTables reads them after
		/// all ids have been fired.
		/// </summary>
		public CDData<string, int> Splits = new CDData<string, int>();
		public CDAppRESTAdminSubQuery(string restURL)
		{
			this.restURL = restURL;
		}
		public void Ready(CDAppJobRecord requestParams, string id)
		{
			requestParams.set("URL", restURL + "/dataSources/" + id + "/fields?limit=1");
		}
		public void ResultRecord(CDAppJobRecord record, string id)
		{
			// A missing or non-numeric "splits" value counts as 0, so that id adds no tables.
			int splits = StringFunctions.tNum(record.get("splits"), 0);
			Splits.set(id, splits);
		}
		public void HttpRequestResults(CDAppJobContext jContext, CDAppJobRecord requestParams)
		{
			CDStreamingList<string> xPaths = new CDStreamingList<string>();
			xPaths.AddLast("/");
			CDDataMapper dataMapper = new CDDataMapper();
			dataMapper.put("/total", "@total");
			CDAppTextCommitter committer = new CDAppTextCommitter();
			try {
				committer.Consume(jContext, requestParams, this, xPaths, dataMapper, 1);
			} catch (Exception ex) {
				throw CDExceptionFactory.wrap("", StringFunctions.messageOf(ex), ex, new object[0]);
			}
		}
		public void ProcessRecord(CDAppJobContext jContext)
		{
			CDAppJobRecord record = jContext.getTarget();
			int total = StringFunctions.tNum(record.get("@total"), 0);
			// Ceiling division by 50: total 120 gives (120+49)/50 = 3, total 50 gives 1, and total
			// 0 gives 0.
			int splits = (total + 50 - 1) / 50;
			// The target is reset before the count is written, so only "splits" goes out in this
			// record.
			jContext.getTarget().reset(false);
			jContext.put("splits", splits.ToString());
			jContext.collect();
		}
	}
}
