/*
 * Turns a provider key into a metadata catalog wrapped in a YF. FindProvider finds the key's
 * position in ProviderKeys, takes the catalogKeys entry at that same position, and
 * GetMetadataProvider maps that name to a singleton metadata instance. An unknown key at either
 * step yields null.
 */
using System;




namespace ProviderSettings {
    class ProviderLookup {
        public static readonly string[] ProviderKeys = new string[] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };
        /// <summary>
        /// Parallel to ProviderKeys by position, so both arrays must be edited together; for
        /// example "sync" at index 3 pairs with "synch", which resolves to
        /// SettingsCatalog2.Instance.
        /// </summary>
        private static readonly string[] catalogKeys = new string[] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };

        public static YF FindProvider(string key) {
			int index = -1;
			for (int i = 0; i < ProviderKeys.Length; i++) {
				// Comparison is culture-aware and ignores case, and the first match ends the
				// search; a null key matches nothing, so the method returns null.
				if (ProviderKeys[i].Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
					index = i;
					break;
				}
			}
			if (index == -1) {
				return null;
			}

			ConnectionMetadataBase metadata = ProviderLookup.GetMetadataProvider(catalogKeys[index]);
			// Reached only when a catalogKeys entry has no branch in GetMetadataProvider.
			if (metadata == null) {
				return null;
			}

			return new YF(metadata);
		}

		private static ConnectionMetadataBase GetMetadataProvider(string name) {
			if ("ado".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyCatalog.Instance;
			} else if ("datahubh".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
				return XeroConnectionSettings2.Instance;
			} else if ("odatah".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
				return XeroConnectionSettings.Default;
			} else if ("synch".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
				return SettingsCatalog2.Instance;
			} else if ("connector".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyMetadata.Instance;
            } else if ("xls".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
                return SettingsCatalog.Instance;
            } else if ("rssis".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
                return ConnectionPropertyCatalog2.Instance;
            } else if ("bt".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
                return ProviderPropertyCatalog.Instance;
            } else {
				return null;
			}
		}
    }
}
