namespace fi240Q
{
    /// <summary>
    /// FixedSizeBinaryVector implements a fixed width vector of
    /// binary values whose width comes from the field type.
    /// </summary>
    internal sealed class FixedSizeBinaryVector : FixedWidthVector
    {
        /// <summary>
        /// Starts at -1 and is loaded from the field type on the first read, then kept.
        /// </summary>
        private int byteWidth = -1;

        public FixedSizeBinaryVector(heB A_0) : base(A_0)
        {
        }

        public override object ReadValue(int p)
        {
            object result;

            if (byteWidth < 0)
            {
                byteWidth = ((heR)het.T(field)).F();
            }

            // Returns byteWidth bytes starting at p * byteWidth.
            result = valueBuffer.C(p * byteWidth, byteWidth);

            return result;
        }
    }
}
