/*
 * Keeps two shared collections, one of integer ids and one of CyP items, which are added to and
 * trimmed under a monitor lock on the instance. Peeks, counts and membership checks read them
 * without taking that lock. Items go through HLf.k on their way into the item collection, while
 * ids are added directly. Consumers take the entry at index 0 and then discard it with a separate
 * locked call, so reading and removing are two steps. Q releases two CDB references: it calls
 * their vve only when t is set, clears both either way and swallows IOExceptions.
 */
using System;

using System.IO;

namespace fi230D
{
    internal sealed class HLt
    {
        // Methods
        public bool E(int id)
        {
            // Membership test on pendingIds, done without taking the instance lock.
            bool contains = pendingIds.Contains(id);
            return contains;
        }

        // Instance Variables
        public int K = 0;

        public int i = 0;

        public string U = "";

        public string e = "";

        public byte[] keo = null;

        public int j = 0;

        public long kep = 0L;

        public long keq = 0L;

        public long b = 0L;

        public long H = 0L;

        public int a = 0;

        public int s = 0;

        public byte[] ker = null;

        /// <summary>
        /// Defaults to true; Q checks it before calling vve on kfg and L.
        /// </summary>
        public bool t = true;

        public bool kes = false;

        public bool r = false;

        public bool N = true;

        public bool G = false;

        public bool ket = false;

        public bool keu = false;

        public bool kev = false;

        public bool x = false;

        public int m = 3;

        public int y = 0;

        public int kew = 8;

        public int kex = 0;

        public int O = 0;

        public int d = 0;

        public long kez = 0L;

        public long kfa = 0L;

        public string kfb = "";

        public string p = "";

        public string kfc = "";

        public string kfd = "";

        public string kfe = "";

        public string kff = "";

        public CDB kfg = null;

        public CDB L = null;

        public byte[] h = null;

        public byte[] kfh = null;

        public byte[] kfi = null;

        public CDw kfj = null;

        public HLy kfk = null;

        public CDH X = new CDH();

        public sEu v = null;

        /// <summary>
        /// Ids added by w(int), read at index 0 by V and removed from there by S.
        /// </summary>
        private CDH pendingIds = new CDH();

        /// <summary>
        /// Items handed to HLf.k in C, peeked by w() and removed by D.
        /// </summary>
        private CDH pendingItems = new CDH();

        public void C(CyP item)
        {
            bool lockTaken = false;
            HLt lockObject = default;

            try
            {
                // Assigning lockObject inside the Enter call and passing lockTaken by ref lets the
                // finally block release the monitor only if it was actually acquired, which
                // matches a lock(this) block.
                System.Threading.Monitor.Enter(lockObject = this, ref lockTaken);
                HLf.k(item, pendingItems);

                return;
            }
            finally
            {
                // Double negation: Exit runs only when lockTaken is true.
                bool notTaken = !lockTaken;
                if (!notTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        public CyP w()
        {
            // Casts the head entry to CyP without locking; pair it with D to consume it.
            CyP item = (CyP)pendingItems[0];

            return item;
        }

        public void D()
        {
            bool lockTaken = false;
            HLt lockObject = default;

            try
            {
                System.Threading.Monitor.Enter(lockObject = this, ref lockTaken);
                // Drops the head entry under the lock, normally the one w() just returned.
                pendingItems.RemoveAt(0);

                return;
            }
            finally
            {
                bool notTaken = !lockTaken;
                if (!notTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        public int l()
        {
            int count = pendingItems.Count;

            return count;
        }

        public void w(int id)
        {
            bool lockTaken = false;
            HLt lockObject = default;

            try
            {
                System.Threading.Monitor.Enter(lockObject = this, ref lockTaken);
                pendingIds.Add(id);

                return;
            }
            finally
            {
                bool notTaken = !lockTaken;
                if (!notTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        public int V()
        {
            // Unboxes the head id with a cast; S removes the same position.
            int id = (int)pendingIds[0];

            return id;
        }

        public void S()
        {
            bool lockTaken = false;
            HLt lockObject = default;

            try
            {
                System.Threading.Monitor.Enter(lockObject = this, ref lockTaken);
                pendingIds.RemoveAt(0);

                return;
            }
            finally
            {
                bool notTaken = !lockTaken;
                if (!notTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        public int R()
        {
            int count = pendingIds.Count;

            return count;
        }

        public void Q()
        {
            IOException error;
            bool hasStream = kfg != null;
            if (hasStream)
            {
                try
                {
                    // IOExceptions from vvi are caught so that vve and the null assignment below
                    // still run.
                    kfg.vvi();
                }
                catch (IOException flushError)
                {
                    error = flushError;
                }

                hasStream = t;
                if (hasStream)
                {
                    try
                    {
                        kfg.vve();
                    }
                    catch (IOException closeError)
                    {
                        error = closeError;
                    }
                }

                // Cleared even when t is false, so the reference is dropped without vve being
                // called.
                kfg = null;
            }

            hasStream = L != null;
            if (hasStream)
            {
                hasStream = t;
                if (hasStream)
                {
                    try
                    {
                        L.vve();
                    }
                    catch (IOException closeError)
                    {
                        error = closeError;
                    }
                }

                // L gets no vvi call, only vve when t is set, and is then released the same way.
                L = null;
            }
        }
    }
}
