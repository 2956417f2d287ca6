/*
 * Builds the column list for one NetSuite table and reports each column's attributes back through
 * the configuration context. Run reads connection settings and resolves the table's metadata, then
 * takes one of three paths: a fixed layout for custom value lists, a custom record table described
 * by a GetList request, or a standard table described by schema rows from a search plus custom
 * field definitions. Every path feeds ColumnSettings objects into two instance lists, key columns
 * in primaryColumns and the rest in otherColumns in name order, and ReportColumns emits them,
 * primary first. Custom field definitions are fetched per account and customization type and kept
 * in a static cache shared by all instances under cacheLock. Run is the only public method that
 * builds columns, and the instance fields carry state from one step to the next.
 */
namespace NetSuiteConnector {
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Schema;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Authentication;
using System.Net.NetworkInformation;
using System.Transactions;
using System.Linq;
using System.Security.Principal;
using System.Data.SqlClient;
/// <summary>
/// Acts as request, record handler and result sink at once. The requests it starts pass this same
/// instance as sink, so their rows land in its rows field through AddResult. The column lists and
/// rows are instance state that one Run fills.
/// </summary>
internal class ColumnLister : NetSuiteRequest, IRecordHandler, IResultSink
{
    public string GetDescription()
    {
        string result = "";
        return result;
    }

    /// <summary>
    /// Order matters here. Settings and referenceColumns must be in place before any Add method
    /// runs, because those methods read sizes, double handling and reference names from fields.
    /// LoadColumnOverrides must run before AddSchemaColumns, which consults columnOverrides for
    /// every column. The element pass must come before the list-level custom field step, because it
    /// sets hasCustomFieldList.
    /// </summary>
    public void Run(ConfigSource config)
    {
        // context is kept in a field because LoadCustomizations and ReportColumns use it after Run
        // has handed control to helpers.
        context = config;
        this.Initialize(config);
        // catalogName and schemaName are read once here and repeated on every reported column as
        // BaseCatalogName and BaseSchemaName.
        catalogName = Connection.az();
        schemaName = Connection.DY();
        config.Pj().Fq(false);
        // Fills the static override and other-record-type lookups before ApplyDefaultOverrides and
        // AddCustomFields read them.
        EnsureStaticLookups();
        string logFile = Connection.DD("Logfile");
        // Verbosity starts at 1 and is replaced from the setting only when one is given. Levels 4
        // and above produce the progress messages that LogMessageDetails writes throughout Run.
        int verbosity = 1;
        if (!StringUtil.Ot(Connection.DD("Verbosity")))
        {
            verbosity = Connection.LY("Verbosity", 1);
        }
        if (verbosity >= 4)
        {
            this.LogMessageDetails(config, "Listing table columns for " + config.nn("tableName"), logFile);
        }

        // The current field values, both initially true, are passed along with each setting name,
        // and the results replace them. reportDoublesAsDecimal chooses decimal over double for
        // xsd:double schema columns and numeric custom fields. includeParentColumns decides
        // whether child-table columns keep their list prefix and whether parent-table columns
        // appear on child tables at all.
        reportDoublesAsDecimal = Connection.Wz(ProviderConstants2.ReportDoublesAsDecimalSetting, reportDoublesAsDecimal);
        includeParentColumns = Connection.Wz(ProviderConstants2.IncludeParentColumnsOnChildSetting, includeParentColumns);
        // Each ColumnSizes entry that yields exactly two parts around '=' is stored with its first
        // part lowercased. For example, parts Memo and 4000 store key memo with size 4000. Entries
        // with any other part count are dropped. AddSchemaColumns looks sizes up by lowercased
        // column name, so matching ignores case, and these sizes apply only to schema columns, not
        // to custom field columns.
        if (!StringUtil.Ot(Connection.DD(ProviderConstants2.ColumnSizesSetting)))
        {
            string[] sizeEntries = StringUtil.fI(Connection.DD(ProviderConstants2.ColumnSizesSetting), true);
            for (int i = 0; i < sizeEntries.Length; i++)
            {
                string entry = sizeEntries[i];
                string[] pair = StringUtil.XO(entry, true, "=");
                if (pair.Length == 2)
                {
                    columnSizes.J(pair[0].ToLower(), pair[1]);
                }
            }
        }

        // apiVersion keeps ProviderConstants2.ApiVersion unless the connection's version string is
        // longer than five characters and has '_' at index 4. A string shaped like 2019_1 (length
        // 6, '_' at 4) passes the test. apiVersion later decides whether internal custom field
        // names come from the script id (above 2013) or from the internal id.
        string nsVersion = NetSuiteRequest.GetNsVersionFromConnection(Connection);
        if (nsVersion.Length > 5 && nsVersion.IndexOf('_') == 4)
        {
            apiVersion = StringUtil.hF(TextSlicer.l(nsVersion, 0, 4));
        }

        // defaultColumnSize and aggregateColumnSize are taken as read, even when empty.
        // internalIdColumnSize keeps its initial 32 unless the setting is given. All three are
        // strings because they are reported unchanged as columnsize.
        defaultColumnSize = Connection.DD(ProviderConstants2.DefaultColumnSizeSetting);
        if (!StringUtil.Ot(Connection.DD(ProviderConstants2.InternalIdColumnSizeSetting)))
        {
            internalIdColumnSize = Connection.DD(ProviderConstants2.InternalIdColumnSizeSetting);
        }

        // aggregateColumnMode keeps Ignore unless set. In Ignore mode, aggregate columns and the
        // children of aggregate paths are marked hidden.
        aggregateColumnSize = Connection.DD(ProviderConstants2.DefaultAggregateSizeSetting);
        if (!StringUtil.Ot(Connection.DD(ProviderConstants2.AggregateColumnModeSetting)))
        {
            aggregateColumnMode = Connection.DD(ProviderConstants2.AggregateColumnModeSetting);
        }

        // Reference column names default to InternalId and Name and are stored lowercased in
        // referenceColumns. They decide which sub-fields of record references are shown. A
        // RecordRef child whose leaf is not listed is hidden. Custom select fields and the owner,
        // customForm and parent columns of custom records get internalId, externalId, type or name
        // variants only for listed entries. Leaving name out therefore drops the plain name column
        // of custom select fields.
        string[] referenceNames = null;
        if (!StringUtil.Ot(Connection.DD(ProviderConstants2.IncludeReferenceColumnsSetting)))
        {
            referenceNames = StringUtil.fV(Connection.DD(ProviderConstants2.IncludeReferenceColumnsSetting), ',');
        }
        else
        {
            referenceNames = new string[]{"InternalId", "Name"};
        }

        for (int i = 0; i < referenceNames.Length; i++)
        {
            referenceColumns.Add(referenceNames[i].ToLower());
        }

        // ColumnName narrows the schema pass to one column: AddSchemaColumns skips every entry
        // whose name does not match it. Custom fields and the fixed custom record columns are not
        // filtered by it.
        tableName = config.nn("tableName");
        columnName = config.nn("ColumnName");
        // The table name is checked before any metadata lookup, so a missing name raises the
        // ListColumns error without a request being made.
        if (StringUtil.Ot(tableName))
        {
            throw ErrorMessages2.CreateException("ListColumns", "A TableName must be specified to retrieve column information.", new object[0]);
        }

        RecordMetadata metadata = TypeMapper.h((Connection) config.nB("connection"), null, null, tableName, true, true);
        // tableName is replaced by the value from the resolved metadata. Later exact comparisons
        // such as TimeBill or File run on this value, not on the caller's text.
        tableName = metadata.J();
        // A non-empty other:listname marks a child table built over a list inside a parent record.
        // baseTable is then computed with TextSlicer.l over tableName, bounded by its first '_'
        // index, and is used for the key reference and for custom field matching.
        string listName = StringUtil.yh(metadata.go("other:listname"), "");
        string baseTable = tableName;
        if (!StringUtil.Ot(listName))
        {
            baseTable = TextSlicer.l(tableName, 0, tableName.IndexOf('_'));
        }

        config.Pj().Fq(false);
        // Custom tables follow one of two paths. A searchname of GetList gives the four fixed
        // value-list columns. Any other searchname fetches the custom record type definition and
        // builds columns from its header flags and its embedded custom field list.
        bool isCustomTable = StringUtil.yV(metadata.go("other:iscustomtable"), false);
        if (isCustomTable)
        {
            string customSearchName = StringUtil.yh(metadata.go("other:searchname"), "");
            if (customSearchName.Equals("GetList"))
            {
                this.AddCustomValueListColumns();
            }
            else
            {
                if (verbosity >= 4)
                {
                    this.LogMessageDetails(config, "Found that we are working with a custom table. Getting field information for the custom table.", logFile);
                }

                // The Record parameters describe a GetList for one customRecordType, identified by
                // script id and internal id. listnames names the nested lists of its custom field
                // list. Rows come back through AddResult, which is why rows is cleared just before
                // the request.
                Record.qB("scriptid", StringUtil.yh(metadata.go("other:scriptid"), ""));
                Record.qB("internalid", StringUtil.yh(metadata.go("other:internalid"), ""));
                Record.qB("type", "customRecordType");
                Record.qB("basereftype", "CustomizationRef");
                Record.qB("listnames",
                    "customFieldList_customField_filterList,customFieldList_customField_roleAccessList,customFieldList_customField_deptAccessList,customFieldList_customField_subAccessList,customFieldList_customField_translationsList");
                rows.Clear();
                this.ExecuteSync(new GetListRequest(), config, Record, this);
                if (rows.N() > 1)
                {
                    string source = "ListColumns";
                    string message = "Only one table was requested, yet information for multiple tables was returned when searching for {0}";
                    object[] arguments = new object[]{config.nn("tablename")};
                    ErrorMessages2.CreateException(source, message, arguments);
                }

                // AddCustomRecordColumns and AddCustomRecordFields both read rows.C(0), so they
                // rely on the GetList row being first in rows.
                this.AddCustomRecordColumns(metadata.go("other:scriptid"));
                if (verbosity >= 4)
                {
                    this.LogMessageDetails(config, "Adding custom column information for the custom table.", logFile);
                }

                this.AddCustomRecordFields();
            }
        }
        else
        {
            // For advanced transaction and item searches that have a searchtype, recordTypeIndex
            // becomes the position of the table's type in RecordTypeNames or ItemTypeNames. The
            // comparison is case-insensitive on the part of tableName before its first '_', or on
            // the whole name when there is no '_'. The index stays -1 when nothing matches. A
            // value of -1 later means custom field applicability is tested by table name instead
            // of by search type.
            if (!StringUtil.Ot(metadata.go("other:searchname")))
            {
                if ("TransactionSearchAdvanced".Equals(metadata.go("other:searchname")) && !StringUtil.Ot(metadata.go("other:searchtype")))
                {
                    string recordType = tableName;
                    if (recordType.IndexOf('_') > 0)
                    {
                        recordType = TextSlicer.l(recordType, 0, recordType.IndexOf('_'));
                    }

                    for (int i = 0; i < ProviderConstants2.RecordTypeNames.Length; i++)
                    {
                        if (ProviderConstants2.RecordTypeNames[i].ToLower().Equals(recordType.ToLower()))
                        {
                            recordTypeIndex = i;
                            break;
                        }
                    }
                }
                else if ("ItemSearchAdvanced".Equals(metadata.go("other:searchname")) && !StringUtil.Ot(metadata.go("other:searchtype")))
                {
                    string itemType = tableName;
                    if (itemType.IndexOf('_') > 0)
                    {
                        itemType = TextSlicer.l(itemType, 0, itemType.IndexOf('_'));
                    }

                    for (int i = 0; i < ProviderConstants2.ItemTypeNames.Length; i++)
                    {
                        if (ProviderConstants2.ItemTypeNames[i].ToLower().Equals(itemType.ToLower()))
                        {
                            recordTypeIndex = i;
                            break;
                        }
                    }
                }
            }

            // searchPrefix loses a trailing SearchAdvanced, Search or SearchBasic. The cut is made
            // at the first occurrence of that text, found by IndexOf. Only one suffix is removed,
            // a name with none of them stays whole, and an empty searchname gives an empty prefix.
            string searchPrefix = StringUtil.yh(metadata.go("other:searchname"), "");
            if (searchPrefix.EndsWith("SearchAdvanced"))
            {
                searchPrefix = TextSlicer.l(searchPrefix, 0, searchPrefix.IndexOf("SearchAdvanced"));
            }
            else if (searchPrefix.EndsWith("Search"))
            {
                searchPrefix = TextSlicer.l(searchPrefix, 0, searchPrefix.IndexOf("Search"));
            }
            else if (searchPrefix.EndsWith("SearchBasic"))
            {
                searchPrefix = TextSlicer.l(searchPrefix, 0, searchPrefix.IndexOf("SearchBasic"));
            }

            if (verbosity >= 4)
            {
                this.LogMessageDetails(config, "SearchPrefix for the " + tableName + " was found to be " + searchPrefix,
                    logFile);
            }

            // The search name is set on the schema request only when a record or item type index
            // was found.
            if (recordTypeIndex > -1)
            {
                Record.qB("searchname", searchPrefix);
            }

            // schemaFile drives the choice of customization type below, through its urn prefix or
            // a .transactions. segment.
            string schemaFile = StringUtil.yh(metadata.go("other:schemafile"), "");
            // rows is cleared so that the schema rows, delivered through AddResult, start at index
            // 0. schemaRow is the row at index 0 and carries every attribute and element
            // description of the table.
            rows.Clear();
            ((SearchContext) config).aB(new TableRecordProcessor(), Record, this);
            if (rows.N() > 1)
            {
                string source = "ListColumns";
                string message = "Only one table was requested, yet information for multiple tables was returned when searching for {0}";
                object[] arguments = new object[]{config.nn("tablename")};
                ErrorMessages2.CreateException(source, message, arguments);
            }

            SearchRow schemaRow = rows.C(0);
            string customizationType = "";
            // Overrides are loaded before either AddSchemaColumns call, because both calls look up
            // each column's path in columnOverrides.
            this.LoadColumnOverrides(tableName, StringUtil.yh(metadata.go("other:searchname"), ""));
            if (verbosity >= 4)
            {
                this.LogMessageDetails(config, "Reporting attribute columns for the table.", logFile);
            }

            // Attributes are processed before elements. Each call keeps its own list-prefix,
            // reference and aggregate tracking, so a list or reference declared in one kind does
            // not hide or skip entries of the other kind.
            this.AddSchemaColumns(schemaRow, "attribute", baseTable, listName);
            if (!StringUtil.Ot(metadata.go("other:listname")))
            {
                // Child tables get an extra ListId key column of size 250 with an empty criteria
                // type. It is not nullable (IsVisible false) and is added directly to
                // primaryColumns without sorting, so it follows the key columns already there.
                ColumnSettings listIdColumn = this.CreateColumn("ListId", "");
                listIdColumn.Mode = "250";
                listIdColumn.Value = "";
                listIdColumn.IsRequired = true;
                listIdColumn.IsVisible = false;
                this.primaryColumns.Add(listIdColumn);
            }

            if (verbosity >= 4)
            {
                this.LogMessageDetails(config, "Reporting element columns for the table.", logFile);
            }

            this.AddSchemaColumns(schemaRow, "element", baseTable, listName);
            // normalize starts from the Normalizeschema setting and is forced on when parent
            // columns are excluded. It matters only for child tables: when it is on, the parent
            // table's own custom fields are left out, because the base custom field step below
            // runs only when normalize is off or there is no listName.
            bool normalize = Connection.Wz("Normalizeschema", false);
            if (!normalize && !includeParentColumns)
            {
                normalize = true;
            }

            // Custom field columns are gathered when IncludeCustomFieldColumns is on (true is
            // passed with the setting name) or when a CustomFieldPermissions setting is present.
            // That setting also limits which customization types may be loaded.
            if (Connection.Wz(ProviderConstants2.IncludeCustomFieldColumnsSetting, true) || !StringUtil.Ot(Connection.DD(ProviderConstants2.CustomFieldPermissionsSetting)))
            {
                ItemList<string> permittedTypes = null;
                if (!StringUtil.Ot(Connection.DD(ProviderConstants2.CustomFieldPermissionsSetting)))
                {
                    permittedTypes = this.ParsePermissionTypes(Connection.DD(ProviderConstants2.CustomFieldPermissionsSetting));
                }

                // The first matching test picks the customization type. Other record types are
                // matched by table name, TimeBill and InventoryNumber by exact name, transactions
                // and items by search kind or schema file, and the rest by the accounting, entity
                // and CRM urn prefixes. A table that matches none keeps an empty type and gets no
                // base custom fields.
                if (!normalize || StringUtil.Ot(listName))
                {
                    if (IsOtherRecordType(tableName))
                    {
                        customizationType = "otherCustomField";
                    }
                    else if (tableName.Equals("TimeBill"))
                    {
                        customizationType = "transactionColumnCustomField";
                    }
                    else if (tableName.Equals("InventoryNumber"))
                    {
                        customizationType = "itemNumberCustomField";
                    }
                    else if ((recordTypeIndex > -1 && "TransactionSearchAdvanced".Equals(metadata.go("other:searchname"))) ||
                             schemaFile.Contains(".transactions."))
                    {
                        customizationType = "transactionBodyCustomField";
                    }
                    else if (recordTypeIndex > -1 && "ItemSearchAdvanced".Equals(metadata.go("other:searchname")))
                    {
                        customizationType = "itemCustomField";
                    }
                    else if (schemaFile.StartsWith("urn:accounting"))
                    {
                        customizationType = "otherCustomField";
                    }
                    else if (schemaFile.StartsWith("urn:employees") || schemaFile.StartsWith("urn:relationships") ||
                             schemaFile.StartsWith("urn:website"))
                    {
                        customizationType = "entityCustomField";
                    }
                    else if (schemaFile.StartsWith("urn:scheduling") || schemaFile.StartsWith("urn:messages") ||
                             schemaFile.StartsWith("urn:support"))
                    {
                        customizationType = "crmCustomField";
                    }

                    // A type missing from the permitted list is cleared, which skips the custom
                    // field step. A null list means no restriction.
                    if (permittedTypes != null && !permittedTypes.Contains(customizationType))
                    {
                        customizationType = "";
                    }

                    if (!customizationType.Equals(""))
                    {
                        if (verbosity >= 4)
                        {
                            this.LogMessageDetails(config, "Reporting custom field columns for the table with customization type " + customizationType,
                                logFile);
                        }

                        // The cache is read here without taking cacheLock. On a miss,
                        // LoadCustomizations repeats the lookup under the lock before fetching, so
                        // concurrent misses for one account and type lead to a single fetch,
                        // unless an HTTP test file setting is present.
                        if (customizationCache.ContainsKey(Connection.DD(ProviderConstants2.AccountIdSetting)) && customizationCache.w(Connection.DD(ProviderConstants2.AccountIdSetting)).Index.ContainsKey(customizationType))
                        {
                            rows = customizationCache.w(Connection.DD(ProviderConstants2.AccountIdSetting)).Index.w(customizationType);
                        }
                        else
                        {
                            this.LoadCustomizations(customizationType);
                        }

                        this.AddCustomFields(baseTable, customizationType);
                    }
                }

                // For item, expense and line lists whose element pass found a custom field list,
                // transaction column custom fields are added with the list name as prefix. Their
                // label, reported as other:customfieldlistname, is
                // listName_customFieldListAggregate. The permitted-type check applies in this
                // branch. The address book branch has no such check and always loads other custom
                // fields matched against the Address table.
                if (hasCustomFieldList && ("itemList".Equals(listName) || "expenseList".Equals(listName) || "lineList".Equals(listName)))
                {
                    if (permittedTypes == null || permittedTypes.Contains("transactionColumnCustomField"))
                    {
                        customizationType = "transactionColumnCustomField";
                        this.LoadCustomizations(customizationType);
                        this.AddCustomFields(baseTable, customizationType, listName, listName + "_customFieldListAggregate");
                    }
                }
                else if (hasCustomFieldList && "addressbookList".Equals(listName))
                {
                    customizationType = "otherCustomField";
                    this.LoadCustomizations(customizationType);
                    this.AddCustomFields("Address", customizationType, listName, listName + "_addressbookAddress_customFieldListAggregate");
                }
            }
        }

        // Primary columns are reported before the others, so key columns lead the output. Within
        // otherColumns the order is the name order kept by InsertSorted.
        if (verbosity >= 4)
        {
            this.LogMessageDetails(config, "Reporting primary columns for the table.", logFile);
        }

        this.ReportColumns(this.primaryColumns, tableName);
        if (verbosity >= 4)
        {
            this.LogMessageDetails(config, "Reporting other columns for the table.", logFile);
        }

        this.ReportColumns(this.otherColumns, tableName);
        if (verbosity >= 4)
        {
            this.LogMessageDetails(config, "Finished processing metadata for the table " + tableName, logFile);
        }
    }

