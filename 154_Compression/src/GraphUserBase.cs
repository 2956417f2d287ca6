/*
 * Fetches one user from Microsoft Graph with a column list built from the driver's metadata, then
 * trims each returned row to those columns. ConfigureConnection fills request parameters and
 * connection defaults, builds the user URL with a $select list from BuildSelectList, and invokes
 * an upload procedure with this object as the response sink. BuildSelectList fills the shared
 * fields selectClause and flattenedColumns: selectClause goes into the collections parameter, and
 * flattenedColumns decides which columns TrimColumns keeps.
 */
namespace Compression {
    internal class GraphUserBase : ODataRequestWriter, IRequestPart, IResponseSink {
        internal string includeFields;
        internal string excludeFields;

        public void ConfigureConnection(IRequestContext p) {
            this.ConfigureRequest(p);
            DriverConnection connection = (DriverConnection)p.GetObject("connection");
            ConnectionStringBuilder.PopulateConnectionProperties(p, Parameters, connection);
            ApplyGraphDefaults(Parameters, connection);
            string environment = StringUtil.DefaultIfEmpty(connection.GetProperty("AzureEnvironment"), "GLOBAL");
            string url = CloudEndpoints.GetGraphBase(environment) + "v1.0/users/";
            string userId = p.GetInput("UserId");
            includeFields = p.GetInput("IncludeFields");
            excludeFields = p.GetInput("ExcludeFields");
            if (StringUtil.IsNullOrEmpty(userId)) {
                throw new CodedException("500", "Column UserId is required");
            }
            // IncludeFields and ExcludeFields exclude each other, and setting both fails before
            // any metadata is read.
            if (!StringUtil.IsNullOrEmpty(includeFields) && !StringUtil.IsNullOrEmpty(excludeFields)) {
                throw new CodedException("500", "Only one of IncludeFields and ExcludeFields can be specified.");
            }
            // BuildSelectList must run before the collections parameter is set, because it fills
            // selectClause. For user id u1 and columns displayName and mail the URL ends in
            // users/u1?$select=displayName,mail.
            url = url + StringUtil.UrlEncode(userId) + "?$select=" + BuildSelectList(p);
            Parameters.Set("url", url);
            Parameters.Set("urlType", "id");
            Parameters.Set("httpmethod", "GET");
            Parameters.Set("directurl", url);
            Parameters.Set("odataversion", "4.0");
            Parameters.Set("collections", selectClause);
            try {
                p.Invoke(new ConnectionUploadProcedure(), Parameters, this);
            } catch (CodedException ex) {
                // Only the user-not-found and missing-permission messages are rethrown, as a new
                // CodedException with code 500 and the same message.
                if (StringUtil.GetMessage(ex).Contains("User not found")) {
                    throw new CodedException("500", StringUtil.GetMessage(ex));
                }
                if (StringUtil.GetMessage(ex).Contains("Calling principal does not have required MSGraph permissions")) {
                    throw new CodedException("500", StringUtil.GetMessage(ex));
                }
            }
        }

        /// <summary>
        /// Reads column metadata rows and keeps only those of the Users table, skipping userid and
        /// deviceEnrollmentLimit. The result is a comma-separated, URL-encoded list with the
        /// trailing comma trimmed.
        /// </summary>
        private string BuildSelectList(IRequestContext p) {
            BatchResponse[] rows = p.GetRows(ProcedureRegistry.CreateOperation(), Parameters);
            string selectList = "";
            foreach (BatchResponse row in rows) {
                if (StringUtil.EqualsIgnoreCase(row.Get("columnname"), "userid") || StringUtil.EqualsIgnoreCase(row.Get("columnname"), "deviceEnrollmentLimit") || !StringUtil.EqualsIgnoreCase(row.Get("tablename"), "Users")) {
                    continue;
                }
                // Collection columns go into selectClause before the include and exclude checks,
                // so they are recorded even when those checks drop them from the select list.
                if (StringUtil.ToBool(row.Get("other:iscollection"), false)) {
                    selectClause = selectClause + row.Get("columnname") + ",";
                }
                string columnName = row.Get("columnname");
                // For a name with an underscore only the part before the first underscore is
                // selected, once, while the full name is kept for trimming;
                // employeeOrgData_division selects employeeOrgData. Such names starting with
                // mailboxSettings are skipped.
                if (columnName.IndexOf("_") > -1) {
                    if (columnName.StartsWith("mailboxSettings")) {
                        continue;
                    }
                    columnName = StringHelper2.Substring(columnName, 0, columnName.IndexOf("_"));
                    if (!IsFieldIncluded(row, columnName)) {
                        continue;
                    }
                    if (!selectList.Contains(columnName)) {
                        selectList = selectList + StringUtil.UrlEncode(columnName) + ",";
                    }
                    flattenedColumns.Add(row.Get("columnname"));
                } else {
                    if (!IsFieldIncluded(row, columnName)) {
                        continue;
                    }
                    selectList = selectList + StringUtil.UrlEncode(columnName) + ",";
                    flattenedColumns.Add(columnName);
                }
            }
            if (selectList.EndsWith(",")) {
                selectList = StringUtil.TrimEnd(selectList, ',');
            }
            if (selectClause.EndsWith(",")) {
                selectClause = StringUtil.TrimEnd(selectClause, ',');
            }
            return selectList;
        }

