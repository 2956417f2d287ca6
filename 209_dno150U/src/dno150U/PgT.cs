/*
 * Builds the column metadata for one named table and writes one row per column back into the
 * request. ps looks the table up, then follows one of three paths: a value list gets four fixed
 * columns, a custom record type gets fixed record columns plus its own custom fields, and a
 * predefined table gets columns from its schema entries followed by any matching custom fields.
 * Lookups are given this object, and their records are read from results, which pz appends to and
 * each lookup clears first. Columns collect in primaryColumns for keys and otherColumns for the
 * rest, kept sorted by InsertColumn, and are reported in that order at the end.
 */
using System;

namespace dno150U
{
    internal class PgT : Pgb, Um, TX
    {
        /// <summary>
        /// Per-table override tables, each a flat array read in groups of five: schema internal
        /// name, criteria column name, search column, criteria type and select type.
        /// LoadColumnOverrides picks at most one of them by table name.
        /// </summary>
        private static string[] AccountColumns;
        private static string[] ClassificationColumns;
        private static string[] DepartmentColumns;
        private static string[] ExpenseCategoryColumns;
        private static string[] ItemRevisionColumns;
        private static string[] LocationColumns;
        private static string[] RevRecTemplateColumns;
        private static string[] SubsidiaryColumns;
        private static string[] MessageColumns;
        private static string[] EmployeeColumns;
        private static string[] TimeBillColumns;
        private static string[] FileColumns;
        private static string[] FolderColumns;
        private static string[] CampaignColumns;
        private static string[] JobColumns;
        private static string[] OpportunityColumns;
        private static string[] CalendarEventColumns;
        private static string[] IssueColumns;
        private static string[] SolutionColumns;
        private static string[] SiteCategoryColumns;
        /// <summary>
        /// Each inner array has the same five-entry layout as the per-table tables but is keyed by
        /// its first entry, and it applies to any schema column that has no table-specific
        /// override.
        /// </summary>
        private static string[][] CommonColumnMappings;
        private PnY request;
        /// <summary>
        /// Lock object for the one-time fill of commonColumnLookup; the lookup is static, so all
        /// instances share it.
        /// </summary>
        private static string syncRoot = "";
        /// <summary>
        /// Common mappings keyed by schema internal name, filled once by InitializeCommonColumns
        /// and read by ApplyCommonColumnMapping.
        /// </summary>
        private static PeZ<string, string[]> commonColumnLookup = new PeZ<string, string[]>();
        /// <summary>
        /// Set by AddSchemaColumns when the schema has a custom field list directly inside the
        /// requested list; ps reads it afterwards to decide whether column custom fields are added.
        /// </summary>
        private bool listHasCustomFields = false;
        private string tableName = "";
        private string requestedColumnName = "";
        private string defaultColumnSize = "";
        private string defaultAggregateSize = "";
        /// <summary>
        /// "Ignore" hides aggregate columns and the period-separated children of aggregated
        /// columns; any other value from the aggregateColumnMode setting leaves them visible.
        /// </summary>
        private string aggregateColumnMode = "Ignore";
        /// <summary>
        /// Index into the RecordTypeTables arrays, found only for advanced transaction or item
        /// searches; -1 means no match, and AddCustomFields then builds flag names from the record
        /// name.
        /// </summary>
        private int searchTypeIndex = - 1;
        /// <summary>
        /// Year part of the version setting; values above 2013 make custom fields use their script
        /// id instead of their internal id.
        /// </summary>
        private int schemaVersion = 2013;
        /// <summary>
        /// Records handed to pz during a lookup; each lookup clears it first and its entries are
        /// read by index afterwards.
        /// </summary>
        private Pes results = new Pes();
        /// <summary>
        /// Lowercased names of the reference sub-columns to keep, "internalid" and "name" unless
        /// includeReferenceColumns says otherwise.
        /// </summary>
        private Pes referenceColumns = new Pes();
        /// <summary>
        /// Non-key columns, kept sorted by lowercased name and reported after primaryColumns.
        /// </summary>
        private Pes otherColumns = new Pes();
        /// <summary>
        /// Key columns, reported before all others.
        /// </summary>
        private Pes primaryColumns = new Pes();
        /// <summary>
        /// Overrides for the current table keyed by internal name; LoadColumnOverrides replaces the
        /// whole set for each table.
        /// </summary>
        private Pej columnOverrides = new Pej();
        /// <summary>
        /// Returns an empty string on every call.
        /// </summary>
        public string @is()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Main entry: needs tableName in the request and reports each column of that table through
        /// ReportColumns. Settings are read from byv, and lookup parameters are written into byu
        /// before each lookup. Throws when no table name is given, or when the table lookup yields
        /// zero or several records.
        /// </summary>
        public void ps(PnY request)
        {
            this.request = request;
            POH languageService = (POH)request.Gx("language.service");
            base.d(request);
            // Must run before AddSchemaColumns, which reads the shared common mappings through
            // ApplyCommonColumnMapping.
            InitializeCommonColumns();
            string logFile = byv.Gz("logfile");
            int verbosity = 1;
            // Verbosity defaults to 1, and only level 4 or higher writes progress messages to the
            // log file.
            if (!Pcg.IY(byv.Gz("verbosity")))
            {
                verbosity = Pcg.j(byv.Gz("verbosity"), 1);
            }
            if (verbosity >= 4)
            {
                M(request, "Listing table columns for " + request.GE("tableName"), logFile);
            }
            if (!Pcg.IY(byv.Gz("version")))
            {
                string version = byv.Gz("version");
                // Only a version with an underscore at index 4 and more than five characters
                // changes schemaVersion; for example "2019_1" gives 2019. Anything else leaves it
                // at 2013.
                if (version.Length > 5 && version.IndexOf('_') == 4)
                {
                    schemaVersion = Pcg.Ij(PHX.e(version, 0, 4));
                }
            }
            // Empty size settings make the column builders fall back to their fixed sizes.
            defaultColumnSize = byv.Gz("defaultcolumnsize");
            defaultAggregateSize = byv.Gz("defaultAggregateSize");
            if (!Pcg.IY(byv.Gz("aggregateColumnMode")))
            {
                aggregateColumnMode = byv.Gz("aggregateColumnMode");
            }
            // When includeReferenceColumns is empty, InternalId and Name apply; a setting such as
            // "InternalId,ExternalId,Type" keeps those three sub-columns of each reference
            // instead.
            string[] referenceColumnNames = null;
            if (!Pcg.IY(byv.Gz("includeReferenceColumns")))
            {
                referenceColumnNames = Pcg.aP(byv.Gz("includeReferenceColumns"), ',');
            }
            else
            {
                string[] defaults = { "InternalId", "Name" };
                referenceColumnNames = defaults;
            }
            for (int i = 0; i < referenceColumnNames.Length; i++)
            {
                // Lowercased so later checks such as Contains("internalid") match whatever case
                // the setting used.
                referenceColumns.Add(referenceColumnNames[i].ToLower());
            }
            tableName = request.GE("tableName");
            requestedColumnName = request.GE("ColumnName");
            // Checked after the settings are read but before any lookup runs.
            if (Pcg.IY(tableName))
            {
                throw PrL.X("ListColumns", "A TableName must be specified to retrieve column information.");
            }
            byu.@is("tablename", tableName);
            byu.@is("connectionobject", byv.Gz(Tc.ave));
            // Clearing first limits the count checks below to what the table lookup returns.
            results.Clear();
            if (verbosity >= 4)
            {
                M(request, "Getting basic table information for " + tableName, logFile);
            }
            ((PnK)request).bG(new sD(), byu, this);
            // The table lookup is given this object, and the table record is read from results
            // afterwards; exactly one record is required.
            if (results.e() == 0)
            {
                throw PrL.X("ListColumns", "A table could not be found that matches {0}.", request.GE("tablename"));
            }
            if (results.e() > 1)
            {
                throw PrL.X("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", request.GE("tablename"));
            }
            PbT tableInfo = (PbT)results.W(0);
            // listName is non-empty when the table stands for a list inside a record; it drives
            // list filtering, the ListId column and column custom fields below.
            string listName = tableInfo.Gz("listname");
            // Read with a default of false, so a table record without this value takes the
            // predefined path.
            bool isCustomTable = Pcg.L(((PbT)results.W(0)).Gz("iscustomtable"), false);
            if (isCustomTable)
            {
                string searchName = ((PbT)results.W(0)).Gz("searchname");
                // A custom table found by the "GetList" search is a value list and gets only the
                // four fixed value columns.
                if (searchName.Equals("GetList"))
                {
                    AddValueListColumns();
                }
                else
                {
                    if (verbosity >= 4)
                    {
                        M(request, "Found that we are working with a custom table. Getting field information for the custom table.", logFile);
                    }
                    // These parameters ask for the custom record type with the table's script id
                    // and internal id, together with the listed custom field sublists.
                    byu.@is("scriptid", tableInfo.Gz("scriptid"));
                    byu.@is("internalid", tableInfo.Gz("internalid"));
                    byu.@is("type", "customRecordType");
                    byu.@is("basereftype", "CustomizationRef");
                    byu.@is("listnames", "customFieldList_customField_filterList,customFieldList_customField_roleAccessList,customFieldList_customField_deptAccessList,customFieldList_customField_subAccessList,customFieldList_customField_translationsList");
                    results.Clear();
                    // T fills results with the custom record type; AddCustomRecordColumns and
                    // AddCustomRecordFields both read results entry 0, so no other lookup may run
                    // between them.
                    T(new PrO(), request, byu, this);
                    if (results.e() > 1)
                    {
                        PrL.X("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", request.GE("tablename"));
                    }
                    // From here tableInfo refers to the custom record type rather than the table
                    // record.
                    tableInfo = (PbT)results.W(0);
                    AddCustomRecordColumns();
                    if (verbosity >= 4)
                    {
                        M(request, "Adding custom column information for the custom table.", logFile);
                    }
                    AddCustomRecordFields();
                }
            }
            else
            {
                if (verbosity >= 4)
                {
                    M(request, "Found that we are working with a predefined table. Getting field information for the table.", logFile);
                }
                if (!Pcg.IY(tableInfo.Gz("searchname")))
                {
                    // This is true only when the search name is TransactionSearchAdvanced and a
                    // search type is present. The table name before its first underscore is
                    // matched against RecordTypeTables.w, ignoring case. If nothing matches, searchTypeIndex
                    // stays -1.
                    if (!(!tableInfo.Gz("searchname").Equals("TransactionSearchAdvanced") || Pcg.IY(tableInfo.Gz("searchtype"))))
                    {
                        string baseName = tableName;
                        if (baseName.IndexOf('_') > 0)
                        {
                            baseName = PHX.e(baseName, 0, baseName.IndexOf('_'));
                        }
                        for (int i = 0; i < RecordTypeTables.w.Length; i++)
                        {
                            if (RecordTypeTables.w[i].ToLower().Equals(baseName.ToLower()))
                            {
                                searchTypeIndex = i;
                                break;
                            }
                        }
                    }
                    else if (!(!tableInfo.Gz("searchname").Equals("ItemSearchAdvanced") || Pcg.IY(tableInfo.Gz("searchtype"))))
                    {
                        // Same matching as the transaction branch, but against RecordTypeTables.c
                        // for advanced item searches.
                        string baseName = tableName;
                        if (baseName.IndexOf('_') > 0)
                        {
                            baseName = PHX.e(baseName, 0, baseName.IndexOf('_'));
                        }
                        for (int i = 0; i < RecordTypeTables.c.Length; i++)
                        {
                            if (RecordTypeTables.c[i].ToLower().Equals(baseName.ToLower()))
                            {
                                searchTypeIndex = i;
                                break;
                            }
                        }
                    }
                }
                // The search name is cut before its search suffix: "TransactionSearchAdvanced"
                // becomes "Transaction" and "CustomerSearchBasic" becomes "Customer". The
                // "SearchBasic" branch is needed because such names do not end with "Search".
                string searchPrefix = tableInfo.Gz("searchname");
                if (searchPrefix.EndsWith("SearchAdvanced"))
                {
                    searchPrefix = PHX.e(searchPrefix, 0, searchPrefix.IndexOf("SearchAdvanced"));
                }
                else if (searchPrefix.EndsWith("Search"))
                {
                    searchPrefix = PHX.e(searchPrefix, 0, searchPrefix.IndexOf("Search"));
                }
                else if (searchPrefix.EndsWith("SearchBasic"))
                {
                    searchPrefix = PHX.e(searchPrefix, 0, searchPrefix.IndexOf("SearchBasic"));
                }
                if (verbosity >= 4)
                {
                    M(request, "SearchPrefix for the " + tableName + " was found to be " + searchPrefix, logFile);
                }
                // The prefix is passed to the schema lookup only when a search type index was
                // found.
                if (searchTypeIndex > - 1)
                {
                    byu.@is("searchname", searchPrefix);
                }
                // Taken from the table record before results is cleared; it selects the custom
                // field type below.
                string schemaFile = tableInfo.Gz("schemafile");
                results.Clear();
                ((PnK)request).bG(new Pvg(), byu, this);
                // results now holds only what the schema lookup returned, and entry 0 is used as
                // the schema.
                if (results.e() > 1)
                {
                    PrL.X("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", request.GE("tablename"));
                }
                PbT schemaInfo = (PbT)results.W(0);
                string customizationType = "";
                // Loaded before AddSchemaColumns, which checks each column against these
                // overrides.
                LoadColumnOverrides(tableName);
                if (verbosity >= 4)
                {
                    M(request, "Reporting attribute columns for the table.", logFile);
                }
                // Attributes and elements are read in separate passes; record-reference, aggregate
                // and list-prefix tracking is local to each pass, so an element is never hidden
                // because of an attribute.
                AddSchemaColumns(schemaInfo, "attribute", listName);
                if (!Pcg.IY(tableInfo.Gz("listname")))
                {
                    // A list table gets a ListId key column with no criteria type; it is added
                    // with Add, so at this point it is appended after the attribute key columns
                    // instead of being placed by name.
                    Pgg listIdColumn = CreateColumn("ListId", "");
                    listIdColumn.b = "";
                    listIdColumn.bzm = true;
                    listIdColumn.bzl = false;
                    primaryColumns.Add(listIdColumn);
                }
                if (verbosity >= 4)
                {
                    M(request, "Reporting element columns for the table.", logFile);
                }
                AddSchemaColumns(schemaInfo, "element", listName);
                // NormalizeSchema defaults to false; when true, list tables skip the body custom
                // fields below and get only the list's column custom fields.
                bool normalizeSchema = false;
                if (!Pcg.IY(byv.Gz("NormalizeSchema")))
                {
                    normalizeSchema = Pcg.L(byv.Gz("NormalizeSchema"), false);
                }
                // Custom field columns are included unless includeCustomFieldColumns is set to
                // false.
                if (Pcg.L(byv.Gz("includeCustomFieldColumns"), true))
                {
                    // For a list table the record name is the table name before its first
                    // underscore, so "SalesOrder_itemList" gives "SalesOrder"; AddCustomFields
                    // matches fields against it.
                    string recordName = tableName;
                    if (!Pcg.IY(listName))
                    {
                        recordName = PHX.e(tableName, 0, tableName.IndexOf('_'));
                    }
                    if (!normalizeSchema || Pcg.IY(listName))
                    {
                        // Work out the custom field type that contains the custom column
                        if (tableName.Equals("PromotionCode") || tableName.Equals("Charge"))
                        {
                            // The rules are checked in order, so PromotionCode and Charge win over
                            // any schema file rule, and a transaction search wins over an item
                            // search. If no rule matches, customizationType stays empty and no
                            // body custom fields are added.
                            customizationType = "otherCustomField";
                        }
                        else if (searchTypeIndex > - 1 && tableInfo.Gz("searchname").Equals("TransactionSearchAdvanced") || schemaFile.StartsWith("transactions"))
                        {
                            customizationType = "transactionBodyCustomField";
                        }
                        else if (searchTypeIndex > - 1 && tableInfo.Gz("searchname").Equals("ItemSearchAdvanced"))
                        {
                            customizationType = "itemCustomField";
                        }
                        else if (schemaFile.EndsWith("accounting.xsd"))
                        {
                            customizationType = "otherCustomField";
                        }
                        else if (schemaFile.EndsWith("employees.xsd") || schemaFile.EndsWith("relationships.xsd") || schemaFile.EndsWith("website.xsd"))
                        {
                            customizationType = "entityCustomField";
                        }
                        else if (schemaFile.EndsWith("scheduling.xsd") || schemaFile.EndsWith("marketing.xsd") || schemaFile.EndsWith("support.xsd"))
                        {
                            customizationType = "crmCustomField";
                        }
                        
                        if (!customizationType.Equals(""))
                        {
                            if (verbosity >= 4)
                            {
                                M(request, "Reporting custom field columns for the table with customization type " + customizationType, logFile);
                            }

                            // Clear the local schema data and populate with information that relates to the custom field type that we are looking for
                            byu.@is("customizationtype", customizationType);
                            // Inactive fields are excluded; the lookup fills results with the
                            // custom field definitions that AddCustomFields then filters.
                            byu.@is("includeinactives", "false");
                            results.Clear();
                            T(new Pvq(), request, byu, this);

                            // Get the fields out and report them
                            AddCustomFields(recordName, customizationType);
                        }
                    }
                    
                    // Only item, expense and line lists get column custom fields, and only when
                    // AddSchemaColumns saw a custom field list inside the list, so this must come
                    // after both AddSchemaColumns passes. Each field gets the list prefix and the
                    // list's aggregate name, such as "itemList_customFieldListAggregate".
                    if (listHasCustomFields && ("itemList".Equals(listName) || "expenseList".Equals(listName) || "lineList".Equals(listName)))
                    {
                        // Work out the custom field type that contains the custom column
                        customizationType = "transactionColumnCustomField";

                        // Clear the local schema data and populate with information that relates to the custom field type that we are looking for
                        byu.@is("customizationtype", customizationType);
                        byu.@is("includeinactives", "false");
                        results.Clear();
                        T(new Pvq(), request, byu, this);

                        // Get the fields out and report them
                        AddCustomFields(recordName, customizationType, listName, listName + "_customFieldListAggregate");
                    }
                }
            }
            if (verbosity >= 4)
            {
                M(request, "Reporting primary columns for the table.", logFile);
            }
            // Key columns are reported first; within each group the order is what InsertColumn
            // kept.
            ReportColumns(primaryColumns);
            if (verbosity >= 4)
            {
                M(request, "Reporting other columns for the table.", logFile);
            }
            ReportColumns(otherColumns);
            if (verbosity >= 4)
            {
                M(request, "Finished processing metadata for the table " + tableName, logFile);
            }
        }

