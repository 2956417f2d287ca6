/*
 * An indexed list of KeyInfo items. Its comparison reports every pair as equal and its key hook
 * returns null, so the base list gets neither an ordering nor keys from it.
 */
namespace Archiving
{
	internal class IndexCollection : IndexedList<KeyInfo>
	{

    public IndexCollection ( ) : base(new KeyInfo[0])
    {
    }

    public KeyInfo[] GetAllIndexes ( )
    {
      KeyInfo[] indexes = Items.ToArray();
      return indexes;
    }

    public override int CompareIndexes ( KeyInfo left, KeyInfo right )
    {
      int result = 0;
      return result;
    }

    protected internal override string GetIndexKey ( KeyInfo index )
    {
      string result = null;
      return result;
    }
  }
}
