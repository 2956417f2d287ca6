/*
 * Retry wrappers around statement execution and delegate invocation. RetryingExecutor loops an
 * inner executor until it succeeds, the attempt limit is reached or two auth failures occur; it
 * sleeps between tries and doubles the wait unless the error supplies its own. RetryingInvoker
 * applies the same idea to a delegate call, deferring to an error handler. Both read RetryWaitTime
 * and MaximumRequestRetries through the shared static helpers. StatementExecutor4 runs a command
 * built from a string or a report writer and collects its results for a later Query.
 */
namespace QueryEngine
{
	internal class RetryingExecutor : IStatementExecutor
	{
		private IResultSource source;
		private int attempts;
		private int waitTime;
		private int maxRetries;
		private int authFailures;
		private IStatementExecutor inner;
		/// <summary>
		/// Retriable errors recorded since the last success; cleared when a call succeeds.
		/// </summary>
		private ItemList<FilterClause> errors;

		public RetryingExecutor(IResultSource resultSource, IStatementExecutor executor)
		{
			source = resultSource;
			inner = executor;
			errors = new ItemList<FilterClause>();
			attempts = 0;
			waitTime = GetRetryWaitTime(resultSource);
			maxRetries = GetMaxRequestRetries(resultSource);
			authFailures = 0;
		}

		/// <summary>
		/// Success resets attempts, wait time and auth failures. If the loop ends because the limit
		/// is reached, Execute returns without throwing and errors keeps every recorded error.
		/// </summary>
		public void Execute()
		{
			bool succeeded = false;
			while (!IsRetryLimitReached())
			{
				FilterClause retriable = null;
				try
				{
					inner.Execute();
					succeeded = true;
					attempts = 0;
					waitTime = GetRetryWaitTime(source);
					authFailures = 0;
					break;
				}
				catch (FilterClause ex)
				{
					retriable = ex;
				}
				catch (CdcException ex)
				{
					// authError is what StringUtil.MC returns for AuthException; a ConnectionFault
					// also refreshes the retrying proxy when one exists.
					System.Exception authError = (System.Exception)StringUtil.MC(ex, typeof(AuthException));
					bool connectionFault = false;
					if (authError != null)
					{
						if (authError is ConnectionFault)
						{
							connectionFault = true;
							RetryingProxy proxy = FindRetryingProxy(source);
							if (proxy != null)
							{
								proxy.fK();
								proxy.A(AuthMode.Refresh);
							}
						}
						authFailures++;
						// On the second auth failure, a connection fault is rethrown as a new
						// CdcException built from ex.x() and ex.k(); other auth errors rethrow the
						// original.
						if (authFailures >= 2)
						{
							if (connectionFault)
							{
								throw new CdcException(ex.x(), ex.k());
							}
							throw;
						}
					}
					else
					{
						// A FilterClause anywhere in the inner-exception chain makes the failure
						// retriable; otherwise it propagates.
						retriable = FindRetriableError(ex);
						if (retriable == null)
						{
							throw;
						}
					}
				}
				if (retriable != null)
				{
					// A positive GetTargetIndex replaces the wait, and the new value also carries
					// over to later attempts.
					if (retriable.GetTargetIndex() > 0)
					{
						waitTime = retriable.GetTargetIndex();
					}
					System.Threading.Thread.Sleep(waitTime);
					this.RecordRetry(retriable);
				}
			}
			if (succeeded)
			{
				errors.Clear();
			}
		}

		public void ExecuteOnce()
		{
			inner.Execute();
		}

		/// <summary>
		/// Same retry rules as Execute, but the inner executor is run once more before each
		/// repeated Query.
		/// </summary>
		public ItemList<IDocumentNode> Query()
		{
			bool succeeded = false;
			ItemList<IDocumentNode> result = null;
			while (!IsRetryLimitReached())
			{
				FilterClause retriable = null;
				try
				{
					result = inner.Query();
					succeeded = true;
					attempts = 0;
					authFailures = 0;
					waitTime = GetRetryWaitTime(source);
					break;
				}
				catch (FilterClause ex)
				{
					retriable = ex;
				}
				catch (CdcException ex)
				{
					System.Exception authError = (System.Exception)StringUtil.MC(ex, typeof(AuthException));
					if (authError != null)
					{
						if (authError is ConnectionFault)
						{
							RetryingProxy proxy = FindRetryingProxy(source);
							if (proxy != null)
							{
								proxy.fK();
								proxy.A(AuthMode.Refresh);
							}
						}
						// The inner executor runs once more after the count is checked, so a
						// second auth failure is rethrown without an extra Execute.
						authFailures++;
						if (authFailures >= 2)
						{
							throw;
						}
						ExecuteOnce();
					}
					else
					{
						retriable = FindRetriableError(ex);
						if (retriable == null)
						{
							throw;
						}
					}
				}
				if (retriable != null)
				{
					if (retriable.GetTargetIndex() > 0)
					{
						waitTime = retriable.GetTargetIndex();
					}
					System.Threading.Thread.Sleep(waitTime);
					this.RecordRetry(retriable);
					// The re-execution happens only while retries remain.
					if (!IsRetryLimitReached())
					{
						ExecuteOnce();
					}
				}
			}
			if (succeeded)
			{
				errors.Clear();
			}
			return result;
		}

