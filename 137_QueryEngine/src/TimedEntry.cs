/*
 * Pairs a value with a timestamp; IsExpired holds once elapsed time reaches seconds times 1000.
 */
namespace QueryEngine {
    internal sealed class TimedEntry {
        public long Timestamp;

        public object Value;

        public bool IsExpired(int seconds)
        {
            long elapsed = ByteCopy.R() - Timestamp;

            return elapsed >= seconds * 1000;
        }
    }
}
