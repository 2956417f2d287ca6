namespace QueryRewriting
{
	/// <summary>
	/// Declares five group writes with exactly the same signatures as IListWriter's five list
	/// writes.
	/// </summary>
	internal interface IGroupWriter
	{
		void WriteGroupBlob(string first, string second, string third, byte[] data);

		void WriteGroupQuad(string first, string second, string third, string fourth);

		/// <summary>
		/// The string array and the bool array are separate, and the signature does not relate
		/// their lengths.
		/// </summary>
		void WriteGroupMixed(string name, string[] values, string text, bool[] flags);

		void WriteGroupPair(string key, string value);

		void WriteGroupCode(int code, string text);
	}
}
