/*
 * Holds the catalog of tables and views that QueryCatalog instances answer from. Static maps keyed
 * by upper-cased provider name hold a name lookup and a list of row descriptors for each provider.
 * LoadCatalog, or ForJira, assigns one provider's entries to a new instance, and GetProperty,
 * HasProperty, GetAllValues and GetRows then read from them. Initialize registers the JIRA row
 * list, and PopulateRows fills it with one string array per table or view. Provider and table
 * names are upper-cased with the invariant culture before every lookup, so stored keys match only
 * if they are upper-case.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;

namespace JiraConnector {
  partial class QueryCatalog {
    /// <summary>
    /// Static map from upper-cased provider name to that provider's name lookup. It is shared by
    /// every instance and read by HasCatalog and LoadCatalog. Keys are compared after
    /// ToUpperInvariant, so an entry stored under a lower-case name would never match.
    /// </summary>
    static RouteMap<string, RouteMap<string, string>> catalogs;
    /// <summary>
    /// Static map from upper-cased provider name to its row descriptors. Initialize fills it for
    /// JIRA.
    /// </summary>
    static RouteMap<string, List<string[]>> rowSets;
    /// <summary>
    /// Per-instance lookup assigned by LoadCatalog. It stays null when the provider is unknown, and
    /// GetProperty and GetAllValues dereference it, so they expect a catalog that LoadCatalog
    /// found.
    /// </summary>
    RouteMap<string, string> lookup;
    /// <summary>
    /// Per-instance rows taken from rowSets under the same key; null for an unknown provider.
    /// </summary>
    List<string[]> rows;

    /// <summary>
    /// Returns null for a null or empty name instead of throwing, and also returns null when the
    /// name has no entry. The name is upper-cased with the invariant culture first, so
    /// "attachments" and "Attachments" both look up "ATTACHMENTS".
    /// </summary>
    public String GetProperty(string tableName) {
      string unsupportedMessage = null;
      bool zstring1 = string.IsNullOrEmpty(tableName);
      
      if (zstring1) {
        return unsupportedMessage;
      }
      string _tableName = (tableName).ToUpperInvariant();

      // Checking for the key before reading keeps a missing name on the null result path rather
      // than reaching the read.
      bool zstring2 = this.lookup.ContainsKey(_tableName);
      if (zstring2) {
        unsupportedMessage = (this.lookup.R(_tableName));
      }

      return unsupportedMessage;
    }

    /// <summary>
    /// Returns the instance's list itself, not a copy, so changes made by the caller show up in
    /// later calls on this instance. The result is null if LoadCatalog found no provider.
    /// </summary>
    public List<string[]> GetRows() {
      List<string[]> columns = this.rows;
      return columns;
    }

    /// <summary>
    /// True exactly when GetProperty returns non-null. A null or empty name, an unknown name, and a
    /// name whose stored value is null all give false.
    /// </summary>
    public bool HasProperty(string tableName) {
      bool b = !(GetProperty(tableName) == null);
      return b;
    }

    /// <summary>
    /// Sizes the result array from the map, then fills it in enumeration order with an index that
    /// starts at zero. Each item is cast to string, which throws InvalidCastException for an item
    /// of another type.
    /// </summary>
    public string[] GetAllValues() {
      CookieEnumerator enumerator3 = this.lookup.B();
      string[] tables = new string[this.lookup.U()];
      int i = 0;
      while (enumerator3.AO()) {
        tables[i++] = ((string) enumerator3.Au());
      }
      return tables;
    }

    /// <summary>
    /// Shorthand for LoadCatalog("JIRA"). The name is upper-cased anyway, so the result is the same
    /// as for "jira".
    /// </summary>
    public static QueryCatalog ForJira() {
      QueryCatalog instance = LoadCatalog((("JIRA")));
      return instance;
    }

    /// <summary>
    /// Upper-cases the name before the check, so "Jira" and "JIRA" give the same answer. A null
    /// provider throws NullReferenceException from ToUpperInvariant.
    /// </summary>
    public static bool HasCatalog(string provider) {
      string _provider = (provider).ToUpperInvariant();
      bool b = catalogs.ContainsKey(_provider);
      return b;
    }

    /// <summary>
    /// Always returns a new instance, even for an unknown provider; in that case lookup and rows
    /// stay null, so callers should check HasCatalog first. Both fields are taken from the static
    /// maps under the same upper-cased key.
    /// </summary>
    public static QueryCatalog LoadCatalog(string provider) {
      string _provider = (provider).ToUpperInvariant();
      QueryCatalog instance = new QueryCatalog();

      bool b = catalogs.ContainsKey(_provider);
      if (b) {
        instance.lookup = catalogs.R(_provider);
        instance.rows = rowSets.R(_provider);
      }
      return instance;
    }

    /// <summary>
    /// Creates the JIRA row list, registers it in rowSets under the upper-cased name, and only then
    /// fills it through PopulateRows.
    /// </summary>
    static void Initialize() {
      List<string[]> columns = new BatchList<string[]>();
      rowSets.R((("JIRA")).ToUpper(), columns);
      PopulateRows(columns);
    }

    /// <summary>
    /// Each row is one string array. Element 0 is the kind, TABLE or VIEW, followed by key/value
    /// pairs: "title" and "description" come first in every row, then optional "other:" flags with
    /// the value "true". The Attachments row thus has 7 elements: the kind plus three pairs, the
    /// last being other:isinternal=true.
    /// </summary>
    static void PopulateRows(List<string[]> columns) {
      columns.Add(new string [] {"VIEW","title","AdvancedSettings","description","Query the application properties that are accessible on the Advanced Settings page."});
      columns.Add(new string [] {"VIEW","title","ApplicationRoles","description","Query all application roles. In Jira, application roles are managed using the Application access configuration page."});
      // Several titles, such as Attachments here, are added twice back to back, and Projects
      // appears twice with rows in between. The list keeps every copy in insertion order, so
      // GetRows returns the duplicates.
      columns.Add(new string [] {"TABLE","title","Attachments","description","Query, insert and delete the available Attachments in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"TABLE","title","Attachments","description","Query, insert and delete the available Attachments in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","Audit","description","Query the audit log of your Jira account."});
      columns.Add(new string [] {"VIEW","title","BoardConfiguration","description","Query the agile Board Configuration in Jira."});
      // other:useJql appears on this row and on SprintIssues only.
      columns.Add(new string [] {"VIEW","title","BoardIssues","description","Query the agile Board Issues in Jira.","other:useJql","true"});
      columns.Add(new string [] {"TABLE","title","Boards","description","Query, insert and delete the agile Boards in Jira."});
      columns.Add(new string [] {"VIEW","title","BoardSprints","description","Query the agile Sprints related to a Jira Board."});
      // Rows can carry more than one flag. This one has isinternal and IsSearch, giving 9
      // elements. Flag keys also differ in letter case between flags, as with isinternal and
      // IsSearch.
      columns.Add(new string [] {"TABLE","title","Comments","description","Query, create, modify and delete the available Comment types in Jira.","other:isinternal","true","other:IsSearch","true"});
      columns.Add(new string [] {"TABLE","title","Comments","description","Query, create, modify and delete the available Comment types in Jira.","other:isinternal","true","other:IsSearch","true"});
      columns.Add(new string [] {"VIEW","title","Configuration","description","Query the available Configurations in Jira."});
      columns.Add(new string [] {"VIEW","title","CustomFieldContext","description","Returns a list of contexts for a custom field in Jira."});
      columns.Add(new string [] {"VIEW","title","Dashboards","description","Query the available Dashboards in Jira."});
      columns.Add(new string [] {"VIEW","title","Epics","description","Query all the Epics."});
      columns.Add(new string [] {"VIEW","title","FavouriteFilters","description","Query the favourite Filters in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","FavouriteFilters","description","Query the favourite Filters in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","Fields","description","Query the available System and Custom Fields in Jira."});
      columns.Add(new string [] {"VIEW","title","Filters","description","Query the set up Filters in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","FiltersUsers","description","Query the users that filters are shared with.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","Groups","description","Query the available Groups in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","Groups","description","Query the available Groups in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","GroupsUsers","description","Query the users available in Jira and their associated groups.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","GroupsUsers","description","Query the users available in Jira and their associated groups.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","IssueAffectedVersions","description","Query the Affected Versions of an issue in Jira.","other:IsSearch","true"});
      // Flag order is not fixed: here IsSearch comes before isinternal, the reverse of the
      // Comments rows.
      columns.Add(new string [] {"VIEW","title","IssueChangelogs","description","Query the available IssueChangelogs in Jira.","other:IsSearch","true","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","IssueChangelogs","description","Query the available IssueChangelogs in Jira.","other:IsSearch","true","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","IssueComponents","description","Query the available IssueComponents in Jira.","other:IsSearch","true"});
      columns.Add(new string [] {"VIEW","title","IssueCustomFieldOptionsCloudInternal","description","Query the set up Issue Custom Field Options in Jira. This resource is not available when using OAuth authentication. Specifying at least CUSTOMFIELDID, or ID is required.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","IssueCustomFields","description","Query the available Custom Fields in Jira."});
      columns.Add(new string [] {"VIEW","title","IssueFixVersions","description","Query the available IssueFixVersions in Jira.","other:IsSearch","true"});
      columns.Add(new string [] {"VIEW","title","IssueLinks","description","Query the available IssueLinks in Jira.","other:IsSearch","true"});
      columns.Add(new string [] {"VIEW","title","IssueLinkTypes","description","Lists all the issue link types."});
      columns.Add(new string [] {"VIEW","title","IssueNavigatorDefaultColumns","description","Query the default issue navigator columns."});
      columns.Add(new string [] {"VIEW","title","IssuePriorities","description","Query the list of all issue priorities."});
      columns.Add(new string [] {"VIEW","title","IssueResolutions","description","Query the list of all issue resolution values."});
      columns.Add(new string [] {"VIEW","title","IssueSecurityLevelMembers","description","Query the members of issue security level entities.","other:isinternal","true"});
      // Issues is the only row carrying the other:isissues flag.
      columns.Add(new string [] {"TABLE","title","Issues","description","Create, modify, delete and query Issues in Jira.","other:isissues","true","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","IssueSubtasks","description","Query the available IssueSubtasks in Jira.","other:IsSearch","true"});
      columns.Add(new string [] {"VIEW","title","IssuesUsers","description","Query the available Users in Jira and their issues.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","IssuesUsers","description","Query the available Users in Jira and their issues.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","IssueTransitions","description","Query the available IssueTransitions in Jira.","other:IsSearch","true"});
      columns.Add(new string [] {"TABLE","title","IssueTypes","description","Query the available Issue Types in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"TABLE","title","IssueTypes","description","Query the available Issue Types in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","MyPermissions","description","Query the available Permissions of the current user in Jira."});
      columns.Add(new string [] {"VIEW","title","PermissionGrants","description","Query the available permission grants for a permission scheme in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","PermissionGrants","description","Query the available permission grants for a permission scheme in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","Permissions","description","Query the available Permissions in Jira."});
      columns.Add(new string [] {"VIEW","title","PermissionSchemes","description","Query the available permission schemes in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","PermissionSchemes","description","Query the available permission schemes in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","ProjectCategories","description","Query all the project categories."});
      columns.Add(new string [] {"TABLE","title","ProjectComponents","description","Query, create, modify, and delete the available Components of a project in Jira."});
      columns.Add(new string [] {"TABLE","title","ProjectRoleActors","description","Query the actors who act in a role for specific projects in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"TABLE","title","ProjectRoleActors","description","Query the actors who act in a role for specific projects in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","ProjectRoles","description","Query roles for all projects in Jira."});
      columns.Add(new string [] {"TABLE","title","Projects","description","Query, update, insert and delete the available Projects in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","ProjectsIssueTypes","description","Query the available Issue Types of projects."});
      columns.Add(new string [] {"VIEW","title","ProjectsPermissionScheme","description","Query the available permissions schemes for a project in Jira."});
      columns.Add(new string [] {"TABLE","title","Projects","description","Query, update, insert and delete the available Projects in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","ProjectsUsers","description","Query the available Users in Jira and their projects.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","ProjectsUsers","description","Query the available Users in Jira and their projects.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","ProjectTypes","description","Query the list of all issue priorities."});
      columns.Add(new string [] {"TABLE","title","ProjectVersions","description","Query,create, modify and delete the available Versions of a project in Jira."});
      columns.Add(new string [] {"TABLE","title","RoleActors","description","Query the default actors for project roles in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"TABLE","title","RoleActors","description","Query the default actors for project roles in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"TABLE","title","Roles","description","Query the available roles in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"TABLE","title","Roles","description","Query the available roles in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","SecurityLevels","description","Query all the created security levels."});
      columns.Add(new string [] {"VIEW","title","SecuritySchemes","description","Query all the created security schemes."});
      // The second and last row with other:useJql, matching BoardIssues.
      columns.Add(new string [] {"VIEW","title","SprintIssues","description","Query the agile Sprint Issues in Jira.","other:useJql","true"});
      columns.Add(new string [] {"TABLE","title","Sprints","description","Query,create, modify and delete the agile Sprints in Jira."});
      columns.Add(new string [] {"VIEW","title","Statuses","description","Query the possible Statuses in Jira."});
      columns.Add(new string [] {"VIEW","title","TimeTrackingProviders","description","Query the list of all time tracking providers.","other:isinternal","true"});
      columns.Add(new string [] {"TABLE","title","Users","description","Query the available Users in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"TABLE","title","Users","description","Query the available Users in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","Votes","description","Query the available Votes in Jira."});
      columns.Add(new string [] {"VIEW","title","Watchers","description","Query the available Watchers in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","Watchers","description","Query the available Watchers in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"TABLE","title","Workflows","description","Query the available Workflows in Jira."});
      columns.Add(new string [] {"TABLE","title","WorkflowSchemes","description","Create, modify, delete and query the available workflow schemes in Jira.","other:isinternal","true"});
      columns.Add(new string [] {"VIEW","title","WorkflowStatusCategories","description","Query the list of all status categories."});
      columns.Add(new string [] {"VIEW","title","WorkflowStatuses","description","Query the list of all statuses associated with workflows."});
      columns.Add(new string [] {"VIEW","title","WorklogDeleted","description","Queries the deleted worklogs in your Jira account."});
      // The list ends with Worklogs, added twice with the same two flags as Comments.
      columns.Add(new string [] {"TABLE","title","Worklogs","description","Create, modify, delete and query the available Worklogs in Jira.","other:isinternal","true","other:IsSearch","true"});
      columns.Add(new string [] {"TABLE","title","Worklogs","description","Create, modify, delete and query the available Worklogs in Jira.","other:isinternal","true","other:IsSearch","true"});
    }
  }
}
