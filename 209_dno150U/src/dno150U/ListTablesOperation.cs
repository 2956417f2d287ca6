/*
 * Lists NetSuite tables for the tablename input. ps first gathers standard table rows and record
 * types through two bG calls, can then add custom record and custom list tables through T calls,
 * and finally calls PushTables, which writes one output row per kept table. Every lookup puts its
 * rows into the shared list i, which pz appends to and which is cleared before each call, so each
 * batch must be used or copied before the next call. TableEntry objects collect in tables, placed
 * in name order by InsertSorted, and recordTypes maps lowercased record type values to their
 * original spelling for FindRecordType.
 */
using System;

namespace dno150U
{
    internal class ListTablesOperation : Pgb, Um, TX
    {
        /// <summary>
        /// Returns a fixed rsb:info descriptor built from four lines appended to a PHU: a
        /// description plus wildcard input and output entries, so no specific parameters are
        /// declared.
        /// </summary>
        public string @is()
        {
            PHU info = new PHU();
            info.ac("<rsb:info                     desc='Lists the available tables in NetSuite.'>");
            info.ac("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.ac("<output name='*'              desc='Entities may be returned with many values.' />");
            info.ac("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        /// <summary>
        /// The order of steps matters because later steps read earlier results: standard tables
        /// need recordTypes filled first, the custom lookups add to tables, the name filter and
        /// script id steps then walk that list, and PushTables runs last on the final list.
        /// </summary>
        public void ps(PnY input)
        {
            this.context = input;
            this.d(input);
            // requestedTable keeps the raw input, while tableName may be shortened below; the two
            // are compared later to tell whether any shortening happened.
            this.requestedTable = input.GE("tablename");
            string tableName = this.requestedTable;
            // Drops the last character, one at a time, while Pcg.IW holds for it; the guard skips
            // the loop when Pcg.IY or Pcg.IW holds for the whole name.
            if (!Pcg.IY(tableName) && !Pcg.IW(tableName))
            {
                while (Pcg.IW(PHX.e(tableName, tableName.Length - 1, tableName.Length)))
                {
                    tableName = PHX.e(tableName, 0, tableName.Length - 1);
                }
            }
            // The first lookup runs with pushtableonly and the shortened name set on byu, and its
            // rows land in i.
            this.byu.@is("pushtableonly", "true");
            this.byu.@is("tablename", tableName);
            this.i.Clear();
            ((PnK)(object)input).bG(new Pvg(), this.byu, this);
            // The rows are copied out of i because i is cleared and refilled by the record type
            // lookup next; AddStandardTables reads this copy only after recordTypes is built.
            PbT[] standardTables = new PbT[this.i.e()];
            this.i.CopyTo(standardTables);
            // The type setting is set only for the record type lookup and reset to empty right
            // after, so later lookups that share byu do not carry it.
            this.byu.@is("type", "GetAllRecordType");
            this.i.Clear();
            ((PnK)(object)input).bG(new PrA(), this.byu, this);
            this.byu.@is("type", "");
            for (int index = 0; index < this.i.e(); index++)
            {
                PbT row = (PbT)this.i.W(index);
                // Keys are the lowercased record type values and values keep the original
                // spelling, so FindRecordType can match table names without regard to case.
                this.recordTypes.v(row.Gz("value").ToLower(), row.Gz("value"));
            }
            this.AddStandardTables(standardTables);
            // Holds only when the name was non-empty, was not changed by shortening, and at least
            // one standard table was added; in that case the custom record and custom list lookups
            // are skipped. Example: if shortening removed one trailing character, the names differ
            // and the custom lookups run even though standard tables were found.
            bool exactMatch = !Pcg.IY(tableName) && this.tables.e() != 0 && tableName.Equals(this.requestedTable);
            if (!exactMatch)
            {
                if (Pcg.L(this.byv.Gz("includeCustomRecordTables"), true))
                {
                    // The schema supplies the CustomRecordSearch and CustomRecordSearchRow types,
                    // whose fields become the join criteria and join column lists of every custom
                    // record table.
                    Pej schema = new PrX(this.byt, this.byv.Gz("version"), Pcg.L(this.byv.Gz("usesandbox"), false)).X();
                    PvK searchType = (PvK)schema.H("setupCustom:CustomRecordSearch");
                    PvK searchRowType = (PvK)schema.H("setupCustom:CustomRecordSearchRow");
                    // These two settings on byu shape the T call that fills i with custom record
                    // types for AddCustomRecordTables.
                    this.byu.@is("customizationtype", "customRecordType");
                    this.byu.@is("includeinactives", "false");
                    this.i.Clear();
                    this.T(new PvZ(), input, this.byu, this);
                    this.AddCustomRecordTables(searchType, searchRowType);
                    // Stays false when Pcg.IY holds for the setting; the setting is read only
                    // otherwise.
                    bool useInternalNames = false;
                    if (!Pcg.IY(this.byv.Gz("useInternalNamesForCustomizations")))
                    {
                        useInternalNames = Pcg.L(this.byv.Gz("useInternalNamesForCustomizations"), false);
                    }
                    if (useInternalNames)
                    {
                        // The four keys are passed to aD before the loop adds one set of
                        // '#'-suffixed entries per custom table.
                        this.byu.aD("basereftype");
                        this.byu.aD("type");
                        this.byu.aD("internalid");
                        this.byu.aD("scriptid");
                        for (int index = 0; index < this.tables.e(); index++)
                        {
                            TableEntry entry = (TableEntry)this.tables.W(index);
                            if (entry.IsCustomTable)
                            {
                                this.byu.@is("basereftype#", "CustomizationRef");
                                this.byu.@is("type#", "customRecordType");
                                this.byu.@is("internalid#", entry.InternalId);
                                this.byu.@is("scriptid#", "");
                            }
                        }
                        // The PrO lookup runs only when aV reports more than zero for internalid.
                        if (this.byu.aV("internalid") > 0)
                        {
                            this.i.Clear();
                            this.T(new PrO(), input, this.byu, this);
                            // Rows are paired with custom tables by position: each custom table
                            // takes row 0 of i, then Y(0) is applied so the next custom table
                            // takes the following row, and the loop stops once i is empty.
                            // Example: three custom tables and two rows leave the third table's
                            // name and script id unchanged.
                            for (int index = 0; index < this.tables.e() && this.i.e() > 0; index++)
                            {
                                TableEntry entry = (TableEntry)this.tables.W(index);
                                if (entry.IsCustomTable)
                                {
                                    // The name becomes Pcg.IG of the script id and replaces the
                                    // name AddCustomRecordTables built from the row's name field.
                                    entry.Name = Pcg.IG(((PbT)this.i.W(0)).Gz("scriptid"));
                                    entry.ScriptId = ((PbT)this.i.W(0)).Gz("scriptid");
                                    this.i.Y(0);
                                }
                            }
                        }
                    }
                    else if (!Pcg.IY(this.requestedTable))
                    {
                        this.byu.aD("basereftype");
                        this.byu.aD("type");
                        this.byu.aD("internalid");
                        this.byu.aD("scriptid");
                        // Entries that do not match the requested name, standard or custom, are
                        // dropped from tables, and index is stepped back after Y so the entry now
                        // at this position is checked too. Each matching entry gets one set of
                        // '#'-suffixed lookup entries.
                        for (int index = 0; index < this.tables.e(); index++)
                        {
                            TableEntry entry = (TableEntry)this.tables.W(index);
                            if (Pcg.IY(this.requestedTable) || this.requestedTable.ToLower().Equals(entry.Name.ToLower()))
                            {
                                this.byu.@is("basereftype#", "CustomizationRef");
                                this.byu.@is("type#", "customRecordType");
                                this.byu.@is("internalid#", entry.InternalId);
                                this.byu.@is("scriptid#", "");
                            }
                            else
                            {
                                this.tables.Y(index);
                                index--;
                            }
                        }
                        if (this.byu.aV("internalid") > 0)
                        {
                            this.i.Clear();
                            this.T(new PrO(), input, this.byu, this);
                            // Assumes at least one table survived filtering; with no row from the
                            // lookup nothing is set. Only the first entry gets a script id.
                            if (this.i.e() > 0)
                            {
                                PbT row = (PbT)this.i.W(0);
                                TableEntry entry = (TableEntry)this.tables.W(0);
                                entry.ScriptId = row.Gz("scriptid");
                            }
                        }
                    }
                }
                // Custom list tables are off unless the setting turns them on. customizationtype
                // is passed to aD and set again to customList, and i is cleared so
                // AddCustomListTables sees only the list rows.
                if (Pcg.L(this.byv.Gz("includeCustomListTables"), false))
                {
                    this.byu.aD("customizationtype");
                    this.byu.@is("customizationtype", "customList");
                    this.i.Clear();
                    this.T(new PvZ(), input, this.byu, this);
                    this.AddCustomListTables();
                }
            }
            // Runs on every path, including an exact match where only standard tables were
            // gathered.
            this.PushTables();
        }
        /// <summary>
        /// Callback target that appends each supplied row to i; the lookups in ps are given this
        /// object, and their results are read from i afterwards.
        /// </summary>
        public void pz(PbT row)
        {
            this.i.Add(row);
        }
        /// <summary>
        /// Turns standard table rows into TableEntry objects. A row with no search name gets one
        /// from the part of its table name before the first '_': a transaction prefix gives
        /// TransactionSearchAdvanced, an item prefix gives ItemSearchAdvanced plus a subtype and
        /// costing method, and otherwise a record type from FindRecordType gives GetAll. Rows that
        /// get none of these are left out.
        /// </summary>
        private void AddStandardTables(PbT[] rows)
        {
            for (int index = 0; index < rows.Length; index++)
            {
                PbT row = rows[index];
                TableEntry entry = new TableEntry();
                entry.Name = row.Gz("tablename");
                // CustomRecord, InventoryDetail and its '_' variants, and tables ending in
                // '_customFieldList' are never listed.
                if (entry.Name.Equals("CustomRecord") || entry.Name.Equals("InventoryDetail") || entry.Name.StartsWith("InventoryDetail_") || entry.Name.EndsWith("_customFieldList"))
                {
                    continue;
                }
                entry.SchemaFile = row.Gz("schemafile");
                entry.NamespaceUri = row.Gz("namespaceuri");
                if (!Pcg.IY(row.Gz("listname")))
                {
                    entry.ListName = row.Gz("listname");
                    // IsHidden is set only for rows with a list name and only when
                    // includechildtables is given; otherwise it stays false.
                    if (!Pcg.IY(this.byv.Gz("includechildtables")))
                    {
                        entry.IsHidden = !Pcg.L(this.byv.Gz("includechildtables"), false);
                    }
                }
                entry.IsCustomTable = false;
                entry.SearchName = row.Gz("searchname");
                if (Pcg.IY(entry.SearchName))
                {
                    // The prefix is worked out again on each pass but never changes. For 'Abc_Def'
                    // it is the text before index 3; a name with no '_', or one that starts with
                    // '_', is used whole.
                    for (int typeIndex = 0; typeIndex < RecordTypeTables.w.Length; typeIndex++)
                    {
                        string prefix = row.Gz("tablename");
                        if (prefix.IndexOf('_') > 0)
                        {
                            prefix = PHX.e(prefix, 0, prefix.IndexOf('_'));
                        }
                        // The matching index selects the parallel entry in RecordTypeTables.r, so
                        // w and r must keep the same length and order.
                        if (RecordTypeTables.w[typeIndex].Equals(prefix))
                        {
                            entry.SearchType = RecordTypeTables.r[typeIndex];
                            entry.SearchName = "TransactionSearchAdvanced";
                            break;
                        }
                    }
                    if (Pcg.IY(entry.SearchName))
                    {
                        for (int typeIndex = 0; typeIndex < RecordTypeTables.c.Length; typeIndex++)
                        {
                            string prefix = row.Gz("tablename");
                            if (prefix.IndexOf('_') > 0)
                            {
                                prefix = PHX.e(prefix, 0, prefix.IndexOf('_'));
                            }
                            if (RecordTypeTables.c[typeIndex].Equals(prefix))
                            {
                                // c, p, a and V are read at the same index, so these four arrays
                                // must stay aligned.
                                entry.SearchType = RecordTypeTables.p[typeIndex];
                                entry.SubType = RecordTypeTables.a[typeIndex];
                                entry.CostingMethod = RecordTypeTables.V[typeIndex];
                                entry.SearchName = "ItemSearchAdvanced";
                                break;
                            }
                        }
                    }
                    // The check is on SearchType, so a row matched above skips it unless its table
                    // entry held an empty search type. A row with no record type hits continue and
                    // never reaches InsertSorted.
                    if (entry.SearchType.Equals(""))
                    {
                        if (Pcg.IY(this.FindRecordType(entry.Name)))
                        {
                            continue;
                        }
                        entry.SearchType = this.FindRecordType(entry.Name);
                        entry.SearchName = "GetAll";
                    }
                }
                entry.JoinColumnNames = row.Gz("joincolumnnames");
                entry.JoinColumnTypes = row.Gz("joincolumntypes");
                entry.JoinCriteriaNames = row.Gz("joincriterianames");
                entry.JoinCriteriaTypes = row.Gz("joincriteriatypes");
                this.InsertSorted(entry);
            }
        }
        /// <summary>
        /// When the name has '_' past its first character, only the text after the first '_' is
        /// used, so 'Abc_Def' is looked up as 'def'. The key is lowercased to match how ps fills
        /// recordTypes. An unknown name returns the empty string, which makes AddStandardTables
        /// skip the table.
        /// </summary>
        private string FindRecordType(string tableName)
        {
            if (tableName.IndexOf('_') > 0)
            {
                tableName = PHX.W(tableName, tableName.IndexOf('_') + 1);
            }
            string recordType = "";
            if (this.recordTypes.ContainsKey(tableName.ToLower()))
            {
                recordType = (string)this.recordTypes.H(tableName.ToLower());
            }
            return recordType;
        }
        /// <summary>
        /// Builds one custom record TableEntry per row in i. Join column lists come from the search
        /// row type and join criteria lists from the search type, skipping fields whose B is
        /// 'basic'. Names and types are comma-joined in the same order, so the k-th name goes with
        /// the k-th type. Example: fields x with A1, a basic field, and y with A2 give 'x,y' and
        /// 'A1,A2'. A null type leaves its pair of lists empty. Every custom record table shares
        /// the same four strings.
        /// </summary>
        private void AddCustomRecordTables(PvK searchType, PvK searchRowType)
        {
            bool useSimpleNames = false;
            if (!Pcg.IY(this.byv.Gz("usesimpletablenames")))
            {
                useSimpleNames = Pcg.L(this.byv.Gz("usesimpletablenames"), false);
            }
            string columnNames = "";
            string columnTypes = "";
            string criteriaNames = "";
            string criteriaTypes = "";
            if (searchRowType != null)
            {
                for (int index = 0; index < searchRowType.F.e(); index++)
                {
                    PvY field = (PvY)searchRowType.F.W(index);
                    if (!field.B.Equals("basic"))
                    {
                        if (!Pcg.IY(columnNames))
                        {
                            columnNames += ",";
                            columnTypes += ",";
                        }
                        columnNames += field.B;
                        columnTypes += field.A;
                    }
                }
            }
            if (searchType != null)
            {
                for (int index = 0; index < searchType.F.e(); index++)
                {
                    PvY field = (PvY)searchType.F.W(index);
                    if (!field.B.Equals("basic"))
                    {
                        if (!Pcg.IY(criteriaNames))
                        {
                            criteriaNames += ",";
                            criteriaTypes += ",";
                        }
                        criteriaNames += field.B;
                        criteriaTypes += field.A;
                    }
                }
            }
            for (int index = 0; index < this.i.e(); index++)
            {
                PbT row = (PbT)this.i.W(index);
                TableEntry entry = new TableEntry();
                // usesimpletablenames picks Pcg.IU over Pcg.Ik to turn the row's name into the
                // table name; when the setting is absent, Pcg.Ik is used.
                if (useSimpleNames)
                {
                    entry.Name = Pcg.IU(row.Gz("name"));
                }
                else
                {
                    entry.Name = Pcg.Ik(row.Gz("name"));
                }
                entry.InternalId = row.Gz("customizationref_internalid");
                entry.ScriptId = row.Gz("customizationref_scriptid");
                entry.IsCustomTable = true;
                entry.SearchName = "CustomRecordSearchAdvanced";
                // The namespace embeds the version setting, so every custom table from one call
                // shares it.
                entry.NamespaceUri = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", this.byv.Gz("version"));
                entry.SearchName = "CustomRecordSearchAdvanced";
                entry.JoinColumnNames = columnNames;
                entry.JoinColumnTypes = columnTypes;
                entry.JoinCriteriaNames = criteriaNames;
                entry.JoinCriteriaTypes = criteriaTypes;
                this.InsertSorted(entry);
            }
        }
        /// <summary>
        /// Uses the same name handling as AddCustomRecordTables, but list tables get no script id
        /// and no join lists, and their search name is GetList.
        /// </summary>
        private void AddCustomListTables()
        {
            bool useSimpleNames = false;
            if (!Pcg.IY(this.byv.Gz("usesimpletablenames")))
            {
                useSimpleNames = Pcg.L(this.byv.Gz("usesimpletablenames"), false);
            }
            for (int index = 0; index < this.i.e(); index++)
            {
                PbT row = (PbT)this.i.W(index);
                TableEntry entry = new TableEntry();
                if (useSimpleNames)
                {
                    entry.Name = Pcg.IU(row.Gz("name"));
                }
                else
                {
                    entry.Name = Pcg.Ik(row.Gz("name"));
                }
                entry.InternalId = row.Gz("customizationref_internalid");
                entry.IsCustomTable = true;
                entry.NamespaceUri = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", this.byv.Gz("version"));
                entry.SearchName = "GetList";
                this.InsertSorted(entry);
            }
        }
        /// <summary>
        /// Inserts the entry before the first existing entry whose name compares greater under
        /// string.CompareTo, or appends it at the end. On an equal name, the entry is renamed to
        /// the base name plus a counter that starts at 2, and index is stepped back so the new name
        /// is compared at the same spot. Example: with 'Foo' and 'Foo2' present, a new 'Foo'
        /// becomes 'Foo2' on meeting 'Foo', then 'Foo3' on meeting 'Foo2', and is appended.
        /// </summary>
        private void InsertSorted(TableEntry entry)
        {
            bool inserted = false;
            string baseName = entry.Name;
            int suffix = 2;
            for (int index = 0; index < this.tables.e(); index++)
            {
                TableEntry existing = (TableEntry)this.tables.W(index);
                int comparison = existing.Name.CompareTo(entry.Name);
                if (comparison > 0)
                {
                    this.tables.H(entry, index);
                    inserted = true;
                    break;
                }
                if (comparison == 0)
                {
                    entry.Name = baseName + suffix++;
                    index--;
                }
            }
            if (!inserted)
            {
                this.tables.Add(entry);
            }
        }
        /// <summary>
        /// Writes sixteen values per entry through ii, then calls byt.Gi(). Entries are filtered by
        /// the raw requestedTable without regard to case, and every entry is written when Pcg.IY
        /// holds for it.
        /// </summary>
        private void PushTables()
        {
            for (int index = 0; index < this.tables.e(); index++)
            {
                TableEntry entry = (TableEntry)this.tables.W(index);
                if (Pcg.IY(this.requestedTable) || this.requestedTable.ToLower().Equals(entry.Name.ToLower()))
                {
                    this.byt.ii("tablename", entry.Name);
                    this.byt.ii("internalid", entry.InternalId);
                    this.byt.ii("scriptid", entry.ScriptId);
                    // Adding "" to a bool gives "True" or "False".
                    this.byt.ii("iscustomtable", entry.IsCustomTable + "");
                    this.byt.ii("schemafile", entry.SchemaFile);
                    this.byt.ii("namespaceuri", entry.NamespaceUri);
                    this.byt.ii("searchtype", entry.SearchType);
                    this.byt.ii("searchname", entry.SearchName);
                    this.byt.ii("listname", entry.ListName);
                    this.byt.ii("subtype", entry.SubType);
                    this.byt.ii("costingmethod", entry.CostingMethod);
                    this.byt.ii("ishidden", entry.IsHidden + "");
                    // Adding "" turns a null join string into an empty one.
                    this.byt.ii("joincolumnnames", entry.JoinColumnNames + "");
                    this.byt.ii("joincolumntypes", entry.JoinColumnTypes + "");
                    this.byt.ii("joincriterianames", entry.JoinCriteriaNames + "");
                    this.byt.ii("joincriteriatypes", entry.JoinCriteriaTypes + "");
                    this.byt.Gi();
                }
            }
        }
        private PnY context;
        /// <summary>
        /// This is the raw tablename input; PushTables and the requested-name branch in ps filter
        /// against it, not against the shortened name.
        /// </summary>
        private string requestedTable = "";
        /// <summary>
        /// Entries are added only through InsertSorted, then changed or dropped by the custom-table
        /// loops in ps before PushTables reads them.
        /// </summary>
        private Pes tables = new Pes();
        /// <summary>
        /// Filled in ps from the record type lookup before AddStandardTables reads it through
        /// FindRecordType.
        /// </summary>
        private Pej recordTypes = new Pej();
        internal static byte[] embeddedData;
    }
}
