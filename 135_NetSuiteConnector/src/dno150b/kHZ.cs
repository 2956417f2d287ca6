#pragma warning disable 1591

namespace dno150b
{
	using System;

    /// <summary>
    /// Metadata of a column returned by the provider
    /// </summary>
    internal sealed class ColumnMetadata : System.Object
    {
        /// <summary>
        /// Name of the column
        /// </summary>
        internal string ColumnName = "";
        /// <summary>
        /// Internal type of the column
        /// </summary>
        internal string InternalType = "";
        /// <summary>
        /// Data type of the column
        /// </summary>
        internal string DataType = "";
    }

    internal sealed class JoinTable : System.Object
    {
        /// <summary>
        /// Table name
        /// </summary>
        internal string TableName = "";
        /// <summary>
        /// Column name prefix of the table
        /// </summary>
        internal string ColumnPrefix = "";
        /// <summary>
        /// Alias for the table matching queries
        /// </summary>
        internal string Alias = "";
        /// <summary>
        /// Name of the Search
        /// </summary>
        internal string SearchName = "";
        /// <summary>
        /// Type of the Search
        /// </summary>
        internal string SearchType = "";
    }

    /// <summary>
    /// Runs a NetSuite query and writes the result rows
    /// </summary>
    internal class kHZ : kHY, mk, qH
    {
        /// <summary>
        /// kHZ constructor.
        /// </summary>
        public kHZ() : base()
        {
        }

        public string QC()
        {
            string result;
            
            result = "";

            return result;

        } 

