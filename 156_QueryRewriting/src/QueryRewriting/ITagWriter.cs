namespace QueryRewriting
{
	/// <summary>
	/// Declares coded writes and a keyed triple; WriteTagCode and WriteTagText share one signature.
	/// </summary>
	internal interface ITagWriter
	{
		void WriteTagCode(int code, string text);

		void WriteTagText(int code, string text);

		void WriteTagTriple(int code, string key, string value);
	}
}
