namespace ConnectionProperties
{
	interface IIndexedValueSource
	{
		/// <summary>
		/// Addresses a value by row first, then column.
		/// </summary>
		object GetValue(int row, int column);
	}
}