        public void eC(klN connection)
        {
            T(connection);
            string searchQuery = "";
	
	        //Check if version has been passed in
	        //Default is 2013
	        if (!kJe.kx(this.P.GetAttr("version"))) 
	        {
		        version = this.P.GetAttr("version");
	        }

            bool includeCustomFields = kJe.b(this.P.GetAttr("IncludeCustomFieldColumns"), false);

	        tableName = connection.NA("table");

            string listName = "";

            //Set the tablename
            bzx.SetAttr("tablename", tableName);
            bzx.SetAttr("connectionobject", kHk.E(connection));
	        //Retrieve the table metadata
	        //Clear the gettable response vector prior to calling getTable
	        bzw.Clear();
	        //Call GetTable
	        ((kli)connection).fK(new mo(), bzx, this);

	        //Validate only one table was returned
            if (!(bzw.T() != 0)) 
	        {
		        // Exactly one table must match; both zero and several matches stop the query.
		        throw new kJN("Unable to find a table that matches " + tableName + ".");
	        }
	        
	        if (!(bzw.T() <= 1)) 
	        {
		        throw new kJN("Only one table was requested yet information for multiple tables was returned when looking for " + tableName + ".");
	        }

	        klx tableInfo = (klx)bzw.W(0);

	        //Set the table name to the actual table name found in GetTable operation
	        tableName = tableInfo.F("tablename");
            // A hidden table, or one with no ishidden value, is rejected, since the default passed
            // here is true.
            if (kJe.b(tableInfo.F("ishidden"), true))
	        {
		        throw new kJN("The table [" + tableName + "] is currently marked as hidden. Please try setting the IncludeChildTables connection property to True.");
	        }
        	
	        bool isCustomTable = kJe.b(tableInfo.F("iscustomtable"), false);
            bool processLists = false;
	
	        //Check if aggregate column mode is set to ListAndRetrieve
            if (!kJe.kx(this.P.GetAttr("aggregateColumnMode")))	
	        {
                string aggregateMode = this.P.GetAttr("aggregateColumnMode");
		        // ListAndRetrieve mode requests sublists even when the table has no list name.
		        if(kTu.y(aggregateMode, "ListAndRetrieve"))
		        {
			        processLists = true;
		        }
	        }

            //Get the columns for the table
	        bzx.SetAttr("query:table", tableName);

	        //Clear the RecordCollection prior to calling GetColumns
	        bzw.Clear();
	        //Call GetColumns
	        ((kli)connection).fK(new ml(), bzx, this);

	        koN queryInfo = ((kli)connection).X();

	        klx query = queryInfo.R("_query");

	        string[] joinTables = new string[]{};

            if (kJe.b(query.F("IsJoin"), false))
	        {
		        //This is a join query, we need to determine what should come back
		        joinTables = kJe.lR(query.F("NetsuiteJoinTables"), ',');

		        bzx.SetAttr("isjoin", "true");

		        // Each entry has the form "table=alias", and the metadata maps are keyed by the
		        // table part; an entry with no '=' makes Substring throw.
		        for(int i = 0; i < joinTables.Length; i++)
		        {
			        kBx<string, ColumnMetadata> customColumnMap = new kBx<string, ColumnMetadata>();
			        kBx<string, ColumnMetadata> columnMap = new kBx<string, ColumnMetadata>();
			        string joinTable = joinTables[i].Substring(0, joinTables[i].IndexOf('='));
			        bzx.SetAttr("query:table", joinTable);

			        koe[] columns = ((kli)connection).QN(new ml(), bzx);
			        ReadCustomColumns(columns, customColumnMap);
			        customColumnMaps.V(joinTable, customColumnMap);
			        ReadColumns(columns, columnMap);					
			        columnMaps.V(joinTable, columnMap);
		        }
	        }
	        else
	        {
		        //Not a join, just get the queried table
                //Get the column metadata
                kBx<string, ColumnMetadata> customColumnMap = new kBx<string, ColumnMetadata>();
                kBx<string, ColumnMetadata> columnMap = new kBx<string, ColumnMetadata>();

		        //Set the query:table parameter to the table name
		        bzx.SetAttr("query:table", tableName);
		        
		        //Call getColumns and process the returned columns
		        koe[] columns = ((kli)connection).QN(new ml(), bzx);
		        ReadCustomColumns(columns, customColumnMap);
		        customColumnMaps.V(tableName, customColumnMap);
		        ReadColumns(columns, columnMap);
		        columnMaps.V(tableName, columnMap);
	        }

	        // The limit from the query is passed through unchanged.
	        bzx.SetAttr("limit", query.F("limit"));

	        //Determine the max rows allowed per page
	        if (!kJe.kx(this.P.GetAttr("pagesize")))
	        {
		        bzx.SetAttr("pagesize", this.P.GetAttr("pagesize"));
	        }
	        else
	        {
		        //list is a small response, use 100
		        //body is a heavy response, use 25
		        if (!kJe.kx(tableInfo.F("listname")))
		        {
			        bzx.SetAttr("pagesize", "" + 25);
		        }
		        else
		        {
			        bzx.SetAttr("pagesize", "" + 100);
		        }
	        }

	        //listnames is used for processing runserverfield list+retrieve
	        //listnames can be a comma seperated list of lists in the desired order
	        //this allows us to push the list metadata query to a list
            if (!kJe.kx(tableInfo.F("listname")))
	        {
		        listName = tableInfo.F("listname");
		        processLists = true;
		
		        //Stash the pushonlist in the Getpage Query
		        bzx.SetAttr("pushOnList", listName);
	        }

	        string listNames = "";

	        //check if list items need to be processed
	        if (processLists)
	        {
		        listNames = GetListNames(listName, includeCustomFields);
	        }

	        //Set listnames
	        bzx.SetAttr("listnames", listNames);

	        countMode = query.F("NetsuiteCount");

	        //Only return the count
	        if (countMode.Equals("CountOnly"))
	        {
		        //Only need a body-level record, set pagesize to 10
		        bzx.SetAttr("pagesize", "10");        
	        }

	        //Check to see determine if we are fetching multiple pages
            if (!kJe.kx(connection.NA("rows@next")))
	        {
		        string nextPage = connection.NA("rows@next");
		        // Parses the value written by SetRowValues as "searchId|pageIndex"; this needs at
		        // least two parts.
		        String[] parts = kJe.lR(nextPage, '|');
		        String searchId = parts[0];
		        String pageIndex = parts[1];
		        SearchMore(searchId, pageIndex);
	        }
	        else
	        {
                // Sublist processing needs more than body fields, except in count-only mode, where
                // only the total is read.
                if (!(!processLists || countMode.Equals("CountOnly")))
		        {
			        bzx.SetAttr("bodyfieldsonly", "false");
		        }

		        mk operation;

		        //Setup the Search query
		        operation = new kvu();

		        //Grab the TableMetadata searchName
		        string searchName = tableInfo.F("searchname");

		        //Need to ensure bodyfieldsonly is false for one-to-many joins (ex.: TransactionPlan/PlanCurrency)
                if (!kJe.kx(listName) && tableName.EndsWith("_" + listName))
		        {
			        bzx.SetAttr("bodyfieldsonly", "false");
		        }

		        string recordType = tableName;

		        string namespaceUri = tableInfo.F("namespaceuri");

		        //Create a Search - Return Search Results
                if (!(kJe.kx(searchName)))
		        {
			        //Search requested
			        if(searchName.Equals("TransactionSearchAdvanced") && !(kJe.kx(tableInfo.F("searchtype"))))
			        {
				        namespaceUri = "urn:sales_" + version + ".transactions.webservices.netsuite.com";
			        }
			        else if (searchName.Equals("ItemSearchAdvanced") && !(kJe.kx(tableInfo.F("searchtype"))))
			        {
				        namespaceUri = "urn:accounting_" + version + ".lists.webservices.netsuite.com";
			        }
			        else if (searchName.Equals("GetAll"))
			        {
				        //GetAll, use type instead of name
				        recordType = tableInfo.F("searchtype");
				        operation = new kWH();
			        }
			        else if (searchName.Equals("GetList") && isCustomTable)
			        {
				        //CustomList GetItems operation
				        operation = new kWZ();
			        }
		        }

		        string criteria = "";
		        string columnsXml = "";

		        //These are needed for both Scenarios 1 and 2

		        //Parse out the criteria
		        criteria = query.F("NetsuiteCriteria");

		        //Handle custom records
		        if (isCustomTable)
		        {
			        // Custom tables are always searched with the CustomRecord type, whatever
			        // search name was found.
			        recordType = "CustomRecord";
		        }

		        if (kJe.b(query.F("IsJoin"), false))
		        {
			        //Join criteria are always in columns
			        columnsXml = query.F("NetsuiteColumns");
		        }
		        else
		        {
			        //Get the columns for the table
			        bzx.SetAttr("query:table", tableName);

			        koe[] queryColumns = ((kli)connection).QN(new ml(), bzx);

			        // Date columns are read only for queries without a join, so join queries keep
			        // the empty list and nothing is trimmed.
			        dateColumns = ReadDateColumns(queryColumns);
		        }

		        //Scenario 1 - We have a saved search
		        string savedSearch = "";
                if (!(kJe.kx(connection.NA("savedsearchid"))))
		        {
			        // The saved search id is escaped before it is placed inside the XML attribute.
			        savedSearch = " platformSearch:savedSearchId=\"" + kJe.kZ(connection.NA("savedsearchid")) + "\"";
		        }

		        //Scenario 2 - We have a simple search
                if (operation is kvu)
		        {
			        // Placeholders: {0} version, {1} search namespace, {2} search record type, {3}
			        // optional saved search attribute, {4} criteria XML, {5} columns XML.
			        searchQuery = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
						        "  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n" +
						        "{4}{5}" +
						        "  </searchRecord>\r\n" +
						        "</search>";
			        searchQuery = string.Format(searchQuery, version, namespaceUri, searchName, savedSearch, criteria, columnsXml);
			        //Scenario 2a - There is a search
			        bzx.SetAttr("query", searchQuery);
		        }
                else if (operation is kWH)
		        {
			        //GetAll type
			        bzx.SetAttr("recordtype", recordType);
		        }
                else if (operation is kWZ && isCustomTable)
		        {
			        bzx.SetAttr("basereftype", "CustomizationRef");
			        bzx.SetAttr("type", "customList");
			        bzx.SetAttr("internalid", tableInfo.F("internalid"));
			        bzx.SetAttr("scriptid", "");
			        bzx.SetAttr("pushonlist", "customValueList");
		        }

		        bzw.Clear();
		        T(operation, connection, bzx, this);
	        }

	        if (countMode.Equals("CountOnly"))
	        {
		        // With no response records the count is reported as 0 instead of failing.
		        if (bzw.T() > 0)
		        {
                    klx record = (klx)bzw.W(0);
			        connection.QQ("count", record.F("totalrecords"));
		        }
		        else
		        {
                    connection.QQ("count", "0");
		        }
		
		        connection.NQ();
	        }
            else if (!(!isCustomTable || !tableInfo.F("searchname").Equals("GetList")))
	        {
		        //CustomList - Get Items handling
		        ProcessCustomListValues();
	        }
            else if (!(joinTables.Length <= 0))
	        {
		        //Join queries need to be handled outside of processRows
		        for(bool found = false; !found && bzw.T() > 0;)
		        {
			        //This will return false if no rows are found
			        found = ProcessJoinRows(joinTables);

			        //paging has not been reach and there is a NextPageIndex
                    if (!(found || !(bzw.T() > 0)))
			        {
				        // The paging position is taken from the last record of the page; when it
				        // lacks a search id or page index no request is made and bzw keeps its
				        // rows.
				        klx lastRecord = (klx)bzw.W(bzw.T() - 1);
                        if (!(kJe.kx(lastRecord.F("searchid")) || kJe.kx(lastRecord.F("pageindex"))))
				        {
					        SearchMore(lastRecord.F("searchid"), lastRecord.F("pageindex"));
				        }
			        }
		        }
	        }
            else if (kJe.kx(listName))
	        {
		        ProcessRows();
	        }
	        else
	        {
		        //We need to check the NetsuiteClientFilter connection property in order to determine if we need to perform client side filtering
		        string clientFilter = "";
                if (!kJe.b(this.P.GetAttr("supportenhancedsql"), false) && kJe.b(query.F("NetsuiteClientFilter"), false))
		        {
			         clientFilter = query.F("CriteriaTempDB");
		        }

		        //Process the list rows
		        for(; !ProcessListRows(listName, clientFilter) && bzw.T() > 0; )
		        {
			        klx firstRecord = (klx)bzw.W(0);
			        string pageIndex = firstRecord.F("pageindex");
			        string searchId = firstRecord.F("searchid");

			        // Only null is checked here, so an empty search id or page index is still sent
			        // on.
			        if (pageIndex != null && searchId != null)
			        {
				        SearchMore(searchId, pageIndex);
			        }
			        else
			        {
				        break;
			        }
		        }
	        }
        }

        

