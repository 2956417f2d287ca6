using System;

namespace QueryEngine
{
	/// <summary>
	/// Wraps a statement executor and retries its calls when a
	/// recoverable error occurs.
	/// </summary>
	internal class RetryingExecutor : IResultSource
	{
		// current number of total retries
		private int totalRetries;

		// number of milliseconds to wait before retrying
		private int retryWaitMillis;

		///	<summary>
		/// Maximum number of retries, as configured with the MaximumRequestRetries property.
		/// If the property is not set or an invalid value is set, a default is used.
		/// </summary>
		private int maxRetries;

		// number of connection errors met
		private int connectionErrors;

		// options that hold the retry settings
		private AdapterOptions options;

		// the executor we are wrapping
		private IResultSource inner;

		// the errors that are being retried
		private TypedList<ParseErrorInfo> errors;

		public RetryingExecutor(AdapterOptions settings, IResultSource executor)
		{
			options = settings;
			inner = executor;
			errors = new TypedList<ParseErrorInfo>();
			totalRetries = 0;
			// The wait and the limit are read once here and restored after each success, so a
			// growing wait never outlives one call.
			retryWaitMillis = GetRetryWaitMillis(settings);
			maxRetries = GetMaxRetries(settings);
			connectionErrors = 0;
		}

		/// <summary>
		/// The wrapped executor is called in a loop until it works, or there are no more
		/// retries.
		/// </summary>
		public void Start()
		{
			bool succeeded = false;
			while (!this.IsRetryLimitReached())
			{
				// capture exception for analysis
				ParseErrorInfo error = null;
				try
				{
					// retry calling the operation
					inner.Start();
					succeeded = true;
					// reset the total count of retries
					totalRetries = 0;
					// assign a new timeout value to sleep
					retryWaitMillis = GetRetryWaitMillis(options);
					// reset the retry error count
					connectionErrors = 0;
					break;
				}
				catch (ParseErrorInfo ex)
				{
					error = ex;
				}
				catch (SinkException ex)
				{
					// A NamedPair cause counts as a connection error; an OAuth failure also resets
					// the retrying proxy, which then reconnects.
					System.Exception cause = StringUtil.FindInner(ex, typeof (NamedPair));
					if (cause != null)
					{
						if (cause is OAuthException)
						{
							RetryingProxy proxy = this.FindRetryingProxy(options);
							if (proxy != null)
							{
								proxy.Reset();
								proxy.SetAccessMode(AccessMode.Reconnect);
							}
						}
						// this error is retried once more,
						// but when it occurs again we bail out
						connectionErrors++;
						// A second connection error ends the loop by rethrowing; the count is kept
						// across calls until a success resets it.
						if (connectionErrors >= 2)
						{
							throw;
						}
					}
					else
					{
						error = FindParseError(ex);
					    if (error == null) 
					    {
						    throw;
					    }
					}
				}
				if (error != null)
				{
					// sleep on the current thread before continuing.
					if (error.GetLength() > 0)
					{
						// A positive length on the error replaces the wait; otherwise TrackRetry
						// doubles it, for example 2000, 4000, 8000 ms.
						retryWaitMillis = error.GetLength();
					}
					System.Threading.Thread.Sleep(retryWaitMillis);
					TrackRetry(error);
				}
			}
			// reset the retry stack, since we just completed the method
			if (succeeded)
			{
				errors.Clear();
			}
		}

		/// <summary>
		/// Calls the wrapped executor once.
		/// </summary>
		public void ExecuteOnce()
		{
			inner.Start();
		}

		/// <summary>
		/// <code>GetResults</code> method with retry support.
		/// </summary>
		/// <returns>Collection of result sets</returns>
		public TypedList<ColumnSpec2> GetResults()
		{
			bool succeeded = false;
			TypedList<ColumnSpec2> results = null;
			while (!this.IsRetryLimitReached())
			{
				// capture exception for analysis
				ParseErrorInfo error = null;
				try
				{
					results = inner.GetResults();
					succeeded = true;
					// reset the total count of retries
					totalRetries = 0;
					// reset the retry error count
					connectionErrors = 0;
					// assign a new timeout value to sleep
					retryWaitMillis = GetRetryWaitMillis(options);
					break;
				}
				catch (ParseErrorInfo ex)
				{
					error = ex;
				}
				catch (SinkException ex)
				{
					System.Exception cause = StringUtil.FindInner(ex, typeof (NamedPair));
					if (cause != null)
					{
						if (cause is OAuthException)
						{
							RetryingProxy proxy = this.FindRetryingProxy(options);
							if (proxy != null)
							{
								proxy.Reset();
								proxy.SetAccessMode(AccessMode.Reconnect);
							}
						}
						// this error is retried once more,
						// but when it occurs again we bail out
						connectionErrors++;
						if (connectionErrors >= 2)
						{
							throw;
						}
						// Runs the statement again before GetResults is retried, since the results
						// are fetched from that new run.
						ExecuteOnce();
					}
					else
					{
						error = FindParseError(ex);
					    if (error == null) 
					    {
						    throw;
					    }
					}
				}
				if (error != null)
				{
					// sleep on the current thread before continuing.
					if (error.GetLength() > 0)
					{
						retryWaitMillis = error.GetLength();
					}
					System.Threading.Thread.Sleep(retryWaitMillis);
					TrackRetry(error);
					// Runs the statement again after the wait, so the next GetResults reads fresh
					// results.
					if (!this.IsRetryLimitReached())
					{
						ExecuteOnce();
					}
				}
			}
			// reset the retry stack, since we just completed the method
			if (succeeded)
			{
				errors.Clear();
			}
			TypedList<ColumnSpec2> result = results;
			return result;
		}

