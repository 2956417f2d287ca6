/*
 * Converts a DateTime tick count to milliseconds past the date built in the static constructor.
 * That offset is computed once, in milliseconds.
 */
namespace quatedor {
    using System;
    internal sealed class EpochTime {
        private static long epochMillis;
        static EpochTime() {
            System.DateTime epoch = new System.DateTime(1970, 1, 1);
            System.DateTime start = new System.DateTime(1, 1, 1);
            epochMillis = (epoch - start).Ticks / 10000L;
        }
        public static long p(long ticks) {
            long millis;
            System.DateTime time = new System.DateTime(ticks);
            // Ticks with unspecified kind are taken as local time here, so the value is shifted to
            // UTC before milliseconds are taken.
            time = time.ToUniversalTime();
            millis = time.Ticks / 10000L - epochMillis;
            return millis;
        }
    }
}
