/*
 * Produces query result pages. The first page comes from running the command directly. When
 * continuation tokens were enqueued as jobs beforehand, a PageReader2 runs them at the configured
 * parallel level, and their pages collect in a PageBuffer that is shared through the statestore.
 * FetchPage opens this machinery lazily, TryAdvance polls the buffer until a page arrives or all
 * jobs are done, and ReleaseResources tears it down. Exceptions caught in EnqueueToken and
 * PrepareJob, or reported to OnError, are held in bxn and rethrown by the next TryAdvance.
 */
namespace QueryRewriting
{
    internal partial class ParallelPageProvider : PageProviderBase 
    {
        /// <summary>
        /// Returns true when a new page sits in bufferedRows for FetchPage to hand out. Returns
        /// false when the reader was never opened, or when all jobs completed with nothing left to
        /// read. It keeps polling until one of these holds.
        /// </summary>
        public override bool TryAdvance() 
        {
            object ah = default;
            bool b;
            int k, m, o;
            long q;
            bool y, z;
            if (reader == null) 
            {
                z = false;
            } 
            else 
            {
                // Errors captured outside this call are rethrown here, so a failed job stops
                // iteration on the next advance.
                if (bxn != null) 
                {
                    throw bxn;
                }
                b = false;
                if (base.connection != null) 
                {
                    // This is only for logging: the value from O.j() is split by the page buffer
                    // size a. For example, 120 with a = 50 logs remainder 20 and quotient 2.
                    k = this.O.j();
                    m = k % a;
                    o = k / a;
                    base.connection.VJ(2, LogCategory.ExecPage, "[Read] prepare read page [{0}, {1}/{2}].)", new object[3] { (object)k, (object)m, (object)o});
                }
                // q is taken once and reused for every poll of O.u in this call.
                q = ArrayUtil.h();
                while (true) 
                {
                    // Polls the buffer. A null means no page is ready yet, not that the reading
                    // has finished. Completion is read first, so pages stored by the last job
                    // are still seen.
                    bool done = reader.x() == W.lK();
                    bufferedRows = this.O.u(q);
                    if (bufferedRows == null) 
                    {
                        if (done) 
                        {
                            base.connection.VJ(2, LogCategory.SqlTransaction, "All the query job completed. Jobs count [{0}]", new object[1] { W.lK() });
                            b = true;
                            break;
                        }
                        y = false;
                        try 
                        {
                            // Enter sets y only once the lock on T is held, so the finally block
                            // calls Exit only when the lock was taken. sve.P is called with T and
                            // 20 while the lock is held.
                            System.Threading.Monitor.Enter(ah = T, ref y);
                            sve.P(T, 20);
                        }
                        finally 
                        {
                            if (y) 
                            {
                                System.Threading.Monitor.Exit(ah);
                            }
                        }
                    }
                    if (bufferedRows != null) 
                    {
                        // stateHandle grows by bufferedRows.lK() for each page taken, and
                        // GetNextToken turns this running total into the token string.
                        this.stateHandle += bufferedRows.lK();
                        break;
                    }
                }
                if (bufferedRows == null) 
                {
                    // Reached with a null page only after the loop saw every job reported done,
                    // and then reader.j() is called.
                    if (b) 
                    {
                        reader.j();
                    }
                    z = false;
                } 
                else 
                {
                    z = true;
                }
            }
            return z;
        }

        /// <summary>
        /// The token is the running total kept in stateHandle by TryAdvance, formatted by
        /// StringUtil.Gs.
        /// </summary>
        public override string GetNextToken() 
        {
            string b = StringUtil.Gs(this.stateHandle);
            return b;
        }
        
        /// <summary>
        /// The first call opens the reader and returns the page from the direct run. Later calls
        /// return whatever page TryAdvance last stored in bufferedRows.
        /// </summary>
        protected internal override ValueList<IStringList> FetchPage() 
        {
            ValueList<IStringList> b;
            if (reader == null) 
            {
                this.OpenParallelReader();
            }
            b = bufferedRows;
            return b;
        }

        /// <summary>
        /// Turns a token into a job. A fresh IStringList from context.aa() receives context.af()
        /// through StringUtil.Vf, the token is set as rows@next, and the pair becomes a Qwn added
        /// to W. Exceptions are stored in bxn instead of thrown, so they surface on the next
        /// TryAdvance.
        /// </summary>
        public override void EnqueueToken(string b) 
        {
            try 
            {
                IStringList k = context.aa();
                StringUtil.Vf(context.af(), k, false);
                k.QU("rows@next", b);
                Qwn m = new Qwn(b, k);
                AddJob(m);
            } 
            catch (System.Exception o) 
            {
                bxn = o;
            }
        }

