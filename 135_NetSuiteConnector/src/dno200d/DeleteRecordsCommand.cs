/*
 * Handles delete requests; E.n() must equal xrm.Delete. The operation depends on the request and
 * on the table metadata. eBB, or eBv when there are criteria and the evh.pY setting is on, sends
 * record references in batches. List tables switch to evs or evG: the affected records are fetched
 * through L, RemoveEntries strips the targeted list entries, and the edited records go to V. ME
 * fills cmn, which is cleared once before any operation runs; when there are no criteria,
 * WriteAffectedRows reports those rows on the stored request.
 */
namespace dno200d {

    internal class DeleteRecordsCommand : eAA, LF, qj {

        /// <summary>
        /// Holds the request so that WriteAffectedRows, which takes no arguments, can write results
        /// back to it.
        /// </summary>
        wvy output = null;
        public string oJ()
        {
            string metadata = "";
            return metadata;
        }

        public void oo(wvy request)
        {
            this.output = request;
            this.e(request);

            if (E.n() != xrm.Delete) {
                throw evU.q("500", "Unsupported request: {0}.", E.l());
            }

            // With criteria present, eBv replaces eBB only if the evh.pY setting passes both the
            // Av.ky and Av.VB checks. The same flag later picks evG over evs for list tables.
            bool hasCriteria = E.Gv().G() != null;
            LF operation = new eBB();
            bool useAlternateOperation = hasCriteria && !Av.ky(c.io(evh.pY)) && Av.VB(c.io(evh.pY), false);
            if (useAlternateOperation && hasCriteria) {
                operation = new eBv();
            }

            if (Av.Vm("Address", E.u().l())) {
                throw evU.q("500", "Address is not available for insert/update/delete " + "operations. Use the appropriate child tables such as " + "Customer_addressbookList to insert/update/delete addressses.", E.l());
            }

            xLP table = Uj.L((Bz) request.Hs("connection"), null, null, E.Gv().l(), true, true);
            string tableName = table.q();

            if (table.k()) {
                throw evU.q("Delete", "The table {0} is currently marked as hidden. To display child tables, " + "set the IncludeChildTables connection property to True.");
            }

            wwF<int, int> positions = new wwF<int, int>();
            bool isCustomTable = Av.VB(table.dH("other:iscustomtable"), false);
            string customTableId = "";
            if (isCustomTable) {
                customTableId = Av.VH(table.dH("other:internalid"), "");
            }

            cmp.XP("query:table", tableName);
            // Cleared before any operation runs, so cmn, which ME fills, holds only rows from this
            // delete, across all batches.
            this.cmn.Clear();

            whK[] rows = new whK[1];
            whK template = this.cmo.bs();
            Av.rv(this.cmo.bX(), template, false);

            string criteriaText = "";
            // Without criteria, one row is built from whichever of externalid, internalid, listid
            // and valueid the where clause supplies, so rows has length 1 on this path.
            if (E.Gv().G() == null) {
                rows[0] = request.bs();

                string externalId = Uj.ch(E.Gv().dZ(), "externalid");
                string internalId = Uj.ch(E.Gv().dZ(), "internalid");
                string listId = Uj.ch(E.Gv().dZ(), "listid");
                string valueId = Uj.ch(E.Gv().dZ(), "valueid");

                if (!Av.ky(externalId)) {
                    rows[0].XP("externalid", externalId);
                }

                if (!Av.ky(internalId)) {
                    rows[0].XP("internalid", internalId);
                }

                if (!Av.ky(listId)) {
                    rows[0].XP("listid", listId);
                }

                if (!Av.ky(valueId)) {
                    rows[0].XP("valueid", valueId);
                }
            } else {
                criteriaText = E.Gv().G().l();
                rows = n(E.Gv().G().dv(), positions, false, E.Gv().G().dy(), E.Gv().G().dy());
            }

            string namespaceUri = Av.VH(table.dH("other:namespaceuri"), "");
            string listName = "";

            // A table with list-name metadata, or a custom table whose search name is GetList, is
            // treated as a list. The record-reference operation is then swapped for evs, or for
            // evG under the alternate flag, and custom tables use the fixed list name
            // customValueList.
            if (!Av.ky(table.dH("other:listname"))) {
                listName = Av.VH(table.dH("other:listname"), "");
                if (useAlternateOperation) {
                    operation = new evG();
                } else {
                    operation = new evs();
                }
            } else if (isCustomTable && Av.VH(table.dH("other:searchname"), "").Equals("GetList")) {
                listName = "customValueList";
                if (useAlternateOperation) {
                    operation = new evG();
                } else {
                    operation = new evs();
                }
            }

            // Record-reference path: each row's internalid becomes a baseRef. Custom tables
            // reference it by typeId taken from other:internalid, and other tables by type.
            if (operation is eBB) {
                wPo<string> references = new wPo<string>();

                if (isCustomTable) {
                    for (int i = 0; i < rows.Length; i++) {
                        string recordId = Av.eD(rows[i].HL("internalid"));
                        references.Add(string.Format("    <platformMsgs:baseRef internalId=\"{0}\" typeId=\"{1}\" " + "xsi:type=\"platformCore:CustomRecordRef\"/>", recordId, customTableId));
                    }
                } else {
                    tableName = table.q();
                    tableName = wyU.k(tableName, 0, 1).ToLower() + wyU.u(tableName, 1);

                    for (int i = 0; i < rows.Length; i++) {
                        string recordId = Av.eD(rows[i].HL("internalid"));
                        references.Add(string.Format("    <platformMsgs:baseRef internalId=\"{0}\" type=\"{1}\" xsi:type=\"platformCore:RecordRef\"/>", recordId, tableName));
                    }
                }

                // References are sent in batches of 200: h runs after the 200th, the 400th and so
                // on, and Hf is applied to "record" after each of those runs. With 450 references,
                // two batch calls happen here and the last 50 are sent below.
                for (int i = 0; i < references.r(); i++) {
                    cmp.Xw("record", references.e(i));

                    if (i % 200 == 199) {
                        this.h(operation, cmo, cmp, this);
                        cmp.Hf("record");
                    }
                }

                // Sends the leftover partial batch. When the count is an exact multiple of 200,
                // every reference was already sent inside the loop, and with no references nothing
                // is sent.
                if (references.r() > 0 && references.r() % 200 != 0) {
                    this.h(operation, cmo, cmp, this);
                }
            } else if (operation is evs) {
                wPo<xyv> columns = new wPo<xyv>();
                xyv[] tableColumns = Uj.n(request, tableName);

                foreach (xyv column in tableColumns) {
                    columns.Add(column);
                }

                string baseTableName = tableName;

                if (!Av.ky(listName)) {
                    cmp.XP("listnames", listName);

                    if (tableName.IndexOf('_') > -1) {
                        baseTableName = wyU.k(tableName, 0, tableName.IndexOf('_'));
                    }
                }

                erL listDefinition = null;
                // Custom tables always use the customList definition. Other tables use
                // baseTableName, which equals tableName unless a list name was set and the name
                // contains an underscore.
                if (isCustomTable) {
                    listDefinition = this.a("customList");
                } else {
                    listDefinition = this.a(baseTableName);
                }

                wPo<whK> results = new wPo<whK>();
                wwF<string, whK> records = new wwF<string, whK>();

                wPo<string> columnsToClear = new wPo<string>();
                wPo<string> recordIds = new wPo<string>();
                wwF<string, wPo<string>> entriesByRecord = new wwF<string, wPo<string>>();

                // Groups the targeted entries by record. Custom tables put every row's valueid
                // under the single key customList. Other tables group listid values by internalid,
                // and recordIds keeps each internalid once, in first-seen order. Rows (5, 1), (5,
                // 2), (7, 1) give recordIds [5, 7] and entries 5→[1, 2], 7→[1].
                for (int i = 0; i < rows.Length; i++) {
                    if (isCustomTable) {
                        wPo<string> entries = null;

                        if (i == 0) {
                            entries = new wPo<string>();
                            entriesByRecord.q("customList", entries);
                        } else {
                            entries = entriesByRecord.O("customList");
                        }

                        entries.Add(rows[i].HL("valueid"));
                    } else {
                        if (!entriesByRecord.ContainsKey(rows[i].HL("internalid"))) {
                            recordIds.Add(rows[i].HL("internalid"));
                            wPo<string> entries = new wPo<string>();
                            entries.Add(rows[i].HL("listid"));
                            entriesByRecord.q(rows[i].HL("internalid"), entries);
                        } else {
                            wPo<string> entries = entriesByRecord.O(rows[i].HL("internalid"));
                            entries.Add(rows[i].HL("listid"));
                        }
                    }
                }

                // columnsToClear starts empty here and is read by RemoveEntries after L returns.
                // For custom tables, recordIds is still empty when L runs.
                records = this.L(columns, listDefinition, table, recordIds, columnsToClear, this, listName, isCustomTable);
                this.RemoveEntries(records, entriesByRecord, columnsToClear, isCustomTable);

                if (records.l() > 0) {
                    results = this.Sa(records);
                }

                string targetListName = listName.Equals("customValueList") ? "" : listName;
                this.V(columns, listDefinition, results, namespaceUri, isCustomTable ? Av.VH(table.dH("other:internalid"), "") : "", targetListName, operation, table.q(), this, Av.ky(listName), criteriaText, positions, useAlternateOperation, E.Gv().G() != null, rows.Length);
            }

            // Affected rows are written only for deletes without criteria.
            if (E.Gv().G() == null) {
                this.WriteAffectedRows();
            }
        }

