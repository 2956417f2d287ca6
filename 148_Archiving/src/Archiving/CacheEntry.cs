/*
 * Base for reference-counted cache entries. Subclasses hand out read and write handle objects for
 * a catalog, schema, table and name, and AddReference and RemoveReference keep a count that is
 * changed atomically.
 */
namespace Archiving
{
	internal abstract class CacheEntry : CacheEntryBase
	{

    private int referenceCount = 0;

    protected CacheEntry ( )
    {
    }

    public abstract object GetWriteHandle ( string catalog, string schema, string table, string name );

    public abstract object GetReadHandle ( string catalog, string schema, string table, string name );

    public void AddReference ( )
    {
      System.Threading.Interlocked.Increment(ref this.referenceCount);
    }

    /// <summary>
    /// Returns the count after the decrement, so zero means the last reference has just been
    /// released.
    /// </summary>
    public int RemoveReference ( )
    {
      int count = 0;
      count = System.Threading.Interlocked.Decrement(ref this.referenceCount);
      return count;
    }
  }
}