        /// <summary>
        /// Requests the next page of the search
        /// </summary>
        /// <param name="searchId">Searchid</param>
        /// <param name="pageIndex">Page index</param>
        private void SearchMore(string searchId, string pageIndex)
        {
            bzx.SetAttr("searchid", searchId);
	        bzx.SetAttr("pageindex", pageIndex);
	        bzw.Clear();

	        //searchMoreWithId, none of the original elements or attributes are required
	        //as the original query will be traversed using pageIndex, searchId, and pageSize attributes
	        T(new kvJ(), X, bzx, this);
        }

        private bool ProcessJoinRows(string[] joinTables)
        {
	        //Join query
	        //Create a bijective between the table and recordtype names
	        kTk<JoinTable> tables = new kTk<JoinTable>();
	        for(int i = 0; i < joinTables.Length; i++)
	        {
		        // Entries have the form "table=alias", for example "customer=c1", giving table
		        // customer and alias c1.
		        tables.Add(GetJoinTable(X, joinTables[i].Substring(0, joinTables[i].IndexOf('=')), joinTables[i].Substring(joinTables[i].IndexOf('=') + 1)));
	        }

	        bool found = false;
	        for(int i = 0; i < bzw.T(); i++)
	        {
		        klx record = (klx)bzw.W(i);
		        SetRowValues(record, 0, tables);
		        X.NQ();

		        found = true;
	        }

	        return found;
        }

        private void ProcessRows()
        {
	        //Standard rows
	        for(int i = 0; i < bzw.T(); i++)
	        {
		        klx record = (klx)bzw.W(i);
		        SetRowValues(record, 0, null);
		        X.NQ();
	        }        
        }

