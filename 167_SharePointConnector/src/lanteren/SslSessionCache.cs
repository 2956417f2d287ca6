namespace lanteren {
    using System.Collections;

    /*
     * This class is a cache for SSL session IDs.
     *
     * <p>Caching session IDs is critical to reducing the cost of using SSL
     * connections. When connections are opened in rapid succession and the
     * SSL sessions are reused, there is much less need to do slow operations
     * such as RSA encryption and decryption.
     */
    internal sealed class SslSessionCache {
        private Hashtable sessions = new Hashtable();
        private object sync = new object();
        private int maxSize = 200;

        /// <summary>
        /// Adding an id whose key already exists replaces the earlier entry instead of adding a
        /// second one.
        /// </summary>
        public void Add(SslSessionId a) {
            lock (sync) {
                LBL.d(sessions, a.GetKey(), a);
                // Each add grows the table by at most one, so removing the oldest entry brings it
                // back to maxSize, and expired entries are cleared as well.
                if (LBL.I(sessions) > maxSize) {
                    Prune();
                }
            }
        }

        public SslSessionId Get(byte[] a) {
            string info = SslSessionId.ToKey(a);
            lock (sync) {
                SslSessionId result = (SslSessionId)LBL.B(sessions, info);
                if (result != null) {

                    // Expired entries are removed when looked up, so they are never returned.
                    if (!result.IsValid()) {
                        LBL.d(sessions, info, null);
                        result = null;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Runs only under the lock held by Add.
        /// </summary>
        private void Prune() {
            IEnumerator a;
            SslSessionId b = null;
            Lsn c = (new Lsn());
            a = LBL.o(sessions);
            while (a.MoveNext()) {
                string d = (string)a.Current;
                SslSessionId f = (SslSessionId)LBL.B(sessions, d);
                if (f != null) {
                    if (!f.IsValid()) {
                        // Keys are collected first and removed after the scan, because the table
                        // must not change while it is being enumerated.
                        c.Add(d);
                    }
                    if (f.IsOlderThan(b)) {
                        b = f;
                    }
                }
            }

            if (b != null) {
                LBL.d(sessions, b.GetKey(), null);
            }
            for (int g = 0; g < c.w(); ++g) {
                LBL.d(sessions, (string)(c.T(g)), null);
            }
        }
    }
}
