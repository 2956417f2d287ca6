using System.Threading;

namespace TwitterConnector {
	/// <summary> Executes a request and retries it when it fails.</summary>
	internal class RetryingExecutor : IExecutable {
		private ConnectionSettings settings;
		private int attempts;
		private int retryWait;
		private int maxRetries;
		private IExecutable inner;
		private List2<TransientException> errors;

		/// <summary>
		/// The wait time and retry limit are read once here, so later property changes do not
		/// affect this executor.
		/// </summary>
		public RetryingExecutor(ConnectionSettings settings, IExecutable inner) {
			this.settings = settings;
			this.inner = inner;
			errors = new List2<TransientException>();
			attempts = 0;
			retryWait = this.GetRetryWaitTime();
			this.maxRetries = this.GetMaximumRetries();
		}
        public void Execute() {
            // The loop ends on the first success or once attempts reaches maxRetries. Failures are
            // only recorded, not rethrown, so callers must inspect GetErrors.
            while (!IsDone())
            {
                try
                {
                    inner.Execute();
                    break;
                }
                catch (TransientException error) {
                    // The wait happens before the failure is counted, including after the last
                    // allowed attempt.
                    Thread.Sleep(retryWait);
                    RecordError(error);
                    
                }
            }
        }
        /// <summary>
		/// Executes the wrapped request once, without retrying.
		/// </summary>
		public void ExecuteInner() {
					inner.Execute();
				
		}

		public List2<IInfoRow> ExecuteAndFetch() {

				List2<IInfoRow> rows = null;
                bool rerunInner = false;
                while (!IsDone())
                {
                    bool needsToRetry = false;
                    try
                    {
                        if (rerunInner)
                        {
                            this.ExecuteInner();
                            rerunInner = false;
                        }
                        rows = inner.ExecuteAndFetch();
                        break;
                    }
                    catch (TransientException error)
                    {
                        
                        Thread.Sleep(retryWait);
                        needsToRetry = true;
                        RecordError(error);
                        // A failed fetch re-runs the request before fetching again, inside the try.
                        rerunInner = true;
                    }
                    if (!needsToRetry) break;
                }
				return rows;
		}

		/// <summary> Returns all exceptions that happened while trying to execute this request.
		/// </summary>
		/// <returns> All exceptions that happened at the time the statement has been executed.
		/// </returns>
		public List2<TransientException> GetErrors() {

				List2<TransientException> result = errors;
				return result;
			
		}

		/// <summary> Determines whether this request should stop.
		/// </summary>
		/// <returns>  whether this request is done.
		/// </returns>
		private bool IsDone() {

				// maxRetries is at least 1, so the inner request always runs at least once.
				bool done = attempts >= this.maxRetries;
				return done;

		}

		/// <summary> Notifies that a new error is obtained.
		/// </summary>
		/// <param name="error">The exception that has been raised.
		/// </param>
		private void RecordError(TransientException error) {

				attempts++;
				errors.Add(error);
				if (this.settings is ConnectionBase) {
					ConnectionBase connection = (ConnectionBase) (object) this.settings;
					string format = "Retrying the request attempt number [{0}] after finding error: {1}";
					object[] args = new object[2];
					args[0] = attempts;
					args[1] = StringUtil.bS(error);
					connection.WriteTrace(MessageFormatter.E(format, args), 2);
					
                }
			
		}



		/// <summary> Gets the time to wait before retrying a request.
		/// </summary>
		/// <returns>  the time to wait before retrying a request
		/// </returns>
		private int GetRetryWaitTime() {

				int result;
				// -1 marks "not set". Precedence is the connection property, then the global
				// setting, then 2000 ms. A value of 0 is kept and means retrying without a wait.
				int configured = 0;
					try {
						configured = StringUtil.O(this.settings.GetStringProperty("RetryWaitTime"), -1);
					} catch (ConnectionException) {
						configured = -1;
					}
					if (configured > -1) {
						result = configured;
					} else if (TwitterOperationRegistry.ConfigProperties.N((ConfigKey) 82) > -1) {
						result = TwitterOperationRegistry.ConfigProperties.N((ConfigKey) 82);
					} else {
						result = 2000;
					}
					return result;
				
		}

		/// <summary> Gets the maximum number of request retries.
		/// </summary>
		/// <returns>  the maximum number of request retries
		/// </returns>
		private int GetMaximumRetries() {
                int result;
				int configured = 0;
					try {
						configured = StringUtil.O(this.settings.GetStringProperty("MaximumRequestRetries"), -1);
					} catch (ConnectionException) {
						configured = -1;
					}
					if (configured > -1) {
						result = configured;
					} else if (TwitterOperationRegistry.ConfigProperties.N((ConfigKey) 83) > -1) {
						result = TwitterOperationRegistry.ConfigProperties.N((ConfigKey) 83);
					} else {
						result = 4;
					}
					// Zero or negative limits become 1. For example, MaximumRequestRetries=0 still
					// allows one attempt.
					if (result <= 0) {
						result = 1;
					}
					return result;
				
		}
	}
}
