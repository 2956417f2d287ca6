namespace QueryRewriting
{
	/// <summary>
	/// Declares four pair writes; WriteTextPair and WriteNamePair both take two strings.
	/// </summary>
	internal interface IPairWriter
	{
		void WriteCodePair(int code, string text);

		void WriteTextPair(string name, string text);

		void WriteNamePair(string name, string value);

		void WriteNameList(string name, string[] values);
	}
}
