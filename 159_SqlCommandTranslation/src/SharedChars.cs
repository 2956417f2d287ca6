/*
 * Holds one static char array; the private constructor blocks instances from outside the class.
 */
namespace SqlCommandTranslation {
    internal class SharedChars {
        internal static char[] SharedCharBuffer;
        private SharedChars() {
        }
    }
}
