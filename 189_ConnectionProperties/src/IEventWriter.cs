namespace ConnectionProperties
{
	/// <summary>
	/// WriteEntry and WriteBlob are overloaded. The byte-array WriteBlob is told apart from the
	/// coded one by its leading argument.
	/// </summary>
	interface IEventWriter
	{
		void WriteEntry(int code, string text);

		void WriteRecord(string name, int code, string text);

		void WriteKey(int code, string key);

		void Skip(int count);

		void WriteName(int code, string name);

		void WriteValue(string name, string value);

		void WriteDetail(int code, string name, string text);

		void WriteFlags(string name, bool[] flags);

		void WriteSummary(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteBlob(byte[] data, string first, string second, string third, bool[] flags);

		void WriteTail(string text);

		void WriteEntry(int code);

		void WriteHead(string name, int code, string text);

		/// <summary>
		/// Here the offset is a long and comes before the length and data. IFieldEmitter.WriteBlob
		/// orders these differently.
		/// </summary>
		void WriteBlob(int code, long offset, int length, byte[] data);
    }
}
