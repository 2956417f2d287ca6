namespace QueryEngine {
	/// <summary>
	/// Writes whole or sliced character arrays and marks document begin and end.
	/// </summary>
	internal interface ITextBufferWriter {
		void WriteChars(char[] chars);
		void WriteRange(char[] chars, int offset, int count);
		void BeginDocument();
		void EndDocument();
	}
}