        /// <summary>
        /// For each grouped record id, fetches the record from records, sets its internalid to that
        /// key, and then removes or nulls each targeted entry.
        /// </summary>
        private void RemoveEntries(wwF<string, whK> records, wwF<string, wPo<string>> entriesByRecord, wPo<string> columnsToClear, bool isCustomList)
        {
            wPz keys = entriesByRecord.B();

            while (keys.co()) {
                string recordId = (string) keys.cN();
                wPo<string> entries = entriesByRecord.O(recordId);
                whK record = records.O(recordId);
                record.XP("internalid", recordId);

                for (int i = 0; i < entries.r(); i++) {
                    string entry = entries.e(i);

                    if (isCustomList) {
                        // Custom lists: because of the break, only the first valueid slot equal to
                        // the entry is handled. When record.bL() holds, that slot is removed from
                        // the four parallel fields and later slots shift down. Otherwise each
                        // field's slot is set to null, with an HP check on the fields that may
                        // hold fewer values.
                        for (int valueIndex = 0; valueIndex < record.HP("valueid"); valueIndex++) {
                            if (entry.Equals(record.XL("valueid", valueIndex))) {
                                if (record.bL()) {
                                    this.RemoveValueAt(record, "valueid", valueIndex);
                                    this.RemoveValueAt(record, "value", valueIndex);
                                    this.RemoveValueAt(record, "isinactive", valueIndex);
                                    this.RemoveValueAt(record, "abbreviation", valueIndex);
                                } else {
                                    record.iP("valueid", null, valueIndex);

                                    if (record.HP("value") > valueIndex) {
                                        record.iP("value", null, valueIndex);
                                    }

                                    if (record.HP("isInactive") > valueIndex) {
                                        record.iP("isInactive", null, valueIndex);
                                    }

                                    if (record.HP("abbreviation") > valueIndex) {
                                        record.iP("abbreviation", null, valueIndex);
                                    }
                                }

                                break;
                            }
                        }
                    } else {
                        string[] fieldNames = record.bc();
                        int position = Av.kP(entry);

                        for (int fieldIndex = 0; fieldIndex < fieldNames.Length; fieldIndex++) {
                            if (columnsToClear.Contains(fieldNames[fieldIndex].ToLower())) {
                                // The list id is treated as a one-based position. Slots are nulled
                                // rather than removed, so positions do not shift and with ids
                                // 2 and 3 the slots cleared are 1 and 2.
                                record.iP(fieldNames[fieldIndex], null, position - 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the index from a multi-valued field. A field that is not multi-valued is
        /// cleared as a whole.
        /// </summary>
        private void RemoveValueAt(whK record, string fieldName, int index)
        {
            // The column index comes from the schema entry for fieldName, and only a wPj value at
            // that column supports removing a single index.
            wym schema = (wym) record.bP();
            wPj values = (wPj) record.bw();

            int column = (int) schema.B(fieldName);
            object value = values.O(column);

            if (value is wPj) {
                ((wPj) value).RemoveAt(index);
            } else {
                record.XP(fieldName, null);
            }
        }

        private void WriteAffectedRows()
        {
            this.output.MK("@affectedrows", string.Empty + this.cmn.r());
            this.output.bt();

            for (int i = 0; i < this.cmn.r(); i++) {
                whK row = this.cmn.e(i);

                this.output.bg().HJ(true);
                if (i == 0) {
                    this.output.bg().Hv(row.bP());
                }

                this.output.bg().Hy(row.bw());

                if (!Av.ky(row.HL("baseref_internalid"))) {
                    this.output.MK("internalid", row.HL("baseref_internalid"));
                }

                this.output.bt();
            }
        }

        /// <summary>
        /// Collects every row that h reports back. Nothing clears cmn between batches, so the count
        /// covers all of them.
        /// </summary>
        public void ME(whK b)
        {
            this.cmn.Add(b);
        }
    }
}
