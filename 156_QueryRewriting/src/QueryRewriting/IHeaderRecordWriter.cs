namespace QueryRewriting
{
	/// <summary>
	/// Declares a coded text write and an eight-argument write ending in text and a bool.
	/// </summary>
	internal interface IHeaderRecordWriter
	{
		void WriteHeaderRecordCode(int code, string text);

		void WriteHeaderRecordFull(int code, string name, string value, int first, int second, int third, string text, bool flag);
	}
}