        private bool ProcessListRows(string listName, string clientFilter)
        {
	        bool found = false;

	        // The version defaults to 2013 and only its first four characters are parsed; a
	        // version string shorter than four characters keeps the default.
	        int versionNumber = 2013;
	
	        if(!(this.version.Length < 4))
	        {
		        // For a version such as "2016_1" this yields 2016.
		        versionNumber = kJe.kf(kTu.S(this.version, 0, 4));
	        }

	        string lineType = "item";

            if (!(!listName.Equals("itemList") && !listName.Equals("expenseList") && !listName.Equals("lineList")))
	        {
		        //This will only be processed for Transaction records
		        kWJ baseType = M(kTu.S(tableName, 0, tableName.IndexOf('_')));
		        kWN baseRecord = (kWN)baseType;

		        //Evaluate if a typed sublist
		        //Check relationship between base type and line type
		        for(int i = 0; i < baseRecord.o.T(); i++)
		        {
			        kWJ field = (kWJ)baseRecord.o.W(i);
            
			        if (listName.Equals(field.c) && field.w != null)
			        {
				        kWN subType = (kWN)field.w;

				        //Check that the subtype has line types
                        if (subType.o.T() > 0)
				        {
					        kWJ lineField = (kWJ)subType.o.W(0);
					        lineType = lineField.c;
				        }
			        }
		        }
	        }

	        for(int i = 0; i < bzw.T(); i++)
	        {
		        klx record = (klx)bzw.W(i);
		        // Only the properties of the requested sublist are taken; a record with none of
		        // them produces no row.
		        kBd listColumns = record.d("netsuite:" + listName + "_*");

		        if (!(!(listColumns.T() > 0)))
		        {
			        found = true;

			        //Get the column mappings for the query table
			        kBx<string, ColumnMetadata> customColumnMap = customColumnMaps.a(tableName);

			        //Get the column mappings in use for this result
			        kBx<string, ColumnMetadata> columnMap = customColumnMaps.a(tableName);

			        SetRowValues(record, 0, null);

			        for(int j = 0; j < listColumns.T(); j++)
			        {
				        //Only columns with a value are mapped
				        if (record.b((string) listColumns.W(j)) > 0)
				        {
					        string column = (string) listColumns.W(j);

					        string value = record.R(column, 1);

					        // Drops the "netsuite:" prefix so the name can be looked up in the
					        // custom column map.
					        column = kTu.a(column, 9);

                            if (!(!customColumnMap.ContainsKey(column)))
					        {
						        column = customColumnMap.a(column).ColumnName;
					        }
					        X.QQ(column, value);
				        }
				        else
				        {
					        // Entries without a value are removed, and j is stepped back so the
					        // next entry, which shifts into slot j, is not skipped.
					        listColumns.U(j--);					
				        }
			        }
        			
                    SetCustomFields(versionNumber, columnMap, record, "netsuite:" + listName + "_" + lineType + "_", "");

			        //Trim the date columns to the date part
			        using (kTl<ColumnMetadata> dateColumnEnumerator = dateColumns.S())
			        {
				        while (dateColumnEnumerator.MoveNext())
				        {
					        ColumnMetadata dateColumn = dateColumnEnumerator.Current;
					        string value = X.NO().GetAttr(dateColumn.ColumnName);

                            if (!kJe.kx(value))
					        {
						        X.QQ(dateColumn.ColumnName, kTu.S(value, 0, 10));
					        }
				        }
			        }

			        //Line retrieve requires a line number
			        //The order of the rows returned should match the order of the list provided
			        X.QQ("listid", "" + (i + 1));

			        found = true;

			        X.QQ("filter@client", clientFilter);
			        X.NQ();
		        }
	        }

	        return found;
        }

        private void ProcessCustomListValues()
        {
	        //Value Lists
	        for(int i = 0; i < bzw.T(); i++)
	        {
		        klx record = (klx)bzw.W(i);

		        X.QQ("value", record.F("customValueList_customValue_value"));
		        X.QQ("valueId", record.F("customValueList_customValue_valueId"));
		        X.QQ("isInactive", record.F("customValueList_customValue_isInactive"));
		        X.QQ("abbreviation", record.F("customValueList_customValue_abbreviation"));
		        X.NQ();
	        }
        }

