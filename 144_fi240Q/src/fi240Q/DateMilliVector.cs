namespace fi240Q
{
    /// <summary>
    /// DateMilliVector implements a fixed width vector (8 bytes) of
    /// values, each a 64 bit (signed) integer.
    /// </summary>
    internal sealed class DateMilliVector : FixedWidthVector
    {
        public DateMilliVector(heB field) : base(field)
        {
        }

        /// <summary>
        /// Every element is a 64-bit value.
        /// </summary>
        public override object ReadValue(int index)
        {
            object result = valueBuffer.n(index);
            return result;
        }

        /// <summary>
        /// No width check is needed because the width is fixed.
        /// </summary>
        public override long GetLong(int index)
        {
            long result = valueBuffer.n(index);
            return result;
        }
    }
}
