/*
 * Reads a query result one page at a time on the caller's thread. FetchPage runs the statement,
 * using the next queued token as rows@next when there is one, and keeps the rows in BufferedPage
 * so repeated calls return the same page. It then queues the continuation token from the last row
 * and any tokens stored in the document's statestore. AdvancePage moves on by clearing
 * BufferedPage while tokens remain, unless execution is final or deferred. Close logs the query
 * unless EnableFetch handed logging to a wrapper. It then sends any unread tokens to the
 * sys_resultset_close.rsd binding and closes the base provider.
 */
namespace QueryEngine
{
    using System;
    using System.Data;
    using EvdeFen.Raldebex.AmazonDynamoDB;

    /**
     * The default page provider reads a query page by page.
     */
    internal sealed class SyncPageProvider : PageProviderBase,
                               IReadableRecord
    {
        /// <summary>
        /// Head of PendingTokens after the last fetch; CurrentToken returns it as the next page's
        /// token.
        /// </summary>
        private System.String peekToken;
        /// <summary>
        /// Token used for the latest fetch or accepted by SetToken; a next token equal to it is not
        /// queued.
        /// </summary>
        private System.String lastToken;
        private Boolean closed;
        /// <summary>
        /// Set to false by EnableFetch, after which FetchPage and Close write no logs of their own.
        /// </summary>
        private bool ownsLogging = true;

        public SyncPageProvider(DataProviderBase provider,
                     DataConnection connection,
                     IDocumentEditor document,
                     ConnectionContext3 parameters,
                     IResultCursor cursor,
                     DbRequest request,
                     System.Object tag,
                     int pageSize) : base(provider,
                                          connection,
                                          document,
                                          parameters,
                                          cursor,
                                          request,
                                          tag,
                                          pageSize)
        {
            closed = false;
        }

        public void EnableFetch()
        {
            ownsLogging = false;
        }

        /// <summary>
        /// The result is cached in BufferedPage and returned again on repeated calls until
        /// AdvancePage clears it, so each page is queried once.
        /// </summary>
        protected internal override ItemList<IDocumentNode> FetchPage()
        {
            if (BufferedPage != null)
            {
                return BufferedPage;
            }
            else
            {
                // Check for tokens ahead.
                ConnectionContext3 cs;
                System.String next = null;
                if (PendingTokens.Count > 0)
                {
                    next = PendingTokens.Dequeue();
                }
                // A token is applied to a copy of Parameters, so the shared parameters still
                // describe the first page.
                if (!StringUtil.IsNullOrEmpty(next))
                {
                    cs = PageProviderBase.CopyParameters(Parameters);
                    cs.Set("rows@next", next);
                    lastToken = next;
                }
                else
                {
                    cs = Parameters;
                }

                // Timing and the row total reset only when no page timing has started yet.
                if (this.PageStartTicks == 0L)
                {
                    this.PageStartTicks = ByteCopy.GetTicks();
                    TotalRows = 0;
                }

                IStatementExecutor @as = base.Provider.CreateExecutor(base.Document,
                                     Cursor,
                                     cs);
                PageProviderBase.PrepareExecutor(Connection,
                      @as);

                BufferedPage = @as.Query();
                TotalRows += BufferedPage.CountItems();
                if (BufferedPage.CountItems() > 0)
                {
                    // The continuation token is read from the last row. It is queued unless it is
                    // empty or equal to lastToken, so a page fetched with "t2" that reports "t2"
                    // again ends the paging.
                    IDocumentNode records = BufferedPage.GetAt(BufferedPage.CountItems() - 1);
                    next = records.GetValue("rows@next");
                    if (!(StringUtil.IsNullOrEmpty(next) ||
                            (!StringUtil.IsNullOrEmpty(lastToken) &&
                                lastToken.Equals(next))))
                    {
                        PendingTokens.Enqueue(next);
                    }
                }

                // If we have some tokens for previous parallel execution of the query, use these tokens.
                // For example, some database drivers support Parallel Scan( such as OracleNdp/dynamodb ),
                // each parallel scan has a different token.
                if (base.Document.GetProperty("statestore") != null)
                {
                    IFileCache statestore = (IFileCache)base.Document.GetProperty("statestore");
                    PageTokenList token = (PageTokenList)statestore.Fetch("tokenlist");
                    if (token != null)
                    {
                        // TakeTokens empties the stored list, so each stored token is queued only
                        // once.
                        String[] array = token.TakeTokens();
                        for (int indexer = 0; indexer < array.Length; indexer++)
                        {
                            PendingTokens.Enqueue(array[indexer]);
                        }
                    }
                }

                // peekToken is left null when nothing is queued, which makes CurrentToken report
                // that no page follows.
                if (PendingTokens.Count > 0)
                {
                    peekToken = PendingTokens.Peek();
                }
                else
                {
                    peekToken = null;
                }

                if (ownsLogging)
                {
                    LogProgress(peekToken, BufferedPage.CountItems());
                }


                // Timing restarts so the next page's log counts only that page.
                this.PageStartTicks = ByteCopy.GetTicks();
                return BufferedPage;
            }
        }

        public override String CurrentToken()
        {
            return peekToken;
        }

        /// <summary>
        /// Final or deferred execution never moves past the first page. Otherwise the call clears
        /// BufferedPage so the next FetchPage queries with the next queued token, and returns false
        /// when no token is queued.
        /// </summary>
        public override Boolean AdvancePage()
        {
            if (PageOps.IsFinalExecution(Flags) ||
                        PageOps.IsDeferredExecution(Flags))
            {
                return false;
            }
            if (PendingTokens.Count > 0)
            {
                BufferedPage = null;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void Close()
        {
            // Once a close has finished, later calls return at once.
            if (closed) return;
            if (ownsLogging)
            {
                DbUtilities.LogQueryExecuted((ISessionContext)Connection,
                         Request.GetStatement(),
                         0,
                         (long)TotalRows,
                         StartTicks);
            }
            try
            {
                // Collect the tokens of the pages that were not read.
                ConnectionContext3 tokenlist = new ConnectionContext3();
                ItemList<System.String> tokens = null;

                if (PendingTokens.Count > 0)
                {
                    System.String[] array = PendingTokens.ToArray();
                    for (int indexer = 0; indexer < array.Length; indexer++)
                    {
                        if (tokens == null)
                        {
                            tokens = new ItemList<System.String>();
                        }
                        tokens.Add(array[indexer]);
                    }
                }

                if (tokens != null)
                {
                    tokenlist.Set("pagetoken", tokens);
                }

                ResourceKey c = new ResourceKey(null,
                                             Request,
                                             null,
                                             0,
                                             "sys_resultset_close.rsd",
                                             -1,
                                             AuthMode.None,
                                             tokenlist);
                ICommandFactory ns = base.Provider.GetCommandFactory();
                Binding o = ns.FindBinding((System.String)c.GetResource());
                if (o != null)
                {
                    IDocumentEditor n = ns.CreateDocument(c, null);
                    n.SetProperty("statestore", base.Document.GetProperty("statestore"));
                    ns.Execute(n, o);
                }
            }
            finally
            {
                // The base close runs even when the close request fails.
                base.Close();
            }
            closed = true;
        }

        /// <summary>
        /// Queues a token for the next fetch. Empty tokens and a repeat of lastToken are ignored,
        /// so SetToken("a") twice queues "a" once.
        /// </summary>
        public override void SetToken(String h)
        {
            if (StringUtil.IsNullOrEmpty(h))
            {
                // ignore fetching page for empty token, stop it
            }
            else if (!StringUtil.IsNullOrEmpty(lastToken) && lastToken.Equals(h))
            {
                // ignore fetching page for duplicated token
            }
            else
            {
                PendingTokens.Enqueue(h);
                lastToken = h;
            }
        }

        internal void LogProgress(System.String lastToken,
                          int records)
        {
            DbUtilities.LogPageResult(Connection,
                             lastToken,
                             records,
                             this.PageStartTicks);
        }

    }
}
