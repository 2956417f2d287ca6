/*
 * Resolves a connector name to a ConnectorInfo in two steps: FindConnector matches the name
 * against ConnectorNames, ignoring case under the current culture, and takes the catalog key at
 * the same index in catalogKeys. GetCatalog then turns that key into a shared catalog instance.
 * The two arrays are parallel, so adding or reordering an entry in one without the other sends
 * names to the wrong catalog.
 */
using System;
using System.Data.Common;
namespace QueryRewriting { 
internal class ConnectorRegistry {
public static readonly string[] ConnectorNames = new String[8] {"ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt"};
private static readonly string[] catalogKeys = new String[8] {"ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt"};

public static ConnectorInfo FindConnector(string name) {
int index = -1;
for (int i = 0; i < ConnectorNames.Length; i++) {
// A null name matches nothing here, so FindConnector returns null for it.
if (ConnectorNames[i].Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
index = i;
break;
}
}
if (index == -1) return null;
// Example: "CloudHub" matches index 1, giving key "datahubh" and ConnectorMetadata.Instance.
MetadataBase pr = GetCatalog(catalogKeys[index]);
if (pr == null) return null;
return new ConnectorInfo(pr);
}

private static MetadataBase GetCatalog(string key) {
if ("ado".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
return ConnectionPropertyCatalog.Instance;
}
if ("datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
return ConnectorMetadata.Instance;
}
if ("odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
return ConnectionPropertyCatalog3.Instance;
}
if ("synch".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
return PropertyCatalog.Instance;
}
if ("connector".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
return ConnectionMetadata.Instance;
}
if ("xls".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
return ProviderSettingsCatalog.Default;
}
if ("rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
return PropertyCatalog2.Instance;
}
if ("bt".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
return ConnectionPropertyCatalog2.Instance;
}
return null;
}
}
}