    /// <summary>
    /// Maps each display name in the CustomFieldPermissions setting to the customization type
    /// string used by Run. Two spellings are accepted per type; for example, Entity Fields and
    /// Custom Entity Fields both become entityCustomField. Each entry is trimmed and compared
    /// through StringUtil.yW. An entry that matches no display name is left in the array unchanged.
    /// The array is then converted by SJ into the list that Run tests with Contains.
    /// </summary>
    private ItemList<string> ParsePermissionTypes(string permissions)
    {
        string[] types = StringUtil.fI(permissions, true);
        for (int i = 0; i < types.Length; i++)
        {
            string type = types[i].Trim();
            if (StringUtil.yW("CRM Fields", type) || StringUtil.yW("Custom Event Fields", type))
            {
                types[i] = "crmCustomField";
                continue;
            }

            if (StringUtil.yW("Entity Fields", type) || StringUtil.yW("Custom Entity Fields", type))
            {
                types[i] = "entityCustomField";
                continue;
            }

            if (StringUtil.yW("Item Fields", type) || StringUtil.yW("Custom Item Fields", type))
            {
                types[i] = "itemCustomField";
                continue;
            }

            if (StringUtil.yW("Other Record Fields", type) || StringUtil.yW("Other Custom Fields", type))
            {
                types[i] = "otherCustomField";
                continue;
            }

            if (StringUtil.yW("Transaction Body Fields", type) || StringUtil.yW("Custom Body Fields", type))
            {
                types[i] = "transactionBodyCustomField";
                continue;
            }

            if (StringUtil.yW("Transaction Line Fields", type) || StringUtil.yW("Custom Column Fields", type))
            {
                types[i] = "transactionColumnCustomField";
                continue;
            }

            if (StringUtil.yW("Item Number Fields", type))
            {
                types[i] = "itemNumberCustomField";
                continue;
            }
        }

        return StringUtil.SJ(types);
    }

