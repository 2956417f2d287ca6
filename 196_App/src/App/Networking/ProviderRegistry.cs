/*
 * Maps a provider alias to a property provider wrapped in a DataProvider. FindProvider finds the
 * alias's index in ProviderAliases and takes the configuration name at the same index in
 * defaultconfigurations. CreateProvider then turns that name into a concrete PropertyProviderBase.
 * An unknown alias or configuration name yields null.
 */
using System;

namespace App.Networking {
    internal class ProviderRegistry {

		    /// <summary>
		    /// Parallel to defaultconfigurations: entry i here selects entry i there, so both
		    /// arrays must keep the same length and order.
		    /// </summary>
		    public static readonly string[] ProviderAliases = new string[] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt"};
			    private static readonly string[] defaultconfigurations = new string[] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt"};
				    public static DataProvider FindProvider(string a) {
				// Example: "CloudHub" matches index 1 ignoring case, which gives configuration
				// "datahubh" and a PropertyCatalog. A null argument matches nothing, so n stays -1
				// and null is returned.
				int n = -1;
				for (int i = 0; i < ProviderAliases.Length; i++) {
					if (ProviderAliases[i].Equals(a, StringComparison.CurrentCultureIgnoreCase)) {
						n = i;
						break;
					}
				}
				        if (n == -1)
				        {
				                    return null;
				
				        }
				PropertyProviderBase b = CreateProvider(defaultconfigurations[n]);
				        if (b == null)
				        {
				                    return null;
				
				        }
				return new DataProvider(b);
									}

						/// <summary>
						/// Compares a case-insensitively with the current culture against each
						/// known configuration name and returns a new instance for the first match,
						/// or null.
						/// </summary>
						private static PropertyProviderBase CreateProvider(string a)
										        {
										            if ("ado".Equals(a, StringComparison.CurrentCultureIgnoreCase))
										                return new PropertyMetadataTable();
										            if ("datahubh".Equals(a, StringComparison.CurrentCultureIgnoreCase))
										                return new PropertyCatalog();
										            if ("odatah".Equals(a, StringComparison.CurrentCultureIgnoreCase))
										                return new ConnectionPropertyCatalog2();
										            if ("synch".Equals(a, StringComparison.CurrentCultureIgnoreCase))
										                return new DriverPropertyCatalog();
										            if ("connector".Equals(a, StringComparison.CurrentCultureIgnoreCase))
										                return new ConnectionPropertyTable2();
										            if ("xls".Equals(a, StringComparison.CurrentCultureIgnoreCase))
										                return new ConnectionPropertyMetadata();
										            if ("rssis".Equals(a, StringComparison.CurrentCultureIgnoreCase))
										                return new ConnectionPropertyCatalog();
										            if ("bt".Equals(a, StringComparison.CurrentCultureIgnoreCase))
										                return new ConnectionPropertyTable();
										            return null;
										        }
    }
}
