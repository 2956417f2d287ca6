/*
 * Try-pattern buffer access: a bool result, plus out values for the array, offset, count and text
 * encoding at an index.
 */
using System.Text;

namespace QuickBooksAdapter {
    interface IBufferSource {
        bool TryGetBuffer(int index, out byte[] buffer, out int offset, out int count, out System.Text.Encoding encoding);
    }
}
