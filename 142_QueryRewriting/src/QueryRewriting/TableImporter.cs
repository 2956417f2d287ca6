using System;

using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// Service for ServiceNow table and view metadata query
    /// </summary>
    internal class TableImporter : CommandBase, IRestTask, IRecordProcessor
    {
        /// <summary>
        /// Fetches the metadata of all tables and views.
        /// </summary>
        /// <param name="cmd">A fetch command</param>
        public void ImportTablesAndViews(ImportRequest cmd)
        {
            // preprocess
            Initialize(cmd);

            // initialize some variables
            schemaName = Connection.Mu();
            catalogName = Connection.dz();
            includeSystemTables = Connection.fu("IncludeSystemTables", true);

            // set static request values
            Request.tY("jsonPath", "/json/result");    // result path
            Request.tY("requesttype", "GET");          // request type
            Request.tY("metadatacall", "true");        // metadata call

            // first save tables entities, second views
            if (DbTypeConverter.rq(cmd))
            {
                objectType = "TABLE";
                // The TableList setting overrides the default sys_db_object listing.
                objectList = ImportHelpers.Ce(Connection.MM("TableList"), "sys_db_object");   //list of tables
                FetchObjects();
            }

            if (DbTypeConverter.rB(cmd) && IncludeDatabaseViews)
            {
                objectType = "VIEW";
                // The ViewList setting overrides the default sys_db_view listing.
                objectList = ImportHelpers.Ce(Connection.MM("ViewList"), "sys_db_view");   //list of views

                FetchObjects();
            }
        }


        /// <summary>
        /// Constructs a JSON URL and reads JSON REST resource data.
        /// </summary>
        private void FetchObjects()
        {
            // Encoding is switched off so the field list and user query go out exactly as written,
            // commas included.
            QueryStringBuilder uri = new QueryStringBuilder(Request.pq("BaseUrl") + objectList + "?");
            uri.SetEncodeValues(false);

            string fieldStr = "sys_id,name,super_class";

            // add "label" if "Description" is in selected columns.
            bool includeLabel = ImportHelpers.bw(new string[] { "TableLabels", "TableAndColumnLabels" }, 
                ShowDescriptions, true);
            // The label is also needed when display names replace internal names as table names.
            if (includeLabel || UseDisplayTableNames) fieldStr += ",label";

            uri.AddParam("sysparm_fields", fieldStr);

            // user-specified filter
            string userQuery = Connection.MM("QueryParameter");

            // An empty user filter adds no sysparm_query, so all objects are listed.
            if (!ImportHelpers.dG(userQuery))
            {
                uri.AddParam("sysparm_query", userQuery);
            }

            // do-while splits a query by the page size to make a better progress bar
            //   in IDEs because REST services don't have totalNumberOfRecords.
            PageSize = 10000;
            int totalNumberOfRecords = 0;

            ServiceNowRequest request;
            // The loop always sends at least one request, and it stops once the running offset
            // reaches the total count the service reported for the last request.
            do
            {
                // The URL is re-read from uri on every pass, so each page picks up the limit and
                // offset added at the end of the previous pass.
                Request.tY("url", uri.ToString());    // do not move out of this loop

                // get all tables or views from REST
                request = new ServiceNowRequest(Context);

                Context.dY(request, Request, this);

                // The limit is added only once; on later passes it is already present and stays at
                // PageSize.
                bool hasLimit = uri.HasParam("sysparm_limit");

                // sysparm_limit for records per page
                if (!hasLimit) uri.AddParam("sysparm_limit", ImportHelpers.dN(PageSize));

                // sysparm_offset for offset position of records
                totalNumberOfRecords += PageSize;

                // The first pass adds the offset, and later passes replace its value through
                // PrependParam rather than adding a second one.
                if (uri.HasParam("sysparm_offset"))
                {
                    uri.PrependParam("sysparm_offset", ImportHelpers.dN(totalNumberOfRecords));
                }
                else
                {
                    uri.AddParam("sysparm_offset", ImportHelpers.dN(totalNumberOfRecords));
                }

                // loop condition
            } while (totalNumberOfRecords < request.GetTotalCount());
        }


        /// <summary>
        /// This method is called repeatedly for each row of result set.
        /// </summary>
        public void ProcessTableRecord(ImportRecord row)
        {
            string tableLabel = row.pq("label");
            string tableInternal = CommandBase.NormalizeSystemName(row.pq("name"), true);
            // With display names the label is used, falling back to the internal name when it is
            // empty, and reserved words are applied to the result.
            string tableFull = UseDisplayTableNames ? 
                ImportHelpers.j(reservedWords, ImportHelpers.Ce(tableLabel, tableInternal), true) : 
                tableInternal;  // apply the reserved words when display table names are used

            // skip a blank table name and reserved views
            bool skip = ImportHelpers.dG(tableFull) || IsReservedView(tableInternal);
            
            if (!skip)
            {
                // The row is cleared before the fields for each table are filled in, so no value
                // carries over from the previous table.
                Context.Bo().pM("*");
                Context.tu("TableName", tableFull);
                Context.tu("TableType", objectType);     // TABLE or VIEW
                Context.tu("BaseSchemaName", schemaName);
                Context.tu("BaseCatalogName", catalogName);
                // Only tables report support for fetching deleted rows; views always report false.
                Context.tu("SupportGetDeleted", ImportHelpers.Cr("TABLE", objectType)?"true":"false");
                Context.tu("Description", tableLabel);
                Context.tu("other:internalname", tableInternal);
                Context.tu("other:parenttableid", row.pq("super_class_value"));
                Context.tu("other:parentsysid", row.pq("sys_id"));

                // Names starting with "system_" are hidden only when system tables are excluded;
                // they are still listed, but flagged as hidden.
                bool hidden = !includeSystemTables && ImportHelpers.bp(tableInternal, "system_", true);
                Context.tu("IsHidden", hidden?"true":"false");

                Context.Bt();
            }
        }


        /// <summary>
        /// Returns no display text.
        /// </summary>
        public string GetDisplayText()
        {
            // not supported
            string text = null;
            return text;
        }


        /// <summary>
        /// List of reserved words.
        /// </summary>
        private ItemList<string> reservedWords = new ItemList<string>();


        /// <summary>
        /// Schema name for inproacess database.
        /// </summary>
        private string schemaName;


        /// <summary>
        /// Catalog name for inproacess database.
        /// </summary>
        private string catalogName;


        /// <summary>
        /// Whether to include system tables.
        /// </summary>
        private bool includeSystemTables;


        /// <summary>
        /// Type of object to query
        /// </summary>
        private string objectType;


        /// <summary>
        /// List of tables to query
        /// </summary>
        private string objectList;
    }
}