    /// <summary>
    /// Fills rows with the custom field definitions of one customization type. Without HTTP test
    /// file settings, results are cached per account id in customizationCache, where each account's
    /// RecordIndex maps a type to its row list. The lookup, the fetch and the store all happen
    /// under cacheLock, so instances share one fetch per account and type. With either test file
    /// setting present, the cache is bypassed and every call fetches again.
    /// </summary>
    private void LoadCustomizations(string customizationType)
    {
        if (StringUtil.Ot(Connection.DD("GenerateHTTPTestFile")) && StringUtil.Ot(Connection.DD("HTTPTestFile")))
        {
            // rows gets a fresh list before the fetch, so the list stored in the cache holds only
            // this type's rows. Afterwards rows refers to that cached list, which later lookups
            // for the same account and type hand back.
            rows = new ItemList2<SearchRow>();
            lock (cacheLock)
            {
                if (customizationCache.ContainsKey(Connection.DD(ProviderConstants2.AccountIdSetting)) && customizationCache.w(Connection.DD(ProviderConstants2.AccountIdSetting)).Index.ContainsKey(customizationType))
                {
                    rows = customizationCache.w(Connection.DD(ProviderConstants2.AccountIdSetting)).Index.w(customizationType);
                    return;
                }

                RecordIndex accountIndex = null;
                if (!customizationCache.ContainsKey(Connection.DD(ProviderConstants2.AccountIdSetting)))
                {
                    accountIndex = new RecordIndex();
                    customizationCache.J(Connection.DD(ProviderConstants2.AccountIdSetting), accountIndex);
                }
                else
                {
                    accountIndex = customizationCache.w(Connection.DD(ProviderConstants2.AccountIdSetting));
                }

                if (!accountIndex.Index.ContainsKey(customizationType))
                {
                    // The request names the type and sends includeinactives as false. The rows
                    // delivered through AddResult during ExecuteSync are the list stored under the
                    // type on the next line.
                    Record.qB("customizationtype", customizationType);
                    Record.qB("includeinactives", "false");
                    this.ExecuteSync(new GetCustomizationsRequest(), context, Record, this);
                    accountIndex.Index.J(customizationType, rows);
                    return;
                }

                rows = accountIndex.Index.w(customizationType);
            }
        }
        else
        {
            // In test file mode each call fetches into a new list and stores nothing in the cache.
            rows = new ItemList2<SearchRow>();
            Record.qB("customizationtype", customizationType);
            Record.qB("includeinactives", "false");
            this.ExecuteSync(new GetCustomizationsRequest(), context, Record, this);
        }
    }

