/*
 * Maps a case-insensitive alias to a property catalog and wraps that catalog in a
 * ProviderConnector. The lookup takes two steps. The alias's position in AliasNames selects the
 * entry at the same position in providerKeys. That key is then resolved to a shared catalog
 * instance.
 */
using System;
using DataProviderCore;

namespace DataProviderCore
{
	internal class ProviderRegistry
	{
		/// <summary>
		/// Must stay index-aligned with providerKeys. Reordering or inserting entries in only one
		/// of the two arrays sends aliases to the wrong catalog.
		/// </summary>
		public static readonly string[] AliasNames = new string[8]
		{
			"ado",
			"cloudhub",
			"apiserver",
			"sync",
			"arcesb",
			"xls",
			"rssis",
			"bt"
		};

		private static readonly string[] providerKeys = new string[8]
		{
			"ado",
			"datahubh",
			"odatah",
			"synch",
			"connector",
			"xls",
			"rssis",
			"bt"
		};

		/// <summary>
		/// Searches linearly, ignoring case under the current culture. For example, "ARCESB"
		/// matches index 4, which gives key "connector" and then ProviderSettingsCatalog.Default. A
		/// null or unknown alias leaves num at -1, and the method returns null.
		/// </summary>
		public static ProviderConnector LookupProvider(string b)
		{
			int num = -1;
			int num2 = 0;
			while (true)
			{
				if (num2 < AliasNames.Length)
				{
					if (AliasNames[num2].Equals(b, StringComparison.CurrentCultureIgnoreCase))
					{
						num = num2;
						break;
					}
					num2++;
					continue;
				}
				break;
			}
			if (num == -1)
			{
				return null;
			}
			// A null result here means providerKeys holds a key that ResolveCatalog does not
			// recognize.
			CatalogBase catalog = ResolveCatalog(providerKeys[num]);
			if (catalog == null)
			{
				return null;
			}
			return new ProviderConnector(catalog);
		}

		/// <summary>
		/// Returns null for any key not listed below.
		/// </summary>
		private static CatalogBase ResolveCatalog(string b)
		{
			if ("ado".Equals(b, StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog.Default;
			}
			if ("datahubh".Equals(b, StringComparison.CurrentCultureIgnoreCase))
			{
				return PropertyCatalog.Instance;
			}
			if ("odatah".Equals(b, StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyTable.Default;
			}
			if ("synch".Equals(b, StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog4.Instance;
			}
			if ("connector".Equals(b, StringComparison.CurrentCultureIgnoreCase))
			{
				return ProviderSettingsCatalog.Default;
			}
			if ("xls".Equals(b, StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog2.Instance;
			}
			if ("rssis".Equals(b, StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog3.Instance;
			}
			if ("bt".Equals(b, StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyMetadata.Instance;
			}
			return null;
		}
	}
}
