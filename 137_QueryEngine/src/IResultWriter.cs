namespace QueryEngine {
	/// <summary>
	/// Writes one result.
	/// </summary>
	internal interface IResultWriter {
		void WriteResult(QueryEngine.ConnectionContext3 result);
	}

}
