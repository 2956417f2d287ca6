/*
 * Wraps an IRequestContext and re-runs its Run or RunForResult when they throw LogException,
 * sorting each error through HandleError and pacing retries through ShouldRetry. The attempt
 * count, wait time, reprepare count and error list persist across calls. A success resets the
 * counters, restores the configured wait and clears the errors, while a failure leaves them in
 * place for GetErrors. The wait time and retry limit come from the connection's settings, then
 * from the connector defaults, then fall back to 2000 and 4.
 */
namespace Archiving
{
	internal class RetryPolicy : IRequestContext
	{
		private DbConnection2 connection;
		private int attemptCount;
		private int waitTime;
		private int maxRetries;
		private int reprepareCount;
		protected internal IRequestContext inner;
		private ItemList2<LogException> errors;

		public RetryPolicy(DbConnection2 s, IRequestContext con)
			: this(s, con, GetWaitTime(s), GetMaxRetries(s))
		{
		}

		public RetryPolicy(DbConnection2 s, IRequestContext con, int waitTime, int maxRetries)
		{
			this.connection = s;
			this.inner = con;
			this.errors = new ItemList2<LogException>();
			this.attemptCount = 0;
			this.waitTime = waitTime;
			this.maxRetries = maxRetries;
			this.reprepareCount = 0;
		}

		/// <summary>
		/// ShouldRetry calls this for every pause, so overriding it changes all waiting done by the
		/// policy.
		/// </summary>
		protected internal virtual void Wait(int delay)
		{
			System.Threading.Thread.Sleep(delay);
		}

		/// <summary>
		/// Only an EvdeFenConnection yields a retry state, found through RetryingConnection; any
		/// other connection gives null, and a network error then restarts nothing.
		/// </summary>
		protected internal virtual IRetryState GetRetryState()
		{
			IRetryState retryState;
			bool flag = this.connection is EvdeFenConnection;
			if (!flag)
			{
				retryState = null;
			}
			else
			{
				retryState = RetryingConnection.FindInstance((EvdeFenConnection)this.connection);
			}
			return retryState;
		}

		/// <summary>
		/// Returns the error to retry with, returns null to go round again without waiting or
		/// counting an attempt, or throws to stop. A detailed error passes through unchanged. A
		/// filtered network error first restarts the retry state. The first filtered error re-runs
		/// the inner context only when allowReprepare is set, and returns null. The second filtered
		/// error throws, wrapped by AsValueDetail only for a network error when allowReprepare is
		/// false. An error that is neither filtered nor carries a detailed exception is rethrown.
		/// </summary>
		private LogException HandleError(LogException error, bool allowReprepare)
		{
			bool isDetailed = ExceptionFactory.IsDetailedException(error);
			LogException result;
			if (isDetailed)
			{
				result = error;
			}
			else
			{
				LogException filtered = ExceptionFactory.GetFilteredException(error);
				bool flag = ExceptionFactory.IsNetworkException(filtered);
				bool flag2 = !flag;
				if (!flag2)
				{
					IRetryState retryState = this.GetRetryState();
					bool flag3 = retryState != null;
					if (flag3)
					{
						retryState.Restart();
					}
				}
				bool flag4 = filtered != null;
				if (flag4)
				{
					bool flag5 = !allowReprepare || this.reprepareCount >= 1;
					if (!flag5)
					{
						this.RunInner();
					}
					this.reprepareCount++;
					bool flag6 = this.reprepareCount >= 2;
					if (!flag6)
					{
						result = null;
					}
					else
					{
						bool flag7 = !flag || allowReprepare;
						if (!flag7)
						{
							throw ExceptionFactory.AsValueDetail(error);
						}
						throw error;
					}
				}
				else
				{
					LogException detailed = ExceptionFactory.GetDetailedException(error);
					bool flag8 = detailed != null;
					if (!flag8)
					{
						throw error;
					}
					result = detailed;
				}
			}
			return result;
		}

