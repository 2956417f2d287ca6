namespace TwitterConnector {
	/// <summary>
	/// This class models a single request.
	/// </summary>
	internal class CacheEntry {
		/// <summary>Gets the unique ID of this request. </summary>
		public readonly string Key;
		public readonly string ConnectionName;
		public readonly string Fingerprint;
		public readonly ExcelDate Source;
		/// <summary>Has a request been sent to the server, or is still idle? </summary>
		public bool Flagged;
		/// <summary>Amount of data that has been processed for this request.</summary>
		public long Counter;
		private readonly QueryStatement statement;


		/// <summary> Builds a new request.
		/// </summary>
		/// <param name="statement">Statement that creates this request.
		/// </param>
		/// <param name="source">Source of this request.
		/// </param>
		public CacheEntry(QueryStatement statement, ExcelDate source) : this(statement, NewKey(), source, false, 0L) { }
		/// <summary>
		/// Shared by the public constructor, which supplies a fresh key with counters at zero, and
		/// by Clone, which keeps the existing values.
		/// </summary>
		private CacheEntry(QueryStatement statement, string key, ExcelDate source, bool flagged, long counter) {
			this.statement = statement;
			this.Key = key;
			Source = source;
			this.Flagged = flagged;
			Counter = counter;
			// ConnectionName and Fingerprint are captured once here and do not follow later
			// changes to the statement.
			ConnectionName = this.statement.GetContext().b();
			Fingerprint = this.statement.GetQuery().b();
		}
		/// <summary> Gets a reference to the connection that creates this request.</summary>
		public ConnectionRef GetConnection() {

				// The statement itself serves as the connection reference, so
				// EntryRegistry.FindByConnection matches entries by this exact object.
				ConnectionRef connection = statement;

				return connection;
			
		}

		/// <summary> Duplicates this request.
		/// </summary>
		/// <returns> A copy of this request.
		/// </returns>
		public CacheEntry Clone() {

				// The copy keeps the same Key, so it still identifies the registered request in
				// later registry calls.
				CacheEntry copy = new CacheEntry(statement, this.Key, Source, this.Flagged, Counter);
				return copy;
			
		}

		/// <summary> Creates a new unique request ID.
		/// </summary>
		/// <returns> A unique request ID.
		/// </returns>
		private static string NewKey() {

						// A new GUID per entry keeps keys unique without any shared counter.
						string key = System.Guid.NewGuid().ToString();
						return key;
			
		}
	}
}
