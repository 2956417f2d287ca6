namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply the IValueWriter and IBlockWriter members.
	/// </summary>
	interface IStatementEmitter : IValueWriter, IBlockWriter
	{
		void Emit(string first, string second, int code, string third, long size, string fourth, string fifth, string sixth, string seventh, bool firstFlag, bool secondFlag, int count);
		void ReportFlags(int code, int count, bool[] flags);

		void OnCount(string name, int count, int total);

		void OnFile(string first, string second, string third, bool flag, int code);

		void OnLink(string first, string second, string third, string fourth, string fifth);
		void Finish(string text);
    }
}
