/*
 * Receives field definitions, boolean masks over fields, skips, and value bytes located by
 * position and length.
 */
namespace BigQueryConnector
{
    internal interface IMaskWriter
    {
        void SetMask(int index, bool[] mask);
        void Skip(int count);
        void AddField(string name, int index, int type, string path, bool[] mask);
        void SetFields(string[] names, bool[] mask);
        void WriteValue(byte[] data, string name, long position, int length);
    }
}
