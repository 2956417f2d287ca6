namespace QueryRewriting
{
	/// <summary>
	/// Declares five message writes over codes, names, indexes, keyed triples and a blob with
	/// flags.
	/// </summary>
	internal interface IMessageWriter
	{
		void WriteMessageCode(int code, string text);

		void WriteMessageRecord(int code, string name, int index, string text, bool flag);

		void WriteMessageTriple(int code, string key, string value);

		/// <summary>
		/// The name and code come first, then the bytes, three strings and a flag array.
		/// </summary>
		void WriteMessageBlob(string name, int code, byte[] data, string first, string second, string third, bool[] flags);

		void WriteMessageValue(string name, int code, string value);
	}
}
