/*
 * An indexed list of ColumnMetadata2 items. CompareKeys reports every pair as equal and GetKeyName
 * returns null for each item, so the base list gets no ordering and no names.
 */
namespace Archiving
{
	internal class KeyCollection2 : IndexedList<ColumnMetadata2>
	{

    public KeyCollection2 ( ) : base(new ColumnMetadata2[0])
    {
    }

    public ColumnMetadata2[] GetAllKeys ( )
    {
      ColumnMetadata2[] keys = Items.ToArray();
      return keys;
    }

    public override int CompareKeys ( ColumnMetadata2 left, ColumnMetadata2 right )
    {
      int result = 0;
      return result;
    }

    protected internal override string GetKeyName ( ColumnMetadata2 key )
    {
      string result = null;
      return result;
    }

  }
}
