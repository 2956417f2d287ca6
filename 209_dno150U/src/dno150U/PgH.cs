/*
 * Handles a delete against one table, using one of two service families picked from the table's
 * metadata. ps finds the table with sD, which must give exactly one visible match, and takes its
 * rows from the current input or from Q. For the Pvs family it formats baseRef records; for
 * list-backed tables (Prs) it groups ids per record and builds records through S, RemoveValues and
 * F. Under the default query kind the chosen service runs directly, swapped for PvT or PrT when
 * useasyncservices is set, followed by X or PushResults; any other kind hands everything to w.
 * Service results reach i through pz.
 */
using System;

namespace dno150U
{
    internal class PgH : Pgb, Um, TX
    {
        /// <summary>
        /// Set at the start of each ps call so that PushResults writes to the operation that ps
        /// received; PushResults is only valid after ps has set it.
        /// </summary>
        private PnY currentOperation;
        /// <summary>
        /// Returns an empty description string, unlike PgF and Pgc, which return rsb:info markup.
        /// </summary>
        public string @is()
        {
            string info = "";
            return info;
        }
        public void ps(PnY operation)
        {
            currentOperation = operation;
            d(operation);
            // Pvs is the default service. It is replaced by Prs below when the table has a
            // listname, or when it is a custom table whose searchname is GetList.
            Um service = new Pvs();
            POH languageService = (POH)operation.Gx("language.service");
            PbT query = languageService.Gb("_query");
            string tableName = operation.GE("table");
            // The lookup key comes from the table input. The error messages below echo the
            // tablename input instead.
            byu.@is("tablename", tableName);
            byu.@is("connectionobject", PgI.T(operation));
            i.Clear();
            ((PnK)(object)operation).bG((Um)new sD(), byu, (TX)this);
            if (i.e() == 0)
            {
                throw PrL.X("Delete", "A table could not be found that matches {0}.", new object[] { operation.GE("tablename") });
            }
            if (i.e() > 1)
            {
                throw PrL.X("Delete", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { operation.GE("tablename") });
            }
            PbT tableInfo = (PbT)i.W(0);
            // From here on, tableName is the name from the lookup result, not the caller's input.
            tableName = tableInfo.Gz("tablename");
            if (Pcg.L(tableInfo.Gz("ishidden"), true))
            {
                throw PrL.X("Delete", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", new object[] { tableName });
            }
            bool isCustomTable = Pcg.L(tableInfo.Gz("iscustomtable"), false);
            string customTypeId = "";
            if (isCustomTable)
            {
                // i.W(0) is still the single table record at this point, so this reads tableInfo's
                // internalid. That id becomes the typeId of custom record references.
                customTypeId = ((PbT)i.W(0)).Gz("internalid");
            }
            byu.@is("query:table", tableName);
            i.Clear();
            vq.Dk queryKind = vq.H(query);
            PbT[] rows = new PbT[1];
            // currentRow is filled by Pcg.di from byt.tz() and is the only row under the default
            // query kind. Otherwise the one-element array is replaced by Q's result for the
            // query's TempSelectTable.
            PbT currentRow = byt.GD();
            Pcg.di(byt.tz(), currentRow, false);
            if (queryKind == default(vq.Dk))
            {
                rows[0] = currentRow;
            }
            else
            {
                rows = Q(query.Gz("TempSelectTable"));
            }
            // The query's limit is set on byu for both service families.
            byu.@is("limit", query.Gz("limit"));
            string namespaceUri = tableInfo.Gz("namespaceuri");
            string listName = "";
            // For example, a custom table with no listname and a searchname of GetList gets
            // listName customValueList and the Prs service. A native table with no listname keeps
            // Pvs and an empty listName.
            if (!Pcg.IY(tableInfo.Gz("listname")))
            {
                listName = tableInfo.Gz("listname");
                service = new Prs();
            }
            else if (isCustomTable && tableInfo.Gz("searchname").Equals("GetList"))
            {
                listName = "customValueList";
                service = new Prs();
            }
            Pes records = new Pes();
            // Pvs builds one baseRef line per row from its internalid. Custom tables use
            // CustomRecordRef with the custom type id; native tables use RecordRef with a type
            // derived from the table name.
            if (service is Pvs)
            {
                if (isCustomTable)
                {
                    for (int index = 0; index < rows.Length; index++)
                    {
                        string internalId = rows[index].Gz("internalid");
                        records.Add((object)string.Format("    <platformMsgs:baseRef internalId=\"{0}\" typeId=\"{1}\" xsi:type=\"platformCore:CustomRecordRef\"/>", (object)internalId, (object)customTypeId));
                    }
                }
                else
                {
                    // tableName is re-read from tableInfo before it is rebuilt, so the type
                    // attribute never builds on an earlier change to tableName.
                    tableName = tableInfo.Gz("tablename");
                    tableName = PHX.e(tableName, 0, 1).ToLower() + PHX.W(tableName, 1);
                    for (int index = 0; index < rows.Length; index++)
                    {
                        string internalId = rows[index].Gz("internalid");
                        records.Add((object)string.Format("    <platformMsgs:baseRef internalId=\"{0}\" type=\"{1}\" xsi:type=\"platformCore:RecordRef\"/>", (object)internalId, (object)tableName));
                    }
                }
            }
            else if (service is Prs)
            {
                // The Prs path needs the table's columns. Uj is run and the items that pz gathers
                // into i are copied into columns before i is used again.
                byu.@is("query:table", tableName);
                i.Clear();
                ((PnK)(object)operation).bG((Um)new Uj(), byu, (TX)this);
                Pes columns = new Pes();
                for (int index = 0; index < i.e(); index++)
                {
                    columns.Add(i.W(index));
                }
                // baseTableName stays tableName unless listName is set and tableName contains '_'.
                // In that case it is PHX.e of tableName from 0 to the first '_' index.
                string baseTableName = tableName;
                if (!Pcg.IY(listName))
                {
                    byu.@is("listnames", listName);
                    if (tableName.IndexOf('_') > -1)
                    {
                        baseTableName = PHX.e(tableName, 0, tableName.IndexOf('_'));
                    }
                }
                PvY tableDefinition;
                // Custom tables always use the customList definition, whatever their name.
                if (isCustomTable)
                {
                    tableDefinition = this.T("customList");
                }
                else
                {
                    tableDefinition = this.T(baseTableName);
                }
                Pes values = new Pes();
                Pes clearColumns = new Pes();
                Pes listIds = new Pes();
                Pej listValues = new Pej();
                // listValues maps each key to its collected ids. Custom tables gather every row's
                // valueid under the single key customList, which is created on the first row.
                // Native tables group listid by each row's internalid, and listIds records each
                // internalid once, in first-seen order. For example, rows with (internalid,
                // listid) of (7,a), (7,b) and (9,c) give 7→[a,b], 9→[c] and listIds [7,9].
                for (int index = 0; index < rows.Length; index++)
                {
                    if (isCustomTable)
                    {
                        Pes valueIds;
                        if (index == 0)
                        {
                            valueIds = new Pes();
                            listValues.v("customList", valueIds);
                        }
                        else
                        {
                            valueIds = (Pes)listValues.H("customList");
                        }
                        valueIds.Add((object)rows[index].Gz("valueid"));
                    }
                    else if (!listValues.ContainsKey((object)rows[index].Gz("internalid")))
                    {
                        listIds.Add((object)rows[index].Gz("internalid"));
                        Pes valueIds = new Pes();
                        valueIds.Add((object)rows[index].Gz("listid"));
                        listValues.v(rows[index].Gz("internalid"), valueIds);
                    }
                    else
                    {
                        Pes valueIds = (Pes)listValues.H(rows[index].Gz("internalid"));
                        valueIds.Add((object)rows[index].Gz("listid"));
                    }
                }
                // clearColumns is handed to S empty and nothing else touches it before
                // RemoveValues reads it, so any names it holds then were added by S.
                Pej valueLists = S(columns, tableDefinition, tableInfo.Gz("tablename"), listIds, clearColumns, this, listName, isCustomTable);
                RemoveValues(valueLists, listValues, clearColumns, isCustomTable);
                // Every list left in valueLists is collected in the order its key enumerator
                // yields. These lists go to F together with the table's internalid for custom
                // tables, or an empty string for native ones.
                Per keys = valueLists.e();
                while (keys.Gl())
                {
                    string key = (string)keys.GF();
                    values.Add(valueLists.H(key));
                }
                records = this.F(columns, tableDefinition, values, namespaceUri, isCustomTable ? tableInfo.Gz("internalid") : "");
            }
            // useasyncservices stays false unless Pcg.IY rejects the byv value, in which case
            // Pcg.L with fallback argument false decides.
            bool useAsync = false;
            if (!Pcg.IY(byv.Gz("useasyncservices")))
            {
                useAsync = Pcg.L(byv.Gz("useasyncservices"), false);
            }
            // Under the default query kind the service runs with the first formatted record as
            // record#. Any other kind passes every record to w.
            if (queryKind == default(vq.Dk))
            {
                if (useAsync)
                {
                    // The async swap keeps the family: Pvs becomes PvT and Prs becomes PrT.
                    if (service is Pvs)
                    {
                        service = new PvT();
                    }
                    else if (service is Prs)
                    {
                        service = new PrT();
                    }
                }
                byu.@is("record#", (string)records.W(0));
                i.Clear();
                this.T(service, operation, byu, (TX)this);
                if (useAsync)
                {
                    // With async services the results are not pushed here; X receives the table
                    // name instead.
                    this.X(tableName, true);
                }
                else
                {
                    PushResults();
                }
            }
            else
            {
                w(tableName, service, records, this, true);
            }
        }
        /// <summary>
        /// For each key in listValues, calls bK with null on the matching PbT taken from lists.
        /// Every key must have an entry in lists, because list is used without a null check. Custom
        /// tables: each valueid is matched against the list's valueid entries; at the first match
        /// that position is passed to bK for valueid, and for value, isInactive and abbreviation
        /// only where those have that many entries.
        /// </summary>
        private void RemoveValues(Pej lists, Pej listValues, Pes clearColumns, bool isCustomTable)
        {
            Per keys = listValues.e();
            while (keys.Gl())
            {
                string key = (string)keys.GF();
                Pes valueIds = (Pes)listValues.H(key);
                PbT list = (PbT)lists.H(key);
                for (int index = 0; index < valueIds.e(); index++)
                {
                    string valueId = (string)valueIds.W(index);
                    if (isCustomTable)
                    {
                        for (int position = 0; position < list.aV("valueid"); position++)
                        {
                            if (valueId.Equals(list.iJ("valueid", position)))
                            {
                                list.bK("valueid", null, position);
                                if (list.aV("value") > position)
                                {
                                    list.bK("value", null, position);
                                }
                                if (list.aV("isInactive") > position)
                                {
                                    list.bK("isInactive", null, position);
                                }
                                if (list.aV("abbreviation") > position)
                                {
                                    list.bK("abbreviation", null, position);
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        // For native tables, the position is Pcg.Ij of the id minus the id's index
                        // minus 1, and bK applies it to each name from Ga that clearColumns holds
                        // in lower case. For example, if Pcg.Ij gives 3 for the first id and 5 for
                        // the second, positions 2 and 3 are used.
                        string[] names = list.Ga();
                        int position = Pcg.Ij(valueId);
                        for (int nameIndex = 0; nameIndex < names.Length; nameIndex++)
                        {
                            if (clearColumns.Contains((object)names[nameIndex].ToLower()))
                            {
                                list.bK(names[nameIndex], null, position - index - 1);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For each item in i, the entries from the item's j() view (via B) are passed to g on a
        /// fresh j() view of byt.GV(). baseref_internalid is copied to netsuite:internalid when
        /// Pcg.IY rejects it, and Gi is then called on the operation stored by ps.
        /// </summary>
        private void PushResults()
        {
            for (int index = 0; index < i.e(); index++)
            {
                PbT result = (PbT)i.W(index);
                PnZ resultItem = ((Pbg)(object)result).j();
                PnZ outputItem = ((Pbg)(object)byt.GV()).j();
                outputItem.g(resultItem.B());
                if (!Pcg.IY(result.Gz("baseref_internalid")))
                {
                    currentOperation.ii("netsuite:internalid", result.Gz("baseref_internalid"));
                }
                currentOperation.Gi();
            }
        }
        public void pz(PbT item)
        {
            i.Add((object)item);
        }
        public PgH()
        {
        }
    }
}
