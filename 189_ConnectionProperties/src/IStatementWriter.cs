namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply the IValueWriter and IBlockWriter members.
	/// </summary>
	interface IStatementWriter : IValueWriter, IBlockWriter
	{
		void ReportFlags(int code, int count, bool[] flags);

		void WriteStatement(string first, string second, string third, int code, string fourth, long size, string fifth);
		void WriteCommand(string first, string second, string third, int code);
    }
}
