/*
 * Serves rows from one of two page providers and passes most calls through to whichever one
 * usePrimary selects. In secondary mode, SetText and deferred refills become page requests in
 * "CLIENTPAGE=start:size" form, and each request advances startRow by pageSize. With a
 * ThreadedPageProvider, one request goes out per free thread, and when no thread is free the
 * refill waits for the next GetRows. On the first successful GetRows, key columns are resolved
 * from the connection's result-set map. Each page then loses rows whose key string, from
 * StreamingHasher, was recorded by the previous pass, and only the head and tail of each page are
 * checked.
 */
namespace QueryEngine
{
    internal sealed class DualPageProvider : IDataSetSource, IStringSetter
    {
        /// <summary>
        /// Text that RequestPage puts in front of every page request and that ParseClientPage
        /// expects; its length, 11, is where ParseClientPage starts reading the remainder.
        /// </summary>
        private static readonly string ClientPagePrefix = "CLIENTPAGE=";
        /// <summary>
        /// Fallback passed to StringHelper.S together with the DUPLICATECHECKCOUNT connection
        /// setting; duplicateCheckCount / 2 rows are then checked at each end of a page.
        /// </summary>
        private static readonly int DefaultDuplicateCheckCount = 100;

        private int startRow;
        private int pageSize;
        /// <summary>
        /// Set when RequestPages finds no free thread; the next GetRows clears it and tries the
        /// requests again.
        /// </summary>
        private bool refillPending;
        private PageProviderBase primary;
        private PageProviderBase secondary;
        private int duplicateCheckCount;
        /// <summary>
        /// Names of the columns whose values make up a row's key; while null, RemoveDuplicates does
        /// nothing.
        /// </summary>
        private Off<string> keyColumns;
        private ConnectionBase connection;
        /// <summary>
        /// Keys recorded by the latest RemoveDuplicates pass; CheckDuplicate removes a row only
        /// when its key is here, so each page is compared with what the previous pass recorded.
        /// </summary>
        private AliasMap<string, string> seenKeys;
        /// <summary>
        /// Stays null until ResolveKeyColumns gets past its early return, so GetRows keeps retrying
        /// the resolution on every call until then.
        /// </summary>
        private AliasMap<string, ColumnSet> resultSetMap;
        /// <summary>
        /// While false, pass-through calls go to the secondary and SetText turns into page requests
        /// to it.
        /// </summary>
        private bool usePrimary = false;

        public DualPageProvider(ConnectionBase connection, PageProviderBase primary, PageProviderBase secondary)
        {
            this.startRow = 0;
            // -1 until SetPageSize is called; RequestPage sends and adds whatever value is held
            // here.
            pageSize = -1;
            this.primary = primary;
            this.primary.Registry.NZ("pageprovider", this);
            this.secondary = secondary;
            this.secondary.Registry.NZ("pageprovider", this);
            this.connection = connection;
            seenKeys = new AliasMap<string, string>();
            duplicateCheckCount = StringHelper.S(this.connection.ResolveConnection("DUPLICATECHECKCOUNT"), DefaultDuplicateCheckCount);
        }

        /// <summary>
        /// Returns -1 when the text lacks the prefix or StringHelper.SJ does not return exactly two
        /// parts. Otherwise parts[0] goes through StringHelper.S and is returned, and parts[1] is
        /// written into total[0], but only when a non-empty total array is given.
        /// </summary>
        public static int ParseClientPage(string text, int[] total)
        {
            if (!text.StartsWith(ClientPagePrefix))
            {
                return -1;
            }
            string rest = TextUtil.t(text, ClientPagePrefix.Length, text.Length);
            string[] parts = StringHelper.SJ(rest, true, ":");
            if (parts.Length != 2)
            {
                return -1;
            }
            if (total != null && total.Length > 0)
            {
                total[0] = StringHelper.S(parts[1], -1);
            }
            return StringHelper.S(parts[0], -1);
        }

        public void SetPageSize(int size)
        {
            pageSize = size;
        }

        public void SetStartRow(int row)
        {
            this.startRow = row;
        }

