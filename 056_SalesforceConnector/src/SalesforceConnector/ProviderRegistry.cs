/*
 * Maps a provider name, ignoring case, to a newly created property catalog wrapped in a
 * ProviderLink. FindProvider finds the name's index in one array and reads the key at the same
 * index in a second array. It then passes that key to CreateProvider, which builds the matching
 * type.
 */
using System;
using SalesforceConnector;

namespace SalesforceConnector
{
    internal class ProviderRegistry
    {
        /// <summary>
        /// These names run parallel to implementationKeys: the name at each index selects the key
        /// at the same index, so both arrays must keep the same length and order.
        /// </summary>
        public static readonly string[] ProviderNames = new string[8] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };
        private static readonly string[] implementationKeys = new string[8] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };

        /// <summary>
        /// Returns null when no name matches, including for null input, because String.Equals with
        /// a null argument is false. For example, "CloudHub" matches index 1, which gives the key
        /// "datahubh" and a ConnectionPropertyCatalog.
        /// </summary>
        public static ProviderLink FindProvider(string c) {
            int num = -1;
            for (int i = 0; i < ProviderNames.Length; i++) {
                if (ProviderNames[i].Equals(c, StringComparison.CurrentCultureIgnoreCase)) {
                    num = i;
                    break;
                }
            }

            if (num == -1) {
                return null;
            } else {
                PropertyCatalogBase provider = CreateProvider(implementationKeys[num]);
                // A key in implementationKeys that CreateProvider does not recognise also ends as
                // null here rather than as an empty link.
                if (provider == null) {
                    return null;
                }
                return new ProviderLink(provider);
            }
        }

        /// <summary>
        /// Compares the key with each literal in turn and builds a fresh instance on every call, so
        /// callers never share a catalog; an unknown key yields null.
        /// </summary>
        private static PropertyCatalogBase CreateProvider(string c) {
            if ("ado".Equals(c, StringComparison.CurrentCultureIgnoreCase)) {
                return new AdoProvider();
            }
            if ("datahubh".Equals(c, StringComparison.CurrentCultureIgnoreCase)) {
                return new ConnectionPropertyCatalog();
            }
            if ("odatah".Equals(c, StringComparison.CurrentCultureIgnoreCase)) {
                return new ODataProvider();
            }
            if ("synch".Equals(c, StringComparison.CurrentCultureIgnoreCase)) {
                return new PropertyCatalog2();
            }
            if ("connector".Equals(c, StringComparison.CurrentCultureIgnoreCase)) {
                return new ConnectorProvider();
            }
            if ("xls".Equals(c, StringComparison.CurrentCultureIgnoreCase)) {
                return new SalesforceConnectionProperties();
            }
            if ("rssis".Equals(c, StringComparison.CurrentCultureIgnoreCase)) {
                return new ConnectionPropertyCatalog2();
            }
            if ("bt".Equals(c, StringComparison.CurrentCultureIgnoreCase)) {
                return new PropertyCatalog();
            }
            return null;
        }
    }
}
