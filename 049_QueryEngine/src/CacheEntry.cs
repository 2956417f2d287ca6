/*
 * Tracks when a cache entry was created and decides whether it has expired. The entry compares the
 * elapsed Clock.O difference against a timeout multiplied by 1000, and a timeout of -1 means it
 * never expires.
 */
namespace QueryEngine
{
    internal class CacheEntry
    {
        public CacheEntry(int timeout)
        {
            created = Clock.O();
            this.timeout = timeout;
        }
        /// <summary>
        /// Uses the timeout given at construction. For example, a timeout of 30 makes the entry
        /// expired once the elapsed difference exceeds 30000.
        /// </summary>
        public bool IsExpired()
        {
            bool flag = timeout == -1;
            bool expired;
            if (flag)
            {
                expired = false;
            }
            else
            {
                long now = Clock.O();
                expired = (now - created > timeout * 1000);
            }
            return expired;
        }
        /// <summary>
        /// Ignores the stored timeout and tests against the caller's value instead, with the same
        /// -1 rule.
        /// </summary>
        public bool IsExpired(int seconds)
        {
            bool flag = seconds == -1;
            bool expired;
            if (flag)
            {
                expired = false;
            }
            else
            {
                long now = Clock.O();
                expired = (now - created > seconds * 1000);
            }
            return expired;
        }
        private long created;
        private int timeout;
    }
}
