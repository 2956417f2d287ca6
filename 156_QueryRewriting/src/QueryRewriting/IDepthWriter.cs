namespace QueryRewriting
{
	/// <summary>
	/// Declares two writes: coded text and an end marker keyed by code.
	/// </summary>
	internal interface IDepthWriter
	{
		void WriteDepthCode(int code, string text);

		void WriteDepthEnd(int code);
	}
}
