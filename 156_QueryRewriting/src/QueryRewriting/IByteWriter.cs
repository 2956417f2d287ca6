namespace QueryRewriting
{
	/// <summary>
	/// Declares a write of text under an int tag, and a write of a named byte array.
	/// </summary>
	internal interface IByteWriter
	{
		void WriteByteTagText(int tag, string text);

		void WriteByteArray(string name, byte[] data);
	}
}
