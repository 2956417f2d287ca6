namespace ConnectionProperties
{
	delegate string ItemTransform(TableInfo2 table);
}
