/*
 * Try-pattern decode of an indexed chunk into a byte segment and its text encoding.
 */
using System.Text;

namespace DataProviderSettings {
    internal interface IDecodeChunk {
        bool TryDecode(int index, out byte[] buffer, out int offset, out int length, out Encoding encoding);
    }
}