		public ItemList<FilterClause> GetRetryErrors()
		{
			return errors;
		}

		/// <summary>
		/// Stops after two auth failures or after maxRetries recorded retries.
		/// </summary>
		private bool IsRetryLimitReached()
		{
			if (authFailures >= 2)
			{
				return true;
			}
			if (attempts >= maxRetries)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The wait doubles only for errors without a target index, for example 2000, 4000, 8000
		/// milliseconds. The retry is logged when the source is a DataConnection.
		/// </summary>
		private void RecordRetry(FilterClause error)
		{
			attempts++;
			if (error.GetTargetIndex() < 0)
			{
				waitTime *= 2;
			}
			errors.Add(error);
			if (source is DataConnection)
			{
				DataConnection connection = (DataConnection)source;
				connection.WriteLog(MessageFormatter.F("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempts, StringUtil.jE(error) }), 2, "INFO", "Connec");
			}
		}

		/// <summary>
		/// A connection option that fails to parse or is negative falls back to the registry value,
		/// then to 2000. Zero is accepted and means no wait.
		/// </summary>
		public static int GetRetryWaitTime(IResultSource resultSource)
		{
			int value = 0;
			try
			{
				value = StringUtil.Aq(resultSource.GetOptionString("RetryWaitTime"), -1);
			}
			catch (CdcException)
			{
				value = -1;
			}
			if (value > -1)
			{
				return value;
			}
			if (OperationRegistry.OptionMap.k(ConnectionOption.RetryWaitTime) > -1)
			{
				return OperationRegistry.OptionMap.k(ConnectionOption.RetryWaitTime);
			}
			return 2000;
		}

		/// <summary>
		/// Falls back to the registry and then to 4, after which any value of zero or less becomes
		/// 1. For example, "0" gives 1, and "-5" gives the registry value or 4.
		/// </summary>
		public static int GetMaxRequestRetries(IResultSource resultSource)
		{
			int value = 0;
			try
			{
				value = StringUtil.Aq(resultSource.GetOptionString("MaximumRequestRetries"), -1);
			}
			catch (CdcException)
			{
				value = -1;
			}
			if (value <= -1)
			{
				if (OperationRegistry.OptionMap.k(ConnectionOption.MaximumRequestRetries) > -1)
				{
					value = OperationRegistry.OptionMap.k(ConnectionOption.MaximumRequestRetries);
				}
				else
				{
					value = 4;
				}
			}
			if (value <= 0)
			{
				value = 1;
			}
			return value;
		}

		/// <summary>
		/// Only the inner chain is searched, not the error itself.
		/// </summary>
		private FilterClause FindRetriableError(CdcException error)
		{
			System.Exception cause = error.InnerException;
			while (cause != null)
			{
				if (cause is FilterClause)
				{
					return (FilterClause)cause;
				}
				cause = cause.InnerException;
			}
			return null;
		}

		/// <summary>
		/// Follows GetInner() from the connection's executor to the first RetryingProxy.
		/// </summary>
		private RetryingProxy FindRetryingProxy(IResultSource resultSource)
		{
			if (!(resultSource is DataConnection))
			{
				return null;
			}
			DataConnection connection = (DataConnection)resultSource;
			IExecutionSource current = connection.GetExecutor();
			while (current != null)
			{
				if (current is RetryingProxy)
				{
					return (RetryingProxy)current;
				}
				current = current.GetInner();
			}
			return null;
		}
	}

	internal class RetryingInvokerFactory : InvokerFactoryBase
	{
		/// <summary>
		/// The invoker is created only when g implements IErrorHandler; otherwise a is null.
		/// </summary>
		public override void Configure()
		{
			if (g is IErrorHandler)
			{
				a = new RetryingInvoker(g, (IErrorHandler)g, O);
			}
			else
			{
				a = null;
			}
		}

		internal sealed class RetryingInvoker : DelegateInvokerBase
		{
			private int retryWaitTime;
			private int maxRetries;
			private IExecutionSource target;
			private IErrorHandler errorHandler;
			private IResultSource source;

			public RetryingInvoker(IExecutionSource executionSource, IErrorHandler handler, IResultSource resultSource)
			{
				target = executionSource;
				errorHandler = handler;
				source = resultSource;
				retryWaitTime = RetryingExecutor.GetRetryWaitTime(resultSource);
				maxRetries = RetryingExecutor.GetMaxRequestRetries(resultSource);
			}

			/// <summary>
			/// attempt counts calls, and a failure stops retrying once attempt exceeds maxRetries,
			/// so with maxRetries 4 up to five calls run. Unrecoverable errors go to errorHandler.T
			/// and are rethrown, preferring the inner exception. Unlike RetryingExecutor, the wait
			/// here is not doubled.
			/// </summary>
			public override object Invoke(System.Delegate method, object[] args)
			{
				object result = null;
				int attempt = 0;
				int wait = retryWaitTime;
				System.Exception failure = null;
				System.Exception retriable = null;
				while (true)
				{
					try
					{
						attempt++;
						result = method.DynamicInvoke(args);
						failure = null;
						break;
					}
					catch (System.Exception ex)
					{
						if (attempt > maxRetries || !(StringUtil.Mj(ex, typeof(FilterClause)) || StringUtil.Mj(ex, typeof(AuthException))))
						{
							if (ex.InnerException != null)
							{
								errorHandler.T(ex.InnerException);
								failure = ex.InnerException;
							}
							else
							{
								errorHandler.T(ex);
								failure = ex;
							}

							break;
						}
						retriable = (System.Exception)StringUtil.MC(ex, typeof(FilterClause));
						if (retriable != null)
						{
							if (((FilterClause)retriable).GetTargetIndex() > 0)
							{
								wait = ((FilterClause)retriable).GetTargetIndex();
							}
						}
						else
						{
							retriable = (System.Exception)StringUtil.MC(ex, typeof(AuthException));
						}
						if (retriable == null)
						{
							errorHandler.T(ex);
							break;
						}
						if (source.GetLogger() != null)
						{
							ILogSink2 logger = source.GetLogger();
							logger.WriteLine(1, "Core ", MessageFormatter.F("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, StringUtil.jE(retriable) }));
						}
						System.Threading.Thread.Sleep(wait);
						// errorHandler.r deciding against a retry ends the loop with the failure
						// rethrown.
						if (!errorHandler.r(retriable))
						{
							if (ex.InnerException != null)
							{
								failure = ex.InnerException;
							}
							else
							{
								failure = ex;
							}

							break;
						}
					}
				}
				if (failure != null)
				{
					throw failure;
				}
				return result;
			}
		}
	}

	internal abstract class StatementExecutorBase : IStatementExecutor
	{
		protected internal DataConnection Session;
		protected internal ICommandFactory CommandFactory;
		protected internal IDocumentEditor Target;
		protected internal object Source;
		protected internal ConnectionContext3 NameIndex;

		protected internal StatementExecutorBase(ICommandFactory factory, IDocumentEditor target, object source, ConnectionContext3 nameIndex)
		{
			Target = target;
			Source = source;
			NameIndex = nameIndex;
			CommandFactory = factory;
			Session = CommandFactory.M();
		}

		public DataConnection GetSession()
		{
			return Session;
		}

		public abstract void Execute();

		public abstract ItemList<IDocumentNode> Query();
	}

	/// <summary>
	/// Execute registers a collecting listener on the target before running the command, so Query
	/// can return what the command produced.
	/// </summary>
	internal sealed class StatementExecutor4 : StatementExecutorBase
	{
		private ItemBatch collector;

		public StatementExecutor4(ICommandFactory factory, IDocumentEditor target, object source, ConnectionContext3 nameIndex) : base(factory, target, source, nameIndex)
		{
		}

		public override void Execute()
		{
			Binding binding = null;
			// A string source is resolved to a binding; a report writer is used directly and takes
			// precedence.
			if (Source is string)
			{
				binding = CommandFactory.F((string)Source);
			}
			if (binding != null || Source is IReportWriter)
			{
				collector = new ItemBatch();
				((IStatementHost)Target).M().eJ(new ResultCollectorListener(collector));
			}
			if (Source is IReportWriter)
			{
				CommandFactory.C(Target, (IReportWriter)Source, NameIndex);
			}
			else if (binding != null)
			{
				CommandFactory.A(Target, binding, NameIndex);
			}
		}

		/// <summary>
		/// Returns the collected items, or an empty list when nothing was collected; never null.
		/// </summary>
		public override ItemList<IDocumentNode> Query()
		{
			ItemList<IDocumentNode> result = null;
			if (collector != null)
			{
				result = collector.TakeAll();
			}
			if (result == null)
			{
				return new ItemList<IDocumentNode>();
			}
			return result;
		}
	}
}
