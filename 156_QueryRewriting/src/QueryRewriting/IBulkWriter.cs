/*
 * Extends IBlockWriter with fourteen bulk write methods. Most take a name and an int code followed
 * by flags, labels, tags, lists or binary data. Several take parallel arrays such as flags, sizes,
 * names and values, and the signatures do not tie their lengths together.
 */
namespace QueryRewriting
{
	internal interface IBulkWriter : IBlockWriter
	{
		/// <summary>
		/// A count is passed beside four arrays; the signature fixes no link between that count and
		/// the array lengths.
		/// </summary>
		void WriteBulkIndexed(string first, string second, string third, int count, int[] indexes, bool[] flags, int[] sizes, string[] names);

		/// <summary>
		/// Five strings are followed by five arrays of mixed element types, so a mismatched order
		/// fails to compile only where the types differ.
		/// </summary>
		void WriteBulkFlagged(string first, string second, string third, string fourth, string fifth, bool[] flags, string[] names, bool[] options, int[] sizes, string[] values);

		void WriteBulkValue(string name, int code, string value);

		void WriteBulkFlags(string name, int code, bool[] flags);

		void WriteBulkLabel(string name, int code, string label);

		void WriteBulkTag(string name, int code, string tag);

		/// <summary>
		/// Twelve parameters: a name and code, five strings, a count, text, a long offset, a value
		/// and a flag array. Adjacent strings share a type, so swapping them still compiles.
		/// </summary>
		void WriteBulkRecord(string name, int code, string first, string second, string third, string fourth, string fifth, int count, string text, long offset, string value, bool[] flags);

		void WriteBulkBlob(string name, int code, byte[] data, int length, string text);

		void WriteBulkName(string name);

		void WriteBulkList(string name, int code, string[] values, string first, string second, string third, string fourth);

		void WriteBulkBinary(string name, int code, string first, string second, string third, string fourth, string fifth, long offset, byte[] data);

		/// <summary>
		/// Order is name, value, code, unlike the name, code, value order of WriteBulkValue; both
		/// strings share a type, so swapping them still compiles.
		/// </summary>
		void WriteBulkPair(string name, string value, int code);

		/// <summary>
		/// Six strings precede the code, and another string and string array follow it.
		/// </summary>
		void WriteBulkFull(string first, string second, string third, string fourth, string fifth, string sixth, int code, string text, string[] values, string value, int count);

		void WriteBulkQuad(string name, int code, string first, string second);
	}
}
