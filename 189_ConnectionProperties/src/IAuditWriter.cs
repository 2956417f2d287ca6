namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply WriteHeader and WriteBody from IBlockWriter.
	/// </summary>
	interface IAuditWriter : IBlockWriter
	{
		void WriteRecord(string name, int code, string text);

		void WritePair(string key, string value);

		void WriteEntry(int code, string text, int length);

		void WriteAction(int code, string text);

		/// <summary>
		/// WriteAction and WriteTerm each have an overload with and without text. A call passing
		/// only a code binds to the single-argument form.
		/// </summary>
		void WriteAction(int code);

		void WriteData(int code, long offset, int length, byte[] data, bool last);

		void WriteTerm(int code);

		void WriteTerm(int code, string text);
    }
}
