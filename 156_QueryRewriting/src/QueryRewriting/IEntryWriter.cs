namespace QueryRewriting
{
	/// <summary>
	/// Extends IStreamWriter2 with seven entry writes covering flags, coded text, four strings, a
	/// blob with three strings, pairs, named values and named bytes.
	/// </summary>
	internal interface IEntryWriter : IStreamWriter2
	{
		void WriteEntryFlags(string name, string value, bool[] flags);

		void WriteEntryCode(int code, string text);

		void WriteEntryQuad(string first, string second, string third, string fourth);

		void WriteEntryBlob(string first, string second, string third, byte[] data);

		/// <summary>
		/// WriteEntryPair and WriteEntryName both take two strings; only the name distinguishes
		/// them.
		/// </summary>
		void WriteEntryPair(string key, string value);

		void WriteEntryName(string name, string value);

		void WriteEntryBytes(string name, byte[] data);
	}
}
