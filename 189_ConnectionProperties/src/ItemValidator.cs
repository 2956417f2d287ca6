namespace ConnectionProperties
{
	/// <summary>
	/// global::SchemaInfo names the global-namespace type, not the SchemaInfo that IPageTableReader
	/// returns.
	/// </summary>
	delegate void ItemValidator(ServiceCall<global::SchemaInfo, TableInfo2> call);
}
