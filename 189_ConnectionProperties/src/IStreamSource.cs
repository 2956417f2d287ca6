namespace ConnectionProperties
{
	/// <summary>
	/// Every stream source is also an IResultSet.
	/// </summary>
	interface IStreamSource : IResultSet
	{
		IFieldReader GetSource();
    }
}
