namespace QueryRewriting
{
	/// <summary>
	/// Declares fourteen content writes, the same kinds as IConfigWriter's minus the key/value list
	/// forms, plus a name, a blob with flags and a chunk. Unlike IConfigWriter, it does not extend
	/// IStreamWriter2.
	/// </summary>
	internal interface IContentWriter
	{
		/// <summary>
		/// WriteContentCode and WriteContentText take the same int-and-string arguments.
		/// </summary>
		void WriteContentCode(int code, string text);

		void WriteContentValue(string name, int code, string value);

		void WriteContentTag(int code, string tag);

		void WriteContentCount(int count);

		void WriteContentText(int code, string text);

		void WriteContentPair(string key, string value);

		void WriteContentTriple(int code, string key, string value);

		void WriteContentFlags(string name, bool[] flags);

		void WriteContentRecord(string first, string second, string third, string fourth, string fifth, bool flag);

		/// <summary>
		/// The byte array comes first here, followed by three strings and a flag array.
		/// </summary>
		void WriteContentBlob(byte[] data, string first, string second, string third, bool[] flags);

		void WriteContentName(string name);

		void WriteContentEnd(int code);

		void WriteContentIndexed(string name, int index, string value);

		/// <summary>
		/// The chunk takes a code, a long offset, an int length and the bytes.
		/// </summary>
		void WriteContentChunk(int code, long offset, int length, byte[] data);
	}
}
