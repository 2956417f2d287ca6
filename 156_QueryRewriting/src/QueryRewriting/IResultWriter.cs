/*
 * Declares eight result writes over codes, records, spans, values and blobs. Two pairs of members
 * have identical signatures and differ only in name.
 */
namespace QueryRewriting
{
	internal interface IResultWriter
	{
		void WriteResultCode(int code, string text);

		/// <summary>
		/// Eleven parameters: a code, name, index, four strings, a flag, bytes, text and a count.
		/// </summary>
		void WriteResultRecord(int code, string name, int index, string first, string second, string third, string fourth, bool flag, byte[] data, string text, int count);

		/// <summary>
		/// WriteResultSpan and WriteResultRange take the same name, start, length and text.
		/// </summary>
		void WriteResultSpan(string name, int start, int length, string text);

		void WriteResultRange(string name, int start, int length, string text);

		void WriteResultValue(string name, int code, string value);

		/// <summary>
		/// WriteResultBlob and WriteResultBlobAlt share an identical signature.
		/// </summary>
		void WriteResultBlob(string name, int code, byte[] data, string first, string second, string third, bool[] flags);

		void WriteResultBlobAlt(string name, int code, byte[] data, string first, string second, string third, bool[] flags);

		/// <summary>
		/// Order is name, code, value, the same order as WriteResultValue.
		/// </summary>
		void WriteResultPair(string name, int code, string value);
	}
}
