namespace ConnectionProperties
{
	interface IFieldEmitter
	{
		void WriteEntry(int code, string text);

		void WriteRecord(string name, int code, string text);

		void WriteKey(int code, string key);

		void WriteName(int code, string name);

		void WriteValue(string name, string value);

		void WriteDetail(int code, string name, string text);

		void WriteFlags(string name, bool[] flags);

		void WriteSummary(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteBlob(byte[] data, string first, string second, string third, bool[] flags);

		void WriteTail(string text);

		/// <summary>
		/// WriteEntry is overloaded with and without text.
		/// </summary>
		void WriteEntry(int code);

		void Skip(int count);

		void WriteHead(string name, int code, string text);

		/// <summary>
		/// Here the data comes before the offset and length, and the offset is an int.
		/// IEventWriter.WriteBlob takes a long offset before the data.
		/// </summary>
		void WriteBlob(int code, byte[] data, int offset, int length);
    }
}
