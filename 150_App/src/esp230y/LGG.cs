/*
 * Fetches result row sets in the background, one job per operation handle. W creates a FetchJob,
 * passes it to the MIG pool and records it in jobs; each job's SH loop sends fetch requests over
 * the shared connection and queues non-empty row sets up to a limit. D hands an operation's queued
 * row sets to the reader one at a time, and C stops that job and removes it. Of the sD callbacks,
 * only p has a body here.
 */
namespace esp230y
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class LGG : sD
    {
        private int fetchSize;
        private int queueSize;
        private Tc log;
        private bool testMode;
        private LZf connection;
        private MIG pool;
        private kI settings;
        /// <summary>
        /// Jobs by operation handle; entries are added in W and removed in C.
        /// </summary>
        private fIh<TOperationHandle, LGG.FetchJob> jobs;

        public LGG(int fetchSize, int queueSize, kI settings, LZf connection)
        {
            this.connection = connection;
            this.settings = settings;
            this.log = this.settings.IA();
            this.fetchSize = fetchSize;
            this.queueSize = queueSize;
            this.jobs = new fIh<TOperationHandle, LGG.FetchJob>();
            int threads = co.N(settings.II("MaxThreads"), 1);
            // If co.hG is false for either test-file setting, fetching drops to one thread and a
            // queue of one row set, and testMode makes C stop jobs without sending a close
            // request.
            if (co.hG(settings.II("HTTPTestFile")) == false || co.hG(settings.II("GenerateHTTPTestFile")) == false)
            {
                threads = 1;
                this.queueSize = 1;
                this.testMode = true;
            }

            this.pool = new MIG(this, threads);
        }

        public void W(TOperationHandle operation)
        {
            LGG.FetchJob job = new LGG.FetchJob(this.fetchSize, this.queueSize, operation, this.connection, this);
            this.pool.E(job);
            this.jobs.s(operation, job);
        }

        public TRowSet D(TOperationHandle operation)
        {
            LGG.FetchJob job;
            TRowSet rows;
            // An unknown or already closed handle yields null, which LGV.If treats as the end of
            // data.
            if (this.jobs.ContainsKey(operation) == false)
            {
                rows = null;
            }
            else
            {
                job = this.jobs.E(operation);
                // Waits inside N until the job has queued a row set or finished; a failed job
                // surfaces here as InvalidOperationException.
                rows = job.N();
            }

            return rows;
        }

        public void C(TOperationHandle operation)
        {
            LGG.FetchJob job;
            if (this.jobs.ContainsKey(operation))
            {
                job = this.jobs.E(operation);
                // In test mode only the stop flag is set; otherwise T also sends a Thrift close
                // request for the operation.
                if (this.testMode)
                {
                    job.P();
                }
                else
                {
                    job.T();
                }

                this.jobs.R(operation);
            }

            // pool.V is called even when no job matched the handle.
            if (this.pool != null)
            {
                this.pool.V();
            }
        }

        public void SJ(MaU worker)
        {
        }

        public void Sf(MaU worker)
        {
        }

        public void Sq(MaU worker)
        {
        }

        public void Sq(MaU worker, sM job)
        {
        }

        public void SH(MaU worker, sM job)
        {
        }

        /// <summary>
        /// A job failure is only logged here. The job keeps the error and its finally block marks it
        /// finished, so the reader gets the error after the queued row sets.
        /// </summary>
        public void p(MaU worker, sM job, System.Exception error)
        {
            // The cast assumes every job reported here is a FetchJob.
            TOperationHandle operation = ((LGG.FetchJob)job).i();
            int level = 3;
            string category = "Thrift";
            string format = "Executing operation {0} failed. Exception: {1}.";
            string[] args = new string[2];
            args[0] = operation.ToString();
            args[1] = co.xw(error);
            this.Log(level, category, co.Rg(format, args));
        }

        private void Log(int level, string category, string message)
        {
            // Messages are dropped when the settings supplied no log.
            if (this.log != null)
            {
                this.log.f(level, EY.n.W(category), message);
            }
        }

        /// <summary>
        /// Counts rows from the value list of the first column, picked by whichever of the eight
        /// typed fields is set (0 when none is); with no columns it sums (int)Q() over F(), then
        /// (int)F() over k(), and finally falls back to the size of W(). Example: a first column
        /// with stringVal holding 500 values gives 500. FetchNext treats 0 as end of data.
        /// </summary>
        private int CountRows(TRowSet rows)
        {
            TColumn first;
            int total, index;
            if (rows.j() != null && rows.j().Count > 0)
            {
                first = rows.j()[0];
                if (first.__isset.stringVal)
                {
                    return first.E().L().Count;
                }

                if (first.__isset.binaryVal)
                {
                    return first.D().y().Count;
                }

                if (first.__isset.boolVal)
                {
                    return first.y().Q().Count;
                }

                if (first.__isset.byteVal)
                {
                    return first.B().E().Count;
                }

                if (first.__isset.doubleVal)
                {
                    return first.W().y().Count;
                }

                if (first.__isset.i16Val)
                {
                    return first.V().a().Count;
                }

                if (first.__isset.i32Val)
                {
                    return first.G().E().Count;
                }

                if (first.__isset.i64Val)
                {
                    return first.T().h().Count;
                }

                return 0;
            }

            if (rows.F() != null && rows.F().Count > 0)
            {
                total = 0;
                index = 0;
                while (index < rows.F().Count)
                {
                    total += (int)rows.F()[index].Q();
                    index++;
                }

                return total;
            }

            if (rows.k() != null && rows.k().Count > 0)
            {
                total = 0;
                index = 0;
                while (index < rows.k().Count)
                {
                    total += (int)rows.k()[index].F();
                    index++;
                }

                return total;
            }

            return rows.W() == null ? 0 : rows.W().Count;
        }

        /// <summary>
        /// Producer and consumer of one operation's row sets: SH on a pool worker fetches into
        /// queue, N on the reader's thread takes from it, and both hold sync while touching the
        /// queue.
        /// </summary>
        private sealed class FetchJob : sM
        {
            private int fetchSize;
            /// <summary>
            /// The producer pauses while this many row sets are waiting; this is 1 in test mode.
            /// </summary>
            private int maxQueued;
            /// <summary>
            /// Set by T or P and checked at the top of each SH pass, so a fetch already running
            /// still completes and its row set is still queued.
            /// </summary>
            private bool stopped = false;
            private bool finished = false;
            private System.Exception error;
            private TOperationHandle operation;
            private LZf connection;
            private Queue<TRowSet> queue;
            private LGG owner;
            private object sync = new object();

            public FetchJob(int fetchSize, int maxQueued, TOperationHandle operation, LZf connection, LGG owner)
            {
                this.fetchSize = fetchSize;
                this.maxQueued = maxQueued;
                this.operation = operation;
                this.connection = connection;
                this.queue = new Queue<TRowSet>();
                this.owner = owner;
            }

            public TRowSet N()
            {
                TRowSet rows = null;
                while (true)
                {
                    lock (this.sync)
                    {
                        if (this.queue.Count > 0)
                        {
                            rows = this.queue.Dequeue();
                            break;
                        }
                        else if (this.finished)
                        {
                            if (this.error != null)
                            {
                                throw new InvalidOperationException("Fetching results failed.", this.error);
                            }

                            // A finished job with no error returns null, which ends reading.
                            break;
                        }
                        else
                        {
                            co.Rc(this.sync, 20);
                        }
                    }
                }

                TRowSet result = rows;
                return result;
            }

            public TOperationHandle i()
            {
                TOperationHandle handle = this.operation;
                return handle;
            }

            public void T()
            {
                this.stopped = true;
                this.CloseOperation(this.operation);
            }

            public void P()
            {
                this.stopped = true;
            }

            public string t()
            {
                string format = "Job-{0}";
                string name;
                string[] args = new string[1];
                args[0] = this.operation.ToString();
                name = co.Rg(format, args);
                return name;
            }

            public void SH(MaU worker)
            {
                try
                {
                    while (true)
                    {
                        lock (this.sync)
                        {
                            if (this.stopped)
                            {
                                break;
                            }

                            // Back-pressure: with maxQueued 3 and three row sets waiting, no
                            // request is sent until N removes one.
                            if (this.queue.Count >= this.maxQueued)
                            {
                                co.Rc(this.sync, 20);
                                continue;
                            }

                            // The fetch runs while sync is held, so N cannot dequeue until the
                            // round trip has finished.
                            TRowSet rows = this.FetchNext();
                            if (rows == null)
                            {
                                // A null or empty row set from FetchNext ends the job normally.
                                this.finished = true;
                                break;
                            }

                            this.queue.Enqueue(rows);
                        }
                    }
                }
                catch (System.Exception error)
                {
                    // The error is kept for N to rethrow, then rethrown to whoever called SH.
                    this.error = error;
                    throw;
                }
                finally
                {
                    this.finished = true;
                }
            }

            private void CloseOperation(TOperationHandle handle)
            {
                object connectionLock;
                // Does nothing without a handle or connection; send failures are logged at level 3
                // and not rethrown.
                if (handle != null && this.connection != null)
                {
                    // The request is sent while holding the lock object from connection.up(), the
                    // same object FetchNext locks, so the two never send at once.
                    connectionLock = this.connection.up();
                    lock (connectionLock)
                    {
                        try
                        {
                            this.connection.ux().rH(new TCloseOperationReq(handle));
                        }
                        catch (System.Exception error)
                        {
                            LGG target = this.owner;
                            int level = 3;
                            string category = "Thrift";
                            string format = "Close operation {0} failed. Exception: {1}.";
                            string[] args = new string[2];
                            args[0] = handle.ToString();
                            args[1] = co.xw(error);
                            target.Log(level, category, co.Rg(format, args));
                        }
                    }
                }
            }

            private TRowSet FetchNext()
            {
                TFetchResultsResp response = null;
                object connectionLock = this.connection.up();
                // Requests up to fetchSize rows, passing the default LUq value as the second
                // argument.
                TFetchResultsReq request = new TFetchResultsReq(this.operation, default(LUq), (long)this.fetchSize);
                lock (connectionLock)
                {
                    response = this.connection.ux().rl(request);
                }

                TRowSet rows = response.s();
                TRowSet result;
                // Null and zero-row results both become null, the end-of-data signal for SH.
                if (rows == null || this.owner.CountRows(rows) == 0)
                {
                    result = null;
                }
                else
                {
                    result = rows;
                }

                return result;
            }
        }
    }
}
