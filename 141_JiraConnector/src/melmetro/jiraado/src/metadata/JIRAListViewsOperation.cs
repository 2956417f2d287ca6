/*
 * Lists Jira views as table metadata, with JSON paths and search attributes that tell readers
 * where rows are found. CreateTables delegates to CreateViews, so both lists hold the same
 * entries. Watchers, IssueChangelogs, Roles and FavouriteFilters are always listed. Filters,
 * IssueCustomFieldOptions and TimeTrackingProviders are added only in search mode.
 */
using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.metadata
{
	internal class JIRAListViewsOperation : ListOperation
	{
		public override void CreateTables()
		{
			CreateViews();
		}

		public override void CreateViews()
		{
			TableInfo table = new TableInfo("Watchers");
			table.SetDescription("Query the available Watchers in JIRA.");
			// other:XPath gives the JSON path whose elements become rows of the view.
			table.SetAttribute("other:XPath", "/json/watchers");
			m_tables.Add(table);

			table = new TableInfo("IssueChangelogs");
			table.SetDescription("Query the available IssueChangelogs in JIRA.");
			// Changelog rows repeat per changed field inside each issue's history entries, and are
			// read through the issue search.
			table.SetAttribute("other:RepeatElement", "ItemField");
			table.SetAttribute("other:SubRepeatElement", "/json/issues/changelog/histories");
			table.SetAttribute("other:IsSearch", "true");
			table.SetAttribute("other:XPath", "/json/values");
			m_tables.Add(table);

			table = new TableInfo("Roles");
			table.SetDescription("Query the available Roles in JIRA.");
			m_tables.Add(table);

			table = new TableInfo("FavouriteFilters");
			table.SetDescription("Query the favourite filters in JIRA.");
			m_tables.Add(table);

			if (m_isSearch)
			{
				table = new TableInfo("Filters");
				table.SetDescription("Query the set up Filters in JIRA.");
				table.SetAttribute("other:XPath", "/json/values");
				m_tables.Add(table);

				table = new TableInfo("IssueCustomFieldOptions");
				table.SetDescription("Query custom field options in JIRA.");
				table.SetAttribute("other:XPath", "/json/values");
				m_tables.Add(table);

				table = new TableInfo("TimeTrackingProviders");
				table.SetDescription("Query the list of all time tracking providers.");
				m_tables.Add(table);
			}
		}

		public override void AddProcedureResultToProcedure(DataItem item)
		{
		}
	}
}
