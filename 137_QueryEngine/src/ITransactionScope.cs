namespace QueryEngine {
	/// <summary>
	/// Validates requests or creates success results as transaction states, and holds a settable
	/// result-source context.
	/// </summary>
	internal interface ITransactionScope {
		QueryEngine.ITransactionState ValidateRequest(QueryEngine.DbRequest request);
		QueryEngine.ITransactionState CreateSuccessResult(QueryEngine.DbRequest request);
		QueryEngine.IResultSource GetContext();
		void SetContext(QueryEngine.IResultSource context);
	}

}
