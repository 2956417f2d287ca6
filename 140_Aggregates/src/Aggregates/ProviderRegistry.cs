/*
 * Turns a provider alias given by a caller into a ProviderConnection that wraps a metadata
 * catalog. ResolveProvider finds the alias's position in ProviderAliases and uses that position to
 * pick an internal key from providerKeys. CreateCatalog then maps the key to a catalog object. An
 * unknown alias, or a key with no matching branch, gives null.
 */
using System;

namespace Aggregates
{
    class ProviderRegistry
    {

        /// <summary>
        /// This array is parallel to providerKeys: entry i pairs with providerKeys[i]. For example,
        /// "cloudhub" (index 1) maps to "datahubh". Adding or reordering an alias needs the same
        /// change in both arrays.
        /// </summary>
        public static readonly string[] ProviderAliases = {
            "ado",
            "cloudhub",
            "apiserver",
            "sync",
            "arcesb",
            "xls",
            "rssis",
            "bt"
        };

        private static readonly string[] providerKeys = {
            "ado",
            "datahubh",
            "odatah",
            "synch",
            "connector",
            "xls",
            "rssis",
            "bt"
        };


        public static ProviderConnection ResolveProvider(string name)
        {
            int index = -1;
            for (int i = 0; i < ProviderAliases.Length; i++)
            {
                // The match ignores case under the current culture. A null name never matches, so
                // it ends in the null return below.
                if (ProviderAliases[i].Equals(name, StringComparison.CurrentCultureIgnoreCase))
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                return null;
            }

            // The same index is used in providerKeys, so that array must be at least as long as
            // ProviderAliases.
            MetadataBase catalog = CreateCatalog(providerKeys[index]);
            if (catalog == null)
            {
                return null;
            }

            return new ProviderConnection(catalog);
        }

        private static MetadataBase CreateCatalog(string key)
        {
            // Keys are compared ignoring case, just as aliases are. Any other key falls through to
            // null, and ResolveProvider passes that null on instead of building a connection.
            if ("ado".Equals(key, StringComparison.CurrentCultureIgnoreCase))
            {
                return AdoProvider.M;
            }
            else if ("datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase))
            {
                return I.M;
            }
            else if ("odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase))
            {
                return b.M;
            }
            else if("synch".Equals(key, StringComparison.CurrentCultureIgnoreCase))
            {
                return PropertyCatalog.Default;
            }
            else if("connector".Equals(key, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog.Instance;
            }
            else if ("xls".Equals(key, StringComparison.CurrentCultureIgnoreCase))
            {
                return XlsProvider.M;
            }
            else if ("rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase))
            {
                return ConnectionPropertyCatalog2.Instance;
            }
            else if ("bt".Equals(key, StringComparison.CurrentCultureIgnoreCase))
            {
                return BtProvider.M;
            }
            else
            {
                return null;
            }
        }

    }
}
