/*
 * Checks for a mapped value and exposes a column's bytes as a slice with its text encoding.
 */
namespace QueryEngine {
	internal interface IBinaryColumnReader {
		bool HasMappedValue(int ordinal, int mapping);
		bool GetBinaryContent(int ordinal, out byte[] data, out int offset, out int length, out System.Text.Encoding encoding);
	}

}
