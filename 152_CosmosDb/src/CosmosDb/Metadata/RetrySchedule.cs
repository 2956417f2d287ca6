/*
 * Tracks a retry back-off for a host. Each ScheduleNextRetry takes the next delay, sets
 * nextRetryTime in seconds from GetUnixSeconds and calls host.t(), until the delays run out. state
 * is a bit field read by the Is* methods; RequestStop ORs in 16, while the other setters replace
 * the whole value.
 */
namespace CosmosDb.Metadata {
    internal class RetrySchedule {
        private IRetryHost host;
        private long lastAttemptTime = 0L;
        private int retryIndex = 0;
        private int state = 1;
        /// <summary>
        /// Minutes, since ScheduleNextRetry multiplies by 60: 1, 3, 10, 30, 60, 120, 600 and 1440.
        /// </summary>
        private readonly long[] RetryDelays = {1L, 3L, 10L, 30L, 60L, 120L, 10L * 60L, 1440L};
        private long nextRetryTime;
        public RetrySchedule(IRetryHost retryHost) {
            host = retryHost;
        }

        public IRetryHost GetHost() {
            IRetryHost result = host;
            return result;
        }

        /// <summary>
        /// E.g. the first call sets nextRetryTime to now + 60 seconds and the eighth to now +
        /// 86400; a ninth call sets state 8 with no new time.
        /// </summary>
        public void ScheduleNextRetry() {
            if (retryIndex >= RetryDelays.Length) {
                state = 8;
            } else {
                nextRetryTime = GetUnixSeconds() + (RetryDelays[retryIndex++] * 60L);
                state = 4;
            }

            host.t();
        }

        public void RequestStop() {
            // OR keeps the other bits, so IsStopped and IsRetrying can both be true; a later
            // BeginWait, EndWait or SetIdle clears the stop bit.
            state |= 16;
        }

        public bool IsWaiting() {
            bool result = (state & 2) != 0;
            return result;
        }

        public bool IsIdle() {
            bool result = (state & 1) != 0;
            return result;
        }

        public bool IsRetrying() {
            bool result = (state & 4) != 0;
            return result;
        }

        public bool IsStopped() {
            bool result = (state & 16) != 0;
            return result;
        }

        public long GetNextRetryTime() {
            long result = nextRetryTime;
            return result;
        }

        public long GetLastAttemptTime() {
            long result = lastAttemptTime;
            return result;
        }

        public void SetLastAttemptTime(long time) {
            lastAttemptTime = time;
        }

        public static long GetUnixSeconds() {
            long result = TimeSource.D() / 1000L;
            return result;
        }

        public long GetHostTimeout() {
            long result = host.D();
            return result;
        }

        public void BeginWait() {
            host.n();
            state = 2;
        }

        public void EndWait() {
            host.t();
            state = 1;
        }

        public void SetIdle() {
            state = 1;
        }
    }
}
