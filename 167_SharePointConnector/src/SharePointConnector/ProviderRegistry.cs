/*
 * Finds the provider configuration for an application type in two steps. FindProvider looks up the
 * position of the type in AliasNames, ignoring case, and takes the key at the same position in
 * ProviderKeys. GetConfiguration then maps that key to a shared configuration instance, which is
 * wrapped in a new ProviderInfo. An unknown type or key gives null.
 */
using System;

namespace SharePointConnector
{
	/// <summary>
	/// A class that finds the provider for an application type.
	/// </summary>
	internal class ProviderRegistry
	{
		/// <summary>
		/// Must stay parallel to ProviderKeys: the alias at each position selects the key at that
		/// same position, so adding or reordering entries must change both arrays together.
		/// </summary>
		public static readonly String[] AliasNames = new String[] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt"};
		private static readonly String[] ProviderKeys = new String[] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };

		/// <summary>
		/// This method finds the provider for the given application type.
		/// </summary>
		/// <param name="bstrAppCfgType">The type of application.</param>
		public static ProviderInfo FindProvider(String bstrAppCfgType)
		{
			// The value -1 means that no alias matched.
			Int32 i_index = -1;
			for (Int32 ulOffset = 0; ulOffset < AliasNames.Length; ulOffset++)
			{
				// A null type matches nothing, since Equals returns false for a null argument; for
				// example "CloudHub" matches position 1, which selects "datahubh".
				if (AliasNames[ulOffset].Equals(bstrAppCfgType, StringComparison.CurrentCultureIgnoreCase))
				{
					i_index = ulOffset;
					// The first match wins.
					break;
				}
			}
			if (i_index == -1)
			{
				return null;
			}

			// For example, "cloudhub" gives "datahubh", which maps to
			// ConnectionPropertyCatalog.Default.
			DataProviderBase configuration = GetConfiguration(ProviderKeys[i_index]);
			if (configuration == null)
			{
				return null;
			}
			else
			{
				return new ProviderInfo(configuration);
			}
		}


		/// <summary>
		/// This method returns the provider for the particular key.
		/// </summary>
		/// <param name="s_appCfg">The provider key.</param>
		private static DataProviderBase GetConfiguration(String s_appCfg)
		{
			// Each key in ProviderKeys has its own branch here; a key with no branch falls through
			// and returns null.
			if (s_appCfg.Equals("ado", StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog2.Instance;
			}
			else if (s_appCfg.Equals("datahubh", StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog.Default;
			}
			else if (s_appCfg.Equals("odatah", StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionSettings.Instance;
			}
			else if (s_appCfg.Equals("synch", StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog4.Instance;
			}
			else if (s_appCfg.Equals("connector", StringComparison.CurrentCultureIgnoreCase))
			{
				return SharePointSettings.Instance;
			}
			else if (s_appCfg.Equals("xls", StringComparison.CurrentCultureIgnoreCase))
			{
				return PropertyCatalog.Instance;
			}
			else if (s_appCfg.Equals("rssis", StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog3.Instance;
			}
			else if (s_appCfg.Equals("bt", StringComparison.CurrentCultureIgnoreCase))
			{
				return SharePointSettings2.Instance;
			}
			else
			{
				return null;
			}
		}
	}
}
