/*
 * Looks up a column's metadata by a lower-cased key built from table name, column name and
 * optional schema and catalog. The first lookup for a table asks the provider for all its columns
 * and caches them under the same kind of key. A column the provider doesn't return is never
 * cached, so each lookup for it queries the provider again.
 */
using System;

namespace rfo230H
{
	internal class AQg
	{
		private PE provider;
		private AcR<string, IZf> cache = new AcR<string, IZf>();

		public AQg(PE provider)
		{
			this.provider = provider;
		}

		private string BuildColumnKey(AMJ column)
		{
			IfZ table = column.oH();
			xxg key = new xxg(table.p()).im(".").im(column.ol());
			string schema = table.n();
			if (AkL.oi(schema))
			{
				return key.ToString().ToLower();
			}
			key.im("@").im(schema);
			string catalog = table.F();
			if (AkL.oi(catalog))
			{
				return key.ToString().ToLower();
			}
			key.im("@").im(catalog);
			return key.ToString().ToLower();
		}

		/// <summary>
		/// The checks use the table's schema and catalog, but the appended parts come from the
		/// entry's D() and Y(). The keys line up only when those agree.
		/// </summary>
		private string BuildMetadataKey(IZf metadata, string catalog, string schema)
		{
			xxg key = new xxg(metadata.j()).im(".").im(metadata.p());
			if (AkL.oi(schema))
			{
				return key.ToString().ToLower();
			}
			key.im("@").im(metadata.D());
			if (AkL.oi(catalog))
			{
				return key.ToString().ToLower();
			}
			key.im("@").im(metadata.Y());
			return key.ToString().ToLower();
		}

		public IZf C(AMJ column)
		{
			IfZ table = column.oH();
			if (table == null)
			{
				return null;
			}
			string key = BuildColumnKey(column);
			IZf match = null;
			if (this.cache.ContainsKey((object)key))
			{
				match = this.cache.W(key);
			}
			else
			{
				if (Ano.g)
				{
					Ano.I("[*] Querying meta-data of table '" + table.p() + "'");
				}
				IZf[] columns = provider.sK(table.F(), table.n(), table.p());
				bool found = false;
				for (int index = 0; index < columns.Length; index++)
				{
					IZf candidate = columns[index];
					string candidateKey = this.BuildMetadataKey(candidate, table.F(), table.n());
					this.cache.Pi(candidateKey, candidate);
					if (AkL.e(candidateKey, key))
					{
						// A second entry with the same key returns null at once, and entries after
						// it in the array are left uncached.
						if (found)
						{
							return null;
						}
						match = candidate;
						found = true;
					}
				}
			}
			return match;
		}
	}
}
