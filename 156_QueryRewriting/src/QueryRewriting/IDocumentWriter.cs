namespace QueryRewriting
{
	/// <summary>
	/// Extends IStreamWriter2 with nine document writes. Most take long runs of strings mixed with
	/// codes, counts, offsets, byte data and arrays, so argument order at call sites is the main
	/// thing to keep right.
	/// </summary>
	internal interface IDocumentWriter : IStreamWriter2
	{
		/// <summary>
		/// Ten parameters: five strings, a code, text, a string array, a value and a count.
		/// </summary>
		void WriteDocumentHeader(string first, string second, string third, string fourth, string fifth, int code, string text, string[] values, string value, int count);

		void WriteDocumentCode(int code, string text);

		/// <summary>
		/// Eleven parameters, ending in a long offset, a value and a flag array.
		/// </summary>
		void WriteDocumentRecord(int code, string first, string second, string third, string fourth, string fifth, int count, string text, long offset, string value, bool[] flags);

		void WriteDocumentList(int code, string[] values, string first, string second, string third, string fourth);

		void WriteDocumentCount(string name, int count);

		void WriteDocumentBlob(int code, string first, string second, string third, string fourth, string fifth, long offset, byte[] data);

		/// <summary>
		/// Four strings are followed by five arrays of mixed element types whose lengths the
		/// signature does not relate.
		/// </summary>
		void WriteDocumentFull(string first, string second, string third, string fourth, bool[] flags, string[] names, bool[] options, int[] sizes, string[] values);

		/// <summary>
		/// The byte array is followed by an int length and a string.
		/// </summary>
		void WriteDocumentChunk(int code, byte[] data, int length, string text);

		void WriteDocumentTriple(int code, string key, string value);
	}
}
