/*
 * Serves result pages for a query, first from one initial execution and then from extra jobs that
 * fetch further pages in parallel. SetNextToken queues one job per continuation token. On the
 * first LoadRows, Initialize runs the initial request; if jobs were queued, it creates the runner
 * in m and the buffer in u, stores the buffer in the state store under chunkbuffer and submits
 * every queued job. Job callbacks count completions in C and store failures in Y, which FetchPage
 * rethrows. FetchPage then polls u until rows arrive or all jobs are done, keeping the running row
 * total in P for GetToken.
 */
using System;
using System.Data.Common;
using System.Threading;

namespace Archiving {
    internal partial class ParallelPageProvider : PageProviderBase, global::IPageProvider {
        public override bool FetchPage() {
            // m stays null when no jobs were queued before Initialize, and Close resets it to
            // null; in either case no further pages come.
            if (this.m == null) {
                return false;
            }
            if (this.Y != null) {
                throw this.Y;
            }
            bool allJobsCompleted = false;
            if (this.connection != null) {
                // Example: with f = 50 and a value of 120 from u.K, the log shows [120, 20/2].
                int num = this.u.K();
                int value = num % this.f;
                int value2 = num / this.f;
                this.connection.WriteLog(2, LogEntry.ExecPage, "[Read] prepare read page [{0}, {1}/{2}].)", new object[]
                {
                    num,
                    value,
                    value2
                });
            }
            long num2 = Clock.j();
            while (true) {
                // This polls the buffer until a page arrives or every job has completed. Between
                // empty polls it waits 20 ms. Completion is read before the poll, so pages stored
                // by the last job are still seen.
                bool done = Volatile.Read(ref this.C) == this.R.GetLength();
                this.resultRows = this.u.f(num2);
                if (this.resultRows == null) {
                    if (done) {
                        this.connection.WriteLog(2, LogEntry.SqlTransaction, "All the query job completed. Jobs count [{0}]", new object[]
                        {
                            this.R.GetLength()
                        });
                        allJobsCompleted = true;
                        break;
                    }
                    lock (this.bwe) {
                        WhG.D(this.bwe, 20);
                    }
                }
                if (this.resultRows != null) {
                    // P adds the row count of every page handed out; GetToken formats this total.
                    this.P += this.resultRows.GetLength();
                    break;
                }
            }
            if (this.resultRows != null) {
                return true;
            }
            // m.D() is called only when the loop ended because all jobs were done and the buffer
            // was empty.
            if (allJobsCompleted) {
                this.m.D();
            }
            return false;
        }

        public override string GetToken() {
            return StringUtil.lk(this.P);
        }

        protected internal override ItemList2<IConfigSource> LoadRows() {
            if (this.m == null) {
                this.Initialize();
            }
            return this.resultRows;
        }

        /// <summary>
        /// Each call queues one job that copies the registry's current request with rows@next set
        /// to the token. Initialize submits only jobs queued before it runs; any failure here is
        /// kept in Y and raised by the next FetchPage.
        /// </summary>
        public override void SetNextToken(string token) {
            try {
                IConfigSource request = this.registry.YQ();
                StringUtil.Wz(this.registry.YS(), request, false);
                request.Sl("rows@next", token);
                RetryingExecutor job = new RetryingExecutor(token, request);
                this.AddJob(job);
            } catch (Exception ex) {
                this.Y = ex;
            }
        }

        public void AddJob(RetryingExecutor job) {
            if (this.R == null) {
                this.R = new ItemList2<IJob>();
            }
            this.R.Add(job);
        }

        public override void Close() {
            if (this.m != null) {
                this.m.D();
                this.m = null;
            }
            if (this.u != null) {
                this.u.kp();
                this.u = null;
                this.connection.WriteLog(2, LogEntry.SqlMessage, "Parallel page provider closed.", new object[0]);
            }
        }

        private void Initialize() {
            if (this.lastPageTicks == 0L) {
                this.lastPageTicks = Clock.j();
            }
            IRequestContext document = this.factory.H(this.registry, this.state, this.parameters);
            PageProviderBase.Execute(this.connection, document);
            this.resultRows = document.Tp();
            // Parallel setup happens only when SetNextToken queued at least one job beforehand.
            if (this.R != null) {
                this.f = StringUtil.Nc(this.connection.GetStringSetting("PageBufferSize"), 50);
                // ParallelLevel is read from the connection's string setting; the
                // ContextKey.ParallelLevel int setting, with 2 passed to GetIntSettingOr, is given
                // as the alternative.
                int num = StringUtil.Nc(this.connection.GetStringSetting("ParallelLevel"), this.connection.GetIntSettingOr(ContextKey.ParallelLevel, 2));
                int num2 = 2;
                CacheBase stateStore = (CacheBase)this.registry.oo("statestore");
                QueryBlock queryBlock = this.source.O().I();
                // num2 becomes 1 instead of 2 when the query block's GetColumns().L() is above
                // zero; it is passed as the second argument when the buffer is built.
                if (queryBlock != null && queryBlock.GetColumns().L() > 0) {
                    num2 = 1;
                }
                this.m = new isr(this, num);
                this.u = new iWE<IConfigSource>(this.f, num2, this.connection);
                // The buffer is stored before the loop below submits any job.
                stateStore.gp(ParallelPageProvider.ChunkBufferKey, this.u);
                int num3 = 0;
                while (num3 < this.R.GetLength()) {
                    this.m.D(this.R.GetItem(num3));
                    num3++;
                }
            }
        }

        /// <summary>
        /// Builds the job's plan from this provider's state. A LogException while building is
        /// stored in Y, and the job is still handed to context.ux afterwards.
        /// </summary>
        public void ScheduleJob(IJobContext context) {
            iVq job = new iVq();
            job.R = this.state;
            job.m = this.source;
            job.brb = this.bwd;
            job.d = base.pageMode;
            job.A = this.N;
            job.V = AuthRequestMode.Connect;
            job.bra = this.factory.O();
            try {
                PlanBuilder plan = new PlanBuilder(this.statement, job.m, job.brb, job.d, job.R, job.A, job.V, null);
                job.n = job.bra.t(plan, (BatchCollector)null);
                // The plan gets the shared state store and this provider under the keys statestore
                // and pageprovider.
                job.n.lJ("statestore", this.registry.oo("statestore"));
                job.n.lJ("pageprovider", this);
            } catch (LogException ex) {
                this.Y = ex;
            }
            context.ux(job);
        }

        public void OnJobStarted(IJobContext context) {
        }

        public void OnJobWaiting(IJobContext context) {
        }

        public void OnRowAvailable(IJobContext context, IJob job) {
            if (job is RetryingExecutor) {
                ((RetryingExecutor)job).Configure(this.connection);
            }
        }

        public void OnJobCompleted(IJobContext context, IJob job) {
            this.connection.WriteLog(2, LogEntry.SqlMessage, "Job [{0}] completed.", new object[]
            {
                job.o()
            });
            // Interlocked keeps the count exact when jobs complete on different threads; FetchPage
            // reads it with Volatile.Read and compares it with R's length.
            Interlocked.Increment(ref this.C);
        }

        public void OnJobFailed(IJobContext context, IJob job, Exception ex) {
            // The failure is not raised here; the next FetchPage throws it.
            this.Y = ex;
        }

        public void LogMessage(string msg) {
            this.connection.WriteLog(5, LogEntry.TranceGeneral, msg, new object[0]);
        }

        private static readonly string ChunkBufferKey = "chunkbuffer";
    }
}
