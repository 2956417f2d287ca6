namespace ConnectionProperties
{
	interface IEqualityCheck
	{
		bool AreEqual(ColumnEntry left, ColumnEntry right);
    }
}
