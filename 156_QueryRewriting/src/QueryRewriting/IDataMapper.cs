/*
 * Declares fifteen mapping calls over strings, codes, counts, flag arrays, long offsets and byte
 * data. Several take long runs of same-typed strings, so argument order is the only check on which
 * value goes where.
 */
namespace QueryRewriting
{
	internal interface IDataMapper
	{
		void MapDataQuad(string first, string second, string third, string fourth);

		void MapDataCount(int count);

		void MapDataText(int code, string text);

		/// <summary>
		/// Takes an int start and length together with the flag array.
		/// </summary>
		void MapDataFlags(int start, int length, bool[] flags);

		void MapDataPair(string key, string value);

		void MapDataTriple(int code, string key, string value);

		void MapDataName(string name, string value);

		/// <summary>
		/// Eleven parameters: three strings, a long offset, five more strings, then two bools;
		/// swapped strings or bools still compile.
		/// </summary>
		void MapDataFull(string first, string second, string third, long offset, string fourth, string fifth, string sixth, string seventh, string eighth, bool flag, bool option);

		/// <summary>
		/// Seven parameters: a code, two strings, a long offset, then three strings.
		/// </summary>
		void MapDataRecord(int code, string first, string second, long offset, string third, string fourth, string fifth);

		void MapDataLabel(string label, string value);

		/// <summary>
		/// Takes a code, two long bounds and an int length.
		/// </summary>
		void MapDataSpan(int code, long start, long end, int length);

		/// <summary>
		/// The byte array leads, followed by three strings and a flag array.
		/// </summary>
		void MapDataBlob(byte[] data, string first, string second, string third, bool[] flags);

		void MapDataKey(string key);

		void MapDataIndex(int index);

		void MapDataChunk(int code, long offset, int length, byte[] data);
	}
}
