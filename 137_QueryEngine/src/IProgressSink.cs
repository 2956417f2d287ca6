/*
 * Accepts chunks as slices of a byte array.
 */
namespace QueryEngine {
	internal interface IProgressSink {
		void WriteChunk(byte[] buffer, int offset, int count);
	}
}
