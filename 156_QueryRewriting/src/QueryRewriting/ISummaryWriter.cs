namespace QueryRewriting
{
	/// <summary>
	/// Declares seven summary writes over codes, string runs, a list, a named count, a name and a
	/// flagged range.
	/// </summary>
	internal interface ISummaryWriter
	{
		void WriteSummaryCode(int code, string text);

		void WriteSummaryList(string first, string second, string third, string[] values);

		/// <summary>
		/// WriteSummaryTriple takes three strings; WriteSummaryList adds a string array to the same
		/// three.
		/// </summary>
		void WriteSummaryTriple(string first, string second, string third);

		void WriteSummaryQuad(string first, string second, string third, string fourth);

		void WriteSummaryCount(string name, string value, int count);

		void WriteSummaryName(string name);

		/// <summary>
		/// Takes a long offset, an int start and length, and a flag array.
		/// </summary>
		void WriteSummaryFlags(long offset, int start, int length, bool[] flags);
	}
}
