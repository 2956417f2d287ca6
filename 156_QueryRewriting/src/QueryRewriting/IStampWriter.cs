/*
 * Declares six stamp writes over byte blocks, flags, name-code-value pairs, coded text, names and
 * keyed triples.
 */
namespace QueryRewriting
{
	internal interface IStampWriter
	{
		/// <summary>
		/// The bytes come first, then three strings and an int offset and length.
		/// </summary>
		void WriteStampBlock(byte[] data, string first, string second, string third, int offset, int length);

		void WriteStampFlagged(byte[] data, string first, string second, string third, bool flag);

		/// <summary>
		/// A name, code and value are followed by an int length.
		/// </summary>
		void WriteStampPair(string name, int code, string value, int length);

		void WriteStampCode(int code, string text);

		void WriteStampName(string name);

		void WriteStampTriple(int code, string key, string value);
	}
}