        /// <summary>
        /// W is created on first use. While it stays null, OpenParallelReader skips the parallel
        /// setup, so jobs must be added before the first FetchPage.
        /// </summary>
        public void AddJob(Qwn b) 
        {
            if (W == null) 
            {
                W = new ValueList<Mc>();
            }
            W.Add(b);
        }

        /// <summary>
        /// Each part is released and nulled only if present, so a second call does nothing.
        /// </summary>
        public override void ReleaseResources() 
        {
            if (reader != null) 
            {
                reader.j();
                reader = null;
            }
            if (this.O != null) 
            {
                this.O.nK();
                this.O = null;
                base.connection.VJ(2, LogCategory.SqlMessage, "Parallel page provider closed.", new object[0]);
            }
        }

        private void OpenParallelReader() 
        {
            IRowProvider b;
            int k, m;
            IResultWriter o;
            SourceItem q;
            int y;
            // lastFetchTicks is set only on the first open, while it still holds 0.
            if (lastFetchTicks == 0) 
            {
                lastFetchTicks = ArrayUtil.h();
            }
            b = command.q(context, stateKey, this.parameters);
            PageProviderBase.RunAndThrowOnError(base.connection, b);
            // The direct run always happens and supplies the first page, whether or not jobs were
            // queued.
            bufferedRows = b.ExecuteForResultWithRetry();
            if (W != null) 
            {
                // a is also the divisor used in TryAdvance's log line, with 50 given to
                // StringUtil.nJ as the default.
                a = StringUtil.nJ(base.connection.GetLocalProperty("PageBufferSize"), 50);
                k = StringUtil.nJ(base.connection.GetLocalProperty("ParallelLevel"), base.connection.GetIntProperty(ConnectionFlag.ParallelLevel, 2));
                m = 2;
                o = (IResultWriter)context.HV("statestore");
                q = base.queryDescriptor.k().B();
                // The buffer's second argument is 2, unless the descriptor yields a SourceItem
                // whose RH().j() is positive, in which case it is 1.
                if (q != null && q.RH().j() > 0) 
                {
                    m = 1;
                }
                this.H = new ParallelPageProvider.ParallelPageCallbacks(this, base.connection);
                reader = new PageReader2(this.H, k);                
                this.O = new PageBuffer<IStringList>(a, m, base.connection);
                // The buffer is stored under the key chunkbuffer before any job is handed to the
                // reader. PrepareJob gives each job this same statestore and this provider.
                o.OH(I, this.O);
                // Jobs go to the reader in the order AddJob received them.
                for (y = 0; y < W.lK(); y++) 
                {
                    reader.If(W.RX(y));
                }
            }
        }

        private void PrepareJob(QwM b) 
        {
            QMe k = new QMe();
            k.T = stateKey; 
            k.c = base.queryDescriptor; k.e = bxo; k.j = fetchMode; 
            k.x = this.w; 
            k.w = ExecutionFlags.DIRECT; k.bru = command.A();
            try 
            {
                QueryArgs m = new QueryArgs(pagingOptions, k.c, k.e, k.j, k.T, k.x, k.w, null);
                k.Y = k.bru.r(m, null);
                k.Y.lR("statestore", context.HV("statestore"));
                k.Y.lR("pageprovider", this);
            } 
            catch (CodedException o) 
            {
                bxn = o;
            }
            // IJ is called with the job description even when building its context threw. That
            // error waits in bxn.
            b.IJ(k);
        }

        private void SetPendingError(System.Exception b) 
        {
            bxn = b;
        }

        static ParallelPageProvider() 
        {
            I = "chunkbuffer";
        }

        private sealed partial class ParallelPageCallbacks : SyncEventRecorder 
        {
            public ParallelPageCallbacks(ParallelPageProvider b, DataConnection k) : base(false)
            {
                W = b;
                I = k;
            }

            public override void OnRunStarting(QwM b) 
            {
                W.PrepareJob(b);
            }

            public override void OnRequestSent(QwM b, Mc k) 
            {
                // Only Qwn jobs, as built by EnqueueToken, are handed the connection through Y.
                if (k is Qwn) 
                {
                    ((Qwn)(object)k).Y(I);
                }
            }

            public override void OnRecord(QwM b, Mc k) 
            {
                I.VJ(2, LogCategory.SqlMessage, "Job [{0}] completed.", new object[] { k.Z() });
            }

            public override void OnError(QwM b, Mc k, System.Exception o) 
            {
                // A later error replaces an earlier one still pending, so only the last is
                // rethrown.
                W.SetPendingError(o);
            }

            public override void OnMessage(string b) 
            {
                I.VJ(5, LogCategory.TpjeTrace, b, new object[0]);
            }
        }
    }
}
