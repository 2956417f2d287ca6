/*
 * Runs inner.lM and inner.lh with retries. A vu, thrown directly or found in the inner chain of an
 * Fa, makes the call sleep and try again. An Fa in which vE.yj finds an Ft counts as a failure,
 * and when that Ft is an lr the session reached through properties is reset. The loop ends after
 * maxAttempts recorded retries or two failures. A success resets the counters and clears the error
 * list that K returns.
 */
using System;
using System.Threading;

namespace ljo230d
{
    internal class Crv : Cmz
    {
        private Dv properties;
        /// <summary>
        /// attempts counts the retries recorded by RecordRetry, and failures counts Ft failures; a
        /// success resets both.
        /// </summary>
        private int attempts;
        private int waitTime;
        private int maxAttempts;
        private int failures;
        private Cmz inner;
        /// <summary>
        /// Each vu that caused a retry is kept here and cleared after a success, so after exhausted
        /// retries K still holds them.
        /// </summary>
        private Car<vu> errors;
        public Crv(Dv b, Cmz d)
        {
            properties = b;
            inner = d;
            errors = new Car<vu>();
            attempts = 0;
            waitTime = c(b);
            maxAttempts = a(b);
            failures = 0;
        }
        public void lM()
        {
            bool succeeded = false;
            // Example with maxAttempts 4: four vu errors in a row record four retries,
            // RetriesExhausted becomes true, and lM returns without throwing and without a fifth
            // run.
            while (!RetriesExhausted())
            {
                vu retryError = null;
                try
                {
                    inner.lM();
                    succeeded = true;
                    // waitTime is reset with the counters, so a doubled wait does not carry over
                    // to the next call.
                    attempts = 0;
                    waitTime = c(properties);
                    failures = 0;
                    break;
                }
                catch (vu ex)
                {
                    retryError = ex;
                }
                catch (Fa ex)
                {
                    System.Exception failure = vE.yj(ex, typeof(Ft));
                    bool sessionReset = false;
                    if (failure != null)
                    {
                        // An lr failure calls LC and U((CCG)2) on the session before the failure
                        // is counted.
                        if (failure is lr)
                        {
                            sessionReset = true;
                            CCE session = FindSession(properties);
                            if (session != null)
                            {
                                session.LC();
                                session.U((CCG)2);
                            }
                        }
                        failures++;
                        // The first Ft failure loops again at once, without a wait. The second one
                        // rethrows, and after a session reset a new Fa built from ex.g() and
                        // ex.L() is thrown instead of the original.
                        if (failures >= 2)
                        {
                            if (sessionReset)
                            {
                                throw new Fa(ex.g(), ex.L());
                            }
                            throw;
                        }
                    }
                    else
                    {
                        // Any other Fa is retried only when a vu sits in its inner chain;
                        // otherwise it is rethrown unchanged.
                        retryError = FindRetryError(ex);
                        if (retryError == null)
                        {
                            throw;
                        }
                    }
                }
                if (retryError != null)
                {
                    // A positive i() replaces the wait, and the sleep comes before RecordRetry,
                    // which may double it. Example: with waitTime 2000 and i() of -1, this sleeps
                    // 2000 and the next wait is 4000.
                    if (retryError.i() > 0)
                    {
                        waitTime = retryError.i();
                    }
                    System.Threading.Thread.Sleep(waitTime);
                    RecordRetry(retryError);
                }
            }
            if (succeeded)
            {
                errors.Clear();
            }
        }
        /// <summary>
        /// Runs inner.lM once with no retry; lh uses it to run inner.lM again before the next read.
        /// </summary>
        public void P()
        {
            inner.lM();
        }
        public Car<ICF> lh()
        {
            bool succeeded = false;
            Car<ICF> rows = null;
            while (!RetriesExhausted())
            {
                vu retryError = null;
                try
                {
                    rows = inner.lh();
                    succeeded = true;
                    attempts = 0;
                    failures = 0;
                    waitTime = c(properties);
                    break;
                }
                catch (vu ex)
                {
                    retryError = ex;
                }
                catch (Fa ex)
                {
                    System.Exception failure = vE.yj(ex, typeof(Ft));
                    if (failure != null)
                    {
                        if (failure is lr)
                        {
                            CCE session = FindSession(properties);
                            if (session != null)
                            {
                                session.LC();
                                session.U((CCG)2);
                            }
                        }
                        // Unlike lM, lh calls P after each Ft failure and after each vu retry, so
                        // inner.lM runs before inner.lh is tried again; an exception from P
                        // escapes this loop.
                        P();
                        failures++;
                        if (failures >= 2)
                        {
                            // lh has no session-reset variant of this throw, so the original Fa is
                            // rethrown.
                            throw;
                        }
                    }
                    else
                    {
                        retryError = FindRetryError(ex);
                        if (retryError == null)
                        {
                            throw;
                        }
                    }
                }
                if (retryError != null)
                {
                    if (retryError.i() > 0)
                    {
                        waitTime = retryError.i();
                    }
                    System.Threading.Thread.Sleep(waitTime);
                    RecordRetry(retryError);
                    P();
                }
            }
            if (succeeded)
            {
                errors.Clear();
            }
            // When the retries run out, the loop ends without throwing and rows is still null.
            return rows;
        }
        public Car<vu> K()
        {
            return errors;
        }
        private bool RetriesExhausted()
        {
            return failures >= 2 || attempts >= maxAttempts;
        }
        private void RecordRetry(vu error)
        {
            attempts++;
            // A negative i() doubles the wait for the next attempt and zero keeps it; a positive
            // value was already applied by the caller.
            if (error.i() < 0)
            {
                waitTime *= 2;
            }
            errors.Add(error);
            // Logging happens only when properties is also an oC.
            if (properties is oC)
            {
                oC logger = (oC)properties;
                object[] args = new object[]{attempts, vE.nc(error)};
                logger.fR(2, lv.C, CNN.P("Retrying the request attempt number [{0}] after finding error: {1}", args), new object[0]);
            }
        }
        /// <summary>Gets the wait time in milliseconds between retry requests.</summary>
        public static int c(Dv b)
        {
            int wait;
            try
            {
                // RetryWaitTime is used when it gives 0 or more. A value of -1 or an Fa from
                // reading it counts as unset, and then the value from IBI.O.r((uNv)120) is used
                // when it is not -1, else 2000.
                wait = vE.pr(b.ER("RetryWaitTime"), - 1);
            }
            catch(Fa)
            {
                wait = - 1;
            }
            if (wait > - 1)
            {
                return wait;
            }
            if (IBI.O.r((uNv)120) > - 1)
            {
                return IBI.O.r((uNv)120);
            }
            return 2000;
        }
        public static int a(Dv b)
        {
            int retries;
            try
            {
                // The fallbacks run in order: MaximumRequestRetries, then IBI.O.r((uNv)72), then
                // 4. Any result of 0 or less becomes 1. Example: a setting of 0 passes the first
                // check and is raised to 1 by the second.
                retries = vE.pr(b.ER("MaximumRequestRetries"), - 1);
            }
            catch(Fa)
            {
                retries = - 1;
            }
            if (retries <= - 1)
            {
                retries = IBI.O.r((uNv)72) > - 1 ? IBI.O.r((uNv)72) : 4;
            }
            if (retries <= 0)
            {
                retries = 1;
            }
            return retries;
        }
        private vu FindRetryError(Fa b)
        {
            // Walks the chain from b's inner exception and returns the first vu, or null when
            // there is none.
            System.Exception current = b.InnerException;
            while (current != null)
            {
                if (current is vu)
                {
                    return (vu)current;
                }
                current = current.InnerException;
            }
            return null;
        }
        private CCE FindSession(Dv b)
        {
            if (!(b is oC))
            {
                return null;
            }
            // Follows fZ() from ED() until a CCE is found; returns null when properties is not an
            // oC or the chain holds no CCE.
            PG handler = ((oC)b).ED();
            while (handler != null)
            {
                if (handler is CCE)
                {
                    return (CCE)handler;
                }
                handler = handler.fZ();
            }
            return null;
        }
    }
}
