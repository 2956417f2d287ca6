/*
 * Fetches a paged result with several pages in flight at once, using a fixed ring of PageWorker
 * objects sized by the MaxThreads setting (default 5) and a background thread. The constructor
 * creates the workers and a semaphore holding one slot per worker, then starts FeedLoop. As a
 * worker's command delivers items, OnPageReceived queues each new "rows@next" key and signals the
 * feed thread, which dispatches the next page on the following worker. GetRawRows collects pages
 * in order from readIndex, and HasRows consumes one queued key per page. Every started execution
 * holds a slot until GetRawRows has collected it.
 */
using System.Collections.Generic;
using System.Security.Permissions;
using System.Data.Common;
using System.Diagnostics;
using System.Threading;

namespace DataProvider
{
    // Parallel Moniker
    internal sealed class PagedQueryReader : MetaQueryStatementBase
    {
        // Pipelines
        private PageWorker[] workers;

        // Done with feed
        private bool finished;

        // Error that stopped the feed
        private volatile System.Exception dispatchError;

        // Index of the next pipeline to run the next page
        private int readIndex;

        // Index of the casted pipeline to run the next page
        private int dispatchIndex;

        // Max Threads
        private int maxThreads;

        // Cursors Feed
        private Queue<string> pendingKeys;

        // Next Page Locker
        private object keysLock = new object();

        // Save pipelines executions
        private Semaphore workerSlots = null;

        // Run feed process
        private Thread feedThread = null;

        // Run feed process
        private Semaphore pendingSignal = null;

        // Public constructor
        public PagedQueryReader(ProviderBase2 session, MongoConnection connection, StatementBase statement, CommandRequest command, QueryParameters arguments, int ordinal, object state, int behavior, ExecutionMode mode, ExtendedProperties metadata)
        : base(session, connection, statement, command, arguments, ordinal, state, behavior, mode, metadata)
        { readIndex = dispatchIndex = 0;maxThreads = connection.GetIntSetting("MaxThreads", 5);workers = new PageWorker[maxThreads];pendingKeys = new Queue<string>(); workerSlots = new Semaphore(maxThreads, maxThreads); for (int w = 0; w < maxThreads; ++w) { workers[w] = new PageWorker(this);workers[w].slotIndex = w;} pendingSignal = new Semaphore(0, maxThreads); if (feedThread == null) { feedThread = new Thread(FeedLoop); feedThread.IsBackground = true; feedThread.Start(); } }

        protected internal override ItemList<IPropertyBag> GetRawRows()
        {
            // Workers are reused round-robin: with five workers, readIndex 7 reads from slot 2.
            int slot = readIndex % workers.Length; PageWorker worker = workers[slot];
            ItemList<IPropertyBag> rows;
            lock (worker)
            {
                // State 0 means nothing has been started on this worker yet, as for the first
                // page, so the reader starts it itself. State 1 means the feed thread already
                // dispatched it, and state 2 means its page was already collected.
                if (worker.state == 0)
                {
                    workerSlots.WaitOne();
                    worker.nextKey = null;worker.startedAt = Clock.CurrentTimeMillis();
                    CommandBase2 command = Session.CreateCustomCommandContext(Command, Arguments, Ordinal, Behavior, this.State, this.Metadata, Options, worker);
                    worker.reader = new RetryingExecutor(Connection, command);
                    worker.reader.ExecuteOnce();
                    worker.execution = command;
                    worker.state = 1;
                }
                else if (worker.state == 2) { return null; }
                try {
                    worker.result = ExecuteAndCollect(worker.reader);
                    worker.state = 2;
                    rows = worker.result;
                }
                finally
                {
                    // The slot taken when this execution started, here or in DispatchNextPage, is
                    // given back after collection even if collection throws.
                    workerSlots.Release();
                }
                this.CompletePage(worker);
                // Cleared only after CompletePage, since CompletePage reads result.Size() for
                // logging.
                worker.result = null;
            }
            return rows;
        }

        public override bool HasRows()
        {
            lock (keysLock)
            {
                // One key is consumed per page. An empty queue or an empty key ends the result.
                if (pendingKeys.Count < 1 || StringUtil.IsNullOrEmpty(pendingKeys.Dequeue())) { return false; }
                ++readIndex;
                // A feed error is raised only when the worker for the next page was not
                // dispatched; a page already running is still read.
                if (dispatchError != null && workers[readIndex % workers.Length].state != 1)
                {
                    throw new DataAccessException("", ErrorMessages2.Wrap(dispatchError));
                }
                ResolvedRows = null;
                return true;
            }
        }

        // Close
        public override void ClearRows()
        {
            base.ClearRows();
            // Setting finished stops the feed thread, makes a pending dispatch give up waiting for
            // a slot, and makes OnPageReceived ignore further keys. Each worker still in state 1
            // then has ExecuteReader called on its command.
            this.finished = true; for (int index = 0; index < workers.Length; ++index) { if (workers[index].state == 1) { workers[index].execution.ExecuteReader(); } }
            ThrottledIteratorCommand.ResetConnectionQuery(Connection, Command.GetSql());
        }

        private void OnPageReceived(PageWorker worker, Item item)
        {
            // Get rows@next
            string key = item.GetString("rows@next", false); if (StringUtil.IsNullOrEmpty(key) || finished) { return; }
            // A key equal to the one this worker already queued is ignored, so a repeated key on
            // one page triggers only one dispatch.
            if (worker.nextKey != null && worker.nextKey.Equals(key))   { return; }
            // Schema-only and single-row behaviors never queue further pages.
            if (HandleFactory.IsSchemaOnly(Behavior) || HandleFactory.IsSingleRow(Behavior)) { return; }
            // Save Cursor
            worker.nextKey = key; lock (keysLock) { pendingKeys.Enqueue(key); } pendingSignal.Release();
        }

