namespace ConnectionProperties
{
	delegate void ItemFilter(ServiceCall<ViewInfo, ColumnInfo3> call);
}
