/*
 * Adds retries around delegate calls. vA builds a vv only when L is also a CSo, and that CSo then
 * receives every error. vv.Cu invokes the delegate and retries when vE.yC matches the exception
 * against vu or Ft, sleeping between attempts for the time from Crv.c or a positive i() from the
 * vu. The number of retries comes from Crv.a. Failures that cannot be retried are passed to
 * handler.f and rethrown, and handler.y can also stop the retries.
 */
using System;
using System.Threading;

namespace ljo230d
{
    internal class CrP : WP
    {
        public override void vA()
        {
            bool b = !(L is CSo);
            if (!b)
            {
                // L is passed twice, once as PG and once cast to CSo; the cast is only valid
                // because of the check above.
                bqv = new vv(L, (CSo)L, o);
            }
            else
            {
                bqv = null;
            }
        }
        internal sealed class vv : WG
        {
            private int waitTime;
            private int maxRetries;
            private PG owner;
            private CSo handler;
            private Dv properties;
            public vv(PG c, CSo d, Dv e)
            {
                owner = c;
                handler = d;
                properties = e;
                // Both settings are read once at construction, so each call to Cu uses the values
                // that were current when this vv was built.
                waitTime = Crv.c(e);
                maxRetries = Crv.a(e);
            }
            public override object Cu(Delegate c, object[] d)
            {
                object result = null;
                int attempt = 0;
                // delay starts at waitTime and is replaced, never added to, when a vu reports a
                // positive i(); this loop never doubles it.
                int delay = waitTime;
                Exception failure = null;
                Exception retryError = null;
                while (true)
                {
                    try
                    {
                        // attempt counts invocations, so with maxRetries 4 the delegate can run
                        // five times: failures on attempts 1 to 4 pass attempt <= maxRetries, and
                        // a failure on attempt 5 stops.
                        attempt++;
                        result = c.DynamicInvoke(d);
                        failure = null;
                        break;
                    }
                    catch(Exception ex)
                    {
                        bool canRetry = attempt <= maxRetries && (vE.yC(ex, typeof(vu)) || vE.yC(ex, typeof(Ft)));
                        if (!canRetry)
                        {
                            // DynamicInvoke wraps an exception thrown by the target in a
                            // TargetInvocationException, so the inner exception is the one
                            // reported and later rethrown.
                            if (ex.InnerException != null)
                            {
                                handler.f(ex.InnerException);
                                failure = ex.InnerException;
                            }
                            else
                            {
                                handler.f(ex);
                                failure = ex;
                            }
                            break;
                        }
                        // A vu found in the exception sets the delay; without one, the Ft is
                        // looked up so it can be logged and offered to handler.y.
                        retryError = vE.yj(ex, typeof(vu));
                        if (retryError != null)
                        {
                            if (((vu)retryError).i() > 0)
                            {
                                delay = ((vu)retryError).i();
                            }
                        }
                        else
                        {
                            retryError = vE.yj(ex, typeof(Ft));
                        }
                        if (retryError == null)
                        {
                            handler.f(ex);
                            break;
                        }
                        if (properties.En() != null)
                        {
                            FG logger = properties.En();
                            object[] args = new object[]{attempt, vE.nc(retryError)};
                            logger.k(1, lv.S.e("Core"), CNN.P("Retrying the request attempt number [{0}] after finding error: {1}", args), new object[0]);
                        }
                        // Sleeps on the calling thread, so each retry blocks the caller for delay
                        // milliseconds.
                        System.Threading.Thread.Sleep(delay);
                        // handler.y decides whether another attempt is made; false ends the loop
                        // with the exception, unwrapped one level as above.
                        if (!handler.y(retryError))
                        {
                            failure = ex.InnerException != null ? ex.InnerException : ex;
                            break;
                        }
                    }
                }
                if (failure != null)
                {
                    throw failure;
                }
                return result;
            }
        }
    }
}