        /// <summary>
        /// Does nothing when StringHelper.Ev(text) holds. In secondary mode the given text itself
        /// is not forwarded; a new set of page requests for the current startRow is sent instead.
        /// </summary>
        public void SetText(string text)
        {
            if (!StringHelper.Ev(text))
            {
                if (usePrimary)
                {
                    primary.SetText(text);
                }
                else
                {
                    RequestPages(secondary);
                }
            }
        }

        public void Open()
        {
            primary.Open();
            secondary.Open();
        }

        public bool IsOpen()
        {
            return usePrimary ? primary.IsOpen() : secondary.IsOpen();
        }

        public string GetSourceName()
        {
            return usePrimary ? primary.GetSourceName() : secondary.GetSourceName();
        }

        /// <summary>
        /// Key columns are resolved before any deferred refill and before RemoveDuplicates, so the
        /// first page already gets duplicate checking. Rows are removed from the same rows object
        /// that is returned.
        /// </summary>
        public Off<IEntry> GetRows()
        {
            Off<IEntry> rows = usePrimary ? primary.GetRows() : secondary.GetRows();
            if (resultSetMap == null && !usePrimary)
            {
                ResolveKeyColumns();
            }
            if (refillPending)
            {
                refillPending = false;
                RequestPages(usePrimary ? primary : secondary);
            }
            RemoveDuplicates(rows);
            return rows;
        }

        /// <summary>
        /// Unlike GetRows, the copy is neither checked for duplicates nor used to trigger a refill.
        /// </summary>
        public Off<IEntry> GetRowsCopy()
        {
            return usePrimary ? primary.GetRowsCopy() : secondary.GetRowsCopy();
        }

        public ColumnSet GetCursor()
        {
            return usePrimary ? primary.GetCursor() : secondary.GetCursor();
        }

        /// <summary>
        /// The lock is taken on the provider object, so the free-thread count and the requests made
        /// from it hold against other code locking that object. Example: ThreadCount 4 with one
        /// active token gives 3 requests, each advancing startRow by pageSize; with 4 active tokens
        /// the refill is deferred.
        /// </summary>
        private void RequestPages(PageProviderBase provider)
        {
            if (secondary is ThreadedPageProvider)
            {
                ThreadedPageProvider threaded = (ThreadedPageProvider)provider;
                lock (threaded)
                {
                    int free = threaded.ThreadCount - threaded.ActiveTokens.Count;
                    if (free > 0)
                    {
                        for (int i = 0; i < free; i++)
                        {
                            RequestPage(provider);
                        }
                    }
                    else
                    {
                        refillPending = true;
                    }
                }
            }
            else
            {
                RequestPage(provider);
            }
        }

        /// <summary>
        /// Passes "CLIENTPAGE={0}:{1}" with startRow and pageSize to StringHelper.gC, sends the
        /// result to the provider, then moves startRow on. With startRow 0 and pageSize 50 the
        /// arguments are "0" and "50", and startRow becomes 50.
        /// </summary>
        private void RequestPage(PageProviderBase provider)
        {
            string format = ClientPagePrefix + "{0}:{1}";
            string[] args = new string[2];
            args[0] = this.startRow.ToString();
            args[1] = pageSize.ToString();
            string text = StringHelper.gC(format, args);
            provider.SetText(text);
            this.startRow += pageSize;
        }

