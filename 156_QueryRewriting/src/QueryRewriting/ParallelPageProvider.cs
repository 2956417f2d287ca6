using System;
using System.Threading;

namespace QueryRewriting
{
	internal partial class ParallelPageProvider
		: ResultSetProvider, IEventSink
	{
		/// <summary>
		/// The store name is shared by every instance; StartJobs registers each page provider under
		/// it in the "statestore" registry.
		/// </summary>
		static ParallelPageProvider()
		{
			BufferStoreName = "chunkbuffer";
		}

		/// <summary>
		/// Blocks until a page arrives or every queued job has reported completion. An error saved
		/// by a job or by MarkItem is rethrown here on the reader's thread.
		/// </summary>
		public override bool HasRows()
		{
			bool result;
			if (pageBuffer == null)
			{
				result = false;
			}
			else
			{
				if (lastError != null)
				{
					throw lastError;
				}
				bool flag = false;
				if (logger != null)
				{
					// Logs the raw page number together with its remainder and quotient by the
					// page buffer size D; for example, page 123 with D = 50 logs as [123, 23/2].
					int num = pageProvider.U();
					int num2 = num % D;
					int num3 = num / D;
					logger.LogMessage(2, LogCategory.ExecPage, "[Read] prepare read page [{0}, {1}/{2}].)", new object[]
					{
						num,
						num2,
						num3
					});
				}
				long tid = ArrayCopier.E();
				while (true)
				{
					// A null page means none is ready yet. The loop then either ends because all
					// jobs are done or waits briefly on X before polling again.
					// completedJobs is raised by OnStop on worker threads; it is read before the
					// poll, so pages stored by the last job are still seen.
					bool done = Volatile.Read(ref completedJobs) == cursor.ra();
					base.results = pageProvider.Lx(tid);
					if (base.results == null)
					{
						if (done)
						{
							logger.LogMessage(2, LogCategory.SqlTranscript, "All the query job completed. Jobs count [{0}]", new object[]
							{
								cursor.ra()
							});
							flag = true;
							break;
						}
						bool flag2 = false;
						object lockObject = null;
						try
						{
							Monitor.Enter(lockObject = X, ref flag2);
							// This call runs while holding the lock on X and is given 20, so an
							// empty poll pauses before the next try instead of spinning.
							FbQ.U(X, 20);
						}
						finally
						{
							if (flag2)
							{
								Monitor.Exit(lockObject);
							}
						}
					}
					if (base.results != null)
					{
						rowCount += base.results.ra();
						break;
					}
				}
				if (base.results == null)
				{
					// The buffer is closed only when the jobs finished, not when a page is merely
					// late.
					if (flag)
					{
						pageBuffer.c();
					}
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		public override string GetSql()
		{
			return StringUtil2.CS(rowCount);
		}

		/// <summary>
		/// The jobs start lazily on the first call; after that it returns the page most recently
		/// fetched by HasRows.
		/// </summary>
		protected internal override ResultList<ResultRow> BuildResults()
		{
			if (pageBuffer == null)
			{
				StartJobs();
			}
			return base.results;
		}

		/// <summary>
		/// Each next link becomes its own job, carrying a copy of the registry row with "rows@next"
		/// set. An exception here is stored and surfaced by the next HasRows.
		/// </summary>
		public override void MarkItem(string nextLink)
		{
			try
			{
				ResultRow row = registry.ex();
				StringUtil2.BA(registry.eh(), row, false);
				row.sf("rows@next", nextLink);
				RetryingExecutor job = new RetryingExecutor(nextLink, row);
				EnqueueJob(job);
			}
			catch (Exception error)
			{
				lastError = error;
			}
		}

		public void EnqueueJob(RetryingExecutor job)
		{
			if (cursor == null)
			{
				cursor = new ResultList<IErrorSink>();
			}
			cursor.Add(job);
		}

		/// <summary>
		/// Closes the buffer before the provider, and nulls both so a second call does nothing.
		/// </summary>
		public override void Execute()
		{
			if (pageBuffer != null)
			{
				pageBuffer.c();
				pageBuffer = null;
			}
			if (pageProvider != null)
			{
				pageProvider.uz();
				pageProvider = null;
				logger.LogMessage(2, LogCategory.SqlMessage, "Parallel page provider closed.", new object[0]);
			}
		}

		private void StartJobs()
		{
			if (base.startTicks == 0L)
			{
				base.startTicks = ArrayCopier.E();
			}
			// The first result set comes from the operation itself. Parallel pages are used only
			// if jobs were queued through EnqueueJob.
			OperationBase operation = settings.p(registry, state, parameters);
			ResultSetProvider.p(logger, operation);
			base.results = operation.Qz();
			if (cursor != null)
			{
				// The buffer size defaults to 50. The parallel level falls back to the
				// ParallelLevel option and then to 2.
				D = StringUtil2.uB(logger.GetSettingString("PageBufferSize"), 50);
				int size = StringUtil2.uB(logger.GetSettingString("ParallelLevel"), logger.GetIntOptionOr(OptionKey.ParallelLevel, 2));
				int num = 2;
				IHandlerRegistry handlerRegistry = (IHandlerRegistry)registry.Bn("statestore");
				ColumnSetNode node = procedure.q().l();
				// A non-empty column set node drops the provider's second argument from 2 to 1.
				if (node != null && node.Lg().l() > 0)
				{
					num = 1;
				}
				pageBuffer = new Qcw(this, size);
				pageProvider = new QQj<ResultRow>(D, num, logger);
				handlerRegistry.SetHandler(BufferStoreName, pageProvider);
				int index = 0;
				while (index < cursor.ra())
				{
					// Jobs are handed to the buffer in the order they were queued.
					pageBuffer.W(cursor.LB(index));
					index++;
				}
			}
		}

		/// <summary>
		/// Builds each worker's state and exposes the shared state store and this provider under
		/// fixed names. A LogException is stored for HasRows, and the holder still gets the object.
		/// </summary>
		public void OnOpen(IObjectHolder holder)
		{
			QKY qKY = new QKY();
			qKY.E = this.state;
			qKY.D = this.procedure;
			qKY.bry = this.startTicks;
			qKY.T = this.mode;
			qKY.u = this.s;
			qKY.brv = ActionKind.Query;
			qKY.brx = this.settings.O();
			try
			{
				ScriptRequest runner = new ScriptRequest(this.options, qKY.D, qKY.bry, qKY.T, qKY.E, qKY.u, qKY.brv, null);
				qKY.brw = qKY.brx.R(runner, null);
				qKY.brw.sj("statestore", this.registry.Bn("statestore"));
				qKY.brw.sj("pageprovider", this);
			}
			catch (LogException error)
			{
				this.lastError = error;
			}
			holder.SetObject(qKY);
		}

		public void OnClose(IObjectHolder holder)
		{
		}

		public void OnFlush(IObjectHolder holder)
		{
		}

		public void OnStart(IObjectHolder holder, IErrorSink job)
		{
			if (job is RetryingExecutor)
			{
				((RetryingExecutor)job).Initialize(logger);
			}
		}

		public void OnStop(IObjectHolder holder, IErrorSink job)
		{
			this.logger.LogMessage(2, LogCategory.SqlMessage, "Job [{0}] completed.", new object[]
			{
				job.GetName()
			});
			// Interlocked is needed because jobs finish on several threads while HasRows reads the
			// count.
			Interlocked.Increment(ref completedJobs);
		}

		public void OnError(IObjectHolder holder, IErrorSink job, Exception error)
		{
			lastError = error;
		}

		public void OnMessage(string message)
		{
			logger.LogMessage(5, LogCategory.TpjeTrace, message, new object[0]);
		}
	}
}
