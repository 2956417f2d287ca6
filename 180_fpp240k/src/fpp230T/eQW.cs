/*
 * Cancels a command after its timeout on a separate thread. X starts a polling thread. m
 * deactivates it and reports whether the timeout had already fired and called the canceller.
 * Between X and m, the flags deactivated and expired are the only state the two threads share.
 */
using System;
using System.Threading;
namespace fpp230T
{
    internal sealed class eQW
    {
        private QueryTimer timer = null;

        private sealed class QueryTimer
        {
            private int timeoutSeconds;

            private FT canceller;

            private bool deactivated;

            private bool expired;

            private vb command;

            internal QueryTimer(int timeoutSeconds, vb command, FT canceller)
            {
                this.timeoutSeconds = timeoutSeconds;
                this.canceller = canceller;
                this.deactivated = false;
                this.expired = false;
                this.command = command;
                return;
            }

            public bool Deactivate()
            {
                bool result;
                this.deactivated = true;
                result = this.expired;
                return result;
            }

            public void Run()
            {
                int remaining;
                try
                {
                    // Seconds become milliseconds polled in 200 ms sleeps: 5 s gives 5000 ms, or
                    // 25 sleeps, and deactivation is noticed within one sleep. A zero timeout
                    // skips the loop and cancels at once.
                    remaining = this.timeoutSeconds * 0x03e8;
                    while (remaining > 0x00 && !this.deactivated)
                    {
                        try
                        {
                            Thread.Sleep(0xc8);
                            remaining -= 0xc8;
                        }
                        catch (Exception)
                        {
                            // An exception while sleeping ends the thread without cancelling.
                            return;
                        }
                    }
                    // The command is cancelled only if nobody deactivated the timer during the
                    // wait.
                    if (!this.deactivated)
                    {
                        this.expired = true;
                        this.canceller.pY(this.command);
                        if (eAi.l)
                        {
                            Console.Out.WriteLine("Timeout expired; cancelled query: " + this.command.IK().s().k());
                        }
                        return;
                    }
                    if (eAi.l)
                    {
                        Console.Out.WriteLine("Timer deactivated for query: " + this.command.IK().s().k());
                    }
                }
                catch (Exception)
                {
                }
                return;
            }
        }

        internal void X(vb command, FT canceller)
        {
            Thread thread;
            // The timeout comes from the command's IC value.
            this.timer = new QueryTimer(command.IC(), command, canceller);
            thread = new Thread(new ThreadStart(this.timer.Run));
            thread.Start();
            return;
        }

        internal bool m()
        {
            bool result;
            bool expired;
            expired = false;
            if (this.timer != null)
            {
                // Tells the thread to stop and returns whether it had already expired. False when
                // no timer is running.
                expired = this.timer.Deactivate();
            }
            this.timer = null;
            result = expired;
            return result;
        }
    }
}
