namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply the IValueWriter and IBlockWriter members.
	/// </summary>
	interface IStatWriterExt : IValueWriter, IBlockWriter
	{
		void WriteExt(string first, string second, string third, string fourth, string fifth, long size);
		void WriteKeyed(string first, string second, string third, long size);

		void WriteSpan(string first, string second, string third, long start, string fourth, long length, long total, string fifth, string sixth);
		void ReportFlags(int code, int count, bool[] flags);

		void WriteIndex(string first, string second, string third, string fourth);
		void WriteOffset(int code, string name, long offset, long length, string text);
    }
}