        /// <summary>
        /// Fills only empty values: the v1.0 Graph URL for the Azure environment (GLOBAL when
        /// unset), OData 4.0, version 2.0, common-tenant OAuth URLs and JSON. It always removes
        /// user and password and sets Retry-After, in seconds, as the retry header.
        /// </summary>
        private static void ApplyGraphDefaults(BatchResponse p, DriverConnection connection) {
            string environment = StringUtil.DefaultIfEmpty(connection.GetProperty("AzureEnvironment"), "GLOBAL");
            string graphBase = CloudEndpoints.GetGraphBase(environment);
            string url = graphBase + "v1.0/";
            if (StringUtil.IsNullOrEmpty(p.Get("url"))) {
                p.Set("url", url);
            }
            if (StringUtil.IsNullOrEmpty(p.Get("odataversion"))) {
                p.Set("odataversion", "4.0");
            }
            if (StringUtil.IsNullOrEmpty(p.Get("version"))) {
                p.Set("version", "2.0");
            }
            if (StringUtil.IsNullOrEmpty(p.Get("OAuthAuthorizationUrl"))) {
                p.Set("OAuthAuthorizationUrl", CloudEndpoints.GetAuthorizeUrl(environment, "common", 1));
            }
            if (StringUtil.IsNullOrEmpty(p.Get("OAuthAccessTokenUrl"))) {
                p.Set("OAuthAccessTokenUrl", CloudEndpoints.GetTokenUrl(environment, "common", 1));
            }
            if (StringUtil.IsNullOrEmpty(p.Get("format"))) {
                p.Set("format", "JSON");
            }
            p.Remove("user");
            p.Remove("password");
            p.Set("retryHeaderTimeToWaitName", "Retry-After");
            p.Set("retryHeaderTimeUnit", "second");
        }

        /// <summary>
        /// A non-empty include list wins, and the field must be in it; otherwise a non-empty
        /// exclude list removes listed fields, and with neither list every field is included.
        /// </summary>
        private bool IsFieldIncluded(BatchResponse p, string fieldName) {
            bool included = true;
            if (!StringUtil.IsNullOrEmpty(includeFields)) {
                if (!StringUtil.ContainsItem(includeFields, fieldName, true)) {
                    included = false;
                }
            } else if (!StringUtil.IsNullOrEmpty(excludeFields)) {
                if (StringUtil.ContainsItem(excludeFields, fieldName, true)) {
                    included = false;
                }
            }
            return included;
        }

        public virtual void Execute(IRequestContext p) {
        }

        public string GetOperationName() {
            return "";
        }

        /// <summary>
        /// Removes from the current row every key of the given response that is not in
        /// flattenedColumns, then commits the row, so BuildSelectList must have run first.
        /// </summary>
        public void TrimColumns(BatchResponse p) {
            ColumnSchema columns = (ColumnSchema)Context.GetCurrentRow().GetColumns();
            foreach (string key in p.GetKeys()) {
                if (!StringUtil.ListContains(flattenedColumns, key, true)) {
                    columns.Remove(key);
                }
            }
            Context.CommitRow();
        }

        internal string selectClause = "";
        internal RowList<string> flattenedColumns = new RowList<string>();
    }
}
