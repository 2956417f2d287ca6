/*
 * Base for jobs that retry. Eb runs Dg until it succeeds, retrying only when the YO thrown is an
 * Om or has one in its inner-exception chain. Other YO errors are rethrown at once, and exceptions
 * that are not YO are not caught here.
 */
using System;

namespace lko230y
{
    internal abstract class JTl : JTm, JT
    {
        protected internal wJ R;

        protected internal abstract void Dg();

        public string g()
        {
            string result = null;
            return result;
        }

        public void Eb(Fnn b)
        {
            int attempt = 0;
            Exception failure = null;
            int verbosity = aE.Fn(R.OM("Verbosity"), 2);
            // Limits come from FGw. Once an Om supplies a delay through h(), retryDelay keeps that
            // value for all later waits.
            int maxRetries = FGw.m(R);
            int retryDelay = FGw.n(R);

            while (true)
            {
                try
                {
                    attempt++;
                    Dg();
                    break;
                }
                catch (YO error)
                {
                    Om retryable = null;

                    if (error is Om)
                    {
                        retryable = (Om)error;
                    }
                    else
                    {
                        if (aE.JV(error, typeof(Om)))
                        {
                            for (Exception innerException = error.InnerException; innerException != null; innerException = innerException.InnerException)
                                if (innerException is Om)
                                {
                                    retryable = (Om)innerException;
                                    break;
                                }
                        }
                    }

                    if (retryable == null)
                        throw;

                    // With maxRetries 3 the job runs at most four times: the fourth Om failure
                    // makes attempt 4, which exceeds 3, and that Om is thrown.
                    if (attempt > maxRetries)
                    {
                        failure = retryable;
                        break;
                    }

                    if (retryable.h() > 0)
                        retryDelay = retryable.h();
                    if (R.OH() != null && verbosity >= 2)
                        R.OH().EJ(2, "CloudJob ", Zx.A("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, aE.Ji(retryable) }));
                    // Blocks this worker thread for retryDelay milliseconds before the next
                    // attempt.
                    System.Threading.Thread.Sleep(retryDelay);
                }
            }

            if (failure != null)
                throw failure;
        }

        protected internal JTl(wJ b)
        {
            R = b;
        }
    }
}
