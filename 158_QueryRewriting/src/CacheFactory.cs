/*
 * Chooses the metadata cache for a connection: a SynchronizedCache over NullMetadataCache when
 * ConnectionScopedCacheOnly is set, else one over MetadataCacheProvider with SchemaCachePrefix
 * when cachemetadata passes StringUtil.nw, otherwise a plain ScopedCacheBase.
 */
namespace QueryRewriting
{
	internal sealed class CacheFactory
	{
		public SchemaReaderBase CreateCache(DataConnection connection)
		{
			SchemaReaderBase cache;
			if (connection.GetBoolProperty(ConnectionFlag.ConnectionScopedCacheOnly, false))
			{
				cache = new SynchronizedCache(new NullMetadataCache(connection), connection);
			}
			else
			{
				if (StringUtil.nw(connection.GetLocalProperty("cachemetadata"), false))
				{
					string prefix = connection.GetLocalProperty("SchemaCachePrefix");
					cache = new SynchronizedCache(new MetadataCacheProvider(connection, prefix), connection);
				}
				else
				{
					cache = new ScopedCacheBase((ConfigSource)connection);
				}
			}
			return cache;
		}
	}
}
