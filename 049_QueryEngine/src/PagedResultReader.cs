/*
 * Reads query results page by page. GetPageResult first initializes from a result source and hands
 * any PageEntry jobs queued by EnqueuePage, or by FetchNextPage from a next-page token, to a
 * WorkerPool that fills a shared PageBuffer. MoveNext polls that buffer, waiting on monitor n
 * between polls. It ends once the OnEnd count F equals the queued job count and no page is
 * pending. Failures from jobs or setup are stored in y and rethrown by the next MoveNext.
 */
namespace QueryEngine
{
	using System;
	using System.Threading;

    internal partial class PagedResultReader : PageReaderBase, ILifecycleListener {
        /// <summary>
        /// Returns false until GetPageResult has created the pool, and after CloseProvider. The log
        /// shows page index i as i % t and i / t. For example, i = 120 with t = 50 logs "[120,
        /// 20/2]".
        /// </summary>
        public override bool MoveNext() {
			if (d == null) {
				return false;
			}
			if (y != null) {
				throw y;
			}
			if (j != null) {
				int i = g.R();
				TextBuilder builder = new TextBuilder();
				int num = i % t;
				int num2 = i / t;
				string val = builder.NV("[Read] prepare read page [").NV(i).NV(", ").NV(num)
					.NV("/")
					.NV(num2)
					.NV("].")
					.ToString();
				j.Tl(val, 2, "EXEC", "Page  ");
			}
			long num3 = Clock.O();
			while (true) {
				// Completion is read before the poll, so pages stored by the last job are seen.
				bool done = Volatile.Read(ref F) == c.CountItems();
				ezh = g.B(num3);
				// With no page and jobs still running, it waits up to 20 on n and polls again. The
				// loop only ends on a page or on completion.
				if (ezh == null) {
					if (done)
					{
						j.Tl("All the query job completed. Jobs count [" + c.CountItems() + "]", 2, "SQL ", "Transc");
						d.Shutdown();
						return false;
					}
					object lockObject = null;
					bool lockTaken = false;
					try {
						Monitor.Enter(lockObject = n, ref lockTaken);
						ckQ.h(n, 20);
					} finally {
						if (lockTaken) {
							Monitor.Exit(lockObject);
						}
					}
				} else {
					break;
				}
			}
			// U is the running total of rows handed out, which GetQueryText formats.
			U += ezh.CountItems();
			return true;
        }
        public override string GetQueryText() {
			return StringUtil.cd(U);
        }

        protected internal override TypedList<ColumnSpec2> GetPageResult() {
			if (d == null) {
				InitializeProvider();
			}
			return ezh;
        }
        /// <summary>
        /// Copies eze's base row, sets "rows@next" to the token and queues it as a job. A failure
        /// is kept in y and thrown by the next MoveNext. InitializeProvider dispatches only the
        /// entries already in c.
        /// </summary>
        public override void FetchNextPage(string nextPageToken) {
			try {
				ColumnSpec2 row = eze.Nx();
				StringUtil.Sj(eze.Nm(), row, false);
				row.HU("rows@next", nextPageToken);
				PageEntry wlResultQueryJob = new PageEntry(nextPageToken, row);
				EnqueuePage(wlResultQueryJob);
			} catch (Exception ex) {
				y = ex;
			}
        }
        /// <summary>
        /// Creates c lazily. Its count is the total that F must reach before MoveNext reports the
        /// end.
        /// </summary>
        public void EnqueuePage(PageEntry entry) {
			if (c == null) {
				c = new TypedList<IPlugin>();
			}
			c.Add(entry);
        }
        /// <summary>
        /// Nulls both d and g, so MoveNext returns false afterwards and a later GetPageResult
        /// initializes again.
        /// </summary>
        public override void CloseProvider() {
			if (d != null) {
				d.Shutdown();
				d = null;
			}
			if (g != null) {
				g.oc();
				g = null;
				j.Tl("Parallel page provider closed.", 2, "SQL ", "Messag");
			}
        }
        private void InitializeProvider() {
			// Records the start time only on the first initialization.
			if (C == 0L) {
				C = Clock.O();
			}
			IResultSource source = JobScheduler.J(eze, ezf, B);
			PageReaderBase.v(j, source);
			ezh = source.GetResults();
			if (c != null) {
				// Reads the buffer size from "PageBufferSize" (default 50) and the worker count
				// from "ParallelLevel", falling back to SettingKey.ParallelLevel or 2. num2 drops
				// from 2 to 1 when the column source reports entries. Without queued jobs, no pool
				// is created and only the first page ezh is served.
				t = StringUtil.Qj(j.Hb("PageBufferSize"), 50);
				int num = StringUtil.Qj(j.Hb("ParallelLevel"), j.GV(SettingKey.ParallelLevel, 2));
				int num2 = 2;
				StateStore stateStore = (StateStore)eze.eG("statestore");
				ColumnSource columnSource = e.k().Z();
				if (columnSource != null && columnSource.wG().C() > 0) {
					num2 = 1;
				}
				d = new WorkerPool(this, num);
				g = new PageBuffer(t, num2, j);
				// Registers the buffer in the state store under Y ("chunkbuffer").
				stateStore.ID(Y, g);
				for (int i = 0; i < c.CountItems(); i++) {
					d.Enqueue(c.GetAt(i));
				}
			}
        }
        /// <summary>
        /// Gives each job its own context and command. The command carries the state store and this
        /// reader as "pageprovider". A setup failure is kept in y, but the context is still
        /// attached to the job.
        /// </summary>
        public void OnOpen(JobHandle job) {
			JobContext context = new JobContext();
			context.v = ezf;
			context.L = e;
			context.e = ezw;
			context.M = ezg;
			context.V = O;
			context.o = AccessMode.Execute;
			context.ezx = JobScheduler.O();
			try {
				CommandRequest request = new CommandRequest(V, context.L, context.e, context.M, context.v, context.V, context.o, null);
				context.B = context.ezx.n(request, (ItemCollection)null);
				context.B.HI("statestore", eze.eG("statestore"));
				context.B.HI("pageprovider", this);
			} catch (SinkException ex) {
				y = ex;
			}
			job.sz(context);
        }
        public void OnClose(JobHandle job) {
        }
        public void OnAbort(JobHandle job) {
        }
        public void OnBegin(JobHandle job, IPlugin plugin) {
			// Only PageEntry jobs get the log sink j.
			if (plugin is PageEntry) {
				((PageEntry)plugin).Fc(j);
			}
        }
        public void OnEnd(JobHandle job, IPlugin plugin) {
			j.Tl("Job [" + plugin.GetIdentifier() + "] completed.", 2, "SQL ", "Messag");
			// The atomic increment pairs with the Volatile.Read in MoveNext, so completion is seen
			// across threads.
			Interlocked.Increment(ref F);
        }
        public void OnFailure(JobHandle job, IPlugin plugin, Exception ex) {
			// Keeps only the latest failure, and MoveNext throws it.
			y = ex;
		}

		internal sealed partial class JobContext {
			public JobContext() {
			}
		}

		static PagedResultReader() {
			Y = "chunkbuffer";
		}
	}
}
