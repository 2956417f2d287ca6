/*
 * Reads query pages in parallel. SetText turns each continuation token into a job. The first
 * FetchBatch reads the first page directly, then creates a scheduler and a shared page buffer and
 * submits every job collected so far. IsOpen polls the buffer until a page arrives or the number
 * of jobs reported finished through OnWarning equals the job count. Errors caught in SetText or
 * OnOpened, or reported through OnException, are kept and rethrown by IsOpen once jobs have
 * started.
 */
using System;
using System.Threading;

namespace QueryEngine {
    internal class ParallelPageProvider : PageProviderBase, IReaderEvents {
        public static string ChunkBufferKey = "chunkbuffer";
        private int rowCount;
        private int jobMode;
        private int pageBufferSize;
        private Off<IErrorSource> jobs;
        private PageBuffer buffer;
        private Exception error;
        private yXC scheduler;
        private ParameterList parameters;
        private object waitLock = new object();
        /// <summary>
        /// Raised with Interlocked from job callbacks and read with Volatile in IsOpen, where it is
        /// compared with the job count.
        /// </summary>
        private int completedJobs = 0;

        public ParallelPageProvider(OperationBase a, ConnectionBase c, IDocumentNode d, ConnectionParams g, DbCommandRequest m, ParameterList o, object s, int t, int v) :
            base(a, c, d, g, m, s, t) {
            this.rowCount = 0;
            jobMode = v;
            this.parameters = o;
        }

        /// <summary>
        /// Returns false until StartJobs has created a scheduler, which happens only when jobs were
        /// added before the first FetchBatch.
        /// </summary>
        public override bool IsOpen() {
            if (scheduler == null)
                return false;

            if (this.error != null)
                throw this.error;

            bool a = false;

            if (Resolver != null) {
                var c = buffer.GetReadIndex();
                var d = new TextBuilder();
                // Logs the read index split by buffer size: index 120 with a size of 50 is
                // reported as [120, 20/2].
                var g = c % pageBufferSize;
                var m = c / pageBufferSize;
                d.Ys("[Read] prepare read page [").Ys(c).Ys(", ").Ys(g).Ys("/")
                    .Ys(m).Ys("].");
                Resolver.LogErrorText(d.ToString(), 2);
            }

            var o = Clock.F();

            while (true) {
                // Completion is read before fetching so that pages stored by the last job are seen.
                var h = Volatile.Read(ref this.completedJobs) == jobs.S();
                this.ResultPages = buffer.FetchPage(o);

                // With no page ready and every job done the data is finished; otherwise the loop
                // pauses on waitLock through ArrayUtil.B and polls again, leaving only when a page
                // arrives or all jobs complete.
                if (this.ResultPages == null) {
                    if (h) {
                        Resolver.LogErrorText("All the query job completed. Jobs count [" + jobs.S() + "]", 2);
                        a = true;
                        break;
                    }

                    lock (this.waitLock) {
                        ArrayUtil.B(this.waitLock, 20);
                    }
                }

                if (this.ResultPages != null) {
                    this.rowCount += this.ResultPages.S();
                    break;
                }
            }

            if (this.ResultPages == null) {
                if (a) {
                    scheduler.y();
                }

                return false;
            }

            return true;
        }

        public override string GetSourceName() {
            string a = StringHelper.EQ(this.rowCount);
            return a;
        }

        /// <summary>
        /// The first call reads the first page synchronously through StartJobs; later calls return
        /// the page IsOpen last fetched.
        /// </summary>
        protected internal override Off<IEntry> FetchBatch() {
            if (scheduler == null)
                StartJobs();

            return this.ResultPages;
        }

        /// <summary>
        /// Each token becomes a yEG job carrying it as rows@next in an object from Registry.hQ()
        /// filled by StringHelper.SH; an exception is kept in error and surfaces later from IsOpen
        /// instead of here.
        /// </summary>
        public override void SetText(string a) {
            try {
                var c = this.Registry.hQ();
                StringHelper.SH(this.Registry.hP(), c, false);
                c.sh("rows@next", a);
                var d = new yEG(a, c);
                this.AddJob(d);
            } catch (Exception s) {
                this.error = s;
            }
        }

