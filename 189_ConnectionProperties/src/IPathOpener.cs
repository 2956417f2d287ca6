namespace ConnectionProperties
{
	/// <summary>
	/// Also carries root-node access from IPathProvider.
	/// </summary>
	interface IPathOpener : IPathProvider
	{
		TableInfo GetOpener(string catalog, string schema, string table);
		ColumnInfo[] Open(string catalog, string schema, string table);
	}
}
