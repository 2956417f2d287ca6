namespace QueryRewriting
{
	/// <summary>
	/// Declares three close forms: with bytes, a name and a length; with a code and text; or with
	/// no arguments.
	/// </summary>
	internal interface IStreamCloser
	{
		void CloseWithBytes(byte[] data, string name, int length);

		void CloseWithCode(int code, string text);

		void CloseStream();
	}
}
