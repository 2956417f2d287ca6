namespace QueryRewriting
{
	/// <summary>
	/// Declares one write of text under an int code.
	/// </summary>
	internal interface ITextWriter
	{
		void WriteTextCode(int code, string text);
	}
}
