namespace QueryRewriting
{
	/// <summary>
	/// Extends IStreamWriter2 with seven attribute writes that take codes, keys, three to six
	/// strings, a flag array, or strings paired with byte data.
	/// </summary>
	internal interface IAttributeWriter : IStreamWriter2
	{
		void WriteAttributeBlob(string name, string value, byte[] data);

		void WriteAttributeCode(int code, string text);

		void WriteAttributePair(int code, string key, string value);

		void WriteAttributeTriple(string first, string second, string third);

		/// <summary>
		/// Takes six strings in a row, so only argument order separates them at the call site.
		/// </summary>
		void WriteAttributeRecord(string first, string second, string third, string fourth, string fifth, string sixth);

		void WriteAttributeFlags(string name, bool[] flags);

		void WriteAttributeChunk(string first, string second, string third, byte[] data);
	}
}
