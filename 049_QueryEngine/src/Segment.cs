/*
 * Wraps a value together with a short offset and length, given either directly or read from a
 * SegmentInfo, which the second constructor also keeps as the source. No member changes these
 * fields after construction.
 */
namespace QueryEngine
{
    internal sealed class Segment<T>
    {
        private T value;
        private short offset;
        private short length;
        /// <summary>
        /// Both constructors set this to true and no member clears it, so IsReady returns true for
        /// every instance.
        /// </summary>
        private bool ready;
        /// <summary>
        /// Stays at its default when the first constructor is used.
        /// </summary>
        private SegmentInfo source;

        public Segment(T value, short offset, short length)
        {
            this.value = value;
            this.offset = offset;
            this.length = length;
            this.ready = true;
        }

        public Segment(T value, SegmentInfo info)
        {
            this.value = value;
            this.offset = info.X;
            // A null info.i gives a length of 0, while info.X is used as the offset as it is.
            this.length = info.i.HasValue ? info.i.Value : ((short) 0);
            this.ready = true;
            this.source = info;
        }

        public T GetValue() =>
            this.value;

        public short GetOffset() =>
            this.offset;

        public short GetLength() =>
            this.length;

        public bool IsReady() =>
            this.ready;

        public SegmentInfo GetSource() =>
            this.source;
    }
}
