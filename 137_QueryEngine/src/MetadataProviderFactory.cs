/*
 * Picks the metadata provider for a session: when the cachemetadata option passes StringUtil.Ax
 * with default false, a CachingMetadataProvider over DbMetadataStorage with the SchemaCachePrefix
 * option; otherwise a DirectMetadataProvider.
 */
using System.Data.Common;

namespace QueryEngine
{
	internal sealed class MetadataProviderFactory
	{
		public SchemaReaderBase2 CreateProvider(ISessionContext session)
		{
			SchemaReaderBase2 provider;
			if (StringUtil.Ax(session.GetOptionString("cachemetadata"), false))
			{
				string prefix = session.GetOptionString("SchemaCachePrefix");
				IMetadataSource storage = new DbMetadataStorage(session, prefix);
				provider = new CachingMetadataProvider(storage, session);
			}
			else
			{
				provider = new DirectMetadataProvider(session);
			}
			SchemaReaderBase2 result = provider;
			return result;
		}
	}
}
