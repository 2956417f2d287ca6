/*
 * Builds the column metadata for one table and writes it out as one result row per column. FE
 * reads the settings and the table's attributes, then takes one of three paths: fixed columns for
 * a custom list, fetched definitions for a custom record, or a walk over a fetched schema record
 * plus custom fields for a standard table. Each path fills keyColumns and otherColumns with
 * ColumnSettings, and ReportColumns writes the key columns first, then the rest, into
 * resultContext. Fetches pass this object as their Aey argument and then read records, which GT
 * appends to, so records is cleared or replaced before each fetch. Custom field lists are shared
 * between instances through the static CustomFieldCache under SyncRoot, and the static override
 * maps are filled under InitLock.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Schema;

#pragma warning disable 105
using evdefen;
using evdefen.util;
using evdefen.tds;
using evdefen.file;
using dobj9I09Y;
using dno230Y;
using dobj9I09Y.gqL0D9o;
using dno230Y;
using dtmP57s2D;
namespace dno230Y
{
    /// <summary>
    /// Instance fields hold the state of a listing, while static fields are shared by all
    /// instances. Nothing in this class clears keyColumns, otherColumns, columnSizes or
    /// referenceFields, so a second FE call on the same instance adds to what the first one left.
    /// </summary>
    class qJn: qmf, Vc, Aey
    {
        /// <summary>
        /// Returns an empty string on every call.
        /// </summary>
        public string GD()
        {
            string x="";
            return x;
        }
        /// <summary>
        /// Lists the columns of the table named by the context's tableName value, narrowed to one
        /// column when ColumnName is set. The settings are read first, then the table is resolved
        /// through the connection, then columns are collected by the custom list, custom record or
        /// schema path, and finally both column lists are reported. When wn.sT holds for the table
        /// name, the ListColumns error is thrown before any lookup or fetch happens.
        /// </summary>
        public void FE(hKf context)
        {
            // resultContext must be set before anything else, because LoadCustomFields passes it
            // to the fetch and ReportColumns writes every column row into it.
            resultContext = context;
            // J receives the context before the first read through N; every setting below is read
            // through N.
            J(context);

            // catalogName and schemaName are repeated unchanged on every reported row as
            // BaseCatalogName and BaseSchemaName.
            catalogName = N.oc();
            schemaName = N.oD();
            // yQ().jD(false) is called here and again once the table has been resolved.
            context.yQ().jD(false);
            // The static maps must be filled before AddSchemaColumns calls ApplyGlobalOverride and
            // before AddCustomFields reads RecordTypeIdMap.
            InitializeStaticMaps();
            string logFile = N.oG("Logfile");
            int verbosity = 1;
            // The shape flag = !condition; if (!flag) is used throughout and runs its block only
            // when the condition holds. Here verbosity keeps its default of 1 when wn.sT holds for
            // the Verbosity setting; otherwise N.im reads the setting, with 1 as its second
            // argument.
            bool flag = wn.sT(N.oG("Verbosity"));
            if (!flag)
            {
                verbosity = N.im("Verbosity", 1);
            }
            // Trace lines are written through s only at verbosity 4 or above. Every later
            // verbosity < 4 test repeats this same gate.
            flag = verbosity < 4;
            if (!flag)
            {
                s(context, "Listing table columns for " + context.wm("tableName"), logFile);
            }
            // Both fields start as true, and each is passed to N.iA with its setting key; the
            // result replaces the field. useDecimal chooses decimal over double for floating
            // types, and keepListPrefix decides whether list columns keep their listName_ prefix.
            useDecimal = N.iA(qyP.Z, useDecimal);
            keepListPrefix = N.iA(qyP.I, keepListPrefix);
            // Each entry that wn.cc yields from the size setting is split by wn.tM on '='. Only an
            // entry that gives exactly two parts is stored, with its name lowercased, so memo=4000
            // stores 4000 under memo. AddSchemaColumns looks names up in lowercase, and a size
            // found here beats every other size rule for string columns.
            flag = wn.sT(N.oG(qyP.dkv));
            if (!flag)
            {
                string[] sizeEntries = wn.cc(N.oG(qyP.dkv), true);
                foreach (string sizeEntry in sizeEntries)
                {
                    string[] parts = wn.tM(sizeEntry, true, "=");
                    flag = !(parts.Length == 2);
                    if (!flag)
                    {
                        columnSizes.H(parts[0].ToLower(), parts[1]);
                    }
                }

            }
            // apiVersion keeps its default qyP.p unless the version string is longer than five
            // characters and has an underscore at index 4. In that case qqw.W is given the string,
            // 0 and 4, and wn.sV turns that piece into apiVersion. Later, when columns are named
            // by script id, apiVersion above 2013 selects the script id over the internal id.
            string version = nG(N);
            flag = !(version.Length > 5 && version.IndexOf('_') == 4);
            if (!flag)
            {
                apiVersion = wn.sV(qqw.W(version, 0, 4));
            }
            // defaultColumnSize and aggregateColumnSize are taken as read. internalIdColumnSize
            // keeps 32 and aggregateMode keeps Ignore unless wn.sT fails for their own settings.
            defaultColumnSize = N.oG(qyP.r);
            flag = wn.sT(N.oG(qyP.dkz));
            if (!flag)
            {
                internalIdColumnSize = N.oG(qyP.dkz);
            }
            aggregateColumnSize = N.oG(qyP.S);
            flag = wn.sT(N.oG(qyP.dks));
            if (!flag)
            {
                aggregateMode = N.oG(qyP.dks);
            }
            // referenceFields decides which sub-fields of a reference become columns. It comes
            // from wn.ce on the configured list with ',', or is InternalId and Name when wn.sT
            // holds for that setting. The entries are lowercased because every check against the
            // list uses lowercase names such as internalid, externalid, type and name.
            string[] fields = null;
            flag = wn.sT(N.oG(qyP.B));
            if (!flag)
            {
                fields = wn.ce(N.oG(qyP.B), ',');
            }
            else
            {
                string[] defaultFields = {"InternalId","Name"} ;
                fields = defaultFields;
            }
            for (int index = 0; index < fields.Length; index++)
            {
                referenceFields.Add(fields[index].ToLower());
            }
            tableName = context.wm("tableName");
            columnName = context.wm("ColumnName");
            // This is the only check in FE that throws what qyc.X builds, so a call without a
            // table name stops before the connection is used.
            flag = !wn.sT(tableName);
            if (!flag)
            {
                throw qyc.X("ListColumns", "A TableName must be specified to retrieve column information.", new object[0]);
            }

            // The table is resolved through the context's connection object. Its u() name replaces
            // the requested name. Its other: attributes (listname, iscustomtable, searchname,
            // searchtype, scriptid, internalid and schemafile) steer every later branch.
            hem table = yX.s((cq)context.jU("connection"), null, null, tableName, true, true);
            tableName = table.u();
            // For a child list table, qqw.W is given tableName, 0 and the index of its first
            // underscore, so a table SalesOrder_itemList is meant to yield the root SalesOrder.
            // tableRoot then names the parent in References and in the applies-to checks for
            // custom fields. Without a list name, tableRoot is the whole table name.
            string listName = wn.eu(table.hL("other:listname"), "");
            string tableRoot = tableName;
            flag = wn.sT(listName);
            if (!flag)
            {
                tableRoot = qqw.W(tableName, 0, tableName.IndexOf('_'));
            }
            context.yQ().jD(false);
            // A custom table takes one of two paths. A searchname of GetList marks a custom list,
            // which gets only the fixed columns from AddCustomListColumns. Any other value fetches
            // the custom record type definition through qyq and builds columns from it.
            bool isCustomTable = wn.ee(table.hL("other:iscustomtable"), false);
            flag = !isCustomTable;
            if (!flag)
            {
                string searchName = wn.eu(table.hL("other:searchname"), "");
                flag = !searchName.Equals("GetList");
                if (!flag)
                {
                    AddCustomListColumns();
                }
                else
                {
                    flag = verbosity < 4;
                    if (!flag)
                    {
                        s(context, "Found that we are working with a custom table. Getting field information for the custom table.", logFile);
                    }
                    // dhh carries the fetch options. The record type's script id and internal id
                    // pick the definition, the type and base reference type are fixed, and
                    // listnames names five customFieldList sub-lists for the fetch.
                    dhh.PP("scriptid", wn.eu(table.hL("other:scriptid"), ""));
                    dhh.PP("internalid", wn.eu(table.hL("other:internalid"), ""));
                    dhh.PP("type", "customRecordType");
                    dhh.PP("basereftype", "CustomizationRef");
                    dhh.PP("listnames", "customFieldList_customField_filterList,customFieldList_customField_roleAccessList,customFieldList_customField_deptAccessList,customFieldList_customField_subAccessList,customFieldList_customField_translationsList");
                    // records must be emptied before the fetch because GT appends every record the
                    // fetch hands back. The count check and records.f(0) below assume that only
                    // this fetch's results are present.
                    records.Clear();
                    d((Vc)new qyq(), context, dhh, (Aey)this);
                    // When records.C() exceeds 1, qyc.X is called with the ListColumns message and
                    // the requested table name.
                    flag = records.C() <= 1;
                    if (!flag)
                    {
                        qyc.X("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { context.wm("tablename") });
                    }
                    // AddCustomRecordColumns and AddCustomRecordFields both read records.f(0). The
                    // fetch must therefore have returned a record, and both calls must run before
                    // anything replaces records.
                    AddCustomRecordColumns(table.hL("other:scriptid"));
                    flag = verbosity < 4;
                    if (!flag)
                    {
                        s(context, "Adding custom column information for the custom table.", logFile);
                    }
                    AddCustomRecordFields();
                }
            }
            else
            {
                // For a standard table, an advanced transaction or item search that has a search
                // type sets searchIndex to the position of the table's record name in qyP.J or
                // qyP.g. AddCustomFields later uses that same index into qyP.h or qyP.b to pick
                // the applies-to flag for each search.
                flag = wn.sT(table.hL("other:searchname"));
                if (!flag)
                {
                    flag = !"TransactionSearchAdvanced".Equals(table.hL("other:searchname")) || wn.sT(table.hL("other:searchtype"));
                    if (!flag)
                    {
                        // When an underscore sits past index 0, qqw.W cuts the record name at it,
                        // so a child list table matches on its parent's name. The comparison
                        // ignores case, and the first match ends the scan.
                        string recordName = tableName;
                        flag = recordName.IndexOf('_') <= 0;
                        if (!flag)
                        {
                            recordName = qqw.W(recordName, 0, recordName.IndexOf('_'));
                        }

                        for (int index = 0; index < qyP.J.Length; index++)
                        {
                            flag = !qyP.J[index].ToLower().Equals(recordName.ToLower());
                            if (!flag)
                            {
                                searchIndex = index;
                                break;
                            }

                        }

                    }
                    else
                    {
                        flag = !"ItemSearchAdvanced".Equals(table.hL("other:searchname")) || wn.sT(table.hL("other:searchtype"));
                        if (!flag)
                        {
                            string recordName = tableName;
                            flag = recordName.IndexOf('_') <= 0;
                            if (!flag)
                            {
                                recordName = qqw.W(recordName, 0, recordName.IndexOf('_'));
                            }

                            for (int index = 0; index < qyP.g.Length; index++)
                            {
                                flag = !qyP.g[index].ToLower().Equals(recordName.ToLower());
                                if (!flag)
                                {
                                    searchIndex = index;
                                    break;
                                }

                            }

                        }
                    }

                }

                // The search suffix is dropped from the name. SearchAdvanced is tested before
                // Search, so CustomerSearchAdvanced yields Customer instead of CustomerAdvanced. A
                // name ending in SearchBasic does not end in Search and so reaches the last test.
                // IndexOf finds the first occurrence, so the cut falls at the first place the
                // suffix text appears.
                string searchPrefix = wn.eu(table.hL("other:searchname"), "");
                flag = !searchPrefix.EndsWith("SearchAdvanced");
                if (!flag)
                {
                    searchPrefix = qqw.W(searchPrefix, 0, searchPrefix.IndexOf("SearchAdvanced"));
                }
                else
                {
                    flag = !searchPrefix.EndsWith("Search");
                    if (!flag)
                    {
                        searchPrefix = qqw.W(searchPrefix, 0, searchPrefix.IndexOf("Search"));
                    }
                    else
                    {
                        flag = !searchPrefix.EndsWith("SearchBasic");
                        if (!flag)
                        {
                            searchPrefix = qqw.W(searchPrefix, 0, searchPrefix.IndexOf("SearchBasic"));
                        }
                    }
                }
                flag = verbosity < 4;
                if (!flag)
                {
                    s(context, "SearchPrefix for the " + tableName + " was found to be " + searchPrefix, logFile);
                }
                // dhh gets the searchname option only when a search index was found.
                flag = searchIndex <= -1;
                if (!flag)
                {
                    dhh.PP("searchname", searchPrefix);
                }
                // For tables that fit none of the earlier rules, the prefix of schemaFile picks
                // the customization type further down.
                string schemaFile = wn.eu(table.hL("other:schemafile"), "");
                // This follows the same clear-then-fetch order as the custom record path. The
                // results of qub land in records through GT, and records.f(0) is the schema record
                // whose attribute and element entries are walked.
                records.Clear();
                ((hKo)(object)context).oD((Vc)new qub(), dhh, (Aey)this);
                flag = records.C() <= 1;
                if (!flag)
                {
                    qyc.X("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { context.wm("tablename") });
                }
                qeR schema = records.f(0);
                string customizationType = "";
                // The overrides must be loaded before both AddSchemaColumns passes, because each
                // pass looks up every column path in columnOverrides.
                LoadColumnOverrides(tableName, wn.eu(table.hL("other:searchname"), ""));
                flag = verbosity < 4;
                if (!flag)
                {
                    s(context, "Reporting attribute columns for the table.", logFile);
                }
                // Attributes are walked before elements. The two passes share hasCustomFieldList
                // and both column lists, but each pass keeps its own RecordRef and aggregate
                // bookkeeping in locals, so an attribute never hides an element.
                AddSchemaColumns(schema, "attribute", tableRoot, listName);
                // A list table gets a ListId key column of size 250, with no criteria type, marked
                // not nullable. keyColumns.Add appends it directly instead of going through
                // InsertColumn.
                flag = wn.sT(table.hL("other:listname"));
                if (!flag)
                {
                    ColumnSettings listId = CreateColumn("ListId", "");
                    listId.J = "250";
                    listId.o = "";
                    listId.djf = true;
                    listId.E = false;
                    keyColumns.Add(listId);
                }
                flag = verbosity < 4;
                if (!flag)
                {
                    s(context, "Reporting element columns for the table.", logFile);
                }
                AddSchemaColumns(schema, "element", tableRoot, listName);
                // normalizeSchema is forced to true when both it and keepListPrefix are false.
                // With Normalizeschema false and keepListPrefix true, it stays false.
                bool normalizeSchema = N.iA("Normalizeschema", false);
                flag = (normalizeSchema || keepListPrefix);
                if (!flag)
                {
                    normalizeSchema = true;
                }
                // Custom fields are considered when the qyP.dkx setting reads as true, which is
                // its default here, or when wn.sT fails for the allowed type list in qyP.V.
                flag = !N.iA(qyP.dkx, true) && wn.sT(N.oG(qyP.V));
                if (!flag)
                {
                    AXI<string> allowedTypes = null;
                    // allowedTypes stays null, and so allows every customization type, unless
                    // wn.sT fails for the qyP.V list. ParseCustomFieldTypes turns that list's
                    // display names into type names.
                    flag = wn.sT(N.oG(qyP.V));
                    if (!flag)
                    {
                        allowedTypes = ParseCustomFieldTypes(N.oG(qyP.V));
                    }
                    // Table-level custom fields are skipped only when normalizeSchema is on and
                    // wn.sT fails for listName. In that case only the line-level fields further
                    // down can be added.
                    flag = normalizeSchema && !wn.sT(listName);
                    if (!flag)
                    {
                        // The first rule that fits sets the customization type. The order is: a
                        // record type named in OtherRecordTypeIds; TimeBill; InventoryNumber; a
                        // matched transaction search, or a schema file containing .transactions.;
                        // a matched item search; then the schema file prefix. A table that fits
                        // none of these keeps the empty type and gets no table-level custom
                        // fields.
                        flag = !IsOtherRecordType(tableName);
                        if (!flag)
                        {
                            customizationType = "otherCustomField";
                        }
                        else
                        {
                            flag = !tableName.Equals("TimeBill");
                            if (!flag)
                            {
                                customizationType = "transactionColumnCustomField";
                            }
                            else
                            {
                                flag = !tableName.Equals("InventoryNumber");
                                if (!flag)
                                {
                                    customizationType = "itemNumberCustomField";
                                }
                                else
                                {
                                    // The transaction body type also applies without a search
                                    // index, as long as the schema file name contains
                                    // .transactions.; the item rule after it needs a found index.
                                    flag = (searchIndex <= -1 || !"TransactionSearchAdvanced".Equals(table.hL("other:searchname"))) && !schemaFile.Contains(".transactions.");
                                    if (!flag)
                                    {
                                        customizationType = "transactionBodyCustomField";
                                    }
                                    else
                                    {
                                        flag = searchIndex <= -1 || !"ItemSearchAdvanced".Equals(table.hL("other:searchname"));
                                        if (!flag)
                                        {
                                            customizationType = "itemCustomField";
                                        }
                                        else
                                        {
                                            flag = !schemaFile.StartsWith("urn:accounting");
                                            if (!flag)
                                            {
                                                customizationType = "otherCustomField";
                                            }
                                            else
                                            {
                                                flag = !schemaFile.StartsWith("urn:employees") && !schemaFile.StartsWith("urn:relationships") && !schemaFile.StartsWith("urn:website");
                                                if (!flag)
                                                {
                                                    customizationType = "entityCustomField";
                                                }
                                                else
                                                {
                                                    flag = !schemaFile.StartsWith("urn:scheduling") && !schemaFile.StartsWith("urn:messages") && !schemaFile.StartsWith("urn:support");
                                                    if (!flag)
                                                    {
                                                        customizationType = "crmCustomField";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // A type that is missing from a non-null allowedTypes is cleared here,
                        // which skips the custom field columns for this table.
                        flag = allowedTypes == null || allowedTypes.Contains(customizationType);
                        if (!flag)
                        {
                            customizationType = "";
                        }
                        flag = customizationType.Equals("");
                        if (!flag)
                        {
                            flag = verbosity < 4;
                            if (!flag)
                            {
                                s(context, "Reporting custom field columns for the table with customization type " + customizationType, logFile);
                            }
                            // Field lists are cached per value of the qyP.T setting and per
                            // customization type. A cached list becomes records directly;
                            // otherwise LoadCustomFields fetches the list and may store it in the
                            // cache.
                            flag = !CustomFieldCache.ContainsKey(N.oG(qyP.T)) || !CustomFieldCache.M(N.oG(qyP.T)).J.ContainsKey(customizationType);
                            if (!flag)
                            {
                                records = CustomFieldCache.M(N.oG(qyP.T)).J.M(customizationType);
                            }
                            else
                            {
                                LoadCustomFields(customizationType);
                            }

                            // AddCustomFields keeps the fields that apply to tableRoot, so a list
                            // table is checked against its parent record type.
                            AddCustomFields(tableRoot, customizationType);
                        }
                    }
                    // Line-level custom fields are added when AddSchemaColumns saw a
                    // customFieldList inside an itemList, expenseList or lineList, unless
                    // allowedTypes excludes transaction column fields. The column fields are
                    // loaded again and added under listName, with
                    // listName_customFieldListAggregate as their parent column.
                    flag = !hasCustomFieldList || !"itemList".Equals(listName) && !"expenseList".Equals(listName) && !"lineList".Equals(listName);
                    if (!flag)
                    {
                        flag = allowedTypes != null && !allowedTypes.Contains("transactionColumnCustomField");
                        if (!flag)
                        {
                            customizationType = "transactionColumnCustomField";
                            LoadCustomFields(customizationType);
                            AddCustomFields(tableRoot, customizationType, listName, listName + "_customFieldListAggregate");
                        }
                    }
                    else
                    {
                        // An addressbookList that holds a nested customFieldList gets the other
                        // custom fields that apply to the Address record type, with
                        // listName_addressbookAddress_customFieldListAggregate as their parent
                        // column.
                        flag = !hasCustomFieldList || !"addressbookList".Equals(listName);
                        if (!flag)
                        {
                            customizationType = "otherCustomField";
                            LoadCustomFields(customizationType);
                            AddCustomFields("Address", customizationType, listName, listName + "_addressbookAddress_customFieldListAggregate");
                        }
                    }
                }
            }
            flag = verbosity < 4;
            if (!flag)
            {
                s(context, "Reporting primary columns for the table.", logFile);
            }
            // Key columns are reported before all other columns. Within each list, the order is
            // the one left by InsertColumn and by the direct Add calls.
            ReportColumns(keyColumns, tableName);
            flag = verbosity < 4;
            if (!flag)
            {
                s(context, "Reporting other columns for the table.", logFile);
            }
            ReportColumns(otherColumns, tableName);
            flag = verbosity < 4;
            if (!flag)
            {
                s(context, "Finished processing metadata for the table " + tableName, logFile);
            }

        }

        /// <summary>
        /// Maps each display name from the setting to a customization type. Most types accept two
        /// spellings, such as CRM Fields or Custom Event Fields for crmCustomField. Each entry is
        /// trimmed and compared through wn.er, and a matching entry is overwritten in place. An
        /// entry that matches nothing stays as it came from wn.cc, untrimmed. wn.gK then builds the
        /// result from the whole array.
        /// </summary>
        private AXI<string> ParseCustomFieldTypes(string value)
        {
            string[] types = wn.cc(value, true);
            for (int index = 0; index < types.Length;index++ )
            {
                string type = types[index].Trim();
                bool flag = (!wn.er("CRM Fields", type) && !wn.er("Custom Event Fields", type));
                if (!flag)
                {
                    types[index] = "crmCustomField";
                }
                else
                {
                    flag = (!wn.er("Entity Fields", type) && !wn.er("Custom Entity Fields", type));
                    if (!flag)
                    {
                        types[index] = "entityCustomField";
                    }
                    else
                    {
                        flag = (!wn.er("Item Fields", type) && !wn.er("Custom Item Fields", type));
                        if (!flag)
                        {
                            types[index] ="itemCustomField";
                        }
                        else
                        {
                            flag = (!wn.er("Other Record Fields", type) && !wn.er("Other Custom Fields", type));
                            if (!flag)
                            {
                                types[index] = "otherCustomField";
                            }
                            else
                            {
                                flag = (!wn.er("Transaction Body Fields", type) && !wn.er("Custom Body Fields", type));
                                if (!flag)
                                {
                                    types[index] = "transactionBodyCustomField";
                                }
                                else
                                {
                                    flag = (!wn.er("Transaction Line Fields", type) && !wn.er("Custom Column Fields", type));
                                    if (!flag)
                                    {
                                        types[index] = "transactionColumnCustomField";
                                    }
                                    else
                                    {
                                        flag = !wn.er("Item Number Fields", type);
                                        if (!flag)
                                        {
                                            types[index] = "itemNumberCustomField";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            AXI<string> result = wn.gK(types);
            return result;
        }
        /// <summary>
        /// Fills records with the custom field definitions of one customization type. The cache is
        /// used only when wn.sT holds for both the GenerateHTTPTestFile and HTTPTestFile settings;
        /// otherwise each call fetches through quL. On the cached path, the whole check, create,
        /// fetch and store sequence runs under SyncRoot, so a second caller that wants the same key
        /// and type waits, then reads the stored list.
        /// </summary>
        private void LoadCustomFields(string customizationType)
        {
            bool useCache = wn.sT(N.oG("GenerateHTTPTestFile")) && wn.sT(N.oG("HTTPTestFile"));
            bool lockTaken;
            Object lockObject = null;
            bool flag = !useCache;
            if (!flag)
            {
                // records gets a fresh list first, so the fetch below fills a new list instead of
                // one that the cache already holds.
                records = new qhu<qeR>();
                lockTaken = false;
                try
                {
                    Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
                    flag = !CustomFieldCache.ContainsKey(N.oG(qyP.T)) || !CustomFieldCache.M(N.oG(qyP.T)).J.ContainsKey(customizationType);
                    if (!flag)
                    {
                        records = CustomFieldCache.M(N.oG(qyP.T)).J.M(customizationType);
                    }
                    else
                    {
                        // The cache entry for the qyP.T value is created on first use. Its J map
                        // holds one record list per customization type.
                        qJb cacheEntry = null;
                        flag = CustomFieldCache.ContainsKey(N.oG(qyP.T));
                        if (!flag)
                        {
                            cacheEntry = new qJb();
                            CustomFieldCache.H(N.oG(qyP.T), cacheEntry);
                        }
                        else
                        {
                            cacheEntry = CustomFieldCache.M(N.oG(qyP.T));
                        }
                        flag = cacheEntry.J.ContainsKey(customizationType);
                        if (!flag)
                        {
                            // The type and includeinactives false go into dhh before the fetch.
                            // The same list object that GT filled is then stored in the cache, so
                            // every later reader of that type shares it.
                            dhh.PP("customizationtype", customizationType);
                            dhh.PP("includeinactives", "false");
                            d(new quL(), resultContext, dhh, this);
                            cacheEntry.J.H(customizationType, records);
                        }
                        else
                        {
                            records = cacheEntry.J.M(customizationType);
                        }
                    }
                }
                finally
                {
                    // lockTaken is passed by ref to Monitor.Enter, so Exit runs only when the lock
                    // was actually acquired, including when the fetch throws.
                    flag = !lockTaken;
                    if (!flag)
                    {
                        Monitor.Exit(lockObject);
                    }
                }
            }
            else
            {
                // On the uncached path, the same fetch fills a fresh list and nothing is stored.
                records = new qhu<qeR>();
                dhh.PP("customizationtype", customizationType);
                dhh.PP("includeinactives", "false");
                this.d(new quL(), resultContext, dhh, this);
            }
        }
        /// <summary>
        /// Fills ColumnOverrideMap from GlobalColumnOverrides, keyed by each row's first entry, and
        /// RecordTypeIdMap from OtherRecordTypeIds read as pairs. The test on ColumnOverrideMap.a()
        /// is made once outside InitLock and again inside it, so a thread that waited for the lock
        /// re-reads the state before filling the maps.
        /// </summary>
        private static void InitializeStaticMaps()
        {
            string lockObject = null;
            bool flag = !(ColumnOverrideMap.a() == 0);
            if (!flag)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(lockObject = InitLock, ref lockTaken);
                    flag = !(ColumnOverrideMap.a() == 0);
                    if (!flag)
                    {
                        for (int i = 0; i < GlobalColumnOverrides.Length; i++)
                        {
                            ColumnOverrideMap.H(GlobalColumnOverrides[i][0], GlobalColumnOverrides[i]);
                        }
                        // i steps by two: each even slot holds a record type name and the next odd
                        // slot holds the id stored for it. OtherRecordTypeIds holds 17 such pairs.
                        for (int i = 0; i < OtherRecordTypeIds.Length; i += 2)
                        {
                            RecordTypeIdMap.H(OtherRecordTypeIds[i], OtherRecordTypeIds[i+1]);
                        }
                    }

                }
                finally
                {
                    flag = !lockTaken;
                    if (!flag)
                    {
                        Monitor.Exit(lockObject);
                    }
                }
            }                
            
        }
        /// <summary>
        /// Hands key to CustomFieldCache.f when the cache has an entry for it. It holds the same
        /// SyncRoot lock that LoadCustomFields takes, so it cannot interleave with a cached fetch.
        /// </summary>
        public static void s(string key)
        {
            bool lockTaken = false;
            object lockObject = null;
            try
            {
                Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
                bool flag = !CustomFieldCache.ContainsKey(key);
                if (!flag)
                {
                    CustomFieldCache.f(key);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Appends each record delivered to it to records. Fetches in this class pass this object
        /// as the Aey argument and read records afterwards, which is why callers clear or replace
        /// records first.
        /// </summary>
        public void GT(qeR record)
        {
            records.Add(record);
        }
        /// <summary>
        /// Turns the entries under prefix (attribute or element) of a schema record into
        /// ColumnSettings; each entry's type, values, list flags and criteria data sit at the same
        /// index under prefixed keys. Each name is a path whose parts are joined by '.' or ','. The
        /// path becomes a column name with underscores, is filtered by ColumnName, list and
        /// aggregate rules, gets a data type and size, is patched from the override tables and is
        /// inserted into keyColumns or otherColumns. Parents must come before their children,
        /// because the locals only know earlier entries.
        /// </summary>
        private void AddSchemaColumns(qeR record, string prefix, string tableRoot, string listName)
        {
            // recordRefs holds paths typed platformCore:RecordRef, aggregateParents holds the
            // names of list aggregates, and aggregateFields holds the paths turned into
            // aggregates. All three see only the entries that came earlier in this pass.
            qhu<string> aggregateParents = new qhu<string>(), recordRefs = new qhu<string>();
            qhu<string> aggregateFields = new qhu<string>();
            for (int index = 0; index < record.jh(prefix); index++)
            {
                bool isKey = false;
                string name = record.PN(prefix, index);
                string path = name;
                bool hidden = false;
                // For a dotted path, the part after the last dot is the child and the rest is the
                // parent. A child of a RecordRef is hidden unless its lowercase name is in
                // referenceFields, so with the default list a ref's internalId and name stay
                // visible. When aggregateMode matches Ignore through qqw.f, a child of an
                // aggregate is hidden as well. Dots then become underscores.
                bool flag = path.IndexOf('.') <= 0;
                if (!flag)
                {
                    string childName = qqw.t(name, name.LastIndexOf('.') + 1);
                    string parentName = qqw.W(name, 0, name.LastIndexOf('.'));
                    flag = !recordRefs.Contains(parentName) || referenceFields.Contains(childName.ToLower());
                    if (!flag)
                    {
                        hidden = true;
                    }
                    else
                    {
                        flag = !qqw.f(aggregateMode, "Ignore") || !aggregateFields.Contains(parentName);
                        if (!flag)
                        {
                            hidden = true;
                        }
                    }
                    name = name.Replace(".", "_");
                }
                // Comma paths are taken apart from the already underscored name, and only the
                // RecordRef rule applies to them, not the aggregate one.
                flag = path.IndexOf(',') <= 0;
                if (!flag)
                {
                    string childName = qqw.t(name, name.LastIndexOf(',') + 1);
                    string parentName = qqw.W(name, 0, name.LastIndexOf(','));
                    flag = !recordRefs.Contains(parentName) || referenceFields.Contains(childName.ToLower());
                    if (!flag)
                    {
                        hidden = true;
                    }
                    name = name.Replace(",", "_");
                }
                // hasCustomFieldList is set for a path under listName that ends in customFieldList
                // and has exactly three comma parts, or that continues with
                // addressbookAddress,customFieldList after its second comma. secondComma is
                // counted from just past the first comma, so firstComma + secondComma + 2 is the
                // position just past the second comma. FE reads the flag after both passes.
                flag = wn.sT(listName) || !path.StartsWith(listName + ",") || !path.EndsWith("customFieldList");
                if (!flag)
                {
                    int firstComma = path.IndexOf(',');
                    int secondComma = qqw.t(path, firstComma + 1).IndexOf(',');
                    string rest = qqw.t(path, firstComma + secondComma + 2);
                    flag = secondComma <= -1 || !(rest.IndexOf(',') == -1);
                    if (!flag)
                    {
                        hasCustomFieldList = true;
                    }
                    else
                    {
                        flag = !rest.Equals("addressbookAddress,customFieldList");
                        if (!flag)
                        {
                            hasCustomFieldList = true;
                        }
                    }
                }
                string schemaType = record.PN(prefix + "type", index);
                string internalType = schemaType;
                string values = record.PN(prefix + "values", index);
                string references = "";
                // A name that matches internalid through qqw.f becomes a key. In a list table it
                // also gets tableRoot.InternalId, which ReportColumns writes as References.
                flag = !qqw.f(name, "internalid");
                if (!flag)
                {
                    isKey = true;
                    flag = wn.sT(listName);
                    if (!flag)
                    {
                        references = tableRoot + ".InternalId";
                    }
                }
                // RecordRef paths are recorded before the filters below, so their children are
                // recognised even when the ref itself is skipped.
                flag = !schemaType.Equals("platformCore:RecordRef");
                if (!flag)
                {
                    recordRefs.Add(path);
                }
                bool containsList = wn.ee(record.PN(prefix + "containslist", index), false);
                // When wn.sT fails for columnName, every other name is skipped. The check comes
                // after the bookkeeping above, so the one column that is kept is still hidden
                // correctly.
                flag = wn.sT(columnName) || qqw.f(name, columnName);
                if (!flag)
                {
                    continue;
                }
                // An entry flagged onlist is skipped unless it contains a list or, when wn.sT
                // fails for listName, its name begins with listName. Under that same listName
                // condition, an entry whose name equals listName is always skipped.
                flag = (!wn.ee(record.PN(prefix + "onlist", index), false) || containsList || !wn.sT(listName) && name.StartsWith(listName)) && (wn.sT(listName) || !listName.Equals(name));
                if (!flag)
                {
                    continue;
                }
                // An onlist entry whose name extends an earlier aggregate parent counts as nested.
                // A nested entry is skipped unless it contains a list, in which case it is kept
                // but hidden.
                bool nested = false;
                flag = !wn.ee(record.PN(prefix + "onlist", index), false);
                if (!flag)
                {
                    for (int parentIndex = 0; parentIndex < aggregateParents.C(); parentIndex++)
                    {
                        string parentName = aggregateParents.f(parentIndex);
                        flag = name.Length <= parentName.Length || !name.StartsWith(parentName);
                        if (!flag)
                        {
                            nested = true;
                            flag = !containsList;
                            if (!flag)
                            {
                                hidden = true;
                            }
                            break;
                        }
                    }
                }

                flag = !nested ? true : hidden;
                if (!flag)
                {
                    continue;
                }
                // This branch handles entries where wn.sT holds for values and the type does not
                // start with xsd:. An entry that contains a list becomes an aggregate column:
                // base.X() is appended to its name, its internal type becomes aggregate, it is
                // hidden when aggregateMode is Ignore, and its path is kept so that its children
                // hide in that mode. Any other such entry is skipped unless it is already hidden.
                flag = !wn.sT(values) || schemaType.IndexOf("xsd:") == 0;
                if (!flag)
                {
                    flag = !containsList;
                    if (!flag)
                    {
                        // An aggregate becomes a parent for later onlist entries only if it lies
                        // under listName_, or if wn.sT holds for listName.
                        flag = !wn.sT(listName) && !name.StartsWith(listName + "_");
                        if (!flag)
                        {
                            aggregateParents.Add(name);
                        }
                        name = name + base.X();
                        internalType = "aggregate";
                        flag = !qqw.f(aggregateMode, "Ignore");
                        if (!flag)
                        {
                            hidden = true;
                        }
                        aggregateFields.Add(path);
                    }
                    else
                    {
                        flag = hidden;
                        if (!flag)
                        {
                            continue;
                        }
                    }
                }
                // In a list table without keepListPrefix, only keys and names under listName_ pass
                // this test; when wn.sT holds for listName, every name passes.
                flag = keepListPrefix || isKey || name.StartsWith(listName + "_") || wn.sT(listName);
                if (!flag)
                {
                    continue;
                }
                // normalized becomes false only for a list table's columns that are not under
                // listName_, are not keys and are not lastModifiedDate.
                bool normalized = true;
                flag = wn.sT(listName) || name.StartsWith(listName + "_") || isKey || name.Equals("lastModifiedDate");
                if (!flag)
                {
                    normalized = false;
                }
                bool isList = false;
                // listName.Length + 1 is the first position after listName_. The segment that
                // follows the prefix is dropped when an underscore sits past index 0 of the
                // remaining text, so itemList_item_quantity is meant to become itemList_quantity,
                // or just quantity when keepListPrefix is false. A result matching replaceAll
                // through wn.er is skipped.
                flag = wn.sT(listName) || !name.StartsWith(listName + "_");
                if (!flag)
                {
                    string suffix = qqw.t(name, listName.Length + 1);
                    flag = suffix.IndexOf('_') <= 0;
                    if (!flag)
                    {
                        suffix = qqw.t(suffix, suffix.IndexOf('_') + 1);
                    }

                    name = qqw.W(name, 0, listName.Length + 1) + suffix;
                    flag = keepListPrefix;
                    if (!flag)
                    {
                        name = qqw.W(name, listName.Length + 1, name.Length);
                    }

                    flag = !wn.er(name, "replaceAll");
                    if (!flag)
                    {
                        continue;
                    }
                    isList = true;
                }

                // Schema types are lowercased and mapped: xsd:date and xsd:datetime to datetime,
                // xsd:long to long, xsd:double to decimal or double by useDecimal, xsd:boolean to
                // boolean and xsd:int to int. Anything else, platformCore:RecordRef included, is
                // reported as string.
                schemaType = schemaType.ToLower();
                flag = !schemaType.Equals("xsd:date") && !schemaType.Equals("xsd:datetime");
                if (!flag)
                {
                    schemaType = "datetime";
                }
                else
                {
                    flag = !schemaType.Equals("xsd:long");
                    if (!flag)
                    {
                        schemaType = "long";
                    }
                    else
                    {
                        flag = !schemaType.Equals("xsd:double");
                        if (!flag)
                        {
                            schemaType = useDecimal ? "decimal" : "double";
                        }
                        else
                        {
                            flag = !schemaType.Equals("xsd:boolean");
                            if (!flag)
                            {
                                schemaType = "boolean";
                            }
                            else
                            {
                                flag = !schemaType.Equals("xsd:int");
                                if (!flag)
                                {
                                    schemaType = "int";
                                }
                                else
                                {
                                    schemaType = "string";
                                }
                            }
                        }
                    }
                }
                // The meaning of each field follows from what ReportColumns writes: i is written
                // as References, F as normalized, C as ishidden, G as other:internalcolumnname, c
                // as other:internaltype, o as other:criteriatype and dje as other:islist.
                ColumnSettings column = new ColumnSettings();
                column.i = references;
                column.F = normalized;
                column.C = hidden;
                column.G = path;
                column.c = internalType;
                column.o = record.PN(prefix + "criteriatype", index);
                column.dje = isList;
                // A criteria type longer than six characters also gives the select type.
                // Substring(6) drops the first six characters, so SearchStringField yields
                // searchcolumnStringField. The length test keeps Substring from throwing on short
                // values.
                flag = column.o.Length <= 6;
                if (!flag)
                {
                    column.W = "searchcolumn" + record.PN(prefix + "criteriatype", index).Substring(6);
                    // For a comma or dotted path, the criteria column name gets the path tail from
                    // the first comma appended, or from the first dot when there is no comma, but
                    // only when wn.sT fails for that name. Flat paths take the criteria column
                    // name as given.
                    flag = path.IndexOf(',') <= -1 && !(path.IndexOf('.') > -1);
                    if (!flag)
                    {
                        column.djd = record.PN(prefix + "criteriacolumnname", index);
                        flag = wn.sT(column.djd);
                        if (!flag)
                        {
                            column.djd += path.IndexOf(',') > -1 ? qqw.t(path, path.IndexOf(',')) : qqw.t(path, path.IndexOf('.'));
                        }

                    }
                    else
                    {
                        column.djd = record.PN(prefix + "criteriacolumnname", index);
                    }

                }

                // ReportColumns writes S as DataTypeName, D (after FormatColumnName) as
                // columnname, V as other:searchcolumn and djf as IsKey.
                column.S = schemaType;
                flag = !column.S.Equals("double") || !useDecimal;
                if (!flag)
                {
                    column.S = "decimal";
                }
                column.D = name;
                column.V = record.PN(prefix + "searchcolumn", index);
                column.djf = isKey;
                // String sizes are picked in this order: an entry in columnSizes for the lowercase
                // name; internalIdColumnSize for names internalid or ending in _internalid;
                // aggregateColumnSize for aggregates; defaultColumnSize; then 5000 for aggregates,
                // 2000 for the long text paths and 250 for everything else. Each size setting
                // takes part only when wn.sT fails for it.
                flag = !schemaType.Equals("string");
                if (!flag)
                {
                    string lowerName = column.D.ToLower();
                    flag = !columnSizes.ContainsKey(lowerName);
                    if (!flag)
                    {
                        column.J = columnSizes.M(lowerName);
                    }
                    else
                    {
                        flag = wn.sT(internalIdColumnSize) || (!lowerName.Equals("internalid") && !lowerName.EndsWith("_internalid"));
                        if (!flag)
                        {
                            column.J = internalIdColumnSize;
                        }
                        else
                        {
                            flag = wn.sT(aggregateColumnSize) || !internalType.Equals("aggregate");
                            if (!flag)
                            {
                                column.J = aggregateColumnSize;
                            }
                            else
                            {
                                flag = !schemaType.Equals("string") || wn.sT(defaultColumnSize);
                                if (!flag)
                                {
                                    column.J = defaultColumnSize;
                                }
                                else
                                {
                                    flag = !internalType.Equals("aggregate");
                                    if (!flag)
                                    {
                                        column.J = "5000";
                                    }
                                    else
                                    {
                                        flag = !IsLongTextField(column.G);
                                        if (!flag)
                                        {
                                            column.J = "2000";
                                        }
                                        else
                                        {
                                            column.J = "250";
                                        }

                                    }

                                }

                            }

                        }

                    }

                }

                // l, written as other:maxoccurance, comes from the record-level maxoccurs value,
                // so it is the same for every column of the record. E, written as isnullable, is
                // true when wn.s gives 0 for the elementminoccurs entry at this index and the
                // column is not a key.
                column.X = values;
                column.l = wn.sT(record.jQ("maxoccurs")) ? "" : record.jQ("maxoccurs");
                column.E = (wn.s(record.PN("elementminoccurs", index), 0) == 0) && !column.djf;
                column.v = false;
                // A table override for this path fills djd, V, o and W, each only where wn.sT
                // holds for the column's own value. Paths without a table override go to the
                // global override instead, so a column never takes both.
                flag = !columnOverrides.ContainsKey(column.G);
                if (!flag)
                {
                    ColumnSettings columnOverride = columnOverrides.M(column.G);
                    flag = !wn.sT(column.djd);
                    if (!flag)
                    {
                        column.djd = columnOverride.djd;
                    }

                    flag = !wn.sT(column.V);
                    if (!flag)
                    {
                        column.V = columnOverride.V;
                    }

                    flag = !wn.sT(column.o);
                    if (!flag)
                    {
                        column.o = columnOverride.o;
                    }

                    flag = !wn.sT(column.W);
                    if (!flag)
                    {
                        column.W = columnOverride.W;
                    }
                }
                else
                {
                    this.ApplyGlobalOverride(column);
                }

                // Keys go to keyColumns and everything else goes to otherColumns, both through
                // InsertColumn.
                flag = !column.djf;
                if (!flag)
                {
                    InsertColumn(keyColumns, column);
                }
                else
                {
                    InsertColumn(otherColumns, column);
                }

            }

        }
        /// <summary>
        /// Fixed columns for a custom list: the int valueId key plus value, isInactive and
        /// Abbreviation, each mapped to a customValueList,customValue path. valueId is appended to
        /// keyColumns directly, while the others go through InsertColumn. CreateColumn supplies the
        /// size and the string search defaults, which are then retyped here.
        /// </summary>
        private void AddCustomListColumns()
        {
            ColumnSettings valueId = CreateColumn("valueId", "valueId");
            valueId.S = "int";
            valueId.c = "int";
            valueId.G = "customValueList,customValue,valueId";
            valueId.djf = true;
            keyColumns.Add(valueId);
            ColumnSettings value = CreateColumn("value", "value");
            value.S = "string";
            value.c = "string";
            value.G = "customValueList,customValue,value";
            InsertColumn(otherColumns, value);
            ColumnSettings isInactive = CreateColumn("isInactive", "isinactive");
            isInactive.S = "boolean";
            isInactive.c = "boolean";
            isInactive.G = "customValueList,customValue,isInactive";
            InsertColumn(otherColumns, isInactive);
            ColumnSettings abbreviation = CreateColumn("Abbreviation", "abbreviation");
            abbreviation.S = "string";
            abbreviation.c = "string";
            abbreviation.G = "customValueList,customValue,abbreviation";
            InsertColumn(otherColumns, abbreviation);
        }
        /// <summary>
        /// True for exactly nine names, compared with case-sensitive string.Equals.
        /// AddSchemaColumns passes the column path, so a dotted or comma path never matches and
        /// falls to size 250.
        /// </summary>
        private bool IsLongTextField(string name)
        {
            bool result = false;
            bool flag = (!name.Equals("memo") && !name.Equals("note") && !name.Equals("comments") && !name.Equals("message") && !name.Equals("newSolutionFromMsg") && !name.Equals("escalationMessage") && !name.Equals("incomingMessage") && !name.Equals("outgoingMessage") && !name.Equals("searchSolution"));
            if (!flag)
            {
                result = true;
            }
            bool isLongText = result;
            return isLongText;
        }
        /// <summary>
        /// Shorthand for table-level custom fields, with an empty list name and an empty parent
        /// column.
        /// </summary>
        private void AddCustomFields(string recordType, string customizationType)
        {
            this.AddCustomFields(recordType, customizationType, "", "");
        }
        /// <summary>
        /// Adds a column for each record in records whose field applies to recordType. Before the
        /// loop, the record type decides whether all fields apply (CustomTransaction,
        /// InventoryNumber, ResourceAllocation, or any item custom field on other types), which
        /// flag names the record type (AppliesToCase, AppliesToMfgProjectTask, AppliesToEvent or
        /// AppliesToProject), and whether TimeBill is looked up as Time.
        /// </summary>
        private void AddCustomFields(string recordType, string customizationType, string listName, string parentColumn)
        {
            string appliesToField = "";
            string recordTypeId = "";
            bool includeAll = false;
            bool flag = !recordType.Equals("CustomTransaction") && !wn.er(recordType, "InventoryNumber");
            if (!flag)
            {
                includeAll = true;
            }
            else
            {
                flag = !qqw.f(recordType, "SupportCase");
                if (!flag)
                {
                    appliesToField = "AppliesToCase";
                }
                else
                {
                    flag = !qqw.f(recordType, "ManufacturingOperationTask");
                    if (!flag)
                    {
                        appliesToField = "AppliesToMfgProjectTask";
                    }
                    else
                    {
                        flag = !qqw.f(recordType, "CalendarEvent");
                        if (!flag)
                        {
                            appliesToField = "AppliesToEvent";
                        }
                        else
                        {
                            flag = !qqw.f(recordType, "Job");
                            if (!flag)
                            {
                                appliesToField = "AppliesToProject";
                            }
                            else
                            {
                                flag = !qqw.f(recordType, "TimeBill");
                                if (!flag)
                                {
                                    recordType = "Time";
                                }
                                else
                                {
                                    flag = !qqw.f(recordType, "ResourceAllocation") && !customizationType.Equals("itemCustomField");
                                    if (!flag)
                                    {
                                        includeAll = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // otherCustomField on a record type in RecordTypeIdMap matches by type id. Transaction
            // body and column fields read flags prefixed body and col. Entity, crm and item fields
            // use the prefix appliesTo. Every other case leaves the prefix empty and matches on
            // type id or name.
            string fieldPrefix = "";
            flag = !customizationType.Equals("otherCustomField") || !RecordTypeIdMap.ContainsKey(recordType);
            if (!flag)
            {
                recordTypeId = RecordTypeIdMap.M(recordType);
            }
            else
            {
                flag = !customizationType.Equals("transactionBodyCustomField");
                if (!flag)
                {
                    fieldPrefix = "body";
                }
                else
                {
                    flag = !customizationType.Equals("transactionColumnCustomField");
                    if (!flag)
                    {
                        fieldPrefix = "col";
                    }
                    else
                    {
                        flag = !customizationType.Equals("otherCustomField");
                        if (!flag)
                        {
                            fieldPrefix = "";
                        }
                        else
                        {
                            flag = !customizationType.Equals("entityCustomField") && !customizationType.Equals("crmCustomField") && !customizationType.Equals("itemCustomField");
                            if (!flag)
                            {
                                fieldPrefix = "appliesTo";
                            }
                        }
                    }
                }
            }
            // The naming settings are read once per call: qyP.aI decides whether names go through
            // wn.Ug, and qyP.aD decides naming by script id.
            bool isExpenseList = "expenseList".Equals(listName);
            bool upperCaseNames = false;
            upperCaseNames = N.iA(qyP.aI, upperCaseNames);
            bool useScriptId = N.iA(qyP.aD, false);
            for (int index = 0; index < records.C(); index++)
            {
                qeR record = records.f(index);
                bool include = includeAll;
                flag = include;
                if (!flag)
                {
                    flag = wn.sT(fieldPrefix);
                    if (!flag)
                    {
                        // A field in an expense list is included outright when its prefixed
                        // expense flag reads as true, for example colexpense for column fields.
                        flag = !isExpenseList || !wn.ee(record.jQ(fieldPrefix + "expense"), false);
                        if (!flag)
                        {
                            include = true;
                        }
                        else
                        {
                            // Any found searchIndex, 0 included, selects the per-search flag.
                            // Index -1 falls back to the record type name.
                            flag = searchIndex <= -1;
                            if (!flag)
                            {
                                flag = !customizationType.Equals("transactionBodyCustomField");
                                if (!flag)
                                {
                                    // Body fields read the flag named by qyP.h at searchIndex, and
                                    // other prefixed types read the one named by qyP.b. Without an
                                    // index, the flag name is the prefix plus the record type, for
                                    // example appliesToCustomer.
                                    include = wn.ee(record.jQ(fieldPrefix + qyP.h[searchIndex]), false);
                                }
                                else
                                {
                                    include = wn.ee(record.jQ(fieldPrefix + qyP.b[searchIndex]), false);
                                }
                            }
                            else
                            {
                                include = wn.ee(record.jQ(fieldPrefix + recordType), false);
                            }
                        }
                    }
                    else
                    {
                        // Unprefixed types match when the mapped type id equals
                        // rectype_internalid, or when rectype_name with its spaces removed matches
                        // recordType through qqw.f, so Inventory Item is compared as
                        // InventoryItem.
                        flag = wn.sT(recordTypeId) || !recordTypeId.Equals(record.jQ("rectype_internalid"));
                        if (!flag)
                        {
                            include = true;
                        }
                        else
                        {
                            flag = wn.sT(record.jQ("rectype_name")) || !qqw.f(recordType, record.jQ("rectype_name").Replace(" ", ""));
                            if (!flag)
                            {
                                include = true;
                            }
                        }
                    }
                    // A record that is not yet included can still be added by the record type's
                    // own flag, such as AppliesToCase for SupportCase.
                    flag = include || wn.sT(appliesToField);
                    if (!flag)
                    {
                        include = wn.ee(record.jQ(appliesToField), false);
                    }
                }
                flag = !include;
                if (!flag)
                {
                    // The search row internal id becomes both K and G, and the parent column goes
                    // into t. For a custom segment whose script id contains _cseg, p keeps the
                    // original id, which is written as other:origscriptid. Q is then cut just past
                    // the underscore before cseg: in custbody_cseg_region, _cseg starts at 8, so
                    // the cut starts at 9.
                    bool isSegment = !wn.sT(record.jQ("customsegment_internalid"));
                    ColumnSettings field = new ColumnSettings();
                    field.K = record.jQ("searchrow_internalid");
                    field.Q = record.jQ("scriptid");
                    field.G = record.jQ("searchrow_internalid");
                    field.t = parentColumn;
                    flag = !isSegment || !(field.Q.IndexOf("_cseg") > -1);
                    if (!flag)
                    {
                        string scriptId = field.p = field.Q;
                        field.Q = qqw.t(scriptId, scriptId.IndexOf("_cseg") + 1);
                    }

                    // With script id naming, an apiVersion above 2013 names the column from Q,
                    // otherwise from the internal id K. Without script id naming, the label is
                    // used. Each of the three choices passes through wn.UL.
                    flag = !useScriptId;
                    if (!flag)
                    {
                        flag = !(apiVersion > 2013d);
                        if (!flag)
                        {
                            field.D = wn.UL(field.Q);
                        }
                        else
                        {
                            field.D = wn.UL(field.K);
                        }
                    }
                    else
                    {
                        field.D = wn.UL(record.jQ("label"));
                    }

                    // List fields get the listName_ prefix and the list mark before the upper-case
                    // step, so the prefix goes through wn.Ug too.
                    flag = wn.sT(listName);
                    if (!flag)
                    {
                        field.D = listName + "_" + field.D;
                        field.dje = true;
                    }

                    flag = !upperCaseNames;
                    if (!flag)
                    {
                        field.D = wn.Ug(field.D);
                    }

                    // The raw field type in c drives the type, search and size choices in
                    // AddCustomField.
                    field.c = record.jQ("fieldtype");
                    AddCustomField(field);
                }

            }

        }
        /// <summary>
        /// Adds a column for each custom field of the fetched custom record definition, reading the
        /// indexed customfieldlist_customfield_ entries of records.f(0). The loop bound comes from
        /// the internalid entries. Naming follows AddCustomFields, except that the label is used as
        /// read, without wn.UL, and no list prefix is added.
        /// </summary>
        private void AddCustomRecordFields()
        {
            bool upperCaseNames = false;
            upperCaseNames = N.iA(qyP.aI, false);
            bool useScriptId = N.iA(qyP.aD, false);
            qeR record = records.f(0);
            int count = record.jh("customfieldlist_customfield_internalid");
            for (int index = 0; index < count; index++)
            {
                ColumnSettings field = new ColumnSettings();
                field.Q = record.PN("customfieldlist_customfield_scriptid", index);
                field.G = field.K = record.PN("customfieldlist_customfield_internalid", index);
                bool flag = !useScriptId;
                if (!flag)
                {
                    flag = !(apiVersion > 2013d);
                    if (!flag)
                    {
                        field.D = wn.UL(field.Q);
                    }
                    else
                    {
                        field.D = wn.UL(field.K);
                    }
                }
                else
                {
                    field.D = record.PN("customfieldlist_customfield_label", index);
                }

                flag = !upperCaseNames;
                if (!flag)
                {
                    field.D = wn.Ug(field.D);
                }

                field.c = record.PN("customfieldlist_customfield_fieldtype", index);
                AddCustomField(field);
            }

        }
        /// <summary>
        /// Completes a custom field column and inserts it. The name is first made unique against
        /// otherColumns. The column is marked custom (other:iscustom), nullable, non-key and
        /// writable, and its path also becomes its search and criteria column. The field type in c
        /// then sets the data type, criteria type, select type and size. Help and inline HTML
        /// fields return without adding a column.
        /// </summary>
        private void AddCustomField(ColumnSettings field)
        {
            field.D = GetUniqueName(otherColumns, field.D);
            bool add = true;
            field.djf = false;
            field.k = true;
            field.E = true;
            field.v = false;
            field.V = field.G;
            field.djd = field.G;
            bool flag = !field.c.Equals("_help") && !field.c.Equals("_inlineHTML");
            if (!flag)
            {
                return;
            }
            // Date-like types map _datetime to datetime, _date to date and _timeOfDay to time.
            // Time of day gets no criteria type, and all three get the date select type.
            flag = !field.c.Equals("_datetime") && !field.c.Equals("_date") && !field.c.Equals("_timeOfDay");
            if (!flag)
            {
                flag = !field.c.Equals("_datetime");
                if (!flag)
                {
                    field.S = "datetime";
                }
                else{
                flag = !field.c.Equals("_date");
                if (!flag)
                {
                    field.S = "date";
                }
                else{
                    flag = !field.c.Equals("_timeOfDay");
                    if (!flag)
                    {
                        field.S = "time";
                    }}}

                field.o = field.c.Equals("_timeOfDay") ? "" : "SearchDateCustomField";
                field.W = "SearchColumnDateCustomField";
            }
            else
            {
                // Currency, decimal and percent fields follow useDecimal, just as schema doubles
                // do. _integerNumber becomes long.
                flag = !field.c.Equals("_currency") && !field.c.Equals("_decimalNumber") && !field.c.Equals("_percent");
                if (!flag)
                {
                    field.S = useDecimal ? "decimal" : "double";
                    field.o = "SearchDoubleCustomField";
                    field.W = "SearchColumnDoubleCustomField";
                }
                else
                {
                    flag = !field.c.Equals("_checkBox");
                    if (!flag)
                    {
                        field.S = "boolean";
                        field.o = "SearchBooleanCustomField";
                        field.W = "SearchColumnBooleanCustomField";
                    }
                    else
                    {
                        flag = !field.c.Equals("_integerNumber");
                        if (!flag)
                        {
                            field.S = "long";
                            field.o = "SearchLongCustomField";
                            field.W = "SearchColumnLongCustomField";
                        }
                        else
                        {
                            // Text sizes are 300 for free-form text, 4000 for a text area and 5000
                            // for long or rich text.
                            flag = !field.c.Equals("_freeFormText");
                            if (!flag)
                            {
                                field.J = "300";
                                field.S = "string";
                                field.o = "SearchStringCustomField";
                                field.W = "SearchColumnStringCustomField";
                            }
                            else
                            {
                                flag = !field.c.Equals("_textArea");
                                if (!flag)
                                {
                                    field.J = "4000";
                                    field.S = "string";
                                    field.o = "SearchStringCustomField";
                                    field.W = "SearchColumnStringCustomField";
                                }
                                else
                                {
                                    flag = !field.c.Equals("_longText") && !field.c.Equals("_richText");
                                    if (!flag)
                                    {
                                        field.J = "5000";
                                        field.S = "string";
                                        field.o = "SearchStringCustomField";
                                        field.W = "SearchColumnStringCustomField";
                                    }
                                    else
                                    {
                                        // Reference-like types (multi-select, document, image and
                                        // list record) are reported as strings, with three extra
                                        // columns for the reference's internal id, external id and
                                        // type. When wn.sT fails for aggregateColumnSize the size
                                        // still comes from defaultColumnSize; otherwise
                                        // defaultColumnSize is used when set, else 2000.
                                        flag = !field.c.Equals("_multipleSelect") && !field.c.Equals("_document") && !field.c.Equals("_image") && !field.c.Equals("_listRecord");
                                        if (!flag)
                                        {
                                            field.S = "string";
                                            field.o = "SearchMultiSelectCustomField";
                                            flag = !field.c.Equals("_multipleSelect");
                                            if (!flag)
                                            {
                                                field.W = "SearchColumnMultiSelectCustomField";
                                            }
                                            else{
                                                field.W = "SearchColumnSelectCustomField";}

                                            flag = wn.sT(aggregateColumnSize);
                                            if (!flag)
                                            {
                                                field.J = defaultColumnSize;
                                            }
                                            else
                                            {
                                                flag = wn.sT(defaultColumnSize);
                                                if (!flag)
                                                {
                                                    field.J = defaultColumnSize;
                                                }
                                                else{
                                                    field.J = "2000";
                                                    }
                                            }


                                            // field.a receives each extra column before its D and
                                            // G are extended below. The extra names end in
                                            // _internalId, _externalId and _typeId, and their
                                            // paths end in .internalId, .externalId and .typeId.
                                            ColumnSettings idColumn = new ColumnSettings();
                                            ColumnSettings externalIdColumn = new ColumnSettings();
                                            ColumnSettings typeColumn = new ColumnSettings();
                                            field.a(idColumn);
                                            field.a(externalIdColumn);
                                            field.a(typeColumn);
                                            flag = wn.sT(internalIdColumnSize);
                                            if (!flag)
                                            {
                                                idColumn.J = internalIdColumnSize;
                                            }

                                            idColumn.D = idColumn.D + "_internalId";
                                            idColumn.G = idColumn.G + ".internalId";
                                            externalIdColumn.D = externalIdColumn.D + "_externalId";
                                            externalIdColumn.G = externalIdColumn.G + ".externalId";
                                            typeColumn.D = typeColumn.D + "_typeId";
                                            typeColumn.G = typeColumn.G + ".typeId";
                                            // For a multi-select, the extra names become plural,
                                            // such as _internalIds, and the id column takes the
                                            // size of the external id column.
                                            flag = !field.c.Equals("_multipleSelect");
                                            if (!flag)
                                            {
                                                idColumn.D += "s";
                                                idColumn.J = externalIdColumn.J;
                                                externalIdColumn.D += "s";
                                                typeColumn.D += "s";
                                            }

                                            // Each extra column is inserted only when
                                            // referenceFields lists it. The field itself is added
                                            // only when referenceFields contains name, so with the
                                            // default InternalId and Name lists the _internalId
                                            // column and the name column both appear.
                                            flag = !referenceFields.Contains("internalid");
                                            if (!flag)
                                            {
                                                InsertColumn(otherColumns, idColumn);
                                            }

                                            flag = !referenceFields.Contains("externalid");
                                            if (!flag)
                                            {
                                                InsertColumn(otherColumns, externalIdColumn);
                                            }

                                            flag = !referenceFields.Contains("type");
                                            if (!flag)
                                            {
                                                InsertColumn(otherColumns, typeColumn);
                                            }

                                            flag = referenceFields.Contains("name");
                                            if (!flag)
                                            {
                                                add = false;
                                            }
                                        }
                                        else
                                        {
                                            field.S = "string";
                                            field.o = "SearchStringCustomField";
                                            field.W = "SearchColumnStringCustomField";
                                            flag = wn.sT(defaultColumnSize);
                                            if (!flag)
                                            {
                                                field.J = defaultColumnSize;
                                            }
                                            else
                                            {
                                                field.J = "250";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            flag = !add;
            if (!flag)
            {
                InsertColumn(otherColumns, field);
            }

        }
        /// <summary>
        /// Returns baseName, or baseName followed by the first number from 2 upward whose lowercase
        /// form is not a key in usedNames. On each call, usedNames is rebuilt through H from the u
        /// value of every column in the list given. For example, if amount is taken, Amount2 is
        /// tried next, then Amount3. A renamed result is added to usedNames in lowercase.
        /// </summary>
        private string GetUniqueName(qhu<ColumnSettings> columns, string baseName)
        {
            string name = baseName;
            usedNames.Clear();
            for (int index = 0; index < columns.C(); index++)
            {
                ColumnSettings column = columns.f(index);
                usedNames.H(column.u, "");
            }

            int suffix = 1;
            bool flag = usedNames.ContainsKey(name.ToLower());
            if (flag)
            {
                do
                {
                    suffix++;
                    name = baseName + suffix;
                    flag = usedNames.ContainsKey(name.ToLower());
                } while (flag);
            }


            flag = suffix > 1;
            if (flag)
            {
                usedNames.H(name.ToLower(), "");
            }

            string uniqueName = name;
            return uniqueName;
        }
        /// <summary>
        /// Places column among columns by its lowercase D, compared with string.CompareTo, which
        /// follows the current culture. The new column is handed to columns.s at the first index
        /// whose name sorts after it, or at an equal name after renaming. When no index qualifies,
        /// columns.Add appends the column.
        /// </summary>
        private void InsertColumn(qhu<ColumnSettings> columns, ColumnSettings column)
        {
            bool inserted = false;
            column.a();
            string name = column.D;
            string suffix = "";
            // Reference-like custom types whose name ends in _name lose that last segment.
            // Otherwise, a name with an underscore past index 0 and a dotted path, or a reference
            // type with any underscore, keeps its last _segment as suffix. That suffix is
            // re-appended if the column has to be renamed.
            bool flag = !column.c.Equals("_multipleSelect") && !column.c.Equals("_document") && !column.c.Equals("_image") && !column.c.Equals("_listRecord") || !column.D.EndsWith("_name");
            if (!flag)
            {
                name = column.D = qqw.W(name, 0, name.LastIndexOf('_'));
            }
            else
            {
                flag = (name.IndexOf('_') <= 0 || column.G.IndexOf('.') <= 0) && (!column.c.Equals("_multipleSelect") && !column.c.Equals("_document") && !column.c.Equals("_image") && !column.c.Equals("_listRecord") || !(column.D.IndexOf('_') > -1));
                if (!flag)
                {
                    suffix = qqw.t(name, name.LastIndexOf('_'));
                }
            }
            string lowerName = name.ToLower();
            for (int index = 0; index < columns.C(); index++)
            {
                ColumnSettings existing = columns.f(index);
                // An existing name that sorts after the new one takes the new column in front of
                // it. For existing names amount and name, inserting memo passes amount and lands
                // before name.
                flag = existing.D.ToLower().CompareTo(lowerName) <= 0;
                if (!flag)
                {
                    columns.s(column, index);
                    inserted = true;
                    break;
                }
                // An equal name is renamed through GetUniqueName with the column's u value, the
                // suffix is added back, and the column goes ahead of the clashing one.
                flag = !(existing.D.ToLower().CompareTo(lowerName) == 0);
                if (!flag)
                {
                    column.D = GetUniqueName(columns, column.u) + suffix;
                    columns.s(column, index);
                    inserted = true;
                    break;
                }

            }

            flag = inserted;
            if (!flag)
            {
                column.a();
                columns.Add(column);
            }

        }
        /// <summary>
        /// Adds the standard columns of a custom record type. These are the internalId key,
        /// externalId and isInactive, then name, customRecordId, id, created and lastModified, each
        /// only when the definition's includeName, enableNumbering, showId, showCreationDate or
        /// showLastModified flag reads as true. Owner and customForm reference columns follow for
        /// each sub-field in referenceFields, plus parent columns for custom segments.
        /// </summary>
        private void AddCustomRecordColumns(string scriptId)
        {
            bool isSegment = false;
            // A script id that starts with customrecord_cseg marks a custom segment, and only
            // segments get parent reference columns.
            isSegment = !(wn.sT(scriptId) || !scriptId.StartsWith("customrecord_cseg"));
            qeR record = records.f(0);
            ColumnSettings internalId = CreateColumn("internalId", "internalId");
            internalId.djf = true;
            internalId.o = "SearchMultiSelectField";
            internalId.W = "SearchColumnSelectField";
            internalId.E = false;
            InsertColumn(keyColumns, internalId);
            ColumnSettings externalId = CreateColumn("externalId", "externalId");
            externalId.o = "SearchMultiSelectField";
            externalId.W = "SearchColumnSelectField";
            InsertColumn(otherColumns, externalId);
            ColumnSettings isInactive = CreateColumn("isInactive", "isInactive");
            isInactive.S = "boolean";
            isInactive.c = "boolean";
            isInactive.o = "SearchBooleanField";
            isInactive.W = "SearchColumnBooleanField";
            InsertColumn(otherColumns, isInactive);
            ColumnSettings column;
            ColumnSettings refColumn;
            bool flag = !wn.ee(record.jQ("includeName"), false);
            if (!flag)
            {
                column = CreateColumn("name", "name");
                InsertColumn(otherColumns, column);
            }

            flag = !wn.ee(record.jQ("enableNumbering"), false);
            if (!flag)
            {
                column = CreateColumn("customRecordId", "customRecordId");
                column.S = "string";
                column.c = "string";
                column.o = "";
                column.W = "";
                InsertColumn(otherColumns, column);
            }

            flag = !wn.ee(record.jQ("showId"), false);
            if (!flag)
            {
                // id is a long column, read-only, with an empty size.
                column = CreateColumn("id", "id");
                column.v = true;
                column.S = "long";
                column.c = "long";
                column.J = "";
                column.o = "SearchLongField";
                column.W = "SearchColumnLongField";
                InsertColumn(otherColumns, column);
            }

            flag = !wn.ee(record.jQ("showCreationDate"), false);
            if (!flag)
            {
                column = CreateColumn("created", "created");
                column.S = "datetime";
                column.c = "dateTimes";
                column.o = "SearchDateField";
                column.W = "SearchColumnDateField";
                InsertColumn(otherColumns, column);
            }

            flag = !wn.ee(record.jQ("showLastModified"), false);
            if (!flag)
            {
                column = CreateColumn("lastModified", "lastModified");
                column.S = "datetime";
                column.c = "dateTimes";
                column.o = "SearchDateField";
                column.W = "SearchColumnDateField";
                InsertColumn(otherColumns, column);
            }

            // Name columns use comma paths such as owner,name, while internal id, external id and
            // type columns use dotted paths such as owner.internalId. The customForm and parent
            // columns get an empty criteria type and criteria column.
            flag = !referenceFields.Contains("name");
            if (!flag)
            {
                refColumn = CreateColumn("owner_name", "owner");
                refColumn.G = "owner,name";
                refColumn.S = "string";
                refColumn.c = "RecordRef";
                refColumn.o = "SearchMultiSelectField";
                refColumn.W = "SearchColumnSelectField";
                InsertColumn(otherColumns, refColumn);
                refColumn = CreateColumn("customForm_name", "customForm");
                refColumn.G = "customForm,name";
                refColumn.S = "string";
                refColumn.c = "RecordRef";
                refColumn.djd = "";
                refColumn.o = "";
                refColumn.W = "SearchColumnSelectField";
                InsertColumn(otherColumns, refColumn);
                flag = !isSegment;
                if (!flag)
                {
                    refColumn = CreateColumn("parent_name", "parent");
                    refColumn.G = "parent,name";
                    refColumn.S = "string";
                    refColumn.c = "RecordRef";
                    refColumn.djd = "";
                    refColumn.o = "";
                    refColumn.W = "SearchColumnSelectField";
                    InsertColumn(otherColumns, refColumn);
                }

            }

            flag = !referenceFields.Contains("internalid");
            if (!flag)
            {
                // An owner internal id column takes internalIdColumnSize when wn.sT fails for it,
                // and otherwise keeps the size from CreateColumn.
                refColumn = CreateColumn("owner_internalId", "owner");
                flag = wn.sT(internalIdColumnSize);
                if (!flag)
                {
                    refColumn.J = internalIdColumnSize;
                }
                refColumn.G = "owner.internalId";
                refColumn.S = "string";
                refColumn.c = "RecordRef";
                refColumn.o = "SearchMultiSelectField";
                refColumn.W = "SearchColumnSelectField";
                InsertColumn(otherColumns, refColumn);
                refColumn = CreateColumn("customForm_internalId", "customForm");
                refColumn.G = "customForm.internalId";
                refColumn.S = "string";
                refColumn.c = "RecordRef";
                refColumn.djd = "";
                refColumn.o = "";
                refColumn.W = "";
                refColumn.V = "";
                InsertColumn(otherColumns, refColumn);
                flag = !isSegment;
                if (!flag)
                {
                    refColumn = CreateColumn("parent_internalId", "parent");
                    refColumn.G = "parent.internalId";
                    refColumn.S = "string";
                    refColumn.c = "RecordRef";
                    refColumn.djd = "";
                    refColumn.o = "";
                    refColumn.W = "";
                    refColumn.V = "";
                    InsertColumn(otherColumns, refColumn);
                }

            }

            flag = !referenceFields.Contains("externalid");
            if (!flag)
            {
                refColumn = CreateColumn("owner_externalId", "owner");
                refColumn.G = "owner.externalId";
                refColumn.S = "string";
                refColumn.c = "RecordRef";
                refColumn.o = "SearchMultiSelectField";
                refColumn.W = "SearchColumnSelectField";
                InsertColumn(otherColumns, refColumn);
                refColumn = CreateColumn("customForm_externalId", "customForm");
                refColumn.G = "customForm.externalId";
                refColumn.S = "string";
                refColumn.c = "RecordRef";
                refColumn.djd = "";
                refColumn.o = "";
                refColumn.W = "";
                refColumn.V = "";
                InsertColumn(otherColumns, refColumn);
                flag = !isSegment;
                if (!flag)
                {
                    refColumn = CreateColumn("parent_externalId", "parent");
                    refColumn.G = "parent.externalId";
                    refColumn.S = "string";
                    refColumn.c = "RecordRef";
                    refColumn.djd = "";
                    refColumn.o = "";
                    refColumn.W = "";
                    refColumn.V = "";
                    InsertColumn(otherColumns, refColumn);
                }
            }

            flag = !referenceFields.Contains("type");
            if (!flag)
            {
                refColumn = CreateColumn("owner_type", "owner");
                refColumn.G = "owner.type";
                refColumn.S = "string";
                refColumn.c = "RecordRef";
                refColumn.o = "SearchMultiSelectField";
                refColumn.W = "SearchColumnSelectField";
                InsertColumn(otherColumns, refColumn);
                refColumn = CreateColumn("customForm_type", "customForm");
                refColumn.G = "customForm.type";
                refColumn.S = "string";
                refColumn.c = "RecordRef";
                refColumn.djd = "";
                refColumn.o = "";
                refColumn.W = "";
                refColumn.V = "";
                InsertColumn(otherColumns, refColumn);
                flag = !isSegment;
                if (!flag)
                {
                    refColumn = CreateColumn("parent_type", "parent");
                    refColumn.G = "parent.type";
                    refColumn.S = "string";
                    refColumn.c = "RecordRef";
                    refColumn.djd = "";
                    refColumn.o = "";
                    refColumn.W = "";
                    refColumn.V = "";
                    InsertColumn(otherColumns, refColumn);
                }
            }

        }
        /// <summary>
        /// Builds a string column whose path, criteria column and search column all equal
        /// internalName, with the string search and select types. The size is defaultColumnSize for
        /// names other than internalid when wn.sT fails for it. A name matching internalid takes
        /// internalIdColumnSize when wn.sT fails for that size. Every other case gets 250. The
        /// column starts nullable, non-key, writable, non-custom and normalized.
        /// </summary>
        private ColumnSettings CreateColumn(string name, string internalName)
        {
            ColumnSettings column = new ColumnSettings();
            column.G = internalName;
            column.D = name;
            column.djd = internalName;
            column.V = internalName;
            column.S = "string";
            column.o = "SearchStringField";
            column.W = "SearchColumnStringField";
            column.c = "string";
            bool flag = wn.sT(defaultColumnSize) || wn.er("internalid", name);
            if (!flag)
            {
                column.J = defaultColumnSize;
            }
            else
            {
                flag = wn.sT(internalIdColumnSize) || !wn.er("internalid", name);
                if (!flag)
                {
                    column.J = internalIdColumnSize;
                }
                else
                {
                    column.J = "250";
                }

            }

            column.X = "";
            column.K = "";
            column.E = true;
            column.djf = false;
            column.v = false;
            column.k = false;
            column.F = true;
            ColumnSettings result = column;
            return result;
        }
        /// <summary>
        /// Writes one row per column into resultContext. Each NB call sets one named value, and yK
        /// is called once after all of a column's values are set. Names pass through
        /// FormatColumnName, only string columns get columnsize, and the description reads The name
        /// of the table, built from the display name and the table name.
        /// </summary>
        private void ReportColumns(qhu<ColumnSettings> columns, string table)
        {
            for (int index = 0; index < columns.C(); index++)
            {
                ColumnSettings column = columns.f(index);
                string displayName = this.FormatColumnName(column.D);
                resultContext.NB("BaseSchemaName", schemaName);
                resultContext.NB("BaseCatalogName", catalogName);
                resultContext.NB("other:internalcolumnname", column.G);
                resultContext.NB("other:internaltype", column.c);
                resultContext.NB("other:customfieldlistname", column.t);
                resultContext.NB("columnname", displayName);
                resultContext.NB("other:searchcolumn", column.V);
                resultContext.NB("other:selecttype", column.W ?? "");
                resultContext.NB("other:internalid", column.K);
                resultContext.NB("other:scriptid", column.Q);
                bool flag = wn.sT(column.p);
                if (!flag)
                {
                    resultContext.NB("other:origscriptid", column.p);
                }

                resultContext.NB("other:criteriatype", column.o ?? "");
                resultContext.NB("other:values", column.X);
                // Booleans are written as text through string.Concat, which gives True or False.
                resultContext.NB("IsKey", string.Concat(column.djf));
                flag = !column.S.Equals("string");
                if (!flag)
                {
                    resultContext.NB("columnsize", column.J);
                }

                resultContext.NB("description", "The " + displayName + " of the " + table + ".");
                resultContext.NB("isnullable", string.Concat(column.E));
                resultContext.NB("isreadonly", string.Concat(column.v));
                resultContext.NB("DataTypeName", column.S);
                resultContext.NB("other:iscustom", string.Concat(column.k));
                resultContext.NB("ishidden", string.Concat(column.C));
                resultContext.NB("normalized", string.Concat(column.F));
                resultContext.NB("other:criteriacolumnname", column.djd);
                resultContext.NB("other:maxoccurance", column.l);
                resultContext.NB("other:islist", string.Concat(column.dje));
                // A visible aggregate names its child table: the table name plus an underscore, or
                // the table name up to and including its first underscore, followed by the path.
                // So SalesOrder with the path itemList gives SalesOrder_itemList. Comma paths,
                // customFieldList paths, and underscored names inside underscored tables get
                // NOTEXPOSED.
                flag = column.C || !column.c.Equals("aggregate");
                if (!flag)
                {
                    flag = column.G.IndexOf(',') != -1 || column.G.IndexOf("customFieldList") != -1 || (table.IndexOf('_') != -1 && column.D.IndexOf('_') != -1);
                    if (!flag)
                    {
                        resultContext.NB("other:childtable", (table.IndexOf('_') == -1 ? table + "_" : qqw.W(table, 0, table.IndexOf('_') + 1)) + column.G);
                    }
                    else
                    {
                        resultContext.NB("other:childtable", "NOTEXPOSED");
                    }
                }

                resultContext.NB("References", column.i);
                // A key column with no References value is marked database-generated and
                // read-only.
                flag = !column.djf || !wn.sT(column.i);
                if (!flag)
                {
                    resultContext.NB("IsDBGenerated", "true");
                    resultContext.NB("IsReadOnly", "true");
                }

                resultContext.yK();
            }

        }
        /// <summary>
        /// When wn.ce yields two or more parts, the first letter of each part is upper-cased and
        /// the parts are rejoined with underscores, so item_name becomes Item_Name. An empty part
        /// adds a bare underscore. A single-part name falls back to upper-casing the first letter
        /// of the whole name, so memo becomes Memo.
        /// </summary>
        private string FormatColumnName(string name)
        {
            string result = "";
            string[] parts = wn.ce(name, '_');
            bool flag;
            for (int index = 0; index < parts.Length; index++)
            {
                string part = parts[index];
                flag = parts.Length <= 1;
                if (!flag)
                {
                    flag = !(part.Length == 0);
                    if (!flag)
                    {
                        result = result + "_";
                    }
                    else
                    {
                        flag = !(result.Length == 0);
                        if (!flag)
                        {
                            result = qqw.W(part, 0, 1).ToUpper() + qqw.W(part, 1, part.Length);
                        }
                        else
                        {
                            result = result + "_" + qqw.W(part, 0, 1).ToUpper() + qqw.W(part, 1, part.Length);
                        }
                    }
                }
            }

            flag = !result.Equals("");
            if (!flag)
            {
                result = qqw.W(name, 0, 1).ToUpper() + qqw.W(name, 1, name.Length);
            }

            string formattedName = result;
            return formattedName;
        }
        /// <summary>
        /// Replaces columnOverrides with the overrides for one record type. The first matching name
        /// wins, so only one array is loaded. Some names are compared through qqw.f and others with
        /// case-sensitive string.Equals. Item search overrides apply only when no record type name
        /// matched and searchName matches ItemSearchAdvanced through qqw.f.
        /// </summary>
        private void LoadColumnOverrides(string recordType, string searchName)
        {
            columnOverrides = new hXJ<string, ColumnSettings>();
            bool flag = !qqw.f(recordType, "Account");
            if (!flag)
            {
                AddColumnOverrides(AccountColumns);
            }
            else
            {
                flag = !qqw.f(recordType, "Classification");
                if (!flag)
                {
                    AddColumnOverrides(ClassificationColumns);
                }
                else
                {
                    flag = !qqw.f(recordType, "Department");
                    if (!flag)
                    {
                        AddColumnOverrides(DepartmentColumns);
                    }
                    else
                    {
                        flag = !qqw.f(recordType, "ExpenseCategory");
                        if (!flag)
                        {
                            AddColumnOverrides(ExpenseCategoryColumns);
                        }
                        else
                        {
                            flag = !qqw.f(recordType, "ItemRevision");
                            if (!flag)
                            {
                                AddColumnOverrides(ItemRevisionColumns);
                            }
                            else
                            {
                                flag = !qqw.f(recordType, "Location");
                                if (!flag)
                                {
                                    AddColumnOverrides(LocationColumns);
                                }
                                else
                                {
                                    flag = !qqw.f(recordType, "RevRecTemplate");
                                    if (!flag)
                                    {
                                        AddColumnOverrides(RevRecTemplateColumns);
                                    }
                                    else
                                    {
                                        flag = !qqw.f(recordType, "Subsidiary");
                                        if (!flag)
                                        {
                                            AddColumnOverrides(SubsidiaryColumns);
                                        }
                                        else
                                        {
                                            flag = !qqw.f(recordType, "Message");
                                            if (!flag)
                                            {
                                                AddColumnOverrides(MessageColumns);
                                            }
                                            else
                                            {
                                                flag = !qqw.f(recordType, "Employee");
                                                if (!flag)
                                                {
                                                    AddColumnOverrides(EmployeeColumns);
                                                }
                                                else
                                                {
                                                    flag = !recordType.Equals("TimeBill");
                                                    if (!flag)
                                                    {
                                                        AddColumnOverrides(TimeBillColumns);
                                                    }
                                                    else
                                                    {
                                                        flag = !recordType.Equals("File");
                                                        if (!flag)
                                                        {
                                                            AddColumnOverrides(FileColumns);
                                                        }
                                                        else
                                                        {
                                                            flag = !recordType.Equals("Folder");
                                                            if (!flag)
                                                            {
                                                                AddColumnOverrides(FolderColumns);
                                                            }
                                                            else
                                                            {
                                                                flag = !recordType.Equals("Campaign");
                                                                if (!flag)
                                                                {
                                                                    AddColumnOverrides(CampaignColumns);
                                                                }
                                                                else
                                                                {
                                                                    flag = !recordType.Equals("Job");
                                                                    if (!flag)
                                                                    {
                                                                        AddColumnOverrides(JobColumns);
                                                                    }
                                                                    else
                                                                    {
                                                                        flag = !recordType.Equals("Opportunity");
                                                                        if (!flag)
                                                                        {
                                                                            AddColumnOverrides(OpportunityColumns);
                                                                        }
                                                                        else
                                                                        {
                                                                            flag = !recordType.Equals("CalendarEvent");
                                                                            if (!flag)
                                                                            {
                                                                                AddColumnOverrides(CalendarEventColumns);
                                                                            }
                                                                            else
                                                                            {
                                                                                flag = !recordType.Equals("Issues");
                                                                                if (!flag)
                                                                                {
                                                                                    AddColumnOverrides(IssueColumns);
                                                                                }
                                                                                else
                                                                                {
                                                                                    flag = !recordType.Equals("Solution");
                                                                                    if (!flag)
                                                                                    {
                                                                                        AddColumnOverrides(SolutionColumns);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        flag = !recordType.Equals("SiteCategory");
                                                                                        if (!flag)
                                                                                        {
                                                                                            AddColumnOverrides(SiteCategoryColumns);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            flag = !qqw.f(recordType, "GiftCertificate");
                                                                                            if (!flag)
                                                                                            {
                                                                                                AddColumnOverrides(GiftCertificateColumns);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                flag = !qqw.f(recordType, "Customer_addressbookList");
                                                                                                if (!flag)
                                                                                                {
                                                                                                    AddColumnOverrides(CustomerAddressbookColumns);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    flag = wn.sT(searchName) || !qqw.f(searchName, "ItemSearchAdvanced");
                                                                                                    if (!flag)
                                                                                                    {
                                                                                                        AddColumnOverrides(ItemSearchColumns);
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Reads the entries in groups of five: the schema path used as the key, then the criteria
        /// column (djd), search column (V), criteria type (o) and select type (W). For example,
        /// AccountColumns maps openingBalance to balance, balance, SearchDoubleField and
        /// SearchColumnDoubleField. An array whose length is not a multiple of five makes the last
        /// group read past the end and throw.
        /// </summary>
        private void AddColumnOverrides(string[] entries)
        {
            for (int index = 0; index < entries.Length; index += 5)
            {
                ColumnSettings column = new ColumnSettings();
                column.djd = entries[index + 1];
                column.V = entries[index + 2];
                column.o = entries[index + 3];
                column.W = entries[index + 4];
                columnOverrides.H(entries[index], column);
            }

        }
        /// <summary>
        /// Fills V, djd, o and W from the global row for the column's path, each only where wn.sT
        /// holds for the column's own value. Here slot 1 goes to V and slot 2 to djd, the reverse
        /// of AddColumnOverrides. The single global row, createdDate, has dateCreated in both
        /// slots.
        /// </summary>
        private void ApplyGlobalOverride(ColumnSettings column)
        {
            bool flag = !ColumnOverrideMap.ContainsKey(column.G);
            if (!flag)
            {
                string[] entry = ColumnOverrideMap.M(column.G);
                flag = !wn.sT(column.V);
                if (!flag)
                {
                    column.V = entry[1];
                }

                flag = !wn.sT(column.djd);
                if (!flag)
                {
                    column.djd = entry[2];
                }

                flag = !wn.sT(column.o);
                if (!flag)
                {
                    column.o = entry[3];
                }

                flag = !wn.sT(column.W);
                if (!flag)
                {
                    column.W = entry[4];
                }
            }

        }
        /// <summary>
        /// Scans only the even slots of OtherRecordTypeIds, which hold the names, comparing each
        /// through wn.er. The ids in the odd slots are never compared.
        /// </summary>
        private static bool IsOtherRecordType(string recordType)
        {
            bool result = false;
            for (int index = 0; index < OtherRecordTypeIds.Length; index += 2)
            {
                bool flag = !wn.er(recordType, OtherRecordTypeIds[index]);
                if (!flag)
                {
                    result = true;
                    break;
                }

            }

            bool isOther = result;
            return isOther;
        }
        /// <summary>
        /// Each of these arrays holds groups of five entries for one record type. The static
        /// constructor fills them and LoadColumnOverrides reads them.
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
        private static string[] GiftCertificateColumns;
        private static string[] CustomerAddressbookColumns;
        private static string[] ItemSearchColumns;
        /// <summary>
        /// Rows of five, read by ApplyGlobalOverride as: path, search column, criteria column,
        /// criteria type, select type.
        /// </summary>
        private static string[][] GlobalColumnOverrides;
        /// <summary>
        /// Alternates record type names and ids. IsOtherRecordType reads the names, and
        /// InitializeStaticMaps copies the pairs into RecordTypeIdMap.
        /// </summary>
        private static string[] OtherRecordTypeIds;
        /// <summary>
        /// Set to true by AddSchemaColumns and never reset in this class, so it stays true for any
        /// later FE call on the same instance.
        /// </summary>
        private bool hasCustomFieldList = false;
        private bool useDecimal = true;
        private bool keepListPrefix = true;
        private string tableName = "";
        private string columnName = "";
        private string defaultColumnSize = "";
        private string aggregateColumnSize = "";
        /// <summary>
        /// Ignore hides aggregate columns and the children of aggregates in AddSchemaColumns; it is
        /// compared through qqw.f.
        /// </summary>
        private string aggregateMode = "Ignore";
        private string internalIdColumnSize = "32";
        private string catalogName = null;
        private string schemaName = null;
        /// <summary>
        /// Stays -1 until FE matches the table in qyP.J or qyP.g. Any value from 0 upward indexes
        /// qyP.h or qyP.b in AddCustomFields.
        /// </summary>
        private int searchIndex = -1;
        /// <summary>
        /// Compared with 2013 to choose between script id and internal id when custom columns are
        /// named by script id.
        /// </summary>
        private double apiVersion = qyP.p;
        /// <summary>
        /// Fetch results collected by GT. It can also be set to a cached list, which this instance
        /// then shares with the cache.
        /// </summary>
        private qhu<qeR> records = new qhu<qeR>();
        /// <summary>
        /// Lowercase names of the reference sub-fields to expose, filled from the setting or the
        /// InternalId and Name default.
        /// </summary>
        private qhu<string> referenceFields = new qhu<string>();
        private qhu<ColumnSettings> otherColumns = new qhu<ColumnSettings>();
        private qhu<ColumnSettings> keyColumns = new qhu<ColumnSettings>();
        /// <summary>
        /// Per-path overrides for the current record type, rebuilt on each LoadColumnOverrides
        /// call.
        /// </summary>
        private hXJ<string, ColumnSettings> columnOverrides = new hXJ<string, ColumnSettings>();
        /// <summary>
        /// Maps a lowercase column name to its size, from the size setting, and is checked first
        /// for string columns.
        /// </summary>
        private hXJ<string, string> columnSizes = new hXJ<string, string>();
        /// <summary>
        /// Scratch map for GetUniqueName, rebuilt on each call from the list being checked.
        /// </summary>
        private hXJ<string, string> usedNames = new hXJ<string, string>();
        /// <summary>
        /// Guards CustomFieldCache in both LoadCustomFields and the static s.
        /// </summary>
        private static object SyncRoot = new object();
        /// <summary>
        /// Shared by all instances. It is keyed by the value of the qyP.T setting, and each qJb's J
        /// maps a customization type to its field records.
        /// </summary>
        private static hXJ<string, qJb> CustomFieldCache = new hXJ<string, qJb>();
        private hKf resultContext = null;
        /// <summary>
        /// Lock object that InitializeStaticMaps holds while filling the two static maps.
        /// </summary>
        private static string InitLock = "";
        /// <summary>
        /// Global overrides keyed by path; empty until InitializeStaticMaps fills it from
        /// GlobalColumnOverrides.
        /// </summary>
        private static hXJ<string, string[]> ColumnOverrideMap = new hXJ<string, string[]>();
        /// <summary>
        /// Record type name to type id, used by AddCustomFields to match other custom fields on
        /// rectype_internalid.
        /// </summary>
        private static hXJ<string, string> RecordTypeIdMap = new hXJ<string, string>();
        /// <summary>
        /// Runs before the class is first used and fills the override arrays and the record type
        /// pairs. The maps built from them are filled later, by InitializeStaticMaps.
        /// </summary>
        static qJn()
        {
            AccountColumns = new string[] {"openingBalance","balance","balance","SearchDoubleField","SearchColumnDoubleField","cashFlowRate","cashFlowRateType","cashFlowRateType","SearchEnumMultiSelectField","SearchColumnEnumSelectField","generalRate","generalRateType","generalRateType","SearchEnumMultiSelectField","SearchColumnEnumSelectField","acctName","name","name","SearchStringField","SearchColumnStringField","acctType","type","type","SearchEnumMultiSelectField","SearchColumnEnumSelectField","acctNumber","number","number","SearchStringField","SearchColumnStringField","subsidiaryList","subsidiary","subsidiary","SearchMultiSelectField","SearchColumnSelectField"} ;
            ClassificationColumns = new string[] {"subsidiaryList","subsidiary","subsidiary","SearchMultiSelectField","SearchColumnSelectField" };
            DepartmentColumns = new string[] {"subsidiaryList","subsidiary","subsidiary","SearchMultiSelectField","SearchColumnSelectField" };
            ExpenseCategoryColumns = new string[] {"expenseAcct","account","account","SearchMultiSelectField","SearchColumnSelectField" };
            ItemRevisionColumns = new string[] {"inactive","","isInactive","","SearchColumnBooleanField" };
            // Location and subsidiary addresses map addr1 to addr3 to a search column only,
            // addrText to a criteria column and type only, and addrPhone to phone.
            LocationColumns = new string[] {"addr1","","address1","","SearchColumnStringField","addr2","","address2","","SearchColumnStringField","addr3","","address3","","SearchColumnStringField","addrText","address","","SearchStringField","","addrPhone","phone","phone","SearchStringField","SearchColumnStringField","subsidiaryList","subsidiary","subsidiary","SearchMultiSelectField","SearchColumnSelectField" };
            RevRecTemplateColumns = new string[] {"amortizationType","amorType","amorType","SearchEnumMultiSelectField","SearchColumnStringField","amortizationPeriod","amorPeriod","amorPeriod","SearchLongField","SearchColumnStringField" };
            SubsidiaryColumns = new string[] {"addr1","","address1","","SearchColumnStringField","addr2","","address2","","SearchColumnStringField","addr3","","address3","","SearchColumnStringField","addrText","address","","SearchStringField","","addrPhone","phone","phone","SearchStringField","SearchColumnStringField" };
            MessageColumns = new string[] {"incoming","","isIncoming","","SearchColumnBooleanField","emailed","","isEmailed","","SearchColumnBooleanField" };
            EmployeeColumns = new string[] {"hasOfflineAccess","offlineAccess","offlineAccess","SearchBooleanField","SearchColumnBooleanField" };
            // TimeBill has six groups; supervisorApproval uses approved as its criteria column but
            // supervisorApproval as its search column.
            TimeBillColumns = new string[] {"payrollItem","payItem","payItem","SearchMultiSelectField","SearchColumnSelectField","supervisorApproval","approved","supervisorApproval","SearchBooleanField","SearchColumnBooleanField","createdDate","dateCreated","dateCreated","SearchDateField","SearchColumnDateField","lastModifiedDate","lastModified","lastModified","SearchDateField","SearchColumnDateField","isBillable","billable","isBillable","SearchBooleanField","SearchColumnBooleanField","tranDate","date","date","SearchDateField","SearchColumnDateField" };
            FileColumns = new string[] {"lastModifiedDate","modified","modified","SearchDateField","SearchColumnDateField","createdDate","created","created","SearchDateField","SearchColumnDateField","fileSize","documentSize","documentSize","SearchLongField","SearchColumnLongField" };
            FolderColumns = new string[] {"isPrivate","private","","SearchBooleanField","" };
            CampaignColumns = new string[] {"totalRevenue","","revenue","","SearchColumnDoubleField" };
            JobColumns = new string[] {"entityStatus","status","entityStatus","SearchMultiSelectField","SearchColumnSelectField" };
            OpportunityColumns = new string[] {"estGrossProfit","tranEstGrossProfit","tranEstGrossProfit","SearchDoubleField","SearchColumnDoubleField","estGrossProfitPercent","tranEstGrossProfitPct","tranEstGrossProfitPct","SearchDoubleField","SearchColumnDoubleField","createdDate","dateCreated","dateCreated","SearchDateField","SearchColumnDateField","totalCostEstimate","tranCostEstimate","tranCostEstimate","SearchDoubleField","SearchColumnDoubleField","altSalesRangeLow","rangeLowAlt","rangeLowAlt","SearchDoubleField","SearchColumnDoubleField","altSalesRangeHigh","rangeHighAlt","rangeHighAlt","SearchDoubleField","SearchColumnDoubleField" };
            CalendarEventColumns = new string[] {"endByDate","","endTime","","SearchColumnStringField" };
            IssueColumns = new string[] {"issueType","type","type","SearchMultiSelectField","SearchColumnStringField","issueStatus","status","issueStatus","SearchMultiSelectField","SearchColumnSelectField","newDetails","details","","SearchStringField","" };
            SolutionColumns = new string[] {"solutionCode","code","solutionCode","SearchStringField","SearchColumnStringField","longDescription","description","description","SearchStringField","SearchColumnStringField","displayOnline","isOnline","displayOnline","SearchBooleanField","SearchColumnBooleanField" };
            SiteCategoryColumns = new string[] {"website","name","name","SearchMultiSelectField","SearchColumnStringField" };
            GiftCertificateColumns = new string[] {"createdDate","createdDate","createdDate","SearchDateField","SearchColumnDateField" };
            CustomerAddressbookColumns = new string[] {"addressbookList,addressbook,label","addressLabel","addressLabel","SearchStringField","SearchColumnStringField" };
            ItemSearchColumns = new string[] {"createdDate","created","created","SearchDateField","SearchColumnDateField" };
            // A single global row, for createdDate, checked for every path that has no table
            // override.
            string[][] overrides = new string[1][];
            overrides[0] = new string[] { "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField" };
            GlobalColumnOverrides = overrides;
            // The ids are only copied into RecordTypeIdMap and compared as text against
            // rectype_internalid.
            OtherRecordTypeIds = new string[] {"Account","-112","Address","-289","Bin","-242","Charge","-290","Classification","-101","Department","-102","ExpenseCategory","-126","InboundShipment","-427","ItemDemandPlan","-246","ItemSupplyPlan","-247","Location","-103","ManufacturingCostTemplate","-294","ManufacturingRouting","-288","Note","-303","PromotionCode","-121","Subsidiary","-117","VendorSubsidiaryRelationship","-549" }; 
        }
    }
}
