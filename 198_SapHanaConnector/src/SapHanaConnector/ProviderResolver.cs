/*
 * Maps a public provider name to a provider catalog object and wraps it in a ProviderConnection.
 * Resolve finds the name's position in ProviderNames and uses that position to pick the internal
 * key from ProviderKeys. GetProvider then turns the key into a catalog instance.
 */
using System;

namespace SapHanaConnector
{
    internal class ProviderResolver
    {
        /// <summary>
        /// Parallel to ProviderKeys: entry i here maps to entry i there, so both arrays must keep
        /// the same length and order.
        /// </summary>
        public static readonly string[] ProviderNames = new string[] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };
        private static readonly string[] ProviderKeys = new string[] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };

        public static ProviderConnection Resolve(string name)
        {
            int index = -1;
            for (int i = 0; i < ProviderNames.Length; i++)
            {
                // Matching ignores case under the current culture; a null name never matches, so
                // it ends in null.
                if (ProviderNames[i].Equals(name, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                return null;
            }

            // For example, cloudhub sits at index 1, which selects the key datahubh and therefore
            // SettingsTable.Instance.
            CatalogBase provider = GetProvider(ProviderKeys[index]);
            // A missing catalog also yields null rather than a connection with nothing inside it.
            if (provider == null)
            {
                return null;
            }
            return new ProviderConnection(provider);
        }

        /// <summary>
        /// Compares the key case-insensitively against each known key; unknown keys give null.
        /// </summary>
        private static CatalogBase GetProvider(string key)
        {
            if ("ado".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return AdoProvider.r;
            }
            else if ("datahubh".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return SettingsTable.Instance;
            }
            else if ("odatah".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return ODataHubProvider.r;
            }
            else if ("synch".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog.Instance;
            }
            else if ("connector".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return ProviderSettings2.Instance;
            }
            else if ("xls".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionProperties.Instance;
            }
            else if ("rssis".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return ProviderSettings.Default;
            }
            else if ("bt".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return BinaryTransferProvider.r;
            }
            else
            {
                return null;
            }
        }
    }
}