        private void DispatchNextPage(PageWorker previous)
        {
            // Tracks whether a slot was taken, so a failure after WaitOne gives the slot back
            // before the error is rethrown to FeedLoop.
            bool acquired = false;
            try
            {
                PageWorker next; ExtendedProperties properties; CommandBase2 command; lock (this.workers)
                {
                    // Cast next pipeline
                    ++dispatchIndex; next = this.workers[dispatchIndex % this.workers.Length];
                    // Waits in 200 ms steps for a free slot, so that setting finished can end the
                    // wait.
                    while (!workerSlots.WaitOne(200)) { if (finished) { return; } }
                    acquired = true;
                    // Locking next blocks until GetRawRows has finished with that worker if it
                    // still holds it.
                    lock (next)
                    {
                        // Get Next Page
                        Limit = Clock.CurrentTimeMillis();properties = MetaQueryStatementBase.CopyMetadata(this.Metadata);properties.Set("rows@next", previous.nextKey);
                        // Cast
                        next.nextKey = null;
                        next.startedAt = Clock.CurrentTimeMillis();
                        command = Session.CreateCustomCommandContext(Command, Arguments, Ordinal, Behavior, this.State, properties, this.Options, next);
                        next.reader = new RetryingExecutor(Connection, command);
                        next.reader.ExecuteOnce();
                        next.execution = command;
                        next.state = 1;
                    }
                }
            }
            catch (System.Exception error) { this.LogError(error); if (acquired) { workerSlots.Release(); } throw new DataAccessException("", ErrorMessages2.Wrap(error)); }
        }

        private void LogError(System.Exception error)
        {
            Connection.Log("Error: " + StringUtil.Describe(error), 0);
        }

        private void CompletePage(PageWorker worker)
        {
            // The page without a next key ends the result and logs the whole query, with
            // ResultIndex as the count of earlier pages. Other pages add their size to
            // ResultIndex.
            if (StringUtil.IsNullOrEmpty(worker.nextKey) && null != Statement)
            {
                LogPage(Connection, worker);LogQuery(Connection, Command.GetStatement(), 0, worker, ResultIndex);
            }
            else
            {
                ResultIndex += worker.result.Size();LogPage(Connection, worker);
            }
        }

        private static void LogPage(MongoConnection connection, PageWorker worker)
        {
            // Elapsed time is finishedAt minus startedAt. finishedAt is set only when the worker
            // is notified of state 3.
            TextBuilder text = new TextBuilder();text.Append(MessageFormatter.Format("Page successful: {0} results ({1} ms).", new object[] { worker.result.Size(), worker.finishedAt - worker.startedAt }));
            if (null != worker.nextKey)
            {
                text.Append(" ").Append(MessageFormatter.Format("NextPage: [{0}].", new object[] { worker.nextKey }));
            }
            connection.Log(text.ToString(), 2);
        }

        private static void LogQuery(MongoConnection connection, SqlStatement statement, int behavior, PageWorker worker, int previousCount)
        {
            TextBuilder text = new TextBuilder();text.Append(MessageFormatter.Format("Executed query: [{0}].", new object[] { statement.ToSql() }));
            if (HandleFactory.IsSchemaOnly(behavior))
            {
                text.Append(" ").Append(MessageFormatter.Format("Mode: [Schema Only].", new object[0]));
            }
            if (null != statement.GetSelect())
            {
                // The reported total is the earlier pages' count plus this page, so 200 earlier
                // rows and a last page of 40 give 240.
                text.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] { previousCount + worker.result.Size(), worker.finishedAt - worker.startedAt }));
            }
            else
            {
                text.Append(" ").Append(MessageFormatter.Format("Success: ({0} ms).", new object[] { worker.finishedAt - worker.startedAt }));
            }
            connection.Log(text.ToString(), 1);
        }
           
        /// <summary>
        /// Runs until finished is set and a 200 ms wait passes with no signal. Each signal
        /// dispatches one page, using the key of the worker at the current dispatch index. An error
        /// is kept in dispatchError and also sets finished, so HasRows can raise it.
        /// </summary>
        private void FeedLoop() // Feed Thread
        { while (true)
        { try { bool signaled = pendingSignal.WaitOne(200); if (signaled) { DispatchNextPage(workers[dispatchIndex % this.workers.Length]); } else if (finished) { return; } } catch (System.Exception error) { dispatchError = error; finished = true; this.LogError(error); } } }

        /// <summary>
        /// Per-page state handed to the command as its item handler and iterator options. The state
        /// moves from 0 to 1 when an execution starts and to 2 once its rows are collected.
        /// </summary>
        internal sealed class PageWorker : IAsyncHandler, IIteratorOptions
        {
            private PagedQueryReader owner;
            public int state = 0;
            public CommandBase2 execution = null; // Source
            public RetryingExecutor reader = null;
            public ItemList<IPropertyBag> result = new ItemList<IPropertyBag>();
            public string nextKey = null;
            public int slotIndex = 0; // Batch index
            public long startedAt = 0;
            public long finishedAt = 0;

            public PageWorker(PagedQueryReader owner)
            {
                this.owner = owner;
            }

            public void Process(ExecutionContext context, Item item)
            {
                this.owner.OnPageReceived(this, item);
            }

            public void OnStateChanged(int newState)
            {
                if (newState == 3)
                {
                    finishedAt = Clock.CurrentTimeMillis();
                }
            }
        }
    }
}
