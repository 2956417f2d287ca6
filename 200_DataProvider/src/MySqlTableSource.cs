/*
 * Acts as the MySQL binlog change source. It checks once per instance that binary logging is on in
 * ROW format, caches a BinlogState per table, and builds CdcResultSet readers from a saved
 * position. GetBinlogState is the shared entry point: GetBinlogFile, GetBinlogPosition and
 * CheckPosition all read its cached snapshot, so the current position they report stays fixed
 * until RemoveState drops the entry. Position strings are built with CdcResultSet.BuildSource and
 * read back with SplitFields, where field 1 is the file name and field 2 the offset.
 */
using System;

namespace DataProvider {
    internal class MySqlTableSource : ChangeSyncStrategy {
        private DataAccessBase dataAccess;
        private IDatabase database;
        /// <summary>
        /// Created on the first GetBinlogState call, before the status query needs it.
        /// </summary>
        private MySqlServerInfo serverInfo = null;
        /// <summary>
        /// Set only after both variable checks pass, so a failed check runs again on the next
        /// uncached lookup.
        /// </summary>
        private bool binlogChecked = false;
        /// <summary>
        /// Looked up by BuildStateKey; GetBinlogState calls stateCache.U only after every binlog
        /// query for the table has succeeded.
        /// </summary>
        private CookieJar stateCache = new CookieJar();

        public MySqlTableSource(DataAccessBase access, IDatabase db) {
            dataAccess = access;
            database = db;
        }

