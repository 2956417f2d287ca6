/*
 * Tracks the state of a running operation behind a lock and decides when to tell an attached Njt
 * canceller to stop it. Callers attach the canceller with F and a mode with L. After that, iX, iY
 * and ia call the canceller's n only while the state is NjK.A. The lock object is handed out
 * through iS, so Njt takes this same lock when it flags cancellation or changes the state through
 * aa.
 */
namespace dmp230t
{
    using System.Threading;

    internal sealed class NjE : NjR
    {
        private NjK state = NjK.A;
        private Lxz mode;
        private object syncRoot = new object();
        /// <summary>
        /// Set by the first qualifying iX call, so only a second such call reaches the canceller.
        /// </summary>
        private bool armed = false;
        private Njt canceller;
        public void F(Njt f)
        {
            this.canceller = f;
        }
        public void L(Lxz value)
        {
            this.mode = value;
        }
        /// <summary>
        /// Cancels only on the second call in mode Lxz._: the first call just sets armed, and the
        /// next one calls n. In any other mode, or with no canceller, nothing happens.
        /// </summary>
        public void iX()
        {
            if (this.canceller != null)
            {
                if (this.ip() == NjK.A)
                {
                    if (this.mode == Lxz._)
                    {
                        if (this.armed)
                        {
                            this.canceller.n();
                        }
                        else
                        {
                            this.armed = true;
                        }
                    }
                }
            }
        }
        public void iY()
        {
            if (this.canceller != null)
            {
                if (this.ip() == NjK.A)
                {
                    this.canceller.n();
                }
            }
        }
        /// <summary>
        /// Unlike iY, this reads the state field directly instead of taking the lock through ip.
        /// </summary>
        public void ia()
        {
            if (this.canceller != null)
            {
                if (this.state == NjK.A)
                {
                    this.canceller.n();
                }
            }
        }
        /// <summary>
        /// Writes the state without taking syncRoot, unlike aa.
        /// </summary>
        public void iJ()
        {
            this.state = NjK.iJ;
        }
        public NjK ip()
        {
            NjK current;
            bool lockTaken = false;
            object lockObject = default;
            try
            {
                Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
                current = this.state;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
            return current;
        }
        /// <summary>
        /// Hands out the lock so Njt can hold it across its own check and state change.
        /// </summary>
        public object iS()
        {
            object lockObject = this.syncRoot;
            return lockObject;
        }
        public void aa(NjK value)
        {
            bool lockTaken = false;
            object lockObject = default;
            try
            {
                Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
                this.state = value;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }
    }
}
