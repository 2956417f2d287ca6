namespace ConnectionProperties
{
	interface IResultSource
	{
		ElementList<IRowValue> GetRows();
	}
}