    /// <summary>
    /// Fills defaultOverrideIndex from DefaultOverrides, keyed by the first entry of each row. It
    /// also fills otherRecordTypeIds from OtherRecordTypes, taken as name/id pairs. The same u() ==
    /// 0 test runs before and inside lookupLock, so the fill runs only when the test still holds
    /// once the lock is taken.
    /// </summary>
    private static void EnsureStaticLookups()
    {
        if (defaultOverrideIndex.u() == 0)
        {
            lock (lookupLock)
            {
                if (defaultOverrideIndex.u() == 0)
                {
                    for (int i = 0; i < DefaultOverrides.Length; i++)
                    {
                        defaultOverrideIndex.J(DefaultOverrides[i][0], DefaultOverrides[i]);
                    }

                    for (int i = 0; i < OtherRecordTypes.Length; i += 2)
                    {
                        otherRecordTypeIds.J(OtherRecordTypes[i], OtherRecordTypes[i + 1]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sink callback for the requests started in Run and LoadCustomizations, which pass this
    /// instance. Each delivered row is appended to whatever list rows refers to at that moment, so
    /// callers clear or replace rows before starting a request.
    /// </summary>
    public void AddResult(SearchRow row)
    {
        rows.Add(row);
    }

    /// <summary>
    /// Drops every cached customization type for one account, so the next LoadCustomizations for
    /// that account fetches again. It uses the same cacheLock as LoadCustomizations, so it cannot
    /// interleave with a fetch being stored.
    /// </summary>
    public static void RemoveCachedTable(string accountId)
    {
        lock (cacheLock)
        {
            if (customizationCache.ContainsKey(accountId))
            {
                customizationCache.O(accountId);
            }
        }
    }

    /// <summary>
    /// Turns the attribute or element descriptions of the schema row into columns. For each index,
    /// values are read through qX with keys made of kind plus a suffix such as type, values,
    /// onlist, containslist or criteriatype. Entries pass through filters in turn: ColumnName, list
    /// membership, nested list members, complex types without values, and parent columns on child
    /// tables. Survivors get a reported type, size and search metadata, then overrides. Keys go to
    /// primaryColumns and the rest to otherColumns, both through InsertSorted.
    /// </summary>
    private void AddSchemaColumns(SearchRow schema, string kind, string baseTable, string listName)
    {
        // These three lists live for one call. listPrefixes holds the names of list-bearing
        // entries already seen, referenceParents the paths of RecordRef entries, and
        // aggregateParents the paths turned into aggregate columns. Because they grow in index
        // order, an entry is affected only by a parent that appears before it.
        ItemList2<string> listPrefixes = new ItemList2<string>();
        ItemList2<string> referenceParents = new ItemList2<string>();
        ItemList2<string> aggregateParents = new ItemList2<string>();
        for (int index = 0; index < schema.FD(kind); index++)
        {
            bool isKey = false;
            string name = schema.qX(kind, index);
            string path = name;
            bool hidden = false;
            // A dotted path marks a sub-field. A child whose parent path is an earlier RecordRef
            // is hidden unless its leaf, lowercased, is in referenceColumns. In Ignore mode,
            // children of aggregate parents are hidden as well. Dots then become underscores, so
            // owner.internalId turns into the name owner_internalId while path keeps the dotted
            // form.
            if (name.IndexOf('.') > 0)
            {
                string leaf = TextSlicer.cD(name, name.LastIndexOf('.') + 1);
                string parent = TextSlicer.l(name, 0, name.LastIndexOf('.'));
                if (referenceParents.Contains(parent) && !this.referenceColumns.Contains(leaf.ToLower()))
                {
                    hidden = true;
                }
                else if (TextSlicer.cm(this.aggregateColumnMode, "Ignore") && aggregateParents.Contains(parent))
                {
                    hidden = true;
                }

                name = name.Replace(".", "_");
            }

            // Commas separate nested list levels and get the same RecordRef check, but no
            // aggregate check. After Replace, a path such as itemList,item,amount becomes the name
            // itemList_item_amount.
            if (name.IndexOf(',') > 0)
            {
                string leaf = TextSlicer.cD(name, name.LastIndexOf(',') + 1);
                string parent = TextSlicer.l(name, 0, name.LastIndexOf(','));
                if (referenceParents.Contains(parent) && !this.referenceColumns.Contains(leaf.ToLower()))
                {
                    hidden = true;
                }

                name = name.Replace(",", "_");
            }

            // On a child table, a path that starts with listName plus ',' and ends with
            // customFieldList sets hasCustomFieldList when the custom field list sits exactly two
            // levels below the list. For itemList,item,customFieldList, firstComma is 8,
            // secondComma is 4 and remainder is read from index 14, where customFieldList begins.
            // The address book instead matches the deeper addressbookAddress,customFieldList.
            if (!StringUtil.Ot(listName) && path.StartsWith(listName + ",") && path.EndsWith("customFieldList"))
            {
                int firstComma = path.IndexOf(',');
                int secondComma = TextSlicer.cD(path, firstComma + 1).IndexOf(',');
                string remainder = TextSlicer.cD(path, firstComma + secondComma + 2);
                if (secondComma > -1 && remainder.IndexOf(',') == -1)
                {
                    this.hasCustomFieldList = true;
                }
                else if (remainder.Equals("addressbookAddress,customFieldList"))
                {
                    this.hasCustomFieldList = true;
                }
            }

            string type = schema.qX(kind + "type", index);
            string internalType = type;
            string values = schema.qX(kind + "values", index);
            string reference = "";
            // Any name that cm matches to internalid becomes a key. On child tables it also
            // references baseTable plus .InternalId; for baseTable Customer that is
            // Customer.InternalId.
            if (TextSlicer.cm(name, "internalid"))
            {
                isKey = true;
                if (!StringUtil.Ot(listName))
                {
                    reference = baseTable + ".InternalId";
                }
            }

            // RecordRef paths are recorded so that their later sub-fields can be hidden by the
            // checks above.
            if (type.Equals("platformCore:RecordRef"))
            {
                referenceParents.Add(path);
            }

            bool containsList = StringUtil.yV(schema.qX(kind + "containslist", index), false);
            // With a ColumnName given, every other entry is skipped here. The skip comes after the
            // RecordRef bookkeeping, so a requested child of a reference still finds its parent
            // path recorded.
            if (!StringUtil.Ot(this.columnName) && !TextSlicer.cm(name, this.columnName))
            {
                continue;
            }

            bool onList = StringUtil.yV(schema.qX(kind + "onlist", index), false);
            // An entry flagged onlist is accepted only if it holds a list itself, or if the table
            // is a child table and the name starts with listName. On child tables, an entry named
            // exactly listName is rejected, so the list container never becomes a column of its
            // own child table.
            bool accepted = (!onList || containsList || !StringUtil.Ot(listName) && name.StartsWith(listName)) &&
                            (StringUtil.Ot(listName) || !listName.Equals(name));
            if (!accepted)
            {
                continue;
            }

            // An onlist entry whose name extends an earlier list name is a member of that list;
            // only the first matching prefix counts. Plain members are skipped unless an earlier
            // check already hid them. Members that are lists themselves are marked hidden and
            // kept.
            bool underList = false;
            if (onList)
            {
                for (int i = 0; i < listPrefixes.N(); i++)
                {
                    string prefix = listPrefixes.C(i);
                    if (name.Length > prefix.Length && name.StartsWith(prefix))
                    {
                        underList = true;
                        if (containsList)
                        {
                            hidden = true;
                        }

                        break;
                    }
                }
            }

            if (underList && !hidden)
            {
                continue;
            }

            // An entry with no enumerated values and a non-xsd type is complex. If it holds a
            // list, it becomes an aggregate column: its name gets the search suffix, its internal
            // type becomes aggregate, its path goes into aggregateParents, and in Ignore mode it
            // is hidden. On child tables, only names under listName_ become list prefixes. Any
            // other complex type is skipped unless it is already hidden.
            if (StringUtil.Ot(values) && type.IndexOf("xsd:") != 0)
            {
                if (containsList)
                {
                    if (StringUtil.Ot(listName) || name.StartsWith(listName + "_"))
                    {
                        listPrefixes.Add(name);
                    }

                    name += this.GetSearchSuffix();
                    internalType = "aggregate";
                    if (TextSlicer.cm(this.aggregateColumnMode, "Ignore"))
                    {
                        hidden = true;
                    }

                    aggregateParents.Add(path);
                }
                else if (!hidden)
                {
                    continue;
                }
            }

            // When parent columns are excluded, a child table keeps only its keys and the names
            // under listName_.
            if (!this.includeParentColumns && !isKey && !name.StartsWith(listName + "_") && !StringUtil.Ot(listName))
            {
                continue;
            }

            // normalized, reported as normalized, is false on a child table for parent-table
            // columns other than keys and lastModifiedDate. On top-level tables it stays true.
            bool normalized = true;
            if (!StringUtil.Ot(listName) && !name.StartsWith(listName + "_") && !isKey && !name.Equals("lastModifiedDate"))
            {
                normalized = false;
            }

            // Names under listName_ are rebuilt from that prefix and the rest, with the rest
            // shortened past its first '_' when it has one. When parent columns are excluded, a
            // second TextSlicer.l call starting at listName.Length + 1 replaces the name. A name
            // that yW matches to replaceAll is skipped. Surviving names are reported with
            // other:islist true.
            bool isListColumn = false;
            if (!StringUtil.Ot(listName) && name.StartsWith(listName + "_"))
            {
                string rest = TextSlicer.cD(name, listName.Length + 1);
                if (rest.IndexOf('_') > 0)
                {
                    rest = TextSlicer.cD(rest, rest.IndexOf('_') + 1);
                }

                name = TextSlicer.l(name, 0, listName.Length + 1) + rest;
                if (!this.includeParentColumns)
                {
                    name = TextSlicer.l(name, listName.Length + 1, name.Length);
                }

                if (StringUtil.yW(name, "replaceAll"))
                {
                    continue;
                }

                isListColumn = true;
            }

            // Schema types are lowercased before matching, so xsd:dateTime meets the xsd:datetime
            // test. Dates and date-times map to datetime, xsd:long to long, xsd:int to int,
            // xsd:boolean to boolean, and xsd:double to decimal or double. Everything else,
            // including enumerations and aggregates, maps to string.
            type = type.ToLower();
            if (type.Equals("xsd:date") || type.Equals("xsd:datetime"))
            {
                type = "datetime";
            }
            else if (type.Equals("xsd:long"))
            {
                type = "long";
            }
            else if (type.Equals("xsd:double"))
            {
                type = this.reportDoublesAsDecimal ? "decimal" : "double";
            }
            else if (type.Equals("xsd:boolean"))
            {
                type = "boolean";
            }
            else if (type.Equals("xsd:int"))
            {
                type = "int";
            }
            else
            {
                type = "string";
            }

            // ColumnSettings property names do not match the keys ReportColumns writes them under;
            // for example, hidden is stored in IsSelected and the list flag in IsHidden.
            // ReportColumns shows the full mapping.
            ColumnSettings column = new ColumnSettings();
            column.Reference = reference;
            column.IsActive = normalized;
            column.IsSelected = hidden;
            column.Parent = path;
            column.FieldType = internalType;
            column.Value = schema.qX(kind + "criteriatype", index);
            column.IsHidden = isListColumn;
            // A criteria type longer than six characters yields a select hint: searchcolumn
            // followed by Substring(6) of it, so SearchStringField gives searchcolumnStringField.
            // For nested paths, a non-empty criteria column name is extended with the part of path
            // from its first ',', or from its first '.' when there is no comma.
            if (column.Value.Length > 6)
            {
                column.Hint = "searchcolumn" + schema.qX(kind + "criteriatype", index).Substring(6);
                if (path.IndexOf(',') > -1 || path.IndexOf('.') > -1)
                {
                    column.Alias = schema.qX(kind + "criteriacolumnname", index);
                    if (!StringUtil.Ot(column.Alias))
                    {
                        column.Alias += path.IndexOf(',') > -1 ? TextSlicer.cD(path, path.IndexOf(',')) : TextSlicer.cD(path, path.IndexOf('.'));
                    }
                }
                else
                {
                    column.Alias = schema.qX(kind + "criteriacolumnname", index);
                }
            }

            column.Id = type;
            if (column.Id.Equals("double") && this.reportDoublesAsDecimal)
            {
                column.Id = "decimal";
            }

            column.Name = name;
            column.Kind = schema.qX(kind + "searchcolumn", index);
            column.IsRequired = isKey;
            // A string column takes its size from the first rule that applies. The order is: a
            // ColumnSizes entry for the lowercased name; the internal id size for internalid or
            // *_internalid names; the aggregate size for aggregates; the default size; 5000 for
            // aggregates; 2000 for the long text fields of IsLongTextField, checked by path;
            // otherwise 250. With no size settings, internalId gets 32 from the field's initial
            // value and memo gets 2000.
            if (type.Equals("string"))
            {
                string lowerName = column.Name.ToLower();
                if (this.columnSizes.ContainsKey(lowerName))
                {
                    column.Mode = columnSizes.w(lowerName);
                }
                else if (!StringUtil.Ot(this.internalIdColumnSize) && (lowerName.Equals("internalid") || lowerName.EndsWith("_internalid")))
                {
                    column.Mode = this.internalIdColumnSize;
                }
                else if (!StringUtil.Ot(this.aggregateColumnSize) && internalType.Equals("aggregate"))
                {
                    column.Mode = this.aggregateColumnSize;
                }
                else if (type.Equals("string") && !StringUtil.Ot(this.defaultColumnSize))
                {
                    column.Mode = this.defaultColumnSize;
                }
                else if (internalType.Equals("aggregate"))
                {
                    column.Mode = "5000";
                }
                else
                {
                    column.Mode = this.IsLongTextField(column.Parent) ? "2000" : "250";
                }
            }

            column.Extra = values;
            // maxoccurs is read through Fa with no index, unlike the per-index values. It is
            // reported as other:maxoccurance.
            column.Origin = StringUtil.Ot(schema.Fa("maxoccurs")) ? "" : schema.Fa("maxoccurs");
            // IsVisible is what ReportColumns emits as isnullable. A column is nullable when yU of
            // its elementminoccurs value, with 0 passed alongside, returns 0 and the column is not
            // a key. The elementminoccurs key is used for attribute entries too.
            column.IsVisible = StringUtil.yU(schema.qX("elementminoccurs", index), 0) == 0 && !column.IsRequired;
            column.IsReadOnly = false;
            // A table-specific override for the column's path fills Alias, Kind, Value and Hint
            // only where Ot reports the column's own value as empty. Without a table-specific
            // entry, the shared DefaultOverrides row for that path is applied the same way.
            if (columnOverrides.ContainsKey(column.Parent))
            {
                ColumnSettings columnOverride = columnOverrides.w(column.Parent);
                if (StringUtil.Ot(column.Alias))
                {
                    column.Alias = columnOverride.Alias;
                }

                if (StringUtil.Ot(column.Kind))
                {
                    column.Kind = columnOverride.Kind;
                }

                if (StringUtil.Ot(column.Value))
                {
                    column.Value = columnOverride.Value;
                }

                if (StringUtil.Ot(column.Hint))
                {
                    column.Hint = columnOverride.Hint;
                }
            }
            else
            {
                this.ApplyDefaultOverrides(column);
            }

            // Keys go to primaryColumns and all other columns to otherColumns, each list kept in
            // name order.
            if (column.IsRequired)
            {
                this.InsertSorted(this.primaryColumns, column);
            }
            else
            {
                this.InsertSorted(this.otherColumns, column);
            }
        }
    }

    /// <summary>
    /// Builds the fixed layout of a custom value list: valueId as the key in primaryColumns, plus
    /// value, isInactive and Abbreviation in otherColumns. Parent paths use the
    /// customValueList,customValue,field form, and valueId is reported as int for both type and
    /// internal type.
    /// </summary>
    private void AddCustomValueListColumns()
    {
        ColumnSettings valueIdColumn = this.CreateColumn("valueId", "valueId");
        valueIdColumn.Id = "long";
        valueIdColumn.FieldType = "long";
        valueIdColumn.Id = "int";
        valueIdColumn.FieldType = "int";
        valueIdColumn.Parent = "customValueList,customValue,valueId";
        valueIdColumn.IsRequired = true;
        this.primaryColumns.Add(valueIdColumn);
        ColumnSettings valueColumn = this.CreateColumn("value", "value");
        valueColumn.Id = "string";
        valueColumn.FieldType = "string";
        valueColumn.Parent = "customValueList,customValue,value";
        this.InsertSorted(this.otherColumns, valueColumn);
        ColumnSettings inactiveColumn = this.CreateColumn("isInactive", "isinactive");
        inactiveColumn.Id = "boolean";
        inactiveColumn.FieldType = "boolean";
        inactiveColumn.Parent = "customValueList,customValue,isInactive";
        this.InsertSorted(this.otherColumns, inactiveColumn);
        ColumnSettings abbreviationColumn = this.CreateColumn("Abbreviation", "abbreviation");
        abbreviationColumn.Id = "string";
        abbreviationColumn.FieldType = "string";
        abbreviationColumn.Parent = "customValueList,customValue,abbreviation";
        this.InsertSorted(this.otherColumns, abbreviationColumn);
    }

    /// <summary>
    /// Called with the column's path, so only top-level fields with exactly these names get size
    /// 2000. A nested path ending in memo, such as a list member, does not match.
    /// </summary>
    private bool IsLongTextField(string field)
    {
        bool result = false;
        if (field.Equals("memo") || field.Equals("note") || field.Equals("comments") || field.Equals("message") ||
            field.Equals("newSolutionFromMsg") || field.Equals("escalationMessage") || field.Equals("incomingMessage") ||
            field.Equals("outgoingMessage") || field.Equals("searchSolution"))
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Base-table variant with no list name and no label, so names get no prefix and are not
    /// flagged as list columns.
    /// </summary>
    private void AddCustomFields(string table, string customizationType)
    {
        this.AddCustomFields(table, customizationType, "", "");
    }

    /// <summary>
    /// Adds the custom field definitions held in rows that apply to table. Applicability is decided
    /// per definition row. Some tables and types accept every field. Otherwise a flag on the
    /// definition is tested, named from a type prefix plus the search type, record type or table
    /// name. Other custom fields match by record type id or record type name instead, and a few
    /// tables fall back to an AppliesTo flag. Accepted fields are named, optionally prefixed with
    /// the list name, and handed to AddCustomFieldColumn.
    /// </summary>
    private void AddCustomFields(string table, string customizationType, string listName, string listLabel)
    {
        string appliesToField = "";
        string recordTypeId = "";
        bool includeAll = false;
        // Only the first matching rule of this else-if chain applies. CustomTransaction and
        // InventoryNumber accept all fields, several tables set a fallback AppliesTo flag, and
        // TimeBill is renamed Time for the flag lookup. ResourceAllocation, or any item custom
        // field type on a table not matched earlier, also accepts all fields.
        if (table.Equals("CustomTransaction") || StringUtil.yW(table, "InventoryNumber"))
        {
            includeAll = true;
        }
        else if (TextSlicer.cm(table, "SupportCase"))
        {
            appliesToField = "AppliesToCase";
        }
        else if (TextSlicer.cm(table, "ManufacturingOperationTask"))
        {
            appliesToField = "AppliesToMfgProjectTask";
        }
        else if (TextSlicer.cm(table, "CalendarEvent"))
        {
            appliesToField = "AppliesToEvent";
        }
        else if (TextSlicer.cm(table, "Job"))
        {
            appliesToField = "AppliesToProject";
        }
        else if (TextSlicer.cm(table, "TimeBill"))
        {
            table = "Time";
        }
        else if (TextSlicer.cm(table, "ResourceAllocation") || customizationType.Equals("itemCustomField"))
        {
            includeAll = true;
        }

        // The prefix builds the flag name. For an entity custom field on Customer with no record
        // type index, the flag read is appliesToCustomer. For a transaction column field on
        // TimeBill it is colTime. Other custom fields use no prefix; for tables listed in
        // OtherRecordTypes they use the record type id instead.
        string prefix = "";
        if (customizationType.Equals("otherCustomField") && otherRecordTypeIds.ContainsKey(table))
        {
            recordTypeId = otherRecordTypeIds.w(table);
        }
        else if (customizationType.Equals("transactionBodyCustomField"))
        {
            prefix = "body";
        }
        else if (customizationType.Equals("transactionColumnCustomField"))
        {
            prefix = "col";
        }
        else if (customizationType.Equals("otherCustomField"))
        {
            prefix = "";
        }
        else if (customizationType.Equals("entityCustomField") || customizationType.Equals("crmCustomField") || customizationType.Equals("itemCustomField"))
        {
            prefix = "appliesTo";
        }

        // On an expense list, a field whose prefix plus expense flag is set applies regardless of
        // record type; for transaction column fields that flag is colexpense.
        bool isExpenseList = "expenseList".Equals(listName);
        bool useSimpleNames = false;
        useSimpleNames = Connection.Wz(ProviderConstants2.UseSimpleNamesSetting, useSimpleNames);
        bool useInternalNames = Connection.Wz(ProviderConstants2.UseInternalNamesForCustomizationsSetting, false);
        for (int i = 0; i < rows.N(); i++)
        {
            SearchRow field = rows.C(i);
            bool applies = includeAll;
            if (!applies)
            {
                if (!StringUtil.Ot(prefix))
                {
                    if (isExpenseList && StringUtil.yV(field.Fa(prefix + "expense"), false))
                    {
                        applies = true;
                    }
                    else if (this.recordTypeIndex > -1)
                    {
                        if (customizationType.Equals("transactionBodyCustomField"))
                        {
                            // Transaction body fields are matched through SearchTypeNames at
                            // recordTypeIndex. All other prefixed types use RecordTypeSearchNames
                            // at the same index.
                            applies = StringUtil.yV(field.Fa(prefix + ProviderConstants2.SearchTypeNames[this.recordTypeIndex]), false);
                        }
                        else
                        {
                            applies = StringUtil.yV(field.Fa(prefix + ProviderConstants2.RecordTypeSearchNames[this.recordTypeIndex]), false);
                        }
                    }
                    else
                    {
                        applies = StringUtil.yV(field.Fa(prefix + table), false);
                    }
                }
                else if (!StringUtil.Ot(recordTypeId) && recordTypeId.Equals(field.Fa("rectype_internalid")))
                {
                    applies = true;
                }
                else if (!StringUtil.Ot(field.Fa("rectype_name")))
                {
                    applies = TextSlicer.cm(table, field.Fa("rectype_name").Replace(" ", ""));
                }

                // The appliesToField flag is consulted only after every other test has failed, and
                // only for the tables given one above.
                if (!applies && !StringUtil.Ot(appliesToField))
                {
                    applies = StringUtil.yV(field.Fa(appliesToField), false);
                }
            }

            if (!applies)
            {
                continue;
            }

            // For custom segment fields, Scope keeps the full script id and is reported as
            // other:origscriptid. List is then replaced by TextSlicer.cD from the index just after
            // the underscore of _cseg.
            bool isSegment = !StringUtil.Ot(field.Fa("customsegment_internalid"));
            ColumnSettings column = new ColumnSettings();
            column.Join = field.Fa("searchrow_internalid");
            column.List = field.Fa("scriptid");
            column.Parent = field.Fa("searchrow_internalid");
            column.Label = listLabel;
            if (isSegment && column.List.IndexOf("_cseg") > -1)
            {
                string scriptId = column.Scope = column.List;
                column.List = TextSlicer.cD(scriptId, scriptId.IndexOf("_cseg") + 1);
            }

            // With internal names requested, the name comes from the script id when apiVersion is
            // above 2013 and from the internal id otherwise, passed through Oa in both cases; by
            // default the label is used. Child-table fields are prefixed with listName_ and
            // flagged as list columns. UseSimpleNames applies Ol last.
            if (useInternalNames)
            {
                if (apiVersion > 2013d)
                {
                    column.Name = StringUtil.Oa(column.List);
                }
                else
                {
                    column.Name = StringUtil.Oa(column.Join);
                }
            }
            else
            {
                column.Name = StringUtil.Oa(field.Fa("label"));
            }

            if (!StringUtil.Ot(listName))
            {
                column.Name = listName + "_" + column.Name;
                column.IsHidden = true;
            }

            if (useSimpleNames)
            {
                column.Name = StringUtil.Ol(column.Name);
            }

            // fieldtype decides the reported type, the search classes and the size in
            // AddCustomFieldColumn.
            column.FieldType = field.Fa("fieldtype");
            this.AddCustomFieldColumn(column);
        }
    }

    /// <summary>
    /// Reads the custom field list embedded in the custom record type definition, the row at index
    /// 0 of rows. Its fields are stored as parallel indexed values under
    /// customfieldlist_customfield_ keys, and the count comes from the internalid key. Naming
    /// follows AddCustomFields, except that labels are used without Oa and there is no list prefix.
    /// </summary>
    private void AddCustomRecordFields()
    {
        bool useSimpleNames = false;
        useSimpleNames = Connection.Wz(ProviderConstants2.UseSimpleNamesSetting, false);
        bool useInternalNames = Connection.Wz(ProviderConstants2.UseInternalNamesForCustomizationsSetting, false);
        SearchRow record = rows.C(0);
        int fieldCount = record.FD("customfieldlist_customfield_internalid");
        for (int i = 0; i < fieldCount; i++)
        {
            ColumnSettings column = new ColumnSettings();
            column.List = record.qX("customfieldlist_customfield_scriptid", i);
            // Parent and Join both hold the internal id. AddCustomFieldColumn later copies Parent
            // into Kind and Alias, so search columns and criteria also refer to the internal id.
            column.Parent = column.Join = record.qX("customfieldlist_customfield_internalid", i);
            if (useInternalNames)
            {
                if (apiVersion > 2013d)
                {
                    column.Name = StringUtil.Oa(column.List);
                }
                else
                {
                    column.Name = StringUtil.Oa(column.Join);
                }
            }
            else
            {
                column.Name = record.qX("customfieldlist_customfield_label", i);
            }

            if (useSimpleNames)
            {
                column.Name = StringUtil.Ol(column.Name);
            }

            column.FieldType = record.qX("customfieldlist_customfield_fieldtype", i);
            this.AddCustomFieldColumn(column);
        }
    }

    /// <summary>
    /// Completes a custom field column from its NetSuite field type and inserts it into
    /// otherColumns. The name is first made unique against otherColumns. Every custom column is
    /// flagged IsDisabled (reported as other:iscustom), is nullable and non-key, and uses its path
    /// as both search column and criteria column name. Help and inline HTML fields are dropped.
    /// Select-like types may add reference sub-columns and may leave out the main column.
    /// Unrecognised types become strings with the default size or 250.
    /// </summary>
    private void AddCustomFieldColumn(ColumnSettings column)
    {
        column.Name = this.GetUniqueName(this.otherColumns, column.Name);
        bool addColumn = true;
        column.IsRequired = false;
        column.IsDisabled = true;
        column.IsVisible = true;
        column.IsReadOnly = false;
        column.Kind = column.Parent;
        column.Alias = column.Parent;
        if (column.FieldType.Equals("_help") || column.FieldType.Equals("_inlineHTML"))
        {
            return;
        }

        // _timeOfDay gets an empty criteria type, while datetime and date use
        // SearchDateCustomField. All three share the date column hint.
        if (column.FieldType.Equals("_datetime") || column.FieldType.Equals("_date") || column.FieldType.Equals("_timeOfDay"))
        {
            if (column.FieldType.Equals("_datetime"))
            {
                column.Id = "datetime";
            }
            else if (column.FieldType.Equals("_date"))
            {
                column.Id = "date";
            }
            else if (column.FieldType.Equals("_timeOfDay"))
            {
                column.Id = "time";
            }

            column.Value = column.FieldType.Equals("_timeOfDay") ? "" : "SearchDateCustomField";
            column.Hint = "SearchColumnDateCustomField";
        }
        else if (column.FieldType.Equals("_currency") || column.FieldType.Equals("_decimalNumber") || column.FieldType.Equals("_percent"))
        {
            column.Id = this.reportDoublesAsDecimal ? "decimal" : "double";
            column.Value = "SearchDoubleCustomField";
            column.Hint = "SearchColumnDoubleCustomField";
        }
        else if (column.FieldType.Equals("_checkBox"))
        {
            column.Id = "boolean";
            column.Value = "SearchBooleanCustomField";
            column.Hint = "SearchColumnBooleanCustomField";
        }
        else if (column.FieldType.Equals("_integerNumber"))
        {
            column.Id = "long";
            column.Value = "SearchLongCustomField";
            column.Hint = "SearchColumnLongCustomField";
        }
        else if (column.FieldType.Equals("_freeFormText"))
        {
            column.Mode = "300";
            column.Id = "string";
            column.Value = "SearchStringCustomField";
            column.Hint = "SearchColumnStringCustomField";
        }
        else if (column.FieldType.Equals("_textArea"))
        {
            column.Mode = "4000";
            column.Id = "string";
            column.Value = "SearchStringCustomField";
            column.Hint = "SearchColumnStringCustomField";
        }
        else if (column.FieldType.Equals("_longText") || column.FieldType.Equals("_richText"))
        {
            column.Mode = "5000";
            column.Id = "string";
            column.Value = "SearchStringCustomField";
            column.Hint = "SearchColumnStringCustomField";
        }
        else if (column.FieldType.Equals("_multipleSelect") || column.FieldType.Equals("_document") || column.FieldType.Equals("_image") ||
                 column.FieldType.Equals("_listRecord"))
        {
            column.Id = "string";
            column.Value = "SearchMultiSelectCustomField";
            if (column.FieldType.Equals("_multipleSelect"))
            {
                column.Hint = "SearchColumnMultiSelectCustomField";
            }
            else
            {
                column.Hint = "SearchColumnSelectCustomField";
            }

            if (!StringUtil.Ot(this.aggregateColumnSize))
            {
                column.Mode = this.aggregateColumnSize;
            }
            else if (!StringUtil.Ot(this.defaultColumnSize))
            {
                column.Mode = this.defaultColumnSize;
            }
            else
            {
                column.Mode = "2000";
            }

            ColumnSettings internalIdColumn = new ColumnSettings();
            ColumnSettings externalIdColumn = new ColumnSettings();
            ColumnSettings typeIdColumn = new ColumnSettings();
            column.CopyFrom(internalIdColumn);
            column.CopyFrom(externalIdColumn);
            column.CopyFrom(typeIdColumn);
            if (!StringUtil.Ot(this.internalIdColumnSize))
            {
                internalIdColumn.Mode = this.internalIdColumnSize;
            }

            internalIdColumn.Name = internalIdColumn.Name + "_internalId";
            internalIdColumn.Parent = internalIdColumn.Parent + ".internalId";
            externalIdColumn.Name = externalIdColumn.Name + "_externalId";
            externalIdColumn.Parent = externalIdColumn.Parent + ".externalId";
            typeIdColumn.Name = typeIdColumn.Name + "_typeId";
            typeIdColumn.Parent = typeIdColumn.Parent + ".typeId";
            if (column.FieldType.Equals("_multipleSelect"))
            {
                internalIdColumn.Name = internalIdColumn.Name + "s";
                internalIdColumn.Mode = externalIdColumn.Mode;
                externalIdColumn.Name = externalIdColumn.Name + "s";
                typeIdColumn.Name = typeIdColumn.Name + "s";
            }

            if (this.referenceColumns.Contains("internalid"))
            {
                this.InsertSorted(this.otherColumns, internalIdColumn);
            }

            if (this.referenceColumns.Contains("externalid"))
            {
                this.InsertSorted(this.otherColumns, externalIdColumn);
            }

            if (this.referenceColumns.Contains("type"))
            {
                this.InsertSorted(this.otherColumns, typeIdColumn);
            }

            if (!this.referenceColumns.Contains("name"))
            {
                addColumn = false;
            }
        }
        else
        {
            column.Id = "string";
            column.Value = "SearchStringCustomField";
            column.Hint = "SearchColumnStringCustomField";
            if (!StringUtil.Ot(this.defaultColumnSize))
            {
                column.Mode = this.defaultColumnSize;
            }
            else
            {
                column.Mode = "250";
            }
        }

        if (addColumn)
        {
            this.InsertSorted(this.otherColumns, column);
        }
    }

    /// <summary>
    /// Returns name, or name followed by the lowest counter from 2 upward whose lowercase form is
    /// not among the keys taken from the columns' TableName values. usedNames is cleared and
    /// rebuilt on every call. With TableName keys memo and memo2, Memo becomes Memo3: memo is
    /// taken, then memo2, and memo3 is free.
    /// </summary>
    private string GetUniqueName(ItemList2<ColumnSettings> columns, string name)
    {
        string result = name;
        this.usedNames.Clear();
        for (int i = 0; i < columns.N(); i++)
        {
            ColumnSettings column = columns.C(i);
            this.usedNames.J(column.TableName, "");
        }

        int counter = 1;
        while (this.usedNames.ContainsKey(result.ToLower()))
        {
            counter++;
            result = name + counter;
        }

        if (counter > 1)
        {
            this.usedNames.J(result.ToLower(), "");
        }

        return result;
    }

    /// <summary>
    /// Inserts column before the first entry whose lowercased name compares greater through
    /// CompareTo, or appends it when none does, which keeps each list in name order. If an entry
    /// with an equal lowercased name is reached first, the column is renamed through GetUniqueName
    /// from its TableName plus the computed suffix and inserted at that entry's position.
    /// ComputeTableName runs before the comparisons and again before appending.
    /// </summary>
    private void InsertSorted(ItemList2<ColumnSettings> columns, ColumnSettings column)
    {
        bool inserted = false;
        column.ComputeTableName();
        string name = column.Name;
        string suffix = "";
        // Select-like custom columns whose names end in _name lose that final segment through
        // TextSlicer.l. Sub-field columns (an underscore in the name and a '.' in the path) and
        // other select-like names containing '_' take their last-underscore part as suffix, so a
        // renamed duplicate keeps it.
        if ((column.FieldType.Equals("_multipleSelect") || column.FieldType.Equals("_document") || column.FieldType.Equals("_image") ||
             column.FieldType.Equals("_listRecord")) && column.Name.EndsWith("_name"))
        {
            name = column.Name = TextSlicer.l(name, 0, name.LastIndexOf('_'));
        }
        else if ((name.IndexOf('_') > 0 && column.Parent.IndexOf('.') > 0) || ((column.FieldType.Equals("_multipleSelect") ||
                                                                     column.FieldType.Equals("_document") ||
                                                                     column.FieldType.Equals("_image") ||
                                                                     column.FieldType.Equals("_listRecord")) &&
                                                                    column.Name.IndexOf('_') > -1))
        {
            suffix = TextSlicer.cD(name, name.LastIndexOf('_'));
        }

        string lowerName = name.ToLower();
        for (int i = 0; i < columns.N(); i++)
        {
            ColumnSettings existing = columns.C(i);
            if (existing.Name.ToLower().CompareTo(lowerName) > 0)
            {
                columns.cL(column, i);
                inserted = true;
                break;
            }

            if (existing.Name.ToLower().CompareTo(lowerName) == 0)
            {
                column.Name = this.GetUniqueName(columns, column.TableName) + suffix;
                columns.cL(column, i);
                inserted = true;
                break;
            }
        }

        if (!inserted)
        {
            column.ComputeTableName();
            columns.Add(column);
        }
    }

    /// <summary>
    /// Adds the standard columns of a custom record from the header flags of the definition row at
    /// index 0. internalId is a non-nullable key; externalId and isInactive are always added. name,
    /// customRecordId, id, created and lastModified are added when includeName, enableNumbering,
    /// showId, showCreationDate or showLastModified is set. Reference sub-columns for owner and
    /// customForm, plus parent when the script id starts with customrecord_cseg, follow
    /// referenceColumns. Name variants use comma paths such as owner,name; internalId, externalId
    /// and type variants use dotted paths such as owner.internalId.
    /// </summary>
    private void AddCustomRecordColumns(string scriptId)
    {
        bool isSegment = !StringUtil.Ot(scriptId) && scriptId.StartsWith("customrecord_cseg");
        SearchRow record = rows.C(0);
        ColumnSettings internalIdColumn = this.CreateColumn("internalId", "internalId");
        internalIdColumn.IsRequired = true;
        internalIdColumn.Value = "SearchMultiSelectField";
        internalIdColumn.Hint = "SearchColumnSelectField";
        internalIdColumn.IsVisible = false;
        this.InsertSorted(this.primaryColumns, internalIdColumn);
        ColumnSettings externalIdColumn = this.CreateColumn("externalId", "externalId");
        externalIdColumn.Value = "SearchMultiSelectField";
        externalIdColumn.Hint = "SearchColumnSelectField";
        this.InsertSorted(this.otherColumns, externalIdColumn);
        ColumnSettings inactiveColumn = this.CreateColumn("isInactive", "isInactive");
        inactiveColumn.Id = "boolean";
        inactiveColumn.FieldType = "boolean";
        inactiveColumn.Value = "SearchBooleanField";
        inactiveColumn.Hint = "SearchColumnBooleanField";
        this.InsertSorted(this.otherColumns, inactiveColumn);
        if (StringUtil.yV(record.Fa("includeName"), false))
        {
            ColumnSettings nameColumn = this.CreateColumn("name", "name");
            this.InsertSorted(this.otherColumns, nameColumn);
        }

        if (StringUtil.yV(record.Fa("enableNumbering"), false))
        {
            ColumnSettings recordIdColumn = this.CreateColumn("customRecordId", "customRecordId");
            recordIdColumn.Id = "string";
            recordIdColumn.FieldType = "string";
            recordIdColumn.Value = "";
            recordIdColumn.Hint = "";
            this.InsertSorted(this.otherColumns, recordIdColumn);
        }

        if (StringUtil.yV(record.Fa("showId"), false))
        {
            // id is read-only and typed long. ReportColumns writes columnsize only for string
            // columns, so its empty Mode is never emitted.
            ColumnSettings idColumn = this.CreateColumn("id", "id");
            idColumn.IsReadOnly = true;
            idColumn.Id = "long";
            idColumn.FieldType = "long";
            idColumn.Mode = "";
            idColumn.Value = "SearchLongField";
            idColumn.Hint = "SearchColumnLongField";
            this.InsertSorted(this.otherColumns, idColumn);
        }

        if (StringUtil.yV(record.Fa("showCreationDate"), false))
        {
            ColumnSettings createdColumn = this.CreateColumn("created", "created");
            createdColumn.Id = "datetime";
            createdColumn.FieldType = "dateTimes";
            createdColumn.Value = "SearchDateField";
            createdColumn.Hint = "SearchColumnDateField";
            this.InsertSorted(this.otherColumns, createdColumn);
        }

        if (StringUtil.yV(record.Fa("showLastModified"), false))
        {
            ColumnSettings modifiedColumn = this.CreateColumn("lastModified", "lastModified");
            modifiedColumn.Id = "datetime";
            modifiedColumn.FieldType = "dateTimes";
            modifiedColumn.Value = "SearchDateField";
            modifiedColumn.Hint = "SearchColumnDateField";
            this.InsertSorted(this.otherColumns, modifiedColumn);
        }

        if (this.referenceColumns.Contains("name"))
        {
            ColumnSettings column = this.CreateColumn("owner_name", "owner");
            column.Parent = "owner,name";
            column.Id = "string";
            column.FieldType = "RecordRef";
            column.Value = "SearchMultiSelectField";
            column.Hint = "SearchColumnSelectField";
            this.InsertSorted(this.otherColumns, column);
            column = this.CreateColumn("customForm_name", "customForm");
            column.Parent = "customForm,name";
            column.Id = "string";
            column.FieldType = "RecordRef";
            column.Alias = "";
            column.Value = "";
            column.Hint = "SearchColumnSelectField";
            this.InsertSorted(this.otherColumns, column);
            if (isSegment)
            {
                column = this.CreateColumn("parent_name", "parent");
                column.Parent = "parent,name";
                column.Id = "string";
                column.FieldType = "RecordRef";
                column.Alias = "";
                column.Value = "";
                column.Hint = "SearchColumnSelectField";
                this.InsertSorted(this.otherColumns, column);
            }
        }

        if (this.referenceColumns.Contains("internalid"))
        {
            ColumnSettings column = this.CreateColumn("owner_internalId", "owner");
            if (!StringUtil.Ot(this.internalIdColumnSize))
            {
                column.Mode = this.internalIdColumnSize;
            }

            column.Parent = "owner.internalId";
            column.Id = "string";
            column.FieldType = "RecordRef";
            column.Value = "SearchMultiSelectField";
            column.Hint = "SearchColumnSelectField";
            this.InsertSorted(this.otherColumns, column);
            column = this.CreateColumn("customForm_internalId", "customForm");
            column.Parent = "customForm.internalId";
            column.Id = "string";
            column.FieldType = "RecordRef";
            column.Alias = "";
            column.Value = "";
            column.Hint = "";
            column.Kind = "";
            this.InsertSorted(this.otherColumns, column);
            if (isSegment)
            {
                column = this.CreateColumn("parent_internalId", "parent");
                column.Parent = "parent.internalId";
                column.Id = "string";
                column.FieldType = "RecordRef";
                column.Alias = "";
                column.Value = "";
                column.Hint = "";
                column.Kind = "";
                this.InsertSorted(this.otherColumns, column);
            }
        }

        if (this.referenceColumns.Contains("externalid"))
        {
            ColumnSettings column = this.CreateColumn("owner_externalId", "owner");
            column.Parent = "owner.externalId";
            column.Id = "string";
            column.FieldType = "RecordRef";
            column.Value = "SearchMultiSelectField";
            column.Hint = "SearchColumnSelectField";
            this.InsertSorted(this.otherColumns, column);
            column = this.CreateColumn("customForm_externalId", "customForm");
            column.Parent = "customForm.externalId";
            column.Id = "string";
            column.FieldType = "RecordRef";
            column.Alias = "";
            column.Value = "";
            column.Hint = "";
            column.Kind = "";
            this.InsertSorted(this.otherColumns, column);
            if (isSegment)
            {
                column = this.CreateColumn("parent_externalId", "parent");
                column.Parent = "parent.externalId";
                column.Id = "string";
                column.FieldType = "RecordRef";
                column.Alias = "";
                column.Value = "";
                column.Hint = "";
                column.Kind = "";
                this.InsertSorted(this.otherColumns, column);
            }
        }

        if (this.referenceColumns.Contains("type"))
        {
            ColumnSettings column = this.CreateColumn("owner_type", "owner");
            column.Parent = "owner.type";
            column.Id = "string";
            column.FieldType = "RecordRef";
            column.Value = "SearchMultiSelectField";
            column.Hint = "SearchColumnSelectField";
            this.InsertSorted(this.otherColumns, column);
            column = this.CreateColumn("customForm_type", "customForm");
            column.Parent = "customForm.type";
            column.Id = "string";
            column.FieldType = "RecordRef";
            column.Alias = "";
            column.Value = "";
            column.Hint = "";
            column.Kind = "";
            this.InsertSorted(this.otherColumns, column);
            if (isSegment)
            {
                column = this.CreateColumn("parent_type", "parent");
                column.Parent = "parent.type";
                column.Id = "string";
                column.FieldType = "RecordRef";
                column.Alias = "";
                column.Value = "";
                column.Hint = "";
                column.Kind = "";
                this.InsertSorted(this.otherColumns, column);
            }
        }
    }

    /// <summary>
    /// Makes a nullable, active, non-key string column whose path, criteria column and search
    /// column are all field, searched as a string field. Its size is the default size for any name
    /// that yW does not match to internalid, the internal id size for one it does match, and 250
    /// when the applicable setting is empty. With no size settings, internalId gets the initial 32
    /// and every other name gets 250.
    /// </summary>
    private ColumnSettings CreateColumn(string name, string field)
    {
        ColumnSettings column = new ColumnSettings();
        column.Parent = field;
        column.Name = name;
        column.Alias = field;
        column.Kind = field;
        column.Id = "string";
        column.Value = "SearchStringField";
        column.Hint = "SearchColumnStringField";
        column.FieldType = "string";
        if (!StringUtil.Ot(this.defaultColumnSize) && !StringUtil.yW("internalid", name))
        {
            column.Mode = this.defaultColumnSize;
        }
        else if (!StringUtil.Ot(this.internalIdColumnSize) && StringUtil.yW("internalid", name))
        {
            column.Mode = this.internalIdColumnSize;
        }
        else
        {
            column.Mode = "250";
        }

        column.Extra = "";
        column.Join = "";
        column.IsVisible = true;
        column.IsRequired = false;
        column.IsReadOnly = false;
        column.IsDisabled = false;
        column.IsActive = true;
        return column;
    }

    /// <summary>
    /// For each column, attributes are passed to context.qY under output keys, and then Pc is
    /// called. Keys do not follow property names: Parent is other:internalcolumnname, FieldType
    /// other:internaltype, Kind other:searchcolumn, Hint other:selecttype, Join other:internalid,
    /// List other:scriptid, Value other:criteriatype, Extra other:values, IsRequired IsKey, Mode
    /// columnsize, IsVisible isnullable, IsDisabled other:iscustom, IsSelected ishidden, IsActive
    /// normalized, Alias other:criteriacolumnname, Origin other:maxoccurance, IsHidden
    /// other:islist, Label other:customfieldlistname and Reference References.
    /// </summary>
    private void ReportColumns(ItemList2<ColumnSettings> columns, string table)
    {
        for (int i = 0; i < columns.N(); i++)
        {
            ColumnSettings column = columns.C(i);
            string displayName = this.ToColumnName(column.Name);
            this.context.qY("BaseSchemaName", this.schemaName);
            this.context.qY("BaseCatalogName", catalogName);
            this.context.qY("other:internalcolumnname", column.Parent);
            this.context.qY("other:internaltype", column.FieldType);
            this.context.qY("other:customfieldlistname", column.Label);
            this.context.qY("columnname", displayName);
            this.context.qY("other:searchcolumn", column.Kind);
            this.context.qY("other:selecttype", column.Hint ?? "");
            this.context.qY("other:internalid", column.Join);
            this.context.qY("other:scriptid", column.List);
            if (!StringUtil.Ot(column.Scope))
            {
                this.context.qY("other:origscriptid", column.Scope);
            }

            this.context.qY("other:criteriatype", column.Value ?? "");
            this.context.qY("other:values", column.Extra);
            // Flags are written as the string form of bool through concatenation, so they read
            // True or False.
            this.context.qY("IsKey", string.Empty + column.IsRequired);
            if (column.Id.Equals("string"))
            {
                this.context.qY("columnsize", column.Mode);
            }

            // For display name Memo on table Customer, the description reads: The Memo of the
            // Customer.
            this.context.qY("description", "The " + displayName + " of the " + table + ".");
            this.context.qY("isnullable", string.Empty + column.IsVisible);
            this.context.qY("isreadonly", string.Empty + column.IsReadOnly);
            this.context.qY("DataTypeName", column.Id);
            this.context.qY("other:iscustom", string.Empty + column.IsDisabled);
            this.context.qY("ishidden", string.Empty + column.IsSelected);
            this.context.qY("normalized", string.Empty + column.IsActive);
            this.context.qY("other:criteriacolumnname", column.Alias);
            this.context.qY("other:maxoccurance", column.Origin);
            this.context.qY("other:islist", string.Empty + column.IsHidden);
            // A visible aggregate column names a child table when its path has no ',' and no
            // customFieldList, and either the table or the column name has no '_'. For table
            // Customer and path addressbookList, the child table is Customer_addressbookList. On a
            // child table, the table's prefix up to its first '_' is used instead. Any other
            // visible aggregate is reported as NOTEXPOSED.
            if (!column.IsSelected && column.FieldType.Equals("aggregate"))
            {
                if (column.Parent.IndexOf(',') == -1 && column.Parent.IndexOf("customFieldList") == -1 &&
                    (table.IndexOf('_') == -1 || column.Name.IndexOf('_') == -1))
                {
                    this.context.qY("other:childtable", (table.IndexOf('_') == -1 ? table + "_" : TextSlicer.l(table, 0, table.IndexOf('_') + 1)) + column.Parent);
                }
                else
                {
                    this.context.qY("other:childtable", "NOTEXPOSED");
                }
            }

            this.context.qY("References", column.Reference);
            // A key with no reference is also marked IsDBGenerated and IsReadOnly. A child table's
            // internalid, which references the base table, is not.
            if (column.IsRequired && StringUtil.Ot(column.Reference))
            {
                this.context.qY("IsDBGenerated", "true");
                this.context.qY("IsReadOnly", "true");
            }

            this.context.Pc();
        }
    }

    /// <summary>
    /// Builds the display name from the parts that fV returns for name. With more than one part,
    /// the parts are joined with '_' and each non-empty part goes through the TextSlicer.l and
    /// ToUpper steps; an empty part adds an extra '_'. With a single part the loop leaves result
    /// empty, and the fallback applies the same steps to the whole name.
    /// </summary>
    private string ToColumnName(string name)
    {
        string result = "";
        string[] parts = StringUtil.fV(name, '_');
        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i];
            if (parts.Length > 1)
            {
                if (part.Length == 0)
                {
                    result += "_";
                }
                else if (result.Length == 0)
                {
                    result = TextSlicer.l(part, 0, 1).ToUpper() + TextSlicer.l(part, 1, part.Length);
                }
                else
                {
                    result = result + "_" + TextSlicer.l(part, 0, 1).ToUpper() + TextSlicer.l(part, 1, part.Length);
                }
            }
        }

        if (result.Equals(""))
        {
            result = TextSlicer.l(name, 0, 1).ToUpper() + TextSlicer.l(name, 1, name.Length);
        }

        return result;
    }

    /// <summary>
    /// Replaces columnOverrides with the override set for the table. Only the first matching rule
    /// applies; some rules compare with cm and some with exact Equals. Item advanced searches get
    /// ItemOverrides when no table rule matched. A table with no rule ends up with an empty set, so
    /// AddSchemaColumns falls back to DefaultOverrides for every path.
    /// </summary>
    private void LoadColumnOverrides(string table, string searchName)
    {
        this.columnOverrides = new LookupTable<string, ColumnSettings>();
        if (TextSlicer.cm(table, "Account"))
        {
            this.AddColumnOverrides(AccountOverrides);
        }
        else if (TextSlicer.cm(table, "Classification"))
        {
            this.AddColumnOverrides(ClassificationOverrides);
        }
        else if (TextSlicer.cm(table, "Department"))
        {
            this.AddColumnOverrides(DepartmentOverrides);
        }
        else if (TextSlicer.cm(table, "ExpenseCategory"))
        {
            this.AddColumnOverrides(ExpenseCategoryOverrides);
        }
        else if (TextSlicer.cm(table, "ItemRevision"))
        {
            this.AddColumnOverrides(ItemRevisionOverrides);
        }
        else if (TextSlicer.cm(table, "Location"))
        {
            this.AddColumnOverrides(LocationOverrides);
        }
        else if (TextSlicer.cm(table, "RevRecTemplate"))
        {
            this.AddColumnOverrides(RevRecTemplateOverrides);
        }
        else if (TextSlicer.cm(table, "Subsidiary"))
        {
            this.AddColumnOverrides(SubsidiaryOverrides);
        }
        else if (TextSlicer.cm(table, "Message"))
        {
            this.AddColumnOverrides(MessageOverrides);
        }
        else if (TextSlicer.cm(table, "Employee"))
        {
            this.AddColumnOverrides(EmployeeOverrides);
        }
        else if (table.Equals("TimeBill"))
        {
            this.AddColumnOverrides(TimeBillOverrides);
        }
        else if (table.Equals("File"))
        {
            this.AddColumnOverrides(FileOverrides);
        }
        else if (table.Equals("Folder"))
        {
            this.AddColumnOverrides(FolderOverrides);
        }
        else if (table.Equals("Campaign"))
        {
            this.AddColumnOverrides(CampaignOverrides);
        }
        else if (table.Equals("Job"))
        {
            this.AddColumnOverrides(JobOverrides);
        }
        else if (table.Equals("Opportunity"))
        {
            this.AddColumnOverrides(OpportunityOverrides);
        }
        else if (table.Equals("CalendarEvent"))
        {
            this.AddColumnOverrides(CalendarEventOverrides);
        }
        else if (table.Equals("Issues"))
        {
            this.AddColumnOverrides(IssueOverrides);
        }
        else if (table.Equals("Solution"))
        {
            this.AddColumnOverrides(SolutionOverrides);
        }
        else if (table.Equals("SiteCategory"))
        {
            this.AddColumnOverrides(SiteCategoryOverrides);
        }
        else if (TextSlicer.cm(table, "GiftCertificate"))
        {
            this.AddColumnOverrides(GiftCertificateOverrides);
        }
        else if (TextSlicer.cm(table, "Customer_addressbookList"))
        {
            this.AddColumnOverrides(AddressbookOverrides);
        }
        else if (!StringUtil.Ot(searchName) && TextSlicer.cm(searchName, "ItemSearchAdvanced"))
        {
            this.AddColumnOverrides(ItemOverrides);
        }
    }

    /// <summary>
    /// Reads overrides five entries at a time: the path key, then Alias, Kind, Value and Hint. For
    /// the Account row acctName, name, name, SearchStringField, SearchColumnStringField, the column
    /// at path acctName gets criteria column name and search column name, criteria type
    /// SearchStringField and select hint SearchColumnStringField. Each array's length must be a
    /// multiple of five, or the last read runs past the end.
    /// </summary>
    private void AddColumnOverrides(string[] overrides)
    {
        for (int i = 0; i < overrides.Length; i += 5)
        {
            ColumnSettings column = new ColumnSettings();
            column.Alias = overrides[i + 1];
            column.Kind = overrides[i + 2];
            column.Value = overrides[i + 3];
            column.Hint = overrides[i + 4];
            this.columnOverrides.J(overrides[i], column);
        }
    }

    /// <summary>
    /// The entry order here differs from AddColumnOverrides: entry 1 fills Kind and entry 2 fills
    /// Alias, then 3 fills Value and 4 fills Hint. Each field is filled only where Ot reports it as
    /// empty. Any row added to DefaultOverrides must follow this order.
    /// </summary>
    private void ApplyDefaultOverrides(ColumnSettings column)
    {
        if (defaultOverrideIndex.ContainsKey(column.Parent))
        {
            string[] defaults = defaultOverrideIndex.w(column.Parent);
            if (StringUtil.Ot(column.Kind))
            {
                column.Kind = defaults[1];
            }

            if (StringUtil.Ot(column.Alias))
            {
                column.Alias = defaults[2];
            }

            if (StringUtil.Ot(column.Value))
            {
                column.Value = defaults[3];
            }

            if (StringUtil.Ot(column.Hint))
            {
                column.Hint = defaults[4];
            }
        }
    }

    /// <summary>
    /// Compares table through yW with the name entries of OtherRecordTypes, which sit at even
    /// indexes; the ids at odd indexes are skipped. Run uses this test to pick otherCustomField
    /// before any other customization rule.
    /// </summary>
    private static bool IsOtherRecordType(string table)
    {
        bool result = false;
        for (int i = 0; i < OtherRecordTypes.Length; i += 2)
        {
            if (StringUtil.yW(table, OtherRecordTypes[i]))
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Override rows of five strings each: path, criteria column name (Alias), search column
    /// (Kind), criteria type (Value) and select hint (Hint), as read by AddColumnOverrides. An
    /// empty string supplies nothing, and the column keeps its own value.
    /// </summary>
    private static string[] AccountOverrides = new string[]
    {
        "openingBalance", "balance", "balance", "SearchDoubleField", "SearchColumnDoubleField",
        "cashFlowRate", "cashFlowRateType", "cashFlowRateType", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField",
        "generalRate", "generalRateType", "generalRateType", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField",
        "acctName", "name", "name", "SearchStringField", "SearchColumnStringField",
        "acctType", "type", "type", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField",
        "acctNumber", "number", "number", "SearchStringField", "SearchColumnStringField",
        "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"
    };
    private static string[] ClassificationOverrides = new string[]
    {
        "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"
    };
    private static string[] DepartmentOverrides = new string[]
    {
        "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"
    };
    private static string[] ExpenseCategoryOverrides = new string[]
    {
        "expenseAcct", "account", "account", "SearchMultiSelectField", "SearchColumnSelectField"
    };
    /// <summary>
    /// Rows like this one, with an empty search column and criteria type, supply only a criteria
    /// column name and a select hint.
    /// </summary>
    private static string[] ItemRevisionOverrides = new string[]
    {
        "inactive", "", "isInactive", "", "SearchColumnBooleanField"
    };
    private static string[] LocationOverrides = new string[]
    {
        "addr1", "", "address1", "", "SearchColumnStringField",
        "addr2", "", "address2", "", "SearchColumnStringField",
        "addr3", "", "address3", "", "SearchColumnStringField",
        "addrText", "address", "", "SearchStringField", "",
        "addrPhone", "phone", "phone", "SearchStringField", "SearchColumnStringField",
        "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"
    };
    private static string[] RevRecTemplateOverrides = new string[]
    {
        "amortizationType", "amorType", "amorType", "SearchEnumMultiSelectField", "SearchColumnStringField",
        "amortizationPeriod", "amorPeriod", "amorPeriod", "SearchLongField", "SearchColumnStringField"
    };
    private static string[] SubsidiaryOverrides = new string[]
    {
        "addr1", "", "address1", "", "SearchColumnStringField",
        "addr2", "", "address2", "", "SearchColumnStringField",
        "addr3", "", "address3", "", "SearchColumnStringField",
        "addrText", "address", "", "SearchStringField", "",
        "addrPhone", "phone", "phone", "SearchStringField", "SearchColumnStringField"
    };
    private static string[] MessageOverrides = new string[]
    {
        "incoming", "", "isIncoming", "", "SearchColumnBooleanField",
        "emailed", "", "isEmailed", "", "SearchColumnBooleanField"
    };
    private static string[] EmployeeOverrides = new string[]
    {
        "hasOfflineAccess", "offlineAccess", "offlineAccess", "SearchBooleanField", "SearchColumnBooleanField"
    };
    private static string[] TimeBillOverrides = new string[]
    {
        "payrollItem", "payItem", "payItem", "SearchMultiSelectField", "SearchColumnSelectField",
        "supervisorApproval", "approved", "supervisorApproval", "SearchBooleanField", "SearchColumnBooleanField",
        "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField",
        "lastModifiedDate", "lastModified", "lastModified", "SearchDateField", "SearchColumnDateField",
        "isBillable", "billable", "isBillable", "SearchBooleanField", "SearchColumnBooleanField",
        "tranDate", "date", "date", "SearchDateField", "SearchColumnDateField"
    };
    private static string[] FileOverrides = new string[]
    {
        "lastModifiedDate", "modified", "modified", "SearchDateField", "SearchColumnDateField",
        "createdDate", "created", "created", "SearchDateField", "SearchColumnDateField",
        "fileSize", "documentSize", "documentSize", "SearchLongField", "SearchColumnLongField"
    };
    private static string[] FolderOverrides = new string[]
    {
        "isPrivate", "private", "", "SearchBooleanField", ""
    };
    private static string[] CampaignOverrides = new string[]
    {
        "totalRevenue", "", "revenue", "", "SearchColumnDoubleField"
    };
    private static string[] JobOverrides = new string[]
    {
        "entityStatus", "status", "entityStatus", "SearchMultiSelectField", "SearchColumnSelectField"
    };
    private static string[] OpportunityOverrides = new string[]
    {
        "estGrossProfit", "tranEstGrossProfit", "tranEstGrossProfit", "SearchDoubleField", "SearchColumnDoubleField",
        "estGrossProfitPercent", "tranEstGrossProfitPct", "tranEstGrossProfitPct", "SearchDoubleField", "SearchColumnDoubleField",
        "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField",
        "totalCostEstimate", "tranCostEstimate", "tranCostEstimate", "SearchDoubleField", "SearchColumnDoubleField",
        "altSalesRangeLow", "rangeLowAlt", "rangeLowAlt", "SearchDoubleField", "SearchColumnDoubleField",
        "altSalesRangeHigh", "rangeHighAlt", "rangeHighAlt", "SearchDoubleField", "SearchColumnDoubleField"
    };
    private static string[] CalendarEventOverrides = new string[]
    {
        "endByDate", "", "endTime", "", "SearchColumnStringField"
    };
    private static string[] IssueOverrides = new string[]
    {
        "issueType", "type", "type", "SearchMultiSelectField", "SearchColumnStringField",
        "issueStatus", "status", "issueStatus", "SearchMultiSelectField", "SearchColumnSelectField",
        "newDetails", "details", "", "SearchStringField", ""
    };
    private static string[] SolutionOverrides = new string[]
    {
        "solutionCode", "code", "solutionCode", "SearchStringField", "SearchColumnStringField",
        "longDescription", "description", "description", "SearchStringField", "SearchColumnStringField",
        "displayOnline", "isOnline", "displayOnline", "SearchBooleanField", "SearchColumnBooleanField"
    };
    private static string[] SiteCategoryOverrides = new string[]
    {
        "website", "name", "name", "SearchMultiSelectField", "SearchColumnStringField"
    };
    private static string[] GiftCertificateOverrides = new string[]
    {
        "createdDate", "createdDate", "createdDate", "SearchDateField", "SearchColumnDateField"
    };
    /// <summary>
    /// The key is a comma path, which matches the Parent that AddSchemaColumns keeps for nested
    /// list entries.
    /// </summary>
    private static string[] AddressbookOverrides = new string[]
    {
        "addressbookList,addressbook,label", "addressLabel", "addressLabel", "SearchStringField", "SearchColumnStringField"
    };
    private static string[] ItemOverrides = new string[]
    {
        "createdDate", "created", "created", "SearchDateField", "SearchColumnDateField"
    };
    /// <summary>
    /// Each row holds a path, then search column, criteria column name, criteria type and select
    /// hint, in the order ApplyDefaultOverrides reads them. It applies to any table that has no
    /// table-specific override for that path.
    /// </summary>
    private static string[][] DefaultOverrides = new string[][]
    {
        new string[] {"createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField"}
    };
    /// <summary>
    /// Pairs of table name and record type id. IsOtherRecordType matches the names, and
    /// EnsureStaticLookups indexes the ids by name for AddCustomFields to compare with
    /// rectype_internalid.
    /// </summary>
    private static string[] OtherRecordTypes = new string[]
    {
        "Account", "-112",
        "Address", "-289",
        "Bin", "-242",
        "Charge", "-290",
        "Classification", "-101",
        "Department", "-102",
        "ExpenseCategory", "-126",
        "InboundShipment", "-427",
        "ItemDemandPlan", "-246",
        "ItemSupplyPlan", "-247",
        "Location", "-103",
        "ManufacturingCostTemplate", "-294",
        "ManufacturingRouting", "-288",
        "Note", "-303",
        "PromotionCode", "-121",
        "Subsidiary", "-117",
        "VendorSubsidiaryRelationship", "-549"
    };
    /// <summary>
    /// Guards customizationCache in LoadCustomizations and RemoveCachedTable.
    /// </summary>
    private static object cacheLock = new object();
    /// <summary>
    /// Static, so custom field definitions fetched by one instance serve later instances with the
    /// same account id until RemoveCachedTable drops them.
    /// </summary>
    private static LookupTable<string, RecordIndex> customizationCache = new LookupTable<string, RecordIndex>();
    private static string lookupLock = "";
    /// <summary>
    /// Filled by EnsureStaticLookups and not cleared anywhere in this class.
    /// </summary>
    private static LookupTable<string, string[]> defaultOverrideIndex = new LookupTable<string, string[]>();
    private static LookupTable<string, string> otherRecordTypeIds = new LookupTable<string, string>();

    private ConfigSource context;
    /// <summary>
    /// Set by AddSchemaColumns when a child table's list carries a custom field list, and read by
    /// Run after the element pass.
    /// </summary>
    private bool hasCustomFieldList = false;
    private bool reportDoublesAsDecimal = true;
    private bool includeParentColumns = true;
    private string tableName = "";
    private string columnName = "";
    private string defaultColumnSize = "";
    private string aggregateColumnSize = "";
    /// <summary>
    /// Ignore hides aggregate columns and the children of aggregate paths; any other value leaves
    /// them to the other rules.
    /// </summary>
    private string aggregateColumnMode = "Ignore";
    /// <summary>
    /// Size for internal id string columns, replaced only when InternalIdColumnSize is set.
    /// </summary>
    private string internalIdColumnSize = "32";
    private string catalogName = null;
    private string schemaName = null;
    /// <summary>
    /// -1 means no record or item type matched. Otherwise it is an index into the type name arrays
    /// of ProviderConstants2.
    /// </summary>
    private int recordTypeIndex = -1;
    private double apiVersion = ProviderConstants2.ApiVersion;
    /// <summary>
    /// Target list of AddResult. After LoadCustomizations it may refer to a list held in
    /// customizationCache.
    /// </summary>
    private ItemList2<SearchRow> rows = new ItemList2<SearchRow>();
    /// <summary>
    /// Lowercased names such as internalid and name, which control the reference sub-columns.
    /// </summary>
    private ItemList2<string> referenceColumns = new ItemList2<string>();
    private ItemList2<ColumnSettings> otherColumns = new ItemList2<ColumnSettings>();
    private ItemList2<ColumnSettings> primaryColumns = new ItemList2<ColumnSettings>();
    /// <summary>
    /// Replaced on each LoadColumnOverrides call and looked up by column path.
    /// </summary>
    private LookupTable<string, ColumnSettings> columnOverrides = new LookupTable<string, ColumnSettings>();
    /// <summary>
    /// Keys are lowercased column names taken from the ColumnSizes setting.
    /// </summary>
    private LookupTable<string, string> columnSizes = new LookupTable<string, string>();
    /// <summary>
    /// Scratch table for GetUniqueName, cleared and rebuilt on every call.
    /// </summary>
    private LookupTable<string, string> usedNames = new LookupTable<string, string>();
}

}