        /// <summary>
        /// The count is tested before and after taking the lock, so only the first caller builds
        /// the lookup and later callers skip the lock. Each mapping is keyed by its first entry.
        /// </summary>
        private static void InitializeCommonColumns()
        {
            if (commonColumnLookup.W() == 0)
            {
                lock (syncRoot)
                {
                    if (commonColumnLookup.W() == 0)
                    {
                        for (int i = 0; i < CommonColumnMappings.Length; i++)
                        {
                            commonColumnLookup.X(CommonColumnMappings[i][0], CommonColumnMappings[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends a record handed over during a lookup; ps and the Add methods read these records
        /// by index.
        /// </summary>
        public void pz(PbT s)
        {
            results.Add(s);
        }

        /// <summary>
        /// Turns each entry of one schema section into a column, in entry order. A name containing
        /// '.' or ',' marks a child of the part before the last separator. The local sets only see
        /// entries already read, so a parent must come before its children for them to be hidden.
        /// Entries are filtered by requested column, list membership and type, and the rest are
        /// sorted into primaryColumns or otherColumns.
        /// </summary>
        private void AddSchemaColumns(PbT schema, string section, string listName)
        {
            // Names of aggregate columns seen in this pass; later list entries that start with one
            // of them belong to that list.
            Pes listPrefixes = new Pes();
            PeT<string> recordRefColumns = new PeT<string>();
            PeT<string> aggregatedColumns = new PeT<string>();
            for (int i = 0; i < schema.aV(section); i++)
            {
                bool isKey = false;
                string name = schema.iJ(section, i);
                string internalName = name;
                bool isHidden = false;
                
                // The xsd has the section that the column comes from in the element name,
                // the separator is replaced so the column is reported under a single name
                if (internalName.IndexOf('.') > 0)
                {
                    // Children of a record reference are hidden unless their name is in
                    // referenceColumns. With the defaults, if "customer" was read earlier with
                    // type platformCore:RecordRef, "customer.internalId" stays visible and
                    // "customer.externalId" is hidden. In Ignore mode, children of an aggregated
                    // parent are hidden as well.
                    string childName = PHX.W(name, name.LastIndexOf('.') + 1);
                    string parentName = PHX.e(name, 0, name.LastIndexOf('.'));
                    if (recordRefColumns.Contains(parentName) && !referenceColumns.Contains(childName.ToLower()))
                    {
                        isHidden = true;
                    }
                    else if (PHX.d(aggregateColumnMode, "Ignore") && aggregatedColumns.Contains(parentName))
                    {
                        isHidden = true;
                    }
                    // The reported name uses underscores, while internalName keeps the original
                    // separators.
                    name = name.Replace(".", "_");
                }
                
                // Comma-separated children get the same reference check but not the aggregate
                // check.
                if (internalName.IndexOf(',') > 0)
                {
                    string childName = PHX.W(name, name.LastIndexOf(',') + 1);
                    string parentName = PHX.e(name, 0, name.LastIndexOf(','));
                    if (recordRefColumns.Contains(parentName) && !referenceColumns.Contains(childName.ToLower()))
                    {
                        isHidden = true;
                    }
                  
                    name = name.Replace(",", "_");
                }
                
                // Sets listHasCustomFields only for an entry of exactly three comma-separated
                // parts that starts with the list name and ends in customFieldList. With listName
                // "itemList", "itemList,item,customFieldList" gives firstComma 8 and secondComma
                // 4, and the text from index 14 is "customFieldList" with no comma, so the flag is
                // set. A fourth part would leave a comma and not set it.
                if (!Pcg.IY(listName) && internalName.StartsWith(listName + ",") && internalName.EndsWith("customFieldList"))
                {
                    int firstComma = internalName.IndexOf(',');
                    int secondComma = PHX.W(internalName, firstComma + 1).IndexOf(',');
                    if (secondComma > - 1 && PHX.W(internalName, firstComma + secondComma + 2).IndexOf(',') == - 1)
                    {
                        listHasCustomFields = true;
                    }
                }

                string dataType = schema.iJ(section + "type", i);
                string internalType = dataType;
                string values = schema.iJ(section + "values", i);
                // Only the internalid column becomes a key, which also makes it non-nullable
                // below.
                if (PHX.d(name, "internalid"))
                {
                    isKey = true;
                }
                
                // Remembered so that later children of this reference can be hidden.
                if (dataType.Equals("platformCore:RecordRef"))
                {
                    recordRefColumns.Add(internalName);
                }
                
                bool containsList = Pcg.L(schema.iJ(section + "containslist", i), false);
                // With a requested column name only that column is processed; the comparison uses
                // the name after separators became underscores.
                if (Pcg.IY(requestedColumnName) || PHX.d(name, requestedColumnName))
                {
                    // An entry flagged onlist is kept only when it contains a list or its name
                    // starts with the list name, and the entry named exactly like the list is
                    // always skipped. Without a list name, each onlist entry that contains no list
                    // is skipped.
                    if (!((!Pcg.L(schema.iJ(section + "onlist", i), false) || containsList || (!Pcg.IY(listName) && name.StartsWith(listName))) && (Pcg.IY(listName) || !listName.Equals(name))))
                    {
                        continue;
                    }
                    
                    // A list item that starts with an already known list prefix belongs to that list
                    bool isListColumn = false;
                    // An onlist entry that is longer than a known aggregate prefix and starts with
                    // it is part of that list; a nested list inside it is marked hidden.
                    if (Pcg.L(schema.iJ(section + "onlist", i), false))
                    {
                        for (int k = 0; k < listPrefixes.e(); k++)
                        {
                            string prefix = (string)listPrefixes.W(k);
                            if (name.Length > prefix.Length && name.StartsWith(prefix))
                            {
                                isListColumn = true;
                                if (containsList)
                                {
                                    isHidden = true;
                                }
                                
                                break;
                            }
                        }
                    }
                    
                    // List members that are not hidden are dropped here, so only the aggregate
                    // column itself and hidden nested lists go on.
                    if (!(!isListColumn || isHidden))
                    {
                        continue;
                    }
                    
                    // Entries without enumerated values and with a type not starting with "xsd:"
                    // are complex types. Those holding a list become aggregate columns; others are
                    // kept only if already hidden.
                    if (Pcg.IY(values) && dataType.IndexOf("xsd:") != 0)
                    {
                        // A column that contains a list is reported as an aggregate column
                        if (containsList)
                        {
                            // Only aggregates of the requested list, or all of them when no list
                            // is requested, become prefixes for the membership check above.
                            if (Pcg.IY(listName) || name.StartsWith(listName + "_"))
                            {
                                listPrefixes.Add(name);
                            }
                            // The name gets the suffix returned by the base class T(), and the
                            // internal type becomes "aggregate".
                            name = name + T();
                            internalType = "aggregate";

                            if (PHX.d(aggregateColumnMode, "Ignore"))
                            {
                                isHidden = true;
                            }
                            
                            aggregatedColumns.Add(internalName);
                        }
                        else if (!isHidden)
                        {
                            continue;
                        }
                    }
                    
                    // Columns outside the list are not normalized, except the key and the last modified date
                    bool isNormalized = true;
                    // In a list table, columns outside the list are marked not normalized, except
                    // the key and lastModifiedDate.
                    if (!Pcg.IY(listName) && !name.StartsWith(listName + "_") && !isKey && !name.Equals("lastModifiedDate"))
                    {
                        isNormalized = false;
                    }
                    
                    // Columns of the list lose the part between the list name and the column name
                    if (!Pcg.IY(listName) && name.StartsWith(listName + "_") == true)
                    {
                        // The first segment after the list name is dropped: with listName
                        // "itemList", "itemList_item_quantity" leaves "item_quantity", which
                        // becomes "quantity", giving "itemList_quantity". A remainder without an
                        // underscore is kept whole.
                        string remainder = PHX.W(name, listName.Length + 1);
                        if (remainder.IndexOf('_') > 0)
                        {
                            remainder = PHX.W(remainder, remainder.IndexOf('_') + 1);
                        }
                        name = PHX.e(name, 0, listName.Length + 1) + remainder;
                    }
                    
                    // Work out the system data type that the column should appear as
                    dataType = dataType.ToLower();
                    if (dataType.Equals("xsd:date") || dataType.Equals("xsd:datetime"))
                    {
                        dataType = "datetime";
                    }
                    else if (dataType.Equals("xsd:long"))
                    {
                        dataType = "long";
                    }
                    else if (dataType.Equals("xsd:double"))
                    {
                        dataType = "double";
                    }
                    else if (dataType.Equals("xsd:boolean"))
                    {
                        dataType = "boolean";
                    }
                    else if (dataType.Equals("xsd:int"))
                    {
                        dataType = "int";
                    }
                    else
                    {
                        dataType = "string";
                    }

                    Pgg column = new Pgg();
                    column.bzp = isNormalized;
                    column.bzo = isHidden;
                    column.T = internalName;
                    column.r = internalType;
                    // The select type comes from a criteria type longer than six characters by
                    // replacing its first six characters, the length of "Search", with
                    // "SearchColumn": "SearchStringField" gives "SearchColumnStringField". Shorter
                    // criteria types leave the select type and criteria column name unset.
                    column.b = schema.iJ(section + "criteriatype", i);
                    if (column.b.Length > 6)
                    {
                        column.e = "SearchColumn" + schema.iJ(section + "criteriatype", i).Substring(6);
                        // For a child column the criteria column name gets the internal name from
                        // its first separator on: criteria name "customer" with internal name
                        // "customer.internalId" gives "customer.internalId". A comma is used if
                        // present, otherwise the period, and an empty criteria column name stays
                        // empty.
                        if (internalName.IndexOf(',') > - 1 || internalName.IndexOf('.') > - 1)
                        {
                            column.D = schema.iJ(section + "criteriacolumnname", i);
                            if (!Pcg.IY(column.D))
                            {
                                column.D += internalName.IndexOf(',') > - 1 ? PHX.W(internalName, internalName.IndexOf(',')) : PHX.W(internalName, internalName.IndexOf('.'));
                            }
                        }
                        else
                        {
                            column.D = schema.iJ(section + "criteriacolumnname", i);
                        }
                    }

                    column.H = dataType;
                    column.K = name;
                    column.s = schema.iJ(section + "searchcolumn", i);
                    column.bzm = isKey;
                    
                    // Size order for strings: the aggregate size setting for aggregates, then the
                    // default column size for any string, then 5000 for aggregates, 2000 for
                    // long-text internal names and 250 otherwise. Non-string columns get no size
                    // here.
                    if (dataType.Equals("string"))
                    {
                        if (!Pcg.IY(defaultAggregateSize) && internalType.Equals("aggregate"))
                        {
                            column.X = defaultAggregateSize;
                        }
                        else if (dataType.Equals("string") && !Pcg.IY(defaultColumnSize))
                        {
                            column.X = defaultColumnSize;
                        }
                        else if (internalType.Equals("aggregate"))
                        {
                            column.X = "5000";
                        }
                        else if (IsLongTextColumn(column.T))
                        {
                            column.X = "2000";
                        }
                        else
                        {
                            column.X = "250";
                        }
                    }
                    
                    column.L = values;
                    // maxoccurs is read from the schema record as a whole, not per entry, so all
                    // columns of the table get the same value.
                    column.I = Pcg.IY(schema.Gz("maxoccurs")) ? "" : schema.Gz("maxoccurs");
                    column.bzl = (Pcg.j(schema.iJ("elementminoccurs", i), 0) == 0 && !column.bzm);
                    column.bzn = false;
                    // A table-specific override wins, and only columns without one get the common
                    // mapping. Both replace all four search settings, empty strings included.
                    if (columnOverrides.ContainsKey(column.T))
                    {
                        Pgg overrideColumn = (Pgg)columnOverrides.H(column.T);
                        column.D = overrideColumn.D;
                        column.s = overrideColumn.s;
                        column.b = overrideColumn.b;
                        column.e = overrideColumn.e;
                    }
                    else
                    {
                        ApplyCommonColumnMapping(column);
                    }
                    
                    // Add the column to the output list so that it can be processed
                    if (column.bzm)
                    {
                        // Keys go to primaryColumns and all other columns to otherColumns, each
                        // kept sorted by name.
                        InsertColumn(primaryColumns, column);
                    }
                    else
                    {
                        InsertColumn(otherColumns, column);
                    }
                }
            }
        }

        private void AddValueListColumns()
        {
            // Value Id
            Pgg valueId = CreateColumn("valueId", "valueId");
            // valueId is a long key addressed by a comma path under customValueList,customValue
            // like the other three; it is appended with Add, while the rest are inserted by name.
            valueId.H = "long";
            valueId.r = "long";
            valueId.T = "customValueList,customValue,valueId";
            valueId.bzm = true;
            primaryColumns.Add(valueId);
            
            // Value
            Pgg value = CreateColumn("value", "value");
            value.H = "string";
            value.r = "string";
            value.T = "customValueList,customValue,value";
            InsertColumn(otherColumns, value);
            
            // Is Inactive
            Pgg isInactive = CreateColumn("isInactive", "isinactive");
            isInactive.H = "boolean";
            isInactive.r = "boolean";
            isInactive.T = "customValueList,customValue,isInactive";
            InsertColumn(otherColumns, isInactive);
            
            // Abbreviation
            Pgg abbreviation = CreateColumn("Abbreviation", "abbreviation");
            abbreviation.H = "string";
            abbreviation.r = "string";
            abbreviation.T = "customValueList,customValue,abbreviation";
            InsertColumn(otherColumns, abbreviation);
        }

        /// <summary>
        /// Exact, case-sensitive match on the internal name; only these eight names get the 2000
        /// size.
        /// </summary>
        private bool IsLongTextColumn(string name)
        {
            bool isLongText = false;
            if (name.Equals("memo") || name.Equals("note") || name.Equals("comments") || name.Equals("newSolutionFromMsg") || name.Equals("escalationMessage") || name.Equals("incomingMessage") || name.Equals("outgoingMessage") || name.Equals("searchSolution"))
            {
                isLongText = true;
            }
            
            return isLongText;
        }

        /// <summary>
        /// Adds body or record custom fields with no list prefix and no custom field list name.
        /// </summary>
        private void AddCustomFields(string recordName, string customizationType)
        {
            AddCustomFields(recordName, customizationType, "", "");
        }

        /// <summary>
        /// Filters the custom field definitions in results down to those that apply to recordName,
        /// names them and adds each through AddCustomField. A field is included when includeAll is
        /// set, when its prefixed flag or record type name matches, or when its appliesToField flag
        /// is true.
        /// </summary>
        private void AddCustomFields(string recordName, string customizationType, string listName, string customFieldListName)
        {
            // Go through the custom fields that were retrieved and find the ones that apply to this record
            string appliesToField = "";
            // Support cases, manufacturing operation tasks, calendar events and jobs can also take
            // fields through a record-specific flag, checked after the main one.
            // ResourceAllocation and item custom fields take every returned field.
            bool includeAll = false;
            if (PHX.d(recordName, "SupportCase"))
            {
                appliesToField = "AppliesToCase";
            }
            else if (PHX.d(recordName, "ManufacturingOperationTask"))
            {
                appliesToField = "AppliesToMfgProjectTask";
            }
            else if (PHX.d(recordName, "CalendarEvent"))
            {
                appliesToField = "AppliesToEvent";
            }
            else if (PHX.d(recordName, "Job"))
            {
                appliesToField = "AppliesToProject";
            }
            else if (PHX.d(recordName, "ResourceAllocation") || customizationType.Equals("itemCustomField"))
            {
                includeAll = true;
            }
            
            bool useSimpleNames = false;
            bool useInternalNames = false;
            string flagPrefix = "";
            // The prefix starts the flag name read from each field; other custom fields have an
            // empty prefix and are matched by record type name instead.
            if (customizationType.Equals("transactionBodyCustomField"))
            {
                flagPrefix = "body";
            }
            else if (customizationType.Equals("transactionColumnCustomField"))
            {
                flagPrefix = "col";
            }
            else if (customizationType.Equals("otherCustomField"))
            {
                flagPrefix = "";
            }
            else if (customizationType.Equals("entityCustomField") || customizationType.Equals("crmCustomField") || customizationType.Equals("itemCustomField"))
            {
                flagPrefix = "appliesTo";
            }
            
            // Both naming settings default to false when unset.
            if (!Pcg.IY(byv.Gz("usesimplenames")))
            {
                useSimpleNames = Pcg.L(byv.Gz("usesimplenames"), false);
            }
            
            if (!Pcg.IY(byv.Gz("useInternalNamesForCustomizations")))
            {
                useInternalNames = Pcg.L(byv.Gz("useInternalNamesForCustomizations"), false);
            }

            for (int i = 0; i < results.e(); i++)
            {
                PbT field = (PbT)results.W(i);
                bool include = includeAll;
                if (!include)
                {
                    if (!Pcg.IY(flagPrefix))
                    {
                        // Any found search type index, 0 included, reads the flag from the RecordTypeTables
                        // tables. An index of -1 uses the flag named after the record instead.
                        if (searchTypeIndex > -1)
                        {
                            if (customizationType.Equals("transactionBodyCustomField"))
                            {
                                // The flag name is the prefix followed by the RecordTypeTables entry, for
                                // example "body" plus the transaction entry for transaction body
                                // fields.
                                include = Pcg.L(field.Gz(flagPrefix + RecordTypeTables.M[searchTypeIndex]), false);
                            }
                            else
                            {
                                // Prefixed types other than body fields read the flag from
                                // RecordTypeTables.s at the same index.
                                include = Pcg.L(field.Gz(flagPrefix + RecordTypeTables.s[searchTypeIndex]), false);
                            }
                        }
                        else
                        {
                            // Without a search type index the flag is the prefix plus the record
                            // name, so entity fields for a Customer record read
                            // "appliesToCustomer".
                            include = Pcg.L(field.Gz(flagPrefix + recordName), false);
                        }
                    }
                    else
                    {
                        // Fields with an empty prefix are included when their rectype_name matches
                        // the record name.
                        if (!Pcg.IY(field.Gz("rectype_name")) && PHX.d(recordName, field.Gz("rectype_name")))
                        {
                            include = true;
                        }
                    }
                    
                    // The record-specific flag can only add a field; it never removes one already
                    // included.
                    if (!include && !Pcg.IY(appliesToField))
                    {
                        include = Pcg.L(field.Gz(appliesToField), false);
                    }
                }
                if (include)
                {
                    Pgg column = new Pgg();
                    // The internal id and the internal column name both come from
                    // record_internalid; AddCustomField then copies the internal name into the
                    // search and criteria column names.
                    column.y = field.Gz("record_internalid");
                    column.f = field.Gz("scriptid");
                    column.T = field.Gz("record_internalid");
                    column.G = customFieldListName;
                    // With useInternalNamesForCustomizations the name is the script id for
                    // versions after 2013, else the internal id; otherwise it is the label. Each
                    // passes through Pcg.Ib, then the list prefix is added, and with
                    // usesimplenames the result goes through Pcg.IU.
                    if (useInternalNames)
                    {
                        if (schemaVersion > 2013)
                        {
                            column.K = Pcg.Ib(column.f);
                        }
                        else
                        {
                            column.K = Pcg.Ib(column.y);
                        }
                    }
                    else
                    {
                        column.K = Pcg.Ib(field.Gz("label"));
                    }

                    if (!Pcg.IY(listName))
                    {
                        column.K = listName + "_" + column.K;
                    }
                    
                    if (useSimpleNames)
                    {
                        column.K = Pcg.IU(column.K);
                    }

                    column.r = field.Gz("fieldtype");
                    AddCustomField(column);
                }
            }
        }

        /// <summary>
        /// Adds the custom fields of a custom record type from the custom field list in results
        /// entry 0, the record T loaded in ps. The count comes from the internal id list, and each
        /// index reads the matching script id, internal id, label and field type.
        /// </summary>
        private void AddCustomRecordFields()
        {
            POH languageService = (POH)request.Gx("language.service");

            bool useSimpleNames = false;
            bool useInternalNames = false;
            if (!Pcg.IY(byv.Gz("usesimplenames")))
            {
                useSimpleNames = Pcg.L(byv.Gz("usesimplenames"), false);
            }
            
            if (!Pcg.IY(byv.Gz("useInternalNamesForCustomizations")))
            {
                useInternalNames = Pcg.L(byv.Gz("useInternalNamesForCustomizations"), false);
            }
            
            PbT record = (PbT)results.W(0);
            int count = record.aV("customfieldlist_customfield_internalid");
            for (int i = 0; i < count; i++)
            {
                Pgg column = new Pgg();
                column.f = record.iJ("customfieldlist_customfield_scriptid", i);
                column.y = record.iJ("customfieldlist_customfield_internalid", i);
                // After 2013 the internal column name is the script id, otherwise the internal id.
                if (schemaVersion > 2013)
                {
                    column.T = record.iJ("customfieldlist_customfield_scriptid", i);
                }
                else
                {
                    column.T = record.iJ("customfieldlist_customfield_internalid", i);
                }
                
                if (useInternalNames)
                {
                    if (schemaVersion > 2013)
                    {
                        column.K = Pcg.Ib(column.f);
                    }
                    else
                    {
                        column.K = Pcg.Ib(column.y);
                    }
                }
                else
                {
                    // Labels are used as given, without the Pcg.Ib pass applied to internal names,
                    // and simple names here use Pcg.IG rather than the Pcg.IU used in
                    // AddCustomFields.
                    column.K = record.iJ("customfieldlist_customfield_label", i);
                }
                
                if (useSimpleNames)
                {
                    column.K = Pcg.IG(column.K);
                }

                column.r = record.iJ("customfieldlist_customfield_fieldtype", i);
                AddCustomField(column);
            }
        }

        /// <summary>
        /// Sets the shared custom field defaults, maps the field type to a data type and search
        /// types, and inserts the column into otherColumns. Help and inline HTML fields are
        /// dropped. Select-like fields are expanded into reference columns and kept as
        /// referenceColumns asks. Any other field type becomes a string.
        /// </summary>
        private void AddCustomField(Pgg column)
        {
            bool addColumn = true;
            column.bzm = false;
            column.w = true;
            column.bzl = true;
            column.bzn = false;
            column.s = column.T;
            column.D = column.T;
            // These return before insertion, so such fields never appear in the output.
            if (column.r.Equals("_help") || column.r.Equals("_inlineHTML"))
            {
                return;
            }
            
            // Time-of-day fields are reported as datetime, while plain dates are reported as date.
            if (column.r.Equals("_datetime") || column.r.Equals("_date") || column.r.Equals("_timeOfDay"))
            {
                if (column.r.Equals("_datetime"))
                {
                    column.H = "datetime";
                }
                else if (column.r.Equals("_date"))
                {
                    column.H = "date";
                }
                else if (column.r.Equals("_timeOfDay"))
                {
                    column.H = "datetime";
                }
                column.b = "SearchDateCustomField";
                column.e = "SearchColumnDateCustomField";
            }
            else if (column.r.Equals("_currency") || column.r.Equals("_decimalNumber") || column.r.Equals("_percent"))
            {
                column.H = "double";
                column.b = "SearchDoubleCustomField";
                column.e = "SearchColumnDoubleCustomField";
            }
            else if (column.r.Equals("_checkBox"))
            {
                column.H = "boolean";
                column.b = "SearchBooleanCustomField";
                column.e = "SearchColumnBooleanCustomField";
            }
            else if (column.r.Equals("_integerNumber"))
            {
                column.H = "long";
                column.b = "SearchLongCustomField";
                column.e = "SearchColumnLongCustomField";
            }
            else if (column.r.Equals("_multipleSelect") || column.r.Equals("_document") || column.r.Equals("_image") || column.r.Equals("_listRecord"))
            {
                column.H = "string";
                column.b = "SearchMultiSelectCustomField";
                if (column.r.Equals("_multipleSelect"))
                {
                    column.e = "SearchColumnMultiSelectCustomField";
                }
                else
                {
                    column.e = "SearchColumnSelectCustomField";
                }
                // Select-like fields use the aggregate size setting first, then the default column
                // size, then 2000.
                if (!Pcg.IY(defaultAggregateSize))
                {
                    column.X = defaultAggregateSize;
                }
                else if (!Pcg.IY(defaultColumnSize))
                {
                    column.X = defaultColumnSize;
                }
                else
                {
                    column.X = "2000";
                }
                Pgg internalIdColumn = new Pgg();
                Pgg externalIdColumn = new Pgg();
                Pgg typeColumn = new Pgg();
                // After column.P, each companion's name gets a suffix such as "_internalId" and
                // its internal name a suffix such as ".internalId"; multiple select names also
                // gain an "s", as in "_internalIds".
                column.P(internalIdColumn);
                column.P(externalIdColumn);
                column.P(typeColumn);
                internalIdColumn.K = internalIdColumn.K + "_internalId";
                internalIdColumn.T = internalIdColumn.T + ".internalId";
                externalIdColumn.K = externalIdColumn.K + "_externalId";
                externalIdColumn.T = externalIdColumn.T + ".externalId";
                typeColumn.K = typeColumn.K + "_typeId";
                typeColumn.T = typeColumn.T + ".typeId";
                if (column.r.Equals("_multipleSelect"))
                {
                    internalIdColumn.K += "s";
                    externalIdColumn.K += "s";
                    typeColumn.K += "s";
                }
                // With the default reference columns the internal id companion is added and the
                // external id and type companions are not; the field's own column is added only
                // when "name" is a reference column.
                if (referenceColumns.Contains("internalid"))
                {
                    InsertColumn(otherColumns, internalIdColumn);
                }
                if (referenceColumns.Contains("externalid"))
                {
                    InsertColumn(otherColumns, externalIdColumn);
                }
                if (referenceColumns.Contains("type"))
                {
                    InsertColumn(otherColumns, typeColumn);
                }
                if (!referenceColumns.Contains("name"))
                {
                    addColumn = false;
                }
            }
            else
            {
                column.H = "string";
                column.b = "SearchStringCustomField";
                column.e = "SearchColumnStringCustomField";
                if (!Pcg.IY(defaultColumnSize))
                {
                    column.X = defaultColumnSize;
                }
                else
                {
                    column.X = "250";
                }
            }
            
            if (addColumn)
            {
                InsertColumn(otherColumns, column);
            }
        }

        /// <summary>
        /// Case-insensitive; the first suffix tried is 2, so with "memo" already present the result
        /// is "memo2", and "memo3" if that is taken too.
        /// </summary>
        private string GetUniqueColumnName(Pes columns, string name)
        {
            string uniqueName = name;
            Pes existingNames = new Pes();
            for (int i = 0; i < columns.e(); i++)
            {
                Pgg column = (Pgg)columns.W(i);
                existingNames.Add(column.K.ToLower());
            }
            
            int suffix = 1;
            while (existingNames.Contains(uniqueName.ToLower()))
            {
                suffix++;
                uniqueName = name + suffix;
            }
            
            return uniqueName;
        }

        /// <summary>
        /// Keeps the list ordered by lowercased name: the column goes before the first name that
        /// compares greater, or at the end. A name equal to an existing one, ignoring case, is
        /// renamed through GetUniqueColumnName and inserted again from the start. Columns added
        /// elsewhere with Add are not placed by this rule.
        /// </summary>
        private void InsertColumn(Pes columns, Pgg column)
        {
            bool inserted = false;
            for (int i = 0; i < columns.e(); i++)
            {
                Pgg existing = (Pgg)columns.W(i);
                if (existing.K.ToLower().CompareTo(column.K.ToLower()) > 0)
                {
                    columns.H(column, i);
                    inserted = true;
                    break;
                }
                if (existing.K.ToLower().CompareTo(column.K.ToLower()) == 0)
                {
                    column.K = GetUniqueColumnName(columns, column.K);
                    InsertColumn(columns, column);
                    inserted = true;
                    break;
                }
            }
            
            if (!inserted)
            {
                columns.Add(column);
            }
        }

        /// <summary>
        /// Fixed columns of a custom record type, read from results entry 0: internalId as the key,
        /// externalId and isInactive always, and name, customRecordId, id, created and lastModified
        /// only when the record's matching flag is true. Owner reference columns follow
        /// referenceColumns.
        /// </summary>
        private void AddCustomRecordColumns()
        {
            PbT record = (PbT)results.W(0);
            Pgg internalId = CreateColumn("internalId", "internalId");
            internalId.bzm = true;
            internalId.b = "SearchMultiSelectField";
            internalId.e = "SearchColumnSelectField";
            internalId.bzl = false;
            InsertColumn(primaryColumns, internalId);
            
            Pgg externalId = CreateColumn("externalId", "externalId");
            externalId.b = "SearchMultiSelectField";
            externalId.e = "SearchColumnSelectField";
            InsertColumn(otherColumns, externalId);
            
            Pgg isInactive = CreateColumn("isInactive", "isInactive");
            isInactive.H = "boolean";
            isInactive.r = "boolean";
            isInactive.b = "SearchBooleanField";
            isInactive.e = "SearchColumnBooleanField";
            InsertColumn(otherColumns, isInactive);
            
            if (Pcg.L(record.Gz("includeName"), false))
            {
                Pgg column = CreateColumn("name", "name");
                InsertColumn(otherColumns, column);
            }
            
            if (Pcg.L(record.Gz("enableNumbering"), false))
            {
                Pgg column = CreateColumn("customRecordId", "customRecordId");
                column.H = "string";
                column.r = "string";
                column.b = "";
                column.e = "";
                InsertColumn(otherColumns, column);
            }
            
            // id is read-only, typed long and has an empty size.
            if (Pcg.L(record.Gz("showId"), false))
            {
                Pgg column = CreateColumn("id", "id");
                column.bzn = true;
                column.H = "long";
                column.r = "long";
                column.X = "";
                column.b = "SearchLongField";
                column.e = "SearchColumnLongField";
                InsertColumn(otherColumns, column);
            }
            
            if (Pcg.L(record.Gz("showCreationDate"), false))
            {
                Pgg column = CreateColumn("created", "created");
                column.H = "datetime";
                column.r = "dateTimes";
                column.b = "SearchDateField";
                column.e = "SearchColumnDateField";
                InsertColumn(otherColumns, column);
            }
            
            if (Pcg.L(record.Gz("showLastModified"), false))
            {
                Pgg column = CreateColumn("lastModified", "lastModified");
                column.H = "datetime";
                column.r = "dateTimes";
                column.b = "SearchDateField";
                column.e = "SearchColumnDateField";
                InsertColumn(otherColumns, column);
            }
            
            // All owner columns share the internal name "owner" and differ only in reported name;
            // with the defaults, owner_name and owner_internalId are added.
            if (referenceColumns.Contains("name"))
            {
                Pgg ownerColumn = CreateColumn("owner_name", "owner");
                ownerColumn.H = "string";
                ownerColumn.r = "RecordRef";
                ownerColumn.b = "SearchMultiSelectField";
                ownerColumn.e = "SearchColumnSelectField";
                InsertColumn(otherColumns, ownerColumn);
            }
            
            if (referenceColumns.Contains("internalid"))
            {
                Pgg ownerColumn = CreateColumn("owner_internalId", "owner");
                ownerColumn.H = "string";
                ownerColumn.r = "RecordRef";
                ownerColumn.b = "SearchMultiSelectField";
                ownerColumn.e = "SearchColumnSelectField";
                InsertColumn(otherColumns, ownerColumn);
            }
            
            if (referenceColumns.Contains("externalid"))
            {
                Pgg ownerColumn = CreateColumn("owner_externalId", "owner");
                ownerColumn.H = "string";
                ownerColumn.r = "RecordRef";
                ownerColumn.b = "SearchMultiSelectField";
                ownerColumn.e = "SearchColumnSelectField";
                InsertColumn(otherColumns, ownerColumn);
            }
          
            if (referenceColumns.Contains("type"))
            {
                Pgg ownerColumn = CreateColumn("owner_type", "owner");
                ownerColumn.H = "string";
                ownerColumn.r = "RecordRef";
                ownerColumn.b = "SearchMultiSelectField";
                ownerColumn.e = "SearchColumnSelectField";
                InsertColumn(otherColumns, ownerColumn);
            }
        }

        /// <summary>
        /// Shared defaults for fixed columns: string type with string search types, the default
        /// column size or 250, nullable, not key, not read-only, not custom and normalized. Search
        /// and criteria column names equal the internal name.
        /// </summary>
        private Pgg CreateColumn(string name, string internalName)
        {
            Pgg column = new Pgg();
            column.T = internalName;
            column.K = name;
            column.D = internalName;
            column.s = internalName;
            column.H = "string";
            column.b = "SearchStringField";
            column.e = "SearchColumnStringField";
            column.r = "string";
            if (!Pcg.IY(defaultColumnSize))
            {
                column.X = defaultColumnSize;
            }
            else
            {
                column.X = "250";
            }
          
            column.L = "";
            column.y = "";
            column.bzl = true;
            column.bzm = false;
            column.bzn = false;
            column.w = false;
            column.bzp = true;
            return column;
        }

        /// <summary>
        /// Writes one output row per column: each attribute is set with ii, and Gi is called once
        /// per column after all of them are set.
        /// </summary>
        private void ReportColumns(Pes columns)
        {
            for (int i = 0; i < columns.e(); i++)
            {
                Pgg column = (Pgg)columns.W(i);
                string displayName = FormatColumnName(column.K);
                request.ii("internalcolumnname", column.T);
                request.ii("internaltype", column.r);
                request.ii("customfieldlistname", column.G);
                request.ii("columnname", displayName);
                request.ii("searchcolumn", column.s);
                // Select and criteria types can be unset on schema columns with short criteria
                // types, so ?? writes an empty string for them.
                request.ii("selecttype", column.e ?? "");
                request.ii("internalid", column.y);
                request.ii("scriptid", column.f);
                request.ii("criteriatype", column.b ?? "");
                request.ii("values", column.L);
                request.ii("IsKey", column.bzm.ToString());
                request.ii("columnsize", column.X);
                // Built from the formatted name, for example "The Memo of the SalesOrder."
                request.ii("description", "The " + displayName + " of the " + tableName + ".");
                request.ii("isnullable", column.bzl.ToString());
                request.ii("isreadonly", column.bzn.ToString());
                request.ii("systemdatatype", column.H);
                request.ii("DataType", column.H);
                request.ii("iscustom", column.w.ToString());
                request.ii("ishidden", column.bzo.ToString());
                request.ii("normalized", column.bzp.ToString());
                request.ii("criteriacolumnname", column.D);
                request.ii("maxoccurance", column.I);
                request.Gi();
            }
        }

        /// <summary>
        /// Capitalizes the first letter of each underscore-separated part and rejoins them with
        /// underscores: "itemList_quantity" gives "ItemList_Quantity". An empty part adds an extra
        /// underscore. A name without an underscore skips the loop body, so only its first letter
        /// is capitalized, as in "memo" to "Memo".
        /// </summary>
        private string FormatColumnName(string name)
        {
            string formatted = "";
            string[] parts = Pcg.aP(name, '_');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                if (parts.Length > 1)
                {
                    if (part.Length == 0)
                    {
                        formatted += "_";
                    }
                    else
                    {
                        if (formatted.Length == 0)
                        {
                            formatted = PHX.e(part, 0, 1).ToUpper() + PHX.e(part, 1, part.Length);
                        }
                        else
                        {
                            formatted = formatted + "_" + PHX.e(part, 0, 1).ToUpper() + PHX.e(part, 1, part.Length);
                        }
                    }
                }
            }
            
            if (formatted.Equals(""))
            {
                formatted = PHX.e(name, 0, 1).ToUpper() + PHX.e(name, 1, name.Length);
            }
          
            return formatted;
        }

        /// <summary>
        /// Starts from an empty set for each table and loads at most one table's overrides. The
        /// first ten names are compared with PHX.d and the rest with Equals; the Issue table is
        /// matched as "Issues".
        /// </summary>
        private void LoadColumnOverrides(string table)
        {
            columnOverrides = new Pej();
            if (PHX.d(table, "Account"))
            {
                AddColumnOverrides(AccountColumns);
            }
            else if (PHX.d(table, "Classification"))
            {
                AddColumnOverrides(ClassificationColumns);
            }
            else if (PHX.d(table, "Department"))
            {
                AddColumnOverrides(DepartmentColumns);
            }
            else if (PHX.d(table, "ExpenseCategory"))
            {
                AddColumnOverrides(ExpenseCategoryColumns);
            }
            else if (PHX.d(table, "ItemRevision"))
            {
                AddColumnOverrides(ItemRevisionColumns);
            }
            else if (PHX.d(table, "Location"))
            {
                AddColumnOverrides(LocationColumns);
            }
            else if (PHX.d(table, "RevRecTemplate"))
            {
                AddColumnOverrides(RevRecTemplateColumns);
            }
            else if (PHX.d(table, "Subsidiary"))
            {
                AddColumnOverrides(SubsidiaryColumns);
            }
            else if (PHX.d(table, "Message"))
            {
                AddColumnOverrides(MessageColumns);
            }
            else if (PHX.d(table, "Employee"))
            {
                AddColumnOverrides(EmployeeColumns);
            }
            else if (table.Equals("TimeBill"))
            {
                AddColumnOverrides(TimeBillColumns);
            }
            else if (table.Equals("File"))
            {
                AddColumnOverrides(FileColumns);
            }
            else if (table.Equals("Folder"))
            {
                AddColumnOverrides(FolderColumns);
            }
            else if (table.Equals("Campaign"))
            {
                AddColumnOverrides(CampaignColumns);
            }
            else if (table.Equals("Job"))
            {
                AddColumnOverrides(JobColumns);
            }
            else if (table.Equals("Opportunity"))
            {
                AddColumnOverrides(OpportunityColumns);
            }
            else if (table.Equals("CalendarEvent"))
            {
                AddColumnOverrides(CalendarEventColumns);
            }
            else if (table.Equals("Issues"))
            {
                AddColumnOverrides(IssueColumns);
            }
            else if (table.Equals("Solution"))
            {
                AddColumnOverrides(SolutionColumns);
            }
            else if (table.Equals("SiteCategory"))
            {
                AddColumnOverrides(SiteCategoryColumns);
            }
        }

        /// <summary>
        /// Reads the array in groups of five, so its length must be a multiple of five. Keyed by
        /// entry 0, entry 1 becomes the criteria column name, 2 the search column, 3 the criteria
        /// type and 4 the select type. For ItemRevision, "inactive" gets search column isInactive,
        /// select type SearchColumnBooleanField and empty criteria settings.
        /// </summary>
        private void AddColumnOverrides(string[] mappings)
        {
            for (int i = 0; i < mappings.Length; i += 5)
            {
                Pgg column = new Pgg();
                column.D = mappings[i + 1];
                column.s = mappings[i + 2];
                column.b = mappings[i + 3];
                column.e = mappings[i + 4];
                columnOverrides.v(mappings[i], column);
            }
        }

        /// <summary>
        /// Unlike the per-table overrides, entry 1 goes to the search column and entry 2 to the
        /// criteria column name; for the createdDate mapping both are dateCreated.
        /// </summary>
        private void ApplyCommonColumnMapping(Pgg column)
        {
            if (commonColumnLookup.Contains(column.T))
            {
                string[] mapping = commonColumnLookup.Q(column.T);
                column.s = mapping[1];
                column.D = mapping[2];
                column.b = mapping[3];
                column.e = mapping[4];
            }
        }

        /// <summary>
        /// Builds each table's flat override array and the common mappings. In Account, acctName
        /// maps to criteria column name, search column name, criteria type SearchStringField and
        /// select type SearchColumnStringField.
        /// </summary>
        static PgT()
        {
            string[] columns = { "openingBalance", "balance", "balance", "SearchDoubleField", "SearchColumnDoubleField", "cashFlowRate", "cashFlowRateType", "cashFlowRateType", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField", "generalRate", "generalRateType", "generalRateType", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField", "acctName", "name", "name", "SearchStringField", "SearchColumnStringField", "acctType", "type", "type", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField", "acctNumber", "number", "number", "SearchStringField", "SearchColumnStringField", "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField" };
            AccountColumns = columns;
            columns = new string[] { "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField" };
            ClassificationColumns = columns;
            columns = new string[] { "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField" };
            DepartmentColumns = columns;
            columns = new string[] { "expenseAcct", "account", "account", "SearchMultiSelectField", "SearchColumnSelectField" };
            ExpenseCategoryColumns = columns;
            columns = new string[] { "inactive", "", "isInactive", "", "SearchColumnBooleanField" };
            ItemRevisionColumns = columns;
            columns = new string[] { "addr1", "", "address1", "", "SearchColumnStringField", "addr2", "", "address2", "", "SearchColumnStringField", "addr3", "", "address3", "", "SearchColumnStringField", "addrText", "address", "", "SearchStringField", "", "addrPhone", "phone", "phone", "SearchStringField", "SearchColumnStringField", "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField" };
            LocationColumns = columns;
            columns = new string[] { "amortizationType", "amorType", "amorType", "SearchEnumMultiSelectField", "SearchColumnStringField", "amortizationPeriod", "amorPeriod", "amorPeriod", "SearchLongField", "SearchColumnStringField" };
            RevRecTemplateColumns = columns;
            columns = new string[] { "addr1", "", "address1", "", "SearchColumnStringField", "addr2", "", "address2", "", "SearchColumnStringField", "addr3", "", "address3", "", "SearchColumnStringField", "addrText", "address", "", "SearchStringField", "", "addrPhone", "phone", "phone", "SearchStringField", "SearchColumnStringField" };
            SubsidiaryColumns = columns;
            columns = new string[] { "incoming", "", "isIncoming", "", "SearchColumnBooleanField", "emailed", "", "isEmailed", "", "SearchColumnBooleanField" };
            MessageColumns = columns;
            columns = new string[] { "hasOfflineAccess", "offlineAccess", "offlineAccess", "SearchBooleanField", "SearchColumnBooleanField" };
            EmployeeColumns = columns;
            columns = new string[] { "payrollItem", "payItem", "payItem", "SearchMultiSelectField", "SearchColumnSelectField", "supervisorApproval", "approved", "supervisorApproval", "SearchBooleanField", "SearchColumnBooleanField", "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField", "lastModifiedDate", "lastModified", "lastModified", "SearchDateField", "SearchColumnDateField", "isBillable", "billable", "isBillable", "SearchBooleanField", "SearchColumnBooleanField", "tranDate", "date", "date", "SearchDateField", "SearchColumnDateField" };
            TimeBillColumns = columns;
            columns = new string[] { "lastModifiedDate", "modified", "modified", "SearchDateField", "SearchColumnDateField", "createdDate", "created", "created", "SearchDateField", "SearchColumnDateField", "fileSize", "documentSize", "documentSize", "SearchLongField", "SearchColumnLongField" };
            FileColumns = columns;
            columns = new string[] { "isPrivate", "private", "", "SearchBooleanField", "" };
            FolderColumns = columns;
            columns = new string[] { "totalRevenue", "", "revenue", "", "SearchColumnDoubleField" };
            CampaignColumns = columns;
            columns = new string[] { "entityStatus", "status", "entityStatus", "SearchMultiSelectField", "SearchColumnSelectField" };
            JobColumns = columns;
            columns = new string[] { "estGrossProfit", "tranEstGrossProfit", "tranEstGrossProfit", "SearchDoubleField", "SearchColumnDoubleField", "estGrossProfitPercent", "tranEstGrossProfitPct", "tranEstGrossProfitPct", "SearchDoubleField", "SearchColumnDoubleField", "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField", "totalCostEstimate", "tranCostEstimate", "tranCostEstimate", "SearchDoubleField", "SearchColumnDoubleField", "altSalesRangeLow", "rangeLowAlt", "rangeLowAlt", "SearchDoubleField", "SearchColumnDoubleField", "altSalesRangeHigh", "rangeHighAlt", "rangeHighAlt", "SearchDoubleField", "SearchColumnDoubleField" };
            OpportunityColumns = columns;
            columns = new string[] { "endByDate", "", "endTime", "", "SearchColumnStringField" };
            CalendarEventColumns = columns;
            columns = new string[] { "issueType", "type", "type", "SearchMultiSelectField", "SearchColumnStringField", "issueStatus", "status", "issueStatus", "SearchMultiSelectField", "SearchColumnSelectField", "newDetails", "details", "", "SearchStringField", "" };
            IssueColumns = columns;
            columns = new string[] { "solutionCode", "code", "solutionCode", "SearchStringField", "SearchColumnStringField", "longDescription", "description", "description", "SearchStringField", "SearchColumnStringField", "displayOnline", "isOnline", "displayOnline", "SearchBooleanField", "SearchColumnBooleanField" };
            SolutionColumns = columns;
            columns = new string[] { "website", "name", "name", "SearchMultiSelectField", "SearchColumnStringField" };
            SiteCategoryColumns = columns;
            // One common mapping exists, so only createdDate is changed on tables without their
            // own override.
            string[][] mappings = new string[1][];
            columns = new string[] { "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField" };
            mappings[0] = columns;
            CommonColumnMappings = mappings;
        }
    }
}
