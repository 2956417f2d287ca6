using System;
using System.Xml;

namespace ixterex
{
    /// <summary>
    /// The class is responsible for processing the results of executing the 
    /// search query based on the object type and object name passed to the 
    /// Search.Search element.
    /// </summary>
    class MBR : MBH, WJ, Rp
    {
        // private variables
        MIn connection; // DataSource connection element
        MYF columnTypes = new MYF();
        string tableName = ""; // Stores Table Name
        MYY joinedTables = new MYY();
        MYQ<string, string> navigationTargets = new MYQ<string, string>();
        MYQ<string, string> navigationIsCollection = new MYQ<string, string>();

        #region Element and AttributeHandler interface methods

        /// <summary>
        /// Processes the MIn search query created in the xml to be converted in real time
        /// to a search query that will be returned to the protocol through httprunner 
        /// search element
        /// </summary>
        /// <param name="element">actually a MdA that represents the search.search element from the xml</param>
        public void IA(MdA element)
        {

            Y(element);
            this.V(element);

        }

        /// <summary>
        /// Prepares the system to receive result data, then processes the ODATA search
        /// query created in the xml to be converted in real time to a search query that
        /// will be returned to the protocol through httprunner search element
        /// </summary>
        /// <param name="element">actually a MdA that represents the search.search element from the xml</param>
        public void V(MdA element)
        {
            // initialize system attributes
            MoX service = (MoX)element.Qy("language.service");
            this.connection = service.AT("_connection");
            MIn query = service.AT("_query");

            this.tableName = query.GetAttr("table");

            cfy.SetAttr("entityset", this.tableName);

            int rowCount = 0;
            int limit = 0; // the maximum rows limit to return
            // initialize attributes
            cfy.SetAttr("urltype", "search");

            // use the id url when one was supplied
            if (!MTH.Mj(element.AG("id")) && this.n)
            {
                cfy.SetAttr("url", element.AG("id"));
                cfy.SetAttr("urltype", "id");

            }
            if (!MTH.Mj(element.AG("inlinedata")))
            {
                cfy.SetAttr("data", element.AG("inlinedata"));
            }
            if (!MTH.Mj(element.AG("directurl")))
            {
                // url provided in query so we know it is an normal query
                cfy.SetAttr("directurl", element.AG("directurl"));
                cfy.SetAttr("url", element.AG("directurl"));
                cfy.SetAttr("urltype", "direct");
                if (!MTH.Mj(element.AG("urltype")))
                {
                    cfy.SetAttr("urltype", element.AG("urltype"));
                }

            }
            if (!MTH.Mj(element.AG("rows@next")))
            {
                String nextPage = element.AG("rows@next");
                // Without a count prefix the token is treated as a plain URL and numbering
                // restarts at zero.
                rowCount = 0;
                //check to see if limit was set
                if (!MTH.Mj(query.GetAttr("limit")))
                {
                    // The limit is read here too because the direct next-page URL skips the block
                    // below that normally reads it; H then makes AddEntry prefix the count onto
                    // next-page links.
                    limit = MTH.Mv(query.GetAttr("limit"));
                    this.H = true;
                }
                if (nextPage.IndexOf("|") > -1)
                {
                    rowCount = MTH.Mv(Mnn.N(nextPage, 0, nextPage.IndexOf("|")));
                    nextPage = Mnn.J(nextPage, nextPage.IndexOf("|") + 1);
                }
                cfy.SetAttr("url", nextPage);
                cfy.SetAttr("directurl", nextPage);
                cfy.SetAttr("urltype", "direct");
            }
            // run the new column query
            cfy.SetAttr("query:table", query.GetAttr("table"));
            cfy.SetAttr("connectionobject", this.connection.GetAttr("connectionobject"));

            x.Clear();
            element.yk(new WY(), cfy, this);
            // Only the first column element is read for navigation data; StoreNavigation expects
            // the navtables, navtargets and naviscollection lists there.
            MdQ firstColumn = (MdQ)x.U(0); // get row results
            this.StoreNavigation(firstColumn);

            String navigateUrl = "";
            String navigationTable = "";

            // A navigate-from URL applies only to plain searches; id, direct and next-page
            // requests already carry a full URL.
            if (cfy.GetAttr("urltype").Equals("search") && !MTH.Mj(this.connection.GetAttr("navigatefromurl")))
            {
                navigateUrl = this.connection.GetAttr("navigatefromurl");
                // A trailing slash is dropped first so the last "/" found is the one before the
                // entity name, for example "Orders(5)/" becomes "Orders(5)".
                if (navigateUrl.LastIndexOf("/") + 1 == navigateUrl.Length)
                {
                    navigateUrl = Mnn.N(navigateUrl, 0, navigateUrl.Length - 1);
                }
                int nameStart = navigateUrl.LastIndexOf("/") + 1;
                int keyStart = navigateUrl.LastIndexOf("(");

                // The URL must end in "name(key)"; the name must start after the last slash and
                // before the opening bracket, otherwise the entity set cannot be cut out.
                if (nameStart == -1 || keyStart == -1 || nameStart >= keyStart)
                {
                    throw MvJ.d("Search", "The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.");
                }

                // For "…/Orders(5)" this takes "Orders", the table whose columns are listed next.
                navigationTable = Mnn.N(navigateUrl, nameStart, keyStart);

                this.cfy.SetAttr("query:table", navigationTable);
                this.cfy.SetAttr("connectionobject", this.connection.GetAttr("connectionobject"));

                x.Clear();
                element.yk(new WY(), this.cfy, this);

                bool found = false;
                for (int i = 0; i < x.d(); i++)
                {
                    MdQ column = (MdQ)x.U(i);
                    string columnTarget = column.J("other:int_columnname");
                    if (MTH.Mj(columnTarget))
                    {
                        columnTarget = column.J("columnname");
                    }
                    string columnName = column.J("columnname");

                    // A column named "Inline" plus the navigation property, whose target is the
                    // queried table, links the two; "InlineLines" appends "/Lines" to the URL, 6
                    // being the length of "Inline".
                    if (columnTarget.ToLower().Equals(query.GetAttr("table").ToLower()) && columnName.StartsWith("Inline"))
                    {
                        navigateUrl = navigateUrl + "/" + Mnn.J(columnName, 6);
                        found = true;
                        break;
                    }
                }

                // The navigate URL is only usable when such a link exists, so the search stops
                // rather than reading the wrong entity set.
                if (!found)
                {
                    throw MvJ.d("Search", "Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", query.GetAttr("table"));
                }

            }

            // get the primary key fields and set them to key name and types
            MYY keyColumns = new MYY();
            // Without id URLs, records are addressed by their key values, so the key names and
            // types are gathered in column order as comma lists.
            if (!this.n)
            {
                this.cfy.SetAttr("query:table", query.GetAttr("table"));
                this.cfy.SetAttr("connectionobject", this.connection.GetAttr("connectionobject"));

                x.Clear();
                element.yk(new WY(), this.cfy, this);

                String keyNames = "";
                String keyTypes = "";
                for (int i = 0; i < x.d(); i++)
                {

                    MdQ column = (MdQ)x.U(i);
                    bool isKey = MTH.MX(column.J("iskey"), false);
                    String columnName = column.J("other:int_columnname");
                    if (MTH.Mj(columnName))
                    {
                        columnName = column.J("columnname");
                    }
                    String dataType = column.J("other:DataSourceDataType");
                    if (MTH.Mj(dataType))
                    {
                        dataType = MBH.J(column.J("systemdatatype"));
                    }

                    // The internal "MelmeTro.Id" column is never a real key of the source and is
                    // left out of the key lists.
                    if (isKey && !columnName.Equals("MelmeTro.Id"))
                    {
                        if (keyNames.Length == 0)
                        {
                            keyNames += columnName;
                            keyTypes += dataType;
                        }
                        else
                        {
                            keyNames += "," + columnName;
                            keyTypes += "," + dataType;
                        }
                        keyColumns.Add(columnName);
                    }
                }
                this.cfy.SetAttr("keynames", keyNames);
                this.cfy.SetAttr("keytypes", keyTypes);
            }
            String select = query.GetAttr("ODataSelect");
            String expand = query.GetAttr("ODataExpand");

            // Joined tables are only needed when related records are expanded into the same row.
            if (expand.Length > 0)
            {
                this.joinedTables = this.SplitToList(query.GetAttr("ODataJoinedTables"));
            }

            // Paging, selection, expansion and ordering options are only built for generated URLs;
            // a direct URL already holds its own options.
            if (MTH.Mj(cfy.GetAttr("directurl")))
            {

                if (!MTH.Mj(query.GetAttr("limit")))
                {
                    cfy.SetAttr("top", query.GetAttr("limit"));
                    limit = MTH.Mv(query.GetAttr("limit"));
                    this.H = true;
                }
                cfy.SetAttr("skip", query.GetAttr("offset"));

                // if select is not empty then make sure the primary key values are selected too
                if (!MTH.Mj(select))
                {
                    // Key columns are added to a non-empty select so every row still has the
                    // values needed to address it later; the check is a substring match, so a key
                    // contained in another selected name is not added.
                    for (int i = 0; i < keyColumns.d(); i++)
                    {
                        String keyName = (String)keyColumns.U(i);
                        if (select.IndexOf(keyName) == -1)
                        {
                            select = select + "," + keyName;
                        }
                    }
                }

                cfy.SetAttr("select", select);

                if (expand.Length > 0)
                {
                    cfy.SetAttr("expand", expand);
                }

                cfy.SetAttr("orderby", query.GetAttr("ODataOrderBy"));
                cfy.SetAttr("count", query.GetAttr("ODataCount"));
            }
            cfy.SetAttr("filter", query.GetAttr("ODataFilter"));

            if (!MTH.Mj(this.connection.GetAttr("pseudocolumns")))
            {
                if (this.connection.GetAttr("pseudocolumns").Equals("*=*"))
                {

                    if (!MTH.Mj(cfy.GetAttr("Filter")))
                    {
                        cfy.SetAttr("filter", cfy.GetAttr("Filter"));
                    }
                }
            }

            if (!MTH.Mj(element.AG("QueryOptions")))
            {
                cfy.SetAttr("customqueryoptions", cfy.GetAttr("QueryOptions"));
            }

            String tableHref = "";

            // get the entity description for selected data
            if (MTH.Mj(navigationTable))
            {
                String queryTable = query.GetAttr("table");
                if (queryTable == null)
                {
                    queryTable = query.GetAttr("table");
                }
                this.cfy.SetAttr("tablename", queryTable);
            }
            else
            {
                this.cfy.SetAttr("tablename", navigationTable);
            }
            this.cfy.SetAttr("connectionobject", this.connection.GetAttr("connectionobject"));

            x.Clear();
            element.yk(new WE(), this.cfy, this);
            if (x.d() > 0)
            {
                MdQ tableInfo = (MdQ)x.q(0);
                tableHref = tableInfo.J("tablehref");
                this.cfy.SetAttr("kind", tableInfo.J("tablekind"));
                // When the description gives no href, a user-supplied one is used, and failing
                // that one is built from the base URL and table name.
                if (MTH.Mj(tableHref))
                {
                    // see if name is matches to a entity provided from user
                    tableHref = element.AG("tablehref");
                    if (MTH.Mj(tableHref))
                    {
                        tableHref = cga + tableInfo.J("TableName");
                    }
                }
                // Only a plain search is redirected to the entity set URL; id and direct requests
                // keep the URL already set.
                if (cfy.GetAttr("urltype").Equals("search"))
                {
                    this.cfy.SetAttr("url", tableHref);
                    this.cfy.SetAttr("urltype", "entityhref");
                    this.cfy.SetAttr("tablename", tableInfo.J("TableName"));

                    if (!MTH.Mj(navigateUrl))
                    {
                        if (!(navigateUrl.ToLower().StartsWith("http://") || navigateUrl.ToLower().StartsWith("https://")))
                        {
                            int p = tableHref.LastIndexOf("/");
                            // A trailing slash on the href would make the cut keep the entity
                            // name, so it is removed and the slash searched again.
                            if (p == tableHref.Length - 1)
                            {
                                tableHref = Mnn.N(tableHref, 0, tableHref.Length - 1);
                                p = tableHref.LastIndexOf("/");
                            }
                            navigateUrl = Mnn.N(tableHref, 0, p) + "/" + navigateUrl;
                        }
                        cfy.SetAttr("url", navigateUrl);
                    }
                }

                cfy.SetAttr("tablehref", tableHref);
            }

            // put the data into the transform as variables
            this.h(cfy);

            // now execute odata query and add the rows to the result doc
            x.Clear();
            element.yk(new Mvn(), this.cfy, this);
            MYY results = base.V(x);
            // The rowCount passed on is the count carried over from the previous page, so row
            // numbers and the limit span pages.
            this.AddRows(results, rowCount, limit);
        }

