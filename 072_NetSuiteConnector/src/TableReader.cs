/*
 * Writes rows to one NetSuite table. It looks the table up with CustomFieldSearch, loads its
 * columns and schema node, turns the current session record or temp-table rows into record XML,
 * and runs UpdateListCommand or AsyncUpdateListCommand. Records passed back through AddRecord land
 * in QueryResults, which is cleared before each request and read afterwards. The XML comes from
 * one of three paths: custom records with no list name, list tables merged by internal id through
 * ApplyListValues, and other tables through BuildUpdateRecords.
 */
using System;

namespace NetSuiteConnector
{
    internal class TableReader : NetSuiteQueryProcessor, IConnectorCommand, IRecordResultHandler
    {
        /// <summary>
        /// Saved by LoadTableMetadata so that WriteResults sets values on the same context.
        /// </summary>
        private RequestContext context;

        public string GetDisplayName()
        {
            string name = "";
            return name;
        }

        /// <summary>
        /// Throws ConnectorException before anything is sent when the lookup finds no table or
        /// several tables, or when the table is marked hidden.
        /// </summary>
        public void LoadTableMetadata(RequestContext context)
        {
            this.context = context;
            this.Initialize(context);
            string tableName = context.oS("table");
            string listName = "";
            this.RequestRecord.bu("tablename", tableName);
            this.RequestRecord.bu("connectionobject", ConnectionFactory.I(context));
            this.QueryResults.Clear();
            ((IRecordLoader)context).un(new CustomFieldSearch(), this.RequestRecord, this);
            if (this.QueryResults.I() == 0) {
                throw new ConnectorException("Unable to find a table that matches " + context.oS("tablename") + ".");
            }

            if (this.QueryResults.I() > 1) {
                throw new ConnectorException("Only one table was requested yet information for multiple tables was returned when looking for " + context.oS("tablename") + ".");
            }

            SearchRecord tableInfo = (SearchRecord)this.QueryResults.P(0);
            tableName = tableInfo.nQ("tablename");
            if (ValueHelper.I(tableInfo.nQ("ishidden"), true)) {
                throw new ConnectorException("The table [" + tableName + "] is currently marked as hidden. Please try setting the IncludeChildTables connection property to True.");
            }

            bool isCustomTable = ValueHelper.I(tableInfo.nQ("iscustomtable"), false);
            string customTableId = "";
            if (isCustomTable) {
                customTableId = ((SearchRecord)this.QueryResults.P(0)).nQ("internalid");
            }

            ILanguageService languageService = (ILanguageService)context.oc("language.service");
            SearchRecord query = languageService.ou("_query");
            this.RequestRecord.bu("limit", query.nQ("limit"));
            ColumnList records = new ColumnList();
            ColumnList columns = new ColumnList();
            ColumnList extraColumns = new ColumnList();
            ColumnMap columnMap = new ColumnMap();
            // listName comes from the table's listname. A custom table without one whose
            // searchname is 'GetList' uses 'customValueList'. Otherwise listName stays empty,
            // which picks a non-list path below.
            bool hasListName = !ValueHelper.sR(tableInfo.nQ("listname"));
            if (!hasListName) {
                if (isCustomTable) {
                    bool isGetList = tableInfo.nQ("searchname").Equals("GetList");
                    if (isGetList) {
                        listName = "customValueList";
                    }
                }
            } else {
                listName = tableInfo.nQ("listname");
            }

            // Columns load under the real table name in both cases; afterwards a custom table
            // switches tableName to 'CustomRecord' for the request and the temp table.
            if (isCustomTable) {
                this.LoadColumnList(columns, extraColumns, columnMap, this, tableName);
                tableName = "CustomRecord";
            } else {
                this.LoadColumnList(columns, extraColumns, columnMap, this, tableName);
            }

            string namespaceUri = tableInfo.nQ("namespaceuri");
            TempTableManager.FieldType fieldType = TempTableManager.K(query);
            SearchRecord[] sourceRecords = new SearchRecord[1];
            SearchRecord currentRecord = this.Session.ot();
            ValueHelper.mF(this.Session.Vz(), currentRecord, false);
            // A temp-table query makes every row of TempSelectTable a source record; any other
            // query has the current session record as its only source.
            if (fieldType != TempTableManager.FieldType.TempTable) {
                sourceRecords[0] = currentRecord;
            } else {
                sourceRecords = this.GetTempTableRecords(query.nQ("TempSelectTable"));
            }

            string baseTableName = tableName;
            // Custom tables without a list name go to BuildInsertRecords as 'CustomRecord' with
            // the custom table's internalid, and no table model is loaded.
            if (isCustomTable && listName.Equals("")) {
                records = this.BuildInsertRecords(columns, "CustomRecord", namespaceUri, tableInfo.nQ("tablename"), customTableId, sourceRecords);
            } else {
                bool noListName = ValueHelper.sR(listName);
                if (!noListName) {
                    this.RequestRecord.bu("listnames", listName);
                    // baseTableName is StringHelper.s of tableName from 0 to the first '_', and
                    // non-custom tables load their model under it; custom tables always load
                    // 'customList'.
                    if (tableName.IndexOf('_') > -1) {
                        baseTableName = StringHelper.s(tableName, 0, tableName.IndexOf('_'));
                    }
                }

                ConfigNode tableModel = null;
                if (isCustomTable) {
                    tableModel = this.LoadTable("customList");
                } else {
                    tableModel = this.LoadTable(baseTableName);
                }

                ColumnMap listRecords = new ColumnMap();
                IEnumerator2 keys = null;
                ColumnList updateRecords = new ColumnList();
                bool noList = ValueHelper.sR(listName);
                if (!noList) {
                    ColumnList listColumnNames = new ColumnList();
                    ColumnList internalIds = new ColumnList();
                    int index = 0;
                    // Internal ids are kept once each, in first-seen order: sources with ids 5, 7,
                    // 5 give [5, 7] for the list search.
                    while (index < sourceRecords.Length) {
                        bool known = internalIds.Contains(sourceRecords[index].nQ("internalid"));
                        if (!known) {
                            internalIds.Add(sourceRecords[index].nQ("internalid"));
                        }

                        index++;
                    }

                    listRecords = this.BuildSearchQuery(columns, tableModel, tableInfo.nQ("tablename"), internalIds, listColumnNames, this, listName, isCustomTable);
                    this.ApplyListValues(listRecords, sourceRecords, listColumnNames, columnMap, tableModel, isCustomTable);
                } else {
                    updateRecords = this.BuildUpdateRecords(columnMap, sourceRecords, tableModel, listName);
                }

                // Aggregate columns are added only on the non-list path, when listName is empty.
                noList = !listName.Equals("");
                if (!noList) {
                    this.CollectAggregateColumns(columnMap, tableName, this, extraColumns, columns, updateRecords, null);
                }

                // Only one branch above fills listRecords or updateRecords, so after this loop
                // updateRecords holds the records of whichever path ran.
                for (keys = listRecords.I(); keys.nl(); ) {
                    string key = (string)keys.nc();
                    updateRecords.Add(listRecords.e(key));
                }

                records = this.BuildRecordXml(columns, tableModel, updateRecords, namespaceUri, isCustomTable ? tableInfo.nQ("internalid") : "");
            }

            IConnectorCommand command = null;
            bool useAsync = false;
            // Async runs only when ValueHelper.sR is false for useasyncservices and ValueHelper.I
            // returns true for it.
            bool noAsyncSetting = ValueHelper.sR(this.ConnectionSettings.nQ("useasyncservices"));
            if (!noAsyncSetting) {
                useAsync = ValueHelper.I(this.ConnectionSettings.nQ("useasyncservices"), false);
            }

            if (!useAsync) {
                command = new UpdateListCommand();
            } else {
                command = new AsyncUpdateListCommand();
            }

            // A Single query sends the first record as record# and then either puts the async
            // result in a temp table or writes the returned rows through WriteResults. Every other
            // query type sends all records through ExecuteBatch.
            if (fieldType == TempTableManager.FieldType.Single) {
                this.RequestRecord.bu("record#", (string)records.P(0));
                this.QueryResults.Clear();
                this.Execute(command, context, this.RequestRecord, this);
                if (useAsync) {
                    this.CreateTempTable(tableName, true);
                } else {
                    this.WriteResults();
                }
            } else {
                this.ExecuteBatch(tableName, command, records, this, true);
            }
        }

