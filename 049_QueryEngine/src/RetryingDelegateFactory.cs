using System;

namespace QueryEngine
{
	/// <summary>
	/// Intercepts the calls on the wrapped connection so that they are
	/// retried when a recoverable error occurs.
	/// </summary>
	internal class RetryingDelegateFactory : InterceptingConnection
	{
		/// <summary>
		/// Creates the retrying invoker when the wrapped connection
		/// can report errors.
		/// </summary>
		public override void Setup()
		{
			if (innerConnection is IErrorReporter)
			{
				// Retrying is enabled only when the wrapped connection can report errors and
				// attempt recovery; otherwise no interceptor is set.
				interceptor = new RetryingDelegateFactory.RetryingInvoker (innerConnection, (IErrorReporter) innerConnection, sessionContext);
			}
			else
			{
				interceptor = null;
			}
		}
		/// <summary>
		/// Invokes connection methods with retry logic.
		/// </summary>
		internal sealed class RetryingInvoker : InvocationHandlerBase
		{
			/// <summary>
			/// number of milliseconds to wait before retrying
			/// </summary>
			private int retryWaitMillis;

			/// <summary>
			/// maximum number of retries
			/// </summary>
			private int maxRetries;

			/// <summary>
			/// the wrapped provider.
			/// </summary>
			private BaseProvider provider;

			/// <summary>
			/// The reporter of the errors that is not owned by this class.
			/// </summary>
			private IErrorReporter errorReporter;

			/// <summary>
			/// the connection options
			/// </summary>
			private AdapterOptions options;

			/// <summary>
			/// Component for internal access only.
			/// </summary>
			public RetryingInvoker(BaseProvider wrapped, IErrorReporter reporter, AdapterOptions settings)
			{
				provider = wrapped;
				errorReporter = reporter;
				options = settings;
				retryWaitMillis = RetryingExecutor.GetRetryWaitMillis(settings);
				maxRetries = RetryingExecutor.GetMaxRetries(settings);
			}
			/// <summary>
			/// Implements the method to invoke connection methods with retry logic.
			/// </summary>
			/// <param name="method">the method being called on the connection</param>	
			/// <param name="args">the argument list of the method called</param>	
			/// <returns>whatever the delegated method returns</returns>
			/// <exception cref="System.Exception">in the event of a method error</exception>
			public override object Invoke(System.Delegate method, object[] args)
			{
				// Handles each call independently: the attempt count and the wait start fresh
				// every call and are never doubled.
				object result = null;
				// keep track of retries
				int attempts = 0;
				// wait time of this call
				int waitMillis = retryWaitMillis;
				// hold the thrown exception
				System.Exception failure = null;
				System.Exception retryCause = null;
				while (true)
				{
					try
					{
						attempts++;
						// try our call
						result = method.DynamicInvoke(args);
						failure = null;
						break;
					}
					catch (System.Exception ex)
					{
						// if we are maxed then get out
						if (attempts > maxRetries || 
							!(StringUtil.HasInner(ex, typeof(ParseErrorInfo))
							|| StringUtil.HasInner(ex, typeof(NamedPair))))
						{
							if (ex.InnerException != null)
							{
								errorReporter.ReportError(ex.InnerException);
								// DynamicInvoke wraps errors in a TargetInvocationException, so
								// the inner exception is the one reported and thrown.
								failure = ex.InnerException;
							}
							else
							{
								errorReporter.ReportError(ex);
								failure = ex;
							}
							break;
						}
						retryCause = StringUtil.FindInner(ex, typeof(ParseErrorInfo));
						if (retryCause != null)
						{
							// A positive length on the parse error replaces the wait for this and
							// later attempts of the call.
							if (((ParseErrorInfo) retryCause).GetLength() > 0)
							{
								waitMillis = ((ParseErrorInfo) retryCause).GetLength();
							}
						}
						else
						{
							retryCause = StringUtil.FindInner(ex, typeof(NamedPair));
							if (retryCause == null)
							{
								// report whatever we caught
								errorReporter.ReportError(ex);
				    			break;
							}
						}
						// trace it.
						if (options.GetLogSink() != null)
						{
							ILogSink log = options.GetLogSink();
							log.LogText(1, "Core ", LogFormat.Format("Retrying the request attempt number [{0}] after finding error: {1}", 
								attempts, StringUtil.Describe(retryCause)));
						}
						// sleep for the specified length of time
						System.Threading.Thread.Sleep(waitMillis);
						// the inner connection could not recover
						if (!errorReporter.TryRecover(retryCause))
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
					// Throwing the stored exception anew resets its stack trace.
					throw failure;
				}
				object value = result;
				return value;
			}
		}
	}
}
