/*
 * Holds the mutable state of one archive entry, from offsets, sizes and checksum to an optional
 * Content stream. Static helpers convert between millisecond times counted from 1970 and
 * 100-nanosecond ticks counted from 1601, using an epoch difference that is computed once and then
 * cached.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class FileEntry
    {
        public FileEntry() { }

        public long HeaderOffset = 0;
        public long DataOffset = 0;
        public long CompressedSize = 0;
        public long ExtraLength = 0;

        public long ContentLength = 0;
        public int Checksum = 0;

        public bool IsFinalized = false;
        public bool IsZip64 = false;
        public ByteStream Content = null;
        public long ExternalAttributes = 0;

        public bool IsEncrypted = false;
        public int Flags = 0;

        public string EntryName = "";
        public bool IsDirectory = false;
        public int CompressionMethod = 0;

        public bool HasPendingData()
        {
            // True only for an unencrypted entry whose ContentLength is positive.
            bool r = (!IsEncrypted) && (ContentLength > 0);
            return r;
        }

        // milliseconds since 1970-01-01 to 100-ns intervals since 1601-01-01
        public static long ToNtTime(long t)
        {
            // Despite its name this is 10000 ticks per millisecond; e.g. t = 0 gives EpochOffset *
            // 10000.
            long ticks_per_sec = 10000;
            long millisec;
            millisec = (t + EpochOffset) * ticks_per_sec;
            return millisec;
        }
        public static long FromNtTime(long ticks)
        {
            long ticks_per_sec = 10000;
            long t;
            // Integer division drops any part below one millisecond, so FromNtTime(ToNtTime(t))
            // returns t, but the reverse round trip can lose ticks.
            t = (ticks / ticks_per_sec) - EpochOffset;
            return t;
        }

        // milliseconds between 1601-01-01 and 1970-01-01
        private static long cachedEpochOffset = 0;
        private static long EpochOffset
        {
            get
            {
                // 0 marks the value as not yet computed; the first access takes the difference
                // between the two dates and caches it.
                if (cachedEpochOffset == 0)
                {
                    int month = 1;
                    int day = 1;
                    DateTime j = new DateTime(1970, month, day);
                    DateTime i = new DateTime(1601, month, day);
                    long milliseconds = (long)(j - i).TotalMilliseconds;
                    cachedEpochOffset = milliseconds;
                }
                return cachedEpochOffset;
            }
        }
    }
}
