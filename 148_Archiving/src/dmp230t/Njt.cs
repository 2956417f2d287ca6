/*
 * Cancels a running query by its server thread id, working with its owner NjR through the lock the
 * owner hands out from iS. The owner must be set through h before n or w is called, since both
 * lock on it. n only flags this object as cancelled. Under the same lock, w checks that flag; if
 * it is unset, w sends KILL QUERY for the stored thread id and moves the owner to NjK.Dc.
 */
namespace dmp230t
{
    using System;
    using System.Threading;

    internal sealed class Njt
    {
        private Ec settings;
        private int threadId;
        private bool cancelled;
        private NjR owner;
        public Njt(Ec settings, int threadId)
        {
            this.cancelled = false;
            this.settings = settings;
            this.threadId = threadId;
        }
        public void h(NjR value)
        {
            this.owner = value;
        }
        public void n()
        {
            bool lockTaken = false;
            object lockObject = default;
            try
            {
                Monitor.Enter(lockObject = this.owner.iS(), ref lockTaken);
                this.cancelled = true;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// The check and the kill happen under one lock, so a call to n cannot slip in between
        /// them. Once n has run, later w calls do nothing.
        /// </summary>
        public void w()
        {
            bool lockTaken = false;
            object lockObject = default;
            try
            {
                Monitor.Enter(lockObject = this.owner.iS(), ref lockTaken);
                if (!this.cancelled)
                {
                    dmp230t.Njt.KillQuery(this.settings, this.threadId);
                    // aa takes the same lock again on this thread, which Monitor allows because it
                    // is reentrant.
                    this.owner.aa(NjK.Dc);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }
        private static void KillQuery(Ec settings, int threadId)
        {
            Njd connection = null;
            NjU command;
            try
            {
                // Uses a fresh connection built from the stored settings, not any connection held
                // elsewhere.
                connection = dmp230t.Njf.M(settings, true);
                connection.h();
                command = new NjU("KILL QUERY " + threadId, 1, connection);
                command.E();
            }
            catch (Exception ex)
            {
                if (connection != null)
                {
                    if (connection.fI() != null)
                    {
                        connection.fI().F(0, "", fi.wq(ex));
                    }
                }
            }
            finally
            {
                // T is called on the connection whether or not the kill succeeded, and its own
                // errors are reported the same way.
                if (connection != null)
                {
                    try
                    {
                        connection.T();
                    }
                    catch (Exception ex)
                    {
                        if (connection.fI() != null)
                        {
                            connection.fI().F(0, "", fi.wq(ex));
                        }
                    }
                }
            }
        }
    }
}
