/*
 * Picks the metadata store for a connection. It uses a MemoryMetadataStorage unless StringUtil.QX
 * on the "cachemetadata" setting, called with false, returns true. In that case a
 * DbMetadataStorage built with the "SchemaCachePrefix" setting is wrapped in
 * CachingMetadataProvider.
 */
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using System.Management;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal sealed class MetadataCacheFactory
	{
		public MetadataCacheFactory()
		{
		}

		public SchemaReaderBase CreateMetadata(IConnectionSettings b)
		{
			SchemaReaderBase reader;
			if (!StringUtil.QX(b.Hb("cachemetadata"), false))
			{
				reader = new MemoryMetadataStorage(b);
			}
			else
			{
				string str = b.Hb("SchemaCachePrefix");
				reader = new CachingMetadataProvider(new DbMetadataStorage(b, str), b);
			}
			return reader;
		}
	}
}
