using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// Bit operations on integers.
    /// </summary>
    internal class BitHelper {

        /// <summary>
        /// Gets the upper 16 bits of the argument.
        /// </summary>
        /// <param name="value">The number to take the upper 16 bits of.</param>
        /// <returns>The upper 16 bits, shifted down to the low end.</returns>
        public static int GetHighWord(int value) {
            return value >> 16 & 65535;        
        }
    }
}
