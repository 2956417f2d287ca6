namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply the IValueWriter and IBlockWriter members.
	/// </summary>
	interface IPairWriterLegacy : IValueWriter, IBlockWriter
	{
		void WriteFlag(string first, string second, bool flag, string third, int code);

		void ReportFlags(int code, int count, bool[] flags);

		void WriteWidth(string name, int width, int height, string first, string second, bool flag);

		void WriteJoined(string first, string second, string third, string fourth, int code, string fifth, string sixth, string seventh, long size, bool flag);
		void WriteVerbose(string first, string second, string third, bool flag, int code, int count);
    }
}
