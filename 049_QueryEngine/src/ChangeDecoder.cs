namespace QueryEngine {
	
	/// <summary>
	/// Base class for processing WAL data.
	/// </summary>
	internal abstract class ChangeDecoder {
		/// <summary>
		/// Holds the current record from SetRawText. ReadOperation must run before ParseColumns,
		/// because it sets the state that ParseColumns reads.
		/// </summary>
		protected internal	string rawText;

		/// <summary>
		/// Loads next data set
		/// </summary>
		/// <param name="s">Raw data</param>
		public		abstract void SetRawText(string s);

		/// <summary>
		/// Decodes data and returns the operation type
		/// </summary>
		/// <returns>Operation type, 0 = insert, 1 = update, 2 = delete, 3 = none</returns>
		public		abstract int ReadOperation();

		/// <summary>
		/// Returns the column names and values
		/// </summary>
		/// <param name="b">Result</param>
		public		abstract void ParseColumns(SynchronizedTable<string, string> b);
		protected	ChangeDecoder() {
			// Intentionally left blank
		}

	}
}
