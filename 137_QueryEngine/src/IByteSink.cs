/*
 * Single-method sink that accepts a slice of a byte array.
 */
namespace QueryEngine {
	internal interface IByteSink {
		void Write(byte[] buffer, int offset, int count);
	}

}
