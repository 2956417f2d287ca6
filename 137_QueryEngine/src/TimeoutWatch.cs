using EvdeFenRaldebexNS.cie;

namespace QueryEngine
{
    /// <summary>
    /// Utility class to keep track of the amount of time that  the driver has spent in a particular method invocation.
    /// This is used to implement the Timeout, CommandTimeout, and ConnectionTimeout properties.
    /// </summary>
    internal class TimeoutWatch
    {
        /// <summary>
        /// Both fields are fixed at construction, so one watch measures elapsed time from a single
        /// starting point for every later check.
        /// </summary>
        private long startTime;
        private int timeoutSeconds;

        /// <summary>
        /// Creates a new TimeoutWatch object.
        /// </summary>
        /// <param name="timeout">Number of seconds before a requested operation should timeout. A value of -1 implies that the operation will never timeout.</param>
        public TimeoutWatch(int timeout)
        {
            startTime = ByteCopy.R();
            timeoutSeconds = timeout;
        }

        /// <summary>
        /// Returns 'true' to indicate that a method has timed out and the current operation should be aborted.
        /// </summary>
        /// <returns>Whether the operation should be aborted.</returns>
        public bool IsTimedOut()
        {
            // The timeout is in seconds and the difference of ByteCopy.R() values is compared
            // against seconds * 1000; with 30 seconds the watch reports a timeout once more than
            // 30000 units have passed. A value of -1 disables the check.
            bool timedOut = timeoutSeconds != -1 && ByteCopy.R() - startTime > (timeoutSeconds * 1000);
            return timedOut;
        }

        /// <summary>
        /// Returns 'true' to indicate that a method call has timed out.
        /// </summary>
        /// <param name="timeout">Number of seconds to wait before timing out.</param>
        /// <returns>Whether the operation should be aborted.</returns>
        public bool IsTimedOutAfter(int timeout)
        {
            // Uses the caller's timeout rather than the stored one, so a single watch can test
            // several limits against one start time.
            bool timedOut = timeout != -1 && ByteCopy.R() - startTime > (timeout * 1000);
            return timedOut;
        }
    }
}
