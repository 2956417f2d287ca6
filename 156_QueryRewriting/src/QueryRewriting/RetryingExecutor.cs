namespace QueryRewriting
{
    /// <summary>
    /// Runs one request entry and retries it on timeout errors, waiting longer between attempts.
    /// </summary>
    internal class RetryingExecutor : IErrorSink
    {
        /// <summary>
        /// Constructor that takes the row that represents the parameter value and the name of the parameter.
        /// </summary>
        /// <param name="name"> The name of the parameter </param>
        /// <param name="value"> The row representing the value of the parameter </param>
        public RetryingExecutor(string name, ResultRow value)
        {
            parameterValue = value;
            parameterName = name;
            retryCount = 0;
            connectionRetries = 0;
            // Without Initialize the request is tried once and the wait is zero.
            maxAttempts = 1;
        }

        /// <summary>
        /// Executes the request provided, retrying the request under a collection
        /// of "retryable" scenarios.
        /// </summary>
        /// <param name="request">The request holder whose object is the entry to execute.</param>
        /// <exception cref="LogException">Thrown if an unhandled exception occurs in the execution of the request.</exception>
        public void Consume(IObjectHolder request)
        {
            bool _success = false;
            RequestEntry _entry = (RequestEntry) request.GetObject();

            // Each call starts with a full budget of attempts and no error from an earlier call.
            retryCount = 0;
            lastError = null;
            while (retryCount < maxAttempts)
            {
                LogException _ex = null;
                try
                {
                    ExecuteEntry(_entry);
                    // On success the retry count and wait are reset, so the next Consume call
                    // starts fresh.
                    retryCount = 0;
                    backoff = RequestExecutor.GetRetryDelay(this.context);
                    _success = true;
                    break;
                }
                catch (LogException ex)
                {
                    if (ExceptionConverter.IsTimeoutError(ex))
                    {
                        _ex = ex;
                    }
                    else
                    {
                        LogException _se = ExceptionConverter.FindLookupError(ex);

                        // Lookup errors get at most two extra runs, reconnecting first for cancel
                        // errors. These runs happen directly, do not count toward maxAttempts, and
                        // their exceptions propagate.
                        if (null != _se && connectionRetries < 2)
                        {
                            // Login failed, so try again after attempting to reconnect

                            if (ExceptionConverter.IsCancelError(_se))
                            {
                                RetryingWrapper _hr = new RetryingWrapper(this.context, null);
                                _hr.Run(ActionKind.Reconnect);
                            }
                            ExecuteEntry(_entry);
                            connectionRetries++;
                            _success = true;
                            break;
                        }
                        else
                        {
                            _ex = ExceptionConverter.FindTimeoutError(ex);
                            if (null == _ex)
                            {
                                throw;
                            }
                        }
                    }
                }

                if (null != _ex)
                {
                    // A positive secondary code from the error replaces the current wait in
                    // milliseconds.
                    int _delay = ExceptionConverter.GetSecondaryCode(_ex);
                    if (_delay > 0)
                    {
                        backoff = _delay;
                    }

                    System.Threading.Thread.Sleep(backoff);
                    
                    OnRetry(_ex);
                }        
            }

            if (!_success)
            {
                // Stops when all attempts fail and throws the last retryable error.
                if (lastError != null)
                {
                    throw lastError;
                }
            }
        }

        /// <summary>
        /// Accessor method for the parameter name
        /// </summary>
        /// <returns> The name of the parameter </returns>
        public string GetName()
        {
            return parameterName;
        }

        /// <summary>
        /// Sets up the retry settings from the connection.
        /// </summary>
        /// <param name="ctx">The connection.</param>
        public void Initialize(Connection ctx)
        {
            // maxAttempts is the configured retry count plus the first attempt. For example, 3
            // retries give 4 attempts.
            this.context = ctx;
            backoff = RequestExecutor.GetRetryDelay(this.context);
            maxAttempts = RequestExecutor.GetRetryCount(this.context) + 1;
        }

        /// <summary>
        /// Private method for executing the iterative query family of requests.
        /// </summary>
        /// <param name="entry">The message to process.</param>
        private void ExecuteEntry(RequestEntry entry)
        {
            if (entry.Payload is IKeyProvider2)
            {
                ExecuteParameterized((IKeyProvider2) entry.Payload, entry);
            }
            else if (entry.Payload is string)
            {
                ExecuteSql((string) entry.Payload, entry);
            }
            else
            {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Unsupported operation.", new object[0]);
            }
        }

        /// <summary>
        /// Private method for executing a parameterized request.
        /// </summary>
        /// <param name="request">The request object.</param>
        /// <param name="entry">The message to process.</param>
        private void ExecuteParameterized(IKeyProvider2 request, RequestEntry entry)
        {
            entry.Host.Execute(request, parameterValue);
        }

        /// <summary>
        /// Private method for executing a raw SQL request.
        /// </summary>
        /// <param name="sql">The raw SQL String to execute.</param>
        /// <param name="entry">The message to process.</param>
        private void ExecuteSql(string sql, RequestEntry entry)
        {
            ObjectInfo _substitution = entry.Resolver.Resolve(sql);
            if (null == _substitution)
            {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Unsupported operation.", new object[0]);
            }
            // The parameter values are copied into a fresh row while it is marked null, and the
            // null mark is cleared afterwards.
            ResultRow _result = entry.Host.CreateRow();
            ((RowResult) _result).SetNull(true);
            StringUtil2.CopyValues(parameterValue, _result, false);
            ((RowResult) _result).SetNull(false);

            // Without parameters the substituted SQL runs next; otherwise a script is applied to
            // the host's builder.
            if (StringUtil2.IsNullOrEmpty(_substitution.Parameters))
            {
                entry.Host.SetNextSql(_substitution.Sql);
            }
            else
            {
                ScriptRecord _script = new ScriptRecord((string) null);
                RequestBuilder _doc = ((IExecutionHost) entry.Host).GetBuilder();
                _script.Set(_substitution.Name, _substitution.Kind, _substitution.Parameters, null, null);
                _script.Apply(_doc);
            }
        }

        private void OnRetry(LogException ex)
        {
            retryCount++;

            // The wait doubles only when the error's secondary code is negative. For example, 500
            // ms becomes 1000 ms and then 2000 ms.
            if (ExceptionConverter.GetSecondaryCode(ex) < 0)
            {
                backoff *= 2;
            }

            lastError = ex;

            if(null != this.context)
            {
                this.context.LogMessage(2, LogCategory.InfoConnect, LogMessages.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { retryCount, StringUtil2.GetMessage(ex) }), new object[0]);
            }
        }

        /// <summary>
        /// Number of retryable failures so far.
        /// </summary>
        private int retryCount;

        /// <summary>
        /// Current base number of milliseconds to back off.
        /// </summary>
        private int backoff;

        /// <summary>
        /// Number of times to retry retriable operations.
        /// </summary>
        private int maxAttempts;

        /// <summary>
        /// Number of connection retries
        /// </summary>
        private int connectionRetries;

        /// <summary>
        /// The name of the parameter
        /// </summary>
        private string parameterName;

        /// <summary>
        /// The row representing the value of the parameter
        /// </summary>
        private ResultRow parameterValue;

        /// <summary>
        /// Previous error encountered.
        /// </summary>
        private System.Exception lastError;

        /// <summary>
        /// The connection context.
        /// </summary>
        protected internal Connection context;
    }
}
