/*
 * Writes count characters from the char array, starting at offset.
 */
namespace DataProviderSettings {
    internal interface ICharSink {
        void Write(char[] buff, int offset, int count);
    }
}
