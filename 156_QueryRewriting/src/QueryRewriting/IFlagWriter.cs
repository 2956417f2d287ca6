namespace QueryRewriting
{
	/// <summary>
	/// Declares three writes: coded text, four strings, and three strings with bytes.
	/// IExtendedFlagWriter extends this interface.
	/// </summary>
	internal interface IFlagWriter
	{
		void WriteFlagCode(int code, string text);

		void WriteFlagQuad(string first, string second, string third, string fourth);

		void WriteFlagBlob(string first, string second, string third, byte[] data);
	}
}
