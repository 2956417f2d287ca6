/*
 * Decodes fixed-width decimals: element i occupies byteWidth bytes starting at i * byteWidth in
 * the value buffer, and those bytes go to hAF together with scale and precision. When the field's
 * B() is not 2, the bytes are reversed in place first. ReadValue and GetValue differ only in
 * calling hAF.C or hAF.w.
 */
namespace fi240Q
{
    internal sealed class DecimalVector : FixedWidthVector
    {
        private int scale;
        private int precision;
        private int byteWidth;

        public DecimalVector(heB field, int precision, int scale, int typeWidth) : base(field)
        {
            this.scale = scale;
            this.precision = precision;
            // A typeWidth of 128 gives 16 bytes per element, so index 3 starts at byte 48.
            byteWidth = typeWidth / 8;
        }

        public override object ReadValue(int index)
        {
            int j1 = index * byteWidth;
            byte[] bytes = valueBuffer.C((int)j1, (int)byteWidth);
            object result1;
            if (this.GetField().B() == 2)
            {
                result1 = hAF.C(bytes, scale, precision);
            }
            else
            {
                ReverseBytes(bytes);
                result1 = hAF.C(bytes, scale, precision);
            }

            return result1;
        }

        public override object GetValue(int index)
        {
            int j1 = index * byteWidth;
            byte[] bytes = valueBuffer.C(j1, byteWidth);
            object result1;
            if (this.GetField().B() == 2)
            {
                result1 = hAF.w(bytes, scale, precision);
            }
            else
            {
                ReverseBytes(bytes);
                result1 = hAF.w(bytes, scale, precision);
            }

            return result1;
        }

        /// <summary>
        /// Swaps pairs from both ends toward the middle; with 16 bytes, i runs from 0 to 7, and an
        /// odd length leaves the middle byte in place.
        /// </summary>
        private void ReverseBytes(byte[] w)
        {
            for (int i = 0; i < w.Length / 2; ++i)
            {
                byte temp = w[w.Length - i - 1];
                w[w.Length - i - 1] = w[i];
                w[i] = temp;
            }
        }
    }
}
