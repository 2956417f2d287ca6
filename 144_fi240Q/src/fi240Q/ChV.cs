/*
 * Fetches result pages in the background. For each operation handle, n() queues a GQ job on an OGA
 * worker pool. The job keeps sending TFetchResultsReq calls for fetchSize rows under the session
 * lock and buffers up to queueSize non-empty row sets. A reader calls j() for the next page, which
 * waits until a page arrives or the job has finished. The pool reports job failures through H,
 * which logs the error and keeps it for L(); v() stops a job and removes it from the map.
 */
namespace fi240Q {
    using System.Collections.Generic;

    internal class ChV : hZ {
        private int fetchSize;
        private int queueSize;
        private tj logger;
        private ChQ session;
        private OGA jobQueue;
        private RI connection;
        private FMP<TOperationHandle, ChV.GQ> jobs;
        private System.Exception lastError;

        /// <summary> Constructor for the ThriftLink object </summary>
        /// <param name="fetchSize"></param>
        /// <param name="queueSize"></param>
        /// <param name="connection"></param>
        /// <param name="session"></param>
        public ChV(int fetchSize, int queueSize, RI connection, ChQ session) {
            this.session = session;
            this.connection = connection;
            this.logger = this.connection.dW();
            this.fetchSize = fetchSize;
            this.queueSize = queueSize;
            this.jobs = new FMP<TOperationHandle, ChV.GQ>();
            // Thread count comes from MaxThreads through jF.oX, with 1 as the fallback.
            int threads = jF.oX(connection.dJ("MaxThreads"), 1);
            bool noTestFile = jF.oI(connection.dJ("HTTPTestFile")) && jF.oI(connection.dJ("GenerateHTTPTestFile"));
            // In test-file mode, fetching drops to one thread and one buffered page.
            if (!noTestFile) {
                threads = 1;
                this.queueSize = 1;
            }

            // The pool gets this link as its listener, which is how job failures reach H.
            this.jobQueue = new OGA(this, threads);
        }

        /// <summary>
        /// Creates the job and queues it at once, then records it under its handle so that j and v
        /// can find it.
        /// </summary>
        public void n(TOperationHandle handle) {
            ChV.GQ job = new ChV.GQ(this.fetchSize, this.queueSize, handle, this.session, this);
            this.jobQueue.F(job);
            this.jobs.T(handle, job);
        }

        /// <summary> Return the next row set </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public TRowSet j(TOperationHandle handle) {
            ChV.GQ job;
            TRowSet rowSet;
            bool known = this.jobs.ContainsKey(handle);
            if (!known) {
                // An unknown or already cancelled handle gets null immediately, which WK reads as
                // the end of data.
                rowSet = null;
            } else {
                job = this.jobs.u(handle);
                // Blocks in GQ.g until a page is queued or the job is finished; null then means no
                // more pages.
                rowSet = job.g();
            }

            return rowSet;
        }

        /// <summary> Cancel the result set download job </summary>
        /// <param name="handle"></param>
        public void v(TOperationHandle handle) {
            ChV.GQ job;
            bool unknown = !this.jobs.ContainsKey(handle);
            if (!unknown) {
                job = this.jobs.u(handle);
                // The job sees the stop flag at the top of its next loop pass; a fetch already in
                // progress still completes.
                job.h();
                this.jobs.e(handle);
            }

            unknown = this.jobQueue == null;
            if (!unknown) {
                // jobQueue.m() is called even when the handle was not known.
                this.jobQueue.m();
            }
        }
        public void MU(OhP worker) {
        }
        public void Mf(OhP worker) {
        }
        public void MX(OhP worker) {
        }
        public void MX(OhP worker, CB job) {
        }
        public void Mb(OhP worker, CB job) {
        }
        /// <summary>
        /// Logs the failed job's handle and error at level 3, then keeps the error for L(); a later
        /// failure overwrites an earlier one.
        /// </summary>
        public void H(OhP worker, CB job, System.Exception error) {
            TOperationHandle handle = ((ChV.GQ) job).n();
            string[] args = new string[2];
            args[0] = handle.ToString();
            args[1] = jF.na(error);
            this.Log(3, "Thrift", jF.@do("Executing operation {0} failed. Exception: {1}.", args));
            this.lastError = error;
        }

        /// <summary> Return the exception of the thrift link job </summary>
        /// <returns></returns>
        public System.Exception L() {
            // Stays set until a later failure overwrites it; nothing here clears it.
            System.Exception error = this.lastError;
            return error;
        }

        /// <summary>
        /// Prefixes the message with the category and writes it under dW.WJ; nothing is logged when
        /// there is no logger.
        /// </summary>
        private void Log(int level, string category, string message) {
            bool noLogger = this.logger == null;
            if (!noLogger) {
                this.logger.f(level, dW.WJ, category + " " + message, new object[0]);
            }
        }

