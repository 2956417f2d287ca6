/*
 * A ColumnCollection built from a given column array, adding no behaviour of its own.
 */
namespace Archiving
{
	internal class FilteredColumnCollection : ColumnCollection
	{

    public FilteredColumnCollection ( ColumnDefinition[] columns ) : base(columns)
    {
    }
    }
}
