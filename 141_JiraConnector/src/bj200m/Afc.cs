/*
 * Builds the table of REST path templates the connector uses for each Jira table and operation. o
 * fills b with one inner map per lowercase table name, keyed by the operation kind (selection,
 * insertion, update, delete), whose value is an array of relative paths holding placeholders in
 * braces such as {issueid}, {key} or {jql}. Two flags change the table: isCloud swaps the project
 * and user search paths, adds a per-issue changelog path and drops user updates, and
 * useLegacyUserSearch keeps the older user search path on cloud. b stays null until o has run.
 */
using System.Text;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Data.SqlClient;

using System.Diagnostics;
using Microsoft.VisualBasic.CompilerServices;
using CultureInfo = System.Globalization.CultureInfo;
using Encoding = System.Text.Encoding;
using Debug = System.Diagnostics.Debug;
using bj200m;
namespace bj200m
{
    internal class Afc
    {
        /// <summary>
        /// Outer key is the lowercase table name; inner key is the operation kind; value is the
        /// path templates for that pair. A table or operation with no entry has no path registered.
        /// </summary>
        public bj200m.UgZ<string, bj200m.UgZ<bj200m.gcX, string[]>> b;
        /// <summary>
        /// Each call discards any earlier b and builds a complete new table from the two flags, so
        /// the result depends only on isCloud and useLegacyUserSearch, not on earlier calls.
        /// </summary>
        public void o(bool isCloud, bool useLegacyUserSearch)
        {
            this.b = new bj200m.UgZ<string, bj200m.UgZ<bj200m.gcX, string[]>>();
            // One inner map per table: it is filled, stored in b under the table name and then
            // replaced by a new instance before the next table, so no two tables share an inner
            // map.
            bj200m.UgZ<bj200m.gcX, string[]> operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Comment selection offers a whole-issue search with expand and fields limited to
            // comments plus created and updated, the same search filtered by {jql}, and per-issue
            // paths by issue id or key; only the single-comment path is by issue id alone.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "search?expand=comment&fields=comment,updated,created",
                "search?jql={jql}&expand=comment&fields=comment,updated,created",
                "issue/{issueid}/comment",
                "issue/{issuekey}/comment",
                "issue/{issueid}/comment/{id}"
            }));
            // Comment insertion, update and delete need the parent issue, by id or key; update and
            // delete also need the comment {id}.
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "issue/{issueid}/comment",
                "issue/{issuekey}/comment"
            }));
            operations.R(bj200m.gcX.Update, (new string[]
            {
                "issue/{issueid}/comment/{id}",
                "issue/{issuekey}/comment/{id}"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "issue/{issueid}/comment/{id}",
                "issue/{issuekey}/comment/{id}"
            }));
            this.b.R("comments", operations);
            // A new inner map is needed here because the comments map is now held by b; refilling
            // the old one would change the comments entry too.
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Issues are read through the bare search path, created through issue and changed or
            // removed by {id} or {key}.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "search"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "issue"
            }));
            operations.R(bj200m.gcX.Update, (new string[]
            {
                "issue/{id}",
                "issue/{key}"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "issue/{id}",
                "issue/{key}"
            }));
            this.b.R("issues", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Dashboards, like many tables below, register only Selection, so no insertion, update
            // or delete path exists for them.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "dashboard",
                "dashboard/{id}"
            }));
            this.b.R("dashboards", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "groups/picker"
            }));
            this.b.R("groups", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "issuetype",
                "issuetype/{id}"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "issuetype"
            }));
            operations.R(bj200m.gcX.Update, (new string[]
            {
                "issuetype/{id}"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "issuetype/{id}"
            }));
            this.b.R("issuetypes", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Roles can be read, updated and deleted but have no Insertion entry.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "role",
                "role/{id}"
            }));
            operations.R(bj200m.gcX.Update, (new string[]
            {
                "role/{id}"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "role/{id}"
            }));
            this.b.R("roles", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Project roles are read only, through the parent project given by {projectid} or
            // {projectkey}, matching the ProjectId and ProjectKey columns AfS lists for
            // projectroles.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "project/{projectid}/role",
                "project/{projectkey}/role"
            }));
            this.b.R("projectroles", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // When isCloud is true the list path is project/search; otherwise it is project. The
            // single-project paths by {id} and {key} and their expand list are the same in both
            // cases.
            bool check = !isCloud;
            if (!check)
            {
                operations.R(bj200m.gcX.Selection, (new string[]
                {
                    "project/search?expand=description,lead,url,projectKeys",
                    "project/{id}?expand=description,lead,url,projectKeys",
                    "project/{key}?expand=description,lead,url,projectKeys"
                }));
            }
            else
            {
                operations.R(bj200m.gcX.Selection, (new string[]
                {
                    "project?expand=description,lead,url,projectKeys",
                    "project/{id}?expand=description,lead,url,projectKeys",
                    "project/{key}?expand=description,lead,url,projectKeys"
                }));
            }
            // Project insertion, update and delete do not depend on isCloud.
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "project"
            }));
            operations.R(bj200m.gcX.Update, (new string[]
            {
                "project/{id}",
                "project/{key}"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "project/{id}",
                "project/{key}"
            }));
            this.b.R("projects", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Versions are listed per project through {projectId} or {projectKey}, or read singly
            // by {id}; writes go through version and version/{id} without the project.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "project/{projectId}/version",
                "project/{projectKey}/version",
                "version/{id}"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "version"
            }));
            operations.R(bj200m.gcX.Update, (new string[]
            {
                "version/{id}"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "version/{id}"
            }));
            this.b.R("projectversions", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Components follow the same layout as versions: listed per project, read singly by
            // {id}, written through component and component/{id}.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "project/{projectId}/components",
                "project/{projectKey}/components",
                "component/{id}"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "component"
            }));
            operations.R(bj200m.gcX.Update, (new string[]
            {
                "component/{id}"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "component/{id}"
            }));
            this.b.R("projectcomponents", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Boards can be listed, read by {id}, created and deleted, but have no Update entry.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "board",
                "board/{id}"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "board"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "board/{id}"
            }));
            this.b.R("boards", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Sprints can only be read one at a time by {id}; listing all sprints of a board goes
            // through the separate boardsprints table below.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "sprint/{id}"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "sprint"
            }));
            operations.R(bj200m.gcX.Update, (new string[]
            {
                "sprint/{id}"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "sprint/{id}"
            }));
            this.b.R("sprints", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Board sprints are read only and always need {boardId}, the BoardId column AfS
            // registers for boardsprints.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "board/{boardId}/sprint"
            }));
            this.b.R("boardsprints", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Sprint issues need {sprintid}; the second path adds a {jql} filter to the same
            // endpoint.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "sprint/{sprintid}/issue",
                "sprint/{sprintid}/issue?jql={jql}"
            }));
            this.b.R("sprintissues", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Board issues mirror sprint issues: a {boardid} path, with or without a {jql} filter.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "board/{boardid}/issue",
                "board/{boardid}/issue?jql={jql}"
            }));
            this.b.R("boardissues", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Votes register the same two paths for selection, insertion and delete, so the
            // operation kind alone tells which action is meant; there is no Update entry.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "issue/{issueid}/votes",
                "issue/{issuekey}/votes"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "issue/{issueid}/votes",
                "issue/{issuekey}/votes"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "issue/{issueid}/votes",
                "issue/{issuekey}/votes"
            }));
            this.b.R("votes", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // check is true only when isCloud is true and useLegacyUserSearch is false. Examples:
            // cloud without legacy search uses users/search; cloud with legacy search, or any
            // non-cloud case, uses user/search. The group member path is the same in all cases.
            check = (useLegacyUserSearch ? false : isCloud);
            if (!check)
            {
                operations.R(bj200m.gcX.Selection, (new string[]
                {
                    "user/search",
                    "group/member?groupname={groupname}"
                }));
            }
            else
            {
                operations.R(bj200m.gcX.Selection, (new string[]
                {
                    "users/search",
                    "group/member?groupname={groupname}"
                }));
            }
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "user"
            }));
            // User updates are registered only when isCloud is false; on cloud the users table has
            // no Update entry, while insertion and delete use user in both cases.
            check = isCloud;
            if (!check)
            {
                operations.R(bj200m.gcX.Update, (new string[]
                {
                    "user"
                }));
            }
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "user"
            }));
            this.b.R("users", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "mypermissions"
            }));
            this.b.R("mypermissions", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "permissions"
            }));
            this.b.R("permissions", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Statuses can be read by {id} or by {name}; workflowstatuses below registers the
            // identical list.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "status",
                "status/{id}",
                "status/{name}"
            }));
            this.b.R("statuses", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Watchers use the same paths for selection, insertion and delete, keyed by {issueid}
            // or {issuekey}; AfS lists IssueId for this table, and there is no Update entry.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "issue/{issueid}/watchers",
                "issue/{issuekey}/watchers"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "issue/{issueid}/watchers",
                "issue/{issuekey}/watchers"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "issue/{issueid}/watchers",
                "issue/{issuekey}/watchers"
            }));
            this.b.R("watchers", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "workflow"
            }));
            this.b.R("workflows", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Fields can be read and created through field; issuecustomfields below reads the same
            // field path but registers no Insertion.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "field"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "field"
            }));
            this.b.R("fields", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "field"
            }));
            this.b.R("issuecustomfields", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "configuration"
            }));
            this.b.R("configuration", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // The two filter paths expand different sets: the search path expands jql, the
            // single-filter path expands sharedUsers; both expand subscriptions and
            // sharePermissions.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "filter/search?expand=jql,subscriptions,sharePermissions",
                "filter/{id}?expand=sharedUsers,subscriptions,sharePermissions"
            }));
            this.b.R("filters", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "filter/favourite"
            }));
            this.b.R("favouritefilters", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Attachments are read through issue search, limited to the attachment field plus
            // created and updated, but created per issue by id or key and deleted directly by
            // attachment {id}, without the issue.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "search?expand=attachment&fields=attachment,created,updated",
                "search?jql={jql}&expand=attachment&fields=attachment,created,updated"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "issue/{issueid}/attachments/",
                "issue/{issuekey}/attachments/"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "attachment/{id}"
            }));
            this.b.R("attachments", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Worklogs offer both search-based reading and per-issue reading, with per-worklog
            // paths by issue id or key; the search fields here also include project, unlike the
            // other search-based tables.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "search?expand=worklog&fields=worklog,updated,created,project",
                "search?jql={jql}&expand=worklog&fields=worklog,updated,created,project",
                "issue/{issueid}/worklog",
                "issue/{issuekey}/worklog",
                "issue/{issueid}/worklog/{id}",
                "issue/{issuekey}/worklog/{id}"
            }));
            operations.R(bj200m.gcX.Insertion, (new string[]
            {
                "issue/{issueid}/worklog",
                "issue/{issuekey}/worklog"
            }));
            operations.R(bj200m.gcX.Update, (new string[]
            {
                "issue/{issueid}/worklog/{id}",
                "issue/{issuekey}/worklog/{id}"
            }));
            operations.R(bj200m.gcX.Delete, (new string[]
            {
                "issue/{issueid}/worklog/{id}",
                "issue/{issuekey}/worklog/{id}"
            }));
            this.b.R("worklogs", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // When isCloud is true a third path reads the changelog of one issue by {issueid};
            // otherwise only the two search-based paths are registered.
            check = !isCloud;
            if (!check)
            {
                operations.R(bj200m.gcX.Selection, (new string[]
                {
                    "search?expand=changelog&fields=changelog,created,updated",
                    "search?jql={jql}&expand=changelog&fields=changelog,created,updated",
                    "issue/{issueid}/changelog"
                }));
            }
            else
            {
                operations.R(bj200m.gcX.Selection, (new string[]
                {
                    "search?expand=changelog&fields=changelog,created,updated",
                    "search?jql={jql}&expand=changelog&fields=changelog,created,updated"
                }));
            }
            this.b.R("issuechangelogs", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Transitions, fix versions, affected versions, links, components and subtasks each
            // use the same pair: issue search expanded to one field plus created and updated, and
            // that search filtered by {jql}. None of these tables registers any write operation.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "search?expand=transitions&fields=transitions,created,updated",
                "search?jql={jql}&expand=transitions&fields=transitions,created,updated"
            }));
            this.b.R("issuetransitions", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "search?expand=fixVersions&fields=fixVersions,created,updated",
                "search?jql={jql}&expand=fixVersions&fields=fixVersions,created,updated"
            }));
            this.b.R("issuefixversions", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "search?expand=versions&fields=versions,created,updated",
                "search?jql={jql}&expand=versions&fields=versions,created,updated"
            }));
            this.b.R("issueaffectedversions", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "search?expand=issuelinks&fields=issuelinks,created,updated",
                "search?jql={jql}&expand=issuelinks&fields=issuelinks,created,updated"
            }));
            this.b.R("issuelinks", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "issueLinkType",
                "issueLinkType/{id}"
            }));
            this.b.R("issuelinktypes", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "search?expand=components&fields=components,created,updated",
                "search?jql={jql}&expand=components&fields=components,created,updated"
            }));
            this.b.R("issuecomponents", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "search?expand=subtasks&fields=subtasks,created,updated",
                "search?jql={jql}&expand=subtasks&fields=subtasks,created,updated"
            }));
            this.b.R("issuesubtasks", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Security levels need the {securityschemeid} of their scheme, the SecuritySchemeId
            // column AfS lists for this table, while securityschemes below can also be listed
            // without one.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "issuesecurityschemes/{securityschemeid}"
            }));
            this.b.R("securitylevels", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "issuesecurityschemes",
                "issuesecurityschemes/{id}"
            }));
            this.b.R("securityschemes", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Epics can be read singly by {id} or {key}, or listed per board through {boardId},
            // matching the BoardId, Id and Key columns AfS lists for epics.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "epic/{id}",
                "epic/{key}",
                "board/{boardId}/epic"
            }));
            this.b.R("epics", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "projectCategory",
                "projectCategory/{id}"
            }));
            this.b.R("projectcategories", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "auditing/record"
            }));
            this.b.R("audit", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "priority",
                "priority/{id}"
            }));
            this.b.R("issuepriorities", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "settings/columns"
            }));
            this.b.R("issuenavigatordefaultcolumns", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "resolution",
                "resolution/{id}"
            }));
            this.b.R("issueresolutions", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "application-properties/advanced-settings"
            }));
            this.b.R("advancedsettings", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "status",
                "status/{id}",
                "status/{name}"
            }));
            this.b.R("workflowstatuses", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "statuscategory",
                "statuscategory/{id}",
                "statuscategory/{key}"
            }));
            this.b.R("workflowstatuscategories", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "configuration/timetracking/list"
            }));
            this.b.R("timetrackingproviders", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "project/type",
                "project/type/{key}"
            }));
            this.b.R("projecttypes", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "applicationrole",
                "applicationrole/{key}"
            }));
            this.b.R("applicationroles", operations);
            operations = new bj200m.UgZ<bj200m.gcX, string[]>();
            // Custom field options are read singly by option {id} or listed through
            // {CustomFieldId}, whose casing differs from the other placeholders and matches the
            // CustomFieldId column AfS lists for this table.
            operations.R(bj200m.gcX.Selection, (new string[]
            {
                "customFieldOption/{id}",
                "customField/{CustomFieldId}/option"
            }));
            this.b.R("issuecustomfieldoptions", operations);
        }

    }
}
