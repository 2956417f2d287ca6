/*
 * Holds one static char array, which stays null until some caller assigns it.
 */
namespace SqlCommandTranslation {
    internal class CharBufferHolder {
        internal static char[] CharBuffer;
    }
}
