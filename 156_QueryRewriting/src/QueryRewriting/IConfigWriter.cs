/*
 * Extends IStreamWriter2 with fourteen configuration writes. They cover key and value arrays,
 * coded text, tags, counts, pairs, flags, a five-string record with a flag, an indexed value, a
 * keyed triple, an end marker and a blob.
 */
namespace QueryRewriting
{
	internal interface IConfigWriter : IStreamWriter2
	{
		/// <summary>
		/// keys and values arrive as separate arrays, and the signature does not tie their lengths
		/// together.
		/// </summary>
		void WriteConfigLists(string name, string value, string[] keys, string[] values);

		void WriteConfigPairs(string[] keys, string[] values);

		/// <summary>
		/// WriteConfigCode and WriteConfigText share the int-and-string signature.
		/// </summary>
		void WriteConfigCode(int code, string text);

		void WriteConfigValue(string name, int code, string value);

		void WriteConfigTag(int code, string tag);

		void WriteConfigCount(int count);

		void WriteConfigText(int code, string text);

		void WriteConfigPair(string key, string value);

		void WriteConfigFlags(string name, bool[] flags);

		void WriteConfigRecord(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteConfigIndexed(string name, int index, string value);

		void WriteConfigTriple(int code, string key, string value);

		void EndConfig(int code);

		/// <summary>
		/// The blob carries a code, a long offset, an int length and the bytes, with no name.
		/// </summary>
		void WriteConfigBlob(int code, long offset, int length, byte[] data);
	}
}
