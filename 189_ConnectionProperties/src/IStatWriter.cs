namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply the IValueWriter and IBlockWriter members.
	/// </summary>
	interface IStatWriter : IValueWriter, IBlockWriter
	{
		void WriteStats(string first, string second, int code, long total, long used, long free, string third, string fourth, string fifth, int count);
    }
}
