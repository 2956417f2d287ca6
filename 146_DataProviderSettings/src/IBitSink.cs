/*
 * Receives bit flags, skip counts, named fields with offset, length and type, lists of names, and
 * named byte data at a position.
 */
namespace DataProviderSettings {
    internal interface IBitSink {
        void SetBits(int count, bool[] bits);
        void Skip(int count);
        void WriteField(string name, int offset, int length, string type, bool[] flags);
        void WriteNames(string[] names, bool[] flags);
        void WriteData(byte[] buff, string name, long position, int length);
    }
}
