namespace ConnectionProperties
{
	interface IRowResolver
	{
		IByteSource ResolveRow(DataConnection connection, ColumnInfo column, IStringList values);
    }
}
