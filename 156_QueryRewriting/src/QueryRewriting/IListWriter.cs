namespace QueryRewriting
{
	/// <summary>
	/// Declares five list writes whose signatures match IGroupWriter's five group writes one for
	/// one.
	/// </summary>
	internal interface IListWriter
	{
		void WriteListPair(string key, string value);

		void WriteListBlob(string first, string second, string third, byte[] data);

		void WriteListQuad(string first, string second, string third, string fourth);

		void WriteListCode(int code, string text);

		/// <summary>
		/// The string array and the flag array are separate, and their lengths are not tied by the
		/// signature.
		/// </summary>
		void WriteListMixed(string name, string[] values, string text, bool[] flags);
	}
}
