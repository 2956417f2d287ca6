/*
 * Appends byte-array slices, returns a byte array and reports a 64-bit length.
 */
namespace QueryEngine {
	internal interface IBufferReader {
		void Append(byte[] buffer, int offset, int count);
		byte[] ToArray();
		long GetLength();
	}
}
