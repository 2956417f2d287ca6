/*
 * Purges expired entries from the Soo it was given. o starts a System.Threading.Timer that fires
 * at once and then every 15 seconds. Each tick walks the key list from l() and removes every key
 * whose SoZ entry reports P() as true, and K disposes the timer.
 */
using EvdeFen.Raldebex.SDK.CSV;
using EvdeFen.Raldebex.SDK.Core;

namespace rvp220H {
    internal sealed class SoW{
        private Soo cache;

        private System.Threading.Timer timer = null;

        public SoW(Soo cache) {
            this.cache = cache;
        }

        /// <summary>
        /// Calling o while the timer exists does nothing; after K, it starts a new timer.
        /// </summary>
        public void o() {
            if (timer != null) {
                return;
            }
            timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTimer), null, 0, 15000);
        }

        private void RemoveExpired() {
            // Keys are taken as an array first, so removals do not disturb the loop; null entries
            // are skipped.
            string[] keys = this.cache.l();
            foreach (string key in keys) {
                SoZ entry = this.cache.T(key);
                if (entry != null && entry.P())
                {
                    this.cache.r(key);
                }
                
            }
        }

        public void K() {
            if (timer != null) {
                timer.Dispose();
            }
            timer = null;
        }

        private void OnTimer(object state) {
            RemoveExpired();
        }

    }

}
