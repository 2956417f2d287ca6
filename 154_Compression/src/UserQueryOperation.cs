/*
 * Runs OData 4.0 queries against Microsoft Graph directory tables, choosing the request URL from
 * the table name and from id values in the WHERE clause. ProcessRequest applies connection
 * defaults and table metadata, sets paging, select and filter options, picks SourceUrl for
 * relationship tables, runs the base feed query and filters or rewraps errors. OnBeforeSend copies
 * the builder's navigation properties into the expand parameter, and BuildPropertyAliases maps
 * internal property names to column names. The isManagerLookup flag, set in ProcessRequest,
 * changes how aliases are built.
 */
using System;

namespace Compression {
    internal class UserQueryOperation : FeedQueryProcessor, IRequestPart {
        public void ProcessRequest(IRequestContext p) {
            base.ConfigureRequest(p);
            ODataVersionSetting = "4.0";
            ((ODataRequestWriter)this).SetDateTimeOffsetFormat("");
            Query = (QueryOperation)p.GetObject("query");
            AzureAdConnection.ApplyDefaults(Parameters, Connection);
            UrlBuilder = new InlineCountQueryBuilder();
            UseIdUrl = false;
            string tableName = Query.GetStatement().GetTableName();
            // Table metadata supplies other:includeselect (true when absent) and, for
            // devicelocalcredentials, other:TableHref.
            this.options = UriFormatter.GetTableInfo(Connection, Connection.GetCatalog(), Connection.GetSchema(), tableName, true, false);
            bool includeSelect = StringUtil.ToBool(this.options.GetAttribute("other:includeselect"), true);
            if (Query.GetStatement().GetColumnList().Contains("*") || !includeSelect) {
                IncludeSelect = false;
            }
            Parameters.Set("tablename", tableName);
            // Users and groups are capped at 999 rows per page, and tables listed in
            // AzureAdConnection.RoleTableNames turn paging off.
            if (StringUtil.EqualsIgnoreCase(tableName, "users") || StringUtil.EqualsIgnoreCase(tableName, "groups")) {
                MaxPageSize = 999;
            }
            if (StringUtil.IndexOfIgnoreCase(AzureAdConnection.RoleTableNames, tableName) > -1) {
                IsPagingEnabled = false;
            }
            // A query whose only column is named count asks for one row through top=1.
            if (Query.GetSelect().GetColumns().Count() == 1 && StringUtil.EqualsIgnoreCase(Query.GetSelect().GetColumns().Get(0).GetName(), "count")) {
                Parameters.Set("top", "1");
            }
            // For relationship tables the first non-empty id in the order DeviceId, RoleId,
            // UnitId, UserId, GroupId decides the URL, and later ones are ignored.
            string deviceId = UriFormatter.GetFilterValue((ExpressionNode2)Query.GetSelect().GetWhere(), "DeviceId");
            string roleId = UriFormatter.GetFilterValue((ExpressionNode2)Query.GetSelect().GetWhere(), "RoleId");
            string unitId = UriFormatter.GetFilterValue((ExpressionNode2)Query.GetSelect().GetWhere(), "UnitId");
            string userId = UriFormatter.GetFilterValue((ExpressionNode2)Query.GetSelect().GetWhere(), "UserId");
            string groupId = UriFormatter.GetFilterValue((ExpressionNode2)Query.GetSelect().GetWhere(), "GroupId");
            // When no id filter is set, or the id does not fit the table (such as UserId with
            // groupmembers), SourceUrl is not assigned here.
            if (StringUtil.EqualsIgnoreCase(tableName, "deviceregisteredowners") || StringUtil.EqualsIgnoreCase(tableName, "deviceregisteredusers") || StringUtil.EqualsIgnoreCase(tableName, "directoryrolemembers") || StringUtil.EqualsIgnoreCase(tableName, "groupmembers") || StringUtil.EqualsIgnoreCase(tableName, "administrativeunitmembers") || StringUtil.EqualsIgnoreCase(tableName, "userapplicationroleassignments") || StringUtil.EqualsIgnoreCase(tableName, "groupapplicationroleassignments") || StringUtil.EqualsIgnoreCase(tableName, "usermanagers") || StringUtil.EqualsIgnoreCase(tableName, "phoneauthenticationmethods") || StringUtil.EqualsIgnoreCase(tableName, "usermemberships")) {
                string path = "";
                if (!StringUtil.IsNullOrEmpty(deviceId)) {
                    UrlType = "entityhref";
                    // Device, role and unit ids go in quoted parentheses, as in
                    // devices('d1')/registeredOwners, while user and group ids are path segments,
                    // as in users/u1/manager.
                    path = path + "devices('" + StringUtil.UrlEncode(deviceId) + "')";
                    if (StringUtil.EqualsIgnoreCase(tableName, "deviceregisteredowners")) {
                        SourceUrl = AzureAdConnection.BaseUrl + path + "/registeredOwners";
                    } else if (StringUtil.EqualsIgnoreCase(tableName, "deviceregisteredusers")) {
                        SourceUrl = AzureAdConnection.BaseUrl + path + "/registeredUsers";
                    }
                } else if (!StringUtil.IsNullOrEmpty(roleId)) {
                    path = path + "directoryRoles('" + StringUtil.UrlEncode(roleId) + "')";
                    SourceUrl = AzureAdConnection.BaseUrl + path + "/members";
                } else if (!StringUtil.IsNullOrEmpty(unitId)) {
                    path = path + "directory/administrativeUnits('" + StringUtil.UrlEncode(unitId) + "')";
                    SourceUrl = AzureAdConnection.BaseUrl + path + "/members";
                } else if (!StringUtil.IsNullOrEmpty(userId)) {
                    path = path + "users/" + StringUtil.UrlEncode(userId);
                    if (StringUtil.EqualsIgnoreCase(tableName, "userapplicationroleassignments")) {
                        SourceUrl = AzureAdConnection.BaseUrl + path + "/appRoleAssignments";
                        UrlType = "entityhref";
                    } else if (StringUtil.EqualsIgnoreCase(tableName, "usermanagers")) {
                        SourceUrl = AzureAdConnection.BaseUrl + path + "/manager";
                        UrlType = "id";
                    } else if (StringUtil.EqualsIgnoreCase(tableName, "usermemberships")) {
                        SourceUrl = AzureAdConnection.BaseUrl + path + "/memberOf";
                        UrlType = "id";
                        // memberOf and phoneMethods results are read from /json/value/ through the
                        // setcustompaths# parameter.
                        Parameters.Set("setcustompaths#", "/json/value/");
                    } else if (StringUtil.EqualsIgnoreCase(tableName, "phoneauthenticationmethods")) {
                        SourceUrl = AzureAdConnection.BaseUrl + path + "/authentication/phoneMethods";
                        UrlType = "id";
                        Parameters.Set("setcustompaths#", "/json/value/");
                    }
                } else if (!StringUtil.IsNullOrEmpty(groupId)) {
                    path = path + "groups/" + StringUtil.UrlEncode(groupId);
                    if (StringUtil.EqualsIgnoreCase(tableName, "groupapplicationroleassignments")) {
                        SourceUrl = AzureAdConnection.BaseUrl + path + "/appRoleAssignments";
                        UrlType = "entityhref";
                    } else if (StringUtil.EqualsIgnoreCase(tableName, "groupmembers")) {
                        SourceUrl = AzureAdConnection.BaseUrl + path + "/members";
                    }
                }
            }
            // A devicelocalcredentials lookup by id reads one item: TableHref from metadata plus
            // /id?$select=credentials, with select and filter generation off and results read from
            // /json.
            if (StringUtil.EqualsIgnoreCase(tableName, "devicelocalcredentials") && !StringUtil.IsNullOrEmpty(UriFormatter.GetFilterValue((ExpressionNode2)Query.GetSelect().GetWhere(), "id"))) {
                string id = UriFormatter.GetFilterValue((ExpressionNode2)Query.GetSelect().GetWhere(), "id");
                string tableHref = this.options.GetAttribute("other:TableHref");
                SourceUrl = tableHref + "/" + id + "?$select=credentials";
                IncludeSelect = false;
                FilterSupported = false;
                Parameters.Set("setcustompaths", "/json");
            }
            // A usermanagers query with managerid replaces any URL chosen above with that user's
            // directReports, as in users/m1/directReports, and sets isManagerLookup.
            if (StringUtil.EqualsIgnoreCase(tableName, "usermanagers") && !StringUtil.IsNullOrEmpty(UriFormatter.GetFilterValue((ExpressionNode2)Query.GetSelect().GetWhere(), "managerid"))) {
                string managerId = UriFormatter.GetFilterValue((ExpressionNode2)Query.GetSelect().GetWhere(), "managerid");
                SourceUrl = AzureAdConnection.BaseUrl + "users/" + StringUtil.UrlEncode(managerId) + "/directReports";
                UrlType = "entityhref";
                FilterSupported = false;
                isManagerLookup = true;
            }
            // The users table always gets a select clause and ExpandAll, even when the query used
            // * or metadata turned select off.
            if (StringUtil.EqualsIgnoreCase(tableName, "users")) {
                IncludeSelect = true;
                UrlBuilder.SetExpandOption("ExpandAll");
                UrlType = "entityhref";
                ReadOnlyMode = false;
            }
            // TableHref is copied from the final SourceUrl just before running, so it reflects
            // every override above.
            TableHref = SourceUrl;
            UrlBuilder.SetIgnoreCase(false);
            try {
                this.ExecuteQuery(p);
            } catch (Exception ex) {
                string message = StringUtil.GetMessage(ex);
                // Not-found, access-denied and bad-filter messages, and authorization failures on
                // phoneauthenticationmethods, are swallowed, so the query ends without an error.
                // Permission and bad-identifier messages become ODataServiceException, other
                // CodedExceptions rethrow unchanged and anything else is wrapped with code 500.
                bool ignorable = message.Contains("Request_ResourceNotFound") || message.Contains("Caller does not have access") || message.Contains("invalid query filter clause specified") || (message.Contains("Request Authorization failed") && StringUtil.EqualsIgnoreCase(tableName, "phoneauthenticationmethods"));
                if (!ignorable) {
                    if (message.Contains("The user does not have permissions to access this resource.") || message.Contains("The format of the specified identifier is invalid") || message.Contains("Invalid object identifier")) {
                        throw new ODataServiceException(message);
                    }
                    if (ex is CodedException) {
                        throw;
                    }
                    throw new CodedException("500", message, ex);
                }
            }
        }

