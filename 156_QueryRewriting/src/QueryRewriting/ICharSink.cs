namespace QueryRewriting
{
	/// <summary>
	/// Declares writes of whole char arrays or offset/count ranges, with flush and close steps.
	/// </summary>
	internal interface ICharSink
	{
		void WriteChars(char[] chars);

		void WriteCharRange(char[] chars, int offset, int count);

		void FlushChars();

		void CloseChars();
	}
}
