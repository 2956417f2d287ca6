namespace QueryRewriting
{
	/// <summary>
	/// Defines a callback given RequestArgs over TableNode and ColumnInfo.
	/// </summary>
	internal delegate void LoadColumnsHandler(RequestArgs<TableNode, ColumnInfo> args);
}
