namespace QueryEngine {
    /// <summary>
    /// Checks the cache every 15 seconds, starting at once, and removes entries that have timed
    /// out.
    /// </summary>
    internal sealed class CacheCleanupTimer {
        private QueryResultCache cache;

        private System.Threading.Timer timer = null;

        public CacheCleanupTimer(QueryResultCache cache)
        {
            this.cache = cache;
        }

        public void Start()
        {
            if (timer != null) {
                return;
            }

            timer = new System.Threading.Timer(OnTick, null, 0, 15000);
        }

        private void RemoveExpired()
        {
            string[] keys = cache.GetKeys();

            foreach (string key in keys) {
                // An entry can be removed between taking the key snapshot and this lookup. In that
                // case the lookup returns null and the entry is skipped.
                TimeoutWatch entry = cache.GetEntry(key);

                if (entry != null && entry.IsTimedOut()) {
                    cache.Remove(key);
                }
            }
        }

        public void Stop()
        {
            // Disposing stops future callbacks, but a tick that is already running may still
            // finish.
            if (timer != null) {
                timer.Dispose();
            }

            timer = null;
        }

        private void OnTick(object state)
        {
            RemoveExpired();
        }
    }
}
