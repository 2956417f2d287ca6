/*
 * Registers the core Jira table definitions in Tables, with Load simply delegating to BuildTables.
 * Each definition gets a description and a set of string properties: JSON paths under other:XPath
 * or other:CloudXPath, and for some tables a RepeatElement key paired with a SubRepeatElement
 * path. The order of the Tables.Add calls sets the order of the tables. WorkflowSchemes is added
 * only on cloud instances, and Complete does nothing with the row it receives.
 */
using EvdeFen.ODBCm;
using System.Security;

namespace JiraConnector {
  internal class JiraCoreTables : TableCatalog {
    public override void Load() {
      BuildTables();
    }
    
    /// <summary>
    /// One local variable is reused for every table. Each definition is fully configured before
    /// Add, and the next new TableDefinition replaces the reference. Moving a SetProperty call past
    /// a new statement would therefore attach that property to the wrong table.
    /// </summary>
    public override void BuildTables() {
      TableDefinition table;

      table = new TableDefinition("Issues");
      table.SetDescription("Create, modify, delete and query Issues in Jira.");
      // Issues is the only table with other:IsIssues, and no XPath is set for it here.
      table.SetProperty("other:IsIssues", "true");
      table.SetProperty("other:IsSearch", "true");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("Attachments");
      table.SetDescription("Query, insert and delete the available Attachments in Jira.");
      // Attachments reads /json/issues, repeats on Id, and takes each issue's attachment array as
      // the nested list.
      table.SetProperty("other:XPath", "/json/issues");
      table.SetProperty("other:RepeatElement", "Id");
      table.SetProperty("other:SubRepeatElement", "/json/issues/fields/attachment");
      table.SetProperty("other:IsSearch", "true");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("Comments");
      table.SetDescription("Query, create, modify and delete the available Comment types in Jira.");
      // The XPath names /json/comments, while the sub-repeat path walks the comment list under
      // /json/issues.
      table.SetProperty("other:XPath", "/json/comments");
      table.SetProperty("other:RepeatElement", "Id");
      table.SetProperty("other:SubRepeatElement", "/json/issues/fields/comment/comments");
      table.SetProperty("other:IsSearch", "true");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("Projects");
      table.SetDescription("Query, update, insert and delete the available Projects in Jira.");
      // Projects is the only table given other:CloudXPath instead of other:XPath.
      table.SetProperty("other:CloudXPath", "/json/values");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("Roles");
      table.SetDescription("Query the available Roles in Jira.");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("RoleActors");
      table.SetDescription("Query the default actors for project roles in Jira.");
      table.SetProperty("other:XPath", "/json/actors/");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("ProjectRoleActors");
      table.SetDescription("Query the actors who act in a role for specific projects in Jira.");
      table.SetProperty("other:XPath", "/json/actors/");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("Users");
      table.SetDescription("Query the available Users in Jira.");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("Groups");
      table.SetDescription("Query the available Users in Jira and their group.");
      table.SetProperty("other:XPath", "/json/groups");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      table = new TableDefinition("Worklogs");
      table.SetDescription("Create, modify, delete and query the available Worklogs in Jira.");
      table.SetProperty("other:XPath", "/json/worklogs");
      table.SetProperty("other:RepeatElement", "Id");
      table.SetProperty("other:SubRepeatElement", "/json/issues/fields/worklog/worklogs");
      table.SetProperty("other:IsSearch", "true");
      // Worklogs is the only core table with SupportGetDeleted set to true.
      table.SetProperty("SupportGetDeleted", "true");
      
      Tables.Add(table);

      table = new TableDefinition("IssueCustomFieldOptions");
      table.SetDescription("Query custom field options in Jira.");
      table.SetProperty("other:XPath", "/json/values");
      table.SetProperty("SupportGetDeleted", "false");
      
      Tables.Add(table);

      // None of the definitions from here to the end sets SupportGetDeleted.
      table = new TableDefinition("PermissionSchemes");
      table.SetDescription("Query the available permission schemes in Jira.");
      table.SetProperty("other:XPath", "/json/permissionSchemes");
      // This nested path sits under the scheme array rather than under issues.
      table.SetProperty("other:SubRepeatElement", "/json/permissionSchemes/permissions");
      
      Tables.Add(table);

      table = new TableDefinition("PermissionGrants");
      table.SetDescription("Query the available permission grants for a permission scheme in Jira.");
      table.SetProperty("other:XPath", "/json/permissions");
      
      Tables.Add(table);

      table = new TableDefinition("ProjectsPermissionScheme");
      table.SetDescription("Query the available permission schemes for a project in Jira.");
      table.SetProperty("other:XPath", "/json");
      
      Tables.Add(table);
      
      table = new TableDefinition("IssueTypes");
      table.SetDescription("Query the available Issue Types in Jira.");
      table.SetProperty("other:XPath", "/json");
      
      Tables.Add(table);

      // WorkflowSchemes is registered only on cloud instances and receives just a description.
      if (IsCloudInstance) {
        table = new TableDefinition("WorkflowSchemes");
        table.SetDescription("Create, modify, delete and query the available workflow schemes in Jira.");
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
