namespace ConnectionProperties
{
	interface IArrayProvider
	{
		ColumnInfo[] GetArray();
    }
}
