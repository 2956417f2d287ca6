/*
 * Extends IStreamWriter2 with twelve data writes. They cover pairs, quads, coded text, tags,
 * counts, named values, a five-string record with a flag, an end marker, chunks with offset and
 * length, and a mixed record of a string array, text and flags.
 */
namespace QueryRewriting
{
	internal interface IDataWriter : IStreamWriter2
	{
		void WriteDataPair(string key, string value);

		/// <summary>
		/// Three strings are followed by a byte array, with no offset or length.
		/// </summary>
		void WriteDataBlob(string first, string second, string third, byte[] data);

		void WriteDataQuad(string first, string second, string third, string fourth);

		void WriteDataCode(int code, string text);

		void WriteDataTag(int code, string tag);

		void WriteDataCount(int count);

		void WriteDataText(int code, string text);

		void WriteDataName(string name, string value);

		void WriteDataRecord(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteDataEnd(int code);

		void WriteDataChunk(int code, long offset, int length, byte[] data);

		/// <summary>
		/// The values array and the flags array are separate, and the signature does not tie their
		/// lengths together.
		/// </summary>
		void WriteDataMixed(string name, string[] values, string text, bool[] flags);
	}
}