        /// <summary>
        /// Collects key columns only for an IReferenceGroup spec on a connection that is not
        /// offline, taking them from the connection's result-set map for that spec.
        /// </summary>
        private void ResolveKeyColumns()
        {
            ColumnSpec spec = secondary.Source.M().U();
            if (!(spec is IReferenceGroup) || connection.IsOffline() || spec == null)
            {
                return;
            }
            resultSetMap = connection.GetResultSetMap(spec);
            IValueHolder names = resultSetMap.q();
            bool resolved = true;
            // Names in the map are processed until one fails; a failure clears keyColumns, so
            // columns already added for earlier names are discarded too.
            while (names.YK() && resolved)
            {
                string name = (string)names.Yg();
                ColumnSet columns = resultSetMap.U(name);
                ConstraintStateList<string> candidates = new ConstraintStateList<string>();
                for (int m = 0; m < columns.k(); m++)
                {
                    // Only columns for which columns.Wd(m) holds become candidates; keyColumns is
                    // created once the first candidate exists, so a map without candidates leaves
                    // it null.
                    if (columns.Wd(m))
                    {
                        if (this.keyColumns == null)
                        {
                            this.keyColumns = new Off<string>();
                        }
                        candidates.Add((object)columns.H(m));
                    }
                }
                // Each candidate must be backed by a node of spec.vv(). A NameAdapter node counts
                // as a match but the scan goes on, while a ColumnExpr whose name matches through
                // StringHelper.mK ends the scan.
                for (int n = 0; n < candidates.o(); n++)
                {
                    bool found = false;
                    string column = candidates.o(n);
                    IReferenceList<INode> nodes = spec.vv();
                    for (int u = 0; u < nodes.H(); u++)
                    {
                        INode node = nodes.r(u);
                        if (node is NameAdapter)
                        {
                            found = true;
                        }
                        else if (node is ColumnExpr && StringHelper.mK(column, node.C()))
                        {
                            // With alias replacement on, the candidate is swapped for the node's
                            // alias, and the alias is what gets added.
                            if (connection.M(SettingKey.ReplaceKeyColumnAliases))
                            {
                                candidates.F(node.S(), n);
                                column = node.S();
                            }
                            found = true;
                            break;
                        }
                    }
                    // One unmatched candidate abandons resolution entirely and leaves duplicate
                    // removal off.
                    if (!found)
                    {
                        this.keyColumns = null;
                        resolved = false;
                        break;
                    }
                    this.keyColumns.Add(column);
                }
            }
        }

        /// <summary>
        /// Checks only the first and last duplicateCheckCount / 2 rows. With 100 and 300 rows,
        /// indices 0 to 49 and then 250 to 299 are checked. With 70 rows the second pass starts at
        /// 20, so positions 20 to 49 are visited twice; with fewer than 50 rows the second loop
        /// does not run. The keys gathered here replace seenKeys at the end.
        /// </summary>
        private void RemoveDuplicates(Off<IEntry> rows)
        {
            if (this.keyColumns == null || rows == null)
            {
                return;
            }
            int index = 0;
            AliasMap<string, string> seen = new AliasMap<string, string>();
            for (; index < rows.S() && index < duplicateCheckCount / 2; index++)
            {
                int size = rows.S();
                CheckDuplicate(rows, index, seen);
                // When rows.S() falls across a CheckDuplicate call, index is stepped back so the
                // row that moved into this position is checked too.
                if (rows.S() < size)
                {
                    index--;
                }
            }
            index = duplicateCheckCount / 2;
            if (rows.S() >= index)
            {
                index = rows.S() - index;
            }
            for (; index < rows.S(); index++)
            {
                int size = rows.S();
                CheckDuplicate(rows, index, seen);
                if (rows.S() < size)
                {
                    index--;
                }
            }
            seenKeys = seen;
        }

        private void CheckDuplicate(Off<IEntry> rows, int index, AliasMap<string, string> seen)
        {
            IEntry row = rows.PQ(index);
            if (StringHelper.mg(row.hA("@isschema"), false))
            {
                return;
            }
            bool hasValue = false;
            StreamingHasher hasher = new StreamingHasher();
            for (int m = 0; m < this.keyColumns.S(); m++)
            {
                string value = row.hA(this.keyColumns.PQ(m));
                if (!StringHelper.Ev(value))
                {
                    hasValue = true;
                }
                hasher.Write((value == null ? 0 : value.Length) + ":" + value);
            }
            if (hasValue)
            {
                string key = hasher.ComputeHashString();
                // The key is compared with seenKeys, which holds the previous pass's keys, and it
                // is added to seen whether or not the row was removed.
                if (seenKeys.ContainsKey(key))
                {
                    rows.Remove(row);
                }
                seen.j(key, key);
            }
        }
    }
}
