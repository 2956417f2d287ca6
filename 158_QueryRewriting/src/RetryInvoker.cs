namespace QueryRewriting
{
    using System;
    using System.Reflection;
    
    
    /// <summary>
    /// Invokes an action, notifying a handler before repeated attempts and on errors.
    /// </summary>
    internal class RetryInvoker : IRowProvider
    {
        
        /// <summary>
        /// Handler notified before repeated attempts and on errors.
        /// </summary>
        private readonly IRetryHandler handler;

        /// <summary>
        /// The action to invoke.
        /// </summary>
        private readonly RetryAction action;

        /// <summary>
        /// The number of attempts made.
        /// </summary>
        private int attemptCount;

        /// <summary>
        /// Invokes the action, passing errors to the handler when there is one.
        /// </summary>
        public virtual void ExecuteWithRetry()
        {
            // The count rises before the handler check, so the first call never triggers
            // PrepareRetry and every later call does.
            attemptCount++;
            if (handler != null && attemptCount > 1)
            {
                handler.PrepareRetry();
            }

            try
            {
                this.action.Invoke();
            }
            catch (Exception error)
            {
                // Reflection wraps the real failure in TargetInvocationException, so the handler
                // receives the inner exception instead.
                if (error is TargetInvocationException)
                {
                    error = error.InnerException;
                }

                if (handler == null)
                {
                    // Without a handler the original exception is rethrown unchanged, keeping its
                    // stack trace and wrapper.
                    throw;
                }

                // With a handler the error is swallowed here; the caller sees a normal return and
                // must rely on the handler to act.
                handler.HandleError(error);
            }
        }

        /// <summary>
        /// Always returns null; this invoker yields no records.
        /// </summary>
        public virtual ValueList<IStringList> ExecuteForResultWithRetry()
        {
            ValueList<IStringList> items = null;
            return items;
        }

        /// <summary>
        /// Receives retry notifications.
        /// </summary>
        public interface IRetryHandler
        {
            /// <summary>
            /// Prepares for another attempt.
            /// </summary>
            void PrepareRetry();
            
            void HandleError(System.Exception error);
        }

        /// <summary>
        /// The action to invoke.
        /// </summary>
        public delegate void RetryAction();
    }
}
