/*
 * Builds the list of tables a NetSuite connection exposes and emits one row per table. kHm.eC
 * stores the context, trims the requested name, then starts two operations with itself passed in:
 * one for standard tables and one for record types, the second filling a lowercased name map. It
 * reads results from the shared buffer bzw, which eZ appends to and which is cleared before each
 * operation. Standard rows are filtered and given a search kind; custom record and custom list
 * tables are then fetched and merged unless an exact requested name already produced tables.
 * InsertSorted keeps the list ordered without duplicate names, and PushTables hands each matching
 * table's fields on. kHe is a field bag with a copy method, kHq is the per-table record, and kHH
 * forwards its two overrides to a kHW.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Runtime.Versioning;

namespace dno150b
{
    /// <summary>
    /// Holds fourteen string fields, all starting empty, and six flags, of which only Y and can
    /// start true.
    /// </summary>
    internal sealed class kHe
    {
        /// <summary>
        /// Copies all twenty fields onto target. A field added to the class must also be added
        /// here, or copies will keep target's old value for it.
        /// </summary>
        public void T(dno150b.kHe target)
        {
            target.P = this.P;
            target.g = g;
            target.j = j;
            target.o = this.o;
            target.E = E;
            target.I = I;
            target.R = R;
            target.t = t;
            target.S = S;
            target.d = d;
            target.c = c;
            target.K = K;
            target.y = y;
            target.w = w;
            target.Y = this.Y;
            target.H = H;
            target.G = G;
            target.e = e;
            target.cam = cam;
            target.can = can;
        }

        public string P = "";
        public string E = "";
        public string j = "";
        public string I = "";
        public string R = "";
        public string t = "";
        public string S = "";
        public string d = "";
        public string c = "";
        public string K = "";
        public string y = "";
        public string g = "";
        public string o = "";
        public string w = "";
        public bool Y = true;
        public bool H = false;
        public bool G = false;
        public bool e = false;
        public bool cam = false;
        public bool can = true;
    }

    /// <summary>
    /// Table-listing operation. All lookups share bzx for request attributes and bzw for result
    /// rows, so the order of clearing and setting in eC decides what each call sees.
    /// </summary>
    internal class kHm : kHY, mk, qH
    {
        /// <summary>
        /// Stored by eC and read again by both custom-table helpers, so eC must run before them.
        /// </summary>
        private klN context;

        /// <summary>
        /// Returns whatever kTf.ToString produces once the four description lines have been passed
        /// to Kl in order.
        /// </summary>
        public string QC()
        {
            kTf info = new kTf();
            info.Kl("<rsb:info                     desc='Lists the available tables in NetSuite.'>");
            info.Kl("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.Kl("<output name='*'              desc='Entities may be returned with many values.' />");
            info.Kl("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        public void eC(klN b)
        {
            context = b;
            T(b);
            // tableFilter keeps the raw requested name for later comparisons, while tableName
            // below may be shortened.
            tableFilter = b.NA("tablename");
            string tableName = tableFilter;
            // Trims from the end while kJe.kc holds for the last character, but only when neither
            // kx nor kc holds for the whole name. For example, a five-character name whose last
            // two characters pass kc leaves the loop with length 3.
            if (!(kJe.kx(tableName) || kJe.kc(tableName)))
            {
                while (kJe.kc(kTu.S(tableName, tableName.Length - 1, tableName.Length)))
                {
                    tableName = kTu.S(tableName, 0, tableName.Length - 1);
                }
            }

            // Set before the first lookup so that call sees the possibly shortened name.
            bzx.SetAttr("pushtableonly", "true");
            bzx.SetAttr("tablename", tableName);
            // Cleared so that only rows from the following call are copied out.
            bzw.Clear();
            ((kli)(object)b).fK(new kWe(), bzx, this);
            // Snapshot into an array because bzw is reused by the record-type query that follows.
            koe[] standardTables = new koe[bzw.T()];
            bzw.CopyTo((System.Array)standardTables);

            // type is blanked again right after this call so later lookups do not carry
            // GetAllRecordType.
            bzx.SetAttr("type", "GetAllRecordType");
            bzw.Clear();
            ((kli)(object)b).fK(new kvl(), bzx, this);
            bzx.SetAttr("type", "");
            // Maps each record type's lowercased value to its original spelling, which is the key
            // form LookupRecordType uses.
            for (int index = 0; index < bzw.T(); index++)
            {
                koe recordType = (koe)bzw.W(index);
                recordTypes.p(recordType.GetAttr("value").ToLower(), recordType.GetAttr("value"));
            }

            // Must come after the record-type map is filled, because standard rows without a known
            // search kind fall back to LookupRecordType.
            AddStandardTables(standardTables);

            // Custom tables are skipped only when kx is false for the name, at least one standard
            // table was added, and trimming left the name equal to the raw filter.
            if (!(!kJe.kx(tableName) && this.tables.T() != 0 && tableName.Equals(tableFilter)))
            {
                if (kJe.b(this.P.GetAttr("includeCustomRecordTables"), true))
                {
                    // The two schema types supply the join columns and join criteria that
                    // AddCustomRecordTables copies onto every custom record table.
                    kBc schema = new kva(X, this.P.GetAttr("version"), kJe.b(this.P.GetAttr("usesandbox"), false)).X();
                    kWN recordSearch = (kWN)schema.M("setupCustom:CustomRecordSearch");
                    kWN recordSearchRow = (kWN)schema.M("setupCustom:CustomRecordSearchRow");
                    bzx.SetAttr("customizationtype", "customRecordType");
                    bzx.SetAttr("includeinactives", "false");
                    bzw.Clear();
                    // Fetches non-inactive customRecordType customizations into bzw for
                    // AddCustomRecordTables.
                    T((mk)new kWc(), b, bzx, (qH)this);
                    AddCustomRecordTables(recordSearch, recordSearchRow);

                    // Stays false when useInternalNamesForCustomizations is absent.
                    bool useInternalNames = false;
                    if (!kJe.kx(this.P.GetAttr("useInternalNamesForCustomizations")))
                    {
                        useInternalNames = kJe.b(this.P.GetAttr("useInternalNamesForCustomizations"), false);
                    }

                    if (useInternalNames)
                    {
                        // Clears the four attributes so the '#' entries below build fresh lists,
                        // one set per custom table. The count check reads them back under the name
                        // without '#'.
                        bzx.ClearAttrs("basereftype");
                        bzx.ClearAttrs("type");
                        bzx.ClearAttrs("internalid");
                        bzx.ClearAttrs("scriptid");
                        for (int index = 0; index < this.tables.T(); index++)
                        {
                            dno150b.kHq table = (dno150b.kHq)this.tables.W(index);
                            if (table.Q)
                            {
                                bzx.SetAttr("basereftype#", "CustomizationRef");
                                bzx.SetAttr("type#", "customRecordType");
                                bzx.SetAttr("internalid#", table.T);
                                bzx.SetAttr("scriptid#", "");
                            }
                        }

                        // The second lookup runs only if at least one custom table queued an
                        // internal id.
                        if (bzx.GetAttrCount("internalid") > 0)
                        {
                            bzw.Clear();
                            T((mk)new kWZ(), b, bzx, (qH)this);
                            // Pairs results with custom tables by position. Each custom table, in
                            // list order, takes the scriptid of bzw.W(0), then bzw.U(0) is called.
                            // The loop also stops once bzw.T() is zero, so this relies on results
                            // coming back in the order the ids were queued.
                            for (int index = 0; index < this.tables.T() && bzw.T() > 0; index++)
                            {
                                dno150b.kHq table = (dno150b.kHq)this.tables.W(index);
                                if (table.Q)
                                {
                                    // The table name is rebuilt from the scriptid via kJe.kP,
                                    // while G keeps the scriptid exactly as returned.
                                    table.X = kJe.kP(((koe)bzw.W(0)).GetAttr("scriptid"));
                                    table.G = ((koe)bzw.W(0)).GetAttr("scriptid");
                                    bzw.U(0);
                                }
                            }
                        }
                    }
                    else if (!kJe.kx(tableFilter))
                    {
                        // With a name filter, tables whose name differs ignoring case are passed
                        // to tables.U, and the others queue their ids for the lookup below.
                        bzx.ClearAttrs("basereftype");
                        bzx.ClearAttrs("type");
                        bzx.ClearAttrs("internalid");
                        bzx.ClearAttrs("scriptid");
                        for (int index = 0; index < this.tables.T(); index++)
                        {
                            dno150b.kHq table = (dno150b.kHq)this.tables.W(index);
                            if (!(kJe.kx(tableFilter) || tableFilter.ToLower().Equals(table.X.ToLower())))
                            {
                                this.tables.U(index);
                                // Makes the next pass read the same slot again after U(index).
                                index--;
                            }
                            else
                            {
                                bzx.SetAttr("basereftype#", "CustomizationRef");
                                bzx.SetAttr("type#", "customRecordType");
                                bzx.SetAttr("internalid#", table.T);
                                bzx.SetAttr("scriptid#", "");
                            }
                        }

                        if (bzx.GetAttrCount("internalid") > 0)
                        {
                            bzw.Clear();
                            T((mk)new kWZ(), b, bzx, (qH)this);
                            // Only the first result is used, and its scriptid is written to
                            // whatever table now sits at index 0.
                            if (bzw.T() > 0)
                            {
                                koe customization = (koe)bzw.W(0);
                                dno150b.kHq table = (dno150b.kHq)this.tables.W(0);
                                table.G = customization.GetAttr("scriptid");
                            }
                        }
                    }
                }

                // Off unless includeCustomListTables is set. customizationtype is replaced, not
                // appended, so this lookup asks only for customList.
                if (kJe.b(this.P.GetAttr("includeCustomListTables"), false))
                {
                    bzx.ClearAttrs("customizationtype");
                    bzx.SetAttr("customizationtype", "customList");
                    bzw.Clear();
                    T((mk)new kWc(), b, bzx, (qH)this);
                    AddCustomListTables();
                }
            }

            PushTables();
        }

        public void eZ(koe row)
        {
            bzw.Add((object)row);
        }

        /// <summary>
        /// Converts snapshot rows to kHq entries. Rows for CustomRecord, InventoryDetail and its
        /// underscore variants, and names ending in _customFieldList are dropped before any field
        /// is read.
        /// </summary>
        private void AddStandardTables(koe[] rows)
        {
            for (int index = 0; index < rows.Length; index++)
            {
                koe row = rows[index];
                dno150b.kHq table = new dno150b.kHq();
                table.X = row.GetAttr("tablename");
                if (table.X.Equals("CustomRecord") || table.X.Equals("InventoryDetail") || table.X.StartsWith("InventoryDetail_") || table.X.EndsWith("_customFieldList"))
                {
                    continue;
                }

                table.u = row.GetAttr("schemafile");
                table.k = row.GetAttr("namespaceuri");
                if (!kJe.kx(row.GetAttr("listname")))
                {
                    table.i = row.GetAttr("listname");
                    if (!kJe.kx(this.P.GetAttr("includechildtables")))
                    {
                        // Inverted: includechildtables true makes E false, and PushTables reports
                        // E as ishidden. When the attribute is absent, E keeps its default of
                        // false.
                        table.E = !kJe.b(this.P.GetAttr("includechildtables"), false);
                    }
                }

                table.Q = false;
                table.d = row.GetAttr("searchname");
                // A search kind is derived only when the row has no searchname. The name is cut at
                // its first underscore when that underscore is past position 0: for an underscore
                // at position 7, kTu.S is passed 0 and 7.
                if (kJe.kx(table.d))
                {
                    // kvg.d and kvg.e are read as parallel arrays: a prefix match at index r takes
                    // kvg.e[r] as the search type.
                    for (int r = 0; r < kvg.d.Length; r++)
                    {
                        string prefix = row.GetAttr("tablename");
                        if (prefix.IndexOf('_') > 0)
                        {
                            prefix = kTu.S(prefix, 0, prefix.IndexOf('_'));
                        }
                        if (kvg.d[r].Equals(prefix))
                        {
                            table.f = kvg.e[r];
                            table.d = "TransactionSearchAdvanced";
                            break;
                        }
                    }

                    if (kJe.kx(table.d))
                    {
                        // Tried only if no transaction prefix matched. Here the parallel arrays
                        // kvg.f, kvg.p and kvg.s also supply subtype and costing method.
                        for (int r = 0; r < kvg.n.Length; r++)
                        {
                            string prefix = row.GetAttr("tablename");
                            if (prefix.IndexOf('_') > 0)
                            {
                                prefix = kTu.S(prefix, 0, prefix.IndexOf('_'));
                            }
                            if (kvg.n[r].Equals(prefix))
                            {
                                table.f = kvg.f[r];
                                table.V = kvg.p[r];
                                table.s = kvg.s[r];
                                table.d = "ItemSearchAdvanced";
                                break;
                            }
                        }
                    }

                    // With neither prefix list matching, the record-type map decides. A table with
                    // no entry there is never inserted.
                    if (table.f.Equals(""))
                    {
                        if (kJe.kx(LookupRecordType(table.X)))
                        {
                            continue;
                        }
                        table.f = LookupRecordType(table.X);
                        table.d = "GetAll";
                    }
                }

                table.j = row.GetAttr("joincolumnnames");
                table.H = row.GetAttr("joincolumntypes");
                table.o = row.GetAttr("joincriterianames");
                table.M = row.GetAttr("joincriteriatypes");
                InsertSorted(table);
            }
        }

        /// <summary>
        /// When the name has an underscore past position 0, kTu.a is given the position just after
        /// it. The lowercased result is then looked up, and an empty string is returned when it is
        /// absent.
        /// </summary>
        private string LookupRecordType(string name)
        {
            if (name.IndexOf('_') > 0)
            {
                name = kTu.a(name, name.IndexOf('_') + 1);
            }
            string recordType = "";
            if (recordTypes.ContainsKey(name.ToLower()))
            {
                recordType = (string)recordTypes.M(name.ToLower());
            }
            return recordType;
        }

        /// <summary>
        /// Builds comma-joined join column and criteria lists once, skipping entries whose c is
        /// basic, and gives the same lists to every custom record table. For joins basic, a, b the
        /// names become a,b and the types line up in the same order.
        /// </summary>
        private void AddCustomRecordTables(kWN recordSearch, kWN recordSearchRow)
        {
            kYg languageService = (kYg)context.NI("language.service");
            bool useSimpleNames = false;
            if (!kJe.kx(this.P.GetAttr("usesimpletablenames")))
            {
                useSimpleNames = kJe.b(this.P.GetAttr("usesimpletablenames"), false);
            }

            string columnNames = "";
            string columnTypes = "";
            string criteriaNames = "";
            string criteriaTypes = "";
            if (recordSearchRow != null)
            {
                for (int index = 0; index < recordSearchRow.o.T(); index++)
                {
                    kWJ join = (kWJ)recordSearchRow.o.W(index);
                    if (!join.c.Equals("basic"))
                    {
                        // A separator is added only once a name is already present, so no list
                        // starts with a comma.
                        if (!kJe.kx(columnNames))
                        {
                            columnNames += ",";
                            columnTypes += ",";
                        }
                        columnNames += join.c;
                        columnTypes += join.A;
                    }
                }
            }

            if (recordSearch != null)
            {
                for (int index = 0; index < recordSearch.o.T(); index++)
                {
                    kWJ join = (kWJ)recordSearch.o.W(index);
                    if (!join.c.Equals("basic"))
                    {
                        if (!kJe.kx(criteriaNames))
                        {
                            criteriaNames += ",";
                            criteriaTypes += ",";
                        }
                        criteriaNames += join.c;
                        criteriaTypes += join.A;
                    }
                }
            }

            for (int index = 0; index < bzw.T(); index++)
            {
                koe customization = (koe)bzw.W(index);
                dno150b.kHq table = new dno150b.kHq();
                // usesimpletablenames picks kJe.kO over kJe.kw for turning the customization name
                // into a table name.
                if (useSimpleNames)
                {
                    table.X = kJe.kO(customization.GetAttr("name"));
                }
                else
                {
                    table.X = kJe.kw(customization.GetAttr("name"));
                }
                table.T = customization.GetAttr("customizationref_internalid");
                table.G = customization.GetAttr("customizationref_scriptid");
                table.Q = true;
                table.d = "CustomRecordSearchAdvanced";
                // The namespace is built from the connection's version attribute, giving one
                // namespace for all custom tables.
                table.k = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", this.P.GetAttr("version"));
                table.j = columnNames;
                table.H = columnTypes;
                table.o = criteriaNames;
                table.M = criteriaTypes;
                InsertSorted(table);
            }
        }

        /// <summary>
        /// Same naming as custom record tables, but list tables get no scriptid or join data and
        /// use GetList as the search name.
        /// </summary>
        private void AddCustomListTables()
        {
            kYg languageService = (kYg)context.NI("language.service");
            bool useSimpleNames = false;
            if (!kJe.kx(this.P.GetAttr("usesimpletablenames")))
            {
                useSimpleNames = kJe.b(this.P.GetAttr("usesimpletablenames"), false);
            }

            for (int index = 0; index < bzw.T(); index++)
            {
                koe customization = (koe)bzw.W(index);
                dno150b.kHq table = new dno150b.kHq();
                if (useSimpleNames)
                {
                    table.X = kJe.kO(customization.GetAttr("name"));
                }
                else
                {
                    table.X = kJe.kw(customization.GetAttr("name"));
                }
                table.T = customization.GetAttr("customizationref_internalid");
                table.Q = true;
                table.k = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", this.P.GetAttr("version"));
                table.d = "GetList";
                InsertSorted(table);
            }
        }

        /// <summary>
        /// Inserts before the first entry whose name compares greater, using the culture-sensitive
        /// string.CompareTo. A name clash appends a counter to the original name and rechecks the
        /// same slot. If Account exists, a new Account becomes Account2, and Account3 if Account2
        /// also exists.
        /// </summary>
        private void InsertSorted(dno150b.kHq table)
        {
            bool inserted = false;
            string baseName = table.X;
            int suffix = 2;
            for (int index = 0; index < this.tables.T(); index++)
            {
                dno150b.kHq existing = (dno150b.kHq)this.tables.W(index);
                int order = existing.X.CompareTo(table.X);
                if (order > 0)
                {
                    this.tables.k((object)table, index);
                    inserted = true;
                    break;
                }
                if (order == 0)
                {
                    table.X = baseName + suffix++;
                    index--;
                }
            }
            // No entry compared greater, so the table belongs at the end.
            if (!inserted)
            {
                this.tables.Add((object)table);
            }
        }

        /// <summary>
        /// Emits every table when kx holds for tableFilter, otherwise only names equal to it
        /// ignoring case. Flags go out as "True" or "False" through bool's string conversion.
        /// </summary>
        private void PushTables()
        {
            for (int index = 0; index < this.tables.T(); index++)
            {
                dno150b.kHq table = (dno150b.kHq)this.tables.W(index);
                if (kJe.kx(tableFilter) || tableFilter.ToLower().Equals(table.X.ToLower()))
                {
                    X.QQ("tablename", table.X);
                    X.QQ("internalid", table.T);
                    X.QQ("scriptid", table.G);
                    X.QQ("iscustomtable", "" + table.Q);
                    X.QQ("schemafile", table.u);
                    X.QQ("namespaceuri", table.k);
                    X.QQ("searchtype", table.f);
                    X.QQ("searchname", table.d);
                    X.QQ("listname", table.i);
                    X.QQ("subtype", table.V);
                    X.QQ("costingmethod", table.s);
                    X.QQ("ishidden", "" + table.E);
                    X.QQ("joincolumnnames", table.j ?? "");
                    X.QQ("joincolumntypes", table.H ?? "");
                    X.QQ("joincriterianames", table.o ?? "");
                    X.QQ("joincriteriatypes", table.M ?? "");
                    // X.NQ follows the sixteen field values of each table.
                    X.NQ();
                }
            }
        }

        private string tableFilter = "";
        /// <summary>
        /// Kept in name order by InsertSorted.
        /// </summary>
        private kBd tables = new kBd();
        private kBc recordTypes = new kBc();
    }

    /// <summary>
    /// Per-table record. PushTables writes X as tablename, T as internalid, G as scriptid, u as
    /// schemafile, k as namespaceuri, f as searchtype, d as searchname, i as listname, V as
    /// subtype, s as costingmethod, j, H, o and M as the join fields, Q as iscustomtable and E as
    /// ishidden.
    /// </summary>
    internal sealed class kHq
    {
        public string X = "";
        public string T = "";
        public string G = "";
        public string u = "";
        public string k = "";
        public string f = "";
        public string d = "";
        public string i = "";
        public string V = "";
        public string s = "";
        public string j = "";
        public string H = "";
        public string o = "";
        public string M = "";
        public bool Q = false;
        public bool E = false;
    }

    /// <summary>
    /// Forwards both overrides to a kHW created once in the constructor and kept for the object's
    /// lifetime.
    /// </summary>
    internal class kHH : HP
    {
        private kHW inner = null;

        public kHH()
        {
            inner = new kHW();
        }

        public override kTk<string> el()
        {
            kTk<string> result = inner.el();
            return result;
        }

        public override string xO(string name, qo settings)
        {
            string result = inner.xO(name, settings);
            return result;
        }
    }
}
