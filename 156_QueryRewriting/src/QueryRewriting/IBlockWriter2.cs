/*
 * Extends IStreamWriter2 with twelve write methods. They cover coded text, tags, key/value pairs,
 * flag arrays, a five-string record with a flag, an indexed value, a count, a span and an end
 * marker keyed by code.
 */
namespace QueryRewriting
{
	internal interface IBlockWriter2 : IStreamWriter2
	{
		void WriteBlockCode(int code, string text);

		void WriteBlockValue(string name, int code, string value);

		void WriteBlockTag(int code, string tag);

		void WriteBlockPair(string key, string value);

		void WriteBlockFlags(string name, bool[] flags);

		/// <summary>
		/// Five strings in a row; argument order alone tells them apart.
		/// </summary>
		void WriteBlockRecord(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteBlockIndexed(string name, int index, string value);

		void WriteBlockCount(int count);

		/// <summary>
		/// Takes a long offset and an int length but no byte array, unlike the blob writers in the
		/// other writer interfaces.
		/// </summary>
		void WriteBlockSpan(int code, long offset, int length);

		void WriteBlockEnd(int code);

		void WriteBlockText(int code, string text);

		void WriteBlockTriple(int code, string key, string value);
	}
}
