/*
 * TryReadBlob returns its bytes through out parameters for buffer, offset, length and encoding.
 */
namespace QueryRewriting {
	internal interface IBufferReader
	{
		bool HasBlobData(int ordinal, int row);

		bool TryReadBlob(int ordinal, out byte[] data, out int offset, out int length, out System.Text.Encoding encoding);
	}
}
