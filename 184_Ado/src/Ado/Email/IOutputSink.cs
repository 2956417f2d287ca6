/*
 * Begin takes a name, and WriteBlock takes bytes, three strings and a bool flag array.
 */
namespace Ado.Email {
    internal interface IOutputSink {
        void Begin(string name);
        void WriteBlock(byte[] data, string name, string value, string extra, bool[] flags);
    }
}