        /// <summary>
        /// Takes a given result and the known set of query columns and maps the property names to the column values
        /// </summary>		
        /// <param name="record">Result</param>
        /// <param name="index">Base index for custom fields</param>
        /// <param name="joinTables">Mapping for join results or null</param>
        private void SetRowValues(klx record, int index, kTk<JoinTable> joinTables)
        {
	        int versionNumber = 2013;

	        if (!(this.version.Length < 4))
	        {
                versionNumber = kJe.kf(kTu.S(this.version, 0, 4));
	        }

	        kBd columns = record.d("netsuite:*");

	        for(int i = 0; i < columns.T(); i++)
	        {
		        string column = (string) columns.W(i);
		        // Only names with exactly one value are copied, so multi-valued entries are left
		        // to the list and custom field handling.
		        if (!(record.b(column) != 1))
		        {
			        string value = record.F(column);

			        // Drops the nine-character "netsuite:" prefix; "netsuite:amount" becomes
			        // "amount".
			        string name = kTu.a(column, 9);

                    if (!(!name.Contains("_searchvalue")))
			        {
				        name = name.Replace("_searchvalue", "");
			        }

			        //Only set one time
			        X.QQ(name, value);
		        }
	        }

	        //Record internalids will always come back, it does not need to be specified in the query
	        //netsuite:record_internalid_internalid
	        //netsuite:record_externalid_externalid
	        columns = record.d("netsuite:record_*");
	        for(int i = 0; i < columns.T(); i++)
	        {
		        string column = (string) columns.W(i);
		        // Drops "netsuite:record_", which is sixteen characters long.
		        string name = kTu.a(column, 16);
		        string value = record.F(column);
		        X.QQ(name, value);
	        }

	        //searchRow_ columns are for Search summary reports
	        columns = record.d("netsuite:searchRow_*");
	        for(int i = 0; i < columns.T(); i++)
	        {
		        string column = (string) columns.W(i);
		        // Drops "netsuite:searchRow_", which is nineteen characters long.
		        string name = kTu.a(column, 19);
		        string value = record.F(column);
		        X.QQ(name, value);
	        }

	        //Check for internalid and externalid
            if (!kJe.kx(record.F("internalid_searchvalue_internalid")))
	        {
		        X.QQ("internalid", record.F("internalid_searchvalue_internalid"));
	        }

            if (!kJe.kx(record.F("externalid_searchvalue_internalid")))
	        {
		        X.QQ("externalid", record.F("externalid_searchvalue_internalid"));
	        }

	        //Standard tables and custom fields
	        if (joinTables == null)
	        {
		        //Standard and Custom Fields
		        SetStandardFields(record, tableName, index, "", "");

		        //Get the column metadata
		        kBx<string, ColumnMetadata> customColumnMap = customColumnMaps.a(tableName);
		        SetCustomFields(versionNumber, customColumnMap, record, "", "");
	        }
	        else
	        {                
		        using (kTl<JoinTable> joinEnumerator = joinTables.S())
		        {
			        while (joinEnumerator.MoveNext())
			        {
				        JoinTable join = joinEnumerator.Current;

				        //The Search must maintain the same type as the query
				        //Happens when the same recordtype is queried using multiple searches or joins
                        if (!join.TableName.Equals(tableName) && (join.SearchName.Equals("TransactionSearchAdvanced") || join.SearchName.Equals("ItemSearchAdvanced")))
				        {
					        string searchType = record.F("netsuite:" + join.Alias + "_type_searchvalue");

					        if (searchType == null || !(join.SearchType.Equals(searchType)))
					        {
						        continue;
					        }
				        }

				        //Standard and Custom Fields
				        SetStandardFields(record, join.TableName, index, join.Alias + "_", join.ColumnPrefix + "_");

				        //Get the column metadata
				        kBx<string, ColumnMetadata> customColumnMap = customColumnMaps.a(join.TableName);
				        SetCustomFields(versionNumber, customColumnMap, record, join.Alias + "_", join.ColumnPrefix + "_");

				        // Joined internal ids are taken only when there is exactly one value, and
				        // are written under the shorter name "<alias>_internalid".
				        if (base.X.NO().GetAttrCount(join.Alias + "_internalid_internalid") == 1)
				        {
					        base.X.QQ(join.Alias + "_internalid", base.X.NO().GetAttr(join.Alias + "_internalid_internalid"));
				        }

				        // Values written under the alias are copied again under the table's column
				        // prefix; the substring skips the alias and its underscore, so "a1_name"
				        // becomes "<prefix>_name".
				        string[] attributes = base.X.NO().ListAttrs(join.Alias + "_*");
				        for(int i = 0; i < attributes.Length; i++)
				        {
					        base.X.QQ(join.ColumnPrefix + "_" + attributes[i].Substring(join.Alias.Length + 1), base.X.NO().GetAttr(attributes[i]));
				        }
			        }
		        }
	        }

	        //Loop through any date fields that were populated and trim them to the date part
	        using (kTl<ColumnMetadata> dateColumnEnumerator = dateColumns.S())
	        {
		        while (dateColumnEnumerator.MoveNext())
		        {
			        ColumnMetadata dateColumn = dateColumnEnumerator.Current;
			        string value = X.NO().GetAttr(dateColumn.ColumnName);

                    if (!kJe.kx(value))
			        {
				        X.QQ(dateColumn.ColumnName, kTu.S(value, 0, 10));
			        }
		        }
	        }

	        //Search only count
            if (!(!countMode.Equals("InlineCount")))
	        {
		        X.QQ("count", record.F("totalrecords"));
	        }

	        //Check for another page
            if (!(kJe.kx(record.F("searchid")) || kJe.kx(record.F("pageindex"))))
	        {
		        // The search id and page index are joined with a vertical bar; eC splits
		        // "rows@next" on that same character to resume paging.
		        X.QQ("rows@next", record.F("searchid") + "|" + record.F("pageindex"));
	        }
        }

        private void SetStandardFields(klx record, string table, int index, string sourcePrefix, string targetPrefix)
        {
	        kBx<string, ColumnMetadata> columnMap = columnMaps.a(table);

	        kBH keys = columnMap.X();

	        while (keys.NP())
	        {
		        string key = (string)keys.Nr();
		        ColumnMetadata column = columnMap.a(key);

		        //A value may not be specified based on aggregation 
		        //In aggregate mode columns will have their index increased for custom values
		        if (!(record.b(sourcePrefix + key) < index + 1))
		        {
			        string value = record.R(sourcePrefix + key, index + 1);
			        string dataType = column.DataType;

			        if (kTu.y(dataType, "date") && !kJe.kx(value))
			        {
				        value = kTu.S(value, 0, 10);
			        }

			        base.X.QQ(targetPrefix + column.ColumnName, value);
		        }
	        }
        }

