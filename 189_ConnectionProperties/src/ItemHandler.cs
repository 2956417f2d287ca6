namespace ConnectionProperties
{
	/// <summary>
	/// Delegate over a ServiceCall whose type arguments are TableInfo2 and ColumnInfo3.
	/// </summary>
	delegate void ItemHandler(ServiceCall<TableInfo2, ColumnInfo3> call);
}
