namespace fi240Q
{
    /// <summary>
    /// TimeStampVector implements a fixed width (8 bytes) vector of timestamp values which could be null. 
    /// A validity buffer (bit vector) is maintained to track which elements in the vector are null.
    /// </summary>
    internal sealed class TimeStampVector : FixedWidthVector
    {
        public TimeStampVector(heB A_0) : base(A_0)
        {
        }

        /// <summary>
        /// One 64-bit value per element.
        /// </summary>
        public override object ReadValue(int p)
        {
            object result = valueBuffer.n(p);
            return result;
        }

        public override long GetLong(int p)
        {
            long result = valueBuffer.n(p);
            return result;
        }
    }
}
