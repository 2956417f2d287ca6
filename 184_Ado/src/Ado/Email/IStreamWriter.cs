/*
 * ReadFlags takes an index and a bool array; Seek, Send and Validate work with flag arrays, and
 * AppendBytes writes at a long offset.
 */
namespace Ado.Email {
    internal interface IStreamWriter {
        void ReadFlags(int index, bool[] flags);
        void Seek(int position);
        void Send(string name, int offset, int length, string value, bool[] flags);
        void Validate(string[] names, bool[] flags);
        void AppendBytes(byte[] data, string name, long offset, int length);
    }
}
