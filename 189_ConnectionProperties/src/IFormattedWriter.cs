namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply the IValueWriter and IBlockWriter members.
	/// </summary>
	interface IFormattedWriter : IValueWriter, IBlockWriter
	{
		void WriteRow(string first, string second, string third, int code, string fourth, string fifth);

		void ReportFlags(int code, int count, bool[] flags);
		void WriteRowWithFlags(string first, string second, string third, string fourth, int code, string fifth, string sixth, long size, string seventh, bool flag);
    }
}