        private void SetCustomFields(int versionNumber, kBx<string, ColumnMetadata> customColumnMap, klx record, string sourcePrefix, string targetPrefix)
        {
	        //Multiselect custom fields come back as two different sets
	        //customfields_customfield_internalid, customfields_customfield_value_internalid
	        //Change this code behavior after v2013
	        string idColumn = sourcePrefix + "customfieldlist_customfield_internalid";
	        // Versions after 2013 key custom fields by scriptid; ReadCustomColumns applies the
	        // same rule, so the two must stay in step or no custom field will match.
	        if(versionNumber > 2013)
	        {
		        idColumn = sourcePrefix + "customfieldlist_customfield_scriptid";
	        }

	        //Determine if there are multiple customfield entries returned
	        kTf internalIds = new kTf();
	        kTf externalIds = new kTf();
	        kTf typeIds = new kTf();
	        kTf names = new kTf();

	        ColumnMetadata column = null;
	        string key = "";
	        // Values are read with one-based indexes, so count is the number of id entries plus
	        // one; with three custom field ids the loop reads entries 1, 2 and 3.
	        int count = record.b(idColumn) + 1;

	        for(int i = 1; i < count; i++)
	        {
		        string fieldId = record.R(idColumn, i);

                if (!(kJe.kx(fieldId)))
		        {
			        //Process what has been collected and clear it for re-use - Base Custom Fields
			        if (!(names.G() <= 0))
			        {
				        SetMultiSelectValues(targetPrefix, column, internalIds, externalIds, typeIds, names);
				        names.G(0);
				        internalIds.G(0);
				        externalIds.G(0);
				        typeIds.G(0);
			        }
		        }

		        // An empty id keeps the previous key, so value entries without their own id are
		        // attributed to the last custom field that had one; this is how multiselect values
		        // spread over several entries are grouped.
		        key = !(kJe.kx(fieldId)) ? fieldId.ToLower() : key;

                if (!(!customColumnMap.ContainsKey(key)))
		        {
			        column = customColumnMap.a(key);

			        string columnName = column.ColumnName;

			        if (column.InternalType.Equals("_multipleSelect"))
			        {
				        AppendValue(names, record.R(sourcePrefix + "customfieldlist_customfield_value_name", i), true);
				        AppendValue(internalIds, record.R(sourcePrefix + "customfieldlist_customfield_value_internalid", i), false);
				        AppendValue(externalIds, record.R(sourcePrefix + "customfieldlist_customfield_value_externalid", i), false);
				        AppendValue(typeIds, record.R(sourcePrefix + "customfieldlist_customfield_value_typeid", i), false);
			        }
			        else
			        {
				        string value = record.R(sourcePrefix + "customfieldlist_customfield_value", i);

                        if (!kJe.kx(record.R(sourcePrefix + "customfieldlist_customfield_searchvalue", i)))
				        {
					        value = record.R(sourcePrefix + "customfieldlist_customfield_searchvalue", i);
				        }
				        else if (!kJe.kx(record.R(sourcePrefix + "customfieldlist_customfield_value_name", i)))
				        {
					        value = record.R(sourcePrefix + "customfieldlist_customfield_value_name", i);
				        }

				        // This lookup uses the lowercased key, the same lookup as the one above.
				        ColumnMetadata valueColumn = customColumnMap.a(key);

                        if (!(!valueColumn.InternalType.Equals("_date") || kJe.kx(value)))
				        {
					        value = kTu.S(value, 0, 10);
				        }

				        X.QQ(targetPrefix + columnName, value);

                        // A trailing underscore is dropped before suffixes are added, so "field_"
                        // produces "field_internalid" rather than "field__internalid".
                        if (!(!(columnName.LastIndexOf('_') == columnName.Length - 1)))
				        {
					        //Trim the character off
					        columnName = kTu.S(columnName, 0, columnName.Length - 1);
				        }				       

				        String internalId = record.R(sourcePrefix + "customfieldlist_customfield_value_internalid", i);
                        // When the value internalid is absent the searchvalue form is used; a null
                        // from both is still written as the column value.
                        if (!(!(internalId == null)))
				        {
					        //ListSearch single select column
					        internalId = record.R(sourcePrefix + "customfieldlist_customfield_searchvalue_internalid", i);
				        }
				        X.QQ(targetPrefix + columnName + "_internalid", internalId);

				        String externalId = record.R(sourcePrefix + "customfieldlist_customfield_value_externalid", i);
                        if (!(!(externalId == null)))
				        {
					        //ListSearch single select column
					        externalId = record.R(sourcePrefix + "customfieldlist_customfield_searchvalue_externalid", i);
				        }
				        X.QQ(targetPrefix + columnName + "_externalid", externalId);

				        String typeId = record.R(sourcePrefix + "customfieldlist_customfield_value_typeid", i);
                        if (!(!(typeId == null)))
				        {
					        //ListSearch single select column
					        typeId = record.R(sourcePrefix + "customfieldlist_customfield_searchvalue_typeid", i);
				        }
				        X.QQ(targetPrefix + columnName + "_typeid", typeId);
			        }
		        }
	        }

	        //Check if there is any data to process
            if (!(!(names.G() <= 0)))
	        {
		        return;
	        }

	        //Look for custom fields without values
            if (!(!(count < record.b(sourcePrefix + "customfieldlist_customfield_value_internalid") + 1)))
	        {
		        int valueCount = record.b(sourcePrefix + "customfieldlist_customfield_value_internalid") + 1;

		        for(int j = count; j < valueCount; j++) 
		        {
			        AppendValue(names, record.R(sourcePrefix + "customfieldlist_customfield_value_name", j), true);
			        AppendValue(internalIds, record.R(sourcePrefix + "customfieldlist_customfield_value_internalid", j), false);
			        AppendValue(externalIds, record.R(sourcePrefix + "customfieldlist_customfield_value_externalid", j), false);
			        AppendValue(typeIds, record.R(sourcePrefix + "customfieldlist_customfield_value_typeid", j), false);
		        }
	        }

	        //Process any collected custom fields
	        SetMultiSelectValues(targetPrefix, column, internalIds, externalIds, typeIds, names);
	        names.G(0);
	        internalIds.G(0);
	        externalIds.G(0);
	        typeIds.G(0);
        }

