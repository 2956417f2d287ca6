/*
 * Builds a two-level lookup table: the outer map goes from a resource name such as "issues" or
 * "sprints" to an inner map, and the inner map goes from a REST verb to an array of relative URL
 * templates. BuildRoutes is the only method. It fills the public Routes field from scratch, so
 * Routes stays null until it runs, and each later call replaces the whole table. isCloud picks
 * between cloud and server templates across many resources. legacyUserSearch and
 * viewIssueUserSearch together pick the user search path, and jqlSearch moves issue-data searches
 * to the search/jql path, but only on cloud. Placeholders in braces, such as {issueid} or {jql},
 * are left in the strings as written, and nothing here substitutes them.
 */
namespace JiraConnector
{
    internal class JiraRouteTable
    {
        /// <summary>
        /// The outer key is the resource name and the inner key is the verb. Each inner value is an
        /// array of alternative templates for that verb, kept in the order they are listed below.
        /// The field is public and writable, but only BuildRoutes assigns it.
        /// </summary>
        public RouteMap<string, RouteMap<RestVerb, string[]>> Routes;

        /// <summary>
        /// jqlSearch has an effect only when isCloud is true. viewIssueUserSearch matters only when
        /// the user search falls back to the user/search family, which happens on server or when
        /// legacyUserSearch is set.
        /// </summary>
        public void BuildRoutes(bool isCloud, bool legacyUserSearch, bool viewIssueUserSearch, bool jqlSearch)
        {
            // Computed once so that every issue-data search below switches together. Example:
            // isCloud=false and jqlSearch=true gives false, so server hosts keep the plain search
            // path whatever jqlSearch says.
            bool useJqlEndpoint = isCloud && jqlSearch;
            // Assigned before any entry is added, so a table from an earlier call is discarded
            // rather than merged with the new one.
            Routes = new RouteMap<string, RouteMap<RestVerb, string[]>>();
            // verbs is reused as a variable. After each resource is stored it is pointed at a new
            // RouteMap, so the next resource's Set calls go into a fresh map and not into the one
            // just registered.
            RouteMap<RestVerb, string[]> verbs = new RouteMap<RestVerb, string[]>();
            // Comments are read through an issue search that asks for the comment field plus
            // updated, created and project. The two branches differ only in the search path and in
            // whether an expand=comment parameter is added.
            if (useJqlEndpoint)
            {
                // Same five entries in the same order as the other branch: an unfiltered search, a
                // {jql}-filtered search, comments by issue id, comments by issue key, and one
                // comment by {id} under an issue id.
                verbs.Set(RestVerb.Get, new string[5] { "search/jql?fields=comment,updated,created,project", "search/jql?jql={jql}&fields=comment,updated,created,project", "issue/{issueid}/comment", "issue/{issuekey}/comment", "issue/{issueid}/comment/{id}" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[5] { "search?expand=comment&fields=comment,updated,created,project", "search?jql={jql}&expand=comment&fields=comment,updated,created,project", "issue/{issueid}/comment", "issue/{issuekey}/comment", "issue/{issueid}/comment/{id}" });
            }
            // Post, Put and Delete each list an {issueid} form followed by an {issuekey} form. Put
            // and Delete also carry the comment {id}.
            verbs.Set(RestVerb.Post, new string[2] { "issue/{issueid}/comment", "issue/{issuekey}/comment" });
            verbs.Set(RestVerb.Put, new string[2] { "issue/{issueid}/comment/{id}", "issue/{issuekey}/comment/{id}" });
            verbs.Set(RestVerb.Delete, new string[2] { "issue/{issueid}/comment/{id}", "issue/{issuekey}/comment/{id}" });
            Routes.Set("comments", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // The issues resource uses the bare search path with no query string. It is chosen by
            // the same useJqlEndpoint flag as the issue-data searches.
            verbs.Set(RestVerb.Get, new string[1] { useJqlEndpoint ? "search/jql" : "search" });
            verbs.Set(RestVerb.Post, new string[1] { "issue" });
            // Put and Delete accept either an {id} or a {key} placeholder, listed in that order.
            verbs.Set(RestVerb.Put, new string[2] { "issue/{id}", "issue/{key}" });
            verbs.Set(RestVerb.Delete, new string[2] { "issue/{id}", "issue/{key}" });
            Routes.Set("issues", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[2] { "dashboard", "dashboard/{id}" });
            Routes.Set("dashboards", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Cloud adds a group lookup by groupId ahead of groups/picker, while server registers
            // only groups/picker. The array therefore holds two entries on cloud and one on
            // server, and groups/picker sits at index 1 on cloud but index 0 on server.
            if (isCloud)
            {
                verbs.Set(RestVerb.Get, new string[2] { "group?groupId={Id}", "groups/picker" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[1] { "groups/picker" });
            }
            Routes.Set("groups", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Issue types, and roles below, follow one pattern: Get lists all or one by {id}, Post
            // goes to the collection, and Put and Delete address one item by {id}.
            verbs.Set(RestVerb.Get, new string[2] { "issuetype", "issuetype/{id}" });
            verbs.Set(RestVerb.Post, new string[1] { "issuetype" });
            verbs.Set(RestVerb.Put, new string[1] { "issuetype/{id}" });
            verbs.Set(RestVerb.Delete, new string[1] { "issuetype/{id}" });
            Routes.Set("issuetypes", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[2] { "role", "role/{id}" });
            verbs.Set(RestVerb.Post, new string[1] { "role" });
            verbs.Set(RestVerb.Put, new string[1] { "role/{id}" });
            verbs.Set(RestVerb.Delete, new string[1] { "role/{id}" });
            Routes.Set("roles", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Role actors have no Put; Get, Post and Delete all share the one {roleid} path.
            verbs.Set(RestVerb.Get, new string[1] { "role/{roleid}/actors" });
            verbs.Set(RestVerb.Post, new string[1] { "role/{roleid}/actors" });
            verbs.Set(RestVerb.Delete, new string[1] { "role/{roleid}/actors" });
            Routes.Set("roleactors", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Project roles are read-only here, addressed through the project by {projectid} or
            // {projectkey}.
            verbs.Set(RestVerb.Get, new string[2] { "project/{projectid}/role", "project/{projectkey}/role" });
            Routes.Set("projectroles", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // The same two project forms, each extended with {roleid}, serve Get, Post and Delete
            // alike.
            verbs.Set(RestVerb.Get, new string[2] { "project/{projectid}/role/{roleid}", "project/{projectkey}/role/{roleid}" });
            verbs.Set(RestVerb.Post, new string[2] { "project/{projectid}/role/{roleid}", "project/{projectkey}/role/{roleid}" });
            verbs.Set(RestVerb.Delete, new string[2] { "project/{projectid}/role/{roleid}", "project/{projectkey}/role/{roleid}" });
            Routes.Set("projectroleactors", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Cloud lists projects through project/search and server through project. The by-{id}
            // and by-{key} templates and the expand list are the same in both branches, so both
            // arrays hold three entries in the same order.
            if (isCloud)
            {
                verbs.Set(RestVerb.Get, new string[3] { "project/search?expand=description,lead,url,projectKeys,issueTypes", "project/{id}?expand=description,lead,url,projectKeys,issueTypes", "project/{key}?expand=description,lead,url,projectKeys,issueTypes" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[3] { "project?expand=description,lead,url,projectKeys,issueTypes", "project/{id}?expand=description,lead,url,projectKeys,issueTypes", "project/{key}?expand=description,lead,url,projectKeys,issueTypes" });
            }
            verbs.Set(RestVerb.Post, new string[1] { "project" });
            verbs.Set(RestVerb.Put, new string[2] { "project/{id}", "project/{key}" });
            verbs.Set(RestVerb.Delete, new string[2] { "project/{id}", "project/{key}" });
            Routes.Set("projects", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // projectsissuetypes reuses only the project listing template from projects, with the
            // same expand list that includes issueTypes, and registers no write verbs.
            if (isCloud)
            {
                verbs.Set(RestVerb.Get, new string[1] { "project/search?expand=description,lead,url,projectKeys,issueTypes" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[1] { "project?expand=description,lead,url,projectKeys,issueTypes" });
            }
            Routes.Set("projectsissuetypes", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // The first two Get templates are scoped to a project by id or key, while the third
            // addresses one version by its own {id}. The write verbs use only the unscoped version
            // path. Components below follow the same shape.
            verbs.Set(RestVerb.Get, new string[3] { "project/{projectId}/version", "project/{projectKey}/version", "version/{id}" });
            verbs.Set(RestVerb.Post, new string[1] { "version" });
            verbs.Set(RestVerb.Put, new string[1] { "version/{id}" });
            verbs.Set(RestVerb.Delete, new string[1] { "version/{id}" });
            Routes.Set("projectversions", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[3] { "project/{projectId}/components", "project/{projectKey}/components", "component/{id}" });
            verbs.Set(RestVerb.Post, new string[1] { "component" });
            verbs.Set(RestVerb.Put, new string[1] { "component/{id}" });
            verbs.Set(RestVerb.Delete, new string[1] { "component/{id}" });
            Routes.Set("projectcomponents", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Boards offer Get, Post and Delete but no Put.
            verbs.Set(RestVerb.Get, new string[2] { "board", "board/{id}" });
            verbs.Set(RestVerb.Post, new string[1] { "board" });
            verbs.Set(RestVerb.Delete, new string[1] { "board/{id}" });
            Routes.Set("boards", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Sprints are listed per board through {BoardId}, with a capital B, while boardsprints
            // below writes {boardId}. The placeholder names are kept exactly as written.
            verbs.Set(RestVerb.Get, new string[2] { "board/{BoardId}/sprint", "sprint/{id}" });
            verbs.Set(RestVerb.Post, new string[1] { "sprint" });
            verbs.Set(RestVerb.Put, new string[1] { "sprint/{id}" });
            verbs.Set(RestVerb.Delete, new string[1] { "sprint/{id}" });
            Routes.Set("sprints", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "board/{boardId}/sprint" });
            Routes.Set("boardsprints", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Each of these sprint and board issue lists has an unfiltered form and a form that
            // appends a {jql} query parameter.
            verbs.Set(RestVerb.Get, new string[2] { "sprint/{sprintid}/issue", "sprint/{sprintid}/issue?jql={jql}" });
            Routes.Set("sprintissues", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[2] { "board/{boardid}/issue", "board/{boardid}/issue?jql={jql}" });
            Routes.Set("boardissues", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "board/{boardid}/configuration" });
            Routes.Set("boardconfiguration", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Votes, and watchers further down, register the same {issueid} and {issuekey} pair
            // for Get, Post and Delete, with no Put.
            verbs.Set(RestVerb.Get, new string[2] { "issue/{issueid}/votes", "issue/{issuekey}/votes" });
            verbs.Set(RestVerb.Post, new string[2] { "issue/{issueid}/votes", "issue/{issuekey}/votes" });
            verbs.Set(RestVerb.Delete, new string[2] { "issue/{issueid}/votes", "issue/{issuekey}/votes" });
            Routes.Set("votes", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Server always takes this branch, and on cloud only legacyUserSearch sends it here.
            // Examples: isCloud=false with viewIssueUserSearch=true gives user/viewissue/search;
            // isCloud=true with legacyUserSearch=false gives users/search, whatever
            // viewIssueUserSearch is.
            if (!isCloud || legacyUserSearch)
            {
                if (viewIssueUserSearch)
                {
                    verbs.Set(RestVerb.Get, new string[1] { "user/viewissue/search" });
                }
                else
                {
                    verbs.Set(RestVerb.Get, new string[1] { "user/search" });
                }
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[1] { "users/search" });
            }
            verbs.Set(RestVerb.Post, new string[1] { "user" });
            // Put on user is registered only on server, so on cloud the users map has no Put
            // entry. Post and Delete are present on both.
            if (!isCloud)
            {
                verbs.Set(RestVerb.Put, new string[1] { "user" });
            }
            verbs.Set(RestVerb.Delete, new string[1] { "user" });
            Routes.Set("users", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Cloud can list group members by groupname or by groupId, while server offers only
            // the groupname form, so the array holds two entries or one.
            if (isCloud)
            {
                verbs.Set(RestVerb.Get, new string[2] { "group/member?groupname={groupname}", "group/member?groupId={groupId}" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[1] { "group/member?groupname={groupname}" });
            }
            Routes.Set("groupsusers", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Repeats the user-search decision made for users, so issuesusers and projectsusers
            // get the same Get template as users' Get.
            if (!isCloud || legacyUserSearch)
            {
                if (viewIssueUserSearch)
                {
                    verbs.Set(RestVerb.Get, new string[1] { "user/viewissue/search" });
                }
                else
                {
                    verbs.Set(RestVerb.Get, new string[1] { "user/search" });
                }
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[1] { "users/search" });
            }
            // The same verbs value is stored under two keys. verbs is then pointed at a new map,
            // so neither key receives any later entries.
            Routes.Set("issuesusers", verbs);
            Routes.Set("projectsusers", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // mypermissions and permissions are single read-only templates with no placeholders.
            verbs.Set(RestVerb.Get, new string[1] { "mypermissions" });
            Routes.Set("mypermissions", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "permissions" });
            Routes.Set("permissions", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Three Get forms: all statuses, one by {id} and one by {name}. workflowstatuses
            // further down registers the identical list.
            verbs.Set(RestVerb.Get, new string[3] { "status", "status/{id}", "status/{name}" });
            Routes.Set("statuses", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[2] { "issue/{issueid}/watchers", "issue/{issuekey}/watchers" });
            verbs.Set(RestVerb.Post, new string[2] { "issue/{issueid}/watchers", "issue/{issuekey}/watchers" });
            verbs.Set(RestVerb.Delete, new string[2] { "issue/{issueid}/watchers", "issue/{issuekey}/watchers" });
            Routes.Set("watchers", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Get uses the singular workflow path with a search and expand query. Post and Put use
            // the plural workflows/create and workflows/update paths, and Delete addresses one
            // workflow by {entityid}.
            verbs.Set(RestVerb.Get, new string[1] { "workflow/search?expand=default,operations" });
            verbs.Set(RestVerb.Post, new string[1] { "workflows/create" });
            verbs.Set(RestVerb.Put, new string[1] { "workflows/update" });
            verbs.Set(RestVerb.Delete, new string[1] { "workflow/{entityid}" });
            Routes.Set("workflows", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // fields and issuecustomfields both read from the field path; only fields adds Post.
            verbs.Set(RestVerb.Get, new string[1] { "field" });
            verbs.Set(RestVerb.Post, new string[1] { "field" });
            Routes.Set("fields", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "field" });
            Routes.Set("issuecustomfields", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "configuration" });
            Routes.Set("configuration", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Both filter Get templates carry the same expand list, so the search and the
            // single-filter-by-{id} form request the same optional parts.
            verbs.Set(RestVerb.Get, new string[2] { "filter/search?expand=description,jql,favourite,favouritedCount,sharePermissions,subscriptions", "filter/{id}?expand=description,jql,favourite,favouritedCount,sharePermissions,subscriptions" });
            Routes.Set("filters", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // filtersusers reads one filter by {filterid} and registers nothing else.
            verbs.Set(RestVerb.Get, new string[1] { "filter/{filterid}" });
            Routes.Set("filtersusers", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "issuesecurityschemes/level/member" });
            Routes.Set("issuesecuritylevelmembers", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "filter/favourite" });
            Routes.Set("favouritefilters", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Attachments are found through an issue search, as comments are. Post uploads under
            // an issue by id or key, while Delete addresses an attachment by its own {id}, with no
            // issue in the path.
            if (useJqlEndpoint)
            {
                verbs.Set(RestVerb.Get, new string[2] { "search/jql?fields=attachment,created,updated,project", "search/jql?jql={jql}&fields=attachment,created,updated,project" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[2] { "search?expand=attachment&fields=attachment,created,updated,project", "search?jql={jql}&expand=attachment&fields=attachment,created,updated,project" });
            }
            verbs.Set(RestVerb.Post, new string[2] { "issue/{issueid}/attachments", "issue/{issuekey}/attachments" });
            verbs.Set(RestVerb.Delete, new string[1] { "attachment/{id}" });
            Routes.Set("attachments", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            if (useJqlEndpoint)
            {
                // Six entries in both branches, in the same order: two searches, then the issue
                // worklog list by id and by key, then one worklog by {id} under an issue id and
                // under an issue key.
                verbs.Set(RestVerb.Get, new string[6] { "search/jql?fields=worklog,updated,created,project", "search/jql?jql={jql}&fields=worklog,updated,created,project", "issue/{issueid}/worklog", "issue/{issuekey}/worklog", "issue/{issueid}/worklog/{id}", "issue/{issuekey}/worklog/{id}" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[6] { "search?expand=worklog&fields=worklog,updated,created,project", "search?jql={jql}&expand=worklog&fields=worklog,updated,created,project", "issue/{issueid}/worklog", "issue/{issuekey}/worklog", "issue/{issueid}/worklog/{id}", "issue/{issuekey}/worklog/{id}" });
            }
            // The write verbs cover both issue forms, and Put and Delete also need the worklog
            // {id}.
            verbs.Set(RestVerb.Post, new string[2] { "issue/{issueid}/worklog", "issue/{issuekey}/worklog" });
            verbs.Set(RestVerb.Put, new string[2] { "issue/{issueid}/worklog/{id}", "issue/{issuekey}/worklog/{id}" });
            verbs.Set(RestVerb.Delete, new string[2] { "issue/{issueid}/worklog/{id}", "issue/{issuekey}/worklog/{id}" });
            Routes.Set("worklogs", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // The choice is nested: the search path depends on useJqlEndpoint only inside the
            // cloud branch, and cloud adds a third per-issue changelog template. The array
            // therefore has three entries on cloud and two on server. Unlike most search/jql
            // forms, these keep expand=changelog.
            if (isCloud)
            {
                if (useJqlEndpoint)
                {
                    verbs.Set(RestVerb.Get, new string[3] { "search/jql?expand=changelog&fields=changelog,created,updated,project", "search/jql?jql={jql}&expand=changelog&fields=changelog,created,updated,project", "issue/{issueid}/changelog" });
                }
                else
                {
                    verbs.Set(RestVerb.Get, new string[3] { "search?expand=changelog&fields=changelog,created,updated,project", "search?jql={jql}&expand=changelog&fields=changelog,created,updated,project", "issue/{issueid}/changelog" });
                }
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[2] { "search?expand=changelog&fields=changelog,created,updated,project", "search?jql={jql}&expand=changelog&fields=changelog,created,updated,project" });
            }
            Routes.Set("issuechangelogs", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // The search/jql forms keep expand=transitions and put it before jql. Neither branch
            // requests the project field.
            if (useJqlEndpoint)
            {
                verbs.Set(RestVerb.Get, new string[2] { "search/jql?expand=transitions&fields=transitions,created,updated", "search/jql?expand=transitions&jql={jql}&fields=transitions,created,updated" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[2] { "search?expand=transitions&fields=transitions,created,updated", "search?jql={jql}&expand=transitions&fields=transitions,created,updated" });
            }
            Routes.Set("issuetransitions", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // For fix versions, affected versions, issue links, components and subtasks, the
            // search/jql forms send only fields, while the plain search forms also send a matching
            // expand parameter. All of them request created and updated but not project.
            if (useJqlEndpoint)
            {
                verbs.Set(RestVerb.Get, new string[2] { "search/jql?fields=fixVersions,created,updated", "search/jql?jql={jql}&fields=fixVersions,created,updated" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[2] { "search?expand=fixVersions&fields=fixVersions,created,updated", "search?jql={jql}&expand=fixVersions&fields=fixVersions,created,updated" });
            }
            Routes.Set("issuefixversions", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            if (useJqlEndpoint)
            {
                verbs.Set(RestVerb.Get, new string[2] { "search/jql?fields=versions,created,updated", "search/jql?jql={jql}&fields=versions,created,updated" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[2] { "search?expand=versions&fields=versions,created,updated", "search?jql={jql}&expand=versions&fields=versions,created,updated" });
            }
            Routes.Set("issueaffectedversions", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            if (useJqlEndpoint)
            {
                verbs.Set(RestVerb.Get, new string[2] { "search/jql?fields=issuelinks,created,updated", "search/jql?jql={jql}&fields=issuelinks,created,updated" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[2] { "search?expand=issuelinks&fields=issuelinks,created,updated", "search?jql={jql}&expand=issuelinks&fields=issuelinks,created,updated" });
            }
            Routes.Set("issuelinks", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Issue link types use camel-case paths, listing all or one by {id}.
            verbs.Set(RestVerb.Get, new string[2] { "issueLinkType", "issueLinkType/{id}" });
            Routes.Set("issuelinktypes", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            if (useJqlEndpoint)
            {
                verbs.Set(RestVerb.Get, new string[2] { "search/jql?fields=components,created,updated", "search/jql?jql={jql}&fields=components,created,updated" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[2] { "search?expand=components&fields=components,created,updated", "search?jql={jql}&expand=components&fields=components,created,updated" });
            }
            Routes.Set("issuecomponents", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            if (useJqlEndpoint)
            {
                verbs.Set(RestVerb.Get, new string[2] { "search/jql?fields=subtasks,created,updated", "search/jql?jql={jql}&fields=subtasks,created,updated" });
            }
            else
            {
                verbs.Set(RestVerb.Get, new string[2] { "search?expand=subtasks&fields=subtasks,created,updated", "search?jql={jql}&expand=subtasks&fields=subtasks,created,updated" });
            }
            Routes.Set("issuesubtasks", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Security levels are read through one scheme by {securityschemeid}, while
            // securityschemes below lists all schemes or one by {id}.
            verbs.Set(RestVerb.Get, new string[1] { "issuesecurityschemes/{securityschemeid}" });
            Routes.Set("securitylevels", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[2] { "issuesecurityschemes", "issuesecurityschemes/{id}" });
            Routes.Set("securityschemes", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Epics are read singly by {id} or {key}, or listed per board through {boardId}.
            verbs.Set(RestVerb.Get, new string[3] { "epic/{id}", "epic/{key}", "board/{boardId}/epic" });
            Routes.Set("epics", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[2] { "projectCategory", "projectCategory/{id}" });
            Routes.Set("projectcategories", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "auditing/record" });
            Routes.Set("audit", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Priorities, and resolutions below, offer a search listing plus a lookup by {id}.
            verbs.Set(RestVerb.Get, new string[2] { "priority/search", "priority/{id}" });
            Routes.Set("issuepriorities", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "settings/columns" });
            Routes.Set("issuenavigatordefaultcolumns", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[2] { "resolution/search", "resolution/{id}" });
            Routes.Set("issueresolutions", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "application-properties/advanced-settings" });
            Routes.Set("advancedsettings", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[3] { "status", "status/{id}", "status/{name}" });
            Routes.Set("workflowstatuses", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Status categories can be read all together, by {id} or by {key}.
            verbs.Set(RestVerb.Get, new string[3] { "statuscategory", "statuscategory/{id}", "statuscategory/{key}" });
            Routes.Set("workflowstatuscategories", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "configuration/timetracking/list" });
            Routes.Set("timetrackingproviders", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[2] { "project/type", "project/type/{key}" });
            Routes.Set("projecttypes", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[2] { "applicationrole", "applicationrole/{key}" });
            Routes.Set("applicationroles", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "field/{CustomFieldId}/context" });
            Routes.Set("customfieldcontext", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Get mixes three addressing styles: options by {CustomFieldId}, one option by
            // {optionId}, and options within a {Context}. The last of these prefixes the id with
            // customfield_ in the path, while the write templates use field/{CustomFieldId}
            // without that prefix.
            verbs.Set(RestVerb.Get, new string[3] { "customField/{CustomFieldId}/option", "customFieldOption/{optionId}", "field/customfield_{CustomFieldId}/context/{Context}/option" });
            verbs.Set(RestVerb.Delete, new string[1] { "field/{CustomFieldId}/context/{Context}/option/{optionId}" });
            verbs.Set(RestVerb.Post, new string[1] { "field/{CustomFieldId}/context/{Context}/option" });
            verbs.Set(RestVerb.Put, new string[1] { "field/{CustomFieldId}/context/{Context}/option" });
            Routes.Set("issuecustomfieldoptions", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[1] { "worklog/deleted" });
            Routes.Set("worklogdeleted", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Permission schemes can be listed or deleted by {id}. Grants below are read within
            // one scheme by {schemeId}, either all of them or one by {id}.
            verbs.Set(RestVerb.Get, new string[1] { "permissionscheme" });
            verbs.Set(RestVerb.Delete, new string[1] { "permissionscheme/{id}" });
            Routes.Set("permissionschemes", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            verbs.Set(RestVerb.Get, new string[2] { "permissionscheme/{schemeId}/permission", "permissionscheme/{schemeId}/permission/{id}" });
            Routes.Set("permissiongrants", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // Lists the {projectKey} form first, the reverse of the id-then-key order most other
            // resources use.
            verbs.Set(RestVerb.Get, new string[2] { "project/{projectKey}/permissionscheme", "project/{projectId}/permissionscheme" });
            Routes.Set("projectspermissionscheme", verbs);
            verbs = new RouteMap<RestVerb, string[]>();
            // On server nothing is set, so workflowschemes is still registered but its verb map
            // holds no entries. On cloud all four verbs are present.
            if (isCloud)
            {
                verbs.Set(RestVerb.Get, new string[2] { "workflowscheme", "workflowscheme/{id}" });
                verbs.Set(RestVerb.Post, new string[1] { "workflowscheme" });
                verbs.Set(RestVerb.Delete, new string[1] { "workflowscheme/{id}" });
                verbs.Set(RestVerb.Put, new string[1] { "workflowscheme/{id}" });
            }
            Routes.Set("workflowschemes", verbs);
        }
    }
}