        /// <summary>
        /// Returns the description of the inputs and outputs of the operation
        /// </summary>
        /// <returns>the info description</returns>
        public string xu()
        {
            MnT info = new MnT();
            info.Qk("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            info.Qk("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.Qk("<output name='id'             desc='Id of the returned entity.' />");
            info.Qk("<output name='*'              desc='Entities may be returned with many values.' />");
            info.Qk("</rsb:info>");
            return info.ToString();
        }

        /// <summary>
        /// Adds the result entries and their inline related entries as rows
        /// </summary>
        /// <param name="rows">the result entries</param>
        /// <param name="rowCount">the number of rows already returned</param>
        /// <param name="limit">the maximum number of rows to return</param>
        private void AddRows(MYY rows, int rowCount, int limit)
        {
            // find the joined table that is a collection
            String collectionTable = "";
            // Only the first collection-valued navigation among the joined tables is taken; its
            // entries each become a separate row, while the other joined tables give one row at
            // most.
            MYT keys = this.navigationIsCollection.U();
            while (keys.Ak())
            {
                String key = (String)keys.AC();
                if (MTH.MX(this.navigationIsCollection.S(key), true) && this.joinedTables.Contains(key))
                {
                    collectionTable = key;
                    break;
                }
            }

            String nextPage = "";
            if (rows.d() > 0)
            {
                // The next-page link is read from the last entry, where the feed places it.
                nextPage = ((MdQ)rows.q(rows.d() - 1)).J("meta:nextpage");
            }
            for (int i = 0; i < rows.d(); i++)
            {
                MdQ row = (MdQ)rows.q(i);
                MYF inlineResults = new MYF();
                MYY inlineNames = row.M("odata:inline*");
                if (inlineNames.d() > 0)
                {
                    for (int k = 0; k < inlineNames.d(); k++)
                    {
                        String inlineName = (String)inlineNames.U(k);
                        String navigationName = inlineName;
                        // 12 is the length of "odata:inline", leaving the navigation property
                        // name.
                        navigationName = Mnn.J(navigationName, 12);  // odata:inline removed
                        String joinedTable = navigationName;
                        // find proper table name according to list attributes provided from select table
                        keys = this.navigationTargets.U();
                        while (keys.Ak())
                        {
                            String key = (String)keys.AC();
                            String target = (String)this.navigationTargets.S(key);
                            // Navigation names are compared in lower case, so the joined table key
                            // is lower-cased too and later lookups must use that form.
                            if (target.ToLower().Equals(navigationName))
                            {
                                joinedTable = key.ToLower();
                                break;
                            }
                        }

                        // add id to property
                        if (!MTH.Mj(collectionTable) && collectionTable.ToLower().Equals(joinedTable))
                        {
                            this.cfy.SetAttr("urltype", "entityhref");
                        }
                        else
                        {
                            this.cfy.SetAttr("urltype", "id");
                        }
                        this.cfy.SetAttr("data", row.J(inlineName));
                        x.Clear();
                        B.yk(new Mvn(), this.cfy, this);
                        inlineResults.J(joinedTable, base.V(x));

                    }
                }
                if (this.joinedTables.d() > 0 && inlineResults.c() > 0)
                {
                    // The collection branch needs the inline data of the collection's navigation
                    // property; otherwise the row falls back to one combined row per record.
                    if (!MTH.Mj(collectionTable) && inlineNames.Contains("odata:inline" + ((String)this.navigationTargets.S(collectionTable)).ToLower()))
                    {
                        MYY collectionRows = (MYY)inlineResults.a(collectionTable.ToLower());
                        // All rows expanded from one record share a single row number, and the
                        // limit is checked on that number.
                        rowCount++;
                        // iterate through these elements and add them
                        for (int k = 0; k < collectionRows.d(); k++)
                        {
                            // The parent and non-collection joined values are written again for
                            // every collection entry because the row buffer is cleared after each
                            // output row.
                            this.AddEntry(this.tableName, row, rowCount);
                            MdQ collectionRow = (MdQ)collectionRows.U(k);

                            this.AddEntry(collectionTable, collectionRow, rowCount);

                            keys = inlineResults.S();
                            while (keys.Ak())
                            {
                                String joinedTable = (String)keys.AC();
                                if (!Mnn.K(joinedTable, collectionTable))
                                {
                                    MYY joinedRows = (MYY)inlineResults.a(joinedTable);
                                    // Each other joined table contributes only its first entry.
                                    if (joinedRows.d() > 0)
                                    {
                                        this.AddEntry(joinedTable, (MdQ)joinedRows.U(0), rowCount);
                                    }
                                }
                            }

                            // test to see if we should create a row
                            if (!(rowCount > limit && limit > 0))
                            {
                                if (!MTH.Mj(nextPage))
                                {
                                    // The count is written before the link so the next request can
                                    // resume numbering after this row.
                                    B.HT("rows@next", rowCount + "|" + nextPage);
                                }
                                B.AR();
                                this.cfx.Clear();
                            }
                        }
                    }
                    else
                    {
                        rowCount++;

                        // process the main table, always will be added
                        this.AddEntry(this.tableName, row, rowCount);

                        bool hasJoinedRows = false;
                        keys = inlineResults.S();
                        while (keys.Ak())
                        {
                            String joinedTable = (String)keys.AC();
                            MYY joinedRows = (MYY)inlineResults.a(joinedTable);
                            if (joinedRows.d() > 0)
                            {
                                hasJoinedRows = true;
                                this.AddEntry(joinedTable, (MdQ)joinedRows.U(0), rowCount);
                            }
                        }
                        // test to see if we should create a row
                        if (!((rowCount > limit && limit > 0) || !hasJoinedRows))
                        {
                            if (!MTH.Mj(nextPage))
                            {
                                B.HT("rows@next", rowCount + "|" + nextPage);
                            }
                            B.AR();
                            this.cfx.Clear();
                        }
                        else
                        {
                            this.cfx.Clear();
                        }
                    }
                }
                else
                {
                    rowCount++;
                    // test to see if we should create a row
                    if (!(rowCount > limit && limit > 0))
                    {
                        this.AddEntry("", row, rowCount);
                        if (!MTH.Mj(nextPage))
                        {
                            B.HT("rows@next", rowCount + "|" + nextPage);
                        }
                        B.AR();
                        this.cfx.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Method that will add the atom entry to the Xml being built
        /// </summary>
        /// <param name="table">the table name of the atom feed column</param>
        /// <param name="entry">the entry element for that feed</param>
        /// <param name="rowCount">the row count</param>
        private void AddEntry(String table, MdQ entry, int rowCount)
        {

            // add the main entry items
            MYY names = entry.M("entry:*");
            for (int i = 0; i < names.d(); i++)
            {
                String name = (String)names.U(i);
                if (name.StartsWith("entry:"))
                {
                    // The entry id column is only output when id URLs are used, while inline
                    // columns are always output; && binds tighter than ||.
                    if (this.n && name.Equals("entry:id") || name.StartsWith("entry:inline"))
                    {
                        String column = MTH.h(name, "entry:", "");
                        this.O(table, column, entry.h(name, 1));
                    }
                    else if (name.Equals("entry:entry_etag"))
                    {
                        // "entry:entry_etag" becomes the column "etag".
                        String column = MTH.h(name, "entry:entry_", "");
                        this.O(table, column, entry.h(name, 1));
                    }
                }
            }

            // add the properties elements
            names = entry.M("properties:*");
            for (int i = 0; i < names.d(); i++)
            {
                String name = (String)names.U(i);
                if (name.StartsWith("properties:"))
                {
                    String column = MTH.h(name, "properties:", "");
                    this.O(table, column, entry.h(name, 1));
                }
            }

            //add odata elements
            names = entry.M("odata:*");
            for (int i = 0; i < names.d(); i++)
            {
                String name = (String)names.U(i);
                String column = MTH.h(name, "odata:", "");
                this.O(table, column, entry.h(name, 1));
            }

            //add additional elements
            names = entry.M("x:*");
            for (int i = 0; i < names.d(); i++)
            {
                string name = (string)names.U(i);
                string column = MTH.h(name, "x:", "");
                this.O(table, column, entry.h(name, 1));
            }

            //add security elements
            MYY securityNames = entry.M("oauth:*");
            for (int i = 0; i < securityNames.d(); i++)
            {
                string name = (string)securityNames.U(i);
                string column = MTH.h(name, "oauth:", "");
                this.O(table, column, entry.h(name, 1));
            }

            // add the count
            string count = entry.J("odata:count");
            if (!MTH.Mj(count))
            {
                this.O(table, "count", count);
            }

            // add the next page link
            if (!MTH.Mj(entry.h("meta:nextpage", 1)))
            {
                // With a limit in force the link carries the row count, matching the "count|url"
                // form read back in V.
                this.L("rows@next", H ? rowCount + "|" + entry.h("meta:nextpage", 1) : entry.h("meta:nextpage", 1));
            }
        }

        /// <summary>
        /// Method to return a string delimited by comma "," into a YY linked list
        /// </summary>
        /// <param name="text">string delimited by ","</param>
        /// <returns>YY Linked list</returns>
        private MYY SplitToList(String text)
        {
            // Each comma-separated part is added unchanged, with no trimming.
            String[] parts = MTH.MJ(text, ",");
            MYY list = new MYY();
            for (int i = 0; i < parts.Length; i++)
            {
                list.Add(parts[i]);
            }
            return list;

        }

        /// <summary>
        /// Method to store navigation attributes
        /// </summary>
        /// <param name="columnInfo">xml element with navigation attributes</param>
        private void StoreNavigation(MdQ columnInfo)
        {

            String[] tables = new String[0];
            String[] targets = new String[0];
            String[] collections = new String[0];
            if (!MTH.Mj(columnInfo.J("navtables")))
            {
                tables = MTH.MJ(columnInfo.J("navtables"), ",");
            }
            if (!MTH.Mj(columnInfo.J("navtargets")))
            {
                targets = MTH.MJ(columnInfo.J("navtargets"), ",");
            }
            if (!MTH.Mj(columnInfo.J("naviscollection")))
            {
                collections = MTH.MJ(columnInfo.J("naviscollection"), ",");
            }
            // Tables and targets are paired by position, so navigation is only stored when both
            // lists have the same length.
            if (tables.Length == targets.Length)
            {
                for (int i = 0; i < tables.Length; i++)
                {
                    this.navigationTargets.w(tables[i], targets[i]);
                    if (collections.Length > i)
                    {
                        this.navigationIsCollection.w(tables[i], collections[i]);
                    }
                    else
                    {
                        // A table without a collection flag is treated as a collection.
                        this.navigationIsCollection.w(tables[i], "true");
                    }
                }
            }
        }

        #endregion

        #region Rp members

        public void IR(MIn item)
        {
            MdQ result = ((MIE)item).h();
            x.Add(result);
        }

        #endregion
    }
}
