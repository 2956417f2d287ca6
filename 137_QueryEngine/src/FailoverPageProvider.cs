namespace QueryEngine
{
    using System;
    using System.Threading;
    using EvdeFen.Raldebex.AmazonDynamoDB;

    /**
     * Runs a list of requests one after the other, moving on to the next
     * provider when the current one has no more pages.
     */
    internal sealed class FailoverPageProvider : IReadableRecord,
                               IPageIterator,
                               PageProvider
    {
        /// <summary>
        /// Position in requests; it only increases, and the last request ends iteration.
        /// </summary>
        private int index;
        private IResultCursor cursor;
        private DbRequest[] requests;
        private IReadableRecord current;
        private DataProviderBase provider;
        private ExecutionContext context;
        private int offset;
        private int limit;
        private System.String label;
        private ConnectionContext3 parameters;


        public FailoverPageProvider(DataProviderBase e,
                     IResultCursor a,
                     DbRequest[] ss,
                     ExecutionContext u,
                     int pp,
                     int m,
                     System.String j,
                     ConnectionContext3 c)
        {
            index = 0;
            label = j;
            cursor = a;
            requests = ss;
            provider = e;
            offset = pp;
            limit = m;
            parameters = c;
            context = u;
            current = provider.CreatePageProvider(a,
                         requests[index],
                         context,
                         offset,
                         limit,
                         label,
                         parameters);
        }

        public ItemList<IDocumentNode> ReadRows()
        {
            ItemList<IDocumentNode> gs;
            try
            {
                gs = current.ReadRows();
            }
            catch (CdcException e)
            {
                Boolean qq = StringUtil.HasCause(e, typeof(KeyNotFoundError));
                if (qq && !provider.Connection.GetBoolOption("ThrowsKeyNotFound", false))
                {
                    if (this.AdvancePage())
                    {
                        // Recursion moves past each request that fails with key-not-found until
                        // one succeeds or the requests run out.
                        gs = ReadRows();
                    }
                    else
                    {
                        gs = new ItemList<IDocumentNode>();
                    }
                }
                else
                {
                    throw;
                }
            }
            // Skips empty pages and empty providers so the caller only gets an empty list when
            // everything is exhausted.
            while ((gs == null ||
                        gs.CountItems() == 0) &&
                      this.AdvancePage())
            {
                gs = current.ReadRows();
            }
            return gs;
        }

        public System.String CurrentToken()
        {
            return current.CurrentToken();
        }

        public ItemList<IDocumentNode> GetPageResult()
        {
            return current.GetPageResult();
        }

        public ColumnMetadataCollection GetRowSource()
        {
            return current.GetRowSource();
        }

        /**
         * Tries to get the next provider, if possible.
         */
        public Boolean AdvancePage()
        {
            if (current.AdvancePage())
            {
                return true;
            }
            else if (index + 1 >= requests.Length)
            {
                return false;
            }
            else
            {
                // Try to go to the next provider, if possible.
                index++;
                DbRequest p = requests[index];
                // The finished provider is closed before the next one is created, so only one is
                // open at a time.
                current.Close();
                current = provider.CreatePageProvider(cursor,
                             p,
                             context,
                             offset,
                             limit,
                             label,
                             parameters);
                return true;
            }
        }

        public void Close()
        {
            current.Close();
        }

        public void SetToken(System.String h)
        {
            // Tokens are only forwarded to providers of these two types; others ignore them.
            if (current is PageProviderBase)
            {
                ((PageProviderBase)current).SetToken(h);
            }
            else if (current is TokenReceiver)
            {
                ((TokenReceiver)current).SetToken(h);
            }
        }

        public System.Exception GetError()
        {
            return current.GetError();
        }
    }
}
