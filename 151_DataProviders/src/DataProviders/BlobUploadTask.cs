/*
 * Runs whole-object uploads and the cleanup delete for an account-level transfer on a WorkerPool.
 * RunItems turns each buffered ContentSource into a BlobPutOperation, and RunCleanup queues one
 * BlobDeleteOperation. Both go through Dispatch, which raises activeCount. The callback methods
 * lower activeCount on completion and forward each event to the listener, if one is set. Events
 * are routed by whether the operation is a RetryingAction or a SingleOperation.
 */
namespace DataProviders {
    using System;

    internal sealed class BlobUploadTask : TransferTask, IDownloadCallback {

        private ConnectionOptions2 options;

        protected internal BlobUploadTask(ConnectionOptions2 a, ConnectionProperties b) : 
                base(b) {
            // The pool size comes from the MaxThreads property, with 5 passed to QR as the
            // fallback.
            int c = KeywordValidator.QR(b.LL("MaxThreads"), 5);
            this.dispatcher = new WorkerPool(this, c);
            this.options = a;
        }

        public override void RunItems() {
            ContentSource a;
            TextEnumerator<ContentSource> b = this.results.GetItemEnumerator();
            try {
                for (
                ; b.MoveNext(); 
                ) {
                    a = b.Current;
                    this.Dispatch(new BlobPutOperation(a, this.options, this.config));
                }
            } finally {
                if ((b != null)) {
                    ((IDisposable)(b)).Dispose();
                }
            }
            // Clearing after dispatch keeps the same buffers from being uploaded again by a later
            // RunItems call.
            this.results.Clear();
        }

        public override void RunCleanup() {
            this.Dispatch(new BlobDeleteOperation(this.options, this.config));
        }

        public void OnBegin(IValueHolder a) {
        }

        public void OnSuspend(IValueHolder a) {
        }

        public void OnIdle(IValueHolder a) {
        }

        public void OnItemStarted(IValueHolder a, IOperationListener b) {
            if ((this.listener != null)) {
                // Uploads are RetryingAction instances and the cleanup delete is a
                // SingleOperation, so the listener receives separate calls for the two phases.
                if ((b is RetryingAction)) {
                    this.listener.Hz();
                } else {
                    if ((b is SingleOperation)) {
                        this.listener.qJ();
                    }
                }
            }
        }

        public void OnItemCompleted(IValueHolder a, IOperationListener b) {
            // Only completion lowers activeCount; OnItemFailed leaves the count as it is.
            System.Threading.Interlocked.Decrement(ref this.activeCount);
            if ((this.listener != null)) {
                if ((b is RetryingAction)) {
                    this.listener.qI();
                } else {
                    if ((b is SingleOperation)) {
                        this.listener.qn();
                    }
                }
            }
        }

        public void OnItemFailed(IValueHolder a, IOperationListener b, System.Exception c) {
            if ((this.listener != null)) {
                if ((b is RetryingAction)) {
                    this.listener.HI(c);
                } else {
                    if ((b is SingleOperation)) {
                        this.listener.HJ(c);
                    }
                }
            }
        }
    }
}
