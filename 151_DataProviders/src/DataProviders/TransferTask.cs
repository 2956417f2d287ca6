/*
 * Shared base of the upload tasks. It buffers input streams into ContentSource items, optionally
 * deflate-compressed, and hands operations to a WorkerPool. Enqueue reads a whole stream and
 * EnqueueWithLength reads a set number of bytes, each adding one item to results, which subclasses
 * turn into operations in RunItems. Dispatch queues an operation and raises activeCount, which
 * subclasses lower when an item completes. The factory methods return either the account upload
 * task or the chunked task.
 */
namespace DataProviders {
    using System;

    internal abstract class TransferTask {

        /// <summary>
        /// Each subclass constructor sets this; Dispatch depends on it.
        /// </summary>
        protected internal WorkerPool dispatcher;

        protected internal TransferCallbacks listener;

        protected internal ItemList<ContentSource> results = new ItemList<ContentSource>();

        /// <summary>
        /// When true, enqueued streams go through the deflate writer before being buffered.
        /// </summary>
        protected internal bool buffered = false;

        protected internal ConnectionProperties config;

        /// <summary>
        /// Changed only through Interlocked calls, because Dispatch and the pool's completion
        /// callbacks change it independently.
        /// </summary>
        protected internal long activeCount = 0;

        protected internal TransferTask(ConnectionProperties a) {
            config = a;
        }

        public static TransferTask CreateAccountTask(ConnectionOptions2 a, ConnectionProperties b) {
            TransferTask c = new BlobUploadTask(a, b);
            return c;
        }

        public static TransferTask CreateChunkedTask(ColumnDescriptor a, ConnectionProperties b) {
            TransferTask c = new ChunkedUploadTask(a, b);
            return c;
        }

        public void SetListener(TransferCallbacks a) {
            listener = a;
        }

        public abstract void RunItems();

        public abstract void RunCleanup();

        public virtual void Enqueue(ReadableStream a) {
            EnqueueWithLength(a, -1);
        }

        public virtual void EnqueueWithLength(ReadableStream a, int b) {
            // A length of -1 reads to the end of the stream; any other value reads that many
            // bytes.
            if ((b == -1)) {
                results.Add((buffered ? this.ReadCompressed(a) : this.ReadAll(a)));
            } else {
                results.Add((buffered ? ReadCompressedExact(a, b) : this.ReadExact(a, b)));
            }
        }

        private ContentSource ReadAll(ReadableStream a) {
            ContentSource b = null;
            byte[] c = new byte[4096];
            int e;
            try {
                for (
                ; ((e = a.s(c)) != -1); 
                ) {
                    if ((b == null)) {
                        b = new ContentSource();
                    }
                    b.P(c, 0, e);
                }
            } catch (System.Exception f) {
                // Read failures are wrapped in a NotSupportedException2 labelled "CloudClient"
                // with the original exception as the cause.
                throw new NotSupportedException2("CloudClient", KeywordValidator.hJ(f), f);
            }
            ContentSource g = b;
            return g;
        }

        private ContentSource ReadCompressed(ReadableStream a) {
            CompressedBuffer b = new CompressedBuffer(config.Ly());
            DeflateWriter c = new DeflateWriter(b);
            c.m(4);
            c.j(2);
            c.F(b);
            byte[] e = new byte[4096];
            int f;
            try {
                for (
                ; ((f = a.s(e)) != -1); 
                ) {
                    c.i(e, 0, f);
                }
            } catch (System.Exception g) {
                throw new NotSupportedException2("CloudClient", KeywordValidator.hJ(g), g);
            }
            // C(true) and i() run after the last write and before ToBuffer hands over the
            // collected output.
            c.C(true);
            c.i();
            ContentSource h = b.ToBuffer();
            return h;
        }

        private ContentSource ReadExact(ReadableStream a, int b) {
            ContentSource c = new ContentSource(b);
            int e = b;
            byte[] f = new byte[4096];
            int g;
            try {
                for (
                ; (e > 0); 
                ) {
                    // The final partial chunk uses a buffer of exactly the remaining size, so no
                    // more than b bytes are requested in total; for example, b = 5000 asks for
                    // 4096 and then 904.
                    if ((e < 4096)) {
                        f = new byte[e];
                        g = a.s(f);
                        c.P(f, 0, g);
                        e = 0;
                    } else {
                        a.s(f);
                        c.N(f);
                        e -= 4096;
                    }
                }
            } catch (System.Exception h) {
                throw new NotSupportedException2("CloudClient", KeywordValidator.hJ(h), h);
            }
            ContentSource k = c;
            return k;
        }

        private ContentSource ReadCompressedExact(ReadableStream a, int b) {
            CompressedBuffer c = new CompressedBuffer(config.Ly());
            DeflateWriter e = new DeflateWriter(c);
            e.m(4);
            e.j(2);
            e.F(c);
            int f = b;
            byte[] g = new byte[4096];
            int h;
            try {
                for (
                ; (f > 0); 
                ) {
                    // Uses the same chunking as ReadExact, but the bytes go to the deflate writer
                    // instead of straight into a buffer.
                    if ((f < 4096)) {
                        g = new byte[f];
                        h = a.s(g);
                        e.i(g, 0, h);
                        f = 0;
                    } else {
                        a.s(g);
                        e.i(g);
                        f -= 4096;
                    }
                }
            } catch (System.Exception k) {
                throw new NotSupportedException2("CloudClient", KeywordValidator.hJ(k), k);
            }
            e.C(true);
            e.i();
            ContentSource m = c.ToBuffer();
            return m;
        }

        protected internal void Dispatch(IOperationListener a) {
            // Each queued operation adds one to activeCount; the subclasses' OnItemCompleted takes
            // one away.
            dispatcher.K(a);
            System.Threading.Interlocked.Increment(ref this.activeCount);
        }
    }
}