        private void AppendValue(kTf builder, string value, bool escape)
        {
	        if(value == null) 
	        {
		        value = "";
	        }

	        //If this is not the first item then there needs to be a delimiter
	        if (!(builder.G() <= 0))
	        {
		        builder.Kl(",");
	        }

	        // Embedded quotes are doubled, so a name of say "x" becomes "say ""x""" before it is
	        // quoted.
	        if(escape)
	        {
		        //ESCAPE IF NECESSARY
		        value = value.Replace("\"", "\"\"");
	        }

	        //Quote the value
	        value = "\"" + value + "\"";

	        //Append actual value
	        builder.Kl(value);
        }


        private void SetMultiSelectValues(string prefix, ColumnMetadata column, kTf internalIds, kTf externalIds, kTf typeIds, kTf names)
        {
	        String columnName = column.ColumnName;

	        // The names are written under the field's own column; the id lists use the column name
	        // without its trailing underscore.
	        X.QQ(prefix + columnName, names.ToString());

            if (!(!(columnName.LastIndexOf('_') == columnName.Length - 1)))
	        {
		        //Trim the character off
		        columnName = kTu.S(columnName, 0, columnName.Length - 1);
	        }

	        //The internalids for multiselect custom fields must be brought over as well
	        X.QQ(prefix + columnName + "_internalids", internalIds.ToString());

	        //The externalids for multiselect custom fields must be brought over as well
	        X.QQ(prefix + columnName + "_externalids", externalIds.ToString());

	        //The typeids for multiselect custom fields must be brought over as well
	        X.QQ(prefix + columnName + "_typeids", typeIds.ToString());
        }

        private void ReadCustomColumns(koe[] columns, kBx<string, ColumnMetadata> customColumnMap)
        {
	        int versionNumber = 2013;

	        if (!(this.version.Length < 4))
	        {
		        versionNumber = kJe.kf(kTu.S(this.version, 0, 4));
	        }

	        string keyAttribute = "internalid";
	        // This must match the id column chosen in SetCustomFields, since the map key and the
	        // record id are compared after lowercasing.
	        if(versionNumber > 2013)
	        {
		        keyAttribute = "scriptid";
	        }

	        for(int i = 0; i < columns.Length; i++) 
	        {
		        koe column = columns[i];

		        //Custom Columns require a special property
                if (!(!(kJe.b(column.GetAttr("iscustom"), false) && !customColumnMap.ContainsKey(column.GetAttr(keyAttribute).ToLower()))))
		        {
			        ColumnMetadata metadata = new ColumnMetadata();
			        metadata.ColumnName = kJe.kP(column.GetAttr("columnname"));
			        metadata.InternalType = column.GetAttr("internaltype");
			        metadata.DataType = column.GetAttr("DataType");

			        customColumnMap.V(column.GetAttr(keyAttribute).ToLower(), metadata);
		        }
	        }
        }

        private void ReadColumns(koe[] columns, kBx<string, ColumnMetadata> columnMap)
        {
	        for(int i = 0; i < columns.Length; i++) 
	        {
		        koe column = columns[i];
		        string internalName = column.GetAttr("internalcolumnname").ToLower();
		        string searchColumn = column.GetAttr("searchcolumn");
		        bool isCustom = kJe.b(column.GetAttr("iscustom"), false);

		        //Internal Id values that contain a . in position 2 need to be modified
		        internalName = internalName.Replace(',', '_');
		        // Commas and dots become underscores, so "mapproductid.fullname" is stored as
		        // "mapproductid_fullname".
		        internalName = internalName.Replace('.', '_');
		        string baseName = internalName;

		        //Try to grab a table alias, i.e. mapProductId.fullname
		        string suffix = "";

                // The suffix is whatever follows the first underscore, and is set only when that
                // underscore is neither the first nor the last character.
                if (!(internalName.IndexOf('_') <= 0 || !(internalName.IndexOf('_') < internalName.Length - 1)))
		        {
			        suffix = kTu.a(internalName, internalName.IndexOf('_') + 1);
		        }

		        //No search value
		        //searchColumnName_join [OR searchColumnName of another type]
                if (!(internalName.Equals("") || internalName.Equals(column.GetAttr("columnname").ToLower())))
		        {
			        ColumnMetadata metadata = new ColumnMetadata();
			        metadata.ColumnName = column.GetAttr("columnname");
			        metadata.InternalType = column.GetAttr("internaltype");
			        metadata.DataType = column.GetAttr("DataType");

			        columnMap.V(internalName, metadata);
		        }
		        else
		        { 
			        //Searchvalue
			        //searchColumnName_searchvalue_[SearchSort Op]
                    if (!isCustom && !kJe.kx(searchColumn) && !kTu.y(baseName, searchColumn) && (kTu.y(suffix, "internalid") || suffix.Equals("")))
			        {
				        ColumnMetadata metadata = new ColumnMetadata();
				        metadata.ColumnName = column.GetAttr("columnname");
				        metadata.InternalType = column.GetAttr("internaltype");
				        metadata.DataType = column.GetAttr("DataType");

				        // For a search column "entity" with suffix "internalid" this gives
				        // "entity_searchvalue_internalid".
				        columnMap.V(searchColumn + "_searchvalue" + (suffix.Equals("") ? "" : "_" + suffix), metadata);
			        }			
		        }
	        }
        }

