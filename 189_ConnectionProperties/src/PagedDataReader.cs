/*
 * Wraps a primary reader and a paged reader behind one result-set interface and sends every call
 * to whichever one is active. In paged mode it builds page request tokens from a running offset, a
 * page size and an optional row cap, and queues them on the reader. Each batch of rows is checked
 * against key values sampled from the previous batch, so rows repeated across a page boundary are
 * dropped. The key columns used for this check are resolved once, from the query's source table,
 * on the first paged fetch.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ConnectionProperties {
    internal sealed class PagedDataReader : IResultSet, IPageCursor, IPageSink {
        private static readonly string ClientPagePrefix = "CLIENTPAGE=";
        public static readonly string CustomPrefix = "CUSTOM:";
        /// <summary>
        /// Used when the connection has no DUPLICATECHECKCOUNT property; half is sampled from the
        /// start of each batch and half from the end.
        /// </summary>
        private static readonly int DefaultDuplicateCheckCount = 100;
        
        private int offset;
        private int pageSize;
        /// <summary>
        /// Set when a provider had no free slot for a page request, so the request is retried at
        /// the end of the next GetRows.
        /// </summary>
        private bool pendingRefill;
        private BasePageReader primaryReader;
        private BasePageReader pageReader;
        private int duplicateCheckCount;
        private System.Exception lastException;
        private ElementList<string> keyColumnNames;
        private DataConnection connection;
        /// <summary>
        /// Keys sampled from the batch before the current one; a row is removed only if its key
        /// appears here, so repeats within a single batch are kept.
        /// </summary>
        private ConnectionProperties2<string, string> previousKeys;
        /// <summary>
        /// Non-null once key columns have been resolved, which stops ResolveKeyColumns from running
        /// again.
        /// </summary>
        private ConnectionProperties2<string, ColumnMetadataSet> keyColumnSets;
        private int maxRows = -1;
        private int rowsRequested = 0;
        private bool usePrimary = false;
        private bool pagingEnabled = false;
        
        public PagedDataReader(DataConnection conn, BasePageReader primary, BasePageReader paged) {
            offset = 0;
            pageSize = -1;
            primaryReader = primary;
            // Both readers get this instance under "pageprovider", so they can reach it through
            // their attributes.
            primaryReader.Attributes.SetValue("pageprovider", this);
            this.pageReader = paged;
            this.pageReader.Attributes.SetValue("pageprovider", this);
            connection = conn;
            previousKeys = new ConnectionProperties2<string, string>();
            duplicateCheckCount = StringUtil2.ToInt(connection.GetProperty("DUPLICATECHECKCOUNT"), DefaultDuplicateCheckCount);
            // Without paging settings, pageSize stays -1, so RequestNextPage computes a negative
            // count and queues nothing.
            if (paged.Paging != null) {
                pageSize = paged.Paging.GetPageSize();
                offset = paged.Paging.GetStartRow();
                maxRows = paged.Paging.GetMaxRows();
                pagingEnabled = true;
                if (paged.Paging.IsPrefetchEnabled()) {
                    RequestPages(this.pageReader);
                }
            }
        }

        public void Append(string token) {
            if (StringUtil2.IsNullOrEmpty(token)) {
                return;
            }
            // A custom token has its prefix removed before it is queued on the paged reader; any
            // other token in paged mode is not queued and only triggers more page requests.
            if (pagingEnabled && this.pageReader.Paging.AllowsCustomTokens() && StringUtil2.StartsWith(token, CustomPrefix, true)) {
                this.pageReader.QueueToken(StringSlicer.Substring(token, CustomPrefix.Length));
            } else if (usePrimary) {
                primaryReader.QueueToken(token);
            } else {
                RequestPages(this.pageReader);
            }
        }

        public void Open() {
            // The primary reader is reset before both readers are closed.
            primaryReader.Reset();
            primaryReader.Close();
            this.pageReader.Close();
        }

        public bool IsOpen() {
            bool result = usePrimary ? primaryReader.TryAdvance() : this.pageReader.TryAdvance();
            return result;
        }

        public string GetMessage() {
            string result = usePrimary ? primaryReader.GetCurrentToken() : this.pageReader.GetCurrentToken();
            return result;
        }

        public ElementList<IStringList> GetRows() {
            ElementList<IStringList> rows;
            try {
                rows = usePrimary ? primaryReader.GetRows() : this.pageReader.GetRows();
            } catch (ProviderException ex) {
                bool keyNotFound = StringUtil2.IsCausedBy(ex, typeof(KeyNotFoundException));
                // Only a KeyNotFoundException cause can be swallowed, and only when
                // ThrowsKeyNotFound is false; any other failure is rethrown.
                if (!keyNotFound || connection.GetBoolProperty("ThrowsKeyNotFound", false)) {
                    throw;
                }
                // IsOpen advances the active reader, so the retry reads the next result; at the
                // end, an empty list is returned and the exception is kept for GetException.
                if (this.IsOpen()) {
                    return GetRows();
                } else {
                    rows = new ElementList<IStringList>();
                    lastException = ex;
                }
            }
            if (keyColumnSets == null && !usePrimary) {
                ResolveKeyColumns();
            }
            if (pendingRefill) {
                pendingRefill = false;
                // Retries a page request that had no free slot when it was first made.
                RequestPages(usePrimary ? primaryReader : this.pageReader);
            }
            this.RemoveDuplicates(rows);
            return rows;
        }

        public ElementList<IStringList> GetErrors() {
            ElementList<IStringList> result = usePrimary ? primaryReader.GetErrors() : this.pageReader.GetErrors();
            return result;
        }

        public ColumnMetadataSet GetStatus() {
            ColumnMetadataSet result = usePrimary ? primaryReader.GetStatus() : this.pageReader.GetStatus();
            return result;
        }

        public System.Exception GetException() {
            System.Exception result = lastException;
            return result;
        }

        private void RequestPages(BasePageReader reader) {
            if (this.pageReader is PageProvider) {
                PageProvider provider = (PageProvider)reader;
                lock (provider) {
                    // One page is requested for each slot not held by an active token; for
                    // example, 4 slots with 1 active token queue 3 pages.
                    int freeSlots = provider.SlotCount - provider.ActiveTokens.Count;
                    if (freeSlots > 0) {
                        for (int index = 0; index < freeSlots; index++) {
                            RequestNextPage(reader);
                        }
                    } else {
                        pendingRefill = true;
                    }
                }
            } else {
                RequestNextPage(reader);
            }
        }

        private void RequestNextPage(BasePageReader reader) {
            // The cap limits the last page: pageSize 50, maxRows 120 and 100 rows already
            // requested give min(50, 20) = 20, and the next call gives 0, so nothing more is
            // queued.
            int count = maxRows > 0 ? System.Math.Min(pageSize, maxRows - rowsRequested) : pageSize;
            if (count > 0) {
                string format = ClientPagePrefix + "{0}:{1}";
                string[] args = new string[2];
                args[0] = offset.ToString();
                args[1] = count.ToString();
                // With offset 100 and count 20 the token is "CLIENTPAGE=100:20"; the offset then
                // moves past the requested rows.
                string token = StringUtil2.Format(format, args);
                reader.QueueToken(token);
                offset += count;
                rowsRequested += count;
            }
        }

        private void ResolveKeyColumns() {
            CommandContext source = this.pageReader.Statement.GetQuery().GetSource();
            // Key columns are only resolved for a table source when the query is not passed
            // through; otherwise deduplication stays off.
            if (!(source is SqlTableSchema) || connection.IsQueryPassthrough()) {
                return;
            }
            keyColumnSets = connection.GetKeyColumnSets(source);
            IBoxedSource tables = keyColumnSets.GetKeys();
            bool allMatched = true;
            while (tables.HasValue() && allMatched) {
                string tableName = (string)tables.GetBoxed();
                ColumnMetadataSet columns = keyColumnSets.Get(tableName);
                StringList2<string> keyNames = new StringList2<string>();
                // Collects the names of the table's key columns in column order.
                for (int p = 0; p < columns.Count(); p++) {
                    if (columns.IsKey(p)) {
                        if (keyColumnNames == null) {
                            keyColumnNames = new ElementList<string>();
                        }
                        keyNames.Add(columns.GetName(p));
                    }
                }
                for (int q = 0; q < keyNames.Count(); q++) {
                    bool found = false;
                    string keyName = keyNames.Get(q);
                    ColumnCollection<ColumnEntry> selected = source.GetColumns();
                    for (int x = 0; x < selected.Count(); x++) {
                        ColumnEntry entry = selected.Get(x);
                        // A KeyColumnInfo entry counts as a match for any key name, and the scan
                        // carries on to the remaining entries.
                        if (entry is KeyColumnInfo) {
                            found = true;
                        } else if (entry is ComputedColumnInfo && StringUtil2.EqualsIgnoreCase(keyName, entry.GetName())) {
                            // With aliases enabled, the matching selected column's alias replaces
                            // the key name, so the key is later read from the row under that
                            // alias.
                            if (connection.GetBoolOption(ConfigOption.UseColumnAliases)) {
                                keyNames.Set(entry.GetAlias(), q);
                                keyName = entry.GetAlias();
                            }
                            found = true;
                            break;
                        }
                    }
                    // If any key column is not among the selected columns, the key list is cleared
                    // and no duplicate check is done.
                    if (!found) {
                        keyColumnNames = null;
                        allMatched = false;
                        break;
                    }
                    keyColumnNames.Add(keyName);
                }
            }
        }

        private void RemoveDuplicates(ElementList<IStringList> rows) {
            if (keyColumnNames == null || rows == null || duplicateCheckCount <= 0) {
                return;
            }
            ConnectionProperties2<string, string> currentKeys = new ConnectionProperties2<string, string>();
            int index = 0;
            // Checks the first duplicateCheckCount / 2 rows; the index only advances when no row
            // was removed, because a removal shifts the next row into the same position.
            while (index < rows.Count() && index < duplicateCheckCount / 2) {
                int count = rows.Count();
                CheckDuplicate(rows, index, currentKeys);
                if (rows.Count() == count) {
                    index++;
                }
            }
            // With 100 as the count and 120 rows, the second pass starts at 120 - 50 = 70; with 60
            // rows it starts at 10 and re-checks rows the first pass already saw; with fewer than
            // 50 rows it starts past the end and is skipped.
            index = duplicateCheckCount / 2;
            if (rows.Count() >= index) {
                index = rows.Count() - index;
            }
            while (index < rows.Count()) {
                int count = rows.Count();
                CheckDuplicate(rows, index, currentKeys);
                if (rows.Count() == count) {
                    index++;
                }
            }
            // The keys sampled from this batch become the reference for the next batch.
            previousKeys = currentKeys;
        }

        private void CheckDuplicate(ElementList<IStringList> rows, int index, ConnectionProperties2<string, string> currentKeys) {
            IStringList row = rows.Get(index);
            // Rows flagged as schema rows are never checked or recorded.
            if (StringUtil2.ToBool(row.GetValue("@isschema"), false)) {
                return;
            }
            bool hasKey = false;
            SqlBuilder builder = new SqlBuilder();
            for (int p = 0; p < keyColumnNames.Count(); p++) {
                string value = row.GetValue(keyColumnNames.Get(p));
                // Each key value is prefixed with its length. A row whose key values are all empty
                // is never treated as a duplicate.
                if (!StringUtil2.IsNullOrEmpty(value)) {
                    hasKey = true;
                }
                // Values "ab" and "c" give "2:ab1:c", and a null value gives "0:".
                builder.Append((value == null ? 0 : value.Length) + ":" + value);
            }
            if (hasKey) {
                string key = builder.ToString();
                if (previousKeys.ContainsKey(key)) {
                    rows.Remove(row);
                } else {
                    currentKeys.Set(key, key);
                }
            }
        }
    }
}
