/*
 * Saves rows for one table, either the single current row or a batch read from the
 * TempSelectTable. LO resolves and checks the table, picks a save object (cTN, or cNv when
 * useupserts is true), and builds record strings. Custom records without a list go through M.
 * Other tables are split into header pages and line rows; line rows are grouped by internalid and
 * merged into lineMap by MergeLines. The resulting causes and resultsets lists are sent either
 * once through h, followed by WriteResults or H, or in batches through x. The cjp list holds
 * lookup and save results, and LZ appends to it.
 */
using System;

namespace dno150L {
    internal class cTi : cdL, Lc, hd {
        /// <summary>
        /// Kept from LO so WriteResults, which takes no context parameter, can make its tt and qt
        /// calls.
        /// </summary>
        private cQc currentContext;

        public string tO() {
            string info = "";
            return info;
        }

        public void LO(cQc context) {
            currentContext = context;
            W(context);
            cAu languageService = (cAu)context.qj("language.service");
            cPv queryProperties = languageService.qu("_query");
            // The default save object. It is replaced by cNv only when cwv.cb is false for
            // useupserts and that value parses as true. Later steps may swap it for cNi, for an
            // async counterpart, or for a batch-mode choice.
            Lc saveTransactionObject = new cTN();
            if (!cwv.cb(X.GetAttr("useupserts")) && cwv.T(X.GetAttr("useupserts"), false)) {
                saveTransactionObject = new cNv();
            }
            string tableName = context.qy("table");
            string listName = "";
            base.g.SetAttr("tablename", tableName);
            base.g.SetAttr("connectionobject", cdX.F(context));
            cjp.Clear();
            ((cQA)(object)context).ue(new Lv(), base.g, this);
            object[] args;
            // Exactly one table must match. Zero or several entries throw an Insert error, so
            // entry 0 below is the table.
            if (cjp.g() == 0) {
                string str = "Insert";
                string str2 = "A table could not be found that matches {0}.";
                args = new object[1];
                args[0] = context.qy("tablename");
                throw cuN.F(str, str2, args);
            }
            if (cjp.g() > 1) {
                string str3 = "Insert";
                string str4 = "Only one table was requested, yet information for multiple tables was returned when searching for {0}";
                args = new object[1];
                args[0] = context.qy("tablename");
                throw cuN.F(str3, str4, args);
            }
            // tableName is replaced by the resolved table's own tablename. That value appears in
            // the hidden-table error and is passed to every later call.
            cPv tableInfo = (cPv)cjp.T(0);
            tableName = tableInfo.GetAttr("tablename");
            // Hidden tables are rejected before any record is built. cwv.T is called here with
            // true as its second argument, whereas iscustomtable uses false.
            if (cwv.T(tableInfo.GetAttr("ishidden"), true)) {
                string str5 = "Insert";
                string str6 = "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.";
                args = new object[1];
                args[0] = tableName;
                throw cuN.F(str5, str6, args);
            }
            bool isCustomTable = cwv.T(tableInfo.GetAttr("iscustomtable"), false);
            // listName comes from listname. A custom table without one that is searched with
            // GetList is treated as customValueList. Otherwise listName stays empty, which sends
            // custom tables to M below.
            if (!cwv.cb(tableInfo.GetAttr("listname"))) {
                listName = tableInfo.GetAttr("listname");
            } else {
                if (isCustomTable && tableInfo.GetAttr("searchname")
                        .Equals("GetList")) {
                    listName = "customValueList";
                }
            }
            string customRecordInternalId = "";
            if (isCustomTable) {
                // The same entry as tableInfo, read again from cjp.
                customRecordInternalId = ((cPv)cjp.T(0)).GetAttr("internalid");
            }
            base.g.SetAttr("limit", queryProperties.GetAttr("limit"));
            string namespaceURI = tableInfo.GetAttr("namespaceuri");
            ckQ causes = new ckQ();
            ckQ resultsets = new ckQ();
            ckQ applyFillers = new ckQ();
            ckQ patchMap = new ckQ();
            ckG dependentLists = new ckG();
            // b receives applyFillers, patchMap and dependentLists before any row is handled.
            // applyFillers then goes to M and h, patchMap to this.s, and dependentLists to p and
            // both this.s calls.
            b(applyFillers, patchMap, dependentLists, this, tableName);
            uQ.hl batchMode = uQ.b(queryProperties);
            cPv[] fields = new cPv[1];
            cPv currentRow = cjq.qP();
            cwv.N(cjq.DZ(), currentRow, false);
            // Without batch mode, fields holds one row filled from cjq.DZ(). In batch mode, the
            // array returned by V for TempSelectTable replaces it.
            if (batchMode == uQ.hl.None) {
                fields[0] = currentRow;
            } else {
                fields = V(queryProperties.GetAttr("TempSelectTable"));
            }
            // Starts at 1 and is only raised, in the single-page list case below.
            int maxBlanks = 1;
            if (isCustomTable && listName.Equals("")) {
                causes = M(applyFillers, "CustomRecord", namespaceURI, tableInfo.GetAttr("tablename"), customRecordInternalId, fields);
            } else {
                // With a list name and a '_' in the table name, ckz.c is called with 0 and the
                // index of the first '_'; for example, 'SalesOrder_itemList' gives 10. Without a
                // list name, the full name is kept.
                string tableNoPrefix = tableName;
                if (!cwv.cb(listName)) {
                    base.g.SetAttr("listnames", listName);
                    if (tableName.IndexOf('_') > -1) {
                        tableNoPrefix = ckz.c(tableName, 0, tableName.IndexOf('_'));
                    }
                }
                cuY headerMap = null;
                // Custom lists share the customList header map. Other tables use the map for
                // tableNoPrefix.
                if (isCustomTable) {
                    headerMap = p("customList");
                } else {
                    headerMap = p(tableNoPrefix);
                }
                ckQ pagesAsList = new ckQ();
                ckQ linesAsList = new ckQ();
                ckG lineMap = new ckG();
                ckQ queryPageLocal = p(dependentLists, fields, headerMap, listName);
                // Without a list name, every entry p produced is a line. With a list name, rows
                // are split by internalid as follows.
                if (cwv.cb(listName)) {
                    linesAsList = queryPageLocal;
                } else {
                    ckQ internalIds = new ckQ();
                    if (!isCustomTable) {
                        // For standard tables only: rows with an internalid go into internalIds
                        // once each. Rows without one become lines, paired by position with
                        // queryPageLocal; for example, the third id-less row takes all values of
                        // entry 2 when that entry exists.
                        for (int currentField = 0; currentField < fields.Length; ++currentField) {
                            cPv row = fields[currentField];
                            if (!cwv.cb(row.GetAttr("internalid"))) {
                                if (!internalIds.Contains((object)row.GetAttr("internalid"))) {
                                    internalIds.Add((object)row.GetAttr("internalid"));
                                }
                            } else {
                                linesAsList.Add((object)row);
                                if (queryPageLocal.g() >= linesAsList.g()) {
                                    cPv lastLine = (cPv)linesAsList.o();
                                    cPv pageLine = (cPv)queryPageLocal.T(linesAsList.g() - 1);
                                    string[] attrNames = pageLine.ListAttrs();
                                    for (int i = 0; i < attrNames.Length; ++i) {
                                        // Copies every value index j of each attribute, so
                                        // multi-valued attributes keep their positions.
                                        for (int j = 0; j < pageLine.GetAttrCount(attrNames[i]); ++j) {
                                            lastLine.SetAttr(attrNames[i], pageLine.GetAttr(attrNames[i], j), j);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Skipped when every row of a standard table lacks an internalid; lineMap then
                    // stays the ckG created above and no page comes from it.
                    if (internalIds.g() > 0 || isCustomTable) {
                        ckQ keysAvailable = new ckQ();
                        // keysAvailable is created new and passed to this.s before MergeLines
                        // reads it as the set of key field names.
                        lineMap = this.s(dependentLists, headerMap, tableInfo.GetAttr("tablename"), internalIds, keysAvailable, this, listName, isCustomTable);
                        ckG recordLines = new ckG();
                        for (int currentField = 0; currentField < fields.Length; ++currentField) {
                            cPv row = fields[currentField];
                            // All rows of a custom list go under the single key customList, copied
                            // down to value, isinactive and abbreviation. The check on
                            // recordLines.l() reuses that list once it has been created.
                            if (isCustomTable) {
                                ckQ valueList = null;
                                if (recordLines.l() > 0) {
                                    valueList = (ckQ)recordLines.o("customList");
                                } else {
                                    valueList = new ckQ();
                                    recordLines.N("customList", valueList);
                                }
                                cPv valueRow = cjq.qP();
                                valueRow.SetAttr("value", row.GetAttr("value"));
                                valueRow.SetAttr("isinactive", row.GetAttr("isinactive"));
                                valueRow.SetAttr("abbreviation", row.GetAttr("abbreviation"));
                                valueList.Add((object)valueRow);
                            } else {
                                // Each row with an internalid takes the values of every
                                // queryPageLocal entry whose first internalid equals its own. It
                                // is then appended to the list stored under that id, so several
                                // rows sharing one id end up in one list.
                                if (internalIds.Contains((object)row.GetAttr("internalid"))) {
                                    ckQ valueList = new ckQ();
                                    if (recordLines.ContainsKey((object)row.GetAttr("internalid"))) {
                                        valueList = (ckQ)recordLines.o(row.GetAttr("internalid"));
                                    }
                                    for (int line = 0; line < queryPageLocal.g(); ++line) {
                                        cPv pageLine = (cPv)queryPageLocal.T(line);
                                        if (pageLine.GetAttr("internalid", 0)
                                                .Equals(row.GetAttr("internalid"))) {
                                            string[] attrNames = pageLine.ListAttrs();
                                            for (int i = 0; i < attrNames.Length; ++i) {
                                                for (int j = 0; j < pageLine.GetAttrCount(attrNames[i]); ++j) {
                                                    row.SetAttr(attrNames[i], pageLine.GetAttr(attrNames[i], j), j);
                                                }
                                            }
                                        }
                                    }
                                    valueList.Add((object)row);
                                    recordLines.N(row.GetAttr("internalid"), valueList);
                                }
                            }
                        }
                        // Runs once after the loop, so the lines of each record are merged a
                        // single time.
                        MergeLines(lineMap, recordLines, keysAvailable);
                    }
                }
                // pagesAsList receives each lineMap value in the order its enumerator yields the
                // keys.
                ckk dependent = lineMap.s();
                while (dependent.qn()) {
                    string dkey = (string)dependent.qr();
                    pagesAsList.Add((object)lineMap.o(dkey));
                }
                // Without a list name, this.s receives pages and lines together with patchMap.
                // With a list name, maxBlanks becomes the largest value count among attributes
                // matching listName + '_*', but only when there is exactly one page. For example,
                // counts 3 and 2 give 3, which is sent as '3' to WriteResults; with any other page
                // count it stays 1.
                if (listName.Equals("")) {
                    this.s(dependentLists, tableName, this, patchMap, applyFillers, pagesAsList, linesAsList);
                } else {
                    if (pagesAsList != null && pagesAsList.g() == 1) {
                        cPv pageRecord = (cPv)pagesAsList.E(0);
                        string[] listNames = pageRecord.ListAttrs(listName + "_*");
                        for (int i = 0; i < listNames.Length; ++i) {
                            string currentListName = listNames[i];
                            int listNameValsCount = pageRecord.GetAttrCount(currentListName);
                            if (listNameValsCount > maxBlanks) {
                                maxBlanks = listNameValsCount;
                            }
                        }
                    }
                }
                // Pages become resultsets and lines become causes. The table's internalid is
                // passed only for custom tables; other tables pass the empty string.
                resultsets = this.h(applyFillers, headerMap, pagesAsList, namespaceURI, isCustomTable ? tableInfo.GetAttr("internalid") : "");
                causes = this.h(applyFillers, headerMap, linesAsList, namespaceURI, isCustomTable ? tableInfo.GetAttr("internalid") : "");
            }
            // Stays false unless the useasyncservices attribute is set and parses as true.
            bool useAsyncAPI = false;
            if (!cwv.cb(X.GetAttr("useasyncservices"))) {
                useAsyncAPI = cwv.T(X.GetAttr("useasyncservices"), false);
            }
            if (batchMode == uQ.hl.None) {
                // Single row: lines take precedence. Only when causes is empty is the first
                // resultsets entry sent, and then cNi replaces the save object chosen from
                // useupserts.
                if (causes.g() > 0) {
                    base.g.SetAttr("record#", (string)causes.T(0));
                } else {
                    base.g.SetAttr("record#", (string)resultsets.T(0));
                    saveTransactionObject = new cNi();
                }
                // Each save type is swapped for its async counterpart: cTN for cTf, cNi for cNQ
                // and cNv for cNP.
                if (useAsyncAPI) {
                    if (saveTransactionObject is cTN) {
                        saveTransactionObject = new cTf();
                    }
                    if (saveTransactionObject is cNi) {
                        saveTransactionObject = new cNQ();
                    }
                    if (saveTransactionObject is cNv) {
                        saveTransactionObject = new cNP();
                    }
                }
                // Cleared so WriteResults reads only the entries added after this point.
                cjp.Clear();
                h(saveTransactionObject, context, base.g, this);
                // The list flag passed to WriteResults is whether cwv.cb is false for listName;
                // the async path passes the table name to H instead.
                if (useAsyncAPI == false) {
                    WriteResults(!cwv.cb(listName), "" + maxBlanks);
                } else {
                    H(tableName, true);
                }
            } else {
                // Batch mode overrides the save object: Insert gives cTN, Upsert gives cNv, and
                // any other mode keeps the earlier choice. useAsyncAPI is not consulted on this
                // path.
                if (batchMode == uQ.hl.Insert) {
                    saveTransactionObject = new cTN();
                } else {
                    if (batchMode == uQ.hl.Upsert) {
                        saveTransactionObject = new cNv();
                    }
                }
                // The final argument to x is true only for the first batch sent: causes when there
                // are any, else resultsets. resultsets are always sent with cNi.
                bool saveTransactionObjectLoginNeeded = true;
                if (causes.g() > 0) {
                    x(tableName, saveTransactionObject, causes, this, true);
                    saveTransactionObjectLoginNeeded = false;
                }
                if (resultsets.g() > 0) {
                    x(tableName, new cNi(), resultsets, this, saveTransactionObjectLoginNeeded);
                }
            }
        }

        /// <summary>
        /// For each internalid key in recordLines, finds the lineMap record or creates one from
        /// cjq.qP() carrying that internalid. Every grouped line is then appended to that record,
        /// with key field values placed after those already present.
        /// </summary>
        private void MergeLines(ckG lineMap, ckG recordLines, ckQ keysAvailable) {
            ckk headerEnum = recordLines.s();
            while (headerEnum.qn()) {
                string key = (string)headerEnum.qr();
                ckQ schemaLines = (ckQ)recordLines.o(key);
                cPv lineRecord = (cPv)lineMap.o(key);
                if (lineRecord == null) {
                    lineRecord = cjq.qP();
                    lineRecord.SetAttr("internalid", key);
                    lineMap.N(key, lineRecord);
                }
                // Starting offset: the largest existing value count among the keysAvailable names.
                // For example, counts 1 and 4 for two key names give 4.
                int maxAttrCount = 0;
                for (int field = 0; field < keysAvailable.g(); ++field) {
                    if (lineRecord.GetAttrCount((string)keysAvailable.T(field)) > maxAttrCount) {
                        maxAttrCount = lineRecord.GetAttrCount((string)keysAvailable.T(field));
                    }
                }
                for (int k = 0; k < schemaLines.g(); ++k) {
                    cPv localLine = (cPv)schemaLines.T(k);
                    string[] attrNames = localLine.ListAttrs();
                    // At least 1, so a line with single values or no key fields still advances the
                    // offset by one slot. A key field holding 3 values advances it by 3.
                    int lineWidth = 1;
                    for (int field = 0; field < attrNames.Length; ++field) {
                        // Matched in lowercase, so a key field is recognised only when
                        // keysAvailable holds its lowercased name.
                        if (keysAvailable.Contains((object)attrNames[field].ToLower())) {
                            if (localLine.GetAttrCount(attrNames[field]) > lineWidth) {
                                lineWidth = localLine.GetAttrCount(attrNames[field]);
                            }
                            for (int i = 0; i < localLine.GetAttrCount(attrNames[field]); ++i) {
                                // Index maxAttrCount + i; maxAttrCount advances past the widest key
                                // field of each line, e.g. with 2 existing values line 0 writes at 2.
                                lineRecord.SetAttr(attrNames[field], localLine.GetAttr(attrNames[field], i), maxAttrCount + i);
                            }
                        } else {
                            // Non-key fields keep one value: each line whose value differs
                            // overwrites it, so the last differing line wins.
                            if (!localLine.GetAttr(attrNames[field])
                                    .Equals(lineRecord.GetAttr(attrNames[field]))) {
                                lineRecord.SetAttr(attrNames[field], localLine.GetAttr(attrNames[field]));
                            }
                        }
                    }
                    maxAttrCount += lineWidth;
                }
            }
        }

        /// <summary>
        /// Visits every cjp entry and passes its node's J() to E on a node from cjq.qS().
        /// netsuite:internalid is set from baseref_internalid when cwv.cb is false for it. When c
        /// is true, every entry gets netsuite:listid set to d, the maxBlanks string. Each entry
        /// ends with one qt call.
        /// </summary>
        private void WriteResults(bool c, string d) {
            for (int i = 0; i < cjp.g(); ++i) {
                cPv record = (cPv)cjp.T(i);
                cQw treeNode = ((cPP)(object)record).W();
                cQw pageNode = ((cPP)(object)cjq.qS()).W();
                pageNode.E(treeNode.J());
                if (!cwv.cb(record.GetAttr("baseref_internalid"))) {
                    currentContext.tt("netsuite:internalid", record.GetAttr("baseref_internalid"));
                }
                if (c) {
                    currentContext.tt("netsuite:listid", d);
                }
                currentContext.qt();
            }
        }

        /// <summary>
        /// Stores the record as a cPv, matching the casts in LO's table lookup and in WriteResults.
        /// </summary>
        public void LZ(cPv record) {
            cjp.Add(record);
        }
    }
}
