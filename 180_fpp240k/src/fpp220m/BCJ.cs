/*
 * Runs a per-query timeout on its own thread. C starts a TimeoutTask that sleeps through the
 * query's qF() seconds and, unless it is cancelled first, calls the handler's bx with the query. A
 * is called when the query ends: it cancels the task, drops it and reports whether the timeout had
 * already fired.
 */
using System;
using System.Threading;

namespace fpp220m
{
    internal sealed class BCJ
    {
        private TimeoutTask timer;
        internal BCJ()
        {
        }
        internal void C(dr query, gv handler)
        {
            timer = new TimeoutTask(query.qF(), query, handler);
            new Thread(new ThreadStart(timer.Run)).Start();
        }

        internal bool A()
        {
            bool expired = false;
            if (timer != null)
            {
                // Cancel only sets a flag, and the thread notices it within one 200 ms sleep. The
                // result is true only if the handler had already been called.
                expired = timer.Cancel();
            }
            timer = null;
            return expired;
        }
        private sealed class TimeoutTask
        {
            private int timeoutSeconds;
            private gv handler;
            private bool cancelled;
            private bool expired;
            private dr query;

            internal TimeoutTask(int seconds, dr query, gv handler)
            {
                timeoutSeconds = seconds;
                this.handler = handler;
                cancelled = false;
                expired = false;
                this.query = query;
            }
            public bool Cancel()
            {
                cancelled = true;
                return expired;
            }
            public void Run()
            {
                try
                {
                    // Counts down in 200 ms steps; for example, qF() = 3 gives 15 sleeps. Zero or
                    // negative seconds skip the loop, so the handler fires at once unless the task
                    // was already cancelled.
                    int remaining = timeoutSeconds * 1000;
                    while (remaining > 0 && !cancelled)
                    {
                        try
                        {
                            Thread.Sleep(200);
                            remaining -= 200;
                        }
                        catch (Exception)
                        {
                            // An exception while sleeping ends the task without calling the
                            // handler.
                            return;
                        }
                    }
                    if (!cancelled)
                    {
                        // expired is set before the handler runs, so a Cancel that arrives during
                        // the call still reports the timeout.
                        expired = true;
                        handler.bx(query);
                        if (Bil.dmj)
                        {
                            Console.Out.WriteLine("Timeout expired for query: " + query.qc().f().n());
                        }
                    }
                    else if (Bil.dmj)
                    {
                        Console.Out.WriteLine("Timer cancelled for query: " + query.qc().f().n());
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