        /// <summary>
        /// Swallows close errors so that cleanup in a finally block cannot replace the exception
        /// already propagating.
        /// </summary>
        private void CloseResources(ResultSetReader reader, EvdeFenStatement statement) {
            bool isNull = reader == null;
            if (!isNull) {
                try {
                    reader.Close();
                } catch (Exception) {
                }
            }
            isNull = statement == null;
            if (!isNull) {
                try {
                    statement.wh();
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Joins the lowercased parts with dots, leaving out catalog or schema when StringUtil.vO
        /// holds for it. Catalog "Shop", a skipped schema and table "Orders" give "shop.orders", so
        /// names differing only in case share one entry. The table must not be null.
        /// </summary>
        private string BuildStateKey(string catalog, string schema, string table) {
            SqlBuilder builder = new SqlBuilder();
            bool isEmpty = StringUtil.vO(catalog);
            if (!isEmpty) {
                builder.NM(catalog.ToLower()).NM(".");
            }
            isEmpty = StringUtil.vO(schema);
            if (!isEmpty) {
                builder.NM(schema.ToLower()).NM(".");
            }
            builder.NM(table.ToLower());
            string key = builder.ToString();
            return key;
        }

        /// <summary>
        /// Gives DataAccessBase.avc for a null position and avd when it equals the current position
        /// string. Otherwise it gives avb when its file field names a file in the cached binlog
        /// list, and avc if not. A non-null position must be a string with at least two fields.
        /// </summary>
        public int CheckPosition(string catalog, string schema, string table, object position) {
            bool check = position == null;
            int result;
            if (check) {
                result = DataAccessBase.avc;
            } else {
                string text = this.GetBinlogPosition(catalog, schema, table);
                check = !text.Equals(position);
                if (check) {
                    bool flag = false;
                    string[] array = CdcResultSet.SplitFields((string)position);
                    string text2 = array[1];
                    BinlogState state = this.GetBinlogState(catalog, schema, table);
                    ItemEnumerator<string> enumerator = state.BinlogFiles.CreateEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            string current = enumerator.Current;
                            check = text2.Equals(current);
                            if (check) {
                                flag = true;
                                break;
                            }
                        }
                    } finally {
                        check = enumerator == null;
                        if (!check) {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                    check = flag;
                    if (check) {
                        result = DataAccessBase.avb;
                    } else {
                        result = DataAccessBase.avc;
                    }
                } else {
                    result = DataAccessBase.avd;
                }
            }
            return result;
        }

        /// <summary>
        /// Once the entry is gone, the next GetBinlogState call queries the server again for a
        /// fresh file list and current position.
        /// </summary>
        public void RemoveState(string catalog, string schema, string table, object position) {
            string text = this.BuildStateKey(catalog, schema, table);
            bool flag = this.stateCache.ContainsKey(text);
            if (flag) {
                this.stateCache.Remove(text);
            }
        }

        /// <summary>
        /// Needs exactly one TABLE matching the statement's target, or it throws. Loads all its
        /// columns, selects some, and returns a CdcResultSet set to the file and offset held in the
        /// first value of positions.
        /// </summary>
        public virtual ResultSet CreateTableReader(EvdeFenStatement statement, TypedValueList positions) {
            QualifiedName target = statement.ww().r().d().GX();
            DataAccessBase access = this.dataAccess;
            string catalog = target.GetCatalog();
            string schema = target.GetSchema();
            string name = target.GetName();
            string[] tableTypes = new string[1];
            tableTypes[0] = "TABLE";
            ColumnKey[] array = access.GetTables(catalog, schema, name, tableTypes);
            bool flag = array != null && array.Length == 1 && array[0] != null;
            if (!flag) {
                throw new DetailedException("[MySQL CDC]", "Cannot find the target table in CDC Source, table: " + target.GetQualifiedName());
            }
            // Rebuilds the name from the matched catalog entry, so the column lookup uses that
            // entry's catalog, schema and table.
            QualifiedName table = QualifiedName.BeginWithParts(array[0].GetCatalog(), array[0].GetSchema(), array[0].GetTable()).GetAlias();
            ConnectionSettings5[] array2 = null;
            ConnectionSettings5[] array3 = this.dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
            ItemList2<SqlNode> nodes = statement.ww().r().d().Ga();
            // With no select list the selected array stays null, and a lone wildcard selects every
            // column. Otherwise each node.q() is matched with StringUtil.tA against each column's
            // GetPassword value; an item with no match leaves a null slot, and a wildcard among
            // named items throws.
            flag = (nodes != null && nodes.GetCount() > 0);
            if (flag) {
                flag = (nodes.GetCount() == 1 && nodes.GetAt(0) is WildcardSource);
                if (flag) {
                    array2 = array3;
                } else {
                    array2 = new ConnectionSettings5[nodes.GetCount()];
                    for (int i = 0; i < array2.Length; i++) {
                        SqlNode node = nodes.GetAt(i);
                        flag = (node is WildcardSource);
                        if (flag) {
                            throw new DetailedException("[MySQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + table.GetQualifiedName());
                        }
                        string text = node.q();
                        ConnectionSettings5[] array4 = array3;
                        for (int j = 0; j < array4.Length; j++) {
                            ConnectionSettings5 column = array4[j];
                            flag = StringUtil.tA(column.GetPassword(), text);
                            if (flag) {
                                array2[i] = column;
                                break;
                            }
                        }
                    }
                }
            }
            string text2;
            // The first position value must be present with StringUtil.vO false. Its field 2, the
            // offset, passes through StringUtil.tk before SetPosition.
            flag = (positions != null && positions.E() != 0 && positions.p(0) != null && !StringUtil.vO((string)positions.p(0).tt()));
            if (!flag) {
                throw new DetailedException("[MySQL CDC]", "The starting binlog name and position cannot be empty.");
            }
            text2 = (string)positions.p(0).tt();
            string[] array5 = CdcResultSet.SplitFields(text2);
            string fileName = array5[1];
            string offset = array5[2];
            CdcResultSet resultSet = new CdcResultSet(this.dataAccess, table, array2, array3);
            resultSet.SetPosition(0, fileName, StringUtil.tk(offset, 4));
            return resultSet;
        }

        /// <summary>
        /// Always "log_pos", the column name CdcTableReader looks for when choosing the source of
        /// its version column.
        /// </summary>
        public string GetPositionColumnName(string catalog, string schema, string table) {
            return "log_pos";
        }

        /// <summary>
        /// Builds the snapshot on the first request for a key: the one-time variable checks, the
        /// binlog file list, then the current file and position. Any failure throws a
        /// DetailedException before stateCache.U runs, so nothing is cached for that key.
        /// </summary>
        public BinlogState GetBinlogState(string catalog, string schema, string table) {
            bool flag = this.serverInfo == null;
            if (flag) {
                this.serverInfo = new MySqlServerInfo(this.dataAccess.GetProviderName(), this.dataAccess.GetServerVersion());
            }
            string text = this.BuildStateKey(catalog, schema, table);
            flag = this.stateCache.ContainsKey(text);
            if (!flag) {
                BinlogState state = new BinlogState();
                state.Database = schema;
                state.Table = table;
                ResultSetReader reader = null;
                flag = !this.binlogChecked;
                if (flag) {
                    try {
                        // Every row whose name matches log_bin per StringUtil.tA must hold ON. The
                        // mismatch exception is caught just below and wrapped, so callers see it
                        // inside the DetailedException.
                        string sql = "show variables like '%log_bin%'";
                        reader = this.dataAccess.W(sql, null);
                        while (reader.Read()) {
                            string variableName = reader.GetString(1);
                            flag = StringUtil.tA(variableName, "log_bin");
                            if (flag) {
                                flag = !StringUtil.tA(reader.GetString(2), "ON");
                                if (flag) {
                                    throw new Exception("The variable \'log_bin\' is not enabled.");
                                }
                            }
                        }
                    } catch (Exception ex) {
                        throw new DetailedException("[MySQL CDC]", "Binlog variables check failed, error: " + StringUtil.xB(ex), ex);
                    } finally {
                        this.CloseResources(reader, null);
                    }
                    try {
                        // Likewise binlog_format must be ROW; rows with other names are ignored.
                        string sql = "show variables like '%binlog%'";
                        reader = this.dataAccess.W(sql, null);
                        while (reader.Read()) {
                            string variableName = reader.GetString(1);
                            flag = StringUtil.tA(variableName, "binlog_format");
                            if (flag) {
                                flag = !StringUtil.tA(reader.GetString(2), "ROW");
                                if (flag) {
                                    throw new Exception("Only support \'binlog_format=ROW\', current value is: " + reader.GetString(2));
                                }
                            }
                        }
                    } catch (Exception ex) {
                        throw new DetailedException("[MySQL CDC]", "Binlog variables check failed, error: " + StringUtil.xB(ex), ex);
                    } finally {
                        this.CloseResources(reader, null);
                    }
                    this.binlogChecked = true;
                }
                try {
                    // Collects file names and sizes as parallel lists in row order; an empty list
                    // is rejected because GetBinlogFile reads entry 0.
                    string sql = "show binary logs";
                    reader = this.dataAccess.W(sql, null);
                    while (reader.Read()) {
                        state.BinlogFiles.Add(reader.GetString(1));
                        state.BinlogSizes.Add(reader.GetString(2));
                    }
                    if (state.BinlogFiles.Length() == 0) {
                        throw new Exception("Binlog file list is empty.");
                    }
                } catch (Exception ex) {
                    throw new DetailedException("[MySQL CDC]", "Failed to get binlog file list, error: " + StringUtil.xB(ex), ex);
                } finally {
                    this.CloseResources(reader, null);
                }
                try {
                    // If several rows come back the last one wins; with no rows, CurrentFile and
                    // CurrentPosition stay null.
                    string sql = this.serverInfo.GetBinlogStatusQuery();
                    reader = this.dataAccess.W(sql, null);
                    while (reader.Read()) {
                        state.CurrentFile = reader.GetString(1);
                        state.CurrentPosition = reader.GetString(2);
                    }
                } catch (Exception ex) {
                    throw new DetailedException("[MySQL CDC]", "Failed to get Master Status, error: " + StringUtil.xB(ex), ex);
                } finally {
                    this.CloseResources(reader, null);
                }
                this.stateCache.U(text, state);
            }
            return (BinlogState)this.stateCache.Y(text);
        }

        public void HandleNotification(RecordList2<object> items, object state) {
        }

        /// <summary>
        /// Points at the first listed binlog file with offset "0".
        /// </summary>
        public string GetBinlogFile(string catalog, string schema, string table) {
            BinlogState state = this.GetBinlogState(catalog, schema, table);
            string text = CdcResultSet.BuildSource(state.BinlogFiles.GetAt(0), "0");
            return text;
        }

        /// <summary>
        /// Uses the cached current file and position, so repeated calls return the same value until
        /// RemoveState clears the entry.
        /// </summary>
        public string GetBinlogPosition(string catalog, string schema, string table) {
            BinlogState state = this.GetBinlogState(catalog, schema, table);
            string currentFile = state.CurrentFile;
            string currentPosition = state.CurrentPosition;
            string text = CdcResultSet.BuildSource(currentFile, currentPosition);
            return text;
        }

        /// <summary>
        /// This and the two capability queries below return true unconditionally.
        /// </summary>
        public bool SupportsResume() {
            bool result = true;
            return result;
        }

        public bool SupportsParallelRead() {
            bool result = true;
            return result;
        }

        public bool SupportsSchemaChange() {
            bool result = true;
            return result;
        }
    }
}
