namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply the IValueWriter and IBlockWriter members.
	/// </summary>
	interface IRowWriter : IValueWriter, IBlockWriter
	{
		void ReportFlags(int code, int count, bool[] flags);

		void WriteWide(string first, string second, string third, int code, string fourth, long size, int count, string fifth, string sixth, bool flag);
		void WriteShort(string first, string second, string third, string fourth, int code, int count, string fifth);
    }
}
