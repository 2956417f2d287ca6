namespace QueryRewriting
{
	/// <summary>
	/// Defines a callback given RequestArgs over ViewInfo and ColumnInfo.
	/// </summary>
	internal delegate void LoadViewColumnsHandler(RequestArgs<ViewInfo, ColumnInfo> args);
}
