namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply the IValueWriter and IBlockWriter members.
	/// </summary>
	interface IBatchWriter : IValueWriter, IBlockWriter
	{
		void ReportFlags(int code, int count, bool[] flags);
		void WriteBatch(string first, string second, int code, string third, string fourth, string fifth);

		void WriteBatchRow(string first, string second, string third, int code, string fourth, string fifth, long size, string sixth, string seventh, string eighth, bool flag, string ninth);
    }
}
