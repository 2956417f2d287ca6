namespace QueryEngine {
	/// <summary>
	/// Delegate that returns a bool for a given CdcException and Destination.
	/// </summary>
	internal delegate bool ExceptionFilter(QueryEngine.CdcException error, Destination destination);
}
