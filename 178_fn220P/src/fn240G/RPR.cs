using System;
using System.Security.Cryptography;

namespace fn240G
{
    /// <summary>
    /// Helper for using RandomNumberGenerator class
    /// </summary>
    internal sealed class RPR : System.Random
    {
        /// <summary>
        /// Every random value comes from this cryptographic provider, so the base Random seed and
        /// algorithm are never used.
        /// </summary>
        private RandomNumberGenerator randomGenerator = new RNGCryptoServiceProvider();
        /// <summary>
        /// Reused scratch buffer of four bytes, shared by Next and NextDouble, so one instance must
        /// not be used from several threads at once.
        /// </summary>
        private byte[] intBuffer = new byte[sizeof(uint)];

        /// <summary>
        /// Returns a nonnegative random number.
        /// </summary>
        /// <value>A 32-bit signed integer greater than or equal to zero and less than or equal to <see cref="F:System.Int32.MaxValue" />.</value>
        public override int Next()
        {
            NextBytes(this.intBuffer);
            // Masking clears the sign bit, so the result lies in 0 to Int32.MaxValue; for example
            // bytes FF FF FF FF give -1, which masks to 2147483647.
            int r = BitConverter.ToInt32(this.intBuffer, 0) & int.MaxValue;
            return r;
        }

        /// <summary>
        /// Returns a nonnegative random number less than the specified maximum.
        /// </summary>
        /// <param name="maxValue">The exclusive upper bound of the random number to be generated. maxValue must be greater than or equal to zero.</param>
        /// <returns>
        /// A 32-bit signed integer greater than or equal to zero, and less than maxValue; that is, the range of return values includes zero but not maxValue.
        /// </returns>
        /// <exception cref="T:System.ArgumentOutOfRangeException">maxValue is less than zero.</exception>
        public override int Next(int maxValue)
        {
            if (maxValue < 0)
            {
                throw new ArgumentOutOfRangeException("maxValue");
            }
            
            // A maxValue of zero yields zero, through the equal-bounds path of the two-argument
            // overload.
            int r = Next(0, maxValue);
            return r;
        }

        /// <summary>
        /// Returns a random number within a specified range.
        /// </summary>
        /// <param name="minValue">The inclusive lower bound of the random number returned.</param>
        /// <param name="maxValue">The exclusive upper bound of the random number returned. maxValue must be greater than or equal to minValue.</param>
        /// <returns>
        /// A 32-bit signed integer greater than or equal to minValue and less than maxValue; that is, the range of return values includes minValue but not maxValue. If minValue equals maxValue, minValue is returned.
        /// </returns>
        /// <exception cref="T:System.ArgumentOutOfRangeException">minValue is greater than maxValue.</exception>
        public override int Next(int minValue, int maxValue)
        {
            if (minValue > maxValue)
            {
                throw new ArgumentOutOfRangeException("minValue is greater than maxValue.");
            }

            // Scales a fraction in [0, 1) onto the span, shifts it down by half and rounds, then
            // clamps into [minValue, maxValue]. For 0 and 10 a fraction of 0.99 gives 9.4, which
            // rounds to 9. The clamp can still return maxValue itself when the fraction is near 1,
            // and it returns minValue when both bounds are equal.
            int r = (int)Math.Min(Math.Max(Math.Round(minValue + ((NextDouble() * (maxValue - minValue))) - 0.5, 0, MidpointRounding.AwayFromZero), minValue), maxValue);
            return r;
        }

        /// <summary>
        /// Fills the elements of a specified array of bytes with random numbers.
        /// </summary>
        /// <param name="buffer">An array of bytes to contain random numbers.</param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">buffer is null.</exception>
        public override void NextBytes(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentOutOfRangeException("buffer");
            }

            // Fills the whole buffer; an empty array asks for zero bytes.
            Rgb.l(randomGenerator, buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Returns a random number between 0.0 and 1.0.
        /// </summary>
        /// <returns>
        /// A double-precision floating point number greater than or equal to 0.0, and less than 1.0.
        /// </returns>
        public override double NextDouble()
        {
            NextBytes(this.intBuffer);
            uint n = BitConverter.ToUInt32(this.intBuffer, 0);
            // Dividing by 2^32 rather than UInt32.MaxValue keeps the result below 1.0; the largest
            // input gives 4294967295 / 4294967296.
            double r = (n / ((double)System.UInt32.MaxValue + 1.0));
            return r;
        }
    }
}