        /// <summary>
        /// Row count used to decide whether a fetched page is empty. It follows ChF.F's rule for a
        /// row set with columns. A row set without columns instead sums p() over the x() entries,
        /// or else ib() over the n() entries, before falling back to the count of j(). Each summand
        /// is cast to int.
        /// </summary>
        private int CountRows(TRowSet rowSet) {
            int total, index, count;
            bool noColumns = rowSet.u() == null || !(rowSet.u().Count > 0);
            if (!noColumns) {
                TColumn first = rowSet.u()[0];
                if (first.__isset.stringVal) {
                    count = first.j().D().Count;
                } else if (first.__isset.binaryVal) {
                    count = first.e().iU().Count;
                } else if (first.__isset.boolVal) {
                    count = first.F().I().Count;
                } else if (first.__isset.byteVal) {
                    count = first.s().D().Count;
                } else if (first.__isset.doubleVal) {
                    count = first.n().D().Count;
                } else if (first.__isset.i16Val) {
                    count = first.h().T().Count;
                } else if (first.__isset.i32Val) {
                    count = first.w().A().Count;
                } else if (first.__isset.i64Val) {
                    count = first.m().r().Count;
                } else {
                    count = 0;
                }
            } else {
                bool noBatches = rowSet.x() == null || !(rowSet.x().Count > 0);
                if (!noBatches) {
                    total = 0;
                    index = 0;
                    while (index < rowSet.x().Count) {
                        total += (int) rowSet.x()[index].p();
                        ++index;
                    }

                    count = total;
                } else {
                    bool noLinks = rowSet.n() == null || !(rowSet.n().Count > 0);
                    if (!noLinks) {
                        total = 0;
                        index = 0;
                        while (index < rowSet.n().Count) {
                            total += (int) rowSet.n()[index].ib();
                            ++index;
                        }

                        count = total;
                    } else {
                        count = rowSet.j() == null ? 0 : rowSet.j().Count;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// One fetch job per handle: Mb is the producer on a worker thread and g the consumer, both
        /// guarded by sync, and finished tells the consumer that no more pages will come.
        /// </summary>
        private sealed class GQ : CB {
            private int fetchSize;
            private int maxQueued;
            private bool stopped;
            private bool finished;
            private TOperationHandle handle;
            private ChQ session;
            private Queue<TRowSet> rowSets;
            private ChV owner;
            private object sync = new object();
            /// <summary> Constructor for the ThriftCallback object </summary>
            /// <param name="fetchSize"></param>
            /// <param name="maxQueued"></param>
            /// <param name="handle"></param>
            /// <param name="session"></param>
            /// <param name="owner"></param>
            public GQ(int fetchSize, int maxQueued, TOperationHandle handle, ChQ session, ChV owner) {
                this.fetchSize = fetchSize;
                this.maxQueued = maxQueued;
                this.handle = handle;
                this.session = session;
                this.rowSets = new Queue<TRowSet>();
                this.owner = owner;
            }

            /// <summary> Return the next row </summary>
            /// <returns></returns>
            public TRowSet g() {
                // Polls under sync, with jF.dH(sync, 20) between checks. Pages already queued are
                // still handed out after the job finishes; null comes only once the queue is empty
                // and finished is set.
                TRowSet rowSet = null;

                while (true) {
                    lock (this.sync) {
                        bool hasRowSet = this.rowSets.Count > 0;
                        if (!hasRowSet) {
                            bool done = this.finished;
                            if (!done) {
                                jF.dH(this.sync, 20);
                            } else {
                                break;
                            }
                        } else {
                            rowSet = this.rowSets.Dequeue();
                            break;
                        }
                    }
                }

                TRowSet result = rowSet;
                return result;
            }

            /// <summary> Return the operation handle </summary>
            /// <returns></returns>
            public TOperationHandle n() {
                TOperationHandle result = this.handle;
                return result;
            }

            /// <summary> Set the stop flag for the thrift link job </summary>
            public void h() {
                // Only sets the flag; the producer loop reads it under sync.
                this.stopped = true;
            }

            /// <summary> Return the job name </summary>
            /// <returns></returns>
            public string i() {
                string format = "Job-{0}";
                string name;
                string[] args = new string[1];
                args[0] = this.handle.ToString();
                name = jF.@do(format, args);
                return name;
            }
            /// <summary>
            /// Producer loop: while not stopped, it waits when maxQueued pages are buffered and
            /// otherwise fetches one page and queues it. A null page, a stop request or an
            /// exception ends the loop. The finally block sets finished in every case, so g does
            /// not wait forever after a failure.
            /// </summary>
            public void Mb(OhP worker) {
                try {
                    while (true) {
                        lock (this.sync) {
                            bool stop = this.stopped;
                            if (!stop) {
                                bool hasRoom = this.rowSets.Count < this.maxQueued;
                                if (!hasRoom) {
                                    jF.dH(this.sync, 20);
                                    // After waiting, continue re-enters the loop and takes the
                                    // lock anew before checking for room again.
                                    continue;
                                }

                                // The fetch runs while sync is held, so g cannot take a page until
                                // the call returns.
                                TRowSet rowSet = this.FetchNext();
                                bool noRows = rowSet == null;
                                if (!noRows) {
                                    this.rowSets.Enqueue(rowSet);
                                    continue;
                                }

                                // An empty fetch means the server has no more rows for this
                                // handle.
                                this.finished = true;
                                break;
                            } else {
                                break;
                            }
                        }
                    }
                }
                finally {
                    this.finished = true;
                }
            }

            private TRowSet FetchNext() {
                TFetchResultsResp response = null;
                // Fetches take the session's iR() lock, so that Thrift calls on the shared session
                // do not interleave.
                object sessionLock = this.session.iR();
                TFetchResultsReq request = new TFetchResultsReq(this.handle, CFC.CP, this.fetchSize);
                lock (sessionLock) {
                    response = this.session.iV().aX(request);
                }

                TRowSet rowSet = response.g();
                // A null row set, or one whose CountRows is 0, becomes null, which the producer
                // loop reads as the end of data.
                bool hasRows = rowSet != null && this.owner.CountRows(rowSet) != 0;
                TRowSet result;
                if (!hasRows) {
                    result = null;
                } else {
                    result = rowSet;
                }

                return result;
            }
        }
    }
}
