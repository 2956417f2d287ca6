/*
 * Runs the operation carried by an envelope and retries it when it fails. Execute takes the
 * envelope out of the holder and hands it to Dispatch, which sends it down the report-writer path
 * or the named-binding path. A FilterClause error, whether thrown directly or nested inside a
 * CdcException, leads to a sleep and another attempt, up to maxRetries. An authentication error
 * inside a CdcException instead gets one immediate re-dispatch. Attach supplies the connection,
 * the wait time and the retry budget; without it maxRetries stays 1.
 */
using System;

namespace QueryEngine
{
    internal class RetryingExecutor2 : IErrorReporter
    {
        /// <summary>
        /// Counts the retries recorded during the current Execute call and is reported in the retry
        /// log message.
        /// </summary>
        private int attempt;
        /// <summary>
        /// Sleep length in milliseconds before the next attempt, as Thread.Sleep takes it.
        /// </summary>
        private int waitTime;
        private int maxRetries;
        /// <summary>
        /// Never reset, so each instance allows at most two authentication re-dispatches over its
        /// whole lifetime.
        /// </summary>
        private int authRetries;
        private string targetName;
        private IDocumentNode node;
        private Exception lastError;
        protected internal DataConnection Logger;
        public RetryingExecutor2(string name, IDocumentNode source)
        {
            node = source;
            targetName = name;
            attempt = 0;
            this.authRetries = 0;
            maxRetries = 1;
        }
        public void Execute(IValueHolder holder)
        {
            bool succeeded = false;
            bool flag;
            // The holder must contain an Envelope2, or this cast throws InvalidCastException.
            Messaging.Envelope2 envelope = (Messaging.Envelope2)holder.GetHeldValue();
            // The attempt counter is an instance field, so it and the last error are cleared here
            // and each call starts with a full budget of retries.
            attempt = 0;
            this.lastError = null;
            while (attempt < maxRetries)
            {
                FilterClause retryError = null;
                try
                {
                    Dispatch(envelope);
                    // After a success, attempt and waitTime are reset so the backoff doubling from
                    // earlier retries does not carry into the next call.
                    attempt = 0;
                    waitTime = RetryingExecutor.GetRetryWaitTime((IResultSource)this.Logger);
                    succeeded = true;
                    break;
                }
                catch (FilterClause clauseError)
                {
                    retryError = clauseError;
                }
                catch (CdcException providerError)
                {
                    Exception authError = StringUtil.MC(providerError, typeof(AuthException));
                    // The authentication path is skipped when no AuthException is found or two
                    // authentication retries are already used.
                    flag = authError == null || !(this.authRetries < 2);
                    if (!flag)
                    {
                        // Only a ConnectionFault triggers a refresh through a new RetryingProxy;
                        // other authentication errors are re-dispatched directly.
                        flag = !(authError is ConnectionFault);
                        if (!flag)
                        {
                            RetryingProxy proxy = new RetryingProxy(this.Logger, null);
                            proxy.A(AuthMode.Refresh);
                        }
                        // This re-dispatch is outside the try, so anything it throws leaves
                        // Execute with no further retries.
                        Dispatch(envelope);
                        this.authRetries++;
                        succeeded = true;
                        break;
                    }
                    else
                    {
                        // Any other provider error is retried only if a FilterClause is nested in
                        // it; otherwise the original exception is rethrown by throw, keeping its
                        // stack.
                        retryError = FindRetryableError(providerError);
                        flag = !(retryError == null);
                        if (!flag)
                        {
                            throw;
                        }
                    }
                }
                flag = retryError == null;
                if (!flag)
                {
                    // A positive target index replaces the wait, so an index of 500 gives a 500 ms
                    // sleep. Zero or a negative index keeps the current wait.
                    flag = retryError.GetTargetIndex() <= 0;
                    if (!flag)
                    {
                        waitTime = retryError.GetTargetIndex();
                    }
                    // Sleeping before RecordRetry means any doubling applies to the next attempt.
                    // With a 1000 ms wait and an index of -1, this sleep is 1000 ms and the next
                    // is 2000 ms.
                    System.Threading.Thread.Sleep(waitTime);
                    RecordRetry(retryError);
                }
            }
            flag = succeeded;
            if (!flag)
            {
                // If maxRetries is zero or less the loop never runs, lastError stays null and
                // Execute returns without dispatching.
                flag = this.lastError == null;
                if (!flag)
                {
                    throw this.lastError;
                }
            }
        }
        public string GetTargetName()
        {
            string name = targetName;
            return name;
        }
        internal void Attach(DataConnection connection)
        {
            this.Logger = connection;
            waitTime = RetryingExecutor.GetRetryWaitTime((IResultSource)this.Logger);
            maxRetries = RetryingExecutor.GetMaxRequestRetries(this.Logger);
        }
        private void Dispatch(Messaging.Envelope2 envelope)
        {
            // A report writer is checked before a string, and any other value throws an
            // "Unsupported operation" error.
            bool other = !(envelope.y is IReportWriter);
            if (!other)
            {
                ExecuteReport((IReportWriter)envelope.y, envelope);
            }
            else
            {
                other = !(envelope.y is string);
                if (!other)
                {
                    ExecuteNamed((string)envelope.y, envelope);
                }
                else
                {
                    throw ErrorFactory2.g("CoreException", "Unsupported operation.", new object[0]);
                }
            }
        }
        private void ExecuteReport(IReportWriter writer, Messaging.Envelope2 envelope)
        {
            envelope.a.br(writer, node);
        }
        private void ExecuteNamed(string name, Messaging.Envelope2 envelope)
        {
            Binding binding = envelope.E.F(name);
            bool missing = !(binding != null);
            if (!missing)
            {
                // The target is cast to RowWrapper, and Tj runs between R(true) and R(false) on
                // it.
                IDocumentNode target = envelope.a.Na();
                ((RowWrapper)(object)target).R(true);
                StringUtil.Tj(node, target, false);
                ((RowWrapper)(object)target).R(false);
                // When wF accepts binding.E, GE is called with binding.S; otherwise a Publisher
                // built from U, J and E is sent to the statement host's destination.
                missing = !StringUtil.wF(binding.E);
                if (!missing)
                {
                    envelope.a.GE(binding.S);
                }
                else
                {
                    Publisher publisher = new Publisher((string)null);
                    Destination destination = ((IStatementHost)(object)envelope.a).M();
                    publisher.O(binding.U, binding.J, binding.E, (string)null, (string)null);
                    publisher.Gb(destination);
                }
            }
            else
            {
                throw ErrorFactory2.g("CoreException", "Unsupported operation.", new object[0]);
            }
        }
        private void RecordRetry(FilterClause error)
        {
            // With maxRetries at 3, three recorded failures end the loop and lastError is
            // rethrown.
            attempt++;
            bool fixedWait = error.GetTargetIndex() >= 0;
            if (!fixedWait)
            {
                waitTime *= 2;
            }
            this.lastError = error;
            fixedWait = this.Logger == null;
            if (!fixedWait)
            {
                DataConnection connection = this.Logger;
                string format = "Retrying the request attempt number [{0}] after finding error: {1}";
                object[] args = new object[2];
                args[0] = attempt;
                args[1] = StringUtil.jE(error);
                connection.WriteLog(MessageFormatter.F(format, args), 2, "INFO", "Connec");
            }
        }
        /// <summary>
        /// Walks only the InnerException chain, not the CdcException itself, and returns the first
        /// FilterClause found, or null.
        /// </summary>
        private FilterClause FindRetryableError(CdcException error)
        {
            Exception inner = error.InnerException;
            while (inner != null)
            {
                bool other = !(inner is FilterClause);
                if (!other)
                {
                    return (FilterClause)inner;
                }
                inner = inner.InnerException;
            }
            return null;
        }
    }
}
