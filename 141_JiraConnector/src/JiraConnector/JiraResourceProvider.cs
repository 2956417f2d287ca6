/*
 * Supplies column metadata for the Jira tables. Initialize decides by table name how metadata is
 * gathered: a table in listedTables gets its column names and unknown custom fields from the base
 * provider, Issues goes through base initialization, and any other name gets neither.
 * RegisterResources points requests at BaseUrl plus "field" and registers a schema mapper built
 * from the base field map and customFields. GetResourceFiles maps lowercase table names to cloud
 * or server script files.
 */
using System;
using System.Data;
using System.Runtime;
using System.Xml.Schema;
using System.Web;
using EvdeFen.ODBCm;
using System.Transactions;

namespace JiraConnector{
internal class JiraResourceProvider : ScriptTableProvider {
    /// <summary>
    /// True only when the IncludeMetadataDescription connection property equals "Columns", ignoring
    /// case.
    /// </summary>
    private bool includeColumnDescriptions = false;
    /// <summary>
    /// Starts empty and is replaced only for Issues on a cloud instance with column descriptions
    /// enabled. The mapper receives whatever map is held here when RegisterResources runs.
    /// </summary>
    private RouteMap<string, string> customFields = new RouteMap<string,string>();
    /// <summary>
    /// Initialize checks TableName against this list before it checks for Issues. Issues must
    /// therefore stay out of the list, or it would lose base initialization and the custom-field
    /// load.
    /// </summary>
    private static string[] listedTables = new string[] { "Attachments",
                                              "Comments",
                                              "FavouriteFilters",
                                              "Filters",
                                              "FiltersUsers",
                                              "IssueChangeLogs",
                                              "IssueCustomFieldOptions",
                                              "Projects",
                                              "ProjectRoleActors",
                                              "Roles",
                                              "RoleActors",
                                              "TimeTrackingProviders",
                                              "Users",
                                              "Watchers",
                                              "Worklogs",
                                              "Groups",
                                              "IssueTypes",
                                              "GroupsUsers",
                                              "IssuesUsers",
                                              "ProjectsUsers",
                                              "PermissionSchemes",
                                              "PermissionGrants",
                                              "IssueSecurityLevelMembers",
                                              "WorkflowSchemes"};
    
    public override void Initialize() {
      bool isListedTable = ConnectionStringParser.Contains(listedTables, TableName, true);
      bool isIssues = ConnectionStringParser.EqualsIgnoreCase(TableName, "Issues");
      includeColumnDescriptions = ConnectionStringParser.EqualsIgnoreCase(ConnectionProperties.GetValue("IncludeMetadataDescription"), "Columns");
      
      // Listed tables skip base.Initialize entirely and use only the two base lookups.
      if (isListedTable) {
        GetColumnName();
        base.GetUnknownCustomFields();
      }
      else if (isIssues) {
        // Custom fields are fetched only when column descriptions are requested on a cloud
        // instance; otherwise the map stays empty.
        if (includeColumnDescriptions && IsCloudInstance) {
          customFields = new CustomFieldLoader().GetCustomFields(Request);
        }
        
        base.Initialize();
      }
    }
    
    /// <summary>
    /// The path is built by plain concatenation, which adds no separator. An XPathRoot of "/" reads
    /// from the document root.
    /// </summary>
    public override void RegisterResources() {
      ((JiraRequestBase)this).RequestPath = ((JiraRequestBase)this).BaseUrl + "field";
      XPathRoot = "/";
      // The mapper takes the customFields object held at this moment, so a later reassignment of
      // the field does not reach it.
      Processors.Register(new CustomFieldSchemaMapper(base.FieldMap,
            customFields));
    }
    
    /// <summary>
    /// Nothing is done with the row.
    /// </summary>
    public override void Complete(ResultRow row) {
    }
    
