/*
 * Declares a range check, and a read that returns buffer, offset, count and encoding through out
 * parameters.
 */
namespace Ado.Email {
    internal interface IByteReader {
        bool CanRead(int index, int length);
        bool ReadBytes(int index, out byte[] buffer, out int offset, out int count, out System.Text.Encoding encoding);
    }
}
