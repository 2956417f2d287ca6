/*
 * Wraps an IRowProvider and repeats its operations when they fail with a CodedException.
 * ExecuteWithRetry and ExecuteForResultWithRetry loop until the inner call succeeds or IsExhausted
 * says to stop. Each failure first goes through CheckError, which may rethrow, call gI on a
 * connection handler or run the inner operation again. It then goes through ShouldRetry, which
 * either pauses (sometimes doubling the delay) or finalizes the recorded errors. retryCount,
 * internalRetries, waitTime and errors are shared across calls and reset only after a success.
 * ExecuteOrThrow adds a final step that turns recorded errors into an exception.
 */
namespace QueryRewriting
{
    using System;
    using System.Threading;
    using EvdeFen.Sql;
    
    
    /// <summary>
    /// This request class provides functionality to execute a request catching any possible error encountered by underlying request and providing request retry functionality.
    /// </summary>
    internal class RetryPolicy : IRowProvider
    {
        
        /// <summary>
        /// The configuration settings.
        /// </summary>
        private ConfigReader settings;

        /// <summary>
        /// The number of times we have retried this request.
        /// </summary>
        private int retryCount;

        /// <summary>
        /// The time to wait before firing the next request.
        /// </summary>
        private int waitTime;

        /// <summary>
        /// The maximum number of times to attempt this request.
        /// </summary>
        private int maxRetries;

        /// <summary>
        /// The caps for request time back off.
        /// </summary>
        private int maxWaitTime;

        /// <summary>
        /// The internal retries for this request.
        /// </summary>
        private int internalRetries;

        /// <summary>
        /// The underlying request that we will be transmitting.
        /// </summary>
        protected internal IRowProvider innerOperation;

        /// <summary>
        /// List of exceptions encountered when trying to execute this request.
        /// </summary>
        private ValueList<CodedException> errors;

        /// <summary>
        /// Create a retry policy around the given operation.
        /// </summary>
        public RetryPolicy(ConfigReader settings, IRowProvider innerOperation) : 
                this(settings, innerOperation, ReadWaitTime(settings), ReadMaxRetries(settings))
        {
        }

        /// <summary>
        /// Create a retry policy around the given operation.
        /// </summary>
        public RetryPolicy(ConfigReader settings, IRowProvider innerOperation, int waitTime, int maxRetries) : 
                this(settings, innerOperation, waitTime, maxRetries, -1)
        {
        }
        
        /// <summary>
        /// Create a request object to pass to underlying nondescript requests.
        /// </summary>
        public RetryPolicy(ConfigReader settings, IRowProvider innerOperation, int waitTime, int maxRetries, int maxWaitTime)
        {
            this.settings = settings;
            this.innerOperation = innerOperation;
            this.errors = new ValueList<CodedException>();
            this.retryCount = 0;
            this.waitTime = waitTime;
            this.maxRetries = maxRetries;
            // The shorter constructors pass -1 here. Since the cap is applied only when
            // maxWaitTime is positive, doubled waits are then left uncapped.
            this.maxWaitTime = maxWaitTime;
            this.internalRetries = 0;
        }

        /// <summary>
        /// Wait given the specified number of milliseconds inbetween retries.
        /// </summary>
        protected internal virtual void Pause(int waitTime)
        {
            // Blocks the calling thread for waitTime milliseconds. Being virtual, the sleep can be
            // replaced by an override; ShouldRetry is its only caller here.
            Thread.Sleep(waitTime);
        }

        /// <summary>
        /// Get the driver connection object if possible.
        /// </summary>
        protected internal virtual IResettable ResolveRetryHandler()
        {
            IResettable connection;
            // A handler is available only when settings is a DataConnection, in which case it
            // comes from ContextResolver.N. Otherwise the result is null and CheckError skips the
            // gI call.
            if (!(this.settings is DataConnection))
            {
                connection = null;
            }
            else
            {
                connection = ContextResolver.N(((DataConnection)(this.settings)));
            }

            return connection;
        }