        /// <summary>
        /// Jobs added after StartJobs has run stay in the list but are not submitted, since
        /// submission happens only there.
        /// </summary>
        public void AddJob(yEG a) {
            if (this.jobs == null)
                this.jobs = new Off<IErrorSource>();

            this.jobs.Add(a);
        }

        /// <summary>
        /// Tears down rather than opens: calls the scheduler's y(), closes the buffer and clears
        /// both fields, so a repeated call does nothing and IsOpen then returns false.
        /// </summary>
        public override void Open() {
            if (scheduler != null) {
                scheduler.y();
                scheduler = null;
            }

            if (buffer != null) {
                buffer.Close();
                buffer = null;
                Resolver.LogErrorText("Parallel page provider closed.", 2);
            }
        }

        private void StartJobs() {
            if (LastTick == 0L)
                LastTick = Clock.F();

            var a = Host.CreateReader(Registry, state, Options);
            PageProviderBase.Validate(this.Resolver, a);
            this.ResultPages = a.GetFetched();

            if (this.jobs != null) {
                // Buffer size and parallel level come from connection settings through
                // StringHelper.S, with 50 and the DefaultParallelLevel setting as second
                // arguments.
                this.pageBufferSize = StringHelper.S(this.Resolver.ResolveConnection("PageBufferSize"), 50);
                var c = StringHelper.S(this.Resolver.ResolveConnection("ParallelLevel"), this.Resolver.S(SettingKey.DefaultParallelLevel, 2));
                var d = 2;
                var g = (IEventRegistry)Registry.hb("statestore");
                var m = Source.M().i();

                if (m != null && m.PI().H() > 0) {
                    d = 1;
                }

                this.scheduler = new yXC(this, c);

                this.buffer = new PageBuffer(this.pageBufferSize, d, this.Resolver);
                // The buffer is registered before any job is submitted; OnOpened gives each job
                // handle this same state store.
                g.RegisterEvent(ChunkBufferKey, buffer);

                for (var o = 0; o < this.jobs.S(); o++) {
                    scheduler.L(this.jobs.PQ(o));
                }
            }
        }

        public void OnOpened(IValueBox a) {
            // Collects the provider's state for one job, opens its handle through the request
            // factory and attaches the state store and this provider. A ConnectionException is
            // kept in error, and the context is still stored in the box, possibly without a
            // handle.
            var aa = new JobContext();
            aa.Context = state;
            aa.Query = Source;
            aa.Parameters = this.parameters;
            aa.Flags = pageMode;
            aa.Mode = jobMode;
            aa.Priority = ExecuteKind.Query;
            aa.Connection = Host.GetRequestFactory();

            try {
                var d = new yGq(aa.Query, aa.Parameters, aa.Flags, aa.Context, aa.Mode, aa.Priority, null);
                aa.Handle = aa.Connection.d(d, (ybl)null);
                aa.Handle.NZ("statestore", Registry.hb("statestore"));
                aa.Handle.NZ("pageprovider", this);
            } catch (ConnectionException s) {
                this.error = s;
            }

            a.SetValue(aa);
        }

        public void OnClosed(IValueBox a) {
        }

        public void OnChanged(IValueBox a) {
        }

        public void OnError(IValueBox a, IErrorSource c) {
            if (c is yEG)
                ((yEG)c).G(this.Resolver);
        }

        /// <summary>
        /// Serves as the completion signal: each call is logged and counted atomically, and IsOpen
        /// treats a count equal to the job count as all jobs done.
        /// </summary>
        public void OnWarning(IValueBox a, IErrorSource c) {
            this.Resolver.LogErrorText("Job [" + c.GetMessage() + "] completed.", 2);
            Interlocked.Increment(ref this.completedJobs);
        }

        public void OnException(IValueBox a, IErrorSource c, Exception d) {
            this.error = d;
        }


        internal sealed class JobContext {
            internal object Context;
            internal int Flags;
            internal int Mode;
            internal DbCommandRequest Query;
            internal ExecuteKind Priority;
            internal IDocumentNode Handle;
            internal ExtensionColumnReader Connection;
            internal ParameterList Parameters;
        }
    }
}