        /// <summary>
        /// Puts the navigation properties joined by the builder into the expand parameter;
        /// UrlBuilder must still be an InlineCountQueryBuilder here.
        /// </summary>
        public override void OnBeforeSend() {
            Parameters.Set("expand", ((InlineCountQueryBuilder)UrlBuilder).JoinNavProperties());
        }

        /// <summary>
        /// Maps each lowercase internal property name, with dots and slashes turned into
        /// underscores, to the lowercase column name. Internal name address.city on column
        /// AddressCity gives address_city to addresscity; names already equal to the column name
        /// are left out, and a manager lookup adds no name-based aliases.
        /// </summary>
        public override LookupTable<string, string> BuildPropertyAliases(ColumnInfo[] p, bool aa, bool ad) {
            ColumnFilter filter = new ColumnFilter(p);
            LookupTable<string, string> aliases = new LookupTable<string, string>();
            // With ETags on, the three response forms of the etag property all map to the etag
            // column.
            if (UseETags) {
                aliases.Set("_@etag", "etag");
                aliases.Set("entry:entry_etag", "etag");
                aliases.Set("odata.etag", "etag");
            }
            foreach (ColumnInfo column in p) {
                string name = column.GetAttribute("other:internalcolumnname");
                // Columns without an internal name, with the EvdeFen. prefix or marked as
                // navigation get no alias, and during a manager lookup each one sets id to userid.
                if (StringUtil.IsNullOrEmpty(name) || name.IndexOf("EvdeFen.") == 0 || StringUtil.ToBool(column.GetAttribute("other:isnavigation"), false)) {
                    if (isManagerLookup) {
                        aliases.Set("id", "userid");
                    }
                    continue;
                }
                name = name.Replace(".", "_");
                name = name.Replace("/", "_");
                if (StringUtil.EqualsIgnoreCase(name, column.GetName())) {
                    continue;
                }
                name = name.ToLower();
                // When aa is false and ETags are on, the name etag or etag followed by digits,
                // such as etag2, is skipped.
                if (!aa && UseETags && name.IndexOf("etag") == 0 && (name.Length == 4 || StringUtil.IsNumeric(StringHelper2.SubstringFrom(name, 4)))) {
                    continue;
                }
                // When aa is true and ad is false, names the column filter already contains are
                // skipped.
                if (aa && !ad && filter.ContainsColumn(name)) {
                    continue;
                }
                if (!isManagerLookup) {
                    aliases.Set(name.ToLower(), column.GetName().ToLower());
                }
            }
            return aliases;
        }

        protected internal QueryOperation Query = null;
        protected internal IRequestContext request = null;
        protected internal string pendingLink = null;
        protected internal ODataRequest options = null;
        protected internal bool isManagerLookup = false;
    }
}
