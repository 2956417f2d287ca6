/*
 * Keeps a parent issue's id, key, dates and project fields copied from a row, so child rows
 * lacking them can be filled; isLastPage stops its offsets being queued again.
 */
namespace JiraConnector
{
	internal class IssueRecord
	{
		internal string issueId;
		internal string issueKey;
		internal string createdDate;
		internal string updatedDate;
		internal string projectId;
		internal string projectKey;
		internal string projectName;
		internal bool isLastPage = false;
		public IssueRecord(ResultRow b)
		{
			issueId = b.gk("IssueId");
			issueKey = b.gk("IssueKey");
			createdDate = b.gk("IssueCreatedDate");
			updatedDate = b.gk("IssueUpdatedDate");
			projectId = b.gk("ProjectId");
			projectKey = b.gk("ProjectKey");
			projectName = b.gk("ProjectName");
		}
	}
}
