/*
 * Maps a public provider name to a provider definition in two steps: the name's position in
 * ProviderNames selects the entry at the same position in ProviderKeys, and that key picks a
 * definition, which is then wrapped in a new ProviderHandle.
 */
using System;

namespace QueryRewriting {
internal class ProviderRegistry {

    public static readonly string[] ProviderNames = new string[] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };

    /// <summary>
    /// Parallel to ProviderNames: both hold 8 entries and must stay in the same order, since
    /// LookupProvider reads this array with the index found in the other.
    /// </summary>
    private static readonly string[] ProviderKeys = new string[] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };

    /// <summary>
    /// Matching ignores case under the current culture; for example "CloudHub" finds index 1, whose
    /// key "datahubh" resolves to PropertyMetadataCatalog.Instance. A null name matches nothing and
    /// yields null.
    /// </summary>
    public static ProviderHandle LookupProvider(string name) {
        int index = -1;
        for (int i = 0; i < ProviderRegistry.ProviderNames.Length; i ++) {
            if (ProviderRegistry.ProviderNames[i].Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
                index = i;
                break;
            }
        }

        if (index == -1) {
            return null;
        }

        ProviderDefinition provider = ProviderRegistry.ResolveProvider(ProviderRegistry.ProviderKeys[index]);
        if (provider == null) {
            return null;
        }

        return new ProviderHandle(provider);
    }

    /// <summary>
    /// Returns null for any key without a branch here.
    /// </summary>
    private static ProviderDefinition ResolveProvider(string key) {
        if ("ado".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
            return AdoProvider.d;
        }

        if ("datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
            return global::QueryRewriting.PropertyMetadataCatalog.Instance;
        }

        if ("odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
            return ODataProvider.d;
        }

        if ("synch".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
            return SyncProvider.d;
        }

        if ("connector".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
            return ConnectorProvider.d;
        }

        if ("xls".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
            return XlsProvider.d;
        }

        if ("rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
            return RssisProvider.d;
        }

        if ("bt".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
            return BtProvider.d;
        }

        return null;
    }
}}
