namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply WriteHeader and WriteBody from IBlockWriter.
	/// </summary>
	interface ILineWriter : IBlockWriter
	{
		void WriteRecord(string name, int code, string text);

		void WriteFooter(int code, string text);

		void WriteLine(int code, string text);

		void WriteBlank(int count);

		void WriteData(int code, long offset, int length, byte[] data);

		void Commit(int code);
    }
}
