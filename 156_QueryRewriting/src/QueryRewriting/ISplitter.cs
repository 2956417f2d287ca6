namespace QueryRewriting
{
	/// <summary>
	/// Declares splitting text given a separator string and a quote string.
	/// </summary>
	internal interface ISplitter
	{
		string[] SplitText(string text, string separator, string quote);
	}
}
