namespace ConnectionProperties
{
	/// <summary>
	/// global::QueryResult names the QueryResult in the global namespace, not
	/// ConnectionProperties.QueryResult, which IContextFactory uses.
	/// </summary>
	delegate void ItemCallback(ServiceCall<QueryRequest, global::QueryResult> call);
}