		/// <summary>
		/// A positive detail code replaces maxRetries, and a success does not reset it. At the
		/// limit, the error is recorded and false is returned. Otherwise a positive subcode becomes
		/// the wait, and after the pause a negative subcode doubles the wait for next time, for
		/// example 2000, then 4000, then 8000.
		/// </summary>
		private bool ShouldRetry(LogException error)
		{
			int num = ExceptionFactory.GetDetailCode(error);
			bool flag = num > 0;
			if (flag)
			{
				this.maxRetries = num;
			}
			bool flag2 = this.attemptCount >= this.maxRetries;
			bool result;
			if (flag2)
			{
				this.errors.Add(error);
				result = false;
			}
			else
			{
				int num3 = ExceptionFactory.GetDetailSubcode(error);
				bool flag3 = num3 > 0;
				if (flag3)
				{
					this.waitTime = num3;
				}
				this.Wait(this.waitTime);
				bool flag4 = num3 < 0;
				if (flag4)
				{
					this.waitTime *= 2;
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Each accepted retry is counted and recorded by RecordRetry before the next pass. With
		/// maxRetries 4 and constant failure, the inner Run executes 5 times, 5 errors are kept,
		/// and the method returns without throwing. The failure is then visible only through
		/// GetErrors, unless HandleError throws.
		/// </summary>
		public void Run()
		{
			bool flag = false;
			while (!this.IsExhausted())
			{
				LogException error = null;
				try
				{
					this.inner.Run();
					flag = true;
					this.attemptCount = 0;
					this.waitTime = RetryPolicy.GetWaitTime(this.connection);
					this.reprepareCount = 0;
					break;
				}
				catch (LogException pa)
				{
					error = this.HandleError(pa, false);
				}
				bool flag2 = error == null;
				if (!flag2)
				{
					bool flag3 = this.ShouldRetry(error);
					if (!flag3)
					{
						break;
					}
					this.RecordRetry(error);
				}
			}
			bool flag5 = flag;
			if (flag5)
			{
				this.errors.Clear();
			}
		}

		public void RunInner()
		{
			this.inner.Run();
		}

		/// <summary>
		/// Same loop as Run, but it allows reprepare and calls RunInner after each recorded retry
		/// before fetching again. It returns null when no attempt succeeds.
		/// </summary>
		public ItemList2<IConfigSource> RunForResult()
		{
			bool flag = false;
			ItemList2<IConfigSource> items = null;
			while (!this.IsExhausted())
			{
				LogException error = null;
				try
				{
					items = this.inner.RunForResult();
					flag = true;
					this.attemptCount = 0;
					this.reprepareCount = 0;
					this.waitTime = RetryPolicy.GetWaitTime(this.connection);
					break;
				}
				catch (LogException pa)
				{
					error = this.HandleError(pa, true);
				}
				bool flag2 = error == null;
				if (!flag2)
				{
					bool flag3 = this.ShouldRetry(error);
					if (!flag3)
					{
						break;
					}
					this.RecordRetry(error);
					this.RunInner();
				}
			}
			bool flag5 = flag;
			if (flag5)
			{
				this.errors.Clear();
			}
			return items;
		}

		/// <summary>
		/// Returns the live list rather than a copy, so its contents are cleared in place on the
		/// next success.
		/// </summary>
		public ItemList2<LogException> GetErrors()
		{
			ItemList2<LogException> result = this.errors;
			return result;
		}

		/// <summary>
		/// The loop ends once reprepares pass 2 or attempts pass maxRetries.
		/// </summary>
		private bool IsExhausted()
		{
			bool result;
			bool flag = this.reprepareCount > 2;
			if (flag)
			{
				result = true;
			}
			else
			{
				bool flag2 = this.attemptCount > this.maxRetries;
				if (flag2)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Logs only for an EvdeFenConnection. The logged number is the count after the increment,
		/// so the first retry logs 1.
		/// </summary>
		private void RecordRetry(LogException error)
		{
			this.attemptCount++;
			this.errors.Add(error);
			bool flag = this.connection is EvdeFenConnection;
			if (flag)
			{
				EvdeFenConnection target = (EvdeFenConnection)this.connection;
				int level = 2;
				LogEntry category = LogEntry.InfoConnection;
				string format = "Retrying the request attempt number [{0}] after finding error: {1}";
				object[] array = new object[2];
				array[0] = this.attemptCount;
				array[1] = StringUtil.GetExceptionMessage(error);
				target.WriteLog(level, category, MessageTemplates.Format(format, array), new object[0]);
			}
		}

		/// <summary>
		/// Reads the RetryWaitTime setting through StringUtil.Nc with -1 supplied. A LogException,
		/// or any result below 0, counts as unset and falls through to the connector default and
		/// then 2000. A value of 0 is accepted and means no pause.
		/// </summary>
		public static int GetWaitTime(DbConnection2 s)
		{
			int result;
			int num = 0;
			try
			{
				num = StringUtil.Nc(s.GetStringSetting("RetryWaitTime"), -1);
			}
			catch (LogException)
			{
				num = -1;
			}
			bool flag = num > -1;
			if (flag)
			{
				result = num;
			}
			else
			{
				bool flag2 = ConnectorSetup.DefaultSettings.s(ContextKey.RetryWaitTime) > -1;
				if (flag2)
				{
					result = ConnectorSetup.DefaultSettings.s(ContextKey.RetryWaitTime);
				}
				else
				{
					result = 2000;
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same fallback order as GetWaitTime for MaximumRequestRetries, ending at 4. A
		/// value of 0 allows a single run with no retry.
		/// </summary>
		public static int GetMaxRetries(DbConnection2 s)
		{
			int result;
			int num = 0;
			try
			{
				num = StringUtil.Nc(s.GetStringSetting("MaximumRequestRetries"), -1);
			}
			catch (LogException)
			{
				num = -1;
			}
			bool flag = num > -1;
			if (flag)
			{
				result = num;
			}
			else
			{
				bool flag2 = ConnectorSetup.DefaultSettings.s(ContextKey.MaximumRequestRetries) > -1;
				if (flag2)
				{
					result = ConnectorSetup.DefaultSettings.s(ContextKey.MaximumRequestRetries);
				}
				else
				{
					result = 4;
				}
			}
			return result;
		}
	}
}
