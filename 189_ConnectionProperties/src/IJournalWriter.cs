namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply WriteHeader and WriteBody from IBlockWriter.
	/// </summary>
	interface IJournalWriter : IBlockWriter
	{
		void WriteEntry(int code, string text);

		void WriteRecord(string name, int code, string text);

		void WriteInfo(int code, string text);

		void WriteCode(int code);

		void WriteLabel(int code, string label);

		void WritePair(string key, string value);

		void WriteDetail(int code, string name, string text);

		void WriteFlags(string name, bool[] flags);

		void WriteSummary(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteStatus(string name, int code, string text);

		void EndBlock(int code);

		void WriteData(int code, long offset, int length, byte[] data);
    }
}
