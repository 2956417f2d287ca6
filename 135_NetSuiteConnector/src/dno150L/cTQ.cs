/*
 * Builds the column metadata for one requested table and reports it row by row. LO reads its
 * settings from base.X, then runs lookups through the request, passing this. Each item those
 * lookups return arrives through LZ in the shared results list, which is cleared before each
 * lookup and read by position afterwards. Depending on the table found, columns come from a fixed
 * custom-list set, from a custom record and its fields, or from the schema entries plus any custom
 * fields that apply. Columns are kept in two name-sorted lists, primaryColumns and otherColumns,
 * and ReportColumns writes both to context in that order. The static field maps are filled by the
 * static constructor, while CommonFieldLookup starts empty and is filled on first use by
 * EnsureCommonMappings.
 */
using dno150L;

namespace dno150L {
    /// <summary>
    /// One instance handles one call to LO. The ColumnInfo lists and the results list are instance
    /// fields that LO fills as it runs, so an instance is not shared between concurrent requests.
    /// </summary>
    internal class cTQ : cdL, Lc, hd {
        /// <summary>
        /// Each per-table map is a flat array read five entries at a time by AddFieldMappings. The
        /// five entries are the schema path, criteria column name, search column, criteria type and
        /// select type. An empty entry overwrites the computed value with an empty one.
        /// </summary>
        private static string[] AccountFieldMap;
        private static string[] ClassificationFieldMap;
        private static string[] DepartmentFieldMap;
        private static string[] ExpenseCategoryFieldMap;
        private static string[] ItemRevisionFieldMap;
        private static string[] LocationFieldMap;
        private static string[] RevRecTemplateFieldMap;
        private static string[] SubsidiaryFieldMap;
        private static string[] MessageFieldMap;
        private static string[] EmployeeFieldMap;
        private static string[] TimeBillFieldMap;
        private static string[] FileFieldMap;
        private static string[] FolderFieldMap;
        private static string[] CampaignFieldMap;
        private static string[] JobFieldMap;
        private static string[] OpportunityFieldMap;
        private static string[] CalendarEventFieldMap;
        private static string[] IssueFieldMap;
        private static string[] SolutionFieldMap;
        private static string[] SiteCategoryFieldMap;
        /// <summary>
        /// Each inner array is one common mapping, keyed by its first element. EnsureCommonMappings
        /// copies them into CommonFieldLookup, and ApplyCommonMapping uses them for any column
        /// without a per-table mapping.
        /// </summary>
        private static string[][] CommonFieldMappings;
        private cQc context;
        private static string MappingLock;
        /// <summary>
        /// Starts empty in the static constructor and is filled once by EnsureCommonMappings. It is
        /// shared by all instances.
        /// </summary>
        private static ckw<string, string[]> CommonFieldLookup;
        /// <summary>
        /// AddSchemaColumns sets this when the list being processed holds its own nested
        /// customFieldList. LO then adds the transaction column custom fields for that list.
        /// </summary>
        private bool hasColumnCustomFieldList = false;
        private string tableName = "";
        private string columnName = "";
        private string defaultColumnSize = "";
        private string defaultAggregateSize = "";
        /// <summary>
        /// In the default "Ignore" mode, aggregate columns and the children of aggregate fields are
        /// still reported, but they are marked hidden.
        /// </summary>
        private string aggregateColumnMode = "Ignore";
        /// <summary>
        /// A value of -1 means the table name matched no search type. A value of 0 or higher is the
        /// matching position in cuu.B for transaction searches, or in cuu.k for item searches.
        /// </summary>
        private int searchTypeIndex = -1;
        /// <summary>
        /// Compared against 2013 only. Above 2013, custom fields are named and addressed by script
        /// id. Otherwise the internal id is used.
        /// </summary>
        private int schemaVersion = 2013;
        /// <summary>
        /// Filled by LZ during each lookup and cleared before the next one. After a lookup, the
        /// code reads the items from index 0.
        /// </summary>
        private ckQ results = new ckQ();
        /// <summary>
        /// Holds lowercased names, so every Contains check in this file uses lowercase literals
        /// such as "internalid" or "name".
        /// </summary>
        private ckQ referenceColumns = new ckQ();
        /// <summary>
        /// Non-key columns, kept in ascending lowercase name order by InsertSorted.
        /// </summary>
        private ckQ otherColumns = new ckQ();
        /// <summary>
        /// Key columns, reported before otherColumns. The ListId and valueId columns are appended
        /// directly, without sorted insertion.
        /// </summary>
        private ckQ primaryColumns = new ckQ();
        /// <summary>
        /// Rebuilt by LoadTableFieldMap for each predefined table. It is keyed by schema path and
        /// consulted in AddSchemaColumns before the common mappings.
        /// </summary>
        private ckG tableFieldMap = new ckG();
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string tO() {
            return "";
        }
        /// <summary>
        /// Entry point. It reads the settings and finds exactly one table, then fills
        /// primaryColumns and otherColumns for that table's kind and reports them. The request is
        /// stored in context before anything else because ReportColumns writes its output there.
        /// EnsureCommonMappings runs early so that ApplyCommonMapping can find the common entries
        /// during AddSchemaColumns.
        /// </summary>
        public void LO(cQc request) {
            context = request;
            base.W(request);
            EnsureCommonMappings();
            string logFile = base.X.GetAttr("logfile");
            // Verbosity defaults to 1, and every progress message below is written only at 4 or
            // higher.
            int verbosity = 1;
            if (!cwv.cb(base.X.GetAttr("verbosity"))) {
                verbosity = cwv.Q(base.X.GetAttr("verbosity"), 1);
            }
            if (verbosity >= 4) {
                l(request, "Listing table columns for " + request.qy("tableName"), logFile);
            }
            if (!cwv.cb(base.X.GetAttr("version"))) {
                string version = base.X.GetAttr("version");
                // Only a value longer than five characters with '_' at index 4 is parsed into
                // schemaVersion. Any other version value leaves the default of 2013 in place.
                if (version.Length > 5 && version.IndexOf('_') == 4) {
                    schemaVersion = cwv.cA(ckz.c(version, 0, 4));
                }
            }
            defaultColumnSize = base.X.GetAttr("defaultcolumnsize");
            defaultAggregateSize = base.X.GetAttr("defaultAggregateSize");
            if (!cwv.cb(base.X.GetAttr("aggregateColumnMode"))) {
                aggregateColumnMode = base.X.GetAttr("aggregateColumnMode");
            }
            string[] referenceNames;
            // Without an includeReferenceColumns setting, RecordRef children named InternalId and
            // Name stay visible. Each name is lowercased before it is stored.
            if (!cwv.cb(base.X.GetAttr("includeReferenceColumns"))) {
                referenceNames = cwv.OV(base.X.GetAttr("includeReferenceColumns"), ',');
            } else {
                referenceNames = new string[] { "InternalId", "Name" };
            }
            foreach (string referenceName in referenceNames) {
                referenceColumns.Add(referenceName.ToLower());
            }
            tableName = request.qy("tableName");
            columnName = request.qy("ColumnName");
            // Precondition: a table name is required, and the method throws before any lookup
            // runs.
            if (cwv.cb(tableName)) {
                throw cuN.F("ListColumns", "A TableName must be specified to retrieve column information.", new object[0]);
            }
            // Attributes placed on base.g are the inputs for the lookups below. Later branches add
            // or overwrite attributes on the same object before their own lookups.
            base.g.SetAttr("tablename", tableName);
            base.g.SetAttr("connectionobject", base.X.GetAttr(hh.axx));
            // Cleared so that the count checks below see only the items returned by this table
            // lookup.
            results.Clear();
            if (verbosity >= 4) {
                l(request, "Getting basic table information for " + tableName, logFile);
            }
            ((cQA)(object)request).ue(new Lv(), base.g, this);
            // Exactly one table must come back. Zero and several matches both throw, so index 0
            // below is always the single table.
            if (results.g() == 0) {
                throw cuN.F("ListColumns", "A table could not be found that matches {0}.", new object[] { request.qy("tablename") });
            }
            if (results.g() > 1) {
                throw cuN.F("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { request.qy("tablename") });
            }
            cPv table = (cPv)results.T(0);
            string listName = table.GetAttr("listname");
            bool isCustomTable = cwv.T(table.GetAttr("iscustomtable"), false);
            // Custom tables split in two. Those whose search name is GetList get the fixed list
            // columns. All others are treated as custom records whose definition is fetched next.
            if (isCustomTable) {
                if (table.GetAttr("searchname").Equals("GetList")) {
                    AddCustomListColumns();
                } else {
                    if (verbosity >= 4) {
                        l(request, "Found that we are working with a custom table. Getting field information for the custom table.", logFile);
                    }
                    // The lookup that follows fetches the custom record type definition. The five
                    // list names select the nested lists it asks for.
                    base.g.SetAttr("scriptid", table.GetAttr("scriptid"));
                    base.g.SetAttr("internalid", table.GetAttr("internalid"));
                    base.g.SetAttr("type", "customRecordType");
                    base.g.SetAttr("basereftype", "CustomizationRef");
                    base.g.SetAttr("listnames", "customFieldList_customField_filterList,customFieldList_customField_roleAccessList,customFieldList_customField_deptAccessList,customFieldList_customField_subAccessList,customFieldList_customField_translationsList");
                    // Cleared so that AddCustomRecordColumns and AddCustomRecordFieldColumns both
                    // read the fetched record definition at index 0.
                    results.Clear();
                    h(new cuR(), request, base.g, this);
                    if (results.g() > 1) {
                        cuN.F("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { request.qy("tablename") });
                    }
                    // The fixed record columns are added first. The custom field columns come
                    // second, and InsertSorted renames a custom field whose name collides with a
                    // fixed column, case-insensitively.
                    AddCustomRecordColumns();
                    if (verbosity >= 4) {
                        l(request, "Adding custom column information for the custom table.", logFile);
                    }
                    AddCustomRecordFieldColumns();
                }
            } else {
                if (verbosity >= 4) {
                    l(request, "Found that we are working with a predefined table. Getting field information for the table.", logFile);
                }
                string searchName = table.GetAttr("searchname");
                if (!cwv.cb(searchName)) {
                    // For an advanced transaction or item search with a searchtype, the part of
                    // the table name before its first underscore selects the search type. For
                    // example, a table name like "SalesOrder_itemList" is compared as
                    // "SalesOrder", case-insensitively. The first match wins. An underscore at
                    // position 0 is not treated as a cut point.
                    if (searchName.Equals("TransactionSearchAdvanced") && !cwv.cb(table.GetAttr("searchtype"))) {
                        string baseName = tableName;
                        if (baseName.IndexOf('_') > 0) {
                            baseName = ckz.c(baseName, 0, baseName.IndexOf('_'));
                        }
                        for (int i = 0; i < cuu.B.Length; i++) {
                            if (cuu.B[i].ToLower().Equals(baseName.ToLower())) {
                                searchTypeIndex = i;
                                break;
                            }
                        }
                    } else if (searchName.Equals("ItemSearchAdvanced") && !cwv.cb(table.GetAttr("searchtype"))) {
                        string baseName = tableName;
                        if (baseName.IndexOf('_') > 0) {
                            baseName = ckz.c(baseName, 0, baseName.IndexOf('_'));
                        }
                        for (int i = 0; i < cuu.k.Length; i++) {
                            if (cuu.k[i].ToLower().Equals(baseName.ToLower())) {
                                searchTypeIndex = i;
                                break;
                            }
                        }
                    }
                }
                // The search name loses its suffix. For example, "TransactionSearchAdvanced"
                // becomes "Transaction" and "CustomerSearchBasic" becomes "Customer". The
                // "SearchAdvanced" test must come before the "Search" test, and a name with none
                // of the suffixes is kept whole.
                string searchPrefix = searchName;
                if (searchPrefix.EndsWith("SearchAdvanced")) {
                    searchPrefix = ckz.c(searchPrefix, 0, searchPrefix.IndexOf("SearchAdvanced"));
                } else if (searchPrefix.EndsWith("Search")) {
                    searchPrefix = ckz.c(searchPrefix, 0, searchPrefix.IndexOf("Search"));
                } else if (searchPrefix.EndsWith("SearchBasic")) {
                    searchPrefix = ckz.c(searchPrefix, 0, searchPrefix.IndexOf("SearchBasic"));
                }
                if (verbosity >= 4) {
                    l(request, "SearchPrefix for the " + tableName + " was found to be " + searchPrefix, logFile);
                }
                // The search name is overwritten with the prefix only when a search type was
                // found.
                if (searchTypeIndex > -1) {
                    base.g.SetAttr("searchname", searchPrefix);
                }
                string schemaFile = table.GetAttr("schemafile");
                // Cleared again so that the schema lookup's item is the one read at index 0.
                results.Clear();
                ((cQA)(object)request).ue(new cuv(), base.g, this);
                if (results.g() > 1) {
                    cuN.F("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { request.qy("tablename") });
                }
                cPv schema = (cPv)results.T(0);
                string customizationType = "";
                // The per-table map must be loaded before AddSchemaColumns, which checks
                // tableFieldMap for every column it builds.
                LoadTableFieldMap(tableName);
                if (verbosity >= 4) {
                    l(request, "Reporting attribute columns for the table.", logFile);
                }
                // Attribute entries are processed before element entries. For list tables a ListId
                // key column is inserted between the two passes.
                AddSchemaColumns(schema, "attribute", listName);
                if (!cwv.cb(table.GetAttr("listname"))) {
                    // ListId is a key column that is not nullable and has no criteria type, so it
                    // cannot be used as a search criterion.
                    ColumnInfo listIdColumn = CreateColumn("ListId", "");
                    listIdColumn.E = "";
                    listIdColumn.V = true;
                    listIdColumn.J = false;
                    primaryColumns.Add(listIdColumn);
                }
                if (verbosity >= 4) {
                    l(request, "Reporting element columns for the table.", logFile);
                }
                AddSchemaColumns(schema, "element", listName);
                bool normalizeSchema = false;
                if (!cwv.cb(base.X.GetAttr("NormalizeSchema"))) {
                    normalizeSchema = cwv.T(base.X.GetAttr("NormalizeSchema"), false);
                }
                // Custom field columns are included unless includeCustomFieldColumns says
                // otherwise. The default passed to cwv.T is true.
                if (cwv.T(base.X.GetAttr("includeCustomFieldColumns"), true)) {
                    string baseTableName = tableName;
                    // For list tables, such as one named "SalesOrder_itemList", the custom fields
                    // belong to the record type before the first underscore.
                    if (!cwv.cb(listName)) {
                        baseTableName = ckz.c(tableName, 0, tableName.IndexOf('_'));
                    }
                    // Body-level custom fields are skipped for list tables only when
                    // NormalizeSchema is set. Non-list tables always get them.
                    if (!normalizeSchema || cwv.cb(listName)) {
                        // The first matching rule picks the customization type. The two named
                        // tables come first, then transaction searches or schema files starting
                        // with "transactions", then item searches, then the schema file name. A
                        // table that matches none of the rules gets no body custom fields.
                        if (tableName.Equals("PromotionCode") || tableName.Equals("Charge")) {
                            customizationType = "otherCustomField";
                        } else if ((searchTypeIndex > -1 && searchName.Equals("TransactionSearchAdvanced")) || schemaFile.StartsWith("transactions")) {
                            customizationType = "transactionBodyCustomField";
                        } else if (searchTypeIndex > -1 && searchName.Equals("ItemSearchAdvanced")) {
                            customizationType = "itemCustomField";
                        } else if (schemaFile.EndsWith("accounting.xsd")) {
                            customizationType = "otherCustomField";
                        } else if (schemaFile.EndsWith("employees.xsd") || schemaFile.EndsWith("relationships.xsd") || schemaFile.EndsWith("website.xsd")) {
                            customizationType = "entityCustomField";
                        } else if (schemaFile.EndsWith("scheduling.xsd") || schemaFile.EndsWith("marketing.xsd") || schemaFile.EndsWith("support.xsd")) {
                            customizationType = "crmCustomField";
                        }
                        if (!customizationType.Equals("")) {
                            if (verbosity >= 4) {
                                l(request, "Reporting custom field columns for the table with customization type " + customizationType, logFile);
                            }
                            // The customization lookup fills results with field definitions.
                            // AddCustomFieldColumns then keeps only those that apply to this
                            // record type.
                            base.g.SetAttr("customizationtype", customizationType);
                            base.g.SetAttr("includeinactives", "false");
                            results.Clear();
                            h(new cuO(), request, base.g, this);
                            AddCustomFieldColumns(baseTableName, customizationType);
                        }
                    }
                    // Column-level transaction custom fields are added only for the item, expense
                    // and line lists, and only when the schema showed a customFieldList nested
                    // directly in that list. Their names are prefixed with the list name. The
                    // aggregate name, such as "itemList_customFieldListAggregate", is passed as
                    // the custom field list name.
                    if (hasColumnCustomFieldList && ("itemList".Equals(listName) || "expenseList".Equals(listName) || "lineList".Equals(listName))) {
                        customizationType = "transactionColumnCustomField";
                        base.g.SetAttr("customizationtype", customizationType);
                        base.g.SetAttr("includeinactives", "false");
                        results.Clear();
                        h(new cuO(), request, base.g, this);
                        AddCustomFieldColumns(baseTableName, customizationType, listName, listName + "_customFieldListAggregate");
                    }
                }
            }
            if (verbosity >= 4) {
                l(request, "Reporting primary columns for the table.", logFile);
            }
            // Key columns are reported first, then all the others. Each list is already in name
            // order.
            ReportColumns(primaryColumns);
            if (verbosity >= 4) {
                l(request, "Reporting other columns for the table.", logFile);
            }
            ReportColumns(otherColumns);
            if (verbosity >= 4) {
                l(request, "Finished processing metadata for the table " + tableName, logFile);
            }
        }
        /// <summary>
        /// Fills the shared lookup once, using a check, a lock and a second check. Only the first
        /// caller that finds the lookup empty copies the mappings, and later callers skip the lock.
        /// </summary>
        private static void EnsureCommonMappings() {
            if (CommonFieldLookup.o() == 0) {
                lock (MappingLock) {
                    if (CommonFieldLookup.o() == 0) {
                        foreach (string[] mapping in CommonFieldMappings) {
                            CommonFieldLookup.c(mapping[0], mapping);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects each item handed back by a lookup that was given this instance. LO and the
        /// custom field methods then read those items from results.
        /// </summary>
        public void LZ(cPv item) {
            results.Add(item);
        }
        /// <summary>
        /// Turns the schema entries of one kind into columns. The kind is "attribute" or "element",
        /// and the per-entry attributes are read as kind plus a suffix at the same index. The order
        /// of the steps matters. Parent RecordRef and aggregate paths are recorded before any
        /// filtering, so that later child entries can be hidden or skipped, which assumes a parent
        /// comes before its children in the schema.
        /// </summary>
        private void AddSchemaColumns(cPv schema, string kind, string listName) {
            // Holds the names of aggregate columns inside the processed list. An on-list entry
            // whose name extends one of them is nested under that aggregate.
            ckQ aggregatePrefixes = new ckQ();
            // Holds the schema paths of RecordRef entries. Only their children named in
            // referenceColumns stay visible.
            ckv<string> recordRefFields = new ckv<string>();
            ckv<string> aggregateFields = new ckv<string>();
            for (int index = 0; index < schema.GetAttrCount(kind); index++) {
                bool isKey = false;
                string name = schema.GetAttr(kind, index);
                string path = name;
                bool hidden = false;
                // For dotted paths, take the example "entity.internalId": the leaf is "internalId"
                // and the parent is "entity". If "entity" was a RecordRef, the child stays visible
                // only when "internalid" is a reference column, and the name becomes
                // "entity_internalId".
                if (path.IndexOf('.') > 0) {
                    string leaf = ckz.a(name, name.LastIndexOf('.') + 1);
                    string parent = ckz.c(name, 0, name.LastIndexOf('.'));
                    if (recordRefFields.Contains(parent) && !referenceColumns.Contains(leaf.ToLower())) {
                        hidden = true;
                    } else if (ckz.J(aggregateColumnMode, "Ignore") && aggregateFields.Contains(parent)) {
                        hidden = true;
                    }
                    name = name.Replace(".", "_");
                }
                // Comma paths are handled the same way. For example, "itemList,item,quantity" is
                // named "itemList_item_quantity", and the RecordRef check uses the text before the
                // last comma.
                if (path.IndexOf(',') > 0) {
                    string leaf = ckz.a(name, name.LastIndexOf(',') + 1);
                    string parent = ckz.c(name, 0, name.LastIndexOf(','));
                    if (recordRefFields.Contains(parent) && !referenceColumns.Contains(leaf.ToLower())) {
                        hidden = true;
                    }
                    name = name.Replace(",", "_");
                }
                // Detects a customFieldList nested directly in the list. For example,
                // "itemList,item,customFieldList" has its first comma at 8 and the next comma 4
                // characters later. The text after index 14 is "customFieldList", which has no
                // further comma, so the flag is set. A deeper path fails this test.
                if (!cwv.cb(listName) && path.StartsWith(listName + ",") && path.EndsWith("customFieldList")) {
                    int firstComma = path.IndexOf(',');
                    int secondComma = ckz.a(path, firstComma + 1).IndexOf(',');
                    if (secondComma > -1 && ckz.a(path, firstComma + secondComma + 2).IndexOf(',') == -1) {
                        hasColumnCustomFieldList = true;
                    }
                }
                string dataType = schema.GetAttr(kind + "type", index);
                string internalType = dataType;
                string values = schema.GetAttr(kind + "values", index);
                if (ckz.J(name, "internalid")) {
                    isKey = true;
                }
                // The RecordRef path is recorded even if the ColumnName filter below skips the
                // entry, so its children are still filtered correctly.
                if (dataType.Equals("platformCore:RecordRef")) {
                    recordRefFields.Add(path);
                }
                bool containsList = cwv.T(schema.GetAttr(kind + "containslist", index), false);
                // When a single column was requested, every other entry is dropped here.
                if (!cwv.cb(columnName) && !ckz.J(name, columnName)) {
                    continue;
                }
                bool onList = cwv.T(schema.GetAttr(kind + "onlist", index), false);
                // An on-list entry is usable only if it holds a list itself or belongs to the
                // processed list. The entry named exactly as the list is dropped, since ListId
                // stands in for it.
                bool listAccessible = !onList || containsList || (!cwv.cb(listName) && name.StartsWith(listName));
                if (!listAccessible || (!cwv.cb(listName) && listName.Equals(name))) {
                    continue;
                }
                bool underAggregate = false;
                // An on-list entry whose name extends a recorded aggregate prefix lies under that
                // aggregate. It is skipped unless it is already hidden, and a nested list inside
                // the aggregate is forced hidden.
                if (onList) {
                    for (int i = 0; i < aggregatePrefixes.g(); i++) {
                        string prefix = (string)aggregatePrefixes.T(i);
                        if (name.Length > prefix.Length && name.StartsWith(prefix)) {
                            underAggregate = true;
                            if (containsList) {
                                hidden = true;
                            }
                            break;
                        }
                    }
                }
                if (underAggregate && !hidden) {
                    continue;
                }
                // An entry with no values and a type that does not start with "xsd:" is a complex
                // type. If it holds a list, it becomes an aggregate column whose name has F()'s
                // result appended. A complex non-list entry that is not hidden gets no column.
                if (cwv.cb(values) && dataType.IndexOf("xsd:") != 0) {
                    if (containsList) {
                        if (cwv.cb(listName) || name.StartsWith(listName + "_")) {
                            aggregatePrefixes.Add(name);
                        }
                        name += F();
                        internalType = "aggregate";
                        if (ckz.J(aggregateColumnMode, "Ignore")) {
                            hidden = true;
                        }
                        aggregateFields.Add(path);
                    } else if (!hidden) {
                        continue;
                    }
                }
                // Columns count as normalized when the table is not a list table, when they belong
                // to the list, or when they are the key or lastModifiedDate.
                bool normalized = cwv.cb(listName) || name.StartsWith(listName + "_") || isKey || name.Equals("lastModifiedDate");
                // Drops the segment after the list name. For example, with list "itemList", the
                // name "itemList_item_quantity" has the remainder "item_quantity". Cutting after
                // its first underscore leaves "quantity", so the name becomes "itemList_quantity".
                if (!cwv.cb(listName) && name.StartsWith(listName + "_")) {
                    string remainder = ckz.a(name, listName.Length + 1);
                    if (remainder.IndexOf('_') > 0) {
                        remainder = ckz.a(remainder, remainder.IndexOf('_') + 1);
                    }
                    name = ckz.c(name, 0, listName.Length + 1) + remainder;
                }
                // Only the listed xsd types keep a distinct type. Every other type, including
                // RecordRef and aggregates, is reported as string.
                dataType = dataType.ToLower();
                if (dataType.Equals("xsd:date") || dataType.Equals("xsd:datetime")) {
                    dataType = "datetime";
                } else if (dataType.Equals("xsd:long")) {
                    dataType = "long";
                } else if (dataType.Equals("xsd:double")) {
                    dataType = "double";
                } else if (dataType.Equals("xsd:boolean")) {
                    dataType = "boolean";
                } else if (dataType.Equals("xsd:int")) {
                    dataType = "int";
                } else {
                    dataType = "string";
                }
                ColumnInfo column = new ColumnInfo();
                column.m = normalized;
                column.c = hidden;
                column.H = path;
                column.S = internalType;
                column.E = schema.GetAttr(kind + "criteriatype", index);
                // The select type is derived from the criteria type by removing its first six
                // characters. For example, "SearchStringField" becomes "SearchColumnStringField".
                // For nested paths, the criteria column name gets the path tail from the first
                // comma, or from the first dot when there is no comma. For example,
                // "entity.internalId" adds ".internalId".
                if (column.E.Length > 6) {
                    column.K = "SearchColumn" + schema.GetAttr(kind + "criteriatype", index).Substring(6);
                    if (path.IndexOf(',') > -1 || path.IndexOf('.') > -1) {
                        column.f = schema.GetAttr(kind + "criteriacolumnname", index);
                        if (!cwv.cb(column.f)) {
                            column.f += path.IndexOf(',') > -1 ? ckz.a(path, path.IndexOf(',')) : ckz.a(path, path.IndexOf('.'));
                        }
                    } else {
                        column.f = schema.GetAttr(kind + "criteriacolumnname", index);
                    }
                }
                column.l = dataType;
                column.b = name;
                column.a = schema.GetAttr(kind + "searchcolumn", index);
                column.V = isKey;
                // Size order for string columns: defaultAggregateSize for aggregates, then
                // defaultColumnSize, then 5000 for aggregates, then 2000 for long text, and
                // otherwise 250. Non-string columns get no size here.
                if (dataType.Equals("string")) {
                    if (!cwv.cb(defaultAggregateSize) && internalType.Equals("aggregate")) {
                        column.ckq = defaultAggregateSize;
                    } else if (!cwv.cb(defaultColumnSize)) {
                        column.ckq = defaultColumnSize;
                    } else if (internalType.Equals("aggregate")) {
                        column.ckq = "5000";
                    } else if (IsLongTextField(column.H)) {
                        column.ckq = "2000";
                    } else {
                        column.ckq = "250";
                    }
                }
                column.w = values;
                column.o = cwv.cb(schema.GetAttr("maxoccurs")) ? "" : schema.GetAttr("maxoccurs");
                // A column is nullable when elementminoccurs gives 0 and it is not a key. Note
                // that the element-prefixed attribute is read even in the attribute pass.
                column.J = cwv.Q(schema.GetAttr("elementminoccurs", index), 0) == 0 && !column.V;
                column.ckr = false;
                // A per-table mapping replaces the criteria column, search column, criteria type
                // and select type. For example, Account's "acctName" is searched as "name". Paths
                // with no per-table mapping fall back to the common mappings.
                if (tableFieldMap.ContainsKey(column.H)) {
                    ColumnInfo mapped = (ColumnInfo)tableFieldMap.o(column.H);
                    column.f = mapped.f;
                    column.a = mapped.a;
                    column.E = mapped.E;
                    column.K = mapped.K;
                } else {
                    ApplyCommonMapping(column);
                }
                if (column.V) {
                    InsertSorted(primaryColumns, column);
                } else {
                    InsertSorted(otherColumns, column);
                }
            }
        }
        /// <summary>
        /// A custom list table always reports these four columns. valueId is the key and is
        /// appended directly, and the rest are sorted into otherColumns.
        /// </summary>
        private void AddCustomListColumns() {
            ColumnInfo valueId = CreateColumn("valueId", "valueId");
            valueId.l = "int";
            valueId.S = "int";
            valueId.H = "customValueList,customValue,valueId";
            valueId.V = true;
            primaryColumns.Add(valueId);
            ColumnInfo value = CreateColumn("value", "value");
            value.l = "string";
            value.S = "string";
            value.H = "customValueList,customValue,value";
            InsertSorted(otherColumns, value);
            ColumnInfo isInactive = CreateColumn("isInactive", "isinactive");
            isInactive.l = "boolean";
            isInactive.S = "boolean";
            isInactive.H = "customValueList,customValue,isInactive";
            InsertSorted(otherColumns, isInactive);
            ColumnInfo abbreviation = CreateColumn("Abbreviation", "abbreviation");
            abbreviation.l = "string";
            abbreviation.S = "string";
            abbreviation.H = "customValueList,customValue,abbreviation";
            InsertSorted(otherColumns, abbreviation);
        }
        /// <summary>
        /// Exact, case-sensitive match on a fixed set of names. These are the string columns given
        /// a size of 2000 when no default size is configured.
        /// </summary>
        private bool IsLongTextField(string fieldName) {
            return fieldName.Equals("memo") || fieldName.Equals("note") || fieldName.Equals("comments") || fieldName.Equals("newSolutionFromMsg") || fieldName.Equals("escalationMessage") || fieldName.Equals("incomingMessage") || fieldName.Equals("outgoingMessage") || fieldName.Equals("searchSolution");
        }
        /// <summary>
        /// Adds body-level custom fields, with no name prefix and no list name.
        /// </summary>
        private void AddCustomFieldColumns(string recordType, string customizationType) {
            AddCustomFieldColumns(recordType, customizationType, "", "");
        }
        /// <summary>
        /// Walks the field definitions that the customization lookup left in results and adds a
        /// column for each one that applies to recordType. A field applies in one of several cases.
        /// All fields apply for resource allocations and item custom fields. Otherwise a field
        /// applies through its own applies-to flag, through a record type name match when the
        /// prefix is empty, or through the record-specific fallback flag.
        /// </summary>
        private void AddCustomFieldColumns(string recordType, string customizationType, string prefix, string listName) {
            string appliesToAttribute = "";
            bool appliesToAll = false;
            if (ckz.J(recordType, "SupportCase")) {
                appliesToAttribute = "AppliesToCase";
            } else if (ckz.J(recordType, "ManufacturingOperationTask")) {
                appliesToAttribute = "AppliesToMfgProjectTask";
            } else if (ckz.J(recordType, "CalendarEvent")) {
                appliesToAttribute = "AppliesToEvent";
            } else if (ckz.J(recordType, "Job")) {
                appliesToAttribute = "AppliesToProject";
            } else if (ckz.J(recordType, "ResourceAllocation") || customizationType.Equals("itemCustomField")) {
                appliesToAll = true;
            }
            bool useSimpleNames = false;
            bool useInternalNames = false;
            string attributePrefix = "";
            // The prefix is joined with a type name to give the flag read from each field. For
            // example, an entity custom field on Employee reads "appliesToEmployee".
            if (customizationType.Equals("transactionBodyCustomField")) {
                attributePrefix = "body";
            } else if (customizationType.Equals("transactionColumnCustomField")) {
                attributePrefix = "col";
            } else if (customizationType.Equals("otherCustomField")) {
                attributePrefix = "";
            } else if (customizationType.Equals("entityCustomField") || customizationType.Equals("crmCustomField") || customizationType.Equals("itemCustomField")) {
                attributePrefix = "appliesTo";
            }
            if (!cwv.cb(base.X.GetAttr("usesimplenames"))) {
                useSimpleNames = cwv.T(base.X.GetAttr("usesimplenames"), false);
            }
            if (!cwv.cb(base.X.GetAttr("useInternalNamesForCustomizations"))) {
                useInternalNames = cwv.T(base.X.GetAttr("useInternalNamesForCustomizations"), false);
            }
            for (int index = 0; index < results.g(); index++) {
                cPv field = (cPv)results.T(index);
                bool applies = appliesToAll;
                if (!applies) {
                    if (!cwv.cb(attributePrefix)) {
                        // The search-type-specific flag is used for any found index, 0 included.
                        // Otherwise the flag is built from the record type name, for example
                        // "bodySalesOrder".
                        if (searchTypeIndex > -1) {
                            if (customizationType.Equals("transactionBodyCustomField")) {
                                applies = cwv.T(field.GetAttr(attributePrefix + cuu.Y[searchTypeIndex]), false);
                            } else {
                                applies = cwv.T(field.GetAttr(attributePrefix + cuu.r[searchTypeIndex]), false);
                            }
                        } else {
                            applies = cwv.T(field.GetAttr(attributePrefix + recordType), false);
                        }
                    } else if (!cwv.cb(field.GetAttr("rectype_name")) && ckz.J(recordType, field.GetAttr("rectype_name"))) {
                        applies = true;
                    }
                    // A fallback for record types whose flag name differs from the table name. For
                    // example, a Job reads AppliesToProject.
                    if (!applies && !cwv.cb(appliesToAttribute)) {
                        applies = cwv.T(field.GetAttr(appliesToAttribute), false);
                    }
                }
                if (applies) {
                    ColumnInfo column = new ColumnInfo();
                    column.X = field.GetAttr("record_internalid");
                    column.T = field.GetAttr("scriptid");
                    column.H = field.GetAttr("record_internalid");
                    column.I = listName;
                    // With internal names, the script id is used above schema version 2013 and the
                    // internal id otherwise. Without them, the field label is used. Each is passed
                    // through cwv.cO.
                    if (useInternalNames) {
                        if (schemaVersion > 2013) {
                            column.b = cwv.cO(column.T);
                        } else {
                            column.b = cwv.cO(column.X);
                        }
                    } else {
                        column.b = cwv.cO(field.GetAttr("label"));
                    }
                    // Column-level fields get the list name as a prefix. For example, a label
                    // "Color" on the item list gives "itemList_Color" before the simple-name step.
                    if (!cwv.cb(prefix)) {
                        column.b = prefix + "_" + column.b;
                    }
                    if (useSimpleNames) {
                        column.b = cwv.cH(column.b);
                    }
                    column.S = field.GetAttr("fieldtype");
                    AddCustomFieldColumn(column);
                }
            }
        }
        /// <summary>
        /// Reads the custom record definition at results index 0. Its field data is held as
        /// parallel indexed attributes, one set per field, and the count of internal ids sets the
        /// number of fields.
        /// </summary>
        private void AddCustomRecordFieldColumns() {
            bool useSimpleNames = false;
            bool useInternalNames = false;
            if (!cwv.cb(base.X.GetAttr("usesimplenames"))) {
                useSimpleNames = cwv.T(base.X.GetAttr("usesimplenames"), false);
            }
            if (!cwv.cb(base.X.GetAttr("useInternalNamesForCustomizations"))) {
                useInternalNames = cwv.T(base.X.GetAttr("useInternalNamesForCustomizations"), false);
            }
            cPv record = (cPv)results.T(0);
            int count = record.GetAttrCount("customfieldlist_customfield_internalid");
            for (int index = 0; index < count; index++) {
                ColumnInfo column = new ColumnInfo();
                column.T = record.GetAttr("customfieldlist_customfield_scriptid", index);
                column.X = record.GetAttr("customfieldlist_customfield_internalid", index);
                // Above schema version 2013, the script id is the internal column name. Otherwise
                // the internal id is.
                if (schemaVersion > 2013) {
                    column.H = record.GetAttr("customfieldlist_customfield_scriptid", index);
                } else {
                    column.H = record.GetAttr("customfieldlist_customfield_internalid", index);
                }
                if (useInternalNames) {
                    if (schemaVersion > 2013) {
                        column.b = cwv.cO(column.T);
                    } else {
                        column.b = cwv.cO(column.X);
                    }
                } else {
                    // Unlike AddCustomFieldColumns, the label is used as it stands here, and
                    // simple names go through cwv.cx instead of cwv.cH.
                    column.b = record.GetAttr("customfieldlist_customfield_label", index);
                }
                if (useSimpleNames) {
                    column.b = cwv.cx(column.b);
                }
                column.S = record.GetAttr("customfieldlist_customfield_fieldtype", index);
                AddCustomFieldColumn(column);
            }
        }
        /// <summary>
        /// Finishes a custom field column from its field type (S) and sorts it into otherColumns.
        /// Custom field columns are non-key, custom, nullable and writable. Search column and
        /// criteria column name both equal the internal column name. Help and inline HTML fields
        /// produce no column at all.
        /// </summary>
        private void AddCustomFieldColumn(ColumnInfo column) {
            bool include = true;
            column.V = false;
            column.i = true;
            column.J = true;
            column.ckr = false;
            column.a = column.H;
            column.f = column.H;
            if (column.S.Equals("_help") || column.S.Equals("_inlineHTML")) {
                return;
            }
            // The three date-like field types all use the date custom field search types. Only
            // _date reports a data type of "date", while the other two report "datetime".
            if (column.S.Equals("_datetime") || column.S.Equals("_date") || column.S.Equals("_timeOfDay")) {
                if (column.S.Equals("_datetime")) {
                    column.l = "datetime";
                } else if (column.S.Equals("_date")) {
                    column.l = "date";
                } else if (column.S.Equals("_timeOfDay")) {
                    column.l = "datetime";
                }
                column.E = "SearchDateCustomField";
                column.K = "SearchColumnDateCustomField";
            } else if (column.S.Equals("_currency") || column.S.Equals("_decimalNumber") || column.S.Equals("_percent")) {
                column.l = "double";
                column.E = "SearchDoubleCustomField";
                column.K = "SearchColumnDoubleCustomField";
            } else if (column.S.Equals("_checkBox")) {
                column.l = "boolean";
                column.E = "SearchBooleanCustomField";
                column.K = "SearchColumnBooleanCustomField";
            } else if (column.S.Equals("_integerNumber")) {
                column.l = "long";
                column.E = "SearchLongCustomField";
                column.K = "SearchColumnLongCustomField";
            } else if (column.S.Equals("_multipleSelect") || column.S.Equals("_document") || column.S.Equals("_image") || column.S.Equals("_listRecord")) {
                column.l = "string";
                column.E = "SearchMultiSelectCustomField";
                if (column.S.Equals("_multipleSelect")) {
                    column.K = "SearchColumnMultiSelectCustomField";
                } else {
                    column.K = "SearchColumnSelectCustomField";
                }
                if (!cwv.cb(defaultAggregateSize)) {
                    column.ckq = defaultAggregateSize;
                } else if (!cwv.cb(defaultColumnSize)) {
                    column.ckq = defaultColumnSize;
                } else {
                    column.ckq = "2000";
                }
                // Each companion column starts from column.R and then gets a suffixed name and
                // path. For example, "Region" gives "Region_internalId" with path H plus
                // ".internalId". A multi-select field adds "s", giving "Region_internalIds".
                ColumnInfo internalIdColumn = new ColumnInfo();
                ColumnInfo externalIdColumn = new ColumnInfo();
                ColumnInfo typeColumn = new ColumnInfo();
                column.R(internalIdColumn);
                column.R(externalIdColumn);
                column.R(typeColumn);
                internalIdColumn.b = internalIdColumn.b + "_internalId";
                internalIdColumn.H = internalIdColumn.H + ".internalId";
                externalIdColumn.b = externalIdColumn.b + "_externalId";
                externalIdColumn.H = externalIdColumn.H + ".externalId";
                typeColumn.b = typeColumn.b + "_typeId";
                typeColumn.H = typeColumn.H + ".typeId";
                if (column.S.Equals("_multipleSelect")) {
                    internalIdColumn.b += "s";
                    externalIdColumn.b += "s";
                    typeColumn.b += "s";
                }
                // Companion columns are added only for the matching reference names. With the
                // default reference columns, InternalId and Name, only the internal id companion
                // and the main column appear.
                if (referenceColumns.Contains("internalid")) {
                    InsertSorted(otherColumns, internalIdColumn);
                }
                if (referenceColumns.Contains("externalid")) {
                    InsertSorted(otherColumns, externalIdColumn);
                }
                if (referenceColumns.Contains("type")) {
                    InsertSorted(otherColumns, typeColumn);
                }
                // The main select column is dropped when "name" is not a reference column, though
                // its companions may still be added.
                if (!referenceColumns.Contains("name")) {
                    include = false;
                }
            } else {
                // Every other field type is reported as a string custom field of size 250, unless
                // defaultColumnSize is set.
                column.l = "string";
                column.E = "SearchStringCustomField";
                column.K = "SearchColumnStringCustomField";
                if (!cwv.cb(defaultColumnSize)) {
                    column.ckq = defaultColumnSize;
                } else {
                    column.ckq = "250";
                }
            }
            if (include) {
                InsertSorted(otherColumns, column);
            }
        }
        /// <summary>
        /// Adds a numeric suffix until the name is unused, comparing case-insensitively against
        /// every column in the list. Numbering starts at 2 and is always appended to the original
        /// name. For example, with "memo" and "memo2" present, "Memo" becomes "Memo3".
        /// </summary>
        private string GetUniqueColumnName(ckQ columns, string name) {
            string candidate = name;
            ckQ existingNames = new ckQ();
            for (int i = 0; i < columns.g(); i++) {
                ColumnInfo existing = (ColumnInfo)columns.T(i);
                existingNames.Add(existing.b.ToLower());
            }
            int suffix = 1;
            while (existingNames.Contains(candidate.ToLower())) {
                suffix++;
                candidate = name + suffix;
            }
            return candidate;
        }
        /// <summary>
        /// Keeps the list in ascending order of lowercased names, using string CompareTo, and
        /// inserts before the first greater name. When an equal name is found, the column is
        /// renamed through GetUniqueColumnName and the scan restarts. The new name is unused in
        /// that list, so the second pass cannot hit an equal name. For example, inserting "Memo"
        /// into ["amount", "memo"] renames it to "Memo2", which then lands after "memo".
        /// </summary>
        private void InsertSorted(ckQ columns, ColumnInfo column) {
            for (int i = 0; i < columns.g(); i++) {
                ColumnInfo existing = (ColumnInfo)columns.T(i);
                int comparison = existing.b.ToLower().CompareTo(column.b.ToLower());
                if (comparison > 0) {
                    columns.b(column, i);
                    return;
                }
                if (comparison == 0) {
                    column.b = GetUniqueColumnName(columns, column.b);
                    InsertSorted(columns, column);
                    return;
                }
            }
            columns.Add(column);
        }
        /// <summary>
        /// Adds the standard columns of a custom record from the definition at results index 0.
        /// internalId, externalId and isInactive are always added. name, customRecordId, id,
        /// created and lastModified are added only when the matching record flag is set. Owner
        /// columns follow referenceColumns.
        /// </summary>
        private void AddCustomRecordColumns() {
            cPv record = (cPv)results.T(0);
            ColumnInfo internalId = CreateColumn("internalId", "internalId");
            internalId.V = true;
            internalId.E = "SearchMultiSelectField";
            internalId.K = "SearchColumnSelectField";
            internalId.J = false;
            InsertSorted(primaryColumns, internalId);
            ColumnInfo externalId = CreateColumn("externalId", "externalId");
            externalId.E = "SearchMultiSelectField";
            externalId.K = "SearchColumnSelectField";
            InsertSorted(otherColumns, externalId);
            ColumnInfo isInactive = CreateColumn("isInactive", "isInactive");
            isInactive.l = "boolean";
            isInactive.S = "boolean";
            isInactive.E = "SearchBooleanField";
            isInactive.K = "SearchColumnBooleanField";
            InsertSorted(otherColumns, isInactive);
            ColumnInfo column, owner;
            if (cwv.T(record.GetAttr("includeName"), false)) {
                column = CreateColumn("name", "name");
                InsertSorted(otherColumns, column);
            }
            if (cwv.T(record.GetAttr("enableNumbering"), false)) {
                column = CreateColumn("customRecordId", "customRecordId");
                column.l = "string";
                column.S = "string";
                column.E = "";
                column.K = "";
                InsertSorted(otherColumns, column);
            }
            // The id column is the only read-only column built in this file. Its size is cleared
            // because it is a long.
            if (cwv.T(record.GetAttr("showId"), false)) {
                column = CreateColumn("id", "id");
                column.ckr = true;
                column.l = "long";
                column.S = "long";
                column.ckq = "";
                column.E = "SearchLongField";
                column.K = "SearchColumnLongField";
                InsertSorted(otherColumns, column);
            }
            if (cwv.T(record.GetAttr("showCreationDate"), false)) {
                column = CreateColumn("created", "created");
                column.l = "datetime";
                column.S = "dateTimes";
                column.E = "SearchDateField";
                column.K = "SearchColumnDateField";
                InsertSorted(otherColumns, column);
            }
            if (cwv.T(record.GetAttr("showLastModified"), false)) {
                column = CreateColumn("lastModified", "lastModified");
                column.l = "datetime";
                column.S = "dateTimes";
                column.E = "SearchDateField";
                column.K = "SearchColumnDateField";
                InsertSorted(otherColumns, column);
            }
            // Each owner column shares the internal name "owner" and a select-field search. Only
            // the reported column name tells them apart.
            if (referenceColumns.Contains("name")) {
                owner = CreateColumn("owner_name", "owner");
                owner.l = "string";
                owner.S = "RecordRef";
                owner.E = "SearchMultiSelectField";
                owner.K = "SearchColumnSelectField";
                InsertSorted(otherColumns, owner);
            }
            if (referenceColumns.Contains("internalid")) {
                owner = CreateColumn("owner_internalId", "owner");
                owner.l = "string";
                owner.S = "RecordRef";
                owner.E = "SearchMultiSelectField";
                owner.K = "SearchColumnSelectField";
                InsertSorted(otherColumns, owner);
            }
            if (referenceColumns.Contains("externalid")) {
                owner = CreateColumn("owner_externalId", "owner");
                owner.l = "string";
                owner.S = "RecordRef";
                owner.E = "SearchMultiSelectField";
                owner.K = "SearchColumnSelectField";
                InsertSorted(otherColumns, owner);
            }
            if (referenceColumns.Contains("type")) {
                owner = CreateColumn("owner_type", "owner");
                owner.l = "string";
                owner.S = "RecordRef";
                owner.E = "SearchMultiSelectField";
                owner.K = "SearchColumnSelectField";
                InsertSorted(otherColumns, owner);
            }
        }
        /// <summary>
        /// Defaults for a plain, writable, nullable, normalized string column of size 250, unless
        /// defaultColumnSize is set. Both the criteria and search column are set to the internal
        /// name. Callers then override the fields that differ.
        /// </summary>
        private ColumnInfo CreateColumn(string name, string internalName) {
            ColumnInfo column = new ColumnInfo();
            column.H = internalName;
            column.b = name;
            column.f = internalName;
            column.a = internalName;
            column.l = "string";
            column.E = "SearchStringField";
            column.K = "SearchColumnStringField";
            column.S = "string";
            if (!cwv.cb(defaultColumnSize)) {
                column.ckq = defaultColumnSize;
            } else {
                column.ckq = "250";
            }
            column.w = "";
            column.X = "";
            column.J = true;
            column.V = false;
            column.ckr = false;
            column.i = false;
            column.m = true;
            return column;
        }
        /// <summary>
        /// Writes one row per column into context. The named values are set with tt, and context.qt
        /// is called after each column's values. Null select and criteria types are written as
        /// empty strings. The description is built from the display name and table name, and the
        /// data type is written under two names.
        /// </summary>
        private void ReportColumns(ckQ columns) {
            for (int i = 0; i < columns.g(); i++) {
                ColumnInfo column = (ColumnInfo)columns.T(i);
                string displayName = FormatColumnName(column.b);
                context.tt("internalcolumnname", column.H);
                context.tt("internaltype", column.S);
                context.tt("customfieldlistname", column.I);
                context.tt("columnname", displayName);
                context.tt("searchcolumn", column.a);
                context.tt("selecttype", column.K ?? "");
                context.tt("internalid", column.X);
                context.tt("scriptid", column.T);
                context.tt("criteriatype", column.E ?? "");
                context.tt("values", column.w);
                context.tt("IsKey", column.V.ToString());
                context.tt("columnsize", column.ckq);
                context.tt("description", "The " + displayName + " of the " + tableName + ".");
                context.tt("isnullable", column.J.ToString());
                context.tt("isreadonly", column.ckr.ToString());
                context.tt("systemdatatype", column.l);
                context.tt("DataType", column.l);
                context.tt("iscustom", column.i.ToString());
                context.tt("ishidden", column.c.ToString());
                context.tt("normalized", column.m.ToString());
                context.tt("criteriacolumnname", column.f);
                context.tt("maxoccurance", column.o);
                context.qt();
            }
        }
        /// <summary>
        /// Capitalizes the first letter of each underscore-separated part. For example, if cwv.OV
        /// gives "itemList" and "quantity", the result is "ItemList_Quantity". An empty part adds
        /// an extra underscore. A name with a single part just has its first letter capitalized.
        /// </summary>
        private string FormatColumnName(string name) {
            string result = "";
            string[] parts = cwv.OV(name, '_');
            if (parts.Length > 1) {
                foreach (string part in parts) {
                    if (part.Length == 0) {
                        result += "_";
                    } else if (result.Length == 0) {
                        result = ckz.c(part, 0, 1).ToUpper() + ckz.c(part, 1, part.Length);
                    } else {
                        result = result + "_" + ckz.c(part, 0, 1).ToUpper() + ckz.c(part, 1, part.Length);
                    }
                }
            }
            if (result.Equals("")) {
                result = ckz.c(name, 0, 1).ToUpper() + ckz.c(name, 1, name.Length);
            }
            return result;
        }
        /// <summary>
        /// Replaces tableFieldMap with the mappings of at most one table. The first ten names are
        /// compared through ckz.J and the rest through exact Equals. A table matching none of them
        /// gets an empty map.
        /// </summary>
        private void LoadTableFieldMap(string recordType) {
            tableFieldMap = new ckG();
            if (ckz.J(recordType, "Account")) {
                AddFieldMappings(AccountFieldMap);
            } else if (ckz.J(recordType, "Classification")) {
                AddFieldMappings(ClassificationFieldMap);
            } else if (ckz.J(recordType, "Department")) {
                AddFieldMappings(DepartmentFieldMap);
            } else if (ckz.J(recordType, "ExpenseCategory")) {
                AddFieldMappings(ExpenseCategoryFieldMap);
            } else if (ckz.J(recordType, "ItemRevision")) {
                AddFieldMappings(ItemRevisionFieldMap);
            } else if (ckz.J(recordType, "Location")) {
                AddFieldMappings(LocationFieldMap);
            } else if (ckz.J(recordType, "RevRecTemplate")) {
                AddFieldMappings(RevRecTemplateFieldMap);
            } else if (ckz.J(recordType, "Subsidiary")) {
                AddFieldMappings(SubsidiaryFieldMap);
            } else if (ckz.J(recordType, "Message")) {
                AddFieldMappings(MessageFieldMap);
            } else if (ckz.J(recordType, "Employee")) {
                AddFieldMappings(EmployeeFieldMap);
            } else if (recordType.Equals("TimeBill")) {
                AddFieldMappings(TimeBillFieldMap);
            } else if (recordType.Equals("File")) {
                AddFieldMappings(FileFieldMap);
            } else if (recordType.Equals("Folder")) {
                AddFieldMappings(FolderFieldMap);
            } else if (recordType.Equals("Campaign")) {
                AddFieldMappings(CampaignFieldMap);
            } else if (recordType.Equals("Job")) {
                AddFieldMappings(JobFieldMap);
            } else if (recordType.Equals("Opportunity")) {
                AddFieldMappings(OpportunityFieldMap);
            } else if (recordType.Equals("CalendarEvent")) {
                AddFieldMappings(CalendarEventFieldMap);
            } else if (recordType.Equals("Issues")) {
                AddFieldMappings(IssueFieldMap);
            } else if (recordType.Equals("Solution")) {
                AddFieldMappings(SolutionFieldMap);
            } else if (recordType.Equals("SiteCategory")) {
                AddFieldMappings(SiteCategoryFieldMap);
            }
        }
        /// <summary>
        /// Reads the array five entries at a time, so its length must be a multiple of five. Entry
        /// 1 goes to the criteria column name, entry 2 to the search column, entry 3 to the
        /// criteria type and entry 4 to the select type. For example, ItemRevision's "inactive"
        /// ends up with an empty criteria column and search column "isInactive".
        /// </summary>
        private void AddFieldMappings(string[] mappings) {
            for (int i = 0; i < mappings.Length; i += 5) {
                ColumnInfo mapped = new ColumnInfo();
                mapped.f = mappings[i + 1];
                mapped.a = mappings[i + 2];
                mapped.E = mappings[i + 3];
                mapped.K = mappings[i + 4];
                tableFieldMap.N(mappings[i], mapped);
            }
        }
        /// <summary>
        /// Applies a common mapping only when the column's path is a key in the lookup. Here
        /// element 1 goes to the search column and element 2 to the criteria column name, which is
        /// the reverse of the per-table order in AddFieldMappings.
        /// </summary>
        private void ApplyCommonMapping(ColumnInfo column) {
            if (CommonFieldLookup.Contains(column.H)) {
                string[] mapping = CommonFieldLookup.c(column.H);
                column.a = mapping[1];
                column.f = mapping[2];
                column.E = mapping[3];
                column.K = mapping[4];
            }
        }
        public cTQ() {
        }
        /// <summary>
        /// Fills the per-table maps and the common mapping list. CommonFieldLookup is only created
        /// here and stays empty until EnsureCommonMappings runs.
        /// </summary>
        static cTQ() {
            AccountFieldMap = new string[] {
                "openingBalance", "balance", "balance", "SearchDoubleField", "SearchColumnDoubleField",
                "cashFlowRate", "cashFlowRateType", "cashFlowRateType", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField",
                "generalRate", "generalRateType", "generalRateType", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField",
                "acctName", "name", "name", "SearchStringField", "SearchColumnStringField",
                "acctType", "type", "type", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField",
                "acctNumber", "number", "number", "SearchStringField", "SearchColumnStringField",
                "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"
            };
            ClassificationFieldMap = new string[] {
                "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"
            };
            DepartmentFieldMap = new string[] {
                "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"
            };
            ExpenseCategoryFieldMap = new string[] {
                "expenseAcct", "account", "account", "SearchMultiSelectField", "SearchColumnSelectField"
            };
            ItemRevisionFieldMap = new string[] {
                "inactive", "", "isInactive", "", "SearchColumnBooleanField"
            };
            // Location and Subsidiary map the address line fields to search and select columns
            // only. addrText maps to criteria only, so an address line can be selected but not
            // searched, and the address text can be searched but not selected.
            LocationFieldMap = new string[] {
                "addr1", "", "address1", "", "SearchColumnStringField",
                "addr2", "", "address2", "", "SearchColumnStringField",
                "addr3", "", "address3", "", "SearchColumnStringField",
                "addrText", "address", "", "SearchStringField", "",
                "addrPhone", "phone", "phone", "SearchStringField", "SearchColumnStringField",
                "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"
            };
            RevRecTemplateFieldMap = new string[] {
                "amortizationType", "amorType", "amorType", "SearchEnumMultiSelectField", "SearchColumnStringField",
                "amortizationPeriod", "amorPeriod", "amorPeriod", "SearchLongField", "SearchColumnStringField"
            };
            SubsidiaryFieldMap = new string[] {
                "addr1", "", "address1", "", "SearchColumnStringField",
                "addr2", "", "address2", "", "SearchColumnStringField",
                "addr3", "", "address3", "", "SearchColumnStringField",
                "addrText", "address", "", "SearchStringField", "",
                "addrPhone", "phone", "phone", "SearchStringField", "SearchColumnStringField"
            };
            MessageFieldMap = new string[] {
                "incoming", "", "isIncoming", "", "SearchColumnBooleanField",
                "emailed", "", "isEmailed", "", "SearchColumnBooleanField"
            };
            EmployeeFieldMap = new string[] {
                "hasOfflineAccess", "offlineAccess", "offlineAccess", "SearchBooleanField", "SearchColumnBooleanField"
            };
            // TimeBill's supervisorApproval and isBillable are searched under one name and
            // selected under another. For example, "approved" is searched, while
            // "supervisorApproval" is selected.
            TimeBillFieldMap = new string[] {
                "payrollItem", "payItem", "payItem", "SearchMultiSelectField", "SearchColumnSelectField",
                "supervisorApproval", "approved", "supervisorApproval", "SearchBooleanField", "SearchColumnBooleanField",
                "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField",
                "lastModifiedDate", "lastModified", "lastModified", "SearchDateField", "SearchColumnDateField",
                "isBillable", "billable", "isBillable", "SearchBooleanField", "SearchColumnBooleanField",
                "tranDate", "date", "date", "SearchDateField", "SearchColumnDateField"
            };
            FileFieldMap = new string[] {
                "lastModifiedDate", "modified", "modified", "SearchDateField", "SearchColumnDateField",
                "createdDate", "created", "created", "SearchDateField", "SearchColumnDateField",
                "fileSize", "documentSize", "documentSize", "SearchLongField", "SearchColumnLongField"
            };
            FolderFieldMap = new string[] {
                "isPrivate", "private", "", "SearchBooleanField", ""
            };
            CampaignFieldMap = new string[] {
                "totalRevenue", "", "revenue", "", "SearchColumnDoubleField"
            };
            JobFieldMap = new string[] {
                "entityStatus", "status", "entityStatus", "SearchMultiSelectField", "SearchColumnSelectField"
            };
            OpportunityFieldMap = new string[] {
                "estGrossProfit", "tranEstGrossProfit", "tranEstGrossProfit", "SearchDoubleField", "SearchColumnDoubleField",
                "estGrossProfitPercent", "tranEstGrossProfitPct", "tranEstGrossProfitPct", "SearchDoubleField", "SearchColumnDoubleField",
                "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField",
                "totalCostEstimate", "tranCostEstimate", "tranCostEstimate", "SearchDoubleField", "SearchColumnDoubleField",
                "altSalesRangeLow", "rangeLowAlt", "rangeLowAlt", "SearchDoubleField", "SearchColumnDoubleField",
                "altSalesRangeHigh", "rangeHighAlt", "rangeHighAlt", "SearchDoubleField", "SearchColumnDoubleField"
            };
            CalendarEventFieldMap = new string[] {
                "endByDate", "", "endTime", "", "SearchColumnStringField"
            };
            // The map is loaded only for a table named exactly "Issues" in LoadTableFieldMap.
            IssueFieldMap = new string[] {
                "issueType", "type", "type", "SearchMultiSelectField", "SearchColumnStringField",
                "issueStatus", "status", "issueStatus", "SearchMultiSelectField", "SearchColumnSelectField",
                "newDetails", "details", "", "SearchStringField", ""
            };
            SolutionFieldMap = new string[] {
                "solutionCode", "code", "solutionCode", "SearchStringField", "SearchColumnStringField",
                "longDescription", "description", "description", "SearchStringField", "SearchColumnStringField",
                "displayOnline", "isOnline", "displayOnline", "SearchBooleanField", "SearchColumnBooleanField"
            };
            SiteCategoryFieldMap = new string[] {
                "website", "name", "name", "SearchMultiSelectField", "SearchColumnStringField"
            };
            // A single common mapping. createdDate uses dateCreated for both search and criteria,
            // so the reversed element order in ApplyCommonMapping gives the same result for it.
            CommonFieldMappings = new string[][] {
                new string[] { "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField" }
            };
            MappingLock = "";
            CommonFieldLookup = new ckw<string, string[]>();
        }
    }
}
