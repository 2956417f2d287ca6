/*
 * Attaches a retrying interceptor to a proxy when the wrapped object can filter exceptions.
 * RetryingDelegateInvoker calls the delegate through DynamicInvoke and retries while the error
 * yields a retryable or connection error and the attempts stay within maxRetries. Between attempts
 * it sleeps and asks the filter whether to continue. The wait time and retry limit come from
 * RetryPolicy's settings readers.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>
    /// Special connection with retry abilities
    /// </summary>
    internal class RetryingDelegateFactory : ProxyBase
    {
        public override void Release()
        {
            // Interceptor is installed only when Inner implements IExceptionFilter; otherwise it
            // is set to null. Inner serves as both data source and filter, and Host supplies the
            // settings.
            bool init = this.Inner is IExceptionFilter;
            if (!init)
            {
                this.Interceptor = null;
            }
            else
            {
                this.Interceptor = new RetryingDelegateFactory.RetryingDelegateInvoker(this.Inner, (IExceptionFilter)this.Inner, this.Host);
            }
        }

        /// <summary>
        /// Retry functionality handler.
        /// </summary>
        internal sealed class RetryingDelegateInvoker : CallInterceptor
        {
            
            private int waitTime;

            private int maxRetries;

            private IDataSource dataSource;

            private IExceptionFilter filter;

            private ConfigReader settings;

            /// <summary>
            /// Create an instance of a request handler around given function.
            /// </summary>
            public RetryingDelegateInvoker(IDataSource dataSource, IExceptionFilter filter, ConfigReader settings)
            {
                this.dataSource = dataSource;
                this.filter = filter;
                this.settings = settings;
                // Both limits are read once here, so later changes to the settings do not reach
                // this invoker.
                this.waitTime = RetryPolicy.ReadWaitTime(settings);
                this.maxRetries = RetryPolicy.ReadMaxRetries(settings);
            }

            /// <summary>
            /// Invokes the delegate, retrying on retryable errors.
            /// </summary>
            public override object Ow(Delegate method, object[] arguments)
            {
                object value = null;
                int attempt = 0;
                // delay starts at the configured wait and changes only when fg gives a positive
                // value. It never grows between attempts, unlike the doubling in RetryPolicy.
                int delay = this.waitTime;
                Exception failure = null;
                Exception cause = null;
                while (true)
                {
                    try
                    {
                        attempt++;
                        // DynamicInvoke wraps exceptions from the target in
                        // TargetInvocationException, which is why the inner exception is what gets
                        // rethrown.
                        value = method.DynamicInvoke(arguments);
                        failure = null;
                        break;
                    }
                    catch (Exception error)
                    {
                        CodedException retryable = ExceptionFactory.s(error);
                        CodedException connectionError = ExceptionFactory.fr(error);
                        // Retrying stops when neither s nor fr gives a value, or when attempt has
                        // passed maxRetries; with maxRetries 4 the delegate runs at most five
                        // times. On this exit the filter's V receives the unwrapped failure.
                        if (!((retryable != null || connectionError != null) && attempt <= this.maxRetries))
                        {
                            if (error.InnerException != null)
                            {
                                failure = error.InnerException;
                            }
                            else
                            {
                                failure = error;
                            }

                            this.filter.V(failure);
                            break;
                        }

                        // A retryable error takes precedence over a connection error as the cause
                        // that is logged and passed to the filter.
                        if (retryable != null)
                        {
                            int requestedWait = ExceptionFactory.fg(retryable);
                            if (requestedWait > 0)
                            {
                                delay = ExceptionFactory.fg(retryable);
                            }

                            cause = retryable;
                        }
                        else
                        {
                            cause = connectionError;
                        }

                        // Logging is skipped when UO returns null; otherwise it goes out at level
                        // 1 in the Core category.
                        if (this.settings.UO() != null)
                        {
                            CommandContext context = this.settings.UO();
                            int level = 1;
                            LogCategory category = LogCategory.Core;
                            object message = StringFormatter.j("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
                                                    {
                                    attempt,
                                    StringUtil.hR(cause)
                                    });
                            context.VV(level, category, message, new object[0]);
                        }

                        // The sleep happens before the filter is asked, so a refusal from T still
                        // costs one full delay. The unwrapped error is then thrown without calling
                        // V.
                        System.Threading.Thread.Sleep(delay);
                        if (!this.filter.T(cause))
                        {
                            if (error.InnerException != null)
                            {
                                failure = error.InnerException;
                            }
                            else
                            {
                                failure = error;
                            }

                            break;
                        }
                    }
                }

                // failure is set only on the exits that stop retrying. A success clears it and
                // returns the delegate's value.
                if (failure != null)
                {
                    throw failure;
                }

                object result = value;
                return result;
            }
        }
    }
}
