/*
 * A concrete cache entry that creates one read handle object and one write handle object when
 * constructed. It returns them on every call, whatever catalog, schema, table and name are passed.
 */
namespace Archiving
{
	internal sealed class DefaultCacheEntry : CacheEntry
	{
    private object readHandle;
    private object writeHandle;

    public DefaultCacheEntry ( )
    {
      this.readHandle = new object();
      this.writeHandle = new object();
    }

    public override object GetWriteHandle ( string catalog, string schema, string table, string name )
    {
      object result = this.writeHandle;
      return result;
    }

    public override object GetReadHandle ( string catalog, string schema, string table, string name )
    {
      object result = this.readHandle;
      return result;
    }
  }
}
