namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply WriteHeader and WriteBody from IBlockWriter.
	/// </summary>
	interface ILogWriter : IBlockWriter
	{
		void WriteRecord(string name, int code, string text);

		void WriteComment(int code, string text);

		void WriteHint(int code, string text);

		void Begin();

		void WriteResult(int code, string text);

		void WriteZone(int code, string text);

		/// <summary>
		/// The ten-argument form has four strings before the int code. The other WriteEntry
		/// overload starts with the code, so the two are told apart by argument types.
		/// </summary>
		void WriteEntry(string first, string second, string third, string fourth, int code, string fifth, string sixth, string seventh, string eighth, string ninth);

		void WriteItem(string first, string second, string third, int code, string fourth);

		void WriteFlags(string name, string value, bool[] flags);

		void WriteOptions(string first, string second, string third, string fourth, bool[] flags);

		void End();

		void WriteCode(int code);

		/// <summary>
		/// This overload takes the code first and carries a string array, a long size and a flag
		/// array.
		/// </summary>
		void WriteEntry(int code, string first, string second, string third, string fourth, string[] values, string fifth, long size, bool[] flags);

		void WriteData(int code, string name, string text, long offset, int length, byte[] data, bool[] flags);

		void WriteState(int code, string name, string text, bool flag);
    }
}
