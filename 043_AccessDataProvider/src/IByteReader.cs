/*
 * Checks whether a byte range is readable, then reads at an offset, returning data, start, length
 * and encoding.
 */
using System.Text;

namespace AccessDataProvider {
    internal interface IByteReader {
        bool CanRead(int offset, int count);
        bool TryRead(int offset, out byte[] data, out int start, out int length, out Encoding encoding);
    }
}