    /// <summary>
    /// Keys are lowercase table names. Issues maps to the same file on both kinds of instance. The
    /// cloud branch adds 24 names and the server branch adds 18, so filters, filtersusers,
    /// issuecustomfieldoptions, timetrackingproviders, issuesecuritylevelmembers and
    /// workflowschemes have a file only on cloud.
    /// </summary>
    public override UserInputStore GetResourceFiles() {
      UserInputStore files = new UserInputStore();

      files.Put("issues", "IssuesInternal.rsd");
                 
                 if (IsCloudInstance) {
files.Put("attachments", "AttachmentsCloudInternal.rsd");
                 files.Put("comments", "CommentsCloudInternal.rsd");
                 files.Put("favouritefilters", "FavouriteFiltersCloudInternal.rsd");
                 files.Put("filters", "FiltersCloudInternal.rsd");
                 files.Put("filtersusers", "FiltersUsersCloudInternal.rsd");
                 files.Put("issuechangelogs", "IssueChangelogsCloudInternal.rsd");
                 files.Put("issuecustomfieldoptions", "IssueCustomFieldOptionsCloudInternal.rsd");
                 files.Put("projects", "ProjectsCloudInternal.rsd");
                 files.Put("projectroleactors", "ProjectRoleActorsCloudInternal.rsd");
                 files.Put("roleactors", "RoleActorsCloudInternal.rsd");
                 files.Put("roles", "RolesCloudInternal.rsd");
                 files.Put("timetrackingproviders", "TimeTrackingProvidersCloudInternal.rsd");
                 files.Put("users", "UsersCloudInternal.rsd");
                 files.Put("watchers", "WatchersCloudInternal.rsd");
                 files.Put("worklogs", "WorklogsCloudInternal.rsd");
                 files.Put("permissionschemes", "PermissionSchemesCloudInternal.rsd");
                 files.Put("permissiongrants", "PermissionGrantsCloudInternal.rsd");
                 files.Put("groupsusers", "GroupsUsersCloudInternal.rsd");
                 files.Put("groups", "GroupsCloudInternal.rsd");
                 files.Put("issuesusers", "IssuesUsersCloudInternal.rsd");
                 files.Put("projectsusers", "ProjectsUsersCloudInternal.rsd");
                 files.Put("issuesecuritylevelmembers", "IssueSecurityLevelMembersCloudInternal.rsd");
                 files.Put("workflowschemes", "WorkflowSchemesCloudInternal.rsd");
                 files.Put("issuetypes", "IssueTypesCloudInternal.rsd");
                 }
                 else {
                 files.Put("attachments", "AttachmentsServerInternal.rsd");
                 files.Put("comments", "CommentsServerInternal.rsd");
                 files.Put("favouritefilters", "FavouriteFiltersServerInternal.rsd");
                 files.Put("issuechangelogs", "IssueChangelogsServerInternal.rsd");
                 files.Put("projects", "ProjectsServerInternal.rsd");
                 files.Put("projectroleactors", "ProjectRoleActorsServerInternal.rsd");
                 files.Put("roleactors", "RoleActorsServerInternal.rsd");
                 files.Put("roles", "RolesServerInternal.rsd");
                 files.Put("users", "UsersServerInternal.rsd");
                 files.Put("watchers", "WatchersServerInternal.rsd");
                 files.Put("worklogs", "WorklogsServerInternal.rsd");
                 files.Put("permissionschemes", "PermissionSchemesServerInternal.rsd");
                 files.Put("permissiongrants", "PermissionGrantsServerInternal.rsd");
                 files.Put("groups", "GroupsServerInternal.rsd");
                 files.Put("groupsusers", "GroupsUsersServerInternal.rsd");
                 files.Put("issuesusers", "IssuesUsersServerInternal.rsd");
                 files.Put("projectsusers", "ProjectsUsersServerInternal.rsd");
                 files.Put("issuetypes", "IssueTypesServerInternal.rsd");
                 }

      return files;
    }
    
    /// <summary>
    /// Sets IsDBGenerated to true only for a column that is both a key and an identity, then always
    /// calls the base implementation.
    /// </summary>
    public override void MarkDbGenerated(ColumnInfo column) {
      if (column.IsKey() && column.IsIdentity()) {
        Request.SetValue("IsDBGenerated", "true");
      }
      
      base.MarkDbGenerated(column);
    }
  }
}
