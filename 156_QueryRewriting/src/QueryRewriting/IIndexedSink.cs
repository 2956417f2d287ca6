namespace QueryRewriting
{
	/// <summary>
	/// Declares one write of text at an int index.
	/// </summary>
	internal interface IIndexedSink
	{
		void WriteIndexedEntry(int index, string text);
	}
}
