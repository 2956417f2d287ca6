namespace QueryRewriting
{
	/// <summary>
	/// Declares formatting of text from a format string and a params array of arguments.
	/// </summary>
	internal interface IFormatter2
	{
		string FormatText(string format, params object[] args);
	}
}
