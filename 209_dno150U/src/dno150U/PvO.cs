/*
 * Reads one table's rows through a connection object and writes them out as flat columns. ps looks
 * up exactly one table's metadata and builds per-table maps of regular columns and custom fields.
 * It then picks an operation (a search by default, or the GetAll or GetList variants), puts the
 * request settings into byu, runs it, and writes each result row through byt, calling byt.Gi after
 * each row. pz appends each Pbg's j() result to i; ps clears i before each step and reads it back
 * afterwards. The table name, version, count mode and the column, custom-field and date-column
 * maps are instance state that ps sets first, so the Read and Write helpers are only valid after
 * ps has built them. Paging continues through FetchNextPage with a searchid and pageindex pair,
 * carried between calls as the rows@next value.
 */
using System;

namespace dno150U
{
    /// <summary>
    /// Query handler for a single table, covering joins, line lists, custom value lists and
    /// count-only requests; its working state is held in the fields at the end of the class.
    /// </summary>
    internal class PvO : Pgb, Um, TX
    {
        /// <summary>
        /// Returns an empty string; no SQL text is built here.
        /// </summary>
        public string @is()
        {
            string sql = "";
            return sql;
        }

        /// <summary>
        /// Executes the query based on the specified connection settings.
        /// </summary>
        /// <param name="connectionObject">Connection object footprint.</param>
        public void ps(PnY connectionObject)
        {
            this.d(connectionObject);

            // Read before any lookup so GetListNames can later skip the item-line custom field
            // list when this setting is on.
            bool includeCustomFieldColumns = Pcg.L(byv.Gz("IncludeCustomFieldColumns"), false);

            // Keeps version empty unless the setting is given; every apiVersion calculation falls
            // back to 2013 when version has fewer than four characters.
            if (!Pcg.IY(byv.Gz("version")))
            {
                this.version = byv.Gz("version");
            }

            this.tableName = connectionObject.GE("table");
            string listName = "";
            // Both keys go into byu before bG is invoked with sD, and GetJoinTableInfo sets the
            // same two keys before its own sD lookup.
            byu.@is("tablename", this.tableName);
            byu.@is("connectionobject", PgI.T(connectionObject));
            // Clearing i first means the checks that follow see nothing left over from an earlier
            // step.
            this.i.Clear();
            connectionObject.bG(new sD(), this.byu, this);

            // Exactly one matching table is required; zero and several both throw PcK with a
            // message naming the requested table.
            if (this.i.e() == 0)
            {
                throw new PcK("Unable to find a table that matches " + this.tableName + ".");
            }
            else if (this.i.e() > 1)
            {
                throw new PcK("Only one table was requested yet information for multiple tables was returned when looking for " + this.tableName + ".");
            }
            else
            {
                PnZ tableInfo = (PnZ)this.i.W(0);
                // Replaces the requested name with the one from the metadata, so the map keys and
                // the later checks such as EndsWith use that spelling.
                this.tableName = tableInfo.f("tablename");

                // The flag is read with true as the second argument of Pcg.L, while the other
                // flags in this method pass false.
                if (Pcg.L(tableInfo.f("ishidden"), true))
                {
                    throw new PcK("The table [" + this.tableName + "] is currently marked as hidden. Please try setting the IncludeChildTables connection property to True.");
                }
                else
                {
                    bool customTable = Pcg.L(tableInfo.f("iscustomtable"), false);
                    bool useLists = false;

                    // A ListAndRetrieve aggregate column mode turns on list handling even when the
                    // table itself has no list name.
                    if (!Pcg.IY(byv.Gz("aggregateColumnMode")))
                    {
                        string aggregateColumnMode = byv.Gz("aggregateColumnMode");

                        if (PHX.d(aggregateColumnMode, "ListAndRetrieve"))
                        {
                            useLists = true;
                        }
                    }

                    // Column metadata for the table is requested with Uj. query is the "_query"
                    // entry obtained through B() and v, and its flags steer the rest of ps.
                    this.byu.@is("query:table", this.tableName);
                    this.i.Clear();
                    connectionObject.bG(new Uj(), this.byu, this);
                    Pbg queryInfo = connectionObject.B();
                    PnZ query = queryInfo.v("_query");
                    string[] joinTables = new string[0];

                    if (Pcg.L(query.f("IsJoin"), false))
                    {
                        // Each entry has the form table=prefix; for example "customer=cust" gives
                        // join table "customer" here and prefix "cust" in ReadJoinedRows.
                        joinTables = Pcg.aP(query.f("NetsuiteJoinTables"), ',');
                        this.byu.@is("isjoin", "true");

                        for (int index = 0; index < joinTables.Length; ++index)
                        {
                            PeZ<string, ColumnInfo> customFields = new PeZ<string, ColumnInfo>();
                            PeZ<string, ColumnInfo> columns = new PeZ<string, ColumnInfo>();
                            // An entry without '=' makes IndexOf return -1, so Substring throws
                            // ArgumentOutOfRangeException.
                            string joinTable = joinTables[index].Substring(0, joinTables[index].IndexOf('='));
                            this.byu.@is("query:table", joinTable);
                            // Each joined table gets its own custom-field map and column map,
                            // keyed by the join table name, so WriteRow can look them up per join.
                            PbT[] columnInfos = connectionObject.iG(new Uj(), this.byu);
                            this.BuildCustomFieldMap(columnInfos, customFields);
                            this.customFieldsByTable.X(joinTable, customFields);
                            this.BuildColumnMap(columnInfos, columns);
                            this.columnsByTable.X(joinTable, columns);
                        }
                    }
                    else
                    {
                        PeZ<string, ColumnInfo> customFields = new PeZ<string, ColumnInfo>();
                        PeZ<string, ColumnInfo> columns = new PeZ<string, ColumnInfo>();
                        // Without a join only the base table's maps are built, under the name
                        // returned by the metadata.
                        this.byu.@is("query:table", this.tableName);
                        PbT[] columnInfos = connectionObject.iG(new Uj(), this.byu);
                        this.BuildCustomFieldMap(columnInfos, customFields);
                        this.customFieldsByTable.X(this.tableName, customFields);
                        this.BuildColumnMap(columnInfos, columns);
                        this.columnsByTable.X(this.tableName, columns);
                    }

                    this.byu.@is("limit", query.f("limit"));

                    // Page size precedence: an explicit pagesize setting, then "25" for tables
                    // with a list name, else "100"; CountOnly later overrides it with "10".
                    if (!Pcg.IY(byv.Gz("pagesize")))
                    {
                        this.byu.@is("pagesize", byv.Gz("pagesize"));
                    }
                    else if (!Pcg.IY(tableInfo.f("listname")))
                    {
                        this.byu.@is("pagesize", string.Concat(25));
                    }
                    else
                    {
                        this.byu.@is("pagesize", string.Concat(100));
                    }

                    // A table-level list name forces list mode and is also put into byu as
                    // pushOnList.
                    if (!Pcg.IY(tableInfo.f("listname")))
                    {
                        listName = tableInfo.f("listname");
                        useLists = true;
                        this.byu.@is("pushOnList", listName);
                    }

                    string listNames = "";

                    if (useLists)
                    {
                        // The listnames key is set even when list mode is off, in which case it
                        // stays an empty string.
                        listNames = this.GetListNames(listName, includeCustomFieldColumns);
                    }

                    this.byu.@is("listnames", listNames);
                    this.countMode = query.f("NetsuiteCount");

                    // Count-only requests use a page size of 10 in place of the value chosen
                    // above.
                    if (this.countMode.Equals("CountOnly"))
                    {
                        this.byu.@is("pagesize", "10");
                    }

                    // A rows@next value resumes an earlier search; WriteRow builds it as searchid,
                    // "|", pageindex, and here elements 0 and 1 of Pcg.aP are read back in that
                    // order.
                    if (!Pcg.IY(connectionObject.GE("rows@next")))
                    {
                        string nextRows = connectionObject.GE("rows@next");
                        string searchId = Pcg.aP(nextRows, '|')[0];
                        string pageIndex = Pcg.aP(nextRows, '|')[1];
                        this.FetchNextPage(searchId, pageIndex);
                    }
                    else
                    {
                        // List mode (outside CountOnly) sets bodyfieldsonly to false, as does a
                        // table whose name ends with "_" plus the list name, e.g.
                        // "salesorder_itemList" with list "itemList".
                        if (useLists && !this.countMode.Equals("CountOnly"))
                        {
                            this.byu.@is("bodyfieldsonly", "false");
                        }

                        // Prw is the default operation; the searchname checks below may swap it
                        // for Pvm (GetAll) or PrO (GetList on a custom table).
                        Um operation = new Prw();
                        string namespaceType = tableInfo.f("searchname");

                        if (!Pcg.IY(listName) && this.tableName.EndsWith("_" + listName))
                        {
                            this.byu.@is("bodyfieldsonly", "false");
                        }

                        string recordType = this.tableName;
                        string nameSpace = tableInfo.f("namespaceuri");

                        if (!Pcg.IY(namespaceType))
                        {
                            // For advanced transaction and item searches that carry a searchtype,
                            // the namespace URI from the metadata is replaced by one with version
                            // embedded in it.
                            if (namespaceType.Equals("TransactionSearchAdvanced") && !Pcg.IY(tableInfo.f("searchtype")))
                            {
                                nameSpace = string.Format("urn:sales_{0}.transactions.webservices.netsuite.com", (object)this.version);
                            }
                            else if (namespaceType.Equals("ItemSearchAdvanced") && !Pcg.IY(tableInfo.f("searchtype")))
                            {
                                nameSpace = string.Format("urn:accounting_{0}.lists.webservices.netsuite.com", (object)this.version);
                            }
                            else if (namespaceType.Equals("GetAll"))
                            {
                                // GetAll sends the table's searchtype as the record type instead
                                // of the table name.
                                recordType = tableInfo.f("searchtype");
                                operation = new Pvm();
                            }
                            else if (namespaceType.Equals("GetList") && customTable)
                            {
                                operation = new PrO();
                            }
                        }

                        string searchTypeCriteria = "";

                        if (!Pcg.IY(query.f("NetsuiteCriteria")))
                        {
                            searchTypeCriteria = query.f("NetsuiteCriteria");
                        }

                        // Custom tables always send "CustomRecord", which overrides the searchtype
                        // chosen for GetAll above.
                        if (customTable)
                        {
                            recordType = "CustomRecord";
                        }

                        string defaultSearchFields = "";

                        // Joins take their search columns from the query, while a plain table
                        // reloads its column metadata to collect date columns; in the join case
                        // dateColumns is not reassigned here.
                        if (Pcg.L(query.f("IsJoin"), false))
                        {
                            defaultSearchFields = query.f("NetsuiteColumns");
                        }
                        else
                        {
                            this.byu.@is("query:table", this.tableName);
                            PbT[] columnInfos = connectionObject.iG(new Uj(), this.byu);
                            this.dateColumns = this.GetDateColumns(columnInfos);
                        }

                        string savedSearch = "";

                        if (!Pcg.IY(connectionObject.GE("savedsearchid")))
                        {
                            // Builds an attribute string with a leading space so it slots into the
                            // searchRecord element; the id is passed through Pcg.IS first.
                            savedSearch = " platformSearch:savedSearchId=\"" + Pcg.IS(connectionObject.GE("savedsearchid")) + "\"";
                        }

                        if (operation is Prw)
                        {
                            // Placeholders: {0} version, {1} namespace URI, {2} search name used
                            // as the xsi:type, {3} optional saved-search attribute, {4} criteria,
                            // {5} default search fields.
                            string searchTemplate = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n{4}{5}  </searchRecord>\r\n</search>";
                            string search = string.Format(searchTemplate, (object)this.version, (object)nameSpace, (object)namespaceType, (object)savedSearch, (object)searchTypeCriteria, (object)defaultSearchFields);
                            this.byu.@is("query", search);
                        }
                        else if (operation is Pvm)
                        {
                            // GetAll only needs the record type; no search XML is built.
                            this.byu.@is("recordtype", recordType);
                        }
                        else if (operation is PrO && customTable)
                        {
                            // Custom value lists are requested by internal id with a
                            // CustomizationRef of type customList, and the response is read from
                            // customValueList.
                            this.byu.@is("basereftype", "CustomizationRef");
                            this.byu.@is("type", "customList");
                            this.byu.@is("internalid", tableInfo.f("internalid"));
                            this.byu.@is("scriptid", "");
                            this.byu.@is("pushonlist", "customValueList");
                        }

                        this.i.Clear();
                        this.T(operation, connectionObject, this.byu, this);
                    }

                    // Count-only output is a single row whose count is the first row's
                    // totalrecords, or "0" when i.e() is 0.
                    if (this.countMode.Equals("CountOnly"))
                    {
                        if (this.i.e() > 0)
                        {
                            PnZ countRow = (PnZ)this.i.W(0);
                            connectionObject.ii("count", countRow.f("totalrecords"));
                        }
                        else
                        {
                            connectionObject.ii("count", "0");
                        }

                        connectionObject.Gi();
                    }
                    else
                    {
                        // Output dispatch: custom value lists first, then joins, then plain rows
                        // when there is no list name, and list rows otherwise.
                        if (customTable && tableInfo.f("searchname").Equals("GetList"))
                        {
                            this.ReadCustomValueList();
                        }
                        else if (joinTables.Length > 0)
                        {
                            bool done = false;

                            // ReadJoinedRows returns true as soon as its loop has completed at
                            // least one row, which ends this loop.
                            while (!done && this.i.e() > 0)
                            {
                                done = this.ReadJoinedRows(joinTables);

                                if (!done && this.i.e() > 0)
                                {
                                    PnZ lastRow = (PnZ)this.i.W(this.i.e() - 1);

                                    if (!Pcg.IY(lastRow.f("searchid")) && !Pcg.IY(lastRow.f("pageindex")))
                                    {
                                        this.FetchNextPage(lastRow.f("searchid"), lastRow.f("pageindex"));
                                    }
                                }
                            }
                        }
                        else if (Pcg.IY(listName))
                        {
                            this.ReadRows();
                        }
                        else
                        {
                            string clientFilter = "";

                            // A client-side filter is only attached when supportenhancedsql is not
                            // set to true and the query asks for client filtering; its text is
                            // stored on every list row as filter@client.
                            if (!Pcg.L(byv.Gz("supportenhancedsql"), false) && Pcg.L(query.f("NetsuiteClientFilter"), false))
                            {
                                clientFilter = query.f("CriteriaTempDB");
                            }

                            // Pages that produce no list rows are skipped by fetching the next
                            // page, using searchid and pageindex from the first row; the loop
                            // stops when either value is null or i.e() is 0.
                            while (!this.ReadListRows(listName, clientFilter) && this.i.e() > 0)
                            {
                                PnZ firstRow = (PnZ)this.i.W(0);
                                string pageIndex = firstRow.f("pageindex");
                                string searchId = firstRow.f("searchid");

                                if (pageIndex == null || searchId == null)
                                {
                                    break;
                                }

                                this.FetchNextPage(searchId, pageIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Continues a search: searchid and pageindex go into byu, i is cleared, and a PrY
        /// operation is run through T against byt instead of the caller's connection object.
        /// </summary>
        private void FetchNextPage(string searchId, string pageIndex)
        {
            this.byu.@is("searchid", searchId);
            this.byu.@is("pageindex", pageIndex);
            this.i.Clear();
            this.T(new PrY(), this.byt, this.byu, this);
        }

        private bool ReadJoinedRows(string[] joinTables)
        {
            // Resolves each table=prefix entry again through GetJoinTableInfo, which reruns the sD
            // metadata lookup for every page.
            PHn<JoinTableInfo> joins = new PHn<JoinTableInfo>();

            for (int index = 0; index < joinTables.Length; ++index)
            {
                joins.Add(this.GetJoinTableInfo(this.byt, joinTables[index].Substring(0, joinTables[index].IndexOf('=')), joinTables[index].Substring(joinTables[index].IndexOf('=') + 1)));
            }

            bool rowsWritten = false;

            // The increment clause calls byt.Gi and sets rowsWritten after each WriteRow, so the
            // result is true once one row has been written.
            for (int index = 0; index < this.i.e(); this.byt.Gi(), rowsWritten = true, ++index)
            {
                PnZ row = (PnZ)this.i.W(index);
                this.WriteRow(row, 0, joins);
            }

            bool result = rowsWritten;
            return result;
        }

        private void ReadRows()
        {
            // Plain rows are written with value position 0 and no joins, with byt.Gi called after
            // each.
            for (int index = 0; index < this.i.e(); ++index)
            {
                PnZ row = (PnZ)this.i.W(index);
                this.WriteRow(row, 0, null);
                this.byt.Gi();
            }
        }

        private bool ReadListRows(string listName, string clientFilter)
        {
            bool found = false;
            // Default API year 2013; with a version of four or more characters the year comes from
            // Pcg.Ij over PHX.e(version, 0, 4).
            int apiVersion = 2013;

            if (this.version.Length >= 4)
            {
                apiVersion = Pcg.Ij(PHX.e(this.version, 0, 4));
            }

            // item is the element name used in the line custom-field prefix; it stays "item"
            // unless a child whose B equals listName has a J with entries, in which case that J's
            // first entry's B is used.
            string item = "item";

            if (listName.Equals("itemList") || listName.Equals("expenseList") || listName.Equals("lineList"))
            {
                PvY table = this.T(PHX.e(this.tableName, 0, this.tableName.IndexOf('_')));
                PvK tableNode = (PvK)table;

                for (int index = 0; index < tableNode.F.e(); ++index)
                {
                    PvY child = (PvY)tableNode.F.W(index);

                    if (listName.Equals(child.B) && (PvK)child.J != null)
                    {
                        PvK childNode = (PvK)child.J;

                        if (childNode.F.e() > 0)
                        {
                            item = ((PvY)childNode.F.W(0)).B;
                        }
                    }
                }
            }

            for (int rowIndex = 0; rowIndex < this.i.e(); ++rowIndex)
            {
                PnZ row = (PnZ)this.i.W(rowIndex);
                // Only rows that carry keys for this list become output rows; each such row is
                // first written as a normal row and then overlaid with its list values.
                Pes listKeys = row.Y("netsuite:" + listName + "_*");

                if (listKeys.e() > 0)
                {
                    found = true;
                    PeZ<string, ColumnInfo> columns = this.columnsByTable.Q(this.tableName);
                    PeZ<string, ColumnInfo> lineCustomFields = this.customFieldsByTable.Q(this.tableName);
                    this.WriteRow(row, 0, null);

                    for (int keyIndex = 0; keyIndex < listKeys.e(); ++keyIndex)
                    {
                        // When the check fails, keyIndex is passed to listKeys.Y and then
                        // decremented, so the loop's ++ revisits the same index next time.
                        if (row.X((string)listKeys.W(keyIndex)) > 0)
                        {
                            string key = (string)listKeys.W(keyIndex);
                            string value = row.e(key, 1);
                            // The offset 9 equals the length of the prefix string used in the
                            // match pattern above, so the remaining key names the list column.
                            key = PHX.W(key, 9);

                            // Column maps are keyed in lower case, so the list key is lowered for
                            // lookup and replaced by the mapped ColumnName when found.
                            if (columns.ContainsKey(key.ToLower()))
                            {
                                key = columns.Q(key.ToLower()).ColumnName;
                            }

                            this.byt.ii(key, value);
                        }
                        else
                        {
                            listKeys.Y(keyIndex--);
                        }
                    }

                    // Custom fields for the line are read with a source prefix built from listName
                    // and item, and written without a target prefix.
                    this.WriteCustomFields(apiVersion, lineCustomFields, row, "netsuite:" + listName + "_" + item + "_", "");
                    // Date columns are passed through PHX.e with 0 and 10 again, because the list
                    // values written above can replace values WriteRow already handled.
                    PHb<ColumnInfo> enumerator = this.dateColumns.X();

                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            ColumnInfo column = enumerator.Current;
                            string value = this.byt.GV().Gz(column.ColumnName);

                            if (!Pcg.IY(value))
                            {
                                this.byt.ii(column.ColumnName, PHX.e(value, 0, 10));
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }

                    // listid is the 1-based position of the source row in i, e.g. "1" for the
                    // first row, so all list rows from one record share it.
                    this.byt.ii("listid", string.Concat(rowIndex + 1));
                    found = true;
                    this.byt.ii("filter@client", clientFilter);
                    this.byt.Gi();
                }
            }

            bool result = found;
            return result;
        }

        /// <summary>
        /// Maps the four customValue fields of each row to value, valueId, isInactive and
        /// abbreviation, calling byt.Gi after each row.
        /// </summary>
        private void ReadCustomValueList()
        {
            int index = 0;

            while (index < this.i.e())
            {
                PnZ row = (PnZ)this.i.W(index);
                this.byt.ii("value", row.f("customValueList_customValue_value"));
                this.byt.ii("valueId", row.f("customValueList_customValue_valueId"));
                this.byt.ii("isInactive", row.f("customValueList_customValue_isInactive"));
                this.byt.ii("abbreviation", row.f("customValueList_customValue_abbreviation"));
                this.byt.Gi();
                ++index;
            }
        }

        private void WriteRow(PnZ row, int valueIndex, PHn<JoinTableInfo> joins)
        {
            // Same apiVersion rule as ReadListRows; it decides which custom-field id
            // WriteCustomFields matches on.
            int apiVersion = 2013;

            if (this.version.Length >= 4)
            {
                apiVersion = Pcg.Ij(PHX.e(this.version, 0, 4));
            }

            // Three passes copy prefixed keys straight into byt; the offsets 9, 16 and 19 equal
            // the lengths of the prefix strings in the three patterns.
            Pes keys = row.Y("netsuite:*");

            for (int index = 0; index < keys.e(); ++index)
            {
                string key = (string)keys.W(index);

                if (row.X(key) == 1)
                {
                    string value = row.f(key);
                    // Only keys for which row.X returns 1 are copied in this first pass;
                    // "_searchvalue" is then removed, so "status_searchvalue" is written as
                    // "status".
                    string columnName = PHX.W(key, 9);

                    if (columnName.Contains("_searchvalue"))
                    {
                        columnName = columnName.Replace("_searchvalue", "");
                    }

                    this.byt.ii(columnName, value);
                }
            }

            keys = row.Y("netsuite:record_*");

            for (int index = 0; index < keys.e(); ++index)
            {
                string key = (string)keys.W(index);
                string columnName = PHX.W(key, 16);
                string value = row.f(key);
                this.byt.ii(columnName, value);
            }

            keys = row.Y("netsuite:searchRow_*");

            for (int index = 0; index < keys.e(); ++index)
            {
                string key = (string)keys.W(index);
                string columnName = PHX.W(key, 19);
                string value = row.f(key);
                this.byt.ii(columnName, value);
            }

            // internalid and externalid taken from the search-value fields are written after the
            // prefixed keys, so they take their place when both exist.
            if (!Pcg.IY(row.f("internalid_searchvalue_internalid")))
            {
                this.byt.ii("internalid", row.f("internalid_searchvalue_internalid"));
            }

            if (!Pcg.IY(row.f("externalid_searchvalue_internalid")))
            {
                this.byt.ii("externalid", row.f("externalid_searchvalue_internalid"));
            }

            // Without joins only the base table's columns and custom fields are written; with
            // joins each join writes its own under prefix and alias.
            if (joins == null)
            {
                this.WriteColumns(row, this.tableName, valueIndex, "", "");
                this.WriteCustomFields(apiVersion, this.customFieldsByTable.Q(this.tableName), row, "", "");
            }
            else
            {
                PHb<JoinTableInfo> joinEnumerator = joins.X();

                try
                {
                    while (joinEnumerator.MoveNext())
                    {
                        JoinTableInfo join = joinEnumerator.Current;

                        // A join for another table whose search name is TransactionSearchAdvanced
                        // or ItemSearchAdvanced is skipped unless the row's
                        // prefix_type_searchvalue equals that join's SearchType.
                        if (!join.TableName.Equals(this.tableName) && ((join.SearchName.Equals("TransactionSearchAdvanced") || join.SearchName.Equals("ItemSearchAdvanced")) && (row.f("netsuite:" + join.Prefix + "_type_searchvalue") == null || !join.SearchType.Equals(row.f("netsuite:" + join.Prefix + "_type_searchvalue")))))
                        {
                            continue;
                        }

                        this.WriteColumns(row, join.TableName, valueIndex, join.Prefix + "_", join.Alias + "_");
                        this.WriteCustomFields(apiVersion, this.customFieldsByTable.Q(join.TableName), row, join.Prefix + "_", join.Alias + "_");

                        // Copies prefix_internalid_internalid to prefix_internalid when aV returns
                        // 1 for that key.
                        if (this.byt.GV().aV(join.Prefix + "_internalid_internalid") == 1)
                        {
                            this.byt.ii(join.Prefix + "_internalid", this.byt.GV().Gz(join.Prefix + "_internalid_internalid"));
                        }

                        // Every written column under the join prefix is repeated under the alias,
                        // e.g. prefix "cust", alias "customer" turns "cust_name" into
                        // "customer_name".
                        string[] joinColumns = this.byt.GV().ab(join.Prefix + "_*");

                        for (int index = 0; index < joinColumns.Length; ++index)
                        {
                            this.byt.ii(join.Alias + "_" + joinColumns[index].Substring(join.Prefix.Length + 1), this.byt.GV().Gz(joinColumns[index]));
                        }
                    }
                }
                finally
                {
                    if (joinEnumerator != null)
                    {
                        ((IDisposable)joinEnumerator).Dispose();
                    }
                }
            }

            // Runs last so the date rule applies to values from every earlier pass, including
            // joins and custom fields.
            PHb<ColumnInfo> enumerator = this.dateColumns.X();

            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnInfo column = enumerator.Current;
                    string value = this.byt.GV().Gz(column.ColumnName);

                    if (!Pcg.IY(value))
                    {
                        this.byt.ii(column.ColumnName, PHX.e(value, 0, 10));
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            if (this.countMode.Equals("InlineCount"))
            {
                this.byt.ii("count", row.f("totalrecords"));
            }

            // Each written row records where paging can resume; ps splits this value on '|' when
            // rows@next comes back.
            if (!Pcg.IY(row.f("searchid")) && !Pcg.IY(row.f("pageindex")))
            {
                this.byt.ii("rows@next", string.Concat(row.f("searchid"), "|", row.f("pageindex")));
            }
        }

        /// <summary>
        /// Writes each mapped column found in the row at position valueIndex + 1 under targetPrefix
        /// plus the mapped name; values whose DataType matches "date" go through PHX.e with 0 and
        /// 10.
        /// </summary>
        private void WriteColumns(PnZ row, string table, int valueIndex, string sourcePrefix, string targetPrefix)
        {
            PeZ<string, ColumnInfo> fields = this.columnsByTable.Q(table);
            Per keyEnumerator = fields.M();

            while (keyEnumerator.Gl())
            {
                string key = (string)keyEnumerator.GF();
                ColumnInfo column = fields.Q(key);

                // The check uses valueIndex + 1, so with valueIndex 0 a column is written only
                // when row.X returns at least 1 for it.
                if (row.X(sourcePrefix + key) >= valueIndex + 1)
                {
                    string value = row.e(sourcePrefix + key, valueIndex + 1);
                    string dataType = column.DataType;

                    if (PHX.d(dataType, "date") && !Pcg.IY(value))
                    {
                        value = PHX.e(value, 0, 10);
                    }

                    this.byt.ii(targetPrefix + column.ColumnName, value);
                }
            }
        }

        private void WriteCustomFields(int apiVersion, PeZ<string, ColumnInfo> customFields, PnZ row, string sourcePrefix, string targetPrefix)
        {
            string lookup = sourcePrefix + "customfieldlist_customfield_internalid";

            // Versions after 2013 identify custom fields by the 'scriptid' attribute instead of 'internalid'.
            if (apiVersion > 2013)
            {
                lookup = sourcePrefix + "customfieldlist_customfield_scriptid";
            }

            PHU internalIds = new PHU();
            PHU externalIds = new PHU();
            PHU typeIds = new PHU();
            PHU names = new PHU();
            ColumnInfo field = null;
            string fieldKey = "";
            // Positions run from 1 to row.X(lookup), matching the 1-based position argument of
            // row.e used below.
            int count = row.X(lookup) + 1;

            for (int index = 1; index < count; ++index)
            {
                string fieldId = row.e(lookup, index);

                if (!Pcg.IY(fieldId))
                {
                    // A new field id closes any pending multi-select: its collected values are
                    // written and the four lists are passed 0 through e before reuse.
                    if (names.g() > 0)
                    {
                        this.WriteMultiSelect(targetPrefix, field, internalIds, externalIds, typeIds, names);
                        names.e(0);
                        internalIds.e(0);
                        externalIds.e(0);
                        typeIds.e(0);
                    }
                }

                // When Pcg.IY(fieldId) is true the previous key is kept, so that position counts
                // toward the last named field, which lets a multi-select collect several values.
                fieldKey = !Pcg.IY(fieldId) ? fieldId.ToLower() : fieldKey;

                if (customFields.ContainsKey(fieldKey))
                {
                    field = customFields.Q(fieldKey);
                    string columnName = field.ColumnName;

                    // multiple select
                    if (field.InternalType.Equals("_multipleSelect"))
                    {
                        // Names are written with quotes doubled, while the id lists are quoted
                        // without escaping.
                        this.AppendQuoted(names, row.e(sourcePrefix + "customfieldlist_customfield_value_name", index), true);
                        this.AppendQuoted(internalIds, row.e(sourcePrefix + "customfieldlist_customfield_value_internalid", index), false);
                        this.AppendQuoted(externalIds, row.e(sourcePrefix + "customfieldlist_customfield_value_externalid", index), false);
                        this.AppendQuoted(typeIds, row.e(sourcePrefix + "customfieldlist_customfield_value_typeid", index), false);
                    }
                    else
                    {
                        string value = row.e(sourcePrefix + "customfieldlist_customfield_value", index);

                        // Value precedence: the searchvalue, then value_name, then the plain
                        // value.
                        if (!Pcg.IY(row.e(sourcePrefix + "customfieldlist_customfield_searchvalue", index)))
                        {
                            value = row.e(sourcePrefix + "customfieldlist_customfield_searchvalue", index);
                        }
                        else if (!Pcg.IY(row.e(sourcePrefix + "customfieldlist_customfield_value_name", index)))
                        {
                            value = row.e(sourcePrefix + "customfieldlist_customfield_value_name", index);
                        }

                        // This uses the lowercased key, the same lookup as the one above.
                        ColumnInfo valueField = customFields.Q(fieldKey);

                        if (valueField.InternalType.Equals("_date") && !Pcg.IY(value))
                        {
                            value = PHX.e(value, 0, 10);
                        }

                        this.byt.ii(targetPrefix + columnName, value);

                        // A trailing underscore on the column name is handled through PHX.e with 0
                        // and length minus one before the _internalid, _externalid and _typeid
                        // suffixes are added.
                        if (columnName.LastIndexOf('_') == columnName.Length - 1)
                        {
                            columnName = PHX.e(columnName, 0, columnName.Length - 1);
                        }

                        string internalId = row.e(sourcePrefix + "customfieldlist_customfield_value_internalid", index);

                        // Each id falls back to its searchvalue form when the value form is null.
                        if (internalId == null)
                        {
                            internalId = row.e(sourcePrefix + "customfieldlist_customfield_searchvalue_internalid", index);
                        }

                        this.byt.ii(targetPrefix + columnName + "_internalid", internalId);
                        string externalId = row.e(sourcePrefix + "customfieldlist_customfield_value_externalid", index);

                        if (externalId == null)
                        {
                            externalId = row.e(sourcePrefix + "customfieldlist_customfield_searchvalue_externalid", index);
                        }

                        this.byt.ii(targetPrefix + columnName + "_externalid", externalId);
                        string typeId = row.e(sourcePrefix + "customfieldlist_customfield_value_typeid", index);

                        if (typeId == null)
                        {
                            typeId = row.e(sourcePrefix + "customfieldlist_customfield_searchvalue_typeid", index);
                        }

                        this.byt.ii(targetPrefix + columnName + "_typeid", typeId);
                    }
                }
            }
            // A multi-select still pending after the loop is flushed here; if the value_internalid
            // entries go past count, the extra positions are appended first.
            if (names.g() > 0)
            {
                if (count < row.X(sourcePrefix + "customfieldlist_customfield_value_internalid") + 1)
                {
                    int valueCount = row.X(sourcePrefix + "customfieldlist_customfield_value_internalid") + 1;

                    for (int index = count; index < valueCount; ++index)
                    {
                        this.AppendQuoted(names, row.e(sourcePrefix + "customfieldlist_customfield_value_name", index), true);
                        this.AppendQuoted(internalIds, row.e(sourcePrefix + "customfieldlist_customfield_value_internalid", index), false);
                        this.AppendQuoted(externalIds, row.e(sourcePrefix + "customfieldlist_customfield_value_externalid", index), false);
                        this.AppendQuoted(typeIds, row.e(sourcePrefix + "customfieldlist_customfield_value_typeid", index), false);
                    }
                }

                this.WriteMultiSelect(targetPrefix, field, internalIds, externalIds, typeIds, names);
                names.e(0);
                internalIds.e(0);
                externalIds.e(0);
                typeIds.e(0);
            }
        }

        /// <summary>
        /// Builds one CSV item: null becomes "", a comma goes in first when list.g() is positive,
        /// and the value is wrapped in double quotes, e.g. a"b with escaping becomes "a""b".
        /// </summary>
        private void AppendQuoted(PHU list, string value, bool escapeQuotes)
        {
            if (value == null)
            {
                value = "";
            }
            if (list.g() > 0)
            {
                list.ac(",");
            }

            if (escapeQuotes)
            {
                value = value.Replace("\"", "\"\"");
            }
            value = "\"" + value + "\"";
            list.ac(value);
        }

        /// <summary>
        /// Writes the names under the column name and the id lists under the name plus
        /// _internalids, _externalids and _typeids, handling a trailing underscore as
        /// WriteCustomFields does.
        /// </summary>
        private void WriteMultiSelect(string prefix, ColumnInfo field, PHU internalIds, PHU externalIds, PHU typeIds, PHU names)
        {
            string columnName = field.ColumnName;
            this.byt.ii(prefix + columnName, names.ToString());

            if (columnName.LastIndexOf('_') == columnName.Length - 1)
            {
                columnName = PHX.e(columnName, 0, columnName.Length - 1);
            }

            this.byt.ii(prefix + columnName + "_internalids", internalIds.ToString());
            this.byt.ii(prefix + columnName + "_externalids", externalIds.ToString());
            this.byt.ii(prefix + columnName + "_typeids", typeIds.ToString());
        }

        /// <summary>
        /// Keys custom columns by their lowered internalid, or by scriptid for API years after
        /// 2013; if a key repeats, the first column keeps it.
        /// </summary>
        private void BuildCustomFieldMap(PbT[] columnInfos, PeZ<string, ColumnInfo> customFields)
        {
            int apiVersion = 2013;

            if (this.version.Length >= 4)
            {
                apiVersion = Pcg.Ij(PHX.e(this.version, 0, 4));
            }

            string lookup = "internalid";

            // Versions after 2013 identify custom fields by 'scriptid' instead of 'internalid'.
            if (apiVersion > 2013)
            {
                lookup = "scriptid";
            }

            for (int index = 0; index < columnInfos.Length; ++index)
            {
                PbT columnInfo = columnInfos[index];

                if (Pcg.L(columnInfo.Gz("iscustom"), false) && !customFields.ContainsKey(columnInfo.Gz(lookup).ToLower()))
                {
                    ColumnInfo column = new ColumnInfo();
                    column.ColumnName = Pcg.IG(columnInfo.Gz("columnname"));
                    column.InternalType = columnInfo.Gz("internaltype");
                    column.DataType = columnInfo.Gz("DataType");
                    customFields.X(columnInfo.Gz(lookup).ToLower(), column);
                }
            }
        }
        /// <summary>
        /// Keys each column by how the field appears in result rows, so WriteColumns can find row
        /// values and rename them to ColumnName.
        /// </summary>
        private void BuildColumnMap(PbT[] columnInfos, PeZ<string, ColumnInfo> columns)
        {
            for (int index = 0; index < columnInfos.Length; ++index)
            {
                PbT columnInfo = columnInfos[index];
                string internalName = columnInfo.Gz("internalcolumnname").ToLower();
                string searchColumn = columnInfo.Gz("searchcolumn");
                bool isCustom = Pcg.L(columnInfo.Gz("iscustom"), false);
                // Commas and dots become underscores, e.g. "entity.internalId" becomes
                // "entity_internalid".
                internalName = internalName.Replace(',', '_');
                internalName = internalName.Replace('.', '_');
                string flatName = internalName;
                string subField = "";

                // subField is set only when the first underscore is neither the first nor the last
                // character; for "entity_internalid" the index is 6 and PHX.W starts at 7.
                if (internalName.IndexOf('_') > 0 && internalName.IndexOf('_') < internalName.Length - 1)
                {
                    subField = PHX.W(internalName, internalName.IndexOf('_') + 1);
                }

                // A lowered internal name that differs from the lowered column name becomes the
                // key directly.
                if (!internalName.Equals("") && !internalName.Equals(columnInfo.Gz("columnname").ToLower()))
                {
                    ColumnInfo column = new ColumnInfo();
                    column.ColumnName = columnInfo.Gz("columnname");
                    column.InternalType = columnInfo.Gz("internaltype");
                    column.DataType = columnInfo.Gz("DataType");
                    columns.X(internalName, column);
                }
                else if (!isCustom && !Pcg.IY(searchColumn) && !PHX.d(flatName, searchColumn) && (PHX.d(subField, "internalid") || subField.Equals("")))
                {
                    ColumnInfo column = new ColumnInfo();
                    column.ColumnName = columnInfo.Gz("columnname");
                    column.InternalType = columnInfo.Gz("internaltype");
                    column.DataType = columnInfo.Gz("DataType");
                    columns.X(searchColumn + "_searchvalue" + (subField.Equals("") ? "" : "_" + subField), column);
                }
            }
        }

        /// <summary>
        /// Collects non-custom columns whose SystemDataType matches "date"; their DataType is
        /// forced to "date" and the names pass through Pcg.IG.
        /// </summary>
        private PHn<ColumnInfo> GetDateColumns(PbT[] columnInfos)
        {
            PHn<ColumnInfo> dates = new PHn<ColumnInfo>();

            for (int index = 0; index < columnInfos.Length; ++index)
            {
                PbT columnInfo = columnInfos[index];
                ColumnInfo column = new ColumnInfo();
                bool isCustom = Pcg.L(columnInfo.Gz("iscustom"), false);
                string systemDataType = columnInfo.Gz("SystemDataType");

                if (!isCustom && PHX.d(systemDataType, "date"))
                {
                    column.ColumnName = Pcg.IG(columnInfo.Gz("columnname"));
                    column.InternalType = columnInfo.Gz("internaltype");
                    column.DataType = "date";
                    dates.Add(column);
                }
            }

            PHn<ColumnInfo> result = dates;
            return result;
        }

        /// <summary>
        /// Joins the lowered aggregate column names with commas after turning commas into
        /// underscores, e.g. "itemList" and "expenseList" give "itemList,expenseList".
        /// </summary>
        private string GetListNames(string listName, bool includeCustomFieldColumns)
        {
            string listNames = "";

            for (int index = 0; index < this.i.e(); ++index)
            {
                PnZ column = (PnZ)this.i.W(index);

                if (column.f("internaltype").Equals("aggregate"))
                {
                    string columnName = column.f("InternalColumnName");

                    // The top-level custom field list is always left out, and the item-line custom
                    // field list is left out when there is a list name and custom field columns
                    // are included.
                    if (columnName.Equals("customFieldList"))
                    {
                        continue;
                    }

                    if (!Pcg.IY(listName) && includeCustomFieldColumns && columnName.Equals("itemList,item,customFieldList"))
                    {
                        continue;
                    }

                    if (listNames.Length > 0)
                    {
                        listNames += ",";
                    }
                    listNames += columnName.Replace(",", "_");
                }
            }

            string result = listNames;
            return result;
        }

        /// <summary>
        /// Looks up one join table with sD, requiring exactly one result as ps does; note that the
        /// messages name this.tableName.
        /// </summary>
        private JoinTableInfo GetJoinTableInfo(PnY connectionObject, string table, string prefix)
        {
            this.byu.@is("tablename", table);
            this.byu.@is("connectionobject", PgI.T(connectionObject));
            PbT[] tableInfos = connectionObject.iG(new sD(), this.byu);

            JoinTableInfo join;
            string alias;
            JoinTableInfo result;
            if (tableInfos.Length == 0)
            {
                throw new PcK("Unable to find a table that matches " + this.tableName + ".");
            }
            else if (tableInfos.Length > 1)
            {
                throw new PcK("Only one table was requested yet information for multiple tables was returned when looking for " + this.tableName + ".");
            }
            else
            {
                join = new JoinTableInfo();
                join.TableName = tableInfos[0].Gz("tablename");
                // The alias comes from Pcg.IG over the table name; a trailing underscore is
                // handled through PHX.e with 0 and length minus one.
                join.Alias = Pcg.IG(tableInfos[0].Gz("tablename"));
                alias = join.Alias;

                if (join.Alias.LastIndexOf('_') == join.Alias.Length - 1)
                {
                    join.Alias = PHX.e(alias, 0, join.Alias.Length - 1);
                }

                join.Prefix = prefix;
                join.SearchName = tableInfos[0].Gz("searchname");
                join.SearchType = tableInfos[0].Gz("searchtype");
                result = join;
            }

            return result;
        }

        /// <summary>
        /// Casts threadInfo to Pbg, which throws InvalidCastException for any other type, and
        /// appends its j() row to i.
        /// </summary>
        public void pz(PbT threadInfo)
        {
            PnZ row = ((Pbg)threadInfo).j();
            this.i.Add((object)row);
        }

        /// <summary>
        /// Per-table maps keyed by table name, each holding a map from lowered field key to column
        /// details; they are filled by ps before any row is written.
        /// </summary>
        private PeZ<string, PeZ<string, ColumnInfo>> customFieldsByTable = new PeZ<string, PeZ<string, ColumnInfo>>();
        private PeZ<string, PeZ<string, ColumnInfo>> columnsByTable = new PeZ<string, PeZ<string, ColumnInfo>>();
        /// <summary>
        /// Date columns of the base table; only the non-join branch of ps replaces this list.
        /// </summary>
        private PHn<ColumnInfo> dateColumns = new PHn<ColumnInfo>();
        private string tableName = "";
        private string version = "";
        /// <summary>
        /// Request-wide values set by ps: the resolved table name, the version setting, and the
        /// count mode compared with "CountOnly" and "InlineCount".
        /// </summary>
        private string countMode = "";
    }

    /// <summary>
    /// Column details shared by the column, custom-field and date maps: output name, internal type,
    /// and data type.
    /// </summary>
    internal sealed class ColumnInfo
    {
        internal string ColumnName = "";
        internal string InternalType = "";
        internal string DataType = "";

        public ColumnInfo()
        {
        }
    }

    /// <summary>
    /// Join details built by GetJoinTableInfo: table name, output alias, row key prefix, and search
    /// name and type for the skip check in WriteRow.
    /// </summary>
    internal sealed class JoinTableInfo
    {
        internal string TableName = "";
        internal string Alias = "";
        internal string Prefix = "";
        internal string SearchName = "";
        internal string SearchType = "";

        public JoinTableInfo()
        {
        }
    }
}