		/// <summary>
		/// Returns the errors that are being retried.
		/// </summary>
		public TypedList<ParseErrorInfo> GetErrors()
		{
			TypedList<ParseErrorInfo> result = errors;
			return result;
		}

		/// <summary>
		/// Determines whether or not to stop trying. 
		/// </summary>	
		/// <returns>true if the connection errors or the retries reached their maximum</returns>
		private bool IsRetryLimitReached()
		{
			bool reached;
			// Two connection errors stop retrying, whatever the retry limit.
			if (connectionErrors >= 2)
			{
				reached = true;
			}
			else
			{
				if (totalRetries >= maxRetries)
				{
					reached = true;
				}
				else
				{
					reached = false;
				}
			}
			return reached;
		}

		/// <summary>
		/// Tracks the error(s) that are being retried, and new timeout. 
		/// </summary>			
		private void TrackRetry(ParseErrorInfo error)
		{
			totalRetries++;
			// double the wait time when the error does not give one
			if (error.GetLength() < 0)
			{
				// Doubling happens only for a negative length; a length of zero keeps the current
				// wait.
				retryWaitMillis *= 2;
			}
			errors.Add(error);
			// Add to the trace log of the error info if possible
			if (options is DataConnection)
			{
				DataConnection connection = (DataConnection) options;
				connection.Log(LogFormat.Format("Retrying the request attempt number [{0}] after finding error: {1}", 
					totalRetries, StringUtil.Describe(error)), 2, "INFO", "Connec");
			}
		}

		/// <summary>
		/// Obtains the retry wait time for this connection. 
		/// </summary>			
		/// <param name="settings">the options with a wait time in milliseconds</param>	
		public static int GetRetryWaitMillis(AdapterOptions settings)
		{
			int waitMillis;
			int configured = 0;
			try
			{
				// A missing or unparsable value becomes -1, then the feature switch and then 2000
				// ms apply.
				configured = StringUtil.ToInt(settings.GetProperty("RetryWaitTime"), -1);
			}
			catch (SinkException)
			{
				configured = -1;
			}
			// if the option is correctly set use that value
			if (configured > -1)
			{
				waitMillis = configured;
			}
			else
			{
				if (FeatureSwitches.Current2.GetInt(SettingKey.RetryWaitTime) > -1)
				{
					waitMillis = FeatureSwitches.Current2.GetInt(SettingKey.RetryWaitTime);
				}
				else
				{
					waitMillis = 2000;
				}
			}
			int result = waitMillis;
			return result;
		}

		/// <summary>
		/// Obtains the maximum number of retries for this connection. 
		/// </summary>			
		/// <param name="settings">the options with the maximum number of retries</param>	
		public static int GetMaxRetries(AdapterOptions settings)
		{
			int retries;
			int configured = 0;
			try
			{
				configured = StringUtil.ToInt(settings.GetProperty("MaximumRequestRetries"), -1);
			}
			catch (SinkException)
			{
				configured = -1;
			}
			// if the option is correctly set use that value
			if (configured > -1)
			{
				retries = configured;
			}
			else
			{
				if (FeatureSwitches.Current2.GetInt(SettingKey.MaximumRequestRetries) > -1)
				{
					retries = FeatureSwitches.Current2.GetInt(SettingKey.MaximumRequestRetries);
				}
				else
				{
					retries = 4;
				}
			}
			// make sure the retry limit is 1 or greater
			if (retries <= 0)
			{
				retries = 1;
			}
			int result = retries;
			return result;
		}

		/// <summary>
		/// Loops through the chain of exceptions to look for a parse error. 
		/// </summary>			
		/// <param name="ex">the top exception in the chain of exceptions</param>	
		private ParseErrorInfo FindParseError(SinkException ex)
		{
			System.Exception current = ex.InnerException;
			while (current != null)
			{
				if (current is ParseErrorInfo)
				{
					ParseErrorInfo found = (ParseErrorInfo) current;
					return found;
				}
				current = current.InnerException;
			}
			ParseErrorInfo none = null;
			return none;
		}

		/// <summary>
		/// Obtains the retrying proxy from the chain of providers of the connection.
		/// </summary>			
		/// <param name="settings">the connection options</param>	
		private RetryingProxy FindRetryingProxy(AdapterOptions settings)
		{
			RetryingProxy proxy;
			if (!(settings is DataConnection))
			{
				proxy = null;
			}
			else
			{
				DataConnection connection = (DataConnection) settings;
				BaseProvider provider = connection.GetProvider();
				while (provider != null)
				{
					if (provider is RetryingProxy)
					{
						proxy = (RetryingProxy) provider;
						return proxy;
					}
					provider = provider.GetInner();
				}
				proxy = null;
			}
			return proxy;
		}
	}
}
