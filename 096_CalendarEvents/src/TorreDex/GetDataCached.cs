/*
 * Holds one column's raw bytes and hands them out in chunks, tracking how far reading has got.
 * GetData copies from the current Progress but never moves it, so the caller advances Progress
 * after each chunk. IsFinished and RemainedLength are both derived from that same counter.
 */
using CalendarEvents;
using System;

namespace TorreDex
{
    internal sealed class GetDataCached
    {
        private int columnNumber;
        internal byte[] data;
        private int progress;
        private int ntsLen;
        /// <summary>
        /// When true, IsFinished reports true whatever the progress or data length.
        /// </summary>
        private bool nullData;
        public GetDataCached(
            int columnNumber,
            byte[] data,
            int ntsLen,
            bool nullData)
        {
            this.columnNumber = columnNumber;
            this.data = data;
            this.progress = 0;
            this.ntsLen = ntsLen;
            this.nullData = nullData;
        }

        public int ColumnNumber
        {
            get { return this.columnNumber; }
        }

        /// <summary>
        /// Gets/Sets total progress on data.
        /// </summary>
        public int Progress
        {
            get { return this.progress; }
            set { this.progress = value; }
        }

        /// <summary>
        /// Gets NTS length.
        /// </summary>
        public int NTSLen
        {
            get { return ntsLen; }
        }

        public bool IsFinished
        {
            get
            {
                return this.nullData || !(this.progress < this.data.Length);
            }
        }

        public int RawLength
        {
            get { return this.data.Length; }
        }

        public int RemainedLength
        {
            // Clamped at 0, so a Progress set past the end gives 0 and not a negative count.
            get { return Math.Max(0, this.data.Length - this.progress); }
        }

        /// <summary>
        /// Copies up to length bytes starting at Progress into a new array that ends in ntsLen zero
        /// bytes. For 10 bytes of data, progress 6, length 8 and ntsLen 2, it copies 4 bytes into a
        /// 6-byte array. It returns def when progress is negative or at or past the end, or when
        /// length is not positive.
        /// </summary>
        public byte[] GetData(int length, byte[] def)
        {
            byte[] ret;
            if (!(progress <= -1 || progress >= data.Length || length <= 0))
            {
                int tgt = Math.Min(length, data.Length - progress);
                byte[] r = new byte[tgt + ntsLen];
                Array.Copy(data, progress, r, 0, tgt);
                ret = r;
            }
            else
            {
                ret = def;
            }
            return ret;
        }
    }
}
