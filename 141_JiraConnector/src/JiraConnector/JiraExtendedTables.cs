/*
 * Adds the secondary Jira table definitions to Tables in the same pattern as the core catalog,
 * with Initialize delegating to BuildTables. Six tables are always added. Filters, FiltersUsers,
 * TimeTrackingProviders and IssueSecurityLevelMembers are added only on cloud instances. Every
 * table here sets SupportGetDeleted to false. The order of the Add calls fixes the order of the
 * tables, and Complete does nothing with its row.
 */
using EvdeFen.ODBCm;
using System.Security;

namespace JiraConnector {
  internal class JiraExtendedTables : TableCatalogExtension {
    public override void Initialize() {
      BuildTables();
    }
    
    public override void BuildTables() {
      // Each definition is fully configured before Add, and the next new TableDefinition replaces
      // the local reference.
      TableDefinition table = new TableDefinition("Watchers");
      table.SetDescription("Query the available Watchers in Jira.");
      table.SetProperty("other:XPath", "/json/watchers");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("IssueChangelogs");
      table.SetDescription("Query the available IssueChangelogs in Jira.");
      // IssueChangelogs repeats on ItemField over each issue's changelog histories, and it also
      // sets an XPath of /json/values.
      table.SetProperty("other:RepeatElement", "ItemField");
      table.SetProperty("other:SubRepeatElement", "/json/issues/changelog/histories");
      table.SetProperty("other:IsSearch", "true");
      table.SetProperty("other:XPath", "/json/values");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("FavouriteFilters");
      table.SetDescription("Query the favourite filters in Jira.");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("IssuesUsers");
      table.SetDescription("Query the available Users in Jira and their issues.");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("ProjectsUsers");
      table.SetDescription("Query the available Users in Jira and their projects.");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("GroupsUsers");
      table.SetDescription("Query the users available in Jira and their associated groups.");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      // These four tables are cloud-only, which matches the resource files that
      // JiraResourceProvider maps only in its cloud branch.
      if (IsCloudInstance) {
        table = new TableDefinition("Filters");
        table.SetDescription("Query the set up Filters in Jira.");
        table.SetProperty("other:XPath", "/json/values");
        table.SetProperty("SupportGetDeleted", "false");
      
        Tables.Add(table);

        table = new TableDefinition("FiltersUsers");
        table.SetDescription("Query the set up Filters in Jira.");
        table.SetProperty("other:XPath", "/json/sharedUsers/items");
        table.SetProperty("SupportGetDeleted", "false");
      
        Tables.Add(table);

        table = new TableDefinition("TimeTrackingProviders");
        table.SetDescription("Query the list of all time tracking providers.");
        table.SetProperty("SupportGetDeleted", "false");
      
        Tables.Add(table);

        table = new TableDefinition("IssueSecurityLevelMembers");
        table.SetDescription("Query the set up Filters in Jira.");
        table.SetProperty("other:XPath", "/json/values");
        table.SetProperty("SupportGetDeleted", "false");
      
        Tables.Add(table);


      }
    }
    
    /// <summary>
    /// Nothing is done with the row.
    /// </summary>
    public override void Complete(ResultRow row) {
    }
  }
}