        private kTk<ColumnMetadata> ReadDateColumns(koe[] columns)
        {
	        kTk<ColumnMetadata> result = new kTk<ColumnMetadata>();

	        for(int i = 0; i < columns.Length; i++)
	        {
		        koe column = columns[i];
		        ColumnMetadata metadata = new ColumnMetadata();
		        bool isCustom = kJe.b(column.GetAttr("iscustom"), false);
		        string dataType = column.GetAttr("SystemDataType");

                // Custom date fields are left out here; SetCustomFields trims those by their
                // internal type.
                if (kTu.y(dataType, "date") && !isCustom)
		        {
			        metadata.ColumnName = kJe.kP(column.GetAttr("columnname"));
			        metadata.InternalType = column.GetAttr("internaltype");
			        metadata.DataType = "date";

			        result.Add(metadata);
		        }
	        }

	        return result;
        }

        /// <summary>
        /// Returns the names of lists which need to be individually requested
        /// </summary>
        /// <param name="listName">Passed in list name</param>
        /// <param name="includeCustomFields">Whether custom field columns are included</param>
        /// <returns>Comma seperated list of names of lists</returns>
        private string GetListNames(string listName, bool includeCustomFields)
        {
	        string listNames = "";
	        for(int i = 0; i < bzw.T(); i++)
	        {
		        klx column = (klx)bzw.W(i);
		        if(column.F("internaltype").Equals("aggregate"))
		        {
			        string internalName = column.F("InternalColumnName");
			
			        // The whole custom field list is not requested as a separate list.
			        if(internalName.Equals("customFieldList"))
			        {
				        continue;
			        }

			        // When the table is itself a sublist and custom fields are included, the item
			        // custom field list is skipped and not requested again.
			        if(!kJe.kx(listName) && includeCustomFields)
			        {
				        if(internalName.Equals("itemList,item,customFieldList"))
				        {
					        continue;
				        }
			        }

			        if(listNames.Length > 0)
			        {
				        listNames += ",";
			        }

			        // Commas in nested names become underscores, so "itemList,item" becomes
			        // "itemList_item".
			        listNames += internalName.Replace(",", "_");
		        }
	        }

	        return listNames;
        }

        /// <summary>
        /// Processes the DataSet to determine a table's metadata for the GetAll, Get, GetSearchColumns, GetList, and Search operations
        /// </summary>
        /// <param name="connection">WSDL connection</param>
        /// <param name="table">Table name</param>
        /// <param name="alias">Table alias</param>
        /// <returns>Type of table returned via the WSDL</returns>
        private JoinTable GetJoinTable(klN connection, string table, string alias)
        {
	        //Set the tablename
	        bzx.SetAttr("tablename", table);
	        bzx.SetAttr("connectionobject", kHk.E(connection));

	        //Call GetTable
	        koe[] tables = ((kli)connection).QN(new mo(), bzx);

	        //Validate only one table was returned
	        if(!(tables.Length != 0)) 
	        {
		        // This message uses the queried table name, not the join table that was requested.
		        throw new kJN("Unable to find a table that matches " + tableName + ".");
	        } 

	        if (!(tables.Length <= 1)) 
	        {
		        throw new kJN("Only one table was requested yet information for multiple tables was returned when looking for " + tableName + ".");
	        }

	        JoinTable joinTable = new JoinTable();
	        joinTable.TableName = tables[0].GetAttr("tablename");
	        joinTable.ColumnPrefix = kJe.kP(tables[0].GetAttr("tablename"));
	        
            //Strip off anything in the last position of the string
	        string prefix = joinTable.ColumnPrefix;
            // A trailing underscore is dropped so that adding "_" does not produce a double
            // underscore.
            if (!(!(joinTable.ColumnPrefix.LastIndexOf('_') == joinTable.ColumnPrefix.Length - 1)))
	        {
		        joinTable.ColumnPrefix = kTu.S(prefix, 0, joinTable.ColumnPrefix.Length - 1);
	        }
	        
	        //The same table may be returned multiple times if it is being alised
	        joinTable.Alias = alias;

	        joinTable.SearchName = tables[0].GetAttr("searchname");

	        //NS 2013, type must be used
	        joinTable.SearchType = tables[0].GetAttr("searchtype");

	        return joinTable;
        }

        /// <summary>
        /// Executes after a standard response has been returned by the Provider
        /// </summary>
        /// <param name="row">Result row</param>
        public void eZ(koe row)
        {
	        // Every response row is appended to bzw, so callers clear bzw before each request or
	        // rows from the previous request would be processed again.
	        klx record = ((kom)row).d();

	        //For each result add the corresponding DataRow to the main collection
	        bzw.Add(record);
        }
        
        /// <summary>
        /// Table mapped to custom field id mapped to metadata	
        /// </summary>
        private kBx<string, kBx<string, ColumnMetadata>> customColumnMaps = new kBx<string, kBx<string, ColumnMetadata>>();
        
        /// <summary>
        /// Table mapped to query column mapped to metadata
        /// </summary>
        private kBx<string, kBx<string, ColumnMetadata>> columnMaps = new kBx<string, kBx<string, ColumnMetadata>>();
        
        /// <summary>
        /// Date columns of the queried table
        /// </summary>
        private kTk<ColumnMetadata> dateColumns = new kTk<ColumnMetadata>();
        /// <summary>
        /// Table name
        /// </summary>
        private string tableName = "";
        /// <summary>
        /// Version passed into the connection
        /// </summary>
        private string version = "";
        /// <summary>
        /// Count action
        /// </summary>
        private string countMode = "";       
    }	
}
