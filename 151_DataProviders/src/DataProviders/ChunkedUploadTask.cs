/*
 * Uploads a stream as a block blob. Enqueue cuts the input into chunks no larger than the
 * MaxBlockSizes entry chosen by descriptor.position. RunItems dispatches one PutBlockRequest per
 * chunk with a fresh block id and records the ids in dispatch order. CommitBlockList sends the
 * recorded ids in one PutBlockListRequest, so it must run after RunItems, and it clears the ids
 * even when the commit fails. RunCleanup queues a DeleteBlobRequest, and the callback methods
 * update activeCount and the listener as the account upload task does.
 */
namespace DataProviders {
    using System;

    internal sealed class ChunkedUploadTask : TransferTask, IDownloadCallback, FlushableStorageWriter {

        public static string[] ApiVersions = new string[] {
                "2015-02-21",
                "2016-05-31",
                "2019-12-12"};

        /// <summary>
        /// Enqueue indexes this table with descriptor.position, so that value must be 0, 1 or 2;
        /// the last entry equals int.MaxValue.
        /// </summary>
        public static int[] MaxBlockSizes = new int[] {
                4194304,
                104857600,
                2147483647};

        /// <summary>
        /// Starts at 1 and grows by one per id, so ids follow the order in which blocks were
        /// dispatched.
        /// </summary>
        private int blockCounter;

        private ColumnDescriptor descriptor;

        /// <summary>
        /// Computed once per task and placed in front of every block id the task makes.
        /// </summary>
        private string blockPrefix = KeywordValidator.W();

        /// <summary>
        /// Block ids in dispatch order, read and then cleared by CommitBlockList.
        /// </summary>
        private ItemList<string> blockIds = new ItemList<string>();

        protected internal ChunkedUploadTask(ColumnDescriptor b, ConnectionProperties c) : 
                base(c) {
            int e = KeywordValidator.QR(c.LL("MaxThreads"), 5);
            this.dispatcher = new WorkerPool(this, e);
            this.descriptor = b;
            this.blockCounter = 1;
        }

        public override void Enqueue(ReadableStream b) {
            try {
                for (
                ; (b.Sy() > 0); 
                ) {
                    // Each pass enqueues min(b.Sy(), cap) bytes; for example, with b.Sy() at
                    // 10000000 and a cap of 4194304, that pass takes 4194304.
                    base.EnqueueWithLength(b, System.Math.Min(b.Sy(), MaxBlockSizes[this.descriptor.position]));
                }
            } catch (System.Exception c) {
                // Any failure while chunking is wrapped in a NotSupportedException2 with an empty
                // first argument.
                throw new NotSupportedException2("", KeywordValidator.hJ(c), c);
            }
        }

        public override void RunItems() {
            ContentSource b;
            string c;
            TextEnumerator<ContentSource> e = base.results.GetItemEnumerator();
            try {
                for (
                ; e.MoveNext(); 
                ) {
                    b = e.Current;
                    // The id is taken before Dispatch and recorded right after it, so the
                    // committed list follows the chunk order.
                    c = this.NextBlockId();
                    this.Dispatch(new PutBlockRequest(b, this.descriptor, this.config, c));
                    this.blockIds.Add(c);
                }
            } finally {
                if ((e != null)) {
                    ((IDisposable)(e)).Dispose();
                }
            }
            base.results.Clear();
        }

        public void CommitBlockList() {
            try {
                PutBlockListRequest b = new PutBlockListRequest(this.descriptor, this.config, this.blockIds);
                // The commit runs on the calling thread through RunWithRetry, not on the worker
                // pool.
                b.RunWithRetry(null);
            } finally {
                // Clearing in finally means a failed commit cannot be repeated with the old ids.
                this.blockIds.Clear();
            }
        }

        public override void RunCleanup() {
            this.Dispatch(new DeleteBlobRequest(this.descriptor, this.config));
        }

        public void OnBegin(IValueHolder b) {
        }

        public void OnSuspend(IValueHolder b) {
        }

        public void OnIdle(IValueHolder b) {
        }

        public void OnItemStarted(IValueHolder b, IOperationListener c) {
            if ((this.listener != null)) {
                if ((c is RetryingAction)) {
                    this.listener.Hz();
                } else {
                    if ((c is SingleOperation)) {
                        this.listener.qJ();
                    }
                }
            }
        }

        public void OnItemCompleted(IValueHolder b, IOperationListener c) {
            System.Threading.Interlocked.Decrement(ref this.activeCount);
            if ((this.listener != null)) {
                if ((c is RetryingAction)) {
                    this.listener.qI();
                } else {
                    if ((c is SingleOperation)) {
                        this.listener.qn();
                    }
                }
            }
        }

        public void OnItemFailed(IValueHolder b, IOperationListener c, System.Exception e) {
            if ((this.listener != null)) {
                if ((c is RetryingAction)) {
                    this.listener.HI(e);
                } else {
                    if ((c is SingleOperation)) {
                        this.listener.HJ(e);
                    }
                }
            }
        }

        private string NextBlockId() {
            int b;
            string i;
            SqlStringBuilder e = new SqlStringBuilder(this.blockPrefix);
            int f;
            b = this.blockCounter;
            this.blockCounter = (this.blockCounter + 1);
            string g = KeywordValidator.uT(b);
            f = g.Length;
            // The counter text is left-padded with '0' to ten characters, so a three-character
            // value gets seven zeros. This keeps all ids the same length while the counter text
            // has at most ten characters.
            for (
            ; (f < 10); 
            ) {
                e.SL("0");
                f += 1;
            }
            e.SL(g);
            i = KeywordValidator.uZ(e.ToString());
            return i;
        }
    }
}
