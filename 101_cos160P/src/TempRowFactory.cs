/// <summary>
/// Builds a HOT row as a ColumnProxy around a new ColumnCopier, calling y(true) on it before
/// returning.
/// </summary>
internal class TempRowFactory
{
	public static HOT CreateRow()
	{
		ColumnCopier copier = new ColumnCopier();
		ColumnProxy proxy = new ColumnProxy(copier);
		proxy.y(true);
		HOT row = proxy;
		return row;
	}
}
