namespace QueryEngine {
	/// <summary>
	/// Generic factory that produces a TResult from a session context.
	/// </summary>
	internal interface ISessionFactory<TResult> {
		TResult Create(QueryEngine.ISessionContext context);
	}

}
