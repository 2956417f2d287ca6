/*
 * Holds the identifying and date fields of one issue, copied from a data item's attributes;
 * Processed starts false and is never changed in this class.
 */
using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class IssueInfo
	{
		internal string IssueId;
		internal string IssueKey;
		internal string IssueCreatedDate;
		internal string IssueUpdatedDate;
		internal string ProjectId;
		internal string ProjectName;
		internal bool Processed = false;

		public IssueInfo(DataItem item)
		{
			IssueId = item.GetAttribute("IssueId");
			IssueKey = item.GetAttribute("IssueKey");
			IssueCreatedDate = item.GetAttribute("IssueCreatedDate");
			IssueUpdatedDate = item.GetAttribute("IssueUpdatedDate");
			ProjectId = item.GetAttribute("ProjectId");
			ProjectName = item.GetAttribute("ProjectName");
		}
	}
}