        /// <summary>
        /// Merges each source row into the list record under its key ('customList' for custom
        /// tables, otherwise its internalid), and skips rows that have no such record. Mapped
        /// columns are rendered as XML from their schema node. Other list columns are stored at the
        /// ValueHelper.sK value of listid minus one, or at the position whose valueid matches when
        /// listid fails ValueHelper.sR. Any remaining field is set with bu.
        /// </summary>
        private void ApplyListValues(ColumnMap listRecords, SearchRecord[] sourceRecords, ColumnList listColumnNames, ColumnMap columnMap, ConfigNode tableModel, bool isCustomTable)
        {
            int index = 0;
            while (index < sourceRecords.Length) {
                SearchRecord source = sourceRecords[index];
                string key = isCustomTable ? "customList" : source.nQ("internalid");
                string listId = source.nQ("listid");
                string valueId = source.nQ("valueid");
                bool check = listRecords.ContainsKey(key);
                if (check) {
                    SearchRecord target = (SearchRecord)listRecords.e(key);
                    string[] fieldNames = source.np();
                    int valueIndex = -1;
                    int field = 0;
                    while (field < fieldNames.Length) {
                        check = !columnMap.ContainsKey(fieldNames[field].ToLower());
                        if (!check) {
                            string path = (string)columnMap.e(fieldNames[field].ToLower());
                            ConfigNode node = tableModel;
                            // Each pass takes StringHelper.s of path up to its first '_' as the
                            // child name for FindChildByName, or the whole path when no '_' sits
                            // after index 0, so '_x' is looked up whole. It then passes that
                            // length, plus one when a '_' follows, to StringHelper.L.
                            while (path.Length > 0) {
                                string part = "";
                                check = path.IndexOf('_') > 0;
                                if (!check) {
                                    part = path;
                                } else {
                                    part = StringHelper.s(path, 0, path.IndexOf('_'));
                                }

                                node = this.FindChildByName(node, part);
                                check = path.IndexOf('_') > 0;
                                if (!check) {
                                    path = StringHelper.L(path, part.Length);
                                } else {
                                    path = StringHelper.L(path, part.Length + 1);
                                }
                            }

                            XPathBuilder builder = new XPathBuilder();
                            builder.HW("ResolveXPathOnSet=false");
                            builder.Hi(source.bd(fieldNames[field], 0));
                            ColumnMap namespaces = new ColumnMap();
                            // The namespace URIs embed the connection's version setting.
                            namespaces.Y("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", this.ConnectionSettings.nQ("version")));
                            namespaces.Y("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", this.ConnectionSettings.nQ("version")));
                            namespaces.Y("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", this.ConnectionSettings.nQ("version")));
                            builder.Hk("/[1]");
                            string xml = this.BuildRecordXmlFromXPath(node, "            ", builder, false, namespaces, false);
                            int position = ValueHelper.sK(listId);
                            target.ui(fieldNames[field], xml, position - 1);
                        } else {
                            check = !listColumnNames.Contains(fieldNames[field].ToLower()) || ValueHelper.sR(listId);
                            if (!check) {
                                int position = ValueHelper.sK(listId);
                                target.ui(fieldNames[field], source.bd(fieldNames[field], 0), position - 1);
                            } else {
                                check = !listColumnNames.Contains(fieldNames[field].ToLower()) || ValueHelper.sR(valueId);
                                if (!check) {
                                    // valueIndex is searched on the first list column with a
                                    // valueid and reused for that row's later columns. The search
                                    // does not stop at a match, so every position with that
                                    // valueid is written and valueIndex ends on the last one. With
                                    // no match it stays -1 and the next column searches again.
                                    check = valueIndex > -1;
                                    if (!check) {
                                        int valuePosition = 0;
                                        while (valuePosition < target.nF("valueid")) {
                                            check = !valueId.Equals(target.bd("valueid", valuePosition));
                                            if (!check) {
                                                valueIndex = valuePosition;
                                                target.ui(fieldNames[field], source.bd(fieldNames[field], 0), valueIndex);
                                            }

                                            valuePosition++;
                                        }
                                    } else {
                                        target.ui(fieldNames[field], source.bd(fieldNames[field], 0), valueIndex);
                                    }
                                } else {
                                    target.bu(fieldNames[field], source.bd(fieldNames[field], 0));
                                }
                            }
                        }

                        field++;
                    }
                }

                index++;
            }
        }

        /// <summary>
        /// For each returned record, passes its row store's e() to B on the row store of
        /// Session.od(). Sets netsuite:internalid from baseref_internalid unless ValueHelper.sR
        /// holds for it, and calls context.oM once per record.
        /// </summary>
        private void WriteResults()
        {
            int index = 0;
            while (index < this.QueryResults.I()) {
                SearchRecord result = (SearchRecord)this.QueryResults.P(index);
                RowStore source = ((IRecordMarker)result).s();
                RowStore target = ((IRecordMarker)this.Session.od()).s();
                target.B(source.e());
                bool noInternalId = ValueHelper.sR(result.nQ("baseref_internalid"));
                if (!noInternalId) {
                    this.context.MM("netsuite:internalid", result.nQ("baseref_internalid"));
                }

                this.context.oM();
                index++;
            }
        }

        /// <summary>
        /// Handler for the searches and commands run with this object; each record passed back is
        /// appended to QueryResults in arrival order.
        /// </summary>
        public void AddRecord(SearchRecord record)
        {
            this.QueryResults.Add(record);
        }
    }
}
