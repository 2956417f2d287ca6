/*
 * Resolves a protocol alias to a provider record. The alias is matched case-insensitively against
 * one list, and its index picks a catalog key from a parallel list. That key then selects a
 * settings catalog singleton, which is wrapped in a new ProviderRecord.
 */
using System;

namespace App.ConnectionMetadata {
  internal class DriverRegistry {
    /// <summary>
    /// Parallel to catalogKeys: entries at the same index belong together, so both arrays must keep
    /// the same length and order; e.g. "sync" at index 3 maps to "synch".
    /// </summary>
    public static readonly string[] ProtocolAliases = new string[] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };
    private static readonly string[] catalogKeys = new string[] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };

    public static ProviderRecord FindDriver(string name) {
      int num = -1;
      
      for (int i = 0; i < ProtocolAliases.Length; i++) {
        if (ProtocolAliases[i].Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
          num = i;
          break;
        }
      }
      
      // An unknown alias yields null rather than an exception, and so does a null name, since
      // Equals then returns false for every entry.
      if (num == -1) {
        return null;
      }
      
      ConnectionSettingsBase settings = GetCatalog(catalogKeys[num]);
      if (settings == null) {
        return null;
      }
      
      return new ProviderRecord(settings);
    }

    private static ConnectionSettingsBase GetCatalog(string key) {
      ConnectionSettingsBase result;
      if ("ado".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        result = ConnectionPropertyCatalog2.Default;
      } else if ("datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        result = ConnectionPropertyCatalog3.Instance;
      } else if ("odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        result = ODataPropertyCatalog.Instance;
      } else if ("synch".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        result = ConnectionPropertyCatalog.Instance;
      } else if ("connector".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        result = ConnectionMetadata2.Instance;
      } else if ("xls".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        result = SettingsCatalog.Instance;
      } else if ("rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        result = ProviderPropertyCatalog.Instance;
      } else if ("bt".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        result = SettingsCatalog2.Instance;
      } else {
        result = null;
      }
      return result;
    }
  }
}