        /// <summary>
        /// Verify given exception.
        /// </summary>
        private CodedException CheckError(CodedException error, bool forResult)
        {
            CodedException result;
            bool init;
            // There are several outcomes. An error for which t is true is returned unchanged. A
            // connection error (fr non-null) returns null the first time and is thrown the second
            // time. Otherwise a non-null value from s is thrown when B holds and returned for
            // retry when it does not. An error with no s value is rethrown.
            if (ExceptionFactory.t(error))
            {
                result = error;
            }
            else
            {
                CodedException connectionError = ExceptionFactory.fr(error);
                // When P holds and a handler exists, gI is called first, whether or not the error
                // is thrown afterwards.
                bool reconnect = ExceptionFactory.P(connectionError);
                init = reconnect;
                if (init)
                {
                    IResettable handler = this.ResolveRetryHandler();
                    init = handler != null;
                    if (init)
                    {
                        handler.gI();
                    }
                }

                init = connectionError != null;
                if (init)
                {
                    init = !forResult || this.internalRetries >= 1;
                    if (!init)
                    {
                        // For result requests the inner operation is run once more here, unless
                        // this error is the second one and is rethrown below.
                        this.RunInnerOperation();
                    }

                    this.internalRetries++;
                    // internalRetries counts connection errors. The first one returns null, so the
                    // loop goes around again without ShouldRetry or a pause. The second one is
                    // thrown: as the fu result only when P held and this is not a result request,
                    // and unchanged otherwise.
                    init = this.internalRetries < 2;
                    if (!init)
                    {
                        init = !reconnect || forResult;
                        if (!init)
                        {
                            throw ExceptionFactory.fu(error);
                        }

                        throw error;
                    }

                    result = null;
                }
                else
                {
                    CodedException retryable = ExceptionFactory.s(error);
                    init = retryable != null;
                    if (init)
                    {
                        init = !ExceptionFactory.B(retryable);
                        if (!init)
                        {
                            throw retryable;
                        }

                        result = retryable;
                    }
                    else
                    {
                        throw error;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Verify given exception.
        /// </summary>
        private bool ShouldRetry(CodedException error)
        {
            // A positive value from fD replaces maxRetries for this check and every later one.
            // Zero or less keeps the current limit.
            int requestedRetries = ExceptionFactory.fD(error);
            bool init = requestedRetries > 0;
            if (init)
            {
                this.maxRetries = requestedRetries;
            }

            // Once retryCount reaches maxRetries, the failure is added to errors. Every recorded
            // error is then replaced by its L form marked with SetSuppressed(true), and false ends
            // the caller's loop.
            init = this.retryCount < this.maxRetries;
            if (!init)
            {
                this.errors.Add(error);
                int index = 0;

                while (index < this.errors.lK())
                {
                    Exception recorded = this.errors.RX(index);
                    DriverException suppressed = ExceptionFactory.L(recorded);
                    suppressed.SetSuppressed(true);
                    this.errors.N(index, (CodedException)suppressed);
                    index++;
                }
                
                return false;
            }

            int requestedWait = ExceptionFactory.fg(error);
            init = requestedWait > 0;
            if (init)
            {
                this.waitTime = requestedWait;
            }

            this.Pause(this.waitTime);
            // The delay doubles only when fg is negative. For example, with waitTime 2000 and
            // maxWaitTime 3000, a negative fg pauses 2000 and sets the next wait to 3000 (4000
            // capped). An fg of 0 pauses 2000 and keeps it, and an fg of 500 pauses 500 and keeps
            // 500.
            init = requestedWait >= 0;
            if (!init)
            {
                this.waitTime *= 2;
                init = this.maxWaitTime > 0;
                if (init)
                {
                    this.waitTime = Math.Min(this.waitTime, this.maxWaitTime);
                }
            }

            return true;
        }

        /// <summary>
        /// Throw error if this is not an ok result.
        /// </summary>
        private void ThrowIfFailed(bool first)
        {
            // Errors are cleared after every success, so a non-empty list means the last run
            // failed. first picks the oldest error and false picks the newest, and an error for
            // which s gives a value is replaced by fI's result before it is thrown.
            bool init = this.errors.lK() == 0;
            if (!init)
            {
                CodedException failure = first ? this.errors.RX(0) : this.errors.RX(this.errors.lK() - 1);
                init = ExceptionFactory.s(failure) == null;
                if (!init)
                {
                    failure = ExceptionFactory.fI(failure);
                }

                throw failure;
            }
        }

        /// <summary>
        /// This method executes the request.
        /// </summary>
        public void ExecuteOrThrow(bool first)
        {
            try
            {
                this.ExecuteWithRetry();
            }
            catch (Exception error)
            {
                // Any exception escaping the loop is converted by u before it propagates, so
                // ThrowIfFailed runs only when the loop finished normally.
                throw ExceptionFactory.u(error);
            }

            this.ThrowIfFailed(first);
        }

        public void ExecuteWithRetry()
        {
            bool flag = false;
            // Only CodedException is caught, so other exception types leave the loop at once. A
            // success resets retryCount and internalRetries and re-reads waitTime from settings,
            // so the next call starts fresh.
            while (!this.IsExhausted())
            {
                CodedException failure = null;

                try
                {
                    this.innerOperation.ExecuteWithRetry();
                    flag = true;
                    this.retryCount = 0;
                    this.waitTime = RetryPolicy.ReadWaitTime(this.settings);
                    this.internalRetries = 0;
                    break;
                }
                catch (CodedException error)
                {
                    failure = this.CheckError(error, false);
                }

                // A null failure repeats without counting a retry. Otherwise ShouldRetry decides,
                // and RecordRetry counts the attempt before the next pass.
                if (failure != null)
                {
                    if (this.ShouldRetry(failure))
                    {
                        this.RecordRetry(failure);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // errors is cleared only after a success. When retries run out, it keeps the recorded
            // failures for GetErrors and ThrowIfFailed.
            if (flag)
            {
                this.errors.Clear();
            }
        }
        
        /// <summary>
        /// Runs the inner ExecuteWithRetry once with no handling, so any exception it throws
        /// escapes the retry logic of whichever caller used it.
        /// </summary>
        public void RunInnerOperation()
        {
            this.innerOperation.ExecuteWithRetry();
        }

        /// <summary>
        /// This method executes the request and returns the resulting records.
        /// </summary>
        public ValueList<IStringList> ExecuteForResultWithRetry()
        {
            bool flag = false;
            ValueList<IStringList> items = null;
            while (!this.IsExhausted())
            {
                CodedException failure = null;
                try
                {
                    items = this.innerOperation.ExecuteForResultWithRetry();
                    flag = true;
                    this.retryCount = 0;
                    this.internalRetries = 0;
                    this.waitTime = RetryPolicy.ReadWaitTime(this.settings);
                    break;
                }
                catch (CodedException error)
                {
                    failure = this.CheckError(error, true);
                }

                if (failure != null)
                {
                    if (this.ShouldRetry(failure))
                    {
                        this.RecordRetry(failure);
                        // Unlike ExecuteWithRetry, a retry here also runs the inner
                        // ExecuteWithRetry immediately, before the next result attempt.
                        this.RunInnerOperation();
                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (flag)
            {
                this.errors.Clear();
            }

            // items stays null unless an attempt succeeded.
            ValueList<IStringList> result = items;
            return result;
        }

        /// <summary>
        /// This method gets the listing of exceptions that occurred processing the request, if any.
        /// </summary>
        public ValueList<CodedException> GetErrors()
        {
            // Returns the list itself, so its contents change with later calls and are cleared by
            // the next success.
            ValueList<CodedException> result = this.errors;
            return result;
        }

        /// <summary>
        /// Determine whether no more attempts should be made.
        /// </summary>
        private bool IsExhausted()
        {
            bool flag;
            // A counter can be past its bound when a call starts. For example, fD may have lowered
            // maxRetries below retryCount on an earlier failed call, and then the next call makes
            // no attempt at all.
            if (this.internalRetries > 2)
            {
                flag = true;
            }
            else
            {
                if (this.retryCount > this.maxRetries)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }

            return flag;
        }


        /// <summary>
        /// Handle given error.
        /// </summary>
        private void RecordRetry(CodedException error)
        {
            // The error is counted and kept before logging, so errors lists the retried failures
            // in order. Logging happens only when settings is a DataConnection, at level 2 in
            // InfoConnect.
            this.retryCount++;
            this.errors.Add(error);
            bool init = !(this.settings is DataConnection);
            if (!init)
            {
                DataConnection connection = (DataConnection)this.settings;
                int level = 2;
                LogCategory category = LogCategory.InfoConnect;
                object message = StringFormatter.j("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
                                    {
                        this.retryCount,
                        StringUtil.hR(error)
                                    });
                connection.VJ(level, category, message, new object[0]);
            }
        }

        /// <summary>
        /// Get waittime in given settings.
        /// </summary>
        public static int ReadWaitTime(ConfigReader settings)
        {
            int waitTime;
            int num = 0;
            try
            {
                // The wait is resolved in order from the RetryWaitTime local property, then the
                // RetryWaitTime option in LdapConnectionFactory.Options, then 2000. A value of -1
                // or less, or a CodedException while reading, falls through to the next source.
                num = StringUtil.nJ(settings.GetLocalProperty("RetryWaitTime"), -1);
            }
            catch (CodedException)
            {
                num = -1;
            }

            bool init = num > -1;
            if (!init)
            {
                init = LdapConnectionFactory.Options.r(ConnectionFlag.RetryWaitTime) > -1;
                if (init)
                {
                    waitTime = LdapConnectionFactory.Options.r(ConnectionFlag.RetryWaitTime);
                }
                else
                {
                    waitTime = 2000;
                }
            }
            else
            {
                waitTime = num;
            }

            int result = waitTime;
            return result;
        }

        /// <summary>
        /// Get retry attempts in given settings.
        /// </summary>
        public static int ReadMaxRetries(ConfigReader settings)
        {
            int retries;
            int num = 0;
            try
            {
                // The same order applies with MaximumRequestRetries, and the final default is 4.
                num = StringUtil.nJ(settings.GetLocalProperty("MaximumRequestRetries"), -1);
            }
            catch (CodedException)
            {
                num = -1;
            }

            bool init = num > -1;
            if (!init)
            {
                init = LdapConnectionFactory.Options.r(ConnectionFlag.MaximumRequestRetries) > -1;
                if (init)
                {
                    retries = LdapConnectionFactory.Options.r(ConnectionFlag.MaximumRequestRetries);
                }
                else
                {
                    retries = 4;
                }
            }
            else
            {
                retries = num;
            }

            int result = retries;
            return result;
        }
    }
}
