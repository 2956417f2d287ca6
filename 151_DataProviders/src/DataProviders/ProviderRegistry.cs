/*
 * Maps a source alias to one of a fixed set of property sources and wraps the result in a
 * SourceInfo. FindSourceByAlias finds the alias's index in AliasNames and takes the key at that
 * same index in sourceKeys. GetSource then turns that key into a shared Instance.
 */
using System;

namespace DataProviders
{
	internal class ProviderRegistry
	{
		/// <summary>
		/// Matching ignores case under the current culture and stops at the first match. For
		/// example "CloudHub" matches index 1, whose key "datahubh" gives
		/// DatabricksPropertyCatalog.Instance. An unknown alias, or a key that GetSource does not
		/// recognize, gives null; otherwise each call wraps the source in a new SourceInfo.
		/// </summary>
		public static SourceInfo FindSourceByAlias(string alias)
		{
			int num = -1;
			for (int i = 0; i < ProviderRegistry.AliasNames.Length; i++)
			{
				bool flag = ProviderRegistry.AliasNames[i].Equals(alias, StringComparison.CurrentCultureIgnoreCase);
				if (flag)
				{
					num = i;
					break;
				}
			}
			bool flag2 = num == -1;
			SourceInfo result;
			if (flag2)
			{
				result = null;
			}
			else
			{
				// AliasNames and sourceKeys are parallel arrays, so an alias added without a key
				// at the same index makes this read go out of range.
				IItemSource source = ProviderRegistry.GetSource(ProviderRegistry.sourceKeys[num]);
				bool flag3 = source == null;
				if (flag3)
				{
					result = null;
				}
				else
				{
					result = new SourceInfo(source);
				}
			}
			return result;
		}

		/// <summary>
		/// Compares key against each known key ignoring case and returns the shared Instance for
		/// the match; any other key gives null.
		/// </summary>
		private static IItemSource GetSource(string key)
		{
			bool flag = "ado".Equals(key, StringComparison.CurrentCultureIgnoreCase);
			IItemSource result;
			if (flag)
			{
				result = ConnectionPropertyMetadata.Instance;
			}
			else
			{
				flag = "datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase);
				if (flag)
				{
					result = DatabricksPropertyCatalog.Instance;
				}
				else
				{
					flag = "odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase);
					if (flag)
					{
						result = ConnectionPropertyTable.Instance;
					}
					else
					{
						flag = "synch".Equals(key, StringComparison.CurrentCultureIgnoreCase);
						if (flag)
						{
							result = ConnectionPropertyCatalog3.Instance;
						}
						else
						{
							flag = "connector".Equals(key, StringComparison.CurrentCultureIgnoreCase);
							if (flag)
							{
								result = ConnectionPropertyCatalog.Instance;
							}
							else
							{
								flag = "xls".Equals(key, StringComparison.CurrentCultureIgnoreCase);
								if (flag)
								{
									result = ConnectionPropertyCatalog5.Instance;
								}
								else
								{
									flag = "rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase);
									if (flag)
									{
										result = ConnectionPropertyCatalog2.Instance;
									}
									else
									{
										flag = "bt".Equals(key, StringComparison.CurrentCultureIgnoreCase);
										if (flag)
										{
											result = ConnectionPropertyCatalog4.Instance;
										}
										else
										{
											result = null;
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		public ProviderRegistry()
		{
		}

		/// <summary>
		/// Index i here pairs with index i in sourceKeys; both arrays hold eight entries.
		/// </summary>
		public static readonly string[] AliasNames = new string[]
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

		private static readonly string[] sourceKeys = new string[]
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
	}
}
