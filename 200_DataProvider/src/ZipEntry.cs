/*
 * Mutable record for one archive entry. The entry streams read and set DataLength, Data,
 * FileIndex, Crc, IsFinished and IsDone on it. It also provides static conversions between Unix
 * milliseconds and Windows file time.
 */
using System;

namespace DataProvider
{
    internal sealed class ZipEntry
    {
        public string Comment = "";
        public bool IsDirectory = false;
        public int Version = 0;
        public bool IsDone = false;
        public long DataLength = 0L;
        public int Crc = 0;
        public bool IsFinished = false;
        public bool IsDirty = false;
        public StreamWrapper Data = null;
        public long LocalHeaderLength = 0L;
        public int FileIndex = 0;
        public long HeaderOffset;
        public long CompressedSize;
        public long UncompressedSize;
        public long DataOffset;

        public ZipEntry() {
        }
        /// <summary>
        /// True only for an entry not marked done that still has a positive DataLength.
        /// </summary>
        public bool HasPendingData() {
            bool pending = !IsDone && DataLength > 0L;
            if (pending) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds the epoch gap in milliseconds, then multiplies by 10000 because one millisecond is
        /// 10000 ticks of 100 ns. Unix 0 therefore maps to the gap times 10000. FromWindowsFileTime
        /// divides first, which drops any sub-millisecond ticks.
        /// </summary>
        public static long ToWindowsFileTime(long unixMillis) {
            long n = GetEpochOffset();
            long @long = (unixMillis + n) * 10000L;
            return @long;
        }
        public static long FromWindowsFileTime(long fileTime) {
            long n = GetEpochOffset();
            long @long = fileTime / 10000L - n;
            return @long;
        }
        private static long GetEpochOffset() {
            // Computed lazily as the millisecond difference between the two DateTime values below.
            // A value of 0 means not yet computed.
            if (epochOffset == 0L) {
                int i = 1;
                DateTime dateTime = new DateTime(1970, i, i);
                DateTime dateTime2 = new DateTime(1601, i, i);
                long num = (long)(dateTime - dateTime2).TotalMilliseconds;
                epochOffset = num;
            }
            return epochOffset;
        }
        static long epochOffset = 0L;
    }
}
